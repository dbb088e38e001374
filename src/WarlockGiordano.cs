/*
 * Giordano's power selects every enemy of one colour and pulls them into a vortex.
 * ShootGiordanoWithColor spends the mana and records a stop colour. GiordanoChangeSelectedColor
 * cycles through colours, highlighting matches with fading selectors, until it lands on that
 * colour; then GiordanoStopChangingColor launches GiordanoStartVortexWithEnemies. That coroutine
 * grows the vortex. GiordanoStartVortexDidFinish then adds blinking rays and particles, and
 * GiordanoStartEnemyDestructionWithEnemies pulls each enemy in on a staggered delay.
 * giordanoEnemiesDying counts enemies in flight; when it drops back to zero the effect is torn
 * down and DidShoot runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarlockGiordano: Warlock
{
	public FloatingObject floating;

	/// <summary>
	/// Counts enemies launched toward the vortex and not yet removed. Reaching zero in
	/// GiordanoEnemyDidDie triggers cleanup.
	/// </summary>
	int giordanoEnemiesDying;

	int zGiordanoVortex = -290;
	float zGiordanoVortexParticles = -292;
	float zGiordanoEnemyParticles = -294;
	float zGiordanoVortexRay = -296;


	Vector3 giordanoVortexPosition = new Vector3(-570, 0, 0);

	ArrayList giordanoSelectorArray_ = new ArrayList();
	float originalZ;

	Transform invisibleVortex;
	Transform giordanoVortexRay1_;
	Transform giordanoVortexRay2_;
	Transform giordanoVortexRay3_;
	Transform giordanoVortexRay4_;

	ParticleSystem giordanoVortexParticles_;
	/// <summary>
	/// Set once a full colour cycle comes back to the starting colour. After that, colour changes
	/// are skipped.
	/// </summary>
	public bool onlyOneCOlor;

	//Sounds
	public AudioClip SFX_enemy_selection;
	public AudioClip SFX_giord_shoot;
	public AudioClip SFX_giord_portal;
	public AudioClip SFX_giord_absorb;
	public AudioClip SFX_giord_end;
	public AudioClip SFX_giord_thunder;

	public WarlockGiordano()
	{
	}

	public static WarlockGiordano Giordano()
	{
		GameObject Avatar = CacheManager.GetThis().GetFromCache("Giordano", "warlocks");
		WarlockGiordano warlock = Avatar.GetComponent<WarlockGiordano>();
		warlock.warlock_animation = Avatar.GetComponent<Animator>();
		warlock.Init();

		return warlock;
	}

	public override void Init()
	{
		InitWithSpritePlist("warlock5", "warlock5");

		type = Type.Giordano;

		CacheManager.GetThis().AddToCache("giordano_vortex", "warlocks", 1);
		floating = transform.Find("warlock").GetComponent<FloatingObject>();
		floating.Stop();
		transform.Find("giordano_shadow").GetComponent<SpriteRenderer>().enabled = true;

		// These are the base float and shadow offsets. GiordanoEnemyDestructionDidFinish restores
		// exactly these after the vortex has moved them.
		floating.position = new Vector3(0, 0, 0);
		floating.shadowPosition = new Vector3(0, -125, 3);
		floating.Play();
		PostInit();

	}

	public override void ShootGiordanoWithColor(Config.SpriteColor spriteColor)
	{
		GameLayer.GetThis().WarlockShootDidStart();
		status = Status.Shooting;
		ShootPowerGiordanoWithColor(spriteColor);
	}
	void ShootPowerGiordanoWithColor(Config.SpriteColor spriteColor)
	{
		RemoveActiveEffects();
		GameLayer.GetThis().stopWaitingForTouch();
		GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-ManaCost());
		// Only records the target colour. The cycling itself stops in
		// GiordanoChangeSelectedColorWithFadeDuration once it reaches that colour.
		GiordanoStopChangingColorAtColor(spriteColor);
	}

	protected override void GiordanoChangeSelectedColor()
	{
		GiordanoChangeSelectedColorWithFadeDuration(0.1f);
	}

	IEnumerator DelayedEnemiSelectionSound(float fadeDuration)
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(fadeDuration / 2));
		AudioManager.PlaySound(SFX_enemy_selection, false, "SFX");
	}

	protected override void GiordanoChangeSelectedColorWithFadeDuration(float fadeDuration)
	{
		var currentColor = giordanoCurrentSelectedColor;

		if(onlyOneCOlor)
			return;

		EnemyGrid.GetThis().UnselectAllEnemies();
		do
		{
			// Steps to the next colour, wrapping past 8 back to kFirstColor. It repeats until
			// selectEnemiesForColor finds enemies of that colour, so colours with no enemies are
			// passed over.
			giordanoCurrentSelectedColor += 1;
			if ((int)giordanoCurrentSelectedColor > 8)
			{
				giordanoCurrentSelectedColor = Config.GetThis().kFirstColor;
			}
		} while (EnemyGrid.GetThis().selectEnemiesForColor((int)giordanoCurrentSelectedColor, Warlock.Type.Giordano) == false);

		// Landing back on the starting colour means no other colour has selectable enemies, so
		// later calls return at once.
		if (giordanoCurrentSelectedColor == currentColor)
			onlyOneCOlor = true;

		GiordanoRemoveAllSelectorsWithFadeDuration(0.05f);

		// The selection sound waits half the fade, e.g. 0.05 s for a 0.1 s fade.
		StartCoroutine(DelayedEnemiSelectionSound(fadeDuration));

		foreach(Enemy enemy in EnemyGrid.GetThis().selectedEnemies)
		{
			GameObject atlasSelector = CacheManager.GetThis().GetFromCache("giordano_selector", "warlocks");
			atlasSelector.transform.position = enemy.transform.position;
			giordanoSelectorArray_.Add(atlasSelector.transform);
			atlasSelector.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			StartCoroutine(FadeTo.GetThis().Run(atlasSelector.transform, fadeDuration, 1));
			// Setting the parent keeps the world position set above. The local step along
			// Vector3.back then lowers z by one unit.
			atlasSelector.transform.parent = GameLayer.GetThis().transform;
			atlasSelector.transform.localPosition = atlasSelector.transform.localPosition + Vector3.back;
		}

		if(giordanoStopAtColor_ != Config.SpriteColor.kColorNone
			&& giordanoCurrentSelectedColor == giordanoStopAtColor_)
		{
			GiordanoStopChangingColor();
		}
	}



	protected override void GiordanoStopChangingColor()
	{
		// Stops any repeating calls to GiordanoChangeSelectedColor, freezing the selection on the
		// current colour.
		CancelInvoke("GiordanoChangeSelectedColor");
		StartCoroutine(GiordanoStartVortexWithEnemies(EnemyGrid.GetThis().selectedEnemies));
	}

	void GiordanoStopChangingColorAtColor(Config.SpriteColor spriteColor)
	{
		giordanoStopAtColor_ = spriteColor;
	}

	protected override void GiordanoRemoveAllSelectorsWithFadeDuration(float fadeDuration)
	{
		foreach(Transform giordanoSelector in giordanoSelectorArray_)
		{
			StartCoroutine(FadeTo.GetThis().Run(giordanoSelector.transform,fadeDuration, 0));
			DelayDestroy.Run(giordanoSelector.gameObject,fadeDuration);
		}
		giordanoSelectorArray_ = new ArrayList();
	}

	IEnumerator GiordanoStartVortexWithEnemies(List<Enemy> selectedEnemies)
	{
		GiordanoRemoveAllSelectorsWithFadeDuration(0.1f);

		if(global::SimpleJSON.MJsonTools.GetBool(powerDictionary_, "UseBlackScreen", false))
		{
			GameLayer.GetThis().tintScreenToBlack();
		}
		foreach(Enemy enemy in selectedEnemies)
		{
			enemy.doFearAnimation();
		}

		originalZ = transform.Find("warlock").localPosition.z;
		AudioManager.PlaySound(SFX_giord_shoot,false,"SFX");

		AudioManager.PlaySound(SFX_giord_portal,true,"SFX");

		GameObject vortex = CacheManager.GetThis().GetFromCache("giordano_vortex", "warlocks");
		vortex.transform.parent = transform;
		vortex.transform.position = giordanoVortexPosition;

		floating.Pause();
		transform.Find("giordano_shadow").GetComponent<SpriteRenderer>().enabled = false;
		// Moves the warlock to z = -290 - 100 = -390 and its shadow to -393, which keeps it 100
		// units below the vortex depth while the float restarts.
		floating.position = new Vector3(0, 0, zGiordanoVortex - 100);
		floating.shadowPosition = new Vector3(0, -125, -3 + zGiordanoVortex - 100);
		floating.Play();
		PositionUtilities.SetZ(vortex.transform, zGiordanoVortex, true);

		// An empty transform at the vortex centre that spins forever at one third of
		// VortexRotationSpeed. Enemies are reparented to it so they orbit while being absorbed.
		invisibleVortex = new GameObject().transform;
		invisibleVortex.name = "invisible_vortex";
		invisibleVortex.transform.parent = transform;
		invisibleVortex.transform.position = giordanoVortexPosition;
		PositionUtilities.SetZ(invisibleVortex.transform, zGiordanoVortex, true);
		StartCoroutine(RotateBy.ForEverRun(invisibleVortex,SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "VortexRotationSpeed", 0) / 3,360));


		giordanoVortex = vortex.transform.Find("vortex");
		float scaleDuration = SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "VortexScaleDuration", 0);
		StartCoroutine(FadeTo.GetThis().Run(giordanoVortex,0,0));
		StartCoroutine(ScaleTo.GetThis().Run(giordanoVortex,0,0.1f));
		StartCoroutine(RotateBy.ForEverRun(giordanoVortex,SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "VortexRotationSpeed", 0),360));

		giordanoVortexAura = vortex.transform.Find("tinted_aura_vortex");

		yield return StartCoroutine(FadeTo.GetThis().Run(giordanoVortexAura,0,0));
		yield return StartCoroutine(ScaleTo.GetThis().Run(giordanoVortexAura,0,0.1f));
		// The aura spins 1.5 times as fast as the vortex, and in the opposite direction.
		StartCoroutine(RotateBy.ForEverRun(giordanoVortexAura,SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "VortexRotationSpeed", 0) * 1.5f,-360));

		// In the growth phase the vortex scales to 1 over scaleDuration and fades in over half of
		// that time. The aura scales over 1.5 times scaleDuration and fades to 0.549 alpha.
		StartCoroutine(ScaleTo.GetThis().Run(giordanoVortex,scaleDuration,1));
		StartCoroutine(FadeTo.GetThis().Run(giordanoVortex,scaleDuration / 2,1));
		StartCoroutine(ScaleTo.GetThis().Run(giordanoVortexAura,scaleDuration * 1.5f,1));
		StartCoroutine(FadeTo.GetThis().Run(giordanoVortexAura,scaleDuration / 2,0.549f));


		// Waits 2 × scaleDuration, e.g. 2 s for a duration of 1. This outlasts the aura's 1.5 s
		// scale-up before the rays appear and the enemies move.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(scaleDuration * 1.5f + scaleDuration / 2));
		GiordanoStartVortexDidFinish();
		StartCoroutine(GiordanoStartEnemyDestructionWithEnemies(selectedEnemies));
	}

	void GiordanoStartVortexDidFinish()
	{
		GameObject ray = CacheManager.GetThis().GetFromCache("ray_vortex","warlocks");
		ray.transform.parent = GameLayer.GetThis().transform;
		giordanoVortexRay1_ = ray.transform.Find("ray_vortex1");
		// Ray offsets are relative to the vortex x of -570; ray 1, for example, sits at x = -605,
		// y = 200.
		giordanoVortexRay1_.localPosition = new Vector3(giordanoVortexPosition.x - 35,200,0);
		giordanoVortexRay2_ = ray.transform.Find("ray_vortex2");
		giordanoVortexRay2_.localPosition = new Vector3(giordanoVortexPosition.x - 30,-200,0);
		giordanoVortexRay3_ = ray.transform.Find("ray_vortex3");
		giordanoVortexRay3_.localPosition = new Vector3(giordanoVortexPosition.x - 100,208,0);
		giordanoVortexRay4_ = ray.transform.Find("ray_vortex4");
		giordanoVortexRay4_.localPosition = new Vector3(giordanoVortexPosition.x - 90,-208,0);
		// Every 0.5 s, after a 0.5 s start delay, a ray may blink, until cleanup cancels it.
		InvokeRepeating("GiordanoRandomVortexRayBlink", 0.5f,0.5f);

		giordanoVortexParticles_ = CacheManager.GetThis().GetFromCache("giordano_vortex_particle","particles").GetComponent<ParticleSystem>();
		giordanoVortexParticles_.transform.position = giordanoVortexPosition;
		PositionUtilities.SetZ(giordanoVortexParticles_.transform, zGiordanoVortex - 150, true);
		giordanoVortexParticles_.transform.parent = GameLayer.GetThis().transform;
	}
	IEnumerator GiordanoStartEnemyDestructionWithEnemies(List<Enemy> selectedEnemies)
	{
		giordanoEnemiesDying =0;
		float delayEnemiesToVortex = SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "DelayBetweenEnemiesToVortex", 0);
		float enemyMoveToVortexDuration = SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "EnemyMoveToVortexDuration", 0);

		// delay starts at 0 because the counter was just reset, then adds each enemy's random
		// pause of 0.05–0.2 s. The loop also waits that pause, so pauses of 0.1 then 0.12 start
		// the two moves at 0.2 s and 0.44 s.
		float delay = giordanoEnemiesDying * delayEnemiesToVortex;

		foreach(Enemy enemy in selectedEnemies)
		{
			float individualDelay = 0.05f + UnityEngine.Random.Range(0.0f, 0.15f);
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(individualDelay));
			delay += individualDelay;

			StartCoroutine(DoRotateEnemy(enemy, delay, enemyMoveToVortexDuration));
			StartCoroutine(DoEnemyDestruction(enemy, delay, enemyMoveToVortexDuration));
			giordanoEnemiesDying++;
		}

	}
	IEnumerator DoEnemyDestruction(Enemy enemy, float delay, float enemyMoveToVortexDuration)
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
		GiordanoAbsorbSFX();
		// First leg: a linear move to x = vortex x + 350 (-220) and y = half of kMaxYPos, keeping
		// z.
		yield return StartCoroutine(MoveTo.Run(enemy.transform, enemyMoveToVortexDuration, new Vector3(giordanoVortexPosition.x + 350,  Config.kMaxYPos/2f,enemy.transform.localPosition.z),global::MoveTo.Movement.Lineal));
		// Parenting the enemy to invisibleVortex makes it turn with the vortex while it spins,
		// shrinks to zero and moves to (0, 0) over 3 s.
		enemy.transform.parent = invisibleVortex;
		PositionUtilities.SetZ(enemy.transform, -90, true);
		StartCoroutine(RotateBy.Run(enemy.transform,3,360));
		StartCoroutine(ScaleTo.GetThis().Run(enemy.transform,3,0));
		yield return StartCoroutine(MoveTo.Run(enemy.transform, 3, new Vector3(0, 0, enemy.transform.localPosition.z), global::MoveTo.Movement.Lineal));
		enemy.removeFromGrid();
		GiordanoEnemyDidDie();
	}
	IEnumerator DoRotateEnemy(Enemy enemy, float delay, float enemyMoveToVortexDuration)
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
		StartCoroutine(RotateBy.Run(enemy.transform,enemyMoveToVortexDuration,360));
	}

	void GiordanoAbsorbSFX()
	{
		AudioManager.PlaySound(SFX_giord_absorb,false,"SFX");
	}

	void GiordanoEnemyDidDie()
	{
		giordanoEnemiesDying--;
		if(giordanoEnemiesDying==0)
		{
			StartCoroutine(GiordanoEnemyDestructionDidFinish());
		}
	}

	IEnumerator GiordanoEnemyDestructionDidFinish()
	{
		// Blinking is cancelled before the ray container is destroyed, so no tick touches a
		// destroyed ray.
		CancelInvoke("GiordanoRandomVortexRayBlink");
		DelayDestroy.Run(giordanoVortexRay1_.parent.gameObject,0);
		DelayDestroy.Run(giordanoVortexParticles_.gameObject,0);

		AudioManager.StopLoopedSound(SFX_giord_portal);
		AudioManager.PlaySound(SFX_giord_end,false,"SFX");

		// The vortex fades out over VortexScaleDuration before its root, the parent of "vortex",
		// is destroyed.
		yield return StartCoroutine(FadeTo.GetThis().Run(giordanoVortex,SimpleJSON.MJsonTools.GetFloat(powerDictionary_, "VortexScaleDuration", 0),0));

		DelayDestroy.Run(giordanoVortex.parent.gameObject,0);
		floating.Pause();
		transform.Find("giordano_shadow").GetComponent<SpriteRenderer>().enabled = true;
		floating.position = new Vector3(0, 0, 0);
		floating.shadowPosition = new Vector3(0, -125, 3);
		floating.Play();
		DidShoot();
	}

	void GiordanoRandomVortexRayBlink()
	{
		// || short-circuits, so at most one ray blinks per tick: the first whose roll passes.
		// Later rays are not rolled, and the thunder sound plays once.
		if(GiordanoRandomVortexRayBlink(giordanoVortexRay1_) ||
			GiordanoRandomVortexRayBlink(giordanoVortexRay2_) ||
			GiordanoRandomVortexRayBlink(giordanoVortexRay3_) ||
			GiordanoRandomVortexRayBlink(giordanoVortexRay4_))
		{
			AudioManager.PlaySound(SFX_giord_thunder,false,"SFX");
		}
	}

	bool GiordanoRandomVortexRayBlink(Transform ray)
	{
		// randomNum runs from 1 to 100 and must be below VortexRayProbability, so a value of 30
		// passes on 29 of the 100 outcomes.
		int randomNum = UnityEngine.Random.Range(0,100) + 1;
		if(randomNum < SimpleJSON.MJsonTools.GetInt(powerDictionary_, "VortexRayProbability", 0))
		{
			ray.GetComponent<Animator>().Play("ray");
			return true;
		}
		return false;
	}
}
