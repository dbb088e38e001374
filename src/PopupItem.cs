/*
 * Builds and drives the shop item popup: a pooled object taken from CacheManager, filled in either
 * from a ShopItem or from a sprite name plus texts, attached under a node and faded in. The static
 * ShowPopupInNode overloads call a LayerWith... factory, which fetches the object and runs an Init
 * method. The overloads then parent the popup, set its depth and start ShowWhithDelay. The Init
 * methods lay out the title, description, buttons, icon and a cached aura, and store the buttons
 * in popupMenu_. Buttons reach Close, BuyAndClose or OpenShop by method name; closing disables
 * those buttons, messages the parent and returns the aura and the popup to the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The popup layer that appears when buying or checking an item in the shop
public class PopupItem : MonoBehaviour {
	/// <summary>
	/// Played by CloseWithSound when its flag is true; the subclasses also play it from their own
	/// close paths.
	/// </summary>
	public AudioClip SFX_menu_back;
	/// <summary>
	/// Buttons that CloseWithSound disables; each Init call rebuilds the list. In the ShopItem
	/// layout it holds the no button even when that button was not set up.
	/// </summary>
	public List<MenuButton> popupMenu_;
	/// <summary>
	/// Aura taken from the cache by the latest Init call and parented to the icon; DidClose hands
	/// it back to the cache.
	/// </summary>
	private MenuButtonAura itemAura;

	/// <summary>
	/// The popup is fully initialized from item before it is parented; delay and fadeDuration only
	/// affect the fade-in of the shopping_popup child.
	/// </summary>
	public static PopupItem ShowPopupInNode(GameObject node, ShopItem item, float delay = 0.0f, float fadeDuration = 0.1f) {
		PopupItem popupItem = LayerWithShopItem(item);
		popupItem.transform.parent = node.transform;
		popupItem.transform.localPosition = Vector3.back;
		// Z is taken from the node's highest child so the popup draws in front of the node's
		// content.
		PositionUtilities.SetZ(popupItem.transform, PositionUtilities.ZOrderOfHighestChildren(node.transform), true);
		// The coroutine runs on the popup itself, so this returns at once while the fade carries
		// on over the following frames.
		popupItem.StartCoroutine(popupItem.ShowWhithDelay(delay, fadeDuration));
		return popupItem;
	}

	/// <summary>
	/// Same attach steps as the ShopItem overload, with no delay and a 0.1 second fade; the layout
	/// comes from InitWithSpriteFrameName with a single Close button.
	/// </summary>
	public static PopupItem ShowPopupInNode(GameObject node, string frame, string upperTextString, string description) {
		PopupItem popupItem = LayerWithFrameName(frame, upperTextString, description);
		popupItem.transform.parent = node.transform;
		popupItem.transform.localPosition = Vector3.back;
		PositionUtilities.SetZ(popupItem.transform, PositionUtilities.ZOrderOfHighestChildren(node.transform), true);
		popupItem.StartCoroutine(popupItem.ShowWhithDelay(0.0f, 0.1f));
		return popupItem;
	}

	/// <summary>
	/// Variant with a Buy or Level up label and a second Close button; its yes button calls
	/// BuyAndClose.
	/// </summary>
	public static PopupItem ShowPopupInNode(GameObject node, string frame, string upperTextString, string description, bool isLevelUp) {
		PopupItem popupItem = LayerWithFrameName(frame, upperTextString, description, node, isLevelUp);
		popupItem.transform.parent = node.transform;
		popupItem.transform.localPosition = Vector3.back;
		PositionUtilities.SetZ(popupItem.transform, PositionUtilities.ZOrderOfHighestChildren(node.transform), true);
		popupItem.StartCoroutine(popupItem.ShowWhithDelay(0.0f, 0.1f));
		return popupItem;
	}

	public static PopupItem LayerWithShopItem(ShopItem item) {
		// The object is reused from the shop cache group and DidClose returns it there, so
		// popupMenu_ and itemAura are set again by the Init call that follows.
		PopupItem popupItem = CacheManager.GetThis().GetFromCache("PopupItem", "shop").GetComponent<PopupItem>();
		popupItem.InitWithShopItem(item);
		return popupItem;
	}

	public static PopupItem LayerWithFrameName(string frame, string upperTextString, string description) {
		PopupItem popupItem = CacheManager.GetThis().GetFromCache("PopupItem", "shop").GetComponent<PopupItem>();
		// Passes a resource key as the button text with the buy flag off, which gives one centered
		// button that calls Close.
		popupItem.InitWithSpriteFrameName(frame, description, upperTextString, "power_info_confirmation", false);
		return popupItem;
	}

	/// <summary>
	/// isLevelUp only picks the label key; both cases get the buy layout with BuyAndClose and
	/// Close.
	/// </summary>
	public static PopupItem LayerWithFrameName(string frame, string upperTextString, string description, GameObject target,  bool isLevelUp) {
		string buttonAction = null;
		if(isLevelUp) {
			buttonAction = "Shop_LevelUpLabel";
		} else {
			buttonAction = "Shop_BuyLabel";
		}
		PopupItem popupItem = CacheManager.GetThis().GetFromCache("PopupItem", "shop").GetComponent<PopupItem>();
		popupItem.InitWithSpriteFrameName(frame, description, upperTextString, buttonAction, true);
		return popupItem;
	}

    /// <summary>
    /// Waits delay seconds, then fades the shopping_popup child to full opacity over fadeDuration,
    /// and finishes only when that fade does.
    /// </summary>
    public System.Collections.IEnumerator ShowWhithDelay(float delay, float fadeDuration){
        yield return new WaitForSeconds(delay);
		yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("shopping_popup"), fadeDuration, 1));
    }

	/// <summary>
	/// Full layout for the ShopItem popup. bigPopup picks the requisite_popup_big background and a
	/// 48 unit upward shift; otherwise it picks requisite_popup with a 30 unit shift, which every
	/// later y position adds. Each button pair gives a target object and the method name it calls.
	/// A null secondButtonTarget leaves the no button unconfigured and out of the menu, and centers
	/// the yes button.
	/// </summary>
	public void InitWithShopItem(ShopItem item, bool showDescription, string upperTextString, string firstButtonText, GameObject firstButtonTarget, string firstButtonSelector, string secondButtonText, GameObject secondButtonTarget, string secondButtonSelector, bool bigPopup = false){

		// Scale and position
		float itemPopupWidth = 650.0f;
		float scale = 8.0f;
		float scaleDescription = 6.0f;
		// Global InputManager state, set here each time this layout runs; the spellbook popups
		// also set it before calling this.
		InputManager.actualTag = "Popup";
		// Below, the no button is added at (0, 0) and the yes button at (1, 0).
		Menu popupMenu = Menu.Init(gameObject, 2, 1, "Popup");
		// Zero delay and zero duration bring the shopping_popup child to full opacity without a
		// visible fade.
		StartCoroutine(ShowWhithDelay(0.0f, 0.0f));

		float YPOS_OFFSET = 0.0f;
		GameObject layer_normal = transform.Find("shopping_popup").gameObject;
		Vector3 positionDescription = new Vector3(0, 277.0f, -1);
		// Only one of the two backgrounds ends up active; the other is switched off in case the
		// pooled object still has it on from an earlier use.
		if (bigPopup) {
			layer_normal = transform.Find("requisite_popup_big").gameObject;
			transform.Find("requisite_popup").gameObject.SetActive(false);
			itemPopupWidth = 650.0f;
			YPOS_OFFSET = 48.0f;
		} else {
			layer_normal = transform.Find("requisite_popup").gameObject;
			transform.Find("requisite_popup_big").gameObject.SetActive(false);
			YPOS_OFFSET = 30.0f;
		}
		layer_normal.SetActive(true);

		// Title
		Transform title_text = transform.Find("title");
		title_text.transform.localScale = new Vector3(scale, scale, 1);
		// For example, a normal popup puts the title at y 390 and a big one at y 408.
		title_text.localPosition = new Vector3(0.0f, 360.0f + YPOS_OFFSET, -1);
		TextUtilities.SetText(title_text, item.nameString, true, itemPopupWidth);
        TextUtilities.SetColor(title_text, new Color(1, 0.843f, 0.482f));

        // A two-line title moves the default description spot from y 277 down to 210 before the
        // shift is added; when a description is shown, SetY below sets its y again relative to the
        // title.
        if(StringResources.GetThis().GetString(item.nameString, String.Empty).Contains("\n")) {
            positionDescription = new Vector3(0.0f, 210.0f, -1);
        }

        positionDescription.y += YPOS_OFFSET;

        // Description
		string realDescription = null;
		// A non-empty upperTextString always wins and forces the description on. Otherwise
		// showDescription decides whether the item's own localized description is used. When
		// neither applies, the description text is left as it was.
		if(!String.IsNullOrEmpty(upperTextString)) {
			showDescription = true;
			realDescription = upperTextString;
		} else if (showDescription){
			realDescription = StringResources.GetThis().GetString(item.descriptionString, String.Empty);
		}
		if (showDescription){
			Transform description = transform.Find("description");
			description.localScale = new Vector3(scaleDescription, scaleDescription, 1);
			description.localPosition = positionDescription;
			TextUtilities.SetText(description, realDescription, false, itemPopupWidth);
			// Puts the description 20 units under the title, measured from the title's y minus its
			// renderer height.
			PositionUtilities.SetY(description, (title_text.localPosition.y - title_text.GetComponent<Renderer>().bounds.size.y) - 20.0f, true);
        }
        
        // Yes button
		MenuButton yesButton = transform.Find("yes_button").GetComponent<MenuButton>();
		// The yes button's target and method name come from the caller; the third Init argument
		// stays empty.
		yesButton.Init(firstButtonTarget, firstButtonSelector, String.Empty);
		yesButton.ActivateAnimations();
		yesButton.Enable();
		yesButton.SetText(firstButtonText, false, 400.0f);

		MenuButton noButton = transform.Find("no_button").GetComponent<MenuButton>();
		// Without a second target the no button is neither enabled nor added to the menu, but it
		// still goes into popupMenu_ below.
		if (secondButtonTarget != null) {
			noButton.Enable();
			noButton.Init(secondButtonTarget, secondButtonSelector, String.Empty);
			noButton.ActivateAnimations();
			noButton.SetText(secondButtonText, false, 400.0f);
			popupMenu.Add(noButton, 0, 0);
		}
		popupMenu_ = new List<MenuButton> {yesButton, noButton};

		// Icon
        Sprite iconSprite = Resources.Load("images/shop_items/" + item.imageFilename, typeof(Sprite)) as Sprite;
		Transform icon = transform.Find("icon");
		icon.transform.localPosition = new Vector3(0.0f, -100.0f + YPOS_OFFSET, -2);
        icon.GetComponent<SpriteRenderer>().sprite = iconSprite;

		// The aura is parented to the icon so it moves with it, and Vector3.forward places it one
		// unit further along z than the icon.
		itemAura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
		itemAura.transform.parent = icon;
		itemAura.Init(false, true);
		itemAura.transform.localPosition = Vector3.forward;
		itemAura.transform.localScale = Vector3.one;

		// The background sits 12 units above center plus the shift, for example at y 42 in a
		// normal popup.
		layer_normal.transform.localPosition = new Vector3(0, 12.0f + YPOS_OFFSET, 0);

		// Unity's implicit bool on a GameObject tests for null or destroyed, matching the check
		// above. In a normal popup two buttons sit at y -370 and x ±430, and a lone yes button
		// sits at y -405.
		if (secondButtonTarget){
			yesButton.transform.localPosition = new Vector3(-430.0f, -400.0f + YPOS_OFFSET, -1);
			noButton.transform.localPosition = new Vector3(430.0f, -400.0f + YPOS_OFFSET, -1);
		} else {
			yesButton.transform.localPosition = new Vector3(0.0f, -435.0f  + YPOS_OFFSET, -1);
		}
		popupMenu.Add(yesButton, 1, 0);

		// Sets the aura to about half opacity instantly.
		StartCoroutine(FadeTo.GetThis().Run(itemAura.transform, 0.0f, 0.502f));

	}

	/// <summary>
	/// Default layout used by LayerWithShopItem: no item description, the localized no-ingredient
	/// text in its place, one Ok button that calls Close on this popup, and the small layout. It is
	/// virtual, and PopupItemRequisitePairs replaces it with a two-button version.
	/// </summary>
	public virtual void InitWithShopItem(ShopItem item){
		InitWithShopItem(item, false, StringResources.GetThis().GetString("Spellbook_NoIngredient", "No ingredient"),
					  				  StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"),
									  this.gameObject, "Close",
									  null, null, null);
	}

	/// <summary>
	/// Layout for sprite-name popups, wider and larger than the ShopItem one: 900 wide, with text
	/// scales of 10 and 7. upperTextString fills the title, description fills the body, and frame
	/// names a sprite under Resources/images/shop_items.
	/// </summary>
	public void InitWithSpriteFrameName(string frame, string description, string upperTextString, string firstButtonText, bool buyButton = false) {

		// Scale and position
		int itemPopupWidth = 900;
		int scale = 10;
		int scaleDescription = 7;
        GameObject layer_normall = transform.Find("shopping_popup").gameObject;
        layer_normall.SetActive(true);

  		// Title
		Transform title_text = transform.Find("title");
		title_text.localScale = new Vector3(scale, scale, 1);
		TextUtilities.SetText(title_text, upperTextString, false, itemPopupWidth);
        TextUtilities.SetColor(title_text, new Color(1, 0.843f, 0.482f));

		// Description
		Transform titleText = transform.Find("description");
		titleText.localScale = new Vector3(scaleDescription, scaleDescription, 1);
		TextUtilities.SetText(titleText, description, false, itemPopupWidth);
		PositionUtilities.SetY(titleText, (title_text.localPosition.y - title_text.GetComponent<Renderer>().bounds.size.y) - 20.0f, true);

        // Yes button
		MenuButton yesButton = transform.Find("yes_button").GetComponent<MenuButton>();
		MenuButton noButton = transform.Find("no_button").GetComponent<MenuButton>();
		yesButton.gameObject.SetActive(true);
		yesButton.Enable();
		// Unlike InitWithShopItem, this passes true as the second SetText argument; the callers
		// above pass resource keys as firstButtonText.
		yesButton.SetText(firstButtonText, true, 400.0f);
		// In the buy layout, yes calls BuyAndClose from the right at x 430, and no calls Close
		// from the left at x -430 with empty text. Otherwise a single centered yes button calls
		// Close.
		if(buyButton) {
			yesButton.Init(this.gameObject, "BuyAndClose", String.Empty);
			noButton.gameObject.SetActive(true);
			noButton.Enable();
			noButton.ActivateAnimations();
			yesButton.ActivateAnimations();
			noButton.SetText(String.Empty, false, 400.0f);
			noButton.Init(gameObject, "Close", String.Empty);
			popupMenu_ = new List<MenuButton> {yesButton, noButton};
			yesButton.transform.localPosition = new Vector3(430.0f, -400.0f, -1);
    		noButton.transform.localPosition = new Vector3(-430.0f, -400.0f, -1);
		} else {
			yesButton.Init(this.gameObject, "Close", String.Empty);
			popupMenu_ = new List<MenuButton> {yesButton};
    		yesButton.transform.localPosition = new Vector3(0.0f, -400.0f, -1);
		}

		// Icon
        Sprite iconSprite = Resources.Load("images/shop_items/" + frame, typeof(Sprite)) as Sprite;
		Transform icon = transform.Find("icon");
		// The icon goes to the top at y 330, unlike the ShopItem layout, where it sits below the
		// title.
		icon.transform.localPosition = new Vector3(0.0f, 330.0f, -2);
        icon.GetComponent<SpriteRenderer>().sprite = iconSprite;

		itemAura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
		itemAura.transform.parent = icon;
		itemAura.Init(false, true);
		itemAura.transform.localPosition = Vector3.forward;
		itemAura.transform.localScale = Vector3.one;

		// Sets the aura's opacity to 0.5 instantly.
		StartCoroutine(FadeTo.GetThis().Run(itemAura.transform, 0.0f, 0.5f));
	}
	
	/// <summary>
	/// Unity calls Start once per component instance, so this LayerColor setup does not run again
	/// when the object comes back from the cache.
	/// </summary>
	private void Start () {
		LayerColor.Run(transform, Color.black, 1.0f, 0.0f);
	}

	/// <summary>
	/// Instant fade of the layer_color child. opacity is a fraction of
	/// LayerColor.backgroundLayerColorOpacity, so 1 gives that shared value and 0.5 gives half of
	/// it.
	/// </summary>
	public void SetOpacity(float opacity) {
		StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"),0.0f,opacity * LayerColor.backgroundLayerColorOpacity));
	}

	/// <summary>
	/// The buttons are disabled first so they take no more input while the popup is handed back.
	/// </summary>
	public void CloseWithSound(bool sound){
		foreach (var menuButton in popupMenu_) {
			menuButton.Disable(false);
		}

		if(sound) {
        	AudioManager.PlaySound(SFX_menu_back, false, "SFX");
		}
		DidClose();
	}

	/// <summary>
	/// The method name used as a button selector by the Init paths; it always plays the back sound.
	/// </summary>
	public void Close(){
		CloseWithSound(true);
	}

	/// <summary>
	/// The parent is messaged while the popup is still its child; by default SendMessage logs an
	/// error if nothing on the parent has ItemPopupDidClose. The popup and its aura then go back to
	/// the cache.
	/// </summary>
	public void DidClose(){
        transform.parent.gameObject.SendMessage("ItemPopupDidClose");
		CacheManager.GetThis().ReturnToCache(itemAura.gameObject);
		CacheManager.GetThis().ReturnToCache(gameObject);
    }

	/// <summary>
	/// BuyItem reaches the parent before Close, so the purchase is handled while the popup is still
	/// attached; the parent then also gets ItemPopupDidClose.
	/// </summary>
	public void BuyAndClose(){
        transform.parent.gameObject.SendMessage("BuyItem");
        Close();
    }

    /// <summary>
    /// Private, but reachable by name through SendMessage, as with the OpenShop selector in
    /// PopupItemRequisitePairs. It removes this object's input listener, tells the parent to open
    /// the shop and closes without sound.
    /// </summary>
    private void OpenShop() {
    	InputManager.GetThis().RemoveListener(gameObject);
        transform.parent.gameObject.SendMessage("ItemPopupOpenShop");
        CloseWithSound(false);
    }
}
