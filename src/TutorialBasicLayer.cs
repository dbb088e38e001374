/*
 * Runs a scripted basic tutorial on top of GameLayer: a TutorialStatus field moves the player
 * through aiming, a combo/cascade shot, cancelling a shot, opening the candy menu, picking a
 * candy, collecting treasures and a final touch. Input listeners feed Touch and TouchMoved, which
 * filter events by status and by the isBusy/isWaiting flags. Overridden GameLayer hooks
 * (ShootSpell, NextCicle, CheckForNextCicleWithEndTarget, SpellDidLeftScreen, MakeNextSpellReady,
 * CheckGameComplete) advance the status and show balloon text from cachedString. Init must run
 * before GameStart, because it creates balloonUp and fills cachedString.
 */
using UnityEngine;
using System.Collections;

public class TutorialBasicLayer : GameLayer {
	
	public float tutorialBalloonFadeDuration = 0.2f;
	/// <summary>
	/// Neither this nor tutorialDelayBeforeCascadeDestruction is read in this class.
	/// </summary>
	public float tutorialDelayBeforeComboDestruction = 3.0f;
	public int tutorialDelayBeforeCascadeDestruction = 3;
	/// <summary>
	/// Delay before each tutorial balloon appears; it is added to tutorialDelayBeforeHandShowed
	/// before the first aiming hand starts.
	/// </summary>
	public float tutorialDelayBeforeBalloonShow;
	
	public AudioClip SFX_menu_dialogue_click;
	public AudioClip SFX_menu_dialogue_ok;
	public AudioClip SFX_map_city_nope;
	
	/// <summary>
	/// Stored with selector by CheckForNextCicleWithEndTargetIE and passed back to
	/// CheckForNextCicleWithEndTarget later, from CicleAfterBalloon or PostCancelStep.
	/// </summary>
	GameObject target; // Don't use the target GameObject without Reference!
	string selector;

	/// <summary>
	/// World-Y band (set to -40..40 in Init) that the trigger button must lie in for the first shot
	/// to count as correctly aimed.
	/// </summary>
	float correctShootAimingMinY;
	float correctShootAimingMaxY;
	bool waitingForHandToBeShowed;
	/// <summary>
	/// True while a balloon is animating, or while ShowBalloonWithString was asked to keep input
	/// blocked; Touch and TouchMoved return early while it is set.
	/// </summary>
	bool isBusy;
	bool isWaiting;
	bool cancelShootEnabled;
	/// <summary>
	/// Remembers whether the trigger was last inside the band, so the OK sound and text swap only
	/// fire when the trigger crosses its edge.
	/// </summary>
	bool correctPosition;
	/// <summary>
	/// Touch resets this to false, and CancelAiming sets it to true before testing it.
	/// </summary>
	bool canceled;
	Balloon balloonUp;
	Transform lbTouch;

	public enum TutorialStatus {
		waitingForAimingUp,
		comboCascade,
		candyMenuMustBeOpened,
		candyMustBeSelected,
		waitingForTreasures,
		waitingForTouch,
		warlockMustBeActivated,
		warlockMustBeUsed,
		manaBottleMustBeUsed,
		waitingFinalTouch,
		ended,
		inactive,
		waitingForCascade,
		waitingForCancelShoot,
		shootCanceled,
		none
	};

	/// <summary>
	/// Starts as none in AddInputs and becomes waitingForAimingUp in GameStartDidFinishIE; ended is
	/// set after the final touch.
	/// </summary>
	TutorialBasicLayer.TutorialStatus tutorialStatus;

	float labelTouchFadeInterval = 0.5f;
	float tutorialDelayBeforeHandShowed = 0.5f;
	float tutorialHandMovementDuration = 1.5f;
	float tutorialHandTouchAnimationDuration = 0.7f;
	float tutorialHandScaleWhenTouching = 0.6f;
	float tutorialHandTriggerOpacity = 0.5f;
	float tutorialInitialTriggerVarPosY = -350f;
	float tutorialDelayAfterBalloon = 4.5f;
	float tutorialCancelAreaFadeAnimationDuration = 0.8f;

