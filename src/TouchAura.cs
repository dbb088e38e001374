/*
 * Pooled touch effect that grows from half size while fading in and then out, then returns itself
 * to the cache; the two factories differ only in playing the spell sound and in scale.
 */
using UnityEngine;
using System.Collections;
 
public class TouchAura : UnityEngine.MonoBehaviour
{ 
	private int kTouchAuraInitialOpacity = 224;
	
	private float kTouchAuraDuration = 0.3f;
	
	private UnityEngine.Vector3 kTouchAuraInitialScale = new UnityEngine.Vector3(0.5f, 0.5f, 1);
	
	private float kTouchAuraFinalScale = 1.6f;
	
	public UnityEngine.AudioClip SFX_spell_ogmios;

	public static TouchAura Aura(UnityEngine.Vector3 position, float scale = 1) 
	{
		TouchAura a = CacheManager.GetThis().GetFromCache("TouchAura", "multiplayer").GetComponent<TouchAura>();
		a.Init(position, true, (float) scale);
		return a;
	}
	
	public static TouchAura AuraNOSFX(UnityEngine.Vector3 position) 
	{
		TouchAura a = CacheManager.GetThis().GetFromCache("TouchAura", "multiplayer").GetComponent<TouchAura>();
		a.Init(position, false, 1);
		return a;
	}

	public void Init(UnityEngine.Vector3 position, bool sfx = true, float scale = 1)
	{
		this.transform.position = position;
		// Resets the scale so each run starts at half size, whatever size the object was left at.
		this.transform.localScale = this.kTouchAuraInitialScale;
		this.StartCoroutine(this.animate(scale));

		if(sfx) {
			AudioManager.PlaySound(SFX_spell_ogmios, false, "SFX");
		}
	}
	
	IEnumerator animate(float scale)
	{
		float initialOpacity = this.kTouchAuraInitialOpacity;
		float duration = this.kTouchAuraDuration;
		
		// A scale above 1 gives full opacity and 0.4 s: scale 2 grows to 3.2, fades in over 0.05
		// s, then out over 0.35 s. Otherwise opacity is 224/255 and the duration 0.3 s.
		if(scale > 1) {
			initialOpacity = 255;
			duration = 0.4f;
		}

		this.StartCoroutine(ScaleTo.GetThis().Run(this.transform, duration, this.kTouchAuraFinalScale * scale));
		yield return this.StartCoroutine(FadeTo.GetThis().Run(this.transform, 0.05f, initialOpacity / 255));
		yield return this.StartCoroutine(FadeTo.GetThis().Run(this.transform, duration - 0.05f, 0));
		CacheManager.GetThis().ReturnToCache(this.gameObject);
	}

}
