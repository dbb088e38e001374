/*
 * Shows a cached number scroll at a position, then floats it up 60 units, fades it out and returns
 * it to the cache after about 0.6 s.
 */
using UnityEngine;
using System.Collections;
 
public class TreasurePickedScroll : UnityEngine.MonoBehaviour
{
	public static TreasurePickedScroll Init(UnityEngine.Vector3 position, int value, float scale = 1) 
	{
		UnityEngine.GameObject s = CacheManager.GetThis().GetFromCache("treasure_picked_scroll", "objects");
		s.transform.localPosition = position;
		s.transform.localScale = new UnityEngine.Vector3(scale, scale, 1.0f);
		s.GetComponent<Numbers>().SetValue(value, false, 1f,0f);
		
		s.GetComponent<TreasurePickedScroll>().Do();
		return s.GetComponent<TreasurePickedScroll>();
	}
	
	public void Do()
	{
		this.StartCoroutine(this.DoIE());
	}
	
	IEnumerator DoIE()
	{
		// Instant fade to full opacity, needed because each run ends faded to zero before going
		// back to the cache.
		this.StartCoroutine(FadeTo.GetThis().Run(this.transform, 0f, 1f));
		this.StartCoroutine(MoveBy.Run(this.transform, 0.4f, new UnityEngine.Vector3(0,60,0)));
		yield return new WaitForSeconds(0.2f);
		yield return this.StartCoroutine(FadeTo.GetThis().Run(this.transform, 0.2f, 0.0f));
		yield return new WaitForSeconds(0.2f);
		CacheManager.GetThis().ReturnToCache(this.gameObject);
	}
}
