/*
 * A pooled expanding ring that fades in and out once and then returns itself to the pool. Init
 * takes an instance from CacheManager and calls InitComponent, which sets the start scale of 0.5
 * times scale and the position, then starts the tint and DoIdleAnimation. All coroutines run on
 * CacheManager, so they keep going when the aura's parent is disabled.
 */
using UnityEngine;
using System.Collections;

public class CityAura : MonoBehaviour
{
	private float cityAuraDuration = 0.4f;
	private float cityAuraInitialOpacity = 0.753f;
	private float cityAuraInitialScale = 0.5f;
	private float cityAuraFinalScale = 1.6f;
	
	public static CityAura Init(Vector3 position, float scale = 1.0f, float slowFactor = 1.0f)
	{
		GameObject go = CacheManager.GetThis().GetFromCache("city_aura", "objects");
		go.GetComponent<CityAura>().InitComponent(position, scale, slowFactor);
		return go.GetComponent<CityAura>();
	}
	
	public void InitComponent(Vector3 position, float scale = 1.0f, float slowFactor = 1.0f)
	{
		transform.localScale = new Vector3(cityAuraInitialScale * scale, cityAuraInitialScale * scale, 1.0f);
		transform.position = position;
		
		
		CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(transform, 0, new Color(1, 1, 1, cityAuraInitialOpacity), true, false));
		CacheManager.GetThis().StartCoroutine(DoIdleAnimation(position, scale, slowFactor));
	}
	
	IEnumerator DoIdleAnimation(Vector3 position, float scale = 1.0f, float slowFactor = 1.0f)
	{
		// Scale grows to 1.6 times scale over 0.4 times slowFactor seconds while opacity rises
		// over 0.05 s and then falls to 0 over the rest, so both end together; with slowFactor 2
		// that is 0.8 s, a 0.05 s fade in and a 0.75 s fade out.
		CacheManager.GetThis().StartCoroutine(ScaleTo.GetThis().Run(transform, cityAuraDuration * slowFactor, cityAuraFinalScale * scale));
		yield return CacheManager.GetThis().StartCoroutine(FadeTo.GetThis().Run(transform, 0.05f, cityAuraInitialOpacity));
		yield return CacheManager.GetThis().StartCoroutine(FadeTo.GetThis().Run(transform, cityAuraDuration * slowFactor - 0.05f, 0.0f));	
		// Returning reparents the aura under CacheManager, undoing any parent set by the caller
		// such as BattleButton.
		CacheManager.GetThis().ReturnToCache(gameObject);
	}
}
