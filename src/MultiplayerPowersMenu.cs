using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/*
	Power menu in the multiplayer mode.
*/
public class MultiplayerPowersMenu : MultiplayerMenu {

	//World coordinates of the menu buttons.
	private int kMPPowerButtonPosXCol1 = -500;

	private int kMPPowerButtonPosXCol2;

	private int kMPPowerButtonPosXCol3 = 500;

	private int kMPPowerButtonPosYRow1 = 222;

	private int kMPPowerButtonPosYRow2 = -112;

	//Access for the menu buttons.
	private List<MenuButton> buttonsArray_;

	//Index of the selected button in the array.
	private int selectedButton_;

	//The aura that this menu use to mark the active power.
	private GameObject selectionAura_;


	//The equip button.
	private MenuButton equipButton_;

	//The info button.
	private MenuButton infoButton_;

	//Position where the buttons are hidden.
	private Vector3 hide_position;

	//Parameters for the sounds.
	public AudioClip SFX_menu_click;
	public AudioClip SFX_warlock_move;
	public AudioClip SFX_candy_hide;
	public AudioClip SFX_warlock_pick;


	private static MultiplayerPowersMenu multiplayerPowersMenu;

	/*
		This menu will be load when the game start.
	*/
	public static MultiplayerPowersMenu CreateMultiplayerPowersMenu(){
		MultiplayerPowersMenu this_powersMenu = MultiplayerPowersMenu.GetThis ();
		this_powersMenu.InitMultiplayerPowersMenu ();
		return this_powersMenu;
	}

	public static MultiplayerPowersMenu GetThis()
	{
		// The instance comes from the cache the first time only; OnDestroy clears it so a new
		// scene fetches it again.
		if (multiplayerPowersMenu == null) {
			multiplayerPowersMenu = CacheManager.GetThis ().GetFromCache ("MultiplayerPowersMenu", "multiplayer").GetComponent<MultiplayerPowersMenu>();
		}
		return multiplayerPowersMenu;
	}

	void OnDestroy(){
		multiplayerPowersMenu = null;
	}

