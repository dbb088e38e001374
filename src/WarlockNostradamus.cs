/*
 * Runs a warlock whose single shot is charged by dragging a slider handle to its right end.
 * Dragging can be done by touch or by an X axis. NostradamusAddSlide builds the slider and
 * registers the input listeners. Reaching the end and releasing calls Shoot, which lights the
 * staff aura. NostradamusRobotEnter then brings in a big robot that pushes the enemy columns back
 * and leaves again. A final light and aura pass then calls DidShoot. The blocked flag is shared by
 * the touch and axis paths and decides which input may move the handle.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;


public class WarlockNostradamus : Warlock
{
	InputCooldown inputCooldownX;

	public Transform smoke;

	public Transform staffAura;
	List<Transform> nostradamusSlideBackgroundFrames;

	Transform nostradamusSlide_;
	Transform moveableSlider;

	private GameObject nostradamusRobot_;
	ParticleSystem nostradamusSmokeParticles_;

	/// <summary>
	/// Seconds the robot waits at its stop before the fire animation, smoke and enemy push begin.
	/// </summary>
	float kBigRobotDelayBeforeOpenMouth = 1.0f;
	/// <summary>
	/// The handle's X is clamped to the range from sliderMinFinalXPos to sliderMaxFinalXPos, and
	/// CheckShoot fires only when the handle is at or past this maximum.
	/// </summary>
	float sliderMaxFinalXPos = 200.0f;
	float sliderMinFinalXPos = -200.0f;
	/// <summary>
	/// Each entry pairs by index with one of the three background frames. A frame is hidden once
	/// the pointer X passes its breakpoint.
	/// </summary>
	float[] breakpoints =  { -140.0f, 25.0f, 185.0f };
	/// <summary>
	/// Scales axis input into a handle step: an axis value of -1 moves the handle 5 units to the
	/// right.
	/// </summary>
	float velocity = 5.0f;

	/// <summary>
	/// Set when a touch lands on the handle, which lets later moves drag it, and set again by
	/// Shoot. While it is set, axis input is ignored.
	/// </summary>
	bool blocked = false;
	
	
	public AudioClip SFX_shoot_nostradamus;
	public AudioClip SFX_close_nostradamus;
	public AudioClip SFX_out_nostradamus;
	public static WarlockNostradamus Nostradamus(){
		GameObject wlGO   = CacheManager.GetThis().GetFromCache("Nostradamus", "warlocks");
		WarlockNostradamus wl      = wlGO.GetComponent<WarlockNostradamus>();
		wl.warlock_animation = wlGO.GetComponent<Animator>();
		wl.Init();
		return wl;
	}
	
	public override void Init(){
		InitWithSpritePlist("warlock3", "warlock3");
		smoke = transform.Find("smoke");
		type = Warlock.Type.Nostradamus;
		// Gives this warlock a single shot.
		shotsRemaining = 1;
		PostInit();
	}

	public override void SetColor(Color color)
	{
		if (smoke != null) {
			smoke.GetComponent<SpriteRenderer>().color = color;
		}
		base.SetColor(color);
	}

	public void StopSmokeAnimation()
	{
		warlock_animation.Play("dont_smoke");
	}

	public override void DoIdleAnimation()
	{
		base.DoIdleAnimation();	
		warlock_animation.Play("smoke");
	}

	public override void Shoot()
	{ 
		base.Shoot();
		blocked = true;
		StaffAuraActivation();
		StopSmokeAnimation();
	}


	private void StaffAuraActivation(){	
		if (staffAura == null)	
			staffAura = transform.Find("staffAura");	
		staffAura.gameObject.SetActive(true);	
		// Spins the aura one full turn while it fades in, with both durations read from the power
		// settings.
		StartCoroutine(RotateBy.Run(staffAura, MJsonTools.GetFloat(powerDictionary_, "StaffAuraRotationDuration"), 360f));
		StartCoroutine(FadeTo.GetThis().Run(staffAura, MJsonTools.GetFloat(powerDictionary_, "StaffAuraFadeDuration"), 1f));	
	}	
	
	private void StaffAuraDeactivation(){	
		StartCoroutine(FadeTo.GetThis().Run(staffAura, MJsonTools.GetFloat(powerDictionary_, "StaffAuraFadeDuration"), 0f));	
		staffAura.gameObject.SetActive(false);	
	}
	
	public override IEnumerator NostradamusAddSlide()
	{ 
		blocked = false;
		nostradamusSlide_ = CacheManager.GetThis().GetFromCache("slider", "warlocks").transform;
		nostradamusSlide_.parent = GameLayer.GetThis().transform;
		InputManager.actualTag = "Warlock";
		gameObject.tag = "Warlock";
		if (tutorial) {
			nostradamusSlide_.SetZ(-600);
		} else {
			nostradamusSlide_.SetZ(-100);
		}
		moveableSlider = nostradamusSlide_.Find("slider2");
		nostradamusSlideBackgroundFrames = new List<Transform>();
		nostradamusSlideBackgroundFrames.Add(nostradamusSlide_.Find("slider1_part1"));
		nostradamusSlideBackgroundFrames.Add(nostradamusSlide_.Find("slider1_part2"));
		nostradamusSlideBackgroundFrames.Add(nostradamusSlide_.Find("slider1_part3"));

		InputManager.GetThis().AddButtonListener(gameObject, press => GameLayer.GetThis().OnButtonMageB(press), InputButtonListener.ButtonType.MageB);
		InputManager.GetThis().AddButtonListener(gameObject, press => GameLayer.GetThis().OnButtonMageA(press), InputButtonListener.ButtonType.MageA);
		InputManager.GetThis().AddAxisListener(gameObject, axis => OnButtonPointX(axis, InputButtonListener.ButtonType.DigitalPointX), InputButtonListener.ButtonType.DigitalPointX);
		InputManager.GetThis().AddAxisListener(gameObject, axis => OnButtonPointX(axis, InputButtonListener.ButtonType.AnalogPointX), InputButtonListener.ButtonType.AnalogPointX);

		// Removes any input_cooldown object left from an earlier slide, so only the new
		// InputCooldown below handles the X axis.
		foreach (Transform child in transform){
			if (transform.Find("input_cooldown") != null)
				Destroy(transform.Find("input_cooldown").gameObject);
		}
		// Axis input is run through this cooldown with a 0.2 second setting before it moves the
		// handle.
		inputCooldownX = InputCooldown.Init(transform, InputButtonListener.ButtonType.AnalogPointX, InputButtonListener.ButtonType.DigitalPointX, null, null, .2f);


		// The full-screen collider receives the touch presses and moves that drive the handle.
		// NostradamusRemoveSlide turns it off again.
		GameLayer.GetThis().screenCollider.gameObject.SetActive(true);
		InputManager.GetThis().AddTouchListener(GameLayer.GetThis().screenCollider.gameObject, (touch, pos) => Touch(touch));
		InputManager.GetThis().AddMoveListener(GameLayer.GetThis().screenCollider.gameObject, (pos, touchId) => UpdateSliderXPosition(pos, touchId));

		// Waits 0.2 seconds before handing the slide to the game layer.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(.2f));
		NostradamusAddSlideToLayer ();
	}

	void NostradamusAddSlideToLayer(){
		GameLayer.GetThis().StartWaitingForSlideWithSlide(nostradamusSlide_);
	}

	public override void NostradamusRemoveSlide(){
		if(nostradamusSlide_ != null){
			// Puts the handle back at the left end and shows every frame before the slide object
			// is destroyed.
			moveableSlider.SetX(sliderMinFinalXPos);
			foreach(Transform t in nostradamusSlideBackgroundFrames){
				t.gameObject.SetActive(true);
			}
			DelayDestroy.Run(nostradamusSlide_.gameObject, 0.0f);
		}
		if (GameLayer.GetThis())
			GameLayer.GetThis().screenCollider.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only a negative axis value pushes the handle right. Zero or a positive value counts as a
	/// release: it shoots if the handle is at the end, then snaps the handle back. The touchId of
	/// -1 skips the grab test in UpdateSliderXPosition.
	/// </summary>
	private void OnButtonPointX(float point, InputButtonListener.ButtonType type = InputButtonListener.ButtonType.None){ 
		if (blocked) return;	
		point = inputCooldownX.DoubleAxis(type, point);
		if(point < 0){
			UpdateSliderXPosition(new Vector2(moveableSlider.position.x + Mathf.Abs(point) * velocity, moveableSlider.position.y), -1);
		}else{
			CheckShoot();
			UpdateSliderXPosition(new Vector2(sliderMinFinalXPos, 0.0f), -1);
		}
	}

	private void Touch(bool touch){
		// On release, the shot fires only if the handle was left at the right end. The handle then
		// returns to the left, and blocked is cleared for the next grab.
		if (!touch) {
			CheckShoot(); 
			UpdateSliderXPosition(new Vector2(sliderMinFinalXPos, 0.0f), 0);
			blocked = false;
		}
	}

	private void CheckShoot(){
		if(moveableSlider.position.x >= sliderMaxFinalXPos){ 
			Shoot();
		}
	}

	/// <summary>
	/// A touch grabs the handle only if it lands within 150 units horizontally and 75 vertically of
	/// the handle's centre. Until then, touch moves are ignored, while axis moves (touchId -1)
	/// always pass.
	/// </summary>
	private void UpdateSliderXPosition(Vector2 position, int touchId = 0){
		if (!blocked) {
			if (position.x > moveableSlider.position.x - 150 && position.x < moveableSlider.position.x + 150 && position.y > moveableSlider.position.y - 75  && position.y < moveableSlider.position.y + 75 && touchId != -1)
				blocked = true;
		}
		if (!blocked && touchId != -1) return;
		// Example: an X of 260 clamps to 200, and -230 clamps to -200.
		if (position.x >= sliderMaxFinalXPos){
			moveableSlider.SetX(sliderMaxFinalXPos);
		}else if (position.x <= sliderMinFinalXPos){
			moveableSlider.SetX(sliderMinFinalXPos);
		}else{
			moveableSlider.SetX(position.x);
		}
		// Frames are matched to breakpoints by index using the unclamped X. For X = 100, frames 0
		// and 1 are hidden (100 > -140 and 100 > 25), and frame 2 stays visible (100 <= 185).
		for (var i = breakpoints.Length - 1; i >= 0; i--){
			if (position.x > breakpoints[i]) {
				nostradamusSlideBackgroundFrames[i].gameObject.SetActive(false);
			}else{
				nostradamusSlideBackgroundFrames[i].gameObject.SetActive(true);
			}
		}
	}

	
	/// <summary>
	/// Fades a light in, holds it, fades it out and destroys it. A prefix of "2" reads the
	/// alternate keys, such as SuperAuraFadeDuration2.
	/// </summary>
	public IEnumerator NostradamusRobotEnterLight(string duration_prefix = ""){
		var nostradamusLight = CacheManager.GetThis().GetFromCache("Nostradamus_light", "warlocks");
		yield return StartCoroutine(FadeTo.GetThis().Run(nostradamusLight.transform, MJsonTools.GetFloat(powerDictionary_, "SuperAuraFadeDuration" + duration_prefix), 1));
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(MJsonTools.GetFloat(powerDictionary_, "SuperAuraDuration" + duration_prefix)));
		yield return StartCoroutine(FadeTo.GetThis().Run(nostradamusLight.transform, MJsonTools.GetFloat(powerDictionary_, "SuperAuraFadeDuration" + duration_prefix), 0));
		DelayDestroy.Run(nostradamusLight, 0.0f);
	}
	
	/// <summary>
	/// The aura fades in, then widens on X while fading out over the same duration. Only when
	/// didShoot is true does it end the shot with DidShoot, after the fade.
	/// </summary>
	private IEnumerator NostradamusRobotEnterBigRobotAura(bool didShoot = false){
		var bigRobotAura = CacheManager.GetThis().GetFromCache("big_robot_aura", "warlocks");
		yield return StartCoroutine(FadeTo.GetThis().Run(bigRobotAura.transform, MJsonTools.GetFloat(powerDictionary_, "BigRobotAuraFadeDuration"), 1));
		Vector3 new_scale = new Vector3(MJsonTools.GetFloat(powerDictionary_, "BigRobotAuraScaleFactor"), 1.0f, 1.0f);
		StartCoroutine(ScaleTo.GetThis().Run(bigRobotAura.transform, MJsonTools.GetFloat(powerDictionary_, "BigRobotAuraScaleDuration"), new_scale));
		yield return StartCoroutine(FadeTo.GetThis().Run(bigRobotAura.transform, MJsonTools.GetFloat(powerDictionary_, "BigRobotAuraScaleDuration"), 0));
		if (didShoot){
			DidShoot();
		}
		DelayDestroy.Run(bigRobotAura, 0.0f);
	}
	
	private IEnumerator NostradamusRobotEnterBigRobot(){
		nostradamusRobot_ = CacheManager.GetThis().GetFromCache("big_robot", "warlocks");
		// Moves the robot linearly to a fixed on-screen stop. The steps below run only after it
		// arrives.
		yield return StartCoroutine(MoveTo.Run(nostradamusRobot_.transform,  MJsonTools.GetFloat(powerDictionary_, "BigRobotMovementDuration"), new Vector3(-960f, 90.0f, -310f), MoveTo.Movement.Lineal)); 
		StaffAuraDeactivation();
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kBigRobotDelayBeforeOpenMouth)); 
		NostradamusStartSmokeParticles();
		nostradamusRobot_.GetComponent<Animator>().Play("fire");
		NostradamusRobotOpenMouthSound();
		StartCoroutine(NostradamusDoEnemiesJumpBack()); 
	}
	
	/// <summary>
	/// Starts the light, the aura (without ending the shot) and the robot entry together. The
	/// robot's exit later triggers the final light and the aura that calls DidShoot.
	/// </summary>
	public override void NostradamusRobotEnter(){
		if (MJsonTools.GetBool(powerDictionary_, "UseBlackScreen")) {
			GameLayer.GetThis().tintScreenToBlack();
		}
		StartCoroutine(NostradamusRobotEnterLight());
		var nostradamusLight = CacheManager.GetThis().GetFromCache("Nostradamus_light", "warlocks");
		nostradamusLight.transform.parent = GameLayer.GetThis().transform;
		DelayDestroy.Run(nostradamusLight , 0.8f);
		StartCoroutine(NostradamusRobotEnterBigRobotAura(false));
		StartCoroutine(NostradamusRobotEnterBigRobot());
	}
	
	private void NostradamusRobotOpenMouthSound(){
		AudioManager.PlaySound(SFX_shoot_nostradamus, false, "SFX");
	}
	
	private void NostradamusRobotCloseMouthSound(){
		AudioManager.PlaySound(SFX_close_nostradamus, false, "SFX");
	}
	
	private void NostradamusRobotExitSound(){
		AudioManager.PlaySound(SFX_out_nostradamus, false, "SFX");
	}
	
	/// <summary>
	/// A plain method that starts the exit coroutine, so it can be named as the callback in
	/// NostradamusDoEnemiesJumpBack.
	/// </summary>
	private void DoNostradamusRobotExit(){
		StartCoroutine(NostradamusRobotExit());
	}
	
	private IEnumerator NostradamusRobotExit(){
		// The smoke object is destroyed 2 seconds after it stops, and the field is cleared.
		nostradamusSmokeParticles_.Stop();
		DelayDestroy.Run(nostradamusSmokeParticles_.gameObject, 2.0f);
		nostradamusSmokeParticles_ = null;
		NostradamusRobotCloseMouthSound();
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(.2f));
		NostradamusRobotExitSound();
		// Slides the robot off to the left, then destroys it and starts the closing light and aura
		// that finish the shot.
		yield return StartCoroutine(MoveTo.Run(nostradamusRobot_.transform, MJsonTools.GetFloat(powerDictionary_, "BigRobotMovementDuration"), new Vector3(-1700f, 0.0f, -310f), MoveTo.Movement.Lineal));
		DelayDestroy.Run(nostradamusRobot_, 0.0f);
		NostradamusFinalLight();
	}
	
	private void NostradamusStartSmokeParticles(){
		var smokeParticles = CacheManager.GetThis().GetFromCache("nostradamus_smoke", "particles");
		smokeParticles.transform.parent = nostradamusRobot_.transform;
		// Parented to the robot so the smoke follows it, offset from the robot's origin.
		smokeParticles.transform.localPosition = new Vector3(150f, -200f, 1f);
		nostradamusSmokeParticles_ = smokeParticles.GetComponent<ParticleSystem>();
	}
	
	private void NostradamusFinalLight(){
		StartCoroutine(NostradamusRobotEnterLight("2"));
		StartCoroutine(NostradamusRobotEnterBigRobotAura(true));
	}
	
	private IEnumerator NostradamusDoEnemiesJumpBack(){
		// The push distance comes from the current level's setting and is capped at one less than
		// the column count. With 5 columns, a setting of 6 becomes 4.
		var jumps = MJsonTools.GetInt(powerDictionary_, "PushColumnsLevel" + level);
		if (jumps >= EnemyGrid.GetThis().ColumnCount() - 1){
			jumps = (EnemyGrid.GetThis().ColumnCount() - 1);
		}
		if (jumps > 0){
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(Enemy.kEnemyDelayBeforeMovement)); 
			// Moves enemies back by the number of jumps. The exit callback is given as a string
			// name, so renaming DoNostradamusRobotExit is not caught at compile time.
			StartCoroutine(EnemyGrid.GetThis().moveAllEnemiesWithJumps(-jumps, gameObject, "DoNostradamusRobotExit"));
		}else{
			// With nothing to push, the robot waits one second and then leaves.
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(1.0f)); 
			DoNostradamusRobotExit();
		}
	}
}
