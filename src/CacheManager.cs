/*
 * Pools inactive GameObjects by name. The first request for a name loads folder/name from
 * Resources, keeps one hidden instance as a template in originals and fills cached with copies of
 * it. GetFromCache pops and activates the first copy, making one more when none is left, and
 * ReturnToCache deactivates and reparents an object to refill its list. AddAsyncToCache does the
 * first load with Resources.LoadAsync, listing the name in pendingResources while it waits, and
 * CleanCache frees copies, templates and unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CacheManager : MonoBehaviour
{
	static private CacheManager cacheManager;
	private Hashtable originals = new Hashtable();
	private Hashtable cached = new Hashtable();
	public List<string> pendingResources = new List<string>();
	
	/// <summary>
	/// Found lazily on the GameManager object, which GameManager.GetThis creates on first use;
	/// OnDestroy clears the stored reference so the next call looks again.
	/// </summary>
	static public CacheManager GetThis()
	{
		if(cacheManager==null)
			cacheManager = GameManager.GetThis().GetComponent<CacheManager>();
		
		return cacheManager;
	}
	
	void OnDestroy()
	{
		cacheManager = null;
	}
		
	public GameObject GetFromCache(string name, string folder)
	{
		// A missing or empty list triggers AddToCache with quantity 1, which tops the list up to
		// one copy before the pop below.
		if(!cached.ContainsKey(name) || (cached[name] as ArrayList).Count==0)
		{
			AddToCache(name, folder);
		}

		ArrayList arrayList = (cached[name] as ArrayList);
		GameObject gameObject = arrayList[0] as GameObject;
		arrayList.RemoveAt(0);
		
		// Copies are instantiated from an inactive template and returned ones are deactivated, so
		// every pooled object needs activating here.
		gameObject.SetActive(true);

		return gameObject;
	}
	
	public void AddAsyncToCache(string name, string folder, int quantity = 1)
	{
		if(originals.ContainsKey(name))
		{
			DuplicateObjects(originals[name] as GameObject, quantity);
		}
		else
		{
			StartCoroutine(CreateAsync(name, folder, quantity));
		}
	}
	
	private IEnumerator CreateAsync(string name, string folder, int quantity = 1)
	{
		ResourceRequest request = Resources.LoadAsync(folder + "/" + name);
		
		pendingResources.Add(name);
		
		yield return request;
		
		if (pendingResources.Contains(name))
		{
			pendingResources.Remove(name);
		}

		GameObject origin = Object.Instantiate(request.asset as GameObject);

		if(origin!=null)
		{
			origin.name = name;
			origin.transform.parent = transform;
			origin.SetActive(false);
			
			// A synchronous AddToCache may have registered a template while this load waited; the
			// new instance is then destroyed and no copies are added for this request.
			if(!originals.ContainsKey(name))
			{
				originals[name] = origin;
				DuplicateObjects(origin, quantity);
			}
			else
			{
				Destroy(origin);
			}
		}
		else
		{
			Debug.LogError("Not found : " + folder + "/" + name);
		}
	}
	
	public void AddToCache(string name, string folder, int quantity = 1)
	{
		if(originals.ContainsKey(name))
		{
			DuplicateObjects(originals[name] as GameObject, quantity);
		}
		else
		{
			// A synchronous load takes over from a pending async one; that coroutine later finds
			// the template present and discards its own instance.
			if (pendingResources.Contains(name))
				pendingResources.Remove(name);
			
			GameObject origin = Object.Instantiate(Resources.Load(folder + "/" + name) as GameObject);
			
			if(origin!=null)
			{
				origin.name = name;
				origin.transform.parent = transform;
				origin.SetActive(false);
				
				originals[name] = origin;
				DuplicateObjects(origin, quantity);
			}
			else
			{
				Debug.LogError("Not found : " + folder + "/" + name);
			}
		}
	}
	
	private void DuplicateObjects(GameObject origin, int quantity)
	{
		if(!cached.ContainsKey(origin.name))	
			cached[origin.name] = new ArrayList();
		
		ArrayList arrayList = cached[origin.name] as ArrayList;
		// Tops the list up to quantity rather than adding quantity: with 2 copies pooled and
		// quantity 5 it makes 3, with 3 pooled and quantity 1 it makes none.
		for(int i=arrayList.Count; i<quantity; i++)
		{
			GameObject newObject = Object.Instantiate(origin);
			newObject.name = origin.name;
			newObject.transform.parent = transform;
			arrayList.Add(newObject);
		}
	}

	public void ReturnToCache(GameObject obj)
	{
		if(obj==null)	return;

		// Matching is by name, so an object renamed after leaving the pool, or never pooled, is
		// destroyed instead of returned.
		if(cached.ContainsKey(obj.name))
		{
			obj.SetActive(false);
			obj.transform.parent = transform;
			(cached[obj.name] as ArrayList).Add(obj);
		}
		else
		{
			Destroy(obj);
		}
	}
	
	/// <summary>
	/// Copies are destroyed unless Config.showLogo is set, templates only when complete is true;
	/// objects handed out and not returned are not tracked here and survive.
	/// </summary>
	public void CleanCache(bool complete = false)
	{
		if(!Config.GetThis().showLogo)
		{
			foreach(DictionaryEntry cacheObject in cached)
			{
				foreach(GameObject obj in cacheObject.Value as ArrayList)
				{
					GameObject.Destroy(obj);
				}
			}
			
			cached.Clear();
		}
		
		if(complete)
		{
			foreach(DictionaryEntry original in originals)
			{
				Destroy(original.Value as GameObject);
			}
			
			originals.Clear();
		}
		
		Resources.UnloadUnusedAssets();
	}
}
