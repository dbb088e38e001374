/*
 * Drives a multiplayer shop menu: a floating shop button that, when tapped, hides the scene's
 * other menus and fans five category buttons and a back button out from a shared start point. Each
 * category button opens a sub-menu (item category, consumables or powers) parented under this
 * object. For avatars, pets and jewels it shows an all-unlocked popup instead when the player
 * already owns every item of that type. menuStatus_ (Closed, Transition, Open), isInsideMenu and
 * scene_.busy are shared by the callbacks and coroutines and gate the button callbacks.
 * InitMultiplayerShopMenu must run before any callback, because it looks up every button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerShopMenu : MultiplayerMenu 
{
	/// <summary>
	/// Grid coordinates for the category buttons in OpenShopMenu. Col2 is never assigned, so it
	/// stays 0, which centres the layout on x = 0.
	/// </summary>
	private int kMPPowerButtonPosXCol1 = -500;
	private int kMPPowerButtonPosXCol2;
	private int kMPPowerButtonPosXCol3 = 500;
	private int kMPPowerButtonPosYRow1 = 222;
	private int kMPPowerButtonPosYRow2 = -112;

	public MenuButton shopButton;
	public MenuButton backButton;
	/// <summary>
	/// The five category buttons, filled in InitMultiplayerShopMenu and disabled, faded and
	/// re-enabled as a group.
	/// </summary>
	public List<MenuButton> buttonsArray;
	/// <summary>
	/// Shared origin (466, -60, 0): the shop button rests here, and category buttons start from it
	/// and return to it.
	/// </summary>
	public Vector3 initialPosition;
	/// <summary>
	/// True while a category sub-menu is shown. Category callbacks ignore taps while it is set, and
	/// BackButtonCallback uses it to choose between leaving the sub-menu and closing the shop.
	/// </summary>
	public bool isInsideMenu;
	/// <summary>
	/// The open sub-menu, or null; callbacks only create one when this is null.
	/// </summary>
	public MultiplayerMenu categoryMenu;

	private MenuButton button_shop_avatars;
	private MenuButton button_shop_pets;
	private MenuButton button_shop_jewels;
	private MenuButton button_candies;
	private MenuButton button_lvlUp;
	

	//AUDIOS
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;


	// singleton pattern
	private static MultiplayerShopMenu multiplayerShopMenu = null;
	/// <summary>
	/// Lazily pulls the instance from CacheManager's "multiplayer" group and keeps it in the static
	/// field; later calls reuse it until OnDestroy clears it.
	/// </summary>
	public static MultiplayerShopMenu GetThis() {
		if (multiplayerShopMenu == null) {
			multiplayerShopMenu = CacheManager.GetThis().GetFromCache("MultiplayerShopMenu", "multiplayer").GetComponent<MultiplayerShopMenu>();
		}
		return multiplayerShopMenu;
	}

	void OnDestroy()
	{
		// Clears the static so the next GetThis fetches a fresh instance instead of returning a
		// destroyed one.
		multiplayerShopMenu = null;
	}
	
	/// <summary>
	/// Fetches the instance and resets it; calling this again re-runs the whole setup on the same
	/// object.
	/// </summary>
	public static MultiplayerShopMenu CreateMultiplayerShopMenu () 
	{
		MultiplayerShopMenu shopMenu = GetThis();
		shopMenu.InitMultiplayerShopMenu();
		return shopMenu;
	}

	/// <summary>
	/// Finds the child buttons by name and binds each to a callback on this object by method name.
	/// It hides everything but the shop button, leaving the menu Closed with no sub-menu.
	/// </summary>
	public void InitMultiplayerShopMenu()
	{
		isInsideMenu = false;
		initialPosition = new Vector3(466, -60, 0);

		// Child names must match the prefab: Transform.Find returns null for a missing child, and
		// the GetComponent call would then throw.
		shopButton = transform.Find("shopButton").GetComponent<MenuButton>();
		shopButton.Init(gameObject, "ShopButtonCallback", string.Empty);
		shopButton.transform.position = initialPosition;

		button_shop_avatars = transform.Find("shop_avatars_button").GetComponent<MenuButton>();
		button_shop_avatars.Init(gameObject, "ShopAvatarsButtonCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_avatar", string.Empty));
		button_shop_avatars.gameObject.SetActive(false);
		button_shop_pets = transform.Find("shop_pets_button").GetComponent<MenuButton>();
		button_shop_pets.Init(gameObject, "ShopPetsButtonCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_pets", string.Empty));
		button_shop_pets.gameObject.SetActive(false);
		button_shop_jewels = transform.Find("shop_jewels_button").GetComponent<MenuButton>();
		button_shop_jewels.Init(gameObject, "ShopJewelsButtonCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_jewels", string.Empty));;
		button_shop_jewels.gameObject.SetActive(false);
		button_candies = transform.Find("shop_candies_button").GetComponent<MenuButton>();
		button_candies.Init(gameObject, "ShopCandiesButtonCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_consumibles", string.Empty));
		button_candies.gameObject.SetActive(false);
		button_lvlUp = transform.Find("shop_levelup_button").GetComponent<MenuButton>();
		button_lvlUp.Init(gameObject, "ShopLevelupButtonCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_powers", string.Empty));
		button_lvlUp.gameObject.SetActive(false);
		
		// The order here fixes each button's slot in OpenShopMenu's switch. With Col2 = 0, pets
		// (index 0) lands at (250, 222) and avatars (index 1) at (-250, 222).
		buttonsArray = new List<MenuButton>{button_shop_pets, button_shop_avatars, button_shop_jewels, button_candies, button_lvlUp};

		backButton = transform.Find("backButton").GetComponent<MenuButton>();
		backButton.Init(gameObject, "BackButtonCallback", string.Empty);
		backButton.gameObject.SetActive(false);

		StartCoroutine(Floating.GetThis().Run(shopButton.transform, 0.2f, 10, 5));

		// Stores every button of this menu, shop and back included, in the base class's menu_
		// list.
		menu_ = new List<MenuButton>{shopButton, button_shop_pets, button_shop_avatars, button_shop_jewels, button_candies, button_lvlUp, backButton};

		menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;
		categoryMenu = null;
	}

	/// <summary>
	/// Ignores taps during a transition, while the scene is busy or while inside a sub-menu. If
	/// every avatar is owned, it disables all buttons and shows the popup. Otherwise it fades the
	/// category buttons out and opens the avatar category menu at this button's position.
	/// </summary>
	private void ShopAvatarsButtonCallback()
	{
		 // menuStatus_ para volver de menu de item y animación corriendo
		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}

		if (scene_.busy)
		{
			return;
		}

		if (isInsideMenu)
		{
			return;
		}
		
		TouchAura.AuraNOSFX(button_shop_avatars.transform.position);

		// All-unlocked branch: the buttons stay disabled until DidNotBuyItem re-enables them, and
		// menuStatus_ is left as it was.
		if(PlayerData.GetThis().UnlockedAllItems(MultiplayerMenuScene.ItemType.Avatar))
		{
			foreach(MenuButton menuButton in buttonsArray)
			{
				menuButton.Disable(false);
			}
			
			backButton.Disable(false);

			//SFX
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

			PopupMultiplayerAllItemsUnlocked.Init(transform);
		}
		else
		{
			Debug.Log("no tenemos todos desbloqueado");
			isInsideMenu = true;

			//SFX
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");

			// Nothing in this method sets the status back, so it is still Transition when the
			// method returns.
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
			
			foreach (MenuButton categoryButton in buttonsArray)
			{
				categoryButton.Disable(false);
				StartCoroutine(FadeTo.GetThis().Run(categoryButton.transform, 0.3f, 0));
			}
			
			
			if(categoryMenu == null){
				categoryMenu = MultiplayerShopCategoryMenu.ShopCategory(MultiplayerMenuScene.ItemType.Avatar, button_shop_avatars.transform.position);
				// Assigning transform.parent keeps the world position the factory gave; only the
				// local z is then set to -10.
				categoryMenu.transform.parent = this.transform;
				categoryMenu.transform.localPosition = new Vector3(categoryMenu.transform.localPosition.x, categoryMenu.transform.localPosition.y, -10);
				
			}
			else{
				Debug.Log("no tenemos category menu!!!!");
			}
		}
	}

	/// <summary>
	/// Same flow as the avatar callback, using Pet items and the pets button's position.
	/// </summary>
	private void ShopPetsButtonCallback()
	{
		 // menuStatus_ para volver de menu de item y animación corriendo
		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}
		
		if (!scene_.busy)
		{
			if (!isInsideMenu)
			{
				TouchAura.AuraNOSFX(button_shop_pets.transform.position);

				if(PlayerData.GetThis().UnlockedAllItems(MultiplayerMenuScene.ItemType.Pet))
				{
					foreach(MenuButton menuButton in buttonsArray)
					{
						menuButton.Disable(false);
					}
					
					backButton.Disable(false);
					
					//SFX
					AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

					PopupMultiplayerAllItemsUnlocked.Init(transform);
				}
				else
				{
					isInsideMenu = true;

					//SFX
					AudioManager.PlaySound(SFX_menu_click, false, "SFX");

					menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
					
					foreach (MenuButton categoryButton in buttonsArray)
					{
						categoryButton.Disable(false);
						StartCoroutine(FadeTo.GetThis().Run(categoryButton.transform, 0.3f, 0));
					}
					
					
					if(categoryMenu == null){
						categoryMenu = MultiplayerShopCategoryMenu.ShopCategory(MultiplayerMenuScene.ItemType.Pet, button_shop_pets.transform.position);
						categoryMenu.transform.parent = this.transform;
						categoryMenu.transform.localPosition = new Vector3(categoryMenu.transform.localPosition.x, categoryMenu.transform.localPosition.y, -10);
						
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Same flow as the avatar callback, using Jewel items and the jewels button's position.
	/// </summary>
	private void ShopJewelsButtonCallback()
	{
		 // menuStatus_ para volver de menu de item y animación corriendo
		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}
		
		if (!scene_.busy)
		{
			if (!isInsideMenu)
			{
				TouchAura.AuraNOSFX(button_shop_jewels.transform.position);


				if(PlayerData.GetThis().UnlockedAllItems(MultiplayerMenuScene.ItemType.Jewel))
				{
					foreach(MenuButton menuButton in buttonsArray)
					{
						menuButton.Disable(false);
					}
					
					backButton.Disable(false);
					
					//SFX
					AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

					PopupMultiplayerAllItemsUnlocked.Init(transform);
				}
				else
				{
					isInsideMenu = true;

					//SFX
					AudioManager.PlaySound(SFX_menu_click, false, "SFX");

					menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
					
					foreach (MenuButton categoryButton in buttonsArray)
					{
						categoryButton.Disable(false);
						StartCoroutine(FadeTo.GetThis().Run(categoryButton.transform, 0.3f, 0));
					}
					
					
					if(categoryMenu == null){
						categoryMenu = MultiplayerShopCategoryMenu.ShopCategory(MultiplayerMenuScene.ItemType.Jewel, button_shop_jewels.transform.position);
						categoryMenu.transform.parent = this.transform;
						categoryMenu.transform.localPosition = new Vector3(categoryMenu.transform.localPosition.x, categoryMenu.transform.localPosition.y, -10);
					}
					
				}
				
			}
		}
	}

	/// <summary>
	/// Consumables have no all-unlocked check, so every accepted tap opens the consumables menu.
	/// Unlike the item callbacks, this one ends by setting Open at once, so BackButtonCallback's
	/// Transition guard no longer blocks.
	/// </summary>
	private void ShopCandiesButtonCallback()
	{
		 // menuStatus_ para volver de menu de item y animación corriendo
		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}
		
		if (!scene_.busy)
		{
			if (!isInsideMenu)
			{
				TouchAura.AuraNOSFX(button_candies.transform.position);

				isInsideMenu = true;

				//SFX
				AudioManager.PlaySound(SFX_menu_click, false, "SFX");

				menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
				
				foreach (MenuButton categoryButton in buttonsArray)
				{
					categoryButton.Disable(false);
					StartCoroutine(FadeTo.GetThis().Run(categoryButton.transform, 0.3f, 0));
				}
				
				
				if(categoryMenu == null){
					// RemoveCategoryMenu returns this kind of menu to CacheManager instead of
					// destroying it.
					categoryMenu = MultiplayerShopConsumables.MultiplayerShopConsumableInGame(false);
					categoryMenu.transform.parent = this.transform;
					categoryMenu.transform.localPosition = new Vector3(categoryMenu.transform.localPosition.x, categoryMenu.transform.localPosition.y, -10);
					
				}
				
				menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;	
			}
		}

	}

	/// <summary>
	/// No all-unlocked check: it opens the powers menu from the level-up button's position and
	/// leaves the status at Transition.
	/// </summary>
	private void ShopLevelupButtonCallback()
	{
		 // menuStatus_ para volver de menu de item y animación corriendo
		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}
		
		if (!scene_.busy)
		{
			if (!isInsideMenu)
			{
				TouchAura.AuraNOSFX(button_lvlUp.transform.position);

				isInsideMenu = true;

				//SFX
				AudioManager.PlaySound(SFX_menu_click, false, "SFX");

				menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
				
				foreach (MenuButton categoryButton in buttonsArray)
				{
					categoryButton.Disable(false);
					StartCoroutine(FadeTo.GetThis().Run(categoryButton.transform, 0.3f, 0));
				}
				
				
				if(categoryMenu == null){
					categoryMenu = MultiplayerShopPowers.MultiplayerShopPowersWithInitialPosition(button_lvlUp.transform.position);
					categoryMenu.transform.parent = this.transform;
					categoryMenu.transform.localPosition = new Vector3(categoryMenu.transform.localPosition.x, categoryMenu.transform.localPosition.y, -10);
					
				}
				
			}
		}
	}

	/// <summary>
	/// Closes any open sub-menu first, even when the Transition guard below then returns. Inside a
	/// sub-menu it fades the sub-menu out and runs CleanScreen; otherwise it marks the scene busy
	/// and collapses the whole shop menu. The back sound plays in both of those cases.
	/// </summary>
	public void BackButtonCallback()
	{
		if(categoryMenu != null)
		{
			categoryMenu.Close();
		}

		if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Transition)
		{
			return;
		}
		
		TouchAura.AuraNOSFX(backButton.transform.position);
		
		if (isInsideMenu)
		{
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
			
			//FadeOut categoryMenu
			StartCoroutine( FadeTo.GetThis().Run(categoryMenu.transform, 0.3f, 0));

			//Clean and Back
			StartCoroutine(CleanScreen());

		}
		else
		{
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
			
			scene_.busy = true;
			
			CloseShopMenu();
		}
		
		//SFX
		AudioManager.PlaySound(SFX_menu_back, false, "SFX");
	}

	/// <summary>
	/// The first wait covers the sub-menu fade started in BackButtonCallback. The last covers the
	/// 0.3 s fade-in started by BackFromInsideMenu. Open and busy = false therefore come about 0.9
	/// s after the tap.
	/// </summary>
	IEnumerator CleanScreen()
	{
		yield return new WaitForSeconds(0.3f);
		RemoveCategoryMenu();
		yield return new WaitForSeconds(0.3f);
		BackFromInsideMenu();
		yield return new WaitForSeconds(0.3f);
		OpenShopMenuDidFinish();
	}

	/// <summary>
	/// Acts only from Closed and when the scene is idle. It hides the scene's main, avatar and
	/// power menus, and scene_.busy stays true until the last button's animation calls
	/// OpenShopMenuDidFinish.
	/// </summary>
	private void ShopButtonCallback()
	{
		if (!scene_.busy)
		{
			TouchAura.AuraNOSFX(shopButton.transform.position);
			
			if (menuStatus_ == MultiplayerMenuScene.MenuStatus.Closed)
			{
				//SFX
				AudioManager.PlaySound(SFX_menu_click, false, "SFX");

				menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
				
				scene_.HideMainMenu();
				scene_.HideAvatarMenu();
				scene_.HidePowerMenu();
				
				scene_.busy = true;
				
				OpenShopMenu();
			}
		}
	}

	/// <summary>
	/// Undoes the category callbacks' Disable and fade-out for all five buttons.
	/// </summary>
	private void BackFromInsideMenu()
	{
		foreach (MenuButton button in buttonsArray)
		{
			button.Enable();
			StartCoroutine(FadeTo.GetThis().Run(button.transform, 0.3f, 1));
		}
		isInsideMenu = false;
	}

	/// <summary>
	/// Disposal depends on the exact runtime type. Consumables go back to CacheManager and the
	/// field is cleared; a category menu drops its items and is destroyed; any other type is just
	/// destroyed.
	/// </summary>
	private void RemoveCategoryMenu()
	{
		Debug.Log ("RemoveCategoryMenu");
		if(categoryMenu.GetType() == typeof(MultiplayerShopConsumables)){
			
			CacheManager.GetThis().ReturnToCache(categoryMenu.gameObject);
			categoryMenu = null;
		} else if(categoryMenu.GetType() == typeof(MultiplayerShopCategoryMenu)){
			(categoryMenu as MultiplayerShopCategoryMenu).RemoveItems();
			// The field is not cleared here, but Unity's overloaded == reports a destroyed object
			// as null, so the category callbacks build a new menu next time.
			Destroy(categoryMenu.gameObject);
		} else {
			Destroy(categoryMenu.gameObject);
		}
	

	}

	/// <summary>
	/// Fades the shop button away and shows the back button at (-600, -400). It then staggers the
	/// five category buttons into a two-over-three grid: the top row at y 222, the bottom row at x
	/// -500, 0, 500 and y -112.
	/// </summary>
	public void OpenShopMenu ()
	{
		StartCoroutine(ShowShopButton());

		//FADE IN BackButton
		backButton.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(backButton.transform, 0, 1));
		backButton.transform.position = new Vector3(-600, -400, 0);

		for (int i = 0; i < buttonsArray.Count; i++)
		{
			switch(i)
			{
			case 0:
				// Col2 - Col1 / 2 = 0 - (-250) = 250; integer division is exact for -500.
				StartCoroutine(ShowButton(buttonsArray[i], i, new Vector3( kMPPowerButtonPosXCol2 - kMPPowerButtonPosXCol1 / 2 , kMPPowerButtonPosYRow1, -1)));
				break;
			case 1:
				StartCoroutine(ShowButton(buttonsArray[i], i, new Vector3( kMPPowerButtonPosXCol2 + kMPPowerButtonPosXCol1 / 2 , kMPPowerButtonPosYRow1, -1)));
				break;
			case 2:
				StartCoroutine(ShowButton(buttonsArray[i], i, new Vector3( kMPPowerButtonPosXCol1 , kMPPowerButtonPosYRow2, -1)));
				break;
			case 3:
				StartCoroutine(ShowButton(buttonsArray[i], i, new Vector3( kMPPowerButtonPosXCol2 , kMPPowerButtonPosYRow2, -1)));
				break;
			case 4:
				// Only the last button passes last = true, so its animation completes the opening.
				StartCoroutine(ShowButton(buttonsArray[i], i, new Vector3( kMPPowerButtonPosXCol3 , kMPPowerButtonPosYRow2, -1), true));
				break;

			}
		}
	}

	/// <summary>
	/// Starts at the shared origin, waits 0.1 s per index (index 4 waits 0.4 s), appears, moves for
	/// 0.3 s to its slot and starts floating. Every button has the same durations, so the highest
	/// index finishes last, which is why index 4 triggers OpenShopMenuDidFinish.
	/// </summary>
	private IEnumerator ShowButton(MenuButton button, int delayMulti, Vector3 position, bool last = false)
	{
		button.transform.position = initialPosition;
		
		yield return new WaitForSeconds(0.1f * delayMulti);
		button.gameObject.SetActive(true);
		yield return StartCoroutine(FadeTo.GetThis().Run(button.transform, 0.0f, 1.0f));
		yield return StartCoroutine(MoveTo.Run(button.transform, 0.3f, position, MoveTo.Movement.Lineal));
		StartCoroutine(Floating.GetThis().Run(button.transform, 0.2f, 10, 5));
		if (last) 
		{ 
			OpenShopMenuDidFinish();
		}
		
	}

	private IEnumerator ShowShopButton ()
	{
		yield return StartCoroutine(FadeTo.GetThis().Run(shopButton.transform, 0.3f, 0));
		shopButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Ends an opening or a return from a sub-menu: status Open, scene no longer busy, title set to
	/// the shop title string.
	/// </summary>
	public void OpenShopMenuDidFinish()
	{
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		scene_.busy = false;
		scene_.SetTitleText(StringResources.GetThis().GetString("multiplayer_shopmenu", string.Empty));
	}

	/// <summary>
	/// `new` hides a base-class member of the same name. Starts all close animations at once and
	/// brings the shop button back. It does not change menuStatus_ or scene_.busy itself;
	/// CloseBackButton calls CloseMenuDidFinish when it ends.
	/// </summary>
	public new void CloseShopMenu()
	{
		foreach (MenuButton button in buttonsArray)
		{
			StartCoroutine(CloseButton(button.transform));
		}
		StartCoroutine(CloseBackButton());

		shopButton.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(shopButton.transform, 0.3f, 1));
		
		
	}

	/// <summary>
	/// Stops floating first, then fades out while moving back to the origin in parallel; only the
	/// move is awaited. Afterwards it parks the button at local (0, 0, -1) and deactivates it.
	/// </summary>
	private IEnumerator CloseButton (Transform closeButton)
	{
		Floating.GetThis().StopEffect(closeButton);
		
		StartCoroutine(FadeTo.GetThis().Run(closeButton, 0.3f, 0));
		yield return StartCoroutine( MoveTo.Run(closeButton, 0.3f, initialPosition, MoveTo.Movement.Lineal) );
		
		closeButton.localPosition = Vector3.back;
		closeButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes 0.6 s in all (a 0.3 s fade plus a 0.3 s wait), so the close is reported only after the
	/// buttons' 0.3 s animations have ended.
	/// </summary>
	private IEnumerator CloseBackButton ()
	{
		yield return StartCoroutine(FadeTo.GetThis().Run(backButton.transform, 0.3f, 0));

		backButton.transform.localPosition = Vector3.back;

		yield return new WaitForSeconds(0.3f);

		backButton.gameObject.SetActive(false);

		CloseMenuDidFinish();
	}

	/// <summary>
	/// Re-enables the five category buttons and the back button after the all-unlocked popup path
	/// disabled them.
	/// </summary>
	public void DidNotBuyItem()
	{
		foreach(MenuButton buyButton in buttonsArray)
		{
			buyButton.Enable();
		}
		
		backButton.Enable();
	}

	/// <summary>
	/// Lets outside code turn the back button on or off, using the same Disable(false) call as the
	/// popup path.
	/// </summary>
	public void BackButtonEnabled(bool enable)
	{
		if (enable)
		{
			backButton.Enable();
		}
		else
		{
			backButton.Disable(false);
		}
	}
}