	public void InitMultiplayerPowersMenu(){
		//Position where the buttons wait hidden.
		//Is to allow make the transitions.
		hide_position = new Vector3 ((float)MultiplayerMenuScene.kMPPowerButtonPosX, (float)MultiplayerMenuScene.kMPMainMenuButtonsPosY, -1.0f);
		InputManager.actualTag="Layer";
		//Take the main buttons of the cache.

		MenuButton button_0 = CacheManager.GetThis().GetFromCache("power_plant_button","multiplayer").GetComponent<MenuButton>();
		button_0.transform.parent = transform;
		button_0.InitParameter(gameObject,"PowerButtonCallback","power_plant_button");
		// Power buttons start off and at hide_position; only the saved one is shown after the list
		// is built.
		button_0.gameObject.SetActive(false);
		button_0.transform.position = hide_position;

		MenuButton button_1 = CacheManager.GetThis().GetFromCache("power_giordano_button","multiplayer").GetComponent<MenuButton>();
		button_1.transform.parent = transform;
		button_1.InitParameter(gameObject,"PowerButtonCallback","power_giordano_button");
		button_1.gameObject.SetActive(false);
		button_1.transform.position = hide_position;

		MenuButton button_2 = CacheManager.GetThis().GetFromCache("power_nostradamus_button","multiplayer").GetComponent<MenuButton>();
		button_2.transform.parent = transform;
		button_2.InitParameter(gameObject,"PowerButtonCallback","power_nostradamus_button");
		button_2.gameObject.SetActive(false);
		button_2.transform.position = hide_position;

		MenuButton button_3 = CacheManager.GetThis().GetFromCache("power_ice_button","multiplayer").GetComponent<MenuButton>();
		button_3.transform.parent = transform;
		button_3.InitParameter(gameObject,"PowerButtonCallback","power_ice_button");
		button_3.gameObject.SetActive(false);
		button_3.transform.position = hide_position;

		MenuButton button_4 = CacheManager.GetThis().GetFromCache("power_papus_button","multiplayer").GetComponent<MenuButton>();
		button_4.transform.parent = transform;
		button_4.InitParameter(gameObject,"PowerButtonCallback","power_papus_button");
		button_4.gameObject.SetActive(false);
		button_4.transform.position = hide_position;

		MenuButton button_5 = CacheManager.GetThis().GetFromCache("power_ogmios_button","multiplayer").GetComponent<MenuButton>();
		button_5.transform.parent = transform;
		button_5.InitParameter(gameObject,"PowerButtonCallback","power_ogmios_button");
		button_5.gameObject.SetActive(false);
		button_5.transform.position = hide_position;
		//Initialice the buttons array.
		buttonsArray_ = new List<MenuButton> (){button_0, button_1, button_2, button_3, button_4, button_5};

		//Get equip_button
		equipButton_ = transform.Find("equip_button").GetComponent<MenuButton>();
		equipButton_.Init(gameObject,"ClosePowerMenu", string.Empty);
		TextUtilities.SetText(equipButton_.transform.Find("text"), "multiplayer_power_equip_button", true);
		equipButton_.gameObject.SetActive(false);
		//Get info_button
		infoButton_ = transform.Find("info_button").GetComponent<MenuButton>();
		infoButton_.Init (gameObject,"ShowPowerInfo", string.Empty);
		TextUtilities.SetText (infoButton_.transform.Find ("text"), "multiplayer_power_info_button", true);
		infoButton_.gameObject.SetActive (false);

		//Initilice the item menu.
		menu_ = new List<MenuButton>(){button_0,button_1,button_2,button_3,button_4,button_5,equipButton_,infoButton_};

		//Load the data of the player.
		int this_selectedButton = (int)PlayerData.GetThis ().mpPowerSelected;
		selectedButton_ = this_selectedButton;

		// The saved power value doubles as an index into buttonsArray_, so the six buttons must
		// stay in Warlock.Type order; a saved value outside 0..5 throws here.
		buttonsArray_[this_selectedButton].gameObject.SetActive(true);
		StartCoroutine(Floating.GetThis().Run(buttonsArray_[this_selectedButton].transform,0.2f,10.0f,5.0f));

		//Init the menu state.
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;
		UpdateUnlockedIcons ();
		// UpdateUnlockedIcons may have turned equip on; it is hidden again until the menu opens.
		equipButton_.gameObject.SetActive (false);
	}

	/*
		Callback of every select button.
	*/
	void PowerButtonCallback(string sender ){
		if (!scene_.busy) {
			//If the power menu is Closed.
			if(menuStatus_ == MultiplayerMenuScene.MenuStatus.Closed){
				//Touch the button.
				TouchAura aura = TouchAura.AuraNOSFX(transform.Find(sender).position);
				AudioManager.PlaySound(SFX_menu_click,false,"SFX");
				//Init the transiciton busy state.
				menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
				//Hide the general menus.
				scene_.HideMainMenu();
				scene_.HideAvatarMenu();
				scene_.HideShopMenu();
				//Change the text.
				scene_.SetTitleText(StringResources.GetThis().GetString("multiplayer_powermenu"));
				//Initilice busy state.
				scene_.busy = true;
				//Init the transition to open the power menu.
				OpenPowerMenu();

				//If it's open.
			}else if(menuStatus_ == MultiplayerMenuScene.MenuStatus.Open){

				//Find wich button is being touched.
				for(int i = 0; i < buttonsArray_.Count; i=i+1){
					// Buttons are matched by GameObject name, so each cached button must keep the
					// name passed to InitParameter as sender.
					if(buttonsArray_[i].gameObject.name == sender){
						//If the button is not selected, init the change.
						if(selectedButton_ != i){
							//Move the selection aura to the touched button.
							selectionAura_.transform.parent = buttonsArray_[i].transform;
							// Vector3.forward gives a local z of 1, matching where
							// OpenPowerMenuDidFinish puts the selector.
							selectionAura_.transform.localPosition = Vector3.forward;
							selectedButton_ = i;
							AudioManager.PlaySound(SFX_menu_click,false,"SFX");
							UpdateEquipButton();
						}else{
							// Touching the already selected power opens its description instead of
							// reselecting it.
							ShowPowerInfo();
						}
						break;

					}
				}
			}
		}

	}

