/*
 * Plays a short story screen for a map: three text lines shown one after another, then a switch to
 * the map scene. Init stores the map, sets up touch and shoot listeners and starts the loading
 * screen, naming "StartStory", which begins the steps. NextStep raises currentStep and runs one
 * step: set the label texts, fade in each line, or end the story. Each release from touch or shoot
 * starts another NextStep.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryMap : MonoBehaviour {
	public AudioClip SFX_bg_tower;
	public AudioClip SFX_blacktext_click;

	string mapName;
	int currentStep;
	bool waitingForTouch;
	int finalLabelsStep = 0;
	private float labelsFadeDuration = 0.2f;
	private float labelTouchSencentePosY = 30;
	private float labelTouchSencenteSize = 10;
	private float labelTouchFadeDuration = 0.3f;
	private float labelTouchFadeInterval = 0.5f;
	private List<Transform> finalLabelsArray;
	private Transform lbTouch;

	public void Init() {
		Init(PlayerData.GetThis().currentMap);
	}

	/// <summary>
	/// Resets both step counters, so reusing the object starts the story from the beginning.
	/// </summary>
	public void Init(string mapNameInit) {
		gameObject.tag = "Layer";
		InputManager.actualTag = "Layer";
		mapName = mapNameInit;
		
		currentStep = 0;
		finalLabelsStep = 0;
		
		LayerColor.Run(transform, Color.black, 1f, 0, 1, false);
		waitingForTouch = false;

		InputManager.GetThis().AddTouchListener(gameObject, (touch, pos) => {
			Touch(touch);
		});
		InputManager.GetThis().AddButtonListener(gameObject, (touch) => {
			Touch(touch);
		}, InputButtonListener.ButtonType.Shoot);

		LoadingScreen.ShowBlackScreenInNode(true, gameObject, "StartStory", 0.15f);
	}

	private void StartStory() {
		StartCoroutine(AutomaticStepIn(0));
		AudioManager.PlayMusic(SFX_bg_tower, "Music", false);
	}

	IEnumerator NextStep() {
		currentStep++;

		// Step 1 fills the labels and runs step 2 at once; step 2 fades in the first line and
		// shows the touch hint; steps 3 and 4 fade in the next lines; step 5 ends the story.
		// Releases beyond step 5 only raise the counter.
		switch(currentStep) {
			case 1:
				AddFinalLabels();
				break;
			case 2:
				AudioManager.PlaySound(SFX_blacktext_click, false, "SFX");
				yield return StartCoroutine(FadeTo.GetThis().Run(finalLabelsArray[0], labelsFadeDuration, 1));
				ShowTouchLabel();
				break;
			case 3:
				AudioManager.PlaySound(SFX_blacktext_click, false, "SFX");
				yield return StartCoroutine(FadeTo.GetThis().Run(finalLabelsArray[1], labelsFadeDuration, 1));
				WaitingForTouch();
				break;
			case 4:
				AudioManager.PlaySound(SFX_blacktext_click, false, "SFX");
				yield return StartCoroutine(FadeTo.GetThis().Run(finalLabelsArray[2], labelsFadeDuration, 1));
				WaitingForTouch();
				break;
			case 5:
				EndStory();
				break;
		}
	}

	private void EndStory() {
		// Records that this map's story was shown and saves before changing to "RunMapScene".
		PlayerData.GetThis().SetStoryPlayerForMap(mapName);
		PlayerData.GetThis().SaveSharedPlayerData(true);
		SceneManager.GetThis().ChangeLayer("RunMapScene", false);
	}

	private IEnumerator AutomaticStepIn(float delay) {
		yield return new WaitForSeconds(delay);
		StartCoroutine(NextStep());
	}

	private void AddFinalLabels() {
		finalLabelsArray = new List<Transform>();
		finalLabelsArray.Add(transform.Find("string_1"));
		finalLabelsArray.Add(transform.Find("string_2"));
		finalLabelsArray.Add(transform.Find("string_3"));

		for(int i = 0; i < finalLabelsArray.Count; i++)	{
			// Text keys follow "ChangeMap_" + map + "_0" + n; for "map02" the first line uses
			// "ChangeMap_map02_01".
			TextUtilities.SetText(finalLabelsArray[i], "ChangeMap_" + mapName + "_0" + (i + 1), true, 900);
		}
		StartCoroutine(NextStep());
	}
	
	private void WaitingForTouch() {
		waitingForTouch = true;
	}

	private void ShowTouchLabel() {
		// Reuses a child named "lb_touch" if present; otherwise one is taken from the cache and
		// parented here.
		if(transform.Find("lb_touch") != null) {
			lbTouch = transform.Find("lb_touch");
		}

		if(lbTouch == null) {
			lbTouch = CacheManager.GetThis().GetFromCache("lb_touch", "objects").transform;
			lbTouch.parent = transform;
		}
		lbTouch.gameObject.SetActive(true);
		WaitingForTouch();
	}

	private void HideTouchLabel() {
		lbTouch.gameObject.SetActive(false);
	}

	/// <summary>
	/// A press only clears waitingForTouch; a release always advances a step, whatever
	/// waitingForTouch is.
	/// </summary>
	private void Touch(bool touch) {
		if(touch) {
			if(waitingForTouch) {
				waitingForTouch = false;
			}
		}
		else {
			StartCoroutine(NextStep());
		}
	}
}
