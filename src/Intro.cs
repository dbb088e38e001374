/*
 * Runs the scripted intro as a numbered sequence. Init builds the spellbook-room scene, the opaque
 * black caption layer, the witch and her speech balloon, and preloads pooled effects; it then
 * hands IntroStart to the loading screen by name. NextStep increments currentStep and plays that
 * step: some steps chain straight into the next, and others end by setting waitingForTouch so that
 * Touch can advance. Step 7 plays the "intro" video, after which TowerEventDidFinish rebuilds the
 * scene in the warlock room. Steps 12 to 19 alternate witch lines with removing warlocks two at a
 * time through WarlockDissappear, and step 21 leaves for the tower scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Intro : MonoBehaviour {

    public AudioClip SFX_blacktext_click;
    public AudioClip SFX_menu_dialogue_click;
    public AudioClip SFX_bg_tower;
    public AudioClip SFX_bg_boss;

	/// <summary>
	/// Depths passed to SetZ for the intro's objects. The tower event effects (-100) and the black
	/// layer (-99) sit at the most negative end, and the background sits at 0.
	/// </summary>
	private readonly float zIntroWitch = -10f;
	private readonly float zIntroWitchBalloon = -50f;
	private readonly float zIntroBlackLayer = -99f;
    private readonly float zIntroTowerEvent = -100f;
	private readonly float zWarlocks = -10f;
	private float zTowerBackground = 0f;
	
    /// <summary>
    /// Used as the caption fade time. Doubled to 0.4 s, it is the balloon pop-in time, and step 21
    /// waits five times it, which is 1 s.
    /// </summary>
    private readonly float balloonsFadeDuration = 0.2f;

	private readonly float introWitchBalloonPosY = 270f;
	private readonly float introWitchLabelSize = 10f;
	private readonly float introWitchBalloonTimeBeetweenStringChange = 0.5f;
	private readonly float introTimeBeetweenAutomaticSteps = 0.5f;
	private readonly float introTimeBeforeCauldronExplosion = 1f;
	private readonly float introTimeAfterTowerEvent = 1.5f;
	private readonly float introTimeBeforeWarlockTalk = 1f;
	private readonly float introTimeAfterWarlockDissapear = 0.5f;

	private readonly float introLabelTouchSencentePosY = 30f;
	private readonly float introLabelTouchSencenteSize = 10f;
	private readonly float introLabelTouchFadeDuration = 0.3f;
	private readonly float introLabelTouchFadeInterval = 0.5f;

	private float delay;
	private Hashtable historyDictionary;

	private List<Sprite> spriteFrameArray;

	private List<Vector3> warlockPositions;
	private List<Warlock> warlockArray;

	/// <summary>
	/// Index of the step NextStep last ran: 0 before the first step and 21 at the end.
	/// </summary>
	private int currentStep;
	/// <summary>
	/// Touch advances only while this is true. Every step entered by a touch clears it as its first
	/// statement, before any yield, so a second touch in the same frame finds it false.
	/// </summary>
	private bool waitingForTouch;
	/// <summary>
	/// Counts WarlockDissappear calls and selects which warlock vanishes on each call.
	/// </summary>
	private int warlockDissapearStep;

    /// <summary>
    /// True from just before the video starts until MoviePlayBackDidFinish; Touch ignores all input
    /// meanwhile.
    /// </summary>
    private bool videoPlaying;

	private Balloon witchBalloon;
	/// <summary>
	/// Text that the next ChangeWitchLabelString call puts into the balloon.
	/// </summary>
	private string witchStringToChange;

    private TowerBackground bgImage;
	private WitchGame witch;

	private List<Transform> lbBlackLayer;

	private GameObject blackLayer;
	private Transform lbTouch;

	public RenderTexture renderTexture;
	/// <summary>
	/// Pre-wrapped balloon texts keyed "Intro_Witch1" to "Intro_Witch7". They are filled once in
	/// Init, so steps only swap in ready strings.
	/// </summary>
	private Hashtable cache;

	/// <summary>
	/// Must run before anything else. It leaves the black layer opaque and the sequence idle until
	/// the loading screen triggers IntroStart.
	/// </summary>
	public void Init(){
		gameObject.tag = "Layer";
		InputManager.actualTag = "Layer";

		this.currentStep = 0;
		this.waitingForTouch = false;

		this.videoPlaying = false;

		this.witchStringToChange = null;

		this.warlockDissapearStep = 0;

        this.cache = new Hashtable();

        this.bgImage = TowerBackground.Init(TowerBackground.TowerRoom.Spellbook);
        this.bgImage.transform.parent = this.transform;
        this.bgImage.transform.SetZ(this.zTowerBackground);

		this.witch = WitchGame.GetThis();
		this.witch.transform.parent = this.transform;
		this.witch.WitchWithDress(99);
		this.witch.transform.SetZ(this.zIntroWitch);
		this.witch.DoTowerIdleAnimation();

		/* Witch label things */
		this.witchBalloon = Balloon.CreateBalloon(Balloon.Type.Up);
		this.witchBalloon.transform.SetZ(this.zIntroWitchBalloon);

        // Wraps each of the seven witch lines once, using the balloon's maximum width and its own
        // text mesh so the wrap matches the balloon's font.
        if (this.cache != null) {
            for (int i = 1; i <= 7; i++) {
                this.cache.Add("Intro_Witch" + i, TextUtilities.WrapText(Balloon.maxTextWidth, this.witchBalloon.textMesh, StringResources.GetThis().GetString("Intro_Witch" + i)));
            }
        }

		// The balloon starts hidden with the first line already set; step 4 reveals it.
		this.witchBalloon.Hide(true);
		this.witchBalloon.SetText(this.cache["Intro_Witch1"] as string);
        this.witchBalloon.DeactivateCollider();
		this.witchBalloon.transform.parent = this.transform;
        /* Witch label things */

		this.blackLayer = LayerColor.Run(this.transform, Color.black, 1f, 0f);
        // Fading to alpha 1 over zero seconds makes the scene start fully covered.
        StartCoroutine(FadeTo.GetThis().Run(blackLayer.transform, 0f, 1f));
		this.blackLayer.transform.SetZ(this.zIntroBlackLayer);

		// Caption slots 0 to 2 are looked up by child name and start with Preintro_06, _07 and
		// _10. TowerEventDidFinish later rewrites slots 0 and 1.
		this.lbBlackLayer = new List<Transform>();
		this.lbBlackLayer.Add(this.transform.Find("lb_black_layer_1"));
		this.lbBlackLayer.Add(this.transform.Find("lb_black_layer_2"));
		this.lbBlackLayer.Add(this.transform.Find("lb_black_layer_3"));

		this.lbBlackLayer[0].SetText(TextUtilities.WrapText(700f, this.lbBlackLayer[0].GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_06")));
		this.lbBlackLayer[1].SetText(TextUtilities.WrapText(700f, this.lbBlackLayer[1].GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_07")));
		this.lbBlackLayer[2].SetText(TextUtilities.WrapText(700f, this.lbBlackLayer[2].GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_10")));

        this.PreloadVideo();

		// A touch anywhere on the screen_complete child and the Shoot button both feed Touch.
		InputManager.GetThis().AddTouchListener(this.transform.Find("screen_complete").gameObject, (touch, pos) => {
			this.Touch(touch);
		});
		InputManager.GetThis().AddButtonListener(this.gameObject, (touch) => {
			this.Touch(touch);
		},InputButtonListener.ButtonType.Shoot);

        // Preloads the teleport, cauldron effects and one entry for each of the six names in the
        // warlocks group, with the counts passed as given.
        CacheManager.GetThis().AddToCache("warlock_teleport", "objects", 2);
        CacheManager.GetThis().AddToCache("cauldron_explosion", "objects", 1);
        CacheManager.GetThis().AddToCache("cauldron_aura", "tower", 1);
        CacheManager.GetThis().AddToCache("Paracelso", "warlocks", 1);
        CacheManager.GetThis().AddToCache("Elipha", "warlocks", 1);
        CacheManager.GetThis().AddToCache("Giordano", "warlocks", 1);
        CacheManager.GetThis().AddToCache("Nostradamus", "warlocks", 1);
        CacheManager.GetThis().AddToCache("Ogmios", "warlocks", 1);
        CacheManager.GetThis().AddToCache("Papus", "warlocks", 1);
        // IntroStart is named here only as a string and is called nowhere else in this class, so
        // renaming it would stop the intro from starting.
        LoadingScreen.ShowBlackScreenInNode(true, this.gameObject, "IntroStart");
    }
    /// <summary>
    /// Starts the tower music and, after 0.5 s, runs step 1.
    /// </summary>
    private void IntroStart() {
        AudioManager.PlayMusic(SFX_bg_tower);
        StartCoroutine(this.AutomaticStepIn(this.introTimeBeetweenAutomaticSteps));
    }

	/// <summary>
	/// Steps end in one of three ways: arming waitingForTouch, starting the next step themselves
	/// (steps 3 and 10), or handing off to a coroutine that does (step 7 through the video, steps
	/// 12 to 19 through WarlockDissappear).
	/// </summary>
	private IEnumerator NextStep(){
		this.currentStep++;

		switch (this.currentStep){
			case 1:{
                AudioManager.PlaySound(SFX_blacktext_click);
                // Step 1 fades the first caption in over 0.2 s. ShowTouchLabel then also arms
                // waitingForTouch.
                yield return StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[0], this.balloonsFadeDuration, 1f));
				this.ShowTouchLabel();
				break;
			}
			case 2: {
                this.waitingForTouch = false;
                AudioManager.PlaySound(SFX_blacktext_click);
                yield return StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[1], this.balloonsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 3: {
				this.waitingForTouch = false;

				// Captions fade out alongside the black layer, but only the layer's 0.5 s fade is
				// awaited before step 4 starts.
				foreach(Transform aLabel in this.lbBlackLayer){
					StartCoroutine(FadeTo.GetThis().Run(aLabel, 0.5f, 0f));
				}

				yield return StartCoroutine(FadeTo.GetThis().Run(this.blackLayer.transform, 0.5f, 0f));

				StartCoroutine(this.NextStep());
				break;
			}
			case 4: {
                AudioManager.PlaySound(SFX_menu_dialogue_click);
				/* Intro Witch */
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				this.witchBalloon.Show();
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
                this.WaitingForTouch();
				break;
			}
			case 5: {
				this.waitingForTouch = false;

                AudioManager.PlaySound(SFX_menu_dialogue_click);
				this.witchStringToChange = this.cache["Intro_Witch2"] as string;
                // The text is swapped only after the hide and a 0.5 s pause, so the new line never
                // shows in the closing balloon.
                this.witchBalloon.Hide();

				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introWitchBalloonTimeBeetweenStringChange));

				this.ChangeWitchLabelString();

				this.witchBalloon.Show();
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
                this.WaitingForTouch();
				break;
			}
			case 6: {
				this.waitingForTouch = false;

				this.HideWitchBalloon();

				// Waits 1 s before playing the cauldron effects, then accepts a touch only after
				// 1.5 s, when those effects are destroyed.
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeBeforeCauldronExplosion));

				this.CauldronExplosion();

				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(1.5f));

				this.WaitingForTouch();
				break;
			}
			case 7: {
				this.waitingForTouch = false;

				// This call is not awaited. TowerEvent stops the audio and plays the video, and
				// TowerEventDidFinish arms the next touch.
				StartCoroutine(this.TowerEvent());
				break;
			}
			case 8: {
				this.waitingForTouch = false;

                AudioManager.PlaySound(SFX_blacktext_click);
				// Slot 1 was deactivated by TowerEvent and now holds Preintro_09.
				this.lbBlackLayer[1].gameObject.SetActive(true);
    			yield return StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[1], this.balloonsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 9: {
				this.waitingForTouch = false;
                AudioManager.PlaySound(SFX_blacktext_click);
				// Slot 2 still holds Preintro_10, set in Init.
				this.lbBlackLayer[2].gameObject.SetActive(true);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[2], this.balloonsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 10: {
				this.waitingForTouch = false;

				foreach(Transform aLabel in this.lbBlackLayer){
					StartCoroutine(FadeTo.GetThis().Run(aLabel, 0.5f, 0f));
				}

				this.HideTouchLabel();

				yield return StartCoroutine(FadeTo.GetThis().Run(this.blackLayer.transform, 0.5f, 0f));

				StartCoroutine(this.NextStep());

				// The black layer returns to the pool only after its fade has finished; no later
				// step uses blackLayer.
				CacheManager.GetThis().ReturnToCache(this.blackLayer);
				break;
			}
			case 11: {
				this.witchStringToChange = this.cache["Intro_Witch4"] as string;
				this.ChangeWitchLabelString();

				this.witchBalloon.Show();
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
                this.WaitingForTouch();
				break;
			}
			case 12: {
				this.waitingForTouch = false;
				this.HideWitchBalloon();

				// Steps 12, 15 and 18 each hide the balloon and remove one warlock.
				// WarlockDissappear then starts steps 13, 16 and 19, which each remove a second
				// warlock and lead on to the next line.
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeAfterWarlockDissapear));

				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 13: {
				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 14: {
				this.witchStringToChange = this.cache["Intro_Witch5"] as string;
				this.ChangeWitchLabelString();

				this.witchBalloon.Show();
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
                this.WaitingForTouch();
				break;
			}
			case 15: {
				this.waitingForTouch = false;
				this.HideWitchBalloon();

				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeAfterWarlockDissapear));

				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 16: {
				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 17: {
				this.waitingForTouch = false;

				this.witchStringToChange = this.cache["Intro_Witch6"] as string;
				this.ChangeWitchLabelString();

				this.witchBalloon.Show();
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
                this.WaitingForTouch();
				break;
			}
			case 18: {
				this.waitingForTouch = false;
				this.HideWitchBalloon();

				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeAfterWarlockDissapear));

				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 19: {
				this.waitingForTouch = false;

				yield return StartCoroutine(this.WarlockDissappear());
				break;
			}
			case 20: {
				this.waitingForTouch = false;

				this.witchStringToChange = this.cache["Intro_Witch7"] as string;
				this.ChangeWitchLabelString();

				this.witchBalloon.Show();
				StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
				yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));

				// The last line stays up for an extra 0.5 s before a touch is accepted.
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeAfterWarlockDissapear));
                this.WaitingForTouch();
				break;
			}
			case 21: {
				this.waitingForTouch = false;

				// Waits 1 s (0.2 × 5), hides the balloon and leaves for RunTowerScene.
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.balloonsFadeDuration*5f));
				this.HideWitchBalloon();

				this.GoToTower();
				break;
			}
		}
	}
	/// <summary>
	/// Waits the given number of seconds, then starts the next step. It is used only by IntroStart.
	/// </summary>
	private IEnumerator AutomaticStepIn(float delay){
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));

		StartCoroutine(this.NextStep());
	}
	private void WaitingForTouch(){
		this.waitingForTouch = true;
	}
	private IEnumerator ShowWitchBalloon(string balloonString, float delay){
		this.witchStringToChange = balloonString;

		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));

		this.ChangeWitchLabelString();

		this.witchBalloon.Show();
		StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, 0f, 0.8f));
		yield return StartCoroutine(ScaleTo.GetThis().Run(this.witchBalloon.transform, this.balloonsFadeDuration * 2, 1f));
	}
	/// <summary>
	/// Plays the dialogue click with the hide, so callers do not need to play it.
	/// </summary>
	private void HideWitchBalloon(){
        AudioManager.PlaySound(SFX_menu_dialogue_click);

		this.witchBalloon.Hide();
	}
	private void ChangeWitchLabelString(){
		this.witchBalloon.SetText(this.witchStringToChange);
	}
    /// <summary>
    /// Places the pooled explosion locally at (15, 300) and the aura at the world origin, both at z
    /// -100, and destroys both after 1.5 s.
    /// </summary>
    private void CauldronExplosion()
    {
        GameObject cauldronObject = CacheManager.GetThis().GetFromCache("cauldron_explosion", "objects");
        cauldronObject.transform.localPosition = new Vector3(15f, 300f, this.zIntroTowerEvent);

        GameObject aura = CacheManager.GetThis().GetFromCache("cauldron_aura", "tower");
        aura.transform.position = new Vector3(0f, 0f, this.zIntroTowerEvent);
        DelayDestroy.Run(aura, 1.5f);

        DelayDestroy.Run(cauldronObject, 1.5f);
    }

	/// <summary>
	/// Clears the screen for the video by deactivating every caption and the touch label and
	/// stopping music and looped sound before playback.
	/// </summary>
	private IEnumerator TowerEvent(){
        foreach (Transform label in this.lbBlackLayer)
        {
            label.gameObject.SetActive(false);
        }
        this.HideTouchLabel();
        AudioManager.StopAllLoopedSound();
        AudioManager.StopMusic();
        yield return StartCoroutine(this.PrepareAndPlayVideo());
    }
    /// <summary>
    /// Runs after the video ends. It holds the black layer opaque, replaces the background with the
    /// warlock room and places the warlocks. Slot 0 is shown with Preintro_08, while slot 1 takes
    /// Preintro_09 at alpha 0, ready for step 8.
    /// </summary>
    private void TowerEventDidFinish()
    {
        StartCoroutine(FadeTo.GetThis().Run(this.blackLayer.transform, 0, 1f));

        /* Change tower background */
        DelayDestroy.Run(this.bgImage.gameObject, 0f);

        this.bgImage = TowerBackground.Init(TowerBackground.TowerRoom.Warlock);
        this.bgImage.transform.parent = this.transform;
        this.bgImage.transform.SetZ(this.zTowerBackground);

        // Six fixed positions, three at x -185 and three at x 285; entry i is used for warlock
        // type i.
        this.warlockPositions = new List<Vector3>();
        this.warlockPositions.Add(new Vector3(-185, 100f, 0f));
        this.warlockPositions.Add(new Vector3(-185, 400f, 0f));
        this.warlockPositions.Add(new Vector3(-185, -300f, 0f));
        this.warlockPositions.Add(new Vector3(285f, 400f, 0f));
        this.warlockPositions.Add(new Vector3(285f, 100f, 0f));
        this.warlockPositions.Add(new Vector3(285f, -300f, 0f));

        this.warlockArray = new List<Warlock>();

        Warlock aWarlock = null;

        /* Instatiate warlocks */
        for (int i = 0; i < Warlock.kWarlockAmount; i++)
        {
            aWarlock = Warlock.WarlockForType((Warlock.Type)i);
            // Types with no warlock are skipped, so warlockArray can hold fewer than
            // kWarlockAmount entries. WarlockDissappear indexes up to 5 and so needs six.
            if (aWarlock != null)
            {
                aWarlock.transform.localPosition = this.warlockPositions[i];
                // The negative x scale mirrors each warlock. A depth of -10 + i gives each its own
                // z; for example, type 2 sits at -8.
                aWarlock.transform.localScale = new Vector3(-1, 1f, 1);
                aWarlock.transform.SetZ(this.zWarlocks + i);
                this.warlockArray.Add(aWarlock);
            }
        }

        this.ShowTouchLabel();

        this.lbBlackLayer[0].gameObject.SetActive(true);
        this.lbBlackLayer[0].localScale = new Vector3(8f, 8f, 1f);
        this.lbBlackLayer[0].SetColor(Color.white);
        this.lbBlackLayer[0].SetText(TextUtilities.WrapText(700f, lbBlackLayer[0].GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_08")));
        StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[0].transform, 0, 1f));

        this.lbBlackLayer[1].SetText(TextUtilities.WrapText(700f, lbBlackLayer[1].GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_09")));
        StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[0], 0, 1f));
        StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[1], 0, 0f));
        StartCoroutine(FadeTo.GetThis().Run(this.lbBlackLayer[2], 0, 0f));
        StartCoroutine(FadeTo.GetThis().Run(blackLayer.transform, 0, 1f));
        
        AudioManager.PlaySound(SFX_menu_dialogue_click);
        this.witch.gameObject.SetActive(true);
        AudioManager.PlayMusic(SFX_bg_boss);
        this.WaitingForTouch();
    }

	/// <summary>
	/// Successive calls remove warlocks 5, 3, 1, 0 and 4; the sixth call and any later one remove
	/// warlock 2. Each call leaves a pooled teleport effect at the warlock's position, waits 0.5 s
	/// and starts the next step.
	/// </summary>
	private IEnumerator WarlockDissappear(){
		this.warlockDissapearStep++;

		Warlock aWarlock = null;

		switch (this.warlockDissapearStep){
			case 1: {
				aWarlock = this.warlockArray[5];
				break;
			}
			case 2: {
				aWarlock = this.warlockArray[3];
				break;
			}
			case 3: {
				aWarlock = this.warlockArray[1];
				break;
			}
			case 4: {
				aWarlock = this.warlockArray[0];
				break;
			}
			case 5: {
				aWarlock = this.warlockArray[4];
				break;
			}
			default: {
				aWarlock = this.warlockArray[2];
				break;
			}
		}

		/* Teleport setup */
		GameObject teleport = CacheManager.GetThis().GetFromCache("warlock_teleport", "objects");
		teleport.transform.parent = this.transform;
		teleport.transform.position = aWarlock.transform.position;
		DelayDestroy.Run(aWarlock.gameObject, 0f);

		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.introTimeAfterWarlockDissapear));

		StartCoroutine(this.NextStep());
	}
	private void GoToTower(){
		SceneManager.GetThis().ChangeLayer("RunTowerScene");
	}
	/// <summary>
	/// Prefers a child named lb_touch. If there is none, it keeps the label held from before,
	/// pulling one from the pool only when none is held yet. It then shows the label and arms
	/// waitingForTouch.
	/// </summary>
	private void ShowTouchLabel(){
		if (this.transform.Find("lb_touch")){
			this.lbTouch = this.transform.Find("lb_touch");
		}

		if (!this.lbTouch) {
            this.lbTouch = CacheManager.GetThis().GetFromCache("lb_touch", "objects").transform;
			this.lbTouch.parent = this.transform;
		}

		this.lbTouch.gameObject.SetActive(true);
		this.WaitingForTouch();
	}
	private void HideTouchLabel(){
		this.lbTouch.gameObject.SetActive(false);
	}


	/// <summary>
	/// Only a false argument can advance. Input is ignored while the video plays or until a step
	/// has armed waitingForTouch. The flag is not cleared here; the step that Touch starts clears
	/// it.
	/// </summary>
	private void Touch(bool touch){
		if (!touch) {
			if (!this.videoPlaying && this.waitingForTouch) {
				StartCoroutine(this.NextStep());
			}
		}
	}
    private void PreloadVideo()
    {
    }
	private IEnumerator PrepareAndPlayVideo() {
        AudioManager.StopAllLoopedSound();
        AudioManager.StopAllSounds();
        // Set before playback begins, so touches are blocked even while the video is still
        // loading.
        this.videoPlaying = true;
        yield return StartCoroutine(this.PlayVideo());

	}
	private IEnumerator PlayVideo() {
        FullScreenPlayback fullScreenPlayback = Camera.main.GetComponent<FullScreenPlayback>();

		fullScreenPlayback.Play("intro");

		// Keeps the loop running until isPlaying first turns true, so a video that has not yet
		// started is not taken for one that has ended. The loop then runs until isPlaying is
		// false.
		bool loading_video = true;

		while(loading_video || fullScreenPlayback.isPlaying){
			if(fullScreenPlayback.isPlaying){
				loading_video = false;

				// While the video plays, the black layer is held opaque so the old scene stays
				// covered when playback ends.
				StartCoroutine(FadeTo.GetThis().Run(blackLayer.transform, 0, 1f));
			}

			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0));
		}

		MoviePlayBackDidFinish();
	}
	private void MoviePlayBackDidFinish(){
		this.videoPlaying = false;
        // Releases pooled objects before TowerEventDidFinish pulls new ones for the warlock room.
        CacheManager.GetThis().CleanCache(false);
		this.TowerEventDidFinish();
	}
}
