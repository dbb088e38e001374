/*
 * Runs a scripted tutorial for one warlock on top of the game layer. Init picks a balloon layout,
 * caches the wrapped balloon texts and resets the counters. Each subclass's NextTutorialStep then
 * shows the next text and sets tutorialStatus to what the player must do next. Touches, button
 * presses and warlock callbacks reach Touch or the overridden hooks, which read tutorialStatus to
 * advance a step, activate the warlock, end the tutorial or ignore the input. Init has to run
 * before GameStart, because the steps read cachedText and balloonUp, which Init creates.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialWarlockLayer : GameLayer
{

	/// <summary>
	/// The state checks in Touch change tutorialStatus only in waitingForFinalTouch, which ends the
	/// tutorial, and in waitingForTouch, which advances a step; in every other state they return
	/// without doing anything.
	/// </summary>
	public enum TutorialStatus {
		waitingForFinalTouch,		// El usuario debe tocar la pantalla y el tutorial finaliza
		comboCascade,				// El juego está en cascada de puntuar combo y se descartan el resto de tocs
		candyMenuMustBeOpened,		// El usuario debe clicar en el icono de candies
		candyMustBeSelected,		// El usuario debe clicar en un candy
		waitingForTreasures,		// El juego está está actualizando treasures y se descartan el resto de tocs
		waitingForTouch,        	// El usuario debe tocar la pantalla
		warlockMustBeActivated,		// El usuario debe clicar el icono para activar el warlock 
		warlockMustBeUsed,			// El usuario debe hacer un tiro
		manaBottleMustBeUsed,		// El usuario debe clicar el icono para activar la botella de maná
		ended,          			// Final del tutorial de este warlock
		inactive,             		// Tutorial desactivado
		waitingForCascade,			// Esperando a que el juego entre en cascada
		waitingForCancelShoot,		// Espereando a tocar el botón para abortar el lanzamiento
		shootCanceled,				// El juego debe cerrar los menús apilados (candies y stats)
		none,						// Las acciones en este estado son ignoradas
	};

	/// <summary>
	/// Subclasses show each balloon after tutorialDelayBeforeBalloonShow and wait that delay plus
	/// tutorialBalloonFadeDuration before setting the next status: 0 + 0.2 = 0.2 s with these
	/// defaults.
	/// </summary>
	[HideInInspector]
	public float
		tutorialDelayBeforeBalloonShow = 0f,
		tutorialBalloonFadeDuration = 0.2f;

	/// <summary>
	/// One ShowActivationHand cycle in seconds: shrink to scale 0.6 over 0.4, hold 0.8, grow back
	/// over 0.4, pause 0.2, for 1.8 s in all.
	/// </summary>
	private float
		tutorialWarlockHandTouchAnimationDuration = 0.4f,
		tutorialWarlockHandTouchAnimationDelay = 0.8f,
		tutorialWarlockHandScaleWhenTouching = 0.6f;

	[HideInInspector]
	public TutorialStatus tutorialStatus;

	public AudioClip SFX_menu_dialogue;

	private string stage;
	/// <summary>
	/// Selects which case of the subclass's NextTutorialStep runs; it starts at 1 in Init and grows
	/// by one per call.
	/// </summary>
	protected int currentStep;
	private string stringToChange;
	private Balloon balloonUp;
	protected string warlockText = string.Empty;

	protected Hashtable cachedText;
	private GameObject obj;
	private Warlock.Type warlockType;
	/// <summary>
	/// In Init this first holds how many texts to cache, then it is reset to 1 and used as the
	/// number of the next text to show.
	/// </summary>
	protected int numberOfSteps;

	/// <summary>
	/// Registers every input source. Layer touches and Shoot reach Touch, and the slot touch and
	/// the MageA button both arrive as element WarlockSlotA. Screen-collider touches arrive as
	/// screen_collider, and the axes go to OnButtonPointX and OnButtonPointY.
	/// </summary>
	protected override void AddInputs()
	{
		InputManager.GetThis().AddTouchListener
		(
			gameObject,
			(bool touch, Vector2 pos) =>
		{
			Touch(touch);
		} 
		);
		// The child is found as WarlocSlotA, but its touches are reported under the element name
		// WarlockSlotA that Touch compares against.
		InputManager.GetThis().AddTouchListener
		(
			transform.Find("WarlocSlotA").gameObject,
			(bool touch, Vector2 pos) =>
		{
			Touch(touch, "WarlockSlotA");
		} 
		);
		InputManager.GetThis().AddButtonListener
		(
			gameObject,
			(bool touch)=>
		{
			OnButtonShoot(touch, Vector2.zero);
		},
		InputButtonListener.ButtonType.Shoot
		);
		InputManager.GetThis().AddButtonListener
		(
			gameObject,
			(bool press)=>
		{
			Touch(press, "WarlockSlotA");
		},
			InputButtonListener.ButtonType.MageA
			);
		InputManager.GetThis().AddTouchListener
		(
			screenCollider.gameObject,
			(bool touch, Vector2 pos) =>
		{
			Touch(touch, "screen_collider");
		} 
		);

		// Coin picking goes straight to TreasureLayer, whatever the tutorialStatus.
		InputManager.GetThis().AddButtonListener
		(
			gameObject,
			(bool press) =>
		{
			TreasureLayer.GetThis().PickCoin(press);
		},
		InputButtonListener.ButtonType.PickCoinsGems
		);
		
		// Analog input
		
		InputManager.GetThis().AddAxisListener
		(
			gameObject,
			(float axis) =>
		{
			OnButtonPointY(axis, InputButtonListener.ButtonType.AnalogPointY);
		},
			InputButtonListener.ButtonType.AnalogPointY
			);
		InputManager.GetThis().AddAxisListener
		(
			gameObject,
			(float axis) =>
		{
			OnButtonPointX(axis, InputButtonListener.ButtonType.AnalogPointX);
		},
			InputButtonListener.ButtonType.AnalogPointX
			);
		
		// Digital input
		
		InputManager.GetThis().AddAxisListener
		(
			gameObject,
			(float axis) =>
		{
			OnButtonPointY(axis, InputButtonListener.ButtonType.DigitalPointY);
		},
			InputButtonListener.ButtonType.DigitalPointY
			);
		InputManager.GetThis().AddAxisListener
		(
			gameObject,
			(float axis) =>
		{
			OnButtonPointX(axis, InputButtonListener.ButtonType.DigitalPointX);
		},
			InputButtonListener.ButtonType.DigitalPointX
			);
		
		// Removes any input_cooldown child already under this layer before the cooldowns below are
		// set up.
		foreach (Transform child in this.transform) {
			if (this.transform.Find("input_cooldown")!= null)
				Destroy (this.transform.Find("input_cooldown").gameObject);
		}
		
		//init input cooltime to choose candy
		inputCooldownX = InputCooldown.Init (this.transform, 
		                                     InputButtonListener.ButtonType.AnalogPointX, 
		                                     InputButtonListener.ButtonType.DigitalPointX);
		inputCooldownY = InputCooldown.Init (this.transform, 
		                                     InputButtonListener.ButtonType.AnalogPointY, 
		                                     InputButtonListener.ButtonType.DigitalPointY);
	}

	public override void OnButtonShoot(bool press, Vector2 pos)
	{
		base.OnButtonShoot(press, pos);
		Touch(press);
	}

	/// <summary>
	/// Activation passes through only while the tutorial asks for it; in any other state the
	/// request is handled as a warlock-slot touch, which, for example, ends the tutorial in
	/// waitingForFinalTouch.
	/// </summary>
	public override void startActivatingWarlock (Warlock warlock)
	{
		if (tutorialStatus == TutorialStatus.warlockMustBeActivated)
			base.startActivatingWarlock (warlock);
		else
			Touch (true, "WarlockSlotA");
	}

	public void Init(Warlock.Type warlockInit)
	{
		gameObject.tag = "Layer";
		finger = transform.Find("finger");
		warlockType = warlockInit;
		tutorialStatus = TutorialStatus.none;
		cachedText = new Hashtable ();
		currentStep = 1;
		warlockA.level = 1;
		warlockA.tutorial = true;

		// switch Balloon creation via warlock type
		switch (warlockType) {
			case Warlock.Type.Elipha:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Down, false);
				balloonUp.SetPosition(Balloon.Type.Middle);
				break;
			case Warlock.Type.Giordano:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Middle, false);
				balloonUp.SetPosition(Balloon.Type.Up);
				break;
			case Warlock.Type.Nostradamus:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Middle, false);
				balloonUp.SetPosition(Balloon.Type.Up);
				break;
			case Warlock.Type.Ogmios:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Middle, false);
				balloonUp.SetPosition(Balloon.Type.Up);
				break;
			case Warlock.Type.Papus:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Down, false);
				balloonUp.SetPosition(Balloon.Type.Middle);
				break;
			case Warlock.Type.Paracelso:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Middle, false);
				balloonUp.SetPosition(Balloon.Type.Up);
				break;
			default:
				balloonUp = Balloon.CreateBalloon(Balloon.Type.Middle, false);
				balloonUp.SetPosition(Balloon.Type.Up);
				break;
		}
		balloonUp.transform.parent = this.transform;
		balloonUp.Hide();
		balloonUp.DeactivateCollider();
		// check and apply Z position
		balloonUp.transform.SetZ (-501f, true);

		// init warlokText and numberOfSteps
		warlockText = string.Empty;
		numberOfSteps = 0;
		// The text is chosen by warlockA.type, while the balloon above used the warlockType
		// argument. For an unlisted type, warlockText stays empty and numberOfSteps stays 0, so
		// nothing is cached.
		switch (warlockA.type)
		{
            case Warlock.Type.Elipha:
                warlockText = "Tutorial_Elipha";
                numberOfSteps = 8;
				break;
			case Warlock.Type.Giordano:
				warlockText = "Tutorial_Giordano";
                numberOfSteps = 3;
				break;
			case Warlock.Type.Nostradamus:
				warlockText = "Tutorial_Nostradamus";
                numberOfSteps = 3;
				break;
			case Warlock.Type.Ogmios:
				warlockText = "Tutorial_Ogmios";
                numberOfSteps = 3;
				break;
			case Warlock.Type.Papus:
				warlockText = "Tutorial_Papus";
                numberOfSteps = 3;
				break;
			case Warlock.Type.Paracelso:
				warlockText = "Tutorial_Paracelso";
                numberOfSteps = 4;
				break;
		}
		// fill cachedText with all balloon strings for this warlock
		for (int i = 1; i <= numberOfSteps; i++) {
			// Keys are warlockText plus a two-digit index. For example, Tutorial_Paracelso with 4
			// steps caches Tutorial_Paracelso01 through Tutorial_Paracelso04, each wrapped to the
			// balloon width.
			cachedText [warlockText + i.ToString ("00")] = TextUtilities.WrapText (Balloon.maxTextWidth, balloonUp.textMesh, StringResources.GetThis ().GetString (warlockText + i.ToString ("00")));
		}

		numberOfSteps = 1; //now step will be used as the position to show the balloon in the game

		DeactivateAimingUI();
	}
	
	private void NextSpellReady()
	{
		if(gameStatus == GameStatus.Over || gameStatus == GameStatus.Complete) return;
		gameStatus = GameStatus.SpellReady;
	}

    /// <summary>
    /// Fades the finger in, then pulses it in an endless loop. It must be started by name, as
    /// WarlockActivation does, because StopCoroutine(string) in HideActivationHand only stops
    /// coroutines started with the string overload.
    /// </summary>
    private IEnumerator ShowActivationHand ()
	{
		StartCoroutine (FadeTo.GetThis().Run (finger, 0f, 1f));

		while (true) {
			yield return StartCoroutine (
				ScaleTo.GetThis().Run (
					finger, 
					tutorialWarlockHandTouchAnimationDuration, 
					tutorialWarlockHandScaleWhenTouching
				)
			);
			yield return StartCoroutine (Utils.GetThis().WaitForSeconds (tutorialWarlockHandTouchAnimationDelay));
			yield return StartCoroutine (ScaleTo.GetThis ().Run (finger, tutorialWarlockHandTouchAnimationDuration, 1f));
            yield return StartCoroutine (Utils.GetThis().WaitForSeconds (tutorialWarlockHandTouchAnimationDuration / 2f));
		}
	}
	
	private void HideActivationHand ()
	{
		StopCoroutine ("ShowActivationHand");
		StartCoroutine (FadeTo.GetThis().Run (finger, 0f, 0f));
	}

	/// <summary>
	/// The base step does nothing but wait zero seconds; each subclass overrides it with its own
	/// sequence of balloons and states.
	/// </summary>
	public virtual IEnumerator NextTutorialStep()
    {
        yield return StartCoroutine (Utils.GetThis().WaitForSeconds (0f));
	}

	public override void WarlockShootDidStart()
	{
		HideBalloon();
	}
	
	void HideBalloon()
	{
		balloonUp.Hide();
    }

    /// <summary>
    /// The last shot ends the shooting turn at once; otherwise CheckForNextCicleWithEndTarget
    /// continues with this gameObject and WarlockUpdateSelector.
    /// </summary>
    public override void WarlockDidShootWithIsLastShoot (bool isLastShoot)
{
    if (isLastShoot)
        WarlockShootDidEnd ();
    else
        CheckForNextCicleWithEndTarget(gameObject, "WarlockUpdateSelector");
}

	/// <summary>
	/// The Elipha subclass waits for treasures while a mana bottle is added; other tutorials set
	/// none, so touches do nothing until the next step sets a status. In every case the next step
	/// starts, the input tag returns to Layer and the game becomes SpellReady.
	/// </summary>
	public override void WarlockShootDidEnd()
	{
		if (this is TutorialWarlockEliphaLayer) {
			tutorialStatus = TutorialStatus.waitingForTreasures;
			TreasureLayer.GetThis().AddTutorialEliphaManaBottle();
			StartCoroutine(NextTutorialStep());
		}
		else
		{
			tutorialStatus = TutorialStatus.none;
			StartCoroutine(NextTutorialStep());
		}

        InputManager.actualTag = "Layer";
        gameStatus = GameStatus.SpellReady;
	}
	
	/// <summary>
	/// Empty and with no base call, so game completion does nothing here; the tutorial ends through
	/// WillEndTutorialWarlock instead.
	/// </summary>
	public override void GameComplete ()
	{
	}
	
	void DialogueSound()
	{
		AudioManager.PlaySound(SFX_menu_dialogue);
	}

	public override void GameStart()
	{
		InputManager.actualTag = "Layer";
		GameStartDidFinish();
	}

	public override void GameStartDidFinish()
	{
		// The step coroutine runs up to its first yield, which shows the balloon, before the base
		// start handling runs.
		StartCoroutine(NextTutorialStep());
		base.GameStartDidFinish ();
	}

	public void ShowBalloon(string balloonString, float delay)
	{
		StartCoroutine (ShowBalloonIE(balloonString, delay));
	}

	/// <summary>
	/// Waits 0.2 s less than the given delay (a delay of 1 gives a 0.8 s wait), then sets the text,
	/// shows the balloon and plays the dialogue sound.
	/// </summary>
	IEnumerator ShowBalloonIE(string balloonString, float delay)
	{
		yield return StartCoroutine (Utils.GetThis().WaitForSeconds (delay - .2f));
		this.balloonUp.SetText (balloonString);
		this.balloonUp.Show ();
		this.DialogueSound ();
	}

	public void WaitingForTouchActive(){
		tutorialStatus = TutorialStatus.waitingForTouch;
	}

	public void WaitingForWarlockUsage()
	{
		tutorialStatus = TutorialStatus.warlockMustBeUsed;
		HideActivationHand ();
	}

	public void WaitingForWarlockActivation()
	{
		tutorialStatus = TutorialStatus.warlockMustBeActivated;
		StartCoroutine("ShowActivationHand");
	}

	public void WaitingForFinalTouch()
	{
		tutorialStatus = TutorialStatus.waitingForFinalTouch;
	}

	/// <summary>
	/// Setting ended before the scene change means later touches match no branch in Touch.
	/// </summary>
	public virtual void WillEndTutorialWarlock()
	{
		tutorialStatus = TutorialStatus.ended;
		EndTutorialWarlock();
	}
	
	/// <summary>
	/// Status is set to none so touches are ignored while the next step brings in its balloon.
	/// </summary>
	public override void warlockDidActivate()
	{
		base.warlockDidActivate ();
		tutorialStatus = TutorialStatus.none;
		StartCoroutine(NextTutorialStep());
	}

	/// <summary>
	/// The scene depends on the warlockType given to Init: Nostradamus goes on to
	/// RunTowerTutorialScene, and every other type goes to RunMapScene.
	/// </summary>
	private void EndTutorialWarlock()
	{
		switch(warlockType)
		{
            case Warlock.Type.Nostradamus :
                 SceneManager.GetThis().ChangeLayer("RunTowerTutorialScene", false);
                 break;
			default :
				 SceneManager.GetThis().ChangeLayer("RunMapScene", false);
				 break;
		}
	}
	
	/// <summary>
	/// The element is empty for plain layer touches and shoot presses, WarlockSlotA for the slot or
	/// the MageA button, and screen_collider for the screen collider; releases are ignored.
	/// </summary>
	private void Touch(bool touch, string element = "")
	{
		if(!touch)
		{
			return;
		}

		// The forwarded shoot calls Touch again with no element, so the checks below can run twice
		// for one tap; in waitingForTouch the inner call advances the step and leaves none, and
		// the outer call stops at the none check.
		if (element == "screen_collider")
			OnButtonShoot (touch, Vector2.zero);

		// The slot triggers the MageA action only while activation is the expected move.
		if (element == "WarlockSlotA" && tutorialStatus == TutorialStatus.warlockMustBeActivated)
			OnButtonMageA (touch);

		if(tutorialStatus == TutorialStatus.waitingForFinalTouch)
		{
			WillEndTutorialWarlock();
		}
		else if(tutorialStatus == TutorialStatus.none)
		{
			return;
		}
		else if(tutorialStatus == TutorialStatus.waitingForTouch && element != "WarlockSlotA")
		{
			tutorialStatus = TutorialStatus.none;
			StartCoroutine(NextTutorialStep());
		}
		else if(tutorialStatus == TutorialStatus.warlockMustBeActivated && element == "WarlockSlotA")
		{
			return;
		}
		else if(tutorialStatus == TutorialStatus.warlockMustBeUsed ||
		        tutorialStatus == TutorialStatus.waitingForTreasures && element == "WarlockSlotA" )
		{
			return;
		}
		else if(tutorialStatus == TutorialStatus.warlockMustBeUsed && element != "WarlockSlotA")
		{
			return;
		}
		else if(tutorialStatus == TutorialStatus.waitingForTreasures)
		{
			return;
		}
	}
}