	/// <summary>
	/// Z depths: the hand sits at the lowest z of the three, the candy menu next, then the
	/// balloons.
	/// </summary>
	int tutorialZHand = -504;
	int tutorialZCandyLayer = -501;
	int tutorialZBallons = -500;

	/// <summary>
	/// Every listener routes into this class, so status checks in Touch, TouchMoved and
	/// CancelAiming decide which inputs count. The listener names ("Shooter", "Layer",
	/// "spell_ready_obj", "ShooterLayer") are matched later by TouchBegan and TouchEnded.
	/// </summary>
	protected override void AddInputs() {
		this.tutorialStatus = TutorialBasicLayer.TutorialStatus.none;

		InputManager.GetThis().AddTouchListener(shooter, delegate(bool touch, Vector2 pos) {
			this.Touch(touch, "Shooter");
		});
		InputManager.GetThis().AddTouchListener(this.gameObject, delegate(bool touch, Vector2 pos) {
			this.Touch(touch, "Layer");
		});
		InputManager.GetThis().AddTouchListener(spell_ready.gameObject, delegate(bool touch, Vector2 pos) {
			this.Touch(touch, "spell_ready_obj");
		});

		InputManager.GetThis().AddMoveListener(shooter, delegate(Vector2 pos, int touchId) {
			this.TouchMoved(pos, touchId);
		});

		InputManager.GetThis().AddCancelListener(this.shooter, delegate(bool cancel, Vector2 pos) {
			this.CancelAiming(cancel);
		});

		// The Shoot button reports as "ShooterLayer"; TouchEnded uses that exact name to accept
		// the cancel-shot step.
		InputManager.GetThis().AddButtonListener(this.gameObject, delegate(bool touch) {
			this.Touch(touch, "ShooterLayer");
		}, InputButtonListener.ButtonType.Shoot);

		InputManager.GetThis().AddButtonListener(this.gameObject, delegate(bool press) {
			TreasureLayer.GetThis().PickCoin(press);
		}, InputButtonListener.ButtonType.PickCoinsGems);

		InputManager.GetThis().AddButtonListener(this.gameObject, delegate(bool press) {
			this.Touch(press, "spell_ready_obj");
		}, InputButtonListener.ButtonType.CandyMenuBall);

		InputManager.GetThis().AddButtonListener(this.gameObject, delegate(bool press) {
			this.OnCancel(press);
		}, InputButtonListener.ButtonType.Cancel);

		InputManager.GetThis().AddAxisListener(this.gameObject, delegate(float axis) {
			this.TouchMoved(axis);
		}, InputButtonListener.ButtonType.AnalogPointY);

		InputManager.GetThis().AddAxisListener(this.gameObject, delegate(float axis) {
			this.TouchMoved(axis);
		}, InputButtonListener.ButtonType.DigitalPointY);
	}

	string[] cachedString;

