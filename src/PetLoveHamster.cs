/*
 * Runs the love hamster pet's attack: a cached aura flash and two sounds, then a shoot animation
 * with heart particles, after which GameLayer is told the shot ended and the pet returns to idle.
 * The steps are chained coroutines, and particles_ carries the particle system from
 * StartLoveParticles to StopLoveParticles.
 */
using UnityEngine;
using System.Collections;
 
public class PetLoveHamster : Pet
{
	public UnityEngine.ParticleSystem particles_;
	
	public UnityEngine.AudioClip SFX_hamster_active;
	
	public UnityEngine.AudioClip SFX_hamster_shoot;
	
	public UnityEngine.AudioClip SFX_hit_shine;
	
	public static PetLoveHamster Pet()
	{
		UnityEngine.GameObject g = CacheManager.GetThis().GetFromCache("pet_lovehamster", "pets");
		PetLoveHamster p = g.GetComponent<PetLoveHamster>();
		p.Init();
		return p;
	}
	
	public void Init() 
	{
		particles_ = null;
		
		// Only Init sets the flag back to true; LovehamsterLoveAnimation clears it.
		isLovehamsterAvailable = true;
		DoIdleAnimation();	
	}

	public override IEnumerator LovehamsterLoveAnimation()
	{		
		this.isLovehamsterAvailable = false;
		
		UnityEngine.GameObject blinkAnimation = CacheManager.GetThis().GetFromCache("aura_combo", "objects");
		blinkAnimation.transform.parent = this.transform;
		blinkAnimation.transform.localPosition = new UnityEngine.Vector3(52,-23,-1);
		
		AudioManager.PlaySound(SFX_hit_shine, false, "SFX");
		AudioManager.PlaySound(SFX_hamster_active, false, "SFX");
		
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
		
		DelayDestroy.Run(blinkAnimation, 0f);
		
		// Started, not yielded, so this coroutine ends about 0.5 s in while the shoot keeps
		// running.
		this.StartCoroutine(StartLoveAnimation());
	}
	
	IEnumerator StartLoveAnimation()
	{
		AudioManager.PlaySound(SFX_hamster_shoot, false, "SFX");
		this.transform.Find("image").GetComponent<UnityEngine.Animator>().Play("shoot");
		
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f));

		StartLoveParticles();
		
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0.4f));
		
		this.StartCoroutine(StopLoveParticles());

		GameLayer.GetThis().LovehamsterShootDidEnd();	
		DoIdleAnimation();
	}
	
	private void StartLoveParticles()
	{
		UnityEngine.GameObject p = CacheManager.GetThis().GetFromCache("lovehamster_hearts", "particles");
		p.transform.parent = this.transform;
		p.transform.localPosition = new UnityEngine.Vector3(41,-31,-1);
		
		particles_ = p.GetComponent<UnityEngine.ParticleSystem>();
	}
	
	private IEnumerator StopLoveParticles()
	{
		// Stops emission, then waits 2 s so live hearts can fade before the object is destroyed;
		// needs StartLoveParticles to have run first.
		particles_.Stop();
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(2));
		DelayDestroy.Run(particles_.gameObject, 0f);
	}
}
