/*
 * Runs the multiplayer power shop. Six power buttons fly from one start point into a three-by-two
 * grid, the player picks one, and a single buy button unlocks it or levels it up for gold. Init
 * builds the buttons and starts OpenShopPowerMenu. Its staggered coroutines end in
 * OpenShopPowerMenuDidFinish, which sets menuStatus_ to Open and places the selection aura, so
 * taps before that are ignored. UpdateUnlockedIcons writes each price into its button's "price"
 * label, and BuyButtonCallback and BuyItem parse it back from there. Popups opened here disable
 * touch and the back button, and ItemPopupDidClose, BuyItem or DidNotBuyItem turn them back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class MultiplayerShopPowers : MultiplayerMenu 
{
	/// <summary>
	/// The action the buy button performs for the selected power, set by UpdateBuyButtonLabel from
	/// that power's level; kButtonNone makes BuyButtonCallback return at once.
	/// </summary>
	public enum Status 
	{
		kBuyButton,
		kLevelUpButton,
		
		kButtonNone
	}
	/// <summary>
	/// Grid x targets for OpenShopPowerMenu: Col1, Col2 and Col3 sit at -500, 0 and 500, so Col2 is
	/// the middle column even though it is declared first.
	/// </summary>
	private int kMPPowerButtonPosXCol2 = 0;
	private int kMPPowerButtonPosXCol1 = -500;
	private int kMPPowerButtonPosXCol3 = 500;
	
	/// <summary>
	/// Grid y targets: buttons 0 to 2 move to row 1 at y 222, and buttons 3 to 5 move to row 2 at y
	/// -112.
	/// </summary>
	private int kMPPowerButtonPosYRow1 = 222;
	private int kMPPowerButtonPosYRow2 = -112;
	
	/// <summary>
	/// Index i is the power index: it is cast to Warlock.Type, formatted into string keys and
	/// turned into price keys as i + 1. frameNameArray_ holds the matching cache names in the same
	/// order.
	/// </summary>
	private List<MenuButton> buttonsArray_;
	private List<string> frameNameArray_;
	private MenuButton buyButton_;
	/// <summary>
	/// Index into buttonsArray_ and menu_; it starts from PlayerData's mpPowerSelected and must
	/// stay in 0 to 5.
	/// </summary>
	private int selectedButton_;
	
	/// <summary>
	/// Created only in OpenShopPowerMenuDidFinish. PowerButtonCallback moves it only after the Open
	/// check, so it exists whenever it is used there.
	/// </summary>
	private Transform selectionAura_;
	
	/// <summary>
	/// Shared instance, filled lazily by GetThis and cleared in OnDestroy so the next GetThis
	/// fetches a fresh one from the cache.
	/// </summary>
	private static MultiplayerShopPowers multiplayerShopPowers;
	
	private Vector3 initialPosition_;
	
	Status buyButtonStatus_;
	
	/// <summary>
	/// When true, DidNotBuyItem closes the whole shop instead of returning to the open menu; Init
	/// resets it to false.
	/// </summary>
	private bool closeMenuAfterPopup_;
	
	//-------------------------------------------------------------------------
	// SOUND ATTRIBUTES --------------------------------------------------------
	
	public AudioClip SFX_menu_click;
	public AudioClip SXF_candy_hide;
	public AudioClip SXF_warlock_pick;
	public AudioClip SXF_map_city_nope;
	public AudioClip SFX_shop_buy;
	public AudioClip SFX_city_openlock;
	public AudioClip SFX_menu_back;
	
	//-------------------------------------------------------------------------
	
	public static MultiplayerShopPowers GetThis()
	{
		if (multiplayerShopPowers == null) {
			multiplayerShopPowers = CacheManager.GetThis().GetFromCache(
				"MultiplayerShopPowers","multiplayer").GetComponent<MultiplayerShopPowers>();
		}
		
		return multiplayerShopPowers;
	}
	
	/// <summary>
	/// This method will be called as soon as the object is destroyed
	/// </summary>
	private void OnDestroy()
	{
		multiplayerShopPowers = null;
	}

	/// <summary>
	/// Fetches the shared instance and initialises it, which also starts the opening animation.
	/// </summary>
	public static MultiplayerShopPowers MultiplayerShopPowersWithInitialPosition(Vector3 position)
	{
		MultiplayerShopPowers entity = GetThis();
		entity.InitMultiplayerShopPowersWithInitialPosition(position);
		return entity;
	}
	
	public void InitMultiplayerShopPowersWithInitialPosition(Vector3 position)
	{
		initialPosition_ = position;
		frameNameArray_ = new List<string>();
		
		// Each power button is parented here and reports taps to PowerButtonCallback with its
		// cache name as the sender. It is hidden and placed at the start point so its coroutine
		// can reveal it and move it out to the grid.
		MenuButton button0 = CacheManager.GetThis().GetFromCache("power_plant_button","multiplayer").GetComponent<MenuButton>();
		button0.transform.parent = transform;
		button0.InitParameter(gameObject,"PowerButtonCallback","power_plant_button");
		button0.gameObject.SetActive(false);
		button0.transform.position = initialPosition_;
		// PowerButtonCallback matches the sender against gameObject.name and also calls
		// transform.Find(sender), so this sender string has to equal the button object's name.
		frameNameArray_.Add("power_plant_button");
		
		MenuButton button1 = CacheManager.GetThis().GetFromCache("power_giordano_button","multiplayer").GetComponent<MenuButton>();
		button1.transform.parent = transform;
		button1.InitParameter(gameObject,"PowerButtonCallback","power_giordano_button");
		button1.gameObject.SetActive(false);
		button1.transform.position = initialPosition_;
		frameNameArray_.Add("power_giordano_button");
		
		MenuButton button2 = CacheManager.GetThis().GetFromCache("power_nostradamus_button","multiplayer").GetComponent<MenuButton>();
		button2.transform.parent = transform;
		button2.InitParameter(gameObject,"PowerButtonCallback","power_nostradamus_button");
		button2.gameObject.SetActive(false);
		button2.transform.position = initialPosition_;
		frameNameArray_.Add("power_nostradamus_button");
		
		MenuButton button3 = CacheManager.GetThis().GetFromCache("power_ice_button","multiplayer").GetComponent<MenuButton>();
		button3.transform.parent = transform;
		button3.InitParameter(gameObject,"PowerButtonCallback","power_ice_button");
		button3.gameObject.SetActive(false);
		button3.transform.position = initialPosition_;
		frameNameArray_.Add("power_ice_button");
		
		MenuButton button4 = CacheManager.GetThis().GetFromCache("power_papus_button","multiplayer").GetComponent<MenuButton>();
		button4.transform.parent = transform;
		button4.InitParameter(gameObject,"PowerButtonCallback","power_papus_button");
		button4.gameObject.SetActive(false);
		button4.transform.position = initialPosition_;
		frameNameArray_.Add("power_papus_button");


		MenuButton button5 = CacheManager.GetThis().GetFromCache("power_ogmios_button","multiplayer").GetComponent<MenuButton>();
		button5.transform.parent = transform;
		button5.InitParameter(gameObject,"PowerButtonCallback","power_ogmios_button");
		button5.gameObject.SetActive(false);
		button5.transform.position = initialPosition_;
		frameNameArray_.Add("power_ogmios_button");

		
		
		// The order of this list fixes each power's index 0 to 5 and its slot in the grid.
		buttonsArray_ = new List<MenuButton>{button0, button1, button2, button3, button4, button5};
		
		buyButton_ = transform.Find("buyButton").GetComponent<MenuButton>();
		buyButton_.Init(gameObject,"BuyButtonCallback", string.Empty);
		buyButton_.gameObject.SetActive(false);
		buyButton_.transform.position = initialPosition_;
		
		// menu_ is the power buttons plus the buy button at index 6. UpdateUnlockedIcons only
		// touches indices 0 to 5, while EnableMenuTouch covers all seven.
		menu_ = new List<MenuButton>{button0, button1, button2, button3, button4, button5, buyButton_};
		
		// Only the selected power's button is shown at once; the others appear when their delayed
		// coroutines start.
		int selectedPower = (int)PlayerData.GetThis().mpPowerSelected;
		selectedButton_ = selectedPower;
		buttonsArray_[selectedPower].gameObject.SetActive(true);
		
		// Stays Closed until the last button has arrived, which blocks PowerButtonCallback during
		// the animation.
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;
		closeMenuAfterPopup_ = false;
		buyButtonStatus_ = Status.kButtonNone;
		
		UpdateUnlockedIcons();
		
		OpenShopPowerMenu();
	}
	
	
	private void PowerButtonCallback(string sender)
	{
		if (menuStatus_ != MultiplayerMenuScene.MenuStatus.Open)  {
			return;
		}
		
		TouchAura aura = TouchAura.AuraNOSFX(transform.Find(sender).position);
		
		// A tap on a different button selects it and moves the aura one unit along z from it. A
		// tap on the button already selected opens its info popup instead. The buy label is
		// refreshed in both cases.
		for(int i=0; i<buttonsArray_.Count; ++i) {
			if (buttonsArray_[i].gameObject.name == sender) {
				if (selectedButton_ != i) {
					selectionAura_.position = buttonsArray_[i].transform.position + Vector3.forward;
					selectedButton_ = i;
					AudioManager.PlaySound(SFX_menu_click);
				}
				else {
					ShowPowerInfo();
				}
				
				UpdateBuyButtonLabel();
				break;
			}
		}
	}
	
	/// <summary>
	/// The loop index is passed as the delay step, so button 5 starts 0.5 s after button 0. Only
	/// button 5 passes last = true. It has the longest delay and the same fade and move calls as
	/// the others, so its end marks the whole menu as arrived.
	/// </summary>
	public void OpenShopPowerMenu() 
	{
		for(int i=0; i<buttonsArray_.Count; ++i) {
			switch (i) {
			case 0:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i , 
				                                   new Vector3(kMPPowerButtonPosXCol1, kMPPowerButtonPosYRow1, -1)));
				break;
				
			case 1:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i, 
				                                   new Vector3(kMPPowerButtonPosXCol2, kMPPowerButtonPosYRow1, -1)));
				break;
				
			case 2:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i, 
				                                   new Vector3(kMPPowerButtonPosXCol3, kMPPowerButtonPosYRow1, -1)));
				break;
				
			case 3:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i, 
				                                   new Vector3(kMPPowerButtonPosXCol1, kMPPowerButtonPosYRow2, -1)));
				break;
				
			case 4:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i, 
				                                   new Vector3(kMPPowerButtonPosXCol2, kMPPowerButtonPosYRow2, -1)));
				break;
				
			case 5:
				StartCoroutine(OpenShopPowerButton(buttonsArray_[i], i, 
				                                   new Vector3(kMPPowerButtonPosXCol3, kMPPowerButtonPosYRow2, -1), true));
				break;
			}
		}
		
		// Move and fade the buyButton
		StartCoroutine(MoveTo.Run(buyButton_.transform, 0f, new Vector3(0, -400, 0), MoveTo.Movement.Lineal));
		StartCoroutine(FadeTo.GetThis().Run(buyButton_.transform, 0.3f, 1.0f));
	}
	
	/// <summary>
	/// delay is a step count, not seconds; each step waits 0.1 s.
	/// </summary>
	private IEnumerator OpenShopPowerButton(MenuButton button, int delay, Vector3 position, bool last = false) 
	{
		yield return new WaitForSeconds(0.1f * delay);
		
		button.gameObject.SetActive(true);
		
		// Fade the button
		yield return StartCoroutine(FadeTo.GetThis().Run(button.transform, 0f, 1.0f));
		
		// Move the button
		yield return StartCoroutine(MoveTo.Run(button.transform, 0.3f, position, MoveTo.Movement.Lineal));
		
		// Is the last button to come
		if (last) {
			OpenShopPowerMenuDidFinish();
		}
	}
	
	// Call when the last button has finish to come
	public void OpenShopPowerMenuDidFinish()
	{
		// The status is set before anything else here, so the power buttons respond from this
		// point on.
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		MultiplayerShopMenu.GetThis().OpenShopMenuDidFinish();
		
		// Put the selection aura
		selectionAura_ = CacheManager.GetThis().GetFromCache("power_selector", "objects").transform;
		selectionAura_.transform.parent = transform;
		Transform button = buttonsArray_[selectedButton_].transform;
		// The aura sits one unit further along z than the selected button, matching the
		// Vector3.forward offset used in PowerButtonCallback.
		selectionAura_.position = new Vector3(button.position.x, button.position.y, button.position.z + 1);
		selectionAura_.localScale = new Vector3(0.88f, 0.88f, 0);
		
		MultiplayerMenuScene.GetThis().SetTitleText(StringResources.GetThis().GetString("Shop_Title_Power", string.Empty));
	}
	
	
	/// <summary>
	/// Turns off menu touch and the back button while the popup shows; ItemPopupDidClose turns them
	/// back on.
	/// </summary>
	public void ShowPowerInfo()
	{
		AudioManager.PlaySound(SXF_candy_hide);
		AudioManager.PlaySound(SXF_warlock_pick);

		EnableMenuTouch(false);
		MultiplayerShopMenu.GetThis().BackButtonEnabled(false);
		
		string title, description;
		
		// "{0:00}" pads the index to two digits, so power 3 looks up "multiplayer_power_name_03".
		title = StringResources.GetThis().GetString("multiplayer_power_name_" + string.Format("{0:00}", selectedButton_), string.Empty);
		description = StringResources.GetThis().GetString("multiplayer_power_description_" + string.Format("{0:00}", selectedButton_), string.Empty);
		
		PopupItem.ShowPopupInNode(gameObject, frameNameArray_[selectedButton_], title, description);
	}
	
	// Update item icons acording item current level and post
	public void UpdateUnlockedIcons()
	{
		// Even if we only need to update the value of the requested object it is easier
		// to update all
		TextAsset textAsset = Resources.Load("data/Multiplayer/multiplayer_items") as TextAsset;
		string jsonString = textAsset.text;
		Hashtable itemTableArray = MiniJSON.jsonDecode(jsonString) as Hashtable;
		
		// The JSON is parsed again on each call. For power i the price keys use i + 1, so power 0
		// reads "PowerUnlock1" or "PowerLevelUp1". A level other than -1, 1 or 2 leaves that
		// button unchanged.
		for (int i=0; i<6; ++i) {
			int itemLevel = PlayerData.GetThis().LevelForMultiplayerPower((Warlock.Type)i);
			
			switch (itemLevel) {
			//Item doesnt exist
			case -1:
				menu_[i].transform.Find("item_locked").gameObject.SetActive(true);
				menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(false);
				
				// Get the price 
				menu_[i].transform.Find("price").GetComponent<TextMesh>().text = MJsonTools.GetInt(itemTableArray, "PowerUnlock" + (i + 1), "Price", 0).ToString();
				break;
			// Item exist
			case 1:
				menu_[i].transform.Find("item_locked").gameObject.SetActive(false);
				menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(false);
				
				// Get the price 
				menu_[i].transform.Find("price").GetComponent<TextMesh>().text = MJsonTools.GetInt(itemTableArray, "PowerLevelUp" + (i + 1), "Price", 0).ToString();
				break;
			// At level 2 the price label is emptied. That is safe for the later int.Parse, because
			// UpdateBuyButtonLabel then sets kButtonNone and BuyButtonCallback returns before
			// parsing.
			case 2:
				menu_[i].transform.Find("item_locked").gameObject.SetActive(false);
				menu_[i].transform.Find("levelled_up_icon").gameObject.SetActive(true);
				
				// Get the price 
				menu_[i].transform.Find("price").GetComponent<TextMesh>().text = "";
				break;
			}
		}
		
		UpdateBuyButtonLabel();
	}
	
	// Update item buy button  acording item current level
	public void UpdateBuyButtonLabel()
	{
		// Get the item level
		int itemLevel = PlayerData.GetThis().LevelForMultiplayerPower((Warlock.Type)selectedButton_);
		// Level -1 offers a buy, level 1 a level-up, and level 2 hides the button. Any other level
		// leaves the button and buyButtonStatus_ as they were.
		switch (itemLevel) {
			//Item doesnt exist
			case -1:
				// Mark as buy button
				buyButton_.gameObject.SetActive(true);
				buyButton_.SetText(StringResources.GetThis().GetString("Shop_BuyLabel", string.Empty), false, 400);
				
				// Set the button status
				buyButtonStatus_ = Status.kBuyButton;
				break;
			// Item exist
			case 1:
				// Mark as level button
				buyButton_.gameObject.SetActive(true);
				buyButton_.SetText(StringResources.GetThis().GetString("Shop_LevelUpLabel", string.Empty), false, 400);
				
				// Set the button status
				buyButtonStatus_ = Status.kLevelUpButton;
				break;
			// Item max level
			case 2:
				buyButton_.gameObject.SetActive(false);
				
				// Set the button status
				buyButtonStatus_ = Status.kButtonNone;
				break;
		}
	}
	
	private void InAppPurchasesDidClose()
	{
		UpdateGoldLabel();
	}
	
	// Enable or disable touch in all buttons
	private void EnableMenuTouch(bool enable)
	{
		foreach(MenuButton button in menu_) {
			if (enable) {
				button.Enable();
			}
			else {
				button.Disable(false);
			}
		}
	}
	
	private void BuyButtonCallback()
	{
		// If the button has no status
		if (buyButtonStatus_ == Status.kButtonNone) {
			return;
		}
		
		// Disable touch
		EnableMenuTouch(false);
		
		// Get the item price
		if (PlayerData.GetThis().gold < int.Parse(menu_[selectedButton_].transform.Find("price").GetComponent<TextMesh>().text)) {
			// Popup coin shop
			MultiplayerShopMenu.GetThis().BackButtonEnabled(false);
			
			// Reached when gold is below the price parsed from the selected button's label; for
			// example, 80 gold against a price of 100 ends here. Touch and the back button stay
			// off while the coin popup shows.
			AudioManager.PlaySound(SXF_map_city_nope);
			PopupMultiplayerShopBuyCoins.Init(transform);
		}
		else {
			// Disable back button
			MultiplayerShopMenu.GetThis().BackButtonEnabled(false);
			
			// request confirmation
			AudioManager.PlaySound(SFX_menu_click);
			string itemToBuyNameString = "multiplayer_power_name_" + string.Format("{0:00}", selectedButton_);
			string itemToBuyDescriptionString = "multiplayer_power_description_" + string.Format("{0:00}", selectedButton_);
			// true only for a level-up (level 1); an unlock (level -1) passes false.
			bool level = PlayerData.GetThis().LevelForMultiplayerPower((Warlock.Type)selectedButton_) == 1;
			PopupItem.ShowPopupInNode(
				gameObject,
				buttonsArray_[selectedButton_].gameObject.name,
				StringResources.GetThis().GetString(itemToBuyNameString, string.Empty),
				StringResources.GetThis().GetString(itemToBuyDescriptionString, string.Empty),
				level);
		}
	}
	
	// Called when the popup is close
	private void ItemPopupDidClose()
	{
		EnableMenuTouch(true);
		MultiplayerShopMenu.GetThis().BackButtonEnabled(true);
	}
	
	/// <summary>
	/// Expects BuyButtonCallback to have checked that gold covers the price. The price is read from
	/// the label before the level changes, and UpdateUnlockedIcons then rewrites the label with the
	/// next price, so this order charges the amount that was shown.
	/// </summary>
	public void BuyItem()
	{
		PlayerData.GetThis().gold -= int.Parse(menu_[selectedButton_].transform.Find("price").GetComponent<TextMesh>().text);
		MultiplayerMenuScene.GetThis().UpdateGoldLabel();
		
		int itemLevel = PlayerData.GetThis().LevelForMultiplayerPower((Warlock.Type)selectedButton_);
		//Item doesnt exist
		if (itemLevel == -1) {
			// Unlock the item
			PlayerData.GetThis().UnlockMultiplayerPower((Warlock.Type)selectedButton_);
			
			AudioManager.PlaySound(SFX_shop_buy);
			AudioManager.PlaySound(SFX_city_openlock);
		}
		// Item exist
		else {
			PlayerData.GetThis().LevelUpMultiplayerPower((Warlock.Type)selectedButton_);
			AudioManager.PlaySound(SFX_shop_buy);
		}
		
		// Save the data
		PlayerData.GetThis().SaveSharedPlayerData(true);
		
		// Update the items
		UpdateUnlockedIcons();
		
		// Enable touch
		EnableMenuTouch(true);
		
		// Enable back button
		MultiplayerShopMenu.GetThis().BackButtonEnabled(true);
		
		// Set buy menu status
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		// Refreshes the power choices elsewhere in the multiplayer menu now that the player's
		// power levels have changed.
		MultiplayerMenuScene.GetThis().UpdateAvailablePowersInSelection();
	}

	/// <summary>
	/// Waits the configured default fade duration before calling OpenCoinShop.
	/// </summary>
	private IEnumerator BuyCoins()
	{
		yield return new WaitForSeconds(Config.GetThis().kDefaultFadeDuration);
		OpenCoinShop();
	}

	private void OpenCoinShop()
	{
		PopupShopNetworkNotAvailable.Init(transform);
	}
	
	/// <summary>
	/// With closeMenuAfterPopup_ set, it turns touch back on, runs the shop's back action and
	/// clears the flag. Otherwise it reopens this menu with touch and the back button enabled.
	/// </summary>
	private void DidNotBuyItem()
	{
		// Close the shop
		if (closeMenuAfterPopup_) {
			EnableMenuTouch(true);
			MultiplayerShopMenu.GetThis().BackButtonCallback();
	
			closeMenuAfterPopup_ = false;
		}
		else {
			AudioManager.PlaySound(SFX_menu_back);
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		
			// Enable touch
			EnableMenuTouch(true);
			
			// Enable back button
			MultiplayerShopMenu.GetThis().BackButtonEnabled(true);
		}
	} 
	
	private void UpdateGoldLabel()
	{
		MultiplayerMenuScene.GetThis().UpdateGoldLabel();
	}
}
