using UnityEngine;
using System.Collections;

/// <summary>
/// Removes an object after a delay through CacheManager.ReturnToCache, so a pooled object goes
/// back to its pool and any other object is destroyed.
/// </summary>
public class DelayDestroy
{
	public static void Run(GameObject obj, float delay = 0)
	{
		// Runs on the CacheManager so the wait goes on even if obj is deactivated meanwhile.
		CacheManager.GetThis().StartCoroutine(Wait(obj, delay));
	}

	static IEnumerator Wait(GameObject obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		CacheManager.GetThis().ReturnToCache(obj);
	}
}