	/// <summary>
	/// Puts the trigger at the start position -350, builds the hidden balloon, and pre-wraps all
	/// twelve tutorial strings so later steps only index the array.
	/// </summary>
	public void Init() {
		this.updateAimingAngleWithTouchPoint(tutorialInitialTriggerVarPosY);

		triggerAura.deactivateAura();

		balloonUp = Balloon.CreateBalloon(Balloon.Type.Up, false, string.Empty);
		balloonUp.transform.parent = this.transform;
		correctShootAimingMinY = -40f;
		correctShootAimingMaxY = 40f;

		waitingForHandToBeShowed = false;

		correctPosition = true;

		cachedString = new string[12];
		for (int i=0; i<cachedString.Length; i++) {
			// Keys are zero-padded and one-based: i = 0 reads "Tutorialbasics_01", i = 11 reads
			// "Tutorialbasics_12".
			cachedString[i] = TextUtilities.WrapText(Balloon.maxTextWidth, balloonUp.textMesh, StringResources.GetThis().GetString("Tutorialbasics_" + (i+1).ToString("00")));
		}

		balloonUp.Hide(true);
		balloonUp.DeactivateCollider();

		PositionUtilities.SetZ(balloonUp.transform, tutorialZBallons);

		currentTurnGamePlayerData_.CandyMenu().SetCandyCountForTutorial();

		TreasureLayer.GetThis().SetTutorial();

		isBusy = false;
		isWaiting = false;
		cancelShootEnabled = false;

		this.transform.Find("candy_menu").position = new Vector3(-300, 0, this.tutorialZCandyLayer);

		LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);
	}
		
	public override void GameStart() {
		GameStartDidFinish();
	}

	public override void GameStartDidFinish() {
		this.StartCoroutine(GameStartDidFinishIE());
	}

	/// <summary>
	/// Shows the aiming prompt, waits for the balloon delay plus 0.5 s, and only then starts the
	/// hand and calls the base start.
	/// </summary>
	IEnumerator GameStartDidFinishIE() {
		tutorialStatus = TutorialStatus.waitingForAimingUp;

		this.StartCoroutine(ShowBalloonWithString(cachedString[0], tutorialDelayBeforeBalloonShow, false));
		yield return new WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialDelayBeforeHandShowed);
		// Started by name so that TouchEnded can stop it with StopCoroutine("ShowAimingHand").
		this.StartCoroutine("ShowAimingHand");
		base.GameStartDidFinish();
	}

	public override void MakeNextSpellReady() {
		this.StartCoroutine(MakeNextSpellReadyIE());
	}

	/// <summary>
	/// Always readies a red spell. In candyMenuMustBeOpened it keeps input blocked (willBusy true)
	/// until the balloon is shown, the hand delay has passed and the hand is started. In inactive
	/// it moves on to waitingForCascade, shows string 8 and restores the aiming UI 3.5 s later.
	/// </summary>
	IEnumerator MakeNextSpellReadyIE() {
		MakeNextSpellReadyWithColor(Config.SpriteColor.kRed, true);
		gameUIA.SetNextSpriteColor(Config.SpriteColor.kRed);

		if (this.tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened) {
			yield return this.StartCoroutine(ShowBalloonWithString(cachedString[3], tutorialDelayBeforeBalloonShow, true));
			yield return new WaitForSeconds(tutorialDelayBeforeHandShowed);
			this.StartCoroutine("ShowCandyMenuHand");
			this.isBusy = false;
		}
		else if (this.tutorialStatus == TutorialBasicLayer.TutorialStatus.inactive) {
			tutorialStatus = TutorialBasicLayer.TutorialStatus.waitingForCascade;
			yield return this.StartCoroutine(ShowBalloonWithString(cachedString[8], tutorialDelayBeforeBalloonShow, false));
			yield return new WaitForSeconds(tutorialDelayAfterBalloon - 1f);
			HideBalloon();
			ActivateAimingUI();
		}
	}

	void NoWaiting() {
		isWaiting = false;
	}

	/// <summary>
	/// Sets isBusy for the whole delay and animation, then leaves it at willBusy. The scale pair is
	/// an instant jump to 0.8 followed by a 0.4 s grow to 1.
	/// </summary>
	IEnumerator ShowBalloonWithString(string balloonString, float delay, bool willBusy = false) {
		isBusy = true;
		yield return new WaitForSeconds(delay);
		balloonUp.SetText(balloonString);
		DialogueSound();
		balloonUp.Show();
		this.StartCoroutine(ScaleTo.GetThis().Run(balloonUp.transform, 0.0f, 0.8f));
		balloonUp.SetColor(Color.black);
		yield return this.StartCoroutine(ScaleTo.GetThis().Run(balloonUp.transform, 0.4f, 1f));
		isBusy = willBusy;
	}

	void DialogueSound() {
		AudioManager.PlaySound(SFX_menu_dialogue_click);
	}

	public override void GameComplete() {
		base.GameComplete();
		this.StartCoroutine(ShowBalloonWithString(cachedString[4], tutorialDelayBeforeBalloonShow, false));
	}

	public void ShowComboTutorialMessage() {
		this.StartCoroutine(ShowBalloonWithString(cachedString[1], tutorialDelayBeforeBalloonShow, false));
	}

	public void ShowCascadeTutorialMessage() {
		HideBalloon();
		this.StartCoroutine(ShowBalloonWithString(cachedString[2], tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration, false));
	}

	void WaitingForTouch() {
		waitingForTouch = true;
	}

	/// <summary>
	/// Reuses an existing lb_touch child if there is one; otherwise it takes one from the cache and
	/// parents it here, then shows it.
	/// </summary>
	void ShowTouchLabel() {
		if (this.transform.Find("lb_touch") != null)
			lbTouch = this.transform.Find("lb_touch");
		if (lbTouch == null) {
			lbTouch = CacheManager.GetThis().GetFromCache("lb_touch", "objects").transform;
			
			lbTouch.parent = this.transform;
		}

		lbTouch.gameObject.SetActive(true);

		WaitingForTouch();
	}

	void HideTouchLabel() {
		lbTouch.gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing during candyMenuMustBeOpened. An open menu is only closed when the candy menu
	/// is not in tutorial mode.
	/// </summary>
	void ToggleCandyMenu() {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened) {
			return;
		}
		if (currentTurnGamePlayerData_.CandyMenu().status == CandyLayer.CandyMenuStatus.Closed) {
			gameStatus = GameLayer.GameStatus.CandyMenu;
			this.StartCoroutine(currentTurnGamePlayerData_.CandyMenu().OpenMenu());
			currentTurnGamePlayerData_.CandyMenu().transform.position = new Vector3(0, 0, 0);
		} else if (currentTurnGamePlayerData_.CandyMenu().status == CandyLayer.CandyMenuStatus.Open) {
			if (!currentTurnGamePlayerData_.CandyMenu().isTutorial_) {
				currentTurnGamePlayerData_.CandyMenu().CloseMenuWithEndTarget(this.transform.Find("candy_menu").gameObject, "CloseMenuDidFinish");
			}
		}
	}

	public override void NextCicle() {
		this.StartCoroutine(NextCicleIE());
	}

	/// <summary>
	/// In waitingForCascade, isWaiting blocks touches while string 9 is shown and for the balloon
	/// delay plus 4.5 s. Only then does the status become waitingForCancelShoot, before
	/// CicleAfterBalloon runs, which checks that status.
	/// </summary>
	IEnumerator NextCicleIE() {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCascade) {
			isWaiting = true;
			this.StartCoroutine(ShowBalloonWithString(cachedString[9], tutorialDelayBeforeBalloonShow, false));
			isBusy = true;
			yield return new WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialDelayAfterBalloon);
			tutorialStatus = TutorialBasicLayer.TutorialStatus.waitingForCancelShoot;
			CicleAfterBalloon();
			NoWaiting();
			yield return new WaitForSeconds(1f);
		} else {
			base.NextCicle();
		}
	}

	/// <summary>
	/// Pulses the area's tint between fully transparent and 0.6275 alpha, 0.8 s each way, until the
	/// transform compares equal to null or the coroutine is stopped.
	/// </summary>
	IEnumerator CicleAfterBalloonAnimation(Transform aimingArea) {
		while (aimingArea != null) {
			if (aimingArea != null) {
				yield return this.StartCoroutine(TintTo.GetThis().Run(aimingArea, tutorialCancelAreaFadeAnimationDuration, new Color(1, 0f, 0, 0f), true));
			}
			if (aimingArea != null) {
				yield return this.StartCoroutine(TintTo.GetThis().Run(aimingArea, tutorialCancelAreaFadeAnimationDuration, new Color(1, 0, 0, 0.6275f), true));
			}
		}
	}

	/// <summary>
	/// In waitingForCancelShoot this builds a red 150x540 area at the shooter's x, readies a spell
	/// and starts the cancel hand. String 10 keeps isBusy set until the hand loop clears it.
	/// Otherwise it replays the stored target and selector; the status is no longer comboCascade by
	/// then, so the call reaches the base class.
	/// </summary>
	void CicleAfterBalloon() {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCancelShoot) {
			this.StartCoroutine(ShowBalloonWithString(cachedString[10], tutorialDelayBeforeBalloonShow, true));

			GameObject aimingArea = CacheManager.GetThis().GetFromCache("colored", "images");
			aimingArea.transform.parent = this.transform;
			aimingArea.GetComponent<SpriteRenderer>().color = new Color(1, 0f, 0, 0.6275f);
			aimingArea.transform.localScale = new Vector3(150, 540, 1);
			aimingArea.transform.localPosition = new Vector3(shooter.transform.position.x, 0, -1);

			ActivateAimingUI();
			WillMakeNextSpellReady();

			this.StartCoroutine(CicleAfterBalloonAnimation(aimingArea.transform));

			this.StartCoroutine(ShowAimingHand());

		} else {
			HideBalloon();
			this.CheckForNextCicleWithEndTarget(target, selector);
		}
	}

	public override void CheckForNextCicleWithEndTarget(GameObject obj, string method) {
		this.StartCoroutine(CheckForNextCicleWithEndTargetIE(obj, method));
	}

	/// <summary>
	/// The first check after the tutorial shot (comboCascade) is held back: the target is stored,
	/// string 7 is shown, and the cycle resumes after 4.5 s. Every other status goes straight to
	/// the base.
	/// </summary>
	IEnumerator CheckForNextCicleWithEndTargetIE(GameObject obj, string method) {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.comboCascade) {
			tutorialStatus = TutorialBasicLayer.TutorialStatus.inactive;
			target = obj;
			selector = method;
			yield return this.StartCoroutine(ShowBalloonWithString(cachedString[7], tutorialDelayBeforeBalloonShow, false));
			yield return new WaitForSeconds(tutorialDelayAfterBalloon);
			
			CicleAfterBalloon();
		} else {
			base.CheckForNextCicleWithEndTarget(obj, method);
		}
	}

	/// <summary>
	/// While waiting for a cancel, a spell that leaves the screen means the player shot instead of
	/// cancelling, so string 11 is shown and another spell readied with the status unchanged. After
	/// a cancel that happened mid-flight, the pending PostCancelStep runs here.
	/// </summary>
	public override void SpellDidLeftScreen() {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCancelShoot) {
			this.StartCoroutine(ShowBalloonWithString(cachedString[11], tutorialDelayBeforeBalloonShow, false));
			WillMakeNextSpellReady();
		} else if (tutorialStatus == TutorialBasicLayer.TutorialStatus.shootCanceled) {
			PostCancelStep();
		}
	}
		
	/// <summary>
	/// Completes only once the status is CompleteWaitingForTreasures and no treasures remain, then
	/// waits for the final touch on the layer.
	/// </summary>
	public override void CheckGameComplete() {
		if (gameStatus == GameLayer.GameStatus.CompleteWaitingForTreasures && gameStatus != GameLayer.GameStatus.Complete && TreasureLayer.GetThis().NumberOfTreasures() == 0) {
			gameStatus = GameLayer.GameStatus.Complete;
			AudioManager.StopAllLoopedSound();
			DeactivateAimingUI();
			HideBalloon();
			this.StartCoroutine(ShowBalloonWithString(cachedString[5], tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration, false));
			tutorialStatus = TutorialBasicLayer.TutorialStatus.waitingFinalTouch;
			ShowTouchLabel();
		}
	}

	private void HideBalloon() {
		if (balloonUp != null) {
			balloonUp.Hide();
		}
	}

	/// <summary>
	/// Moves to the candy menu step. isBusy stays true until MakeNextSpellReadyIE clears it, and
	/// the child named "colored" goes back to the cache.
	/// </summary>
	private void PostCancelStep() {
		isBusy = true;
		tutorialStatus = TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened;
		DeactivateAimingUI();
		HideBalloon();
		this.CheckForNextCicleWithEndTarget(target, selector);
		CacheManager.GetThis().ReturnToCache(this.transform.Find("colored").gameObject);
	}

	/// <summary>
	/// Copies the player's gold into the turn data and adds it to totalGold when positive; gold 25
	/// gives totalGold + 25, with gold left at 25.
	/// </summary>
	public override void GameCompleteDidFinish() {

		PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.None;
		
		int gold = 0;
		int current = PlayerData.GetThis().gold;
		currentTurnGamePlayerData_.gold = current;
		gold = current;
		if (gold > 0)
			PlayerData.GetThis().totalGold += gold;
		PlayerData.GetThis().gold = currentTurnGamePlayerData_.gold;

		AudioManager.StopAllLoopedSound();

		CacheManager.GetThis().ReturnToCache(balloonUp.transform.gameObject);

		SceneManager.GetThis().ChangeLayer("RunAfterTutorialGame");
	}

	void RunGameOverScene() {
		SceneManager.GetThis().ChangeLayer("RunAfterPreIntroScene");
	}

	/// <summary>
	/// Two loops. During waitingForCancelShoot, the hand starts 100 below the trigger at x = -779,
	/// slides 300 right over 1.5 s, and clears isBusy after each pass until the status changes.
	/// Otherwise, the hand moves from y = -400 up to 40 - 125 = -85 and repeats until it is
	/// stopped.
	/// </summary>
	IEnumerator ShowAimingHand() {
		Transform pointer = this.transform.Find("pointer");

		Vector3 handInitialPos = new Vector3(-730, -400, tutorialZHand);
		pointer.position = handInitialPos;

		this.StartCoroutine(FadeTo.GetThis().Run(pointer.Find("hand"), 0, 1));
		this.StartCoroutine(ScaleTo.GetThis().Run(pointer, 0, 1));

		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCancelShoot) {
			while (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCancelShoot) {
				pointer.position = new Vector3(-779f, triggerButton.transform.position.y - 100, handInitialPos.z);
				this.StartCoroutine(ScaleTo.GetThis().Run(pointer, 0, 1));
				this.StartCoroutine(FadeTo.GetThis().Run(pointer.Find("hand"), 0.2f, 1f));

				yield return this.StartCoroutine(ScaleTo.GetThis().Run(pointer, 0.2f, 0.85f));
				yield return new WaitForSeconds(1);
				yield return this.StartCoroutine(MoveTo.Run(pointer, tutorialHandMovementDuration, new Vector3(pointer.position.x + 300, pointer.position.y, pointer.position.z)));
				this.StartCoroutine(FadeTo.GetThis().Run(pointer.Find("hand"), 0.2f, 0));
				yield return this.StartCoroutine(ScaleTo.GetThis().Run(pointer, 0.2f, 1.15f));

				yield return new WaitForSeconds(1);
				isBusy = false;
			}
		} else {
			this.StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer/trigger2"), 0, tutorialHandTriggerOpacity));
			waitingForHandToBeShowed = false;
			while (true) {
				pointer.position = handInitialPos;
				this.StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer/hand"), 0.2f, 0.5f));
				yield return this.StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer/trigger2"), 0.2f, tutorialHandTriggerOpacity));
				yield return this.StartCoroutine(MoveTo.Run(pointer, tutorialHandMovementDuration, new Vector3(pointer.position.x, correctShootAimingMaxY - 125, tutorialZHand)));
				yield return this.StartCoroutine(FadeTo.GetThis().Run(pointer, 0.2f, 0f));

				yield return new WaitForSeconds(0.7f);
			}
		}
	}

	/// <summary>
	/// Parks the pointer over the candy menu button and pulses the hand between scale 0.6 and 1
	/// (0.7 s each). It only stops when stopped by name in CandyPicked.
	/// </summary>
	IEnumerator ShowCandyMenuHand() {
		transform.Find("pointer/hand").position = transform.Find("pointer").position;

		transform.Find("pointer").position = new Vector3(-235, -75, (tutorialZHand));
		this.StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer/hand"), 0.2f, 1));
		isBusy = false;

		while (true) {
			yield return this.StartCoroutine(ScaleTo.GetThis().Run(transform.Find("pointer/hand"), tutorialHandTouchAnimationDuration, tutorialHandScaleWhenTouching));
			yield return this.StartCoroutine(ScaleTo.GetThis().Run(transform.Find("pointer/hand"), tutorialHandTouchAnimationDuration, 1));
		}
	}

	/// <summary>
	/// For the first shot only, this clamps finalAngle to the angles that the -40..40 band maps to
	/// under the layer's linear Y-to-angle formula. The higher band edge (40) gives tutorialMaxY
	/// and the lower edge gives tutorialMinY. Which one is the numeric minimum therefore depends on
	/// the sign of angleCoefficient.
	/// </summary>
	public override void ShootSpell() {
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForAimingUp) {
			tutorialStatus = TutorialBasicLayer.TutorialStatus.comboCascade;
			float tutorialMaxY = this.maxAngle - (correctShootAimingMaxY - this.bottomMargin) * angleCoefficient;
			float tutorialMinY = this.maxAngle - (correctShootAimingMinY - this.bottomMargin) * angleCoefficient;
			if (this.finalAngle > tutorialMinY) {
				this.finalAngle = tutorialMinY;
			} else if (this.finalAngle < tutorialMaxY) {
				this.finalAngle = tutorialMaxY;
			}
		}
		base.ShootSpell();
	}

	// 
	// Método que lee el Touch de la capa desde el InputManager
	//
	void Touch(bool touch, string name) {

		// Cleared on every touch; CancelAiming sets it again.
		canceled = false;

		if (isBusy || isWaiting) {
			return;
		}

		if (touch) {
			TouchBegan(name);
		} else {
			TouchEnded(name);
		}
	}

	//
	// Método que lee el TouchMoved de la capa desde el InputManager
	//
	void TouchMoved(Vector2 pos, int touchId=0) {
		// The aim-band check uses the trigger button's resulting world Y, not the raw touch
		// position.
		if (isBusy || isWaiting || tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened) {
			return;
		}

		OnMoveShooter(pos);

		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForAimingUp) {
			float posY = triggerButton.transform.position.y;
			if (posY >= correctShootAimingMinY && posY <= correctShootAimingMaxY) {
				if (!correctPosition) {
					correctPosition = true;
					AudioManager.PlaySound(SFX_menu_dialogue_ok);
					balloonUp.SetText(cachedString[6]);
					triggerAura.TintGreen();
				}
			} else if (correctPosition) {
				correctPosition = false;
				balloonUp.SetText(cachedString[0]);
				triggerAura.UnTint();
			}
		}
	}

	/// <summary>
	/// Unlike the touch variant, this also ignores input during waitingForCancelShoot. The pos != 0
	/// checks keep a neutral axis reading from flipping correctPosition.
	/// </summary>
	void TouchMoved(float pos) {
		if (isBusy || isWaiting || tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForCancelShoot || tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened) {
			return;
		}

		OnButtonPointY(pos);

		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingForAimingUp) {
			float posY = triggerButton.transform.position.y;
			if (posY >= correctShootAimingMinY && posY <= correctShootAimingMaxY) {
				if (!correctPosition && pos != 0) {
					correctPosition = true;
					AudioManager.PlaySound(SFX_menu_dialogue_ok);
					if (balloonUp != null) {
						balloonUp.SetText(cachedString[6]);
					}
					triggerAura.TintGreen();
				}
			} else if (correctPosition && pos != 0) {
				correctPosition = false;
				balloonUp.SetText(cachedString[0]);
				triggerAura.UnTint();
			}
		}
	}

	//
	// Método que captura el evento inicial del Touch
	//
	void TouchBegan(string name) {
		// Only the final touch is handled on press; it must come from a listener whose name
		// contains "Layer".
		if (waitingForHandToBeShowed || tutorialStatus == TutorialStatus.inactive) {
			return;
		}

		if (name.Contains("Layer") && tutorialStatus == TutorialBasicLayer.TutorialStatus.waitingFinalTouch) {
			this.tutorialStatus = TutorialStatus.ended;
			this.GameCompleteDidFinish();
		}
	}

	//
	// Método que captura el evento de Touch al ser liberado
	//
	void TouchEnded(string name) {

		// Releasing inside the band fires the tutorial shot and turns on the grid's combo and
		// cascade tutorial flags. Releasing outside plays a refusal sound, resets the trigger to
		// -350 and stops further handling of this release.
		float posY = triggerButton.transform.position.y;

		if (tutorialStatus == TutorialStatus.waitingForAimingUp) {
			triggerAura.UnTint();

			if (posY >= correctShootAimingMinY && posY <= correctShootAimingMaxY) {
				ShootSpell();
				DeactivateAimingUI();
				
				this.enemyGrid.isComboTutorialActive_ = true;
				this.enemyGrid.isCascadeTutorialActive_ = true;

				StopCoroutine("ShowAimingHand");

				this.StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("pointer"), 0.2f, 0));

				HideBalloon();

			} else {
				AudioManager.PlaySound(this.SFX_map_city_nope);
				updateAimingAngleWithTouchPoint(tutorialInitialTriggerVarPosY);
				triggerAura.deactivateAura();
				return;
			}
		}


		// Cancelling by Shoot button release stops every coroutine, including the aiming-area
		// pulse and the hand loop. If a spell is still flying, PostCancelStep waits for
		// SpellDidLeftScreen.
		if (tutorialStatus == TutorialStatus.waitingForCancelShoot && name == "ShooterLayer" && !isWaiting) {
			StopAllCoroutines();
			this.StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("pointer"), 0, 0));

			AudioManager.PlaySound(SFX_spell_cancel);
			triggerAura.deactivateAura();
			tutorialStatus = TutorialStatus.shootCanceled;
			if (!isShootSpell) {
				PostCancelStep();
			}
			return;
		} 

		if (name.Contains("Shooter") && tutorialStatus != TutorialStatus.candyMenuMustBeOpened) {
			OnTouchShooter(false);
		}

		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMustBeSelected) {
			gameStatus = GameStatus.CandyMenu;
		}

		// Opening the candy menu from the ready spell forces the menu status to Closed first, then
		// opens it, unlocks the tutorial treasures and moves the hand to the candy at (-115, 135).
		if (tutorialStatus == TutorialBasicLayer.TutorialStatus.candyMenuMustBeOpened && name == "spell_ready_obj") {
			this.CandyMenu().status = CandyLayer.CandyMenuStatus.Closed;
			OnTouchCandyMenu(true);
			tutorialStatus = TutorialBasicLayer.TutorialStatus.candyMustBeSelected;
			// MMMMM Este método es solo para el tutorial!!
			TreasureLayer.GetThis().SetTutorialAvailableTreasures();
			transform.Find("pointer").position = new Vector3(-115, 135, tutorialZHand);

			this.StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer/hand"), 0.2f, 1));
		}
	}

	void CancelAiming(bool cancel) {
		canceled = true;
		float posY = triggerButton.transform.position.y;

		// Mirrors the Shoot-button cancel path in TouchEnded, but also clears isWaiting.
		if (tutorialStatus == TutorialStatus.waitingForCancelShoot) {
			StopAllCoroutines();
			NoWaiting();
			this.StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("pointer"), 0, 0));

			if (!canceled) {
				AudioManager.PlaySound(SFX_spell_cancel);
			}
			triggerAura.deactivateAura();
			tutorialStatus = TutorialStatus.shootCanceled;
			if (!isShootSpell) {
				PostCancelStep();
			}
		} else if (tutorialStatus == TutorialStatus.waitingForAimingUp) {
			if (!canceled) {
				AudioManager.PlaySound(SFX_map_city_nope);
			}
			updateAimingAngleWithTouchPoint(tutorialInitialTriggerVarPosY);
			triggerAura.deactivateAura();
		} else {
			if (!canceled) {
				AudioManager.PlaySound(SFX_spell_cancel);
			}
			// Outside the tutorial steps, the parameterless base CancelAiming handles the cancel.
			CancelAiming();
		}
	}

	/// <summary>
	/// Only a pick made in candyMustBeSelected, with the menu in tutorial mode, advances the
	/// tutorial; the hand stops, fades, and aiming returns.
	/// </summary>
	public void CandyPicked() {
		if (tutorialStatus == TutorialStatus.candyMustBeSelected && currentTurnGamePlayerData_.CandyMenu().isTutorial_) {
			this.tutorialStatus = TutorialStatus.waitingForTreasures;
			
			StopCoroutine("ShowCandyMenuHand");
			this.StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("pointer"), 0.2f, 0));

			ActivateAimingUI();

			HideBalloon();
		}
	}
}
