/*
 * Places a fresh house_smoke2 object under parent, replacing any earlier one, and gives it two
 * smoke emitters at different offsets and scales.
 */
using UnityEngine;

public class MapSmoke2 : MonoBehaviour 
{	
	public static GameObject Init(Transform parent)
	{
		Transform lastSmoke2 = parent.Find("house_smoke2");
		if(lastSmoke2 != null)
		{
			Destroy(lastSmoke2.gameObject);
		}
		GameObject smokeHouse2 = CacheManager.GetThis().GetFromCache("house_smoke2", "Map");
		Transform smokeHouse2T = smokeHouse2.transform;
		smokeHouse2T.parent = parent;
		
		Transform lastMapSmoke = smokeHouse2T.Find("map_smoke1");
		if(lastMapSmoke != null)
		{
			Destroy(lastMapSmoke.gameObject);
		}
		Transform smokeHouse21 = CacheManager.GetThis().GetFromCache("map_smoke", "particles").transform;
		// Distinct names let later calls find and destroy each emitter separately, since both come
		// from the same map_smoke cache entry.
		smokeHouse21.name = "map_smoke1";
		smokeHouse21.transform.parent = smokeHouse2.transform;
		smokeHouse21.transform.localPosition = new Vector3(-40, 30 , 1);
		smokeHouse21.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		// Repeats the remove-then-attach step for the second emitter, which goes at (65, 45) with
		// 0.75 scale.
		lastMapSmoke = smokeHouse2T.Find("map_smoke2");
		if(lastMapSmoke != null)
		{
			Destroy(lastMapSmoke.gameObject);
		}
		Transform smokeHouse22 = CacheManager.GetThis().GetFromCache("map_smoke", "particles").transform;
		smokeHouse22.name = "map_smoke2";
		smokeHouse22.transform.parent = smokeHouse2.transform;
		smokeHouse22.transform.localPosition = new Vector3(65, 45, 1);
		smokeHouse22.transform.localScale = new Vector3(0.75f, 0.75f, 1);

		return smokeHouse2;
	}
}
