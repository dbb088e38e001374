/*
 * Shows a per-map table of the player's city results (medal, treasure, best time) for each
 * unlocked map, with previous/next map switching. GetThis takes the dialog from the cache once and
 * keeps it in a static field; ShowCrystalballDialog then calls InitCrystalballDialog, which wires
 * buttons, menu grid and input listeners and builds the first table. Button clicks and the
 * horizontal axis go through ChangeSelectedMap, which moves selectedMap_ within unlockedMaps_,
 * rebuilds the table and refreshes the arrow buttons. Close fades out, then DidClose clears the
 * static field and returns the object to the cache, so the next GetThis fetches it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class CrystalballDialog : MonoBehaviour {
	public GameObject templateCityScore;

	public Transform headerName;
	public Transform headerTime;

	public Sprite[] medals;

	public AudioClip SFX_menu_click;
		
	/// <summary>
	/// Maps the player can browse, in the order PlayerData returns them; InitCrystalballDialog also
	/// appends the current map if it is not already there.
	/// </summary>
	List<string> unlockedMaps_;

	public Transform map_title;
	string mapName_;
	/// <summary>
	/// Map whose cities are listed; only ChangeSelectedMap changes it, and it is not reset from
	/// mapName_ on init.
	/// </summary>
	string selectedMap_ = "map01";

	public Transform contentPanel;

	/// <summary>
	/// Cleared by Close so that later clicks on the map buttons or a second Close do nothing while
	/// the fade-out runs.
	/// </summary>
	bool isTouchEnabled;
	MenuButton prevButton_;
	MenuButton nextButton_;

	ScrollRect scroll;

	static CrystalballDialog this_crystalballDialog;

	/// <summary>
	/// Seconds left before a held horizontal axis may change the map again; see
	/// DoChangeSelectedMap.
	/// </summary>
	float ChangeSelectedMap_coldown = 0;

	/// <summary>
	/// Lazily fetches the dialog from the cache on first use and after each DidClose, which nulls
	/// the static field.
	/// </summary>
	public static CrystalballDialog GetThis() {
		if(this_crystalballDialog == null) {
			GameObject template = CacheManager.GetThis().GetFromCache("HistoryPoints", "tower");
			this_crystalballDialog = template.GetComponent<CrystalballDialog>();
			this_crystalballDialog.StartCoroutine(this_crystalballDialog.Fade(this_crystalballDialog.transform, 0, 0));
		}
		return(this_crystalballDialog);
	}

	public static CrystalballDialog ShowCrystalballDialog() {
		CrystalballDialog this_crystalballDialog = GetThis();
		this_crystalballDialog.InitCrystalballDialog();
		return(this_crystalballDialog);
	}

	public void InitCrystalballDialog() {
		// Input routing switches to the "Dialog" tag here; DidClose sets it back to "Layer".
		InputManager.actualTag = "Dialog";
		gameObject.tag = "Dialog";
		StartCoroutine(Fade(transform, 0.1f, 1f));

		SetText(headerName, StringResources.GetThis().GetString("CrystalballMenu_City", "City Name"));
		SetText(headerTime, StringResources.GetThis().GetString("CrystalballMenu_Time", "Best Time"));

		mapName_ = PlayerData.GetThis().currentMap;
		unlockedMaps_ = PlayerData.GetThis().UnlockedMaps();

		// Guarantees the current map is in the list, so it can be reached with the arrows even if
		// PlayerData does not report it as unlocked.
		if(!unlockedMaps_.Contains(mapName_)) {
			unlockedMaps_.Add(mapName_);
		}

		prevButton_ = transform.Find("previus_button").GetComponent<MenuButton>();
		prevButton_.Init(gameObject, "PreviousMap", string.Empty);
		prevButton_.ActivateAnimations();

		nextButton_ = transform.Find("next_button").GetComponent<MenuButton>();
		nextButton_.Init(gameObject, "NextMap", string.Empty);
		nextButton_.ActivateAnimations();

		// Both arrows start disabled and dimmed with _HiliteValue -0.4; UpdateMapButtons below
		// re-enables them according to the selected map's position, and leaves them disabled when
		// there is only one map.
		prevButton_.Disable(true);
		prevButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", -0.4f);
		nextButton_.Disable(true);
		nextButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", -0.4f);

		TowerMenus menus = GameObject.Find("Layer").GetComponent<TowerLayer>().menu;
		// A 3 by 2 menu grid: main menu and exit share index 2, next and previous sit at indices 1
		// and 0 in the second slot.
		Menu menu = Menu.Init(gameObject, 3, 2, null);
		menu.Add(menus.mainMenuButton, 2, 0);
		menu.Add(menus.exitButton, 2, 1);
		menu.Add(nextButton_, 1, 1);
		menu.Add(prevButton_, 0, 1);
		UpdateMapButtons();

		LayerColor.Run(transform, Color.black, 1f, 0, -1, false);
		isTouchEnabled = true;

		CalculateCitiesTable();

		// The vertical axis scrolls the table and the horizontal axis changes map; the lambdas
		// read scroll only when called, so assigning it a few lines later is enough.
		InputManager.GetThis().AddAxisListener(gameObject, (axis) => {
			MoveScroll(axis);
		}, InputButtonListener.ButtonType.MapPointY);

		InputManager.GetThis().AddAxisListener(gameObject, (axis) => {
			DoChangeSelectedMap(axis);
		}, InputButtonListener.ButtonType.MapPointX);

		scroll = transform.Find("HistoryPoints/Panel/Scroll View").GetComponent<ScrollRect>();

		InputManager.GetThis().AddButtonListener(gameObject, (press) => {
			DoClose(press);
		}, InputButtonListener.ButtonType.Cancel);
	}

	/// <summary>
	/// Each call moves the normalized position by axis / 100; an axis of 1 lowers it by 0.01, and
	/// since 1 is the top of a ScrollRect, positive input scrolls toward the bottom.
	/// </summary>
	void MoveScroll(float axis) {
		scroll.verticalNormalizedPosition -= axis / 100.0f;

	}

	/// <summary>
	/// While the horizontal axis is held, the cooldown is counted down; releasing resets it so the
	/// next push acts at once. Each change raises it to 0.2 seconds, so a held axis steps through
	/// the maps at that pace.
	/// </summary>
	void DoChangeSelectedMap(float axis) {
		if (axis != 0) {
			if(ChangeSelectedMap_coldown <= 0) {
				ChangeSelectedMap(axis < 0 ? 1 : -1);
				ChangeSelectedMap_coldown = 0.2f;
			}
			else {
				ChangeSelectedMap_coldown -= Time.deltaTime;
			}
		}
		else {
			ChangeSelectedMap_coldown = 0;
		}
	}

	void DoClose(bool press) {
		if (press) {
			Close();
		}
	}

	void CalculateCitiesTable() {
		// Destroy is deferred to the end of the frame, so the old rows still exist while the new
		// ones are added below.
		foreach(Transform child in contentPanel) {
			Destroy(child.gameObject);
		}

		// Each entry is an ArrayList whose item 0 is the city name string and item 1 its
		// City.Type.
		ArrayList allCitiesAndTypes = PlayerData.GetThis().AllPlayableCitiesandTypesForMap(selectedMap_);
		int colorCounter = 0;
		foreach(ArrayList city in allCitiesAndTypes) {
			GameObject template = Instantiate(templateCityScore);
			ScoreCityTemplate template_script = template.GetComponent<ScoreCityTemplate>();
			Color color;
			// Rows alternate colours: even rows (0, 2, ...) get the darker orange, odd rows the
			// lighter one.
			if (colorCounter % 2 == 0) {
				color = new Color(239f / 255f, 142f / 255f, 27f / 255f, 1.0f);
			}
			else {
				color = new Color(0.97f, 0.65f, 0.35f, 1.0f);
			}

			template_script.score_city.GetComponent<RawImage>().color = color;
			string cityName = city[0] as string;
			City.Type type = (City.Type)city[1];
			template_script.city_name.text	= StringResources.GetThis().GetString(selectedMap_ + "_" + cityName + "_name", "City Name");
			// Only cleared cities show results; others have medal and treasure hidden. A cleared
			// city with MedalType.None leaves the medal as the template has it.
			if(PlayerData.GetThis().StatusForCity(cityName, selectedMap_) == City.Status.Cleared) {
				Config.MedalType medalType = PlayerData.GetThis().MedalForCity(cityName, selectedMap_);
				if(medalType != Config.MedalType.None) {
					if(type == City.Type.Boss) {
						template_script.medal.color = new Color(1f, 0.75f, 0.75f, 1.0f);
					}
					else if(type == City.Type.Pairs) {
						template_script.medal.color = new Color(0.71f, 0.66f, 1f, 1.0f);
					}
					template_script.medal.gameObject.SetActive(true);
					// The tens digit of the medal enum value picks the fill: level 0 gives 0, 1
					// gives 0.36, 2 gives 0.65, anything higher a full medal; for example a value
					// of 25 gives level 2 and fill 0.65.
					int level = (int)medalType / 10;
					template_script.medal.fillAmount = level == 0 ? 0 : (level == 1 ? 0.36f : (level == 2 ? 0.65f : 1f));
					template_script.treasure.gameObject.SetActive(PlayerData.GetThis().MoneybagClearStatusForCity(cityName, selectedMap_));
				}
				float finalTime = PlayerData.GetThis().TimeForCity(cityName, selectedMap_);
				// A time of zero or less leaves the template's time text. Example: 125.5 seconds
				// gives minutes 2 and seconds 5.5, shown as "02:05.50".
				if(finalTime > 0) {
					int minutes = (int)finalTime / 60;
					float seconds = (float)(finalTime - (minutes * 60));
					template_script.time.text = String.Format("{0:00}:{1:00.00}", minutes, seconds); 
				}
			}
			else {
				template_script.medal.gameObject.SetActive(false);
				template_script.treasure.gameObject.SetActive(false);
			}

			// Reparenting keeps the world scale, so the local scale is reset to one to match the
			// content panel.
			template.transform.parent = contentPanel;
			template.transform.localScale = Vector3.one;
			colorCounter++;
		}

		UpdateMapName();
	}

	void UpdateMapName() {
		TextUtilities.SetText(map_title, StringResources.GetThis().GetString(selectedMap_ + "_name", "Map Name"), false, 0);
	}

	public void NextMap() {
		if(isTouchEnabled) {
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");
			ChangeSelectedMap(1);
		}
	}

	public void PreviousMap() {
		if(isTouchEnabled) {
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");
			ChangeSelectedMap(-1);
		}
	}

	/// <summary>
	/// An increment of +1 moves to the next map in unlockedMaps_, -1 to the previous. Out-of-range
	/// moves change nothing but still refresh the buttons. If selectedMap_ is not in the list,
	/// IndexOf gives -1, so +1 selects the first map. Example: [map01, map02, map03] at map03 with
	/// +1 gives index 3, out of range, so it stays.
	/// </summary>
	void ChangeSelectedMap(int increment) {
		int nextIndex = unlockedMaps_.IndexOf(selectedMap_) + increment;

		if(nextIndex >= 0 && nextIndex < unlockedMaps_.Count) {
			selectedMap_ = unlockedMaps_[nextIndex];
			CalculateCitiesTable();
		}
		UpdateMapButtons();
	}

	void UpdateMapButtons() {
		// With one map nothing changes here, so both arrows keep the disabled state set in
		// InitCrystalballDialog. The next arrow is dimmed at the last index and the previous arrow
		// at index 0; an index of -1 leaves both enabled.
		if(unlockedMaps_.Count > 1) {
			nextButton_.Enable();
			prevButton_.Enable();
			int index = unlockedMaps_.IndexOf(selectedMap_);
			if(index == unlockedMaps_.Count - 1) {
				nextButton_.Disable(true);
				nextButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", -0.4f);
			}
			else {
				nextButton_.Enable();
				nextButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0f);
			}
			
			if(index == 0) {
				prevButton_.Disable(true);
				prevButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", -0.4f);
			}
			else {
				prevButton_.Enable();
				prevButton_.transform.Find("button/image").gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0f);
			}
		}
	}

	public void Close() {
		if(isTouchEnabled) {
			StartCoroutine(DoClose());
			isTouchEnabled = false;
		}
	}

	/// <summary>
	/// Waits for Fade to finish before DidClose releases the object, so the cache never gets it
	/// back mid-fade.
	/// </summary>
	public IEnumerator DoClose() {
		yield return StartCoroutine(Fade(this.transform, 0.1f, 0));
		DidClose();
	}
	
	void DidClose() {
		GameObject.Find("Layer").GetComponent<TowerLayer>().SpellbookRoomDialogDidClose();
		// Clearing the static reference makes the next GetThis take a fresh object from the cache
		// instead of the returned one.
		this_crystalballDialog = null;
		InputManager.actualTag = "Layer";
		CacheManager.GetThis().ReturnToCache(gameObject);
	}

	/// <summary>
	/// Waits time seconds and then completes; the caller's yield on it is what delays the close.
	/// </summary>
	public IEnumerator Fade(Transform obj, float time, float final_alfa) {
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Lerps the image's alpha from its current value to final_alfa over time seconds, keeping RGB,
	/// then sets the exact final alpha. For time 0.2 and alpha 1 to 0, after 0.1 s the alpha is
	/// 0.5; with time 0 the loop is skipped and the final alpha is set at once.
	/// </summary>
	IEnumerator Run(Transform element, Image obj, float time, float final_alfa) {
		Color base_color = obj.color;
		float accum_time = 0.0f;
		float init_alfa = obj.color.a;
		
		while(accum_time < time) {
			float actual_alfa = Mathf.Lerp(init_alfa, final_alfa, accum_time / time);
			obj.color = new Color(base_color.r, base_color.g, base_color.b, actual_alfa);
			yield return null;
			accum_time += Time.deltaTime;
		}
		obj.color = new Color(base_color.r, base_color.g, base_color.b, final_alfa);
	}

	/// <summary>
	/// Same alpha lerp as the Image overload, applied to a Text colour.
	/// </summary>
	IEnumerator Run(Transform element, Text obj, float time, float final_alfa) {
		Color base_color = obj.color;
		float accum_time = 0.0f;
		float init_alfa = obj.color.a;
		
		while(accum_time < time) {
			float actual_alfa = Mathf.Lerp(init_alfa, final_alfa, accum_time / time);
			obj.color = new Color(base_color.r, base_color.g, base_color.b, actual_alfa);
			yield return null;
			accum_time += Time.deltaTime;
		}
		obj.color = new Color(base_color.r, base_color.g, base_color.b, final_alfa);
	}

	/// <summary>
	/// Sets the configured font first and then that font's material, so the text renders with the
	/// matching font material.
	/// </summary>
	void SetText(Transform element, string text) {
		Text transformText = element.GetComponent<Text>();
		transformText.font = Config.GetThis().font();
		transformText.material = transformText.font.material;
		transformText.text = text;
	}
}