	/*
		Open the power menu.
	*/
	public void OpenPowerMenu(){
		//Define the final position of the elements.

		List<Vector3> final_positions = new List<Vector3>(){new Vector3 ((float)kMPPowerButtonPosXCol1, (float)kMPPowerButtonPosYRow1, -1.0f),
															new Vector3 ((float)kMPPowerButtonPosXCol2, (float)kMPPowerButtonPosYRow1, -1.0f),
															new Vector3 ((float)kMPPowerButtonPosXCol3, (float)kMPPowerButtonPosYRow1, -1.0f),
															new Vector3 ((float)kMPPowerButtonPosXCol1, (float)kMPPowerButtonPosYRow2, -1.0f),															
															new Vector3 ((float)kMPPowerButtonPosXCol2, (float)kMPPowerButtonPosYRow2, -1.0f),
															new Vector3 ((float)kMPPowerButtonPosXCol3, (float)kMPPowerButtonPosYRow2, -1.0f)};

		//Reposition all power buttons
		for (int i = 0; i < buttonsArray_.Count; i = i + 1) {
			MenuButton button = buttonsArray_[i];
			button.gameObject.SetActive(true);

			// The floating effect is stopped first so it does not fight MoveTo over the button
			// position.
			Floating.GetThis().StopEffect(button.transform);
			// Each button starts 0.1 s after the one before it, so six buttons stagger over 0.5 s
			// before their 0.3 s move.
			StartCoroutine(RepositionButtons(0.1f*i,button.transform,final_positions[i], false));
		}
		// Runs at once, not after the move coroutines end, so the menu reports Open and clears
		// busy while buttons are still sliding in.
		OpenPowerMenuDidFinish();
		//Show the equip and info buttons
		StartCoroutine(RepositionButtons(0.0f,equipButton_.transform,new Vector3(0.0f,-400.0f,-3.0f), true));
		StartCoroutine(RepositionButtons(0.0f,infoButton_.transform,new Vector3(-600.0f,-400.0f,-3.0f), true));
	}

	IEnumerator RepositionButtons(float delay, Transform button, Vector3 final_position, bool wait_in_show){
		yield return new WaitForSeconds (delay);
		//Move the element to its place.
		if (!wait_in_show) {
			button.gameObject.SetActive (true);
			// The fade starts at alpha 0 over 0 s, so the button shows fully at once while it
			// slides.
			StartCoroutine (FadeTo.GetThis ().Run (button, 0.0f, 1.0f));
			yield return StartCoroutine (MoveTo.Run (button, 0.3f, final_position, MoveTo.Movement.Lineal));
		}
		// Equip and info buttons are placed at their final spot and faded in rather than slid.
		if(wait_in_show){
			button.position = final_position;
			button.gameObject.SetActive (true);
			yield return StartCoroutine (FadeTo.GetThis ().Run (button, 0.3f, 1.0f));

		}

		StartCoroutine (Floating.GetThis ().Run (button.transform, 0.2f, 10.0f, 5.0f));
		
	}

	/*
		Callback for the scene.
	*/
	private void OpenPowerMenuDidFinish(){
		UpdateUnlockedIcons();
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		scene_.busy = false;
		//Put the selector on the selected button.

		selectionAura_ = CacheManager.GetThis().GetFromCache("power_selector","objects");
		// The selector is parented to the chosen button so it follows that button's floating
		// motion.
		selectionAura_.transform.parent = buttonsArray_[selectedButton_].transform;
		selectionAura_.transform.localPosition = new Vector3 (0.0f, 0.0f, 1.0f);
	}
	/*
		Init the close of the power menu.
	*/
	public void ClosePowerMenu(){
		// Ignored while a transition runs, so equip cannot be pressed twice or mid-animation.
		if(scene_.busy)
			return;
		//Initialice busy state.
		scene_.busy = true;
		// Pending slide-in, fade and floating coroutines end here so none of them shows a button again.
		StopAllCoroutines();
		AudioManager.PlaySound(SFX_warlock_move,false,"SFX");
		//Init the transiciton to make the buttons disappear.
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
		//Save the power selected in the player data.
		PlayerData.GetThis().mpPowerSelected = (Warlock.Type)selectedButton_;
		//Save the data.
		PlayerData.GetThis().SaveSharedPlayerData(true);
		//Return the selector to the cache.
		CacheManager.GetThis().ReturnToCache(selectionAura_);			
		//Hide the buttons.
		for(int i = 0; i< buttonsArray_.Count;i = i+1){
			// Only the selected button stays visible and floats back to hide_position; the rest
			// fade out first.
			StartCoroutine(HideButton( buttonsArray_[i].transform, selectedButton_ == i));	
		}
		StartCoroutine(HideMenuButton(equipButton_.transform));
		StartCoroutine(HideMenuButton(infoButton_.transform));
	}

