/*
 * Places a fresh house_smoke1 object with one smoke emitter under parent, destroying any earlier
 * one first so repeated calls keep a single copy.
 */
using UnityEngine;

public class MapSmoke1 : MonoBehaviour {
	
	public static GameObject Init(Transform parent)
	{
		Transform lastSmoke1 = parent.Find("house_smoke1");
		if(lastSmoke1 != null)
		{
			Destroy(lastSmoke1.gameObject);
		}
		GameObject smokeHouse1 = CacheManager.GetThis().GetFromCache("house_smoke1", "Map");
		Transform smokeHouse1T = smokeHouse1.transform;
		smokeHouse1T.parent = parent;
		
		// A cached house may still carry an emitter, so that emitter is removed before a new one
		// is attached.
		Transform lastMapSmoke = smokeHouse1T.Find("map_smoke");
		if(lastMapSmoke != null)
		{
			Destroy(lastMapSmoke.gameObject);
		}
		Transform smoke = CacheManager.GetThis().GetFromCache("map_smoke", "particles").transform;
		smoke.transform.parent = smokeHouse1.transform;
		smoke.transform.localPosition = new Vector3(10, 50, 1);
	
		return smokeHouse1;
	}
}
