/*
 * Sets up a soul sprite from a color and, unless the animation is None, floats it away and returns
 * it to the cache. The color picks one of three sprites and a hue and saturation tint on the
 * material. Animated souls get a random spin, a scale-up to 1.4 and a counter-spinning particle
 * child. They stay invisible until Desplace's delay passes, then become opaque and move by the
 * target offset before going back to the cache.
 */
using UnityEngine;
using System.Collections;
using System;

public class Soul : MonoBehaviour
{
	public Config.SpriteColor spriteColor;

	public Sprite[] soul;

	private const float kSoulXMovement = 900;
	private const float kSoulYMovement = 1080;

	private const float kSoulDuration = 4;

	private const float kSoulRotationSpeed = 5;

	private const float kSoulScaleDuration = 2;
	private const float kSoulScaleDurationVariation = 2;
	
	public AudioClip SFX_enemy_soul;
	
	public enum SoulAnimation
	{
		SoulAnimationNone,
		SoulAnimationHorizontal,
		SoulAnimationVertical
	};
	
	public void soulWithColor(Config.SpriteColor spriteColor, float delay = 0, SoulAnimation animation = SoulAnimation.SoulAnimationVertical)
	{
		 initWithPosition(spriteColor, delay, animation);
	}

	private void initWithPosition(Config.SpriteColor spriteColor, float delay, Soul.SoulAnimation animation)
	{
		// Bombs and grey use soul[0], white uses soul[2] and every other color uses soul[1].
		if (spriteColor == Config.SpriteColor.kBombA || spriteColor == Config.SpriteColor.kBombB || spriteColor == Config.SpriteColor.kGrey)
		{
			GetComponent<SpriteRenderer>().sprite = soul[0];
		}
		else if (spriteColor == Config.SpriteColor.kWhite)
		{
			GetComponent<SpriteRenderer>().sprite = soul[2];
		}
		else
		{
			GetComponent<SpriteRenderer>().sprite = soul[1];
		}

		Vector2 hueAndSaturation = Config.GetThis().colorizeForColor(spriteColor, City.Type.Normal);

		// Always written, as souls come back from the cache: (1, 1) undoes an earlier tint.
		// Reading .material gives this renderer its own copy.
		GetComponent<Renderer>().material.SetFloat("_HueAdjust", hueAndSaturation.x);
		GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", hueAndSaturation.y);

		// The 0.78 alpha is kept only for SoulAnimationNone; animated souls are set to alpha 0
		// below and to 1 after the delay.
		GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.78f);

		if (animation != SoulAnimation.SoulAnimationNone)
		{
			Vector2 targetPosition = Vector3.zero;
			float speed = 1.0f;

			if (animation == SoulAnimation.SoulAnimationVertical)
			{
				targetPosition = new Vector2(0, kSoulYMovement);
				// The factor scales kSoulDuration, so the vertical rise lasts 3 to 3.8 seconds.
				// The horizontal factor of 0.25 to 0.45 gives 1 to 1.8 seconds, so a smaller
				// factor means a faster soul.
				speed = UnityEngine.Random.Range(0.75f, 0.95f);
			}
			else if (animation == SoulAnimation.SoulAnimationHorizontal)
			{

				float height = UnityEngine.Random.Range(100.0f, 200.0f);
				
				targetPosition = new Vector2(kSoulXMovement, height);
				speed = UnityEngine.Random.Range(0.25f, 0.45f);
			}

			transform.localScale = Vector3.one;
			
			// The integer Range excludes its upper bound, giving 0 to 359 degrees; the same value
			// also orients the particle.
			int rnd = UnityEngine.Random.Range(0, 360);
			
			transform.eulerAngles = Vector3.forward * rnd;

			StartCoroutine(RotateBy.Run(transform, kSoulRotationSpeed, 360));

			StartCoroutine(ScaleTo.GetThis().Run(transform, kSoulDuration * speed, (UnityEngine.Vector3.one * 1.4f)));

			GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			
			StartCoroutine(Desplace(delay, speed, (Vector3)targetPosition));

			// A soul reused from the cache may already carry its particle, so an existing child is
			// found first to avoid adding a second one.
			Transform particle = transform.Find("soul_particle");

			if (particle == null)
			{
				particle = CacheManager.GetThis().GetFromCache("soul_particle", "particles").transform;
				particle.parent = transform;
				particle.localPosition = Vector3.zero + Vector3.back;
				// The particle is set to the negated start angle and then spun -360, opposite to
				// the soul's own spin.
				particle.eulerAngles = Vector3.back * rnd;
			}
			
			StartCoroutine(RotateBy.Run(particle.transform, kSoulRotationSpeed, -360));

			particle.GetComponent<ParticleSystem>().startColor = Config.GetThis().ParticleColorForSpriteColor(spriteColor);
			
			// Range(0, 100) yields 0 to 99, so the test passes for 16 of the 100 values, giving
			// about a 16% chance of the sound.
			if (UnityEngine.Random.Range(0, 100) <= 15)
				AudioManager.PlaySound(SFX_enemy_soul, false, "SFX");
		}
	}

	private IEnumerator Desplace(float delay, float rndSpeed, Vector3 targetPosition)
	{
		// The sprite becomes visible only after this wait, so a staggered delay makes souls appear
		// one after another.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
		
		GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		yield return StartCoroutine(MoveBy.Run(transform, kSoulDuration * rndSpeed, targetPosition));

		// Once the move ends the soul goes back to the cache instead of being destroyed; that is
		// why the setup above resets sprite, tint, scale and rotation each time.
		CacheManager.GetThis().ReturnToCache(gameObject);
	}
}
