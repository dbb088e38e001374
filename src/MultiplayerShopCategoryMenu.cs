/*
 * Runs a carousel shop for one category of multiplayer items (avatars, pets or jewels) that the
 * player has not yet unlocked. The static ShopCategory calls InitShopCategory, which builds the
 * list of locked items and wires the buttons, then starts OpenShopCategoryMenu; input is ignored
 * until that coroutine sets menuStatus_ to Open. The arrow callbacks shift a five-slot window of
 * positions around selectedItem_ and re-enable controls through MenuTransitionEnded.
 * BuyItemCallback locks every control and opens a confirmation or buy-coins popup; BuyItem then
 * spends the gold, removes the item and rebuilds the layout, and DidNotBuyItem restores the
 * controls or closes the shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerShopCategoryMenu : MultiplayerMenu
{
	/// <summary>
	/// Holds only the locked items of the current category, ordered by type index, so a list index
	/// is not the item's type number.
	/// </summary>
	public List<Transform> itemsArray_;
	public MultiplayerMenuScene.ItemType itemType_;
	public int numberOfItems_;
	/// <summary>
	/// Index into itemsArray_ of the item shown in the centre slot.
	/// </summary>
	public int selectedItem_;
	public MenuButton buyButton_;
	public MenuButton buyButton2_;
	public MenuButton leftArrow_;
	public MenuButton rightArrow_;
	public Transform lbItemName_;
	public Transform lbItemPrice_;
	/// <summary>
	/// Set by UpdateItemsDisplay once everything is unlocked, so that DidNotBuyItem closes the shop
	/// instead of restoring the controls.
	/// </summary>
	public bool closeMenuAfterPopup_;
	
	/// <summary>
	/// Five x slots 430 units apart: hidden left, visible left, centre, visible right, hidden
	/// right, all at z = -1.
	/// </summary>
	private Vector3 posHiddenLeft_ = new Vector3(-860f, 0f, -1f);
	private Vector3 posShowedLeft_ = new Vector3(-430f, 0f, -1f);
	private Vector3 posCencer_ = new Vector3(0f, 0f, -1f);
	private Vector3 posShowedRight_ = new Vector3(430f, 0f, -1f);
	private Vector3 posHiddenRight_ = new Vector3(860f, 0f, -1f);
	
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_menu_click;
	public AudioClip SFX_shop_buy;
	public AudioClip SFX_menu_back;

	private static MultiplayerShopCategoryMenu multiplayerShopCategoryMenu;
	
	/// <summary>
	/// Lazily fetches the instance from the "multiplayer" cache and keeps it in a static field
	/// until OnDestroy clears it, so the next call fetches it again.
	/// </summary>
	public static MultiplayerShopCategoryMenu GetThis()
	{
		if(multiplayerShopCategoryMenu == null)
		{
			multiplayerShopCategoryMenu = CacheManager.GetThis().GetFromCache("MultiplayerShopCategoryMenu", "multiplayer").GetComponent<MultiplayerShopCategoryMenu>();
		}
		return(multiplayerShopCategoryMenu);
	}
	
	void OnDestroy()
	{
		multiplayerShopCategoryMenu = null;
	}
	
	public static MultiplayerShopCategoryMenu ShopCategory(MultiplayerMenuScene.ItemType type, Vector3 initialPosition)
	{
		MultiplayerShopCategoryMenu multiplayerShopCategoryMenu = GetThis();
		multiplayerShopCategoryMenu.InitShopCategory(type, initialPosition);
		return(multiplayerShopCategoryMenu);
	}
	
	/// <summary>
	/// Must run before any callback, because it builds itemsArray_ and assigns every button field
	/// the other methods use.
	/// </summary>
	public void InitShopCategory(MultiplayerMenuScene.ItemType type, Vector3 initialPosition)
	{
		itemType_ = type;
		selectedItem_ = 0;
		closeMenuAfterPopup_ = false;
		
		buyButton_ = transform.Find("buyButton").GetComponent<MenuButton>();
		buyButton_.Init(gameObject, "BuyItemCallback");
		// The buy button starts at the caller's position and OpenShopCategoryMenu then moves it to
		// the centre.
		buyButton_.transform.position = initialPosition;
		
		itemsArray_ = new List<Transform>();
		lbItemName_ = transform.Find("lbItemName");
		lbItemPrice_ = transform.Find("lbItemPrice");
		
		switch(type)
		{
			case MultiplayerMenuScene.ItemType.Avatar:
			numberOfItems_ = MultiplayerAvatar.kNumberOfAvatars;
			
			// Loops over type indices 0..count-1 and skips unlocked ones, so with 5 avatars of
			// which 1 and 3 are unlocked, itemsArray_ holds types 0, 2 and 4 at list indices 0, 1
			// and 2.
			for(int i = 0; i < numberOfItems_; i++)
			{
				// if item is not unlocked, show it in the shop
				if(!PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Avatar, i))
				{
					MultiplayerAvatar item = MultiplayerAvatar.AvatarWithType(i);
					item.transform.parent = transform;
					item.GetComponent<Animator>().runtimeAnimatorController = MultiplayerAvatarsMenu.GetThis().avatars_animators[i];
					
					// This compares the type index i with selectedItem_ (0): only type 0, when
					// locked, starts at initialPosition, and every other item starts inactive just
					// behind the menu's origin.
					if(i != selectedItem_)
					{
						item.gameObject.SetActive(false);
						item.transform.localPosition = Vector3.back;
					}
					else
					{
						item.transform.position = initialPosition;
					}
					
					itemsArray_.Add(item.transform);
				}
			}
			break;
			
			case MultiplayerMenuScene.ItemType.Pet:
			numberOfItems_ = MultiplayerPet.kNumberOfPets;
			
			for(int i = 0; i < numberOfItems_; i++)
			{
				// if item is not unlocked, show it in the shop
				if(!PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Pet, i))
				{
					MultiplayerPet item = MultiplayerPet.MultiplayerPetWithType(i);
					item.transform.parent = transform;
					item.GetComponent<Animator>().runtimeAnimatorController = MultiplayerAvatarsMenu.GetThis().pets_animators[i];
					
					if(i != selectedItem_)
					{
						item.gameObject.SetActive(false);
						item.transform.localPosition = Vector3.back;
					}
					else
					{
						item.transform.position = initialPosition;
					}
					
					itemsArray_.Add(item.transform);
				}
			}
			break;
			
			case MultiplayerMenuScene.ItemType.Jewel:
			numberOfItems_ = MultiplayerJewel.kNumberOfJewels;
			
			for(int i = 0; i < numberOfItems_; i++)
			{
				// if item is not unlocked, show it in the shop
				if(!PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Jewel, i))
				{
					MultiplayerJewel item = MultiplayerJewel.JewelWithType(i);
					item.transform.parent = transform;
					item.GetComponent<SpriteRenderer>().sprite = MultiplayerAvatarsMenu.GetThis().jewels_sprites[i];
					
					if(i != selectedItem_)
					{
						item.gameObject.SetActive(false);
						item.transform.localPosition = Vector3.back;
					}
					else
					{
						item.transform.position = initialPosition;
					}

					itemsArray_.Add(item.transform);
				}
			}
			break;
		}
			
		leftArrow_ = transform.Find("leftArrow").GetComponent<MenuButton>();
		// The left arrow is wired to RightButtonCallback, which steps the selection back, and the
		// right arrow to LeftButtonCallback, which steps it forward.
		leftArrow_.Init(gameObject, "RightButtonCallback");
		
		rightArrow_ = transform.Find("rightArrow").GetComponent<MenuButton>();
		rightArrow_.Init(gameObject, "LeftButtonCallback");
		
		buyButton2_ = transform.Find("buyButton2").GetComponent<MenuButton>();
		buyButton2_.Init(gameObject, "BuyItemCallback", StringResources.GetThis().GetString("Shop_BuyLabel"));
		
		menu_ = new List<MenuButton>{buyButton_, leftArrow_, rightArrow_, buyButton2_};
		
		// Marking the menu Closed here makes every callback return early until the opening
		// animation sets it to Open.
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;
		StartCoroutine(OpenShopCategoryMenu());
	}
	
	/// <summary>
	/// Runs in two 0.3 s stages: first the arrows are parked off-screen while the buy button slides
	/// and scales to the centre, then the items and labels appear, and only after a second wait
	/// does OpenShopCategoryMenuDidFinish open the menu for input.
	/// </summary>
	public IEnumerator OpenShopCategoryMenu()
	{
		leftArrow_.transform.position = posHiddenLeft_;
		rightArrow_.transform.position = posHiddenRight_;
		
		StartCoroutine(MoveTo.Run(buyButton_.transform, 0.3f, posCencer_, MoveTo.Movement.Lineal));
		StartCoroutine(ScaleTo.GetThis().Run(buyButton_.transform, 0.3f, 1f));
		StartCoroutine(FadeTo.GetThis().Run(buyButton2_.transform, 0.3f, 1f));
		
		yield return new WaitForSeconds(0.3f);
		
		ShowStartingItems();
		
		rightArrow_.gameObject.SetActive(true);
		leftArrow_.gameObject.SetActive(true);
		lbItemName_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(lbItemName_, 0.3f, 1f));
		lbItemPrice_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(lbItemPrice_, 0.3f, 1f));
		
		yield return new WaitForSeconds(0.3f);
		
		OpenShopCategoryMenuDidFinish();
	}
	
	void OpenShopCategoryMenuDidFinish()
	{
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		MultiplayerShopMenu.GetThis().OpenShopMenuDidFinish();
		
		// An ItemType outside the three cases leaves the key empty, and that empty key is passed
		// to GetString.
		string title = string.Empty;
		switch(itemType_)
		{
		case MultiplayerMenuScene.ItemType.Avatar:
			title = "Shop_Title_Avatar";
			break;
			
		case MultiplayerMenuScene.ItemType.Pet:
			title = "Shop_Title_Pet";
			break;
			
		case MultiplayerMenuScene.ItemType.Jewel:
			title = "Shop_Title_Gem";
			break;
		}
		MultiplayerMenuScene.GetThis().SetTitleText(StringResources.GetThis().GetString(title));
	}
	
	/// <summary>
	/// Places every item instantly (duration 0): the selected one in the centre, its two neighbours
	/// in the half-transparent side slots, and all others faded out in the hidden slots.
	/// </summary>
	void ShowStartingItems()
	{
		UpdateSelectionArrows();
		UpdateSelectionLabels();
		
		for(int i = 0; i < itemsArray_.Count; i++)
		{
			if(i == selectedItem_)
			{
				MoveToCenter(itemsArray_[i], 0f);
			}
			else if(i < selectedItem_ - 1)
			{
				StartCoroutine(HideToLeft(itemsArray_[i], 0f));
			}
			else if(i == selectedItem_ - 1)
			{
				MoveToLeft(itemsArray_[i], 0f);
			}
			else if(i == selectedItem_ + 1)
			{
				MoveToRight(itemsArray_[i], 0f);
			}
			else if(i > selectedItem_ + 1)
			{
				StartCoroutine(HideToRight(itemsArray_[i], 0f));
			}
		}
	}
	
	void LeftButtonCallback()
	{
		// The "nope" sound plays whenever the arrow is disabled, and the method still goes on to
		// the status and bounds checks.
		if(!rightArrow_.IsEnabled())
		{
			AudioManager.PlaySound(SFX_map_city_nope);
		}
		
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open)
		{
			return;
		}
		
		// At the last item there is nothing to move to, so the carousel stays still without
		// locking the arrows.
		if(selectedItem_ == itemsArray_.Count - 1)
		{
			return;
		}
		
		TouchAura.AuraNOSFX(rightArrow_.transform.position);
		leftArrow_.Disable(false);
		rightArrow_.Disable(false);
		AudioManager.PlaySound(SFX_menu_click);
		
		// Example: with 5 items and selectedItem_ going from 1 to 2, item 0 hides left, 1 moves to
		// the left slot, 2 to the centre, 3 to the right slot and 4 hides right.
		selectedItem_++;
		
		if(selectedItem_ - 2 >= 0)
		{
			StartCoroutine(HideToLeft(itemsArray_[selectedItem_ - 2], 0.3f));
		}
		if(selectedItem_ - 1 >= 0)
		{
			MoveToLeft(itemsArray_[selectedItem_ - 1], 0.3f);
		}
		MoveToCenter(itemsArray_[selectedItem_], 0.3f);
		if(selectedItem_ + 1 < itemsArray_.Count)
		{
			MoveToRight(itemsArray_[selectedItem_ + 1], 0.3f);
		}
		if(selectedItem_ + 2 < itemsArray_.Count)
		{
			StartCoroutine(HideToRight(itemsArray_[selectedItem_ + 2], 0.3f));
		}
		
		// The arrows are disabled above. MenuTransitionEnded re-enables them and refreshes the
		// arrows and labels after 0.3 s.
		StartCoroutine(MenuTransitionEnded(0.3f));
	}
	
	/// <summary>
	/// Mirror of LeftButtonCallback that steps the selection back by one; it does nothing at index
	/// 0 or while the menu is not Open.
	/// </summary>
	void RightButtonCallback()
	{
		if(!leftArrow_.IsEnabled())
		{
			AudioManager.PlaySound(SFX_map_city_nope);
		}
		
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open)
		{
			return;
		}
		
		if(selectedItem_ == 0)
		{
			return;
		}
		
		TouchAura.AuraNOSFX(leftArrow_.transform.position);
		leftArrow_.Disable(false);
		rightArrow_.Disable(false);
		AudioManager.PlaySound(SFX_menu_click);
		
		// Example: going from 2 to 1 in a 5-item list, item 0 moves to the left slot, 1 to the
		// centre, 2 to the right slot and 3 hides right.
		selectedItem_--;
		
		if(selectedItem_ - 2 >= 0)
		{
			StartCoroutine(HideToLeft(itemsArray_[selectedItem_ - 2], 0.3f));
		}
		if(selectedItem_ - 1 >= 0)
		{
			MoveToLeft(itemsArray_[selectedItem_ - 1], 0.3f);
		}
		MoveToCenter(itemsArray_[selectedItem_], 0.3f);
		if(selectedItem_ + 1 < itemsArray_.Count)
		{
			MoveToRight(itemsArray_[selectedItem_ + 1], 0.3f);
		}
		if(selectedItem_ + 2 < itemsArray_.Count)
		{
			StartCoroutine(HideToRight(itemsArray_[selectedItem_ + 2], 0.3f));
		}
		
		StartCoroutine(MenuTransitionEnded(0.3f));
	}
	
	/// <summary>
	/// Fades and moves at the same time, but waits only for the move; the object is deactivated
	/// after it reaches the hidden slot, so hidden items are inactive.
	/// </summary>
	IEnumerator HideToLeft(Transform obj, float duration = 0.3f)
	{
		StartCoroutine(FadeTo.GetThis().Run(obj, duration, 0f));
		yield return StartCoroutine(MoveTo.Run(obj, duration, posHiddenLeft_));	
		obj.gameObject.SetActive(false);
	}
	
	void MoveToLeft(Transform obj, float duration = 0.3f)
	{
		// Activation comes first because items in hidden slots were deactivated; side slots use
		// alpha 0.51 so that only the centre item is fully opaque.
		obj.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(obj, duration, 0.51f));
		StartCoroutine(MoveTo.Run(obj, duration, posShowedLeft_));
	}
	
	void MoveToCenter(Transform obj, float duration = 0.3f)
	{
		obj.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(obj, duration, 1f));
		StartCoroutine(MoveTo.Run(obj, duration, posCencer_));
	}
	
	void MoveToRight(Transform obj, float duration = 0.3f)
	{
		obj.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(obj, duration, 0.51f));
		StartCoroutine(MoveTo.Run(obj, duration, posShowedRight_));
	}
	
	IEnumerator HideToRight(Transform obj, float duration = 0.3f)
	{	
		StartCoroutine(FadeTo.GetThis().Run(obj, duration, 0f));
		yield return StartCoroutine(MoveTo.Run(obj, duration, posHiddenRight_));
		obj.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shared end of every transition: after the delay it re-enables all four buttons and the
	/// shop's back button and refreshes the arrows and labels for the new selectedItem_.
	/// </summary>
	IEnumerator MenuTransitionEnded(float delay = 0f)
	{	
		yield return new WaitForSeconds(delay);
		
		base.MenuTransitionEnded();
		
		buyButton_.Enable();
		buyButton2_.Enable();
		leftArrow_.Enable();
		rightArrow_.Enable();
		MultiplayerShopMenu.GetThis().BackButtonEnabled(true);
		UpdateSelectionArrows();
		UpdateSelectionLabels();
	}
	
	/// <summary>
	/// Dims an arrow to alpha 0.3 at either end of the list instead of disabling it; the callbacks
	/// do their own bounds checks.
	/// </summary>
	void UpdateSelectionArrows()
	{
		if(selectedItem_ == 0)
		{
			StartCoroutine(FadeTo.GetThis().Run(leftArrow_.transform, 0f, 0.3f));
		}
		else
		{
			StartCoroutine(FadeTo.GetThis().Run(leftArrow_.transform, 0f, 1f));
		}
		
		if(selectedItem_ == itemsArray_.Count - 1)
		{
			StartCoroutine(FadeTo.GetThis().Run(rightArrow_.transform, 0f, 0.3f));
		}
		else
		{
			StartCoroutine(FadeTo.GetThis().Run(rightArrow_.transform, 0f, 1f));
		}
	}
	
	/// <summary>
	/// Reads the name and price from the item component at selectedItem_, so itemsArray_ must hold
	/// at least one item when it runs; a null name shows as empty text.
	/// </summary>
	public void UpdateSelectionLabels()
	{
		lbItemName_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(lbItemName_, 0.3f, 1f));
		lbItemPrice_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(lbItemPrice_, 0.3f, 1f));
		
		switch(itemType_)
		{
		case MultiplayerMenuScene.ItemType.Avatar:
			MultiplayerAvatar avatar = itemsArray_[selectedItem_].GetComponent<MultiplayerAvatar>();
			if(avatar.itemInfo.nameString == null)
			{
				TextUtilities.SetText(lbItemName_, string.Empty);
			}
			else
			{
				TextUtilities.SetText(lbItemName_, avatar.itemInfo.nameString);
			}
			TextUtilities.SetText(lbItemPrice_, avatar.itemInfo.price.ToString());
			break;
		
		case MultiplayerMenuScene.ItemType.Pet:
			MultiplayerPet pet = itemsArray_[selectedItem_].GetComponent<MultiplayerPet>();
			if(pet.itemInfo.nameString == null)
			{
				TextUtilities.SetText(lbItemName_, string.Empty);
			}
			else
			{
				TextUtilities.SetText(lbItemName_, pet.itemInfo.nameString);
			}
			TextUtilities.SetText(lbItemPrice_, pet.itemInfo.price.ToString());
			break;
		
		case MultiplayerMenuScene.ItemType.Jewel:
			MultiplayerJewel jewel = itemsArray_[selectedItem_].GetComponent<MultiplayerJewel>();
			if(jewel.itemInfo.nameString == null)
			{
				TextUtilities.SetText(lbItemName_, string.Empty);
			}
			else
			{
				TextUtilities.SetText(lbItemName_, jewel.itemInfo.nameString);
			}
			TextUtilities.SetText(lbItemPrice_, jewel.itemInfo.price.ToString());
			break;
		}
	}
	
	/// <summary>
	/// Reads the price from the selected item's component; an ItemType outside the three cases
	/// yields 0.
	/// </summary>
	int GetPrice()
	{
		switch(itemType_)
		{
		case MultiplayerMenuScene.ItemType.Avatar:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerAvatar>().itemInfo.price);
			
		case MultiplayerMenuScene.ItemType.Pet:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerPet>().itemInfo.price);
			
		case MultiplayerMenuScene.ItemType.Jewel:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerJewel>().itemInfo.price);
			
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the item's own itemID rather than the list index, since itemsArray_ skips unlocked
	/// items.
	/// </summary>
	int GetItemID()
	{
		switch(itemType_)
		{
		case MultiplayerMenuScene.ItemType.Avatar:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerAvatar>().itemID);
			
		case MultiplayerMenuScene.ItemType.Pet:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerPet>().itemID);
			
		case MultiplayerMenuScene.ItemType.Jewel:
			return(itemsArray_[selectedItem_].GetComponent<MultiplayerJewel>().itemID);
			
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Disables all controls and the back button before either popup opens; they stay disabled
	/// until DidNotBuyItem or, after a purchase, the MenuTransitionEnded started by
	/// UpdateItemsDisplay enables them again.
	/// </summary>
	void BuyItemCallback()
	{
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open)
		{
			return;
		}
		
		buyButton_.Disable(false);
		buyButton2_.Disable(false);
		leftArrow_.Disable(false);
		rightArrow_.Disable(false);
		MultiplayerShopMenu.GetThis().BackButtonEnabled(false);
		
		// Having exactly the price is enough; for example, 100 gold buys an item priced 100.
		if(PlayerData.GetThis().gold >= GetPrice())
		{
			AudioManager.PlaySound(SFX_menu_click);
			PopupShopConfirmation.Init(transform);
		}
		else
		{
			AudioManager.PlaySound(SFX_map_city_nope);
			PopupMultiplayerShopBuyCoins.Init(transform);
		}
	}
	
	public void BuyItem()
	{
		AudioManager.PlaySound(SFX_shop_buy);
		
		// GetItemID and GetPrice read the item at selectedItem_, so they must run before that
		// entry is removed below.
		PlayerData.GetThis().UnlockMultiplayerItem(itemType_, GetItemID());
		PlayerData.GetThis().gold -= GetPrice();
		
		PlayerData.GetThis().SaveSharedPlayerData(true);
		// prepare analytics data
		Hashtable analyticsData = new Hashtable();
		switch(itemType_)
		{
		case MultiplayerMenuScene.ItemType.Avatar:
			analyticsData["TotalAvatars"] = PlayerData.GetThis().AvatarsUnlocked().ToString();
			break;
		case MultiplayerMenuScene.ItemType.Pet:
			analyticsData["TotalPets"] = PlayerData.GetThis().PetsUnlocked().ToString();
			break;
		case MultiplayerMenuScene.ItemType.Jewel:
			analyticsData["TotalJewels"] = PlayerData.GetThis().JewelsUnlocked().ToString();
			break;
		}
		
		UpdateGoldLabel();
		// RemoveItem keeps its own reference to the transform, so the entry can leave the list at
		// once while the fade still runs on it.
		StartCoroutine(RemoveItem(itemsArray_[selectedItem_]));
		itemsArray_.RemoveAt(selectedItem_);
		// The selection falls back to the previous item, or stays at 0 when the first was bought.
		// Example: buying B from [A, B, C] at index 1 leaves [A, C] with A selected; buying A at
		// index 0 leaves [B, C] with B selected.
		selectedItem_--;
		if(selectedItem_ < 0)
		{
			selectedItem_ = 0;
		}
		MultiplayerMenuScene.GetThis().UpdateAvailableItemsInSelection();
	}
	
	IEnumerator RemoveItem(Transform item)
	{
		// This fades only the bought item, and then rebuilds the layout.
		yield return StartCoroutine(FadeTo.GetThis().Run(item, 0.3f, 0f));
		// The layout is rebuilt before the bought item returns to the cache, after its 0.3 s fade.
		UpdateItemsDisplay();
		CacheManager.GetThis().ReturnToCache(item.gameObject);
	}
	
	void BuyItemDidFinish()
	{
		buyButton_.Enable();
		buyButton2_.Enable();
		leftArrow_.Enable();
		rightArrow_.Enable();
		MultiplayerShopMenu.GetThis().BackButtonEnabled(true);
	}
	
	public void DidNotBuyItem()
	{
		// When the all-unlocked popup closes, the shop is closed through the back button callback
		// and the flag is reset for the next use.
		if(closeMenuAfterPopup_)
		{
			MultiplayerShopMenu.GetThis().BackButtonCallback();
			closeMenuAfterPopup_ = false;
		}
		else
		{
			AudioManager.PlaySound(SFX_menu_back);
			BuyItemDidFinish();
		}
	}
	
	void InAppPurchasesDidClose()
	{
		UpdateGoldLabel();
	}
	
	public void UpdateGoldLabel()
	{
		MultiplayerMenuScene.GetThis().UpdateGoldLabel();
	}
	
	/// <summary>
	/// If the category is now fully unlocked, it keeps every control locked and shows the
	/// all-unlocked popup; otherwise it recentres the selection and fills the side slots, then
	/// MenuTransitionEnded re-enables the controls.
	/// </summary>
	public void UpdateItemsDisplay()
	{
		if(PlayerData.GetThis().UnlockedAllItems(itemType_))
		{
			buyButton_.Disable(false);
			buyButton2_.Disable(false);
			leftArrow_.Disable(false);
			rightArrow_.Disable(false);
			MultiplayerShopMenu.GetThis().BackButtonEnabled(false);
			
			AudioManager.PlaySound(SFX_map_city_nope);
			closeMenuAfterPopup_ = true;
			PopupMultiplayerAllItemsUnlocked.Init(transform);
		}
		else
		{
			MoveToCenter(itemsArray_[selectedItem_], 0.3f);
			StartCoroutine(MenuTransitionEnded(0.3f));
			// At index 0 the next item goes to the right slot and the one after it to the hidden
			// right slot, each only if the list is long enough; at a later index only the previous
			// item moves to the left slot, because the items to the right already sit where the
			// earlier layout put them.
			if(selectedItem_ == 0)
			{
				if(itemsArray_.Count > 2)
				{
					StartCoroutine(HideToRight(itemsArray_[selectedItem_ + 2], 0.3f));
				}
				if(itemsArray_.Count > 1)
				{
					MoveToRight(itemsArray_[selectedItem_ + 1], 0.3f);
				}
			}
			else
			{
				MoveToLeft(itemsArray_[selectedItem_ - 1], 0.3f);
			}
		}
	}
	
	IEnumerator BuyCoins()
	{
		yield return new WaitForSeconds(0.3f);
		OpenCoinShop();
	}
	
	void OpenCoinShop()
	{
	}
	
	/// <summary>
	/// Returns every item in itemsArray_ to the cache.
	/// </summary>
	public void RemoveItems()
	{
		for(int i = 0; i < itemsArray_.Count; i++)
		{
			CacheManager.GetThis().ReturnToCache(itemsArray_[i].gameObject);
		}
	}
}
