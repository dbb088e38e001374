/*
 * Shows the pre-intro captions one at a time on a touch-driven step counter, then changes to the
 * RunAfterPreIntroScene layer. Init fills the first caption, registers input and hands
 * PreIntroStart to the loading screen by name. NextStep advances currentStep and runs that step.
 * Steps 2 and 4 chain into the next step on their own, and Touch advances the rest.
 */
using UnityEngine;
using System.Collections;

public class PreIntroLayer : MonoBehaviour {
	private readonly float timeBeetweenAutomaticSteps = 2f;

	private readonly float labelTouchFadeDuration = 0.3f;
	private readonly float labelTouchFadeInterval = 0.5f;
	private readonly float labelsFadeDuration = 0.2f;

	public AudioClip SFX_bg_tower;
    public AudioClip SFX_blacktext_click;

	private int currentStep;
	private bool waitingForTouch;
	private string[] finalLabelsArray;

	private float delay;
	private bool waitingTouch;

	private Transform lbTouch;

	private void AddInputs(){
		InputManager.GetThis().AddTouchListener(this.gameObject, (touch, pos) => {
			this.Touch(touch);
		});
		InputManager.GetThis().AddButtonListener(this.gameObject, (touch) => {
			this.Touch(touch);
		},InputButtonListener.ButtonType.Shoot);
	}
	public void Init(){
		gameObject.tag = "Layer";
		InputManager.actualTag = "Layer";

		this.currentStep = 0;
		this.waitingForTouch = false;
		this.waitingTouch = false;
		this.transform.Find("lbUp").SetText(TextUtilities.WrapText(800f,this.transform.Find("lbUp").GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_01")));

		this.AddInputs();

		// Starting at 1 makes the first NextStep run step 2.
		this.currentStep = 1;
        // PreIntroStart is named only as a string here, so renaming it would stop the pre-intro
        // from starting.
        LoadingScreen.ShowBlackScreenInNode(true, this.gameObject, "PreIntroStart");
	}
    private void PreIntroStart()
    {
        AudioManager.PlayMusic(SFX_bg_tower);
		StartCoroutine(this.NextStep());
		this.WaitingForTouch();
    }

	private IEnumerator NextStep(){
		this.delay = 0f;
		this.currentStep++;

		switch (this.currentStep){
			// Step 2 fades the first caption in over 0.3 s and moves on. Step 3 then shows the
			// touch label and waits.
			case 2: {
                AudioManager.PlaySound(SFX_blacktext_click);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lbUp"), this.labelTouchFadeDuration, 1f));
				StartCoroutine(this.NextStep());
				break;
			}
			case 3: {
				this.ShowTouchLabel();
				break;
			}
			case 4: {
				// Step 4 hides the first caption instantly and fills lb1 to lb4. Through
				// AddFinalLabels it starts step 5, which fades lb1 in. The touch armed here stays
				// set through step 5, so the next touch runs step 6.
				StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lbUp"), 0f, 0f));
				this.WaitingForTouch();
				this.AddFinalLabels();
				break;
			}
			case 5: {
                AudioManager.PlaySound(SFX_blacktext_click);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lb1"), this.labelsFadeDuration, 1f));
				break;
			}
			case 6: {
				TintTo.GetThis().Run(this.transform.Find("TouchSentence"), this.labelTouchFadeDuration, Color.white, true);
                AudioManager.PlaySound(SFX_blacktext_click);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lb2"), this.labelsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 7: {
                AudioManager.PlaySound(SFX_blacktext_click);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lb3"), this.labelsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 8: {
                AudioManager.PlaySound(SFX_blacktext_click);
				yield return StartCoroutine(FadeTo.GetThis().Run(this.transform.Find("lb4"), this.labelsFadeDuration, 1f));
				this.WaitingForTouch();
				break;
			}
			case 9: {
				// Step 9 changes the layer first and then hides the touch label.
				SceneManager.GetThis().ChangeLayer("RunAfterPreIntroScene");
				this.HideTouchLabel();
				break;
			}
		}
		this.delay = 0f;
	}
	/// <summary>
	/// Wraps Preintro_02 to Preintro_05 into lb1 to lb4 at width 800, then starts the next step.
	/// </summary>
	private void AddFinalLabels(){
		this.transform.Find("lb1").SetText(TextUtilities.WrapText(800f,this.transform.Find("lb1").GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_02")));
		this.transform.Find("lb2").SetText(TextUtilities.WrapText(800f,this.transform.Find("lb2").GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_03")));
		this.transform.Find("lb3").SetText(TextUtilities.WrapText(800f,this.transform.Find("lb3").GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_04")));
		this.transform.Find("lb4").SetText(TextUtilities.WrapText(800f,this.transform.Find("lb4").GetComponent<TextMesh>(), StringResources.GetThis().GetString("Preintro_05")));
		StartCoroutine(this.NextStep());
	}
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
	/// Only a false argument can advance. The flag is cleared before the next step starts, so each
	/// arming lets exactly one touch through.
	/// </summary>
	private void Touch(bool touch){
		if (!touch) {
			if (this.waitingForTouch) {
				this.waitingForTouch = false;
				StartCoroutine(this.NextStep());
				this.delay = 0f;
			}
		}
	}
	private void WaitingForTouch(){
		this.waitingForTouch = true;
	}

}
