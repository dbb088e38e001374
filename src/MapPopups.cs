/*
 * Implements a modal two-button confirmation dialog and several variants built on one prefab. Each
 * subclass has a static Init that instantiates popups/popup under a node, adds itself as a
 * component and calls InitComponent with localized text. InitComponent wires the buttons by name
 * to the virtual Confirm and Cancel methods. Each override calls the base method for the click or
 * back sound, tells the parent PauseMenu, the parent SpellbookDialog or the GameLayer singleton
 * what was chosen, and closes. Close schedules the object's destruction after 0.1 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup : MonoBehaviour
{
	// Sounds
	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;

	MenuButton yesButton;
	MenuButton noButton;

	float popupOpenFadeDuration = 0.1f;
	float popupCloseFadeDuration = 0.1f;

	public void ShowPopupInNode(float delay = 0.0f, float fadeDuration = 0.1f)
	{
		StartCoroutine(ShowPopupInNodeIE(delay, fadeDuration));
	}

	IEnumerator ShowPopupInNodeIE(float delay, float fadeDuration)
	{
		StartCoroutine(FadeTo.GetThis().Run(transform, 0, 0));

		yield return new WaitForSeconds(delay);

		StartCoroutine(FadeTo.GetThis().Run(transform, fadeDuration, 1));
	}

	public void InitComponent(string textString, string firstButtonText, string secondButtonText)
	{
		// InputManager.actualTag is set to the same Popup name that is passed to Menu.Init below.
		InputManager.actualTag = "Popup";

		// The sound clips are loaded from Resources only when the prefab left them unassigned.
		if (SFX_menu_click == null)
		{
			SFX_menu_click = Resources.Load("Sounds/SFX/M002-MENU_CLICK") as AudioClip;
		}

		if (SFX_menu_back == null)
		{
			SFX_menu_back = Resources.Load("Sounds/SFX/M003-MENU_BACK") as AudioClip;
		}

		Menu popupMenu = Menu.Init(this.gameObject, 2, 1, "Popup");

		// A null or empty second label gives a one-button dialog: the Cancel button is hidden and
		// the Confirm button moves to the centre, at x 0, y -315.
		if (string.IsNullOrEmpty(secondButtonText))
		{
			transform.Find("secondButton").gameObject.SetActive(false);
			transform.Find("firstButton").localPosition = new Vector3(0, -315, -3);
		}
		else
		{
			noButton = transform.Find("secondButton").GetComponent<MenuButton>();
			// The selector strings Cancel and Confirm match the virtual methods below, which is
			// how subclass overrides receive the clicks.
			noButton.Init(this.gameObject, "Cancel", string.Empty);
			noButton.SetText(secondButtonText, false, 400);
			noButton.ActivateAnimations();
			popupMenu.Add(noButton, 0, 0);
		}

		// The message is wrapped to a width of 650 before it is displayed.
		textString = TextUtilities.WrapText(650, transform.Find("text").GetComponent<TextMesh>(), textString);
		TextUtilities.SetText(transform.Find("text"), textString, false, 0);

		yesButton = transform.Find("firstButton").GetComponent<MenuButton>();
		yesButton.Init(this.gameObject, "Confirm", string.Empty);
		yesButton.SetText(firstButtonText, false, 400);
		yesButton.ActivateAnimations();
		// Confirm sits in column 1 and Cancel in column 0 of the 2-by-1 menu grid.
		popupMenu.Add(yesButton, 1, 0);
	}

	void Update()
	{
		// Runs every frame, so the dialog stays centred on the main camera at a fixed z of -950
		// while the camera moves.
		transform.position = Camera.main.transform.position;
		PositionUtilities.SetZ(transform, -950.0f, false);
	}

	protected void DisableFirstButton()
	{
		yesButton.Disable(true);
	}

	protected virtual void Confirm()
	{
		AudioManager.PlaySound(SFX_menu_click, false, "Popup");
	}

	protected virtual void Cancel()
	{
		AudioManager.PlaySound(SFX_menu_back, false, "Popup");
	}

	public void SetOpacity(float opacity)
	{
		// Sets the dim background instantly to a fraction of the shared background opacity; for
		// example, 0.5 gives half of backgroundLayerColorOpacity.
		StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"), 0, opacity * LayerColor.backgroundLayerColorOpacity));
	}

	public virtual void Close()
	{
		DidClose();
	}

	protected virtual void DidClose()
	{
		// Destruction waits popupCloseFadeDuration, 0.1 s; overrides of Close do their own work
		// before reaching here.
		DelayDestroy.Run(this.gameObject, popupCloseFadeDuration);
	}

	void Start()
	{
		// Adds the black background layer when the component starts.
		LayerColor.Run(transform, Color.black, 1, 0, -1, false);
	}
}

public class PopupBuyCookingIngredients : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.name = "popup";

		popupItem.transform.parent = node;

		PopupBuyCookingIngredients popup = popupItem.AddComponent<PopupBuyCookingIngredients>();
		// The confirm button shows the product price string instead of a yes label.
		popup.InitComponent(StringResources.GetThis().GetString("Shop_Buy_CookedSpell"), InAppPurchaseManager.GetThis().ProductPrice("iap_sp_chewinggums"), StringResources.GetThis().GetString("Shop_Confirmation_No"));

		popup.CheckChocoCoins();
	}
	public void CheckChocoCoins()
	{
		// The price string is parsed with Convert.ToSingle and compared with gold; if gold is
		// short, the confirm button is disabled. Confirm does not repeat this check.
		if (PlayerData.GetThis().gold < System.Convert.ToSingle(InAppPurchaseManager.GetThis().ProductPrice("iap_sp_chewinggums")))
		{
			DisableFirstButton();
		}
	}

	protected override void Confirm()
	{
		base.Confirm();
		// The parsed price is truncated to an int before it is subtracted, so a price of 12.9
		// takes 12 gold.
		PlayerData.GetThis().gold -= (int)System.Convert.ToSingle(InAppPurchaseManager.GetThis().ProductPrice("iap_sp_chewinggums"));
		DidBuyItem();
	}

	void DidNotBuyItem()
	{
		Close();
	}

	void DidBuyItem()
	{
		// The parent must carry a SpellbookDialog. It records the purchase and then cooks, before
		// the popup closes.
		transform.parent.GetComponent<SpellbookDialog>().IngredientsBuyedFromIap();
		transform.parent.GetComponent<SpellbookDialog>().Cook();
		Close();
	}

	void InAppPurchaseDidClose()
	{
		AudioManager.PlaySound(SFX_menu_back, false, "Popup");
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		DidNotBuyItem();
	}

	public override void Close()
	{
		// Runs on both the buy and the cancel path, since both end in Close, so the spellbook menu
		// is re-enabled either way.
		transform.parent.GetComponent<SpellbookDialog>().EnableMenu();
		base.Close();
	}
}

public class PopupConfirmationMap : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.transform.parent = node;
		popupItem.name = "popup";

		popupItem.AddComponent<PopupConfirmationMap>();
		popupItem.GetComponent<PopupConfirmationMap>().InitComponent(StringResources.GetThis().GetString("Pause_Backtomap_Confirmation"), StringResources.GetThis().GetString("Shop_Confirmation_Yes"), StringResources.GetThis().GetString("Shop_Confirmation_No"));
	}

	protected override void Confirm()
	{
		base.Confirm();
		// Each pause-menu confirmation expects a PauseMenu on its parent and calls it before
		// closing.
		transform.parent.GetComponent<PauseMenu>().BackToMap();
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		transform.parent.GetComponent<PauseMenu>().Cancel();
		Close();
	}
}

public class PopupConfirmationQuit : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.transform.parent = node;
		popupItem.name = "popup";

		popupItem.AddComponent<PopupConfirmationQuit>();
		popupItem.GetComponent<PopupConfirmationQuit>().InitComponent(StringResources.GetThis().GetString("Pause_Quit_Confirmation"), StringResources.GetThis().GetString("Shop_Confirmation_Yes"), StringResources.GetThis().GetString("Shop_Confirmation_No"));
	}

	protected override void Confirm()
	{
		base.Confirm();
		transform.parent.GetComponent<PauseMenu>().QuitToMainMenu();
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		transform.parent.GetComponent<PauseMenu>().Cancel();
		Close();
	}
}

public class PopupConfirmationRestart : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.transform.parent = node;
		popupItem.name = "popup";

		popupItem.AddComponent<PopupConfirmationRestart>();
		popupItem.GetComponent<PopupConfirmationRestart>().InitComponent(StringResources.GetThis().GetString("Pause_Restartbattle_Confirmation"), StringResources.GetThis().GetString("Shop_Confirmation_Yes"), StringResources.GetThis().GetString("Shop_Confirmation_No"));
	}

	protected override void Confirm()
	{
		base.Confirm();
		transform.parent.GetComponent<PauseMenu>().RestartBattle();
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		transform.parent.GetComponent<PauseMenu>().Cancel();
		Close();
	}
}

public class PopupGameOverContinue : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.transform.parent = node;
		popupItem.name = "popup";

		popupItem.AddComponent<PopupGameOverContinue>();
		popupItem.GetComponent<PopupGameOverContinue>().InitComponent(StringResources.GetThis().GetString("Gameover_Continue_Popup"), StringResources.GetThis().GetString("Shop_Confirmation_Yes"), StringResources.GetThis().GetString("Shop_Confirmation_No"));
	}

	protected override void Confirm()
	{
		base.Confirm();
		// Yes only continues when GameLayer reports a chewing gum; otherwise it is handled the
		// same as No.
		if (GameLayer.GetThis().HasChewingGum())
		{
			GameLayer.GetThis().UseChewingGumFromGameover();
		}
		else
		{
			GameLayer.GetThis().DidNotBuyContinue();
		}
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		GameLayer.GetThis().DidNotBuyContinue();
		Close();
	}
}

public class PopupGameoverBuyChewingGums : Popup
{
	public static void Init(Transform node)
	{
		GameObject popupItem = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popupItem.transform.parent = node;
		popupItem.name = "popup";

		popupItem.AddComponent<PopupGameoverBuyChewingGums>();
		popupItem.GetComponent<PopupGameoverBuyChewingGums>().InitComponent(StringResources.GetThis().GetString("Shop_Buy_ChewingGums"), StringResources.GetThis().GetString("Shop_Confirmation_Yes"), StringResources.GetThis().GetString("Shop_Confirmation_No"));
	}

	protected override void Confirm()
	{
		base.Confirm();

		// The price is taken from both the shared PlayerData gold and GameLayer's gamePlayerDataA
		// gold. One gum is added to both the candy menu and PlayerData, and the menu labels are
		// refreshed.
		PlayerData.GetThis().gold -= ShopLayer.GetThis().shopInGameChewingGumPrice;
		GameLayer.GetThis().gamePlayerDataA.gold -= ShopLayer.GetThis().shopInGameChewingGumPrice;
		GameLayer.GetThis().CandyMenu().chewingGum += 1;
		PlayerData.GetThis().chewingGum += 1;
        GameLayer.GetThis().CandyMenu().UpdateLabels();
        DidBuyItem();
	}

	void DidNotBuyItem()
	{
		GameLayer.GetThis().DidNotBuyContinue();
		Close();
	}

	void DidBuyItem()
	{
		// The gum just bought is used at once to continue after game over.
		GameLayer.GetThis().UseChewingGumFromGameover();
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		GameLayer.GetThis().DidNotBuyContinue();
		Close();
	}
}
