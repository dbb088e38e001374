/*
 * Drives a spell object that drifts in a fixed direction and then turns into a cork, with
 * particles, sounds and screen effects along the way. Init must run first: it parents the object
 * under a FinalStageLayer, finds the child transforms, hides the cork by scaling it to zero, and
 * starts the endless aura spin and pulse loops. ShotSpell places the object, starts particles, and
 * after 1.8 s launches BecomeCork without waiting for it. FixedUpdate moves the object every
 * physics step. BecomeCork calls back into the parent layer to shake the screen, show the final
 * aura and whiten the screen.
 */
using UnityEngine;
using System.Collections;

public class CorkSpell : MonoBehaviour {
    //SFX
    public AudioClip SFX_tapon_appear;
	public AudioClip SFX_tapon_move;

	//PRIVATE
	private float corkSpellAuraRotationSpeed = 10.0f;
	private float corkSpellTotalDuration = 4.0f;
	/// <summary>
	/// Seconds of travel before the cork appears; ShotSpell's remaining wait and the cork's grow
	/// time both use total minus this, 4.0 - 1.8 = 2.2 s.
	/// </summary>
	private float corkInitialMovementDuration = 1.8f;
	private float corkDelayBeforeFinalIllustration = 3.0f;
	private float corkSpellInitialScale = 0.85f;
	private float corkSpellScaleDuration = 0.5f;
	
	private Vector2 direction;
	
	public Vector3 lastPosition;
	private Vector3 initialPosition;
	
	//Transforms
	private Transform spellAura;
	private Transform spell;
	private Transform cork;
	
	private FinalStageLayer parentLayer;

	private ParticleSystem particles;
    
	public void Init(Transform parent, Vector3 position){
		transform.parent = parent;
		transform.localPosition = position;
		parentLayer = parent.GetComponent<FinalStageLayer>();
		
		spell = transform.Find("final_spell/final_spell");
		spellAura = transform.Find("final_spell/final_spell_aura");
		cork = transform.Find("final_spell/cork");
		
		// Zero duration and zero scale hide the cork at once, so it can grow from nothing in
		// BecomeCork.
		StartCoroutine(ScaleTo.GetThis().Run(cork, 0, 0));
		
		StartCoroutine(RotateBy.ForEverRun(spellAura, corkSpellAuraRotationSpeed, 360)); 
		StartCoroutine("DoAnimation");

		// Stays null until ShotSpell fetches the particles, and StopParticles relies on that
		// having happened.
		particles = null;
	}

	IEnumerator DoAnimation(){
		while(true){
			// Each cycle shrinks the spell to 0.85 over 0.5 s and grows it back to 1, so one pulse
			// takes a second and repeats until coroutines stop.
			yield return StartCoroutine(ScaleTo.GetThis().Run(spell, corkSpellScaleDuration, corkSpellInitialScale));
			yield return StartCoroutine(ScaleTo.GetThis().Run(spell, corkSpellScaleDuration, 1));
		}
	}

	//Starts the animation
	public IEnumerator ShotSpell(Vector2 _direction, Vector2 position){
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		lastPosition = transform.position;
		initialPosition = transform.position;

		direction = _direction;

		//Play starting particles
        particles = CacheManager.GetThis().GetFromCache("spell_fired", "particles").GetComponent<ParticleSystem>();
        particles.transform.parent = transform;
        particles.transform.localPosition = new Vector3(0, 0, 1);
		particles.startColor = Config.GetThis().ColorForSpriteColor(Config.SpriteColor.kBlue);
		particles.Play();		
		
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(corkInitialMovementDuration));
		// BecomeCork lasts 2.2 + 2.8 + 0.2 = 5.2 s, longer than the 2.2 s left here, so whoever
		// waits on ShotSpell resumes while the cork sequence is still playing.
		StartCoroutine(BecomeCork());//NO SE PONE CON YIELD PORQUE ACABA DESPUES DEL PRIMER TIEMPO
		// With the 1.8 s wait above, ShotSpell finishes exactly 4.0 s after it starts.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(corkSpellTotalDuration - corkInitialMovementDuration));
	}

	void FixedUpdate(){
		float dt = Time.fixedDeltaTime;

		// Records the position before the step, so lastPosition trails the object by one physics
		// step.
		lastPosition = transform.position;
		Vector3 newPosition = new Vector3(lastPosition.x + direction.x*dt, lastPosition.y + direction.y*dt, lastPosition.z);
		// The object stops advancing once a step would reach x 520. For example, direction (100,
		// 0) with a 0.02 s step moves it 2 units per step until x is just under 520.
		if(newPosition.x < 520f){
			transform.position = newPosition;
		}
	}
	
	//Converts the spell mode into a cork, and starts the animation
	IEnumerator BecomeCork(){
		StartCoroutine(parentLayer.ShakeScreen());
        
		Transform explosionParticles = CacheManager.GetThis().GetFromCache("corkspell_transformation1", "particles").transform;
		explosionParticles.parent = transform.Find("final_spell");
		explosionParticles.localPosition = new Vector3(0, 0, -105);
        // Both particle bursts are destroyed after their delays, but auraBomb has no such call
        // here and stays attached under final_spell.
        DelayDestroy.Run(explosionParticles.gameObject, 3.0f);
        
        AudioManager.PlaySound(SFX_tapon_appear, false,  "SFX");
        AudioManager.PlaySound(SFX_tapon_move, false,  "SFX");

		Transform auraBomb = CacheManager.GetThis().GetFromCache("aura_bomb", "objects").transform;
		auraBomb.parent = transform.Find("final_spell");
		auraBomb.localPosition = new Vector3(0, 0, -104);

		Transform explosionParticles2 = CacheManager.GetThis().GetFromCache("corkspell_transformation2", "particles").transform;
		explosionParticles2.parent = transform.Find("final_spell");
		explosionParticles2.localPosition = new Vector3(0, 0, -104);
		DelayDestroy.Run(explosionParticles2.gameObject, 4.0f);

		// The spell hides and the cork shows. Because Init scaled the cork to zero, it grows to
		// full size over the next 2.2 s.
		spell.gameObject.SetActive(false);
		cork.gameObject.SetActive(true);
 
		yield return StartCoroutine(ScaleTo.GetThis().Run(cork, corkSpellTotalDuration - corkInitialMovementDuration, 1));
		// Waits 2.8 s, shows the aura, then waits 0.2 s more. This puts the white screen 3.0 s
		// after the cork reaches full size.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(corkDelayBeforeFinalIllustration - 0.2f));
		CorkFinalAura();
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f));
		StartCoroutine(parentLayer.WhiteScreen());
	}

	void StopParticles(){
		// Zero delay removes the particle object that ShotSpell fetched and parented to this
		// spell.
		DelayDestroy.Run(particles.gameObject, 0.0f);
	}

	void CorkFinalAura(){
		parentLayer.FinalCorkAura();
	}
}
