/*
 * Runs the ambient fish on the map. Nine cached fish are placed, hidden, at fixed points and then
 * played in waves: each fish surfaces after its own random delay, stays visible for 1.65 s and
 * hides again. A shared counter tracks the fish still running, and the next wave starts only when
 * the last of them finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fishes : MonoBehaviour 
{
	public enum Type 
	{
		Green = 0,
		Purple
	}
	List<Transform> fishes = new List<Transform>();
	/// <summary>
	/// Number of fish still running in the current wave; when it reaches 0 the next wave starts.
	/// </summary>
	private int fishesAnimating;
	
	public static GameObject Init(Transform parent)
	{
		GameObject fishes = new GameObject();
		fishes.name = "fishes";
		fishes.transform.parent = parent;
		Fishes newFishes = fishes.AddComponent<Fishes>();
		newFishes.InitComponent();
		
		return fishes;
	}
	
	public void InitComponent()
	{
		AddFish(new Vector3(2327, 1500, -1), Type.Purple, false);
		AddFish(new Vector3(1702, 1166, -1), Type.Purple, false);
		AddFish(new Vector3(1719, 1251, -1), Type.Purple, true);
		AddFish(new Vector3(1822, 1322, -1), Type.Green, false);
		AddFish(new Vector3(1884, 1390, -1), Type.Green, true);
		AddFish(new Vector3(1690, 1235, -1), Type.Purple, true);
		AddFish(new Vector3(1755, 1322, -1), Type.Green, false);
		AddFish(new Vector3(2035, 1401, -1), Type.Green, true);
		AddFish(new Vector3(1875, 1315, -1), Type.Purple, true);

		DoRandomFishAnimtion();
	}
	
	private void AddFish(Vector3 position, Type fishType, bool flipX)
	{
		Transform fish = null;
		if(fishType == Type.Green)
		{
			fish = CacheManager.GetThis().GetFromCache("fish_green", "Map").transform;
		}
		else
		{
			fish = CacheManager.GetThis().GetFromCache("fish_purple", "Map").transform;
		}
		if(flipX == true)
		{
			// A negative x scale mirrors the fish horizontally.
			fish.localScale = new Vector3(-1, 1, 1);
		}
		fish.parent = transform;
		fish.localPosition = position;
		// Fish stay hidden until AnimateFish shows them.
		fish.gameObject.SetActive(false);
		
		fishes.Add(fish);
		
	}
	
	private void DoRandomFishAnimtion()
	{
		fishesAnimating = 0;
		foreach(Transform fish in fishes)
		{
			fishesAnimating += 1;
			// Random.Range(0, 61) / 10 is integer division, so the delay is a whole number of
			// seconds from 4 to 10; for example, a roll of 47 gives 4 + 4 = 8 s.
			float time = 4 + Random.Range(0, 61)/10;
			
			StartCoroutine(AnimateFish(fish, time));
		}
	}
	
	IEnumerator AnimateFish(Transform fish, float time)
	{
		yield return new WaitForSeconds(time);
		fish.gameObject.SetActive(true);
		fish.GetComponent<Animator>().Play("idle");
		yield return new WaitForSeconds(1.65f);
		fish.gameObject.SetActive(false);
		
		fishesAnimating--;
		if(fishesAnimating == 0)
		{
			DoRandomFishAnimtion();
		}
	}
}