	IEnumerator HideMenuButton(Transform button){
		Floating.GetThis().StopEffect(button);
		yield return StartCoroutine(FadeTo.GetThis().Run(button,0.3f,0.0f));
		button.gameObject.SetActive(false);
		button.position = new Vector3(-100.0f,-100.0f,1.0f);
	}

	IEnumerator HideButton(Transform button, bool selected){
		Floating.GetThis().StopEffect(button);
		if (selected) {
						// The selected button slides back without fading, so it stays shown as the
						// equipped power on the main screen.
						yield return StartCoroutine (MoveTo.Run (button, 0.3f, hide_position, MoveTo.Movement.Lineal));
						StartCoroutine (Floating.GetThis ().Run (button, 0.2f, 10.0f, 5.0f));
						// The close finishes when the selected button reaches hide_position, not
						// when the other buttons are done.
						CloseMenuDidFinish ();
				} else {
			yield return StartCoroutine(FadeTo.GetThis().Run(button,0.3f,0.0f));
			// The button is turned off before it moves, so the move back to hide_position is not
			// seen.
			button.gameObject.SetActive(false);
			yield return StartCoroutine(MoveTo.Run(button,0.3f,hide_position,MoveTo.Movement.Lineal));
				}
	}

	public void ShowPowerInfo(){
				AudioManager.PlaySound (SFX_candy_hide, false, "SFX");
				AudioManager.PlaySound (SFX_warlock_pick, false, "SFX");
				// Transition state blocks PowerButtonCallback until ItemPopupDidClose sets Open
				// again.
				menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;

				//Lock all the elements.
				foreach (MenuButton button in menu_) {
						button.Disable ();
				}
                // The key uses two digits, so power 3 reads "multiplayer_power_name_03"; the
                // string table must follow that form.
                var power_name = StringResources.GetThis().GetString(string.Format("multiplayer_power_name_{0:00}", selectedButton_));
                var power_text = StringResources.GetThis().GetString(string.Format("multiplayer_power_description_{0:00}", selectedButton_));

                // menu_[selectedButton_] is a power button only because the six power buttons lead
                // menu_; the popup image is the sprite name of that button.
                PopupItem.ShowPopupInNode(gameObject,menu_[selectedButton_].GetComponent<SpriteRenderer>().sprite.name,power_name,power_text);
		}

		//Callback for the item popup.
		public void ItemPopupDidClose(){
				menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
				foreach (MenuButton button in menu_) {
						button.Enable ();
				}
		}

		public void UpdateUnlockedIcons()
		{
			// The fixed 6 relies on the first six entries of menu_ being the power buttons in
			// Warlock.Type order; equip and info sit after them and are never touched here.
			for(int i = 0; i < 6; i++)
			{
				int level = PlayerData.GetThis().LevelForMultiplayerPower((Warlock.Type)i);

				// Levels other than -1, 1 and 2 leave both icons as they were.
				switch(level)
				{
					case -1:
						menu_[i].transform.Find("item_locked").gameObject.SetActive(true);
						menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(false);
						break;
					case 1:
						menu_[i].transform.Find("item_locked").gameObject.SetActive(false);
						menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(false);
						break;
					case 2:
						menu_[i].transform.Find("item_locked").gameObject.SetActive(false);
						menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(true);
						break;
					default:
						break;
				}
			}

			//Hide or show the equip button.
			UpdateEquipButton();
		}

		public void UpdateEquipButton(){
						// A level of -1 hides equip, so a locked power can be highlighted and read
						// about but never saved through ClosePowerMenu.
						if (PlayerData.GetThis ().LevelForMultiplayerPower ((Warlock.Type)selectedButton_) == -1) {
								equipButton_.gameObject.SetActive (false);
						} else {
								equipButton_.gameObject.SetActive (true);
						}
		}
}
