/*
 * Spawns a gum object from the cache at a given point, grows it, then sets off a blast that clears
 * enemies. ChewingGumWithPosition fetches and places the object and calls Init. Init starts the
 * growth coroutine. When that coroutine ends it calls DestructionAnimation, which plays the sound,
 * asks the game layer to destroy enemies and shake the screen, and spawns the effects. Every
 * spawned effect and the gum itself are handed to DelayDestroy timers.
 */
using UnityEngine;
using System.Collections;

public class ChewingGum : MonoBehaviour
{
	public AudioClip SFX_gun_explode;
	
	private ParticleSystem particlesScaling_;

	public static ChewingGum ChewingGumWithPosition(Vector3 position)
	{
		GameObject prefabParent = CacheManager.GetThis().GetFromCache("bubblegum", "objects");
		// The scale is reset on every fetch, so the growth in StartScale always starts from the
		// same small size.
		prefabParent.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		
		ChewingGum newGum = prefabParent.GetComponent<ChewingGum>();
		
		newGum.transform.position = position;
		
		newGum.Init();

		return newGum;
	}

	public void Init()
	{
		// DestructionAnimation hides the sprite, so an object fetched again from the cache must be
		// shown again here.
		GetComponent<SpriteRenderer>().enabled = true;
		
		StartCoroutine(StartScale());
		
		particlesScaling_ = CacheManager.GetThis().GetFromCache("chewing_gum_scaling", "particles").GetComponent<ParticleSystem>();
		particlesScaling_.transform.parent = transform;
		particlesScaling_.transform.localPosition = Vector3.back;
		DelayDestroy.Run(particlesScaling_.gameObject, 2.5f);
	}

	private IEnumerator StartScale()
	{
		// Waiting on the scale coroutine is what delays the blast until the growth has finished.
		yield return StartCoroutine(ScaleTo.GetThis().Run(transform, 2.5f, 1));
		
		DestructionAnimation();
	}

	public void DestructionAnimation()
	{
		AudioManager.PlaySound(SFX_gun_explode, false, "SFX");
		
		GameLayer.GetThis().DestroyEnemiesByChewingGum();
		
		StartCoroutine(GameLayer.GetThis().ShakeScreen());
		
		ParticleSystem particle = CacheManager.GetThis().GetFromCache("chewing_gum", "particles").GetComponent<ParticleSystem>();
		particle.transform.parent = transform;
		particle.transform.localPosition = new Vector3(267.0f, 40.0f, 0f);
		
		DelayDestroy.Run(particle.gameObject, 3);
		
		GetComponent<SpriteRenderer>().enabled = false;

		GameObject gumAura = CacheManager.GetThis().GetFromCache("gum_aura", "objects");
		gumAura.transform.position = new Vector3(-183.0f, 47.0f, -180.0f);
		DelayDestroy.Run(gumAura, .6f);
		
		// The gum outlives the 3-second blast particles parented to it, so they are not destroyed
		// with it early.
		DelayDestroy.Run(gameObject, 5);
	}
}
