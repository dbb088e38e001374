/*
 * Shows the recipe dialog for one spellbook: its name, description and ingredient slots, read from
 * the "spellbooks" JSON config under the spellbook's Name(). Init takes the dialog from the cache
 * and calls InitComponent, which counts the ingredients not yet bought in ingredientsLeft and
 * wires the cook, buy and ingredient touch listeners. Cook proceeds only when ingredientsLeft is 0
 * or the player is in FullUnlock mode. Touching an ingredient opens one popup at a time, guarded
 * by status, which ItemPopupDidClose returns to Idle. Close notifies the tower layer and destroys
 * the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class SpellbookDialog : MonoBehaviour {
	/// <summary>
	/// Ingredient slot objects; InitComponent indexes this list by recipe position, so it needs at
	/// least as many entries as the recipe has ingredients.
	/// </summary>
	public List<GameObject> ingredients;

	public AudioClip SFX_menu_click;
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_candy_show;

	private Spellbook spellbook;
	private List<ShopItem> itemsArray;
	private List<Sprite> itemSpritesArray;
	private Hashtable spellbookDictionary;

	private TowerLayer towerLayer;
	private MenuButton cookButton;
	private MenuButton buyButton;
	private TowerLayer.TowerStatus status;

	/// <summary>
	/// Count of recipe ingredients not yet bought; zero enables cooking and hides the buy button.
	/// </summary>
	private int ingredientsLeft;

	private float toggleSpellMenuFadeDuration = 0.1f;
	private float zSpellMenuUI = 1;
	private float zSpellMenuIngredient = 5;
	private float zSpellMenuIngredientCheck = 10;
	private float zSpellMenuPopup = 15;
	private float togglePopupFadeDuration = 0.1f;

	private float spellMenuNameFontSize = 14;
	private float spellMenuDescriptionFontSize = 10;
	private float spellMenuButtonFontSize = 18;

	public static SpellbookDialog Init(Spellbook spellbookInit, Transform parent) {
		GameObject spellbook_dialog = CacheManager.GetThis().GetFromCache("spellbook_dialog", "tower");
		spellbook_dialog.transform.parent = parent;
		
		SpellbookDialog component = spellbook_dialog.GetComponent<SpellbookDialog>();
		component.InitComponent(spellbookInit);

		return(component);
	}

	public void InitComponent(Spellbook spellbookInit) {
		InputManager.actualTag = "Dialog";
		gameObject.tag = "Dialog";
		spellbook = spellbookInit;

		// Marks "Ingredient08" as bought each time the dialog opens, before the slots are checked.
		PlayerData.GetThis().AddBoughtItem("Ingredient08", "all", "all");

		TextAsset textAsset = Resources.Load("data/Configuration/spellbooks", typeof(TextAsset)) as TextAsset;
		Hashtable config = MJsonTools.hashtableFromJson(textAsset.text);
		spellbookDictionary = config.GetKey<Hashtable>(spellbook.Name());
		
		string spellName = spellbookDictionary.GetKey<string>("Name");
		TextUtilities.SetText(transform.Find("spell_name"), StringResources.GetThis().GetString(spellName, string.Empty), false, 0);
		
		string description = spellbookDictionary.GetKey<string>("Description");
		// The description is wrapped to a width of 850 before it is set on the same text object.
		description = TextUtilities.WrapText(850, transform.Find("spell_description").GetComponent<TextMesh>(), StringResources.GetThis().GetString(description, string.Empty));

		TextUtilities.SetText(transform.Find("spell_description"), description, false, 0);

		// The cook button reads "Cook" until this spellbook is unlocked and "Cooked" after.
		if(!PlayerData.GetThis().UnlockedSpellbook(spellbook.type)) {
			spellName = StringResources.GetThis().GetString("Spellbook_Cook", string.Empty);;
		}
		else {
			spellName = StringResources.GetThis().GetString("Spellbook_Cooked", string.Empty);;
		}

		cookButton = transform.Find("cook_button").GetComponent<MenuButton>();
		cookButton.Init(gameObject, "Cook", string.Empty);
		cookButton.SetText(spellName, false, 400f);
		cookButton.ActivateAnimations();

		buyButton = transform.Find("buy_button").GetComponent<MenuButton>();
		buyButton.Init(gameObject, "BuyIngredients", string.Empty);
		buyButton.SetText(StringResources.GetThis().GetString("Shop_BuyLabel", string.Empty), false, 400f);
		buyButton.ActivateAnimations();

		TowerMenus menus = transform.parent.GetComponent<TowerLayer>().menu;
		// Two by two menu grid: main menu and exit at index 1, the cook button at index 0 in the
		// second slot; the buy button is not added.
		Menu menu = Menu.Init(gameObject, 2, 2, null);
		menu.Add(menus.mainMenuButton, 1, 0);
		menu.Add(menus.exitButton, 1, 1);
		menu.Add(cookButton, 0, 1);

		itemsArray = ShopItem.ItemsForItemNames(spellbookDictionary.GetKey<ArrayList>("Ingredients"));
		itemSpritesArray = new List<Sprite>();
		ingredientsLeft = itemsArray.Count;
		for(int i = 0; i < itemsArray.Count; i++) {
			Sprite item = null;
			Sprite boughtItem = null;
			item = Resources.Load("shop_items_small/" + itemsArray[i].imageFilename, typeof(Sprite)) as Sprite;
			
			// A per-iteration copy, so each touch lambda keeps its own index instead of sharing
			// the loop variable; Touch receives index + 1 and subtracts it back.
			int actualNumber = i;

			InputManager.GetThis().AddTouchListener(ingredients[actualNumber], (touch, pos) => {
				Touch(touch, actualNumber + 1);
			});

			ingredients[i].GetComponent<SpriteRenderer>().sprite = item;
			itemSpritesArray.Add(item);
			// A bought item gets _GreyLevel 1 and its "unavailable" marker hidden, and lowers
			// ingredientsLeft; an unbought one gets _GreyLevel 0 and shows the marker only when
			// its sprite loaded.
			if(PlayerData.GetThis().BoughtItem(itemsArray[i].name)) {
				transform.Find("ingredient_" + i).GetComponent<Renderer>().material.SetFloat("_GreyLevel", 1f);
				ingredientsLeft--;
				transform.Find("ingredient_" + i + "/ingredient_unavailable").gameObject.SetActive(false);
			}
			else {
				ingredients[i].GetComponent<Renderer>().material.SetFloat("_GreyLevel", 0);
				if(item != null) {
					transform.Find("ingredient_" + i + "/ingredient_unavailable").gameObject.SetActive(true);
				}
			}
		}
		
		status = TowerLayer.TowerStatus.Idle;

		// The debug flag zeroes the count, so the buy button is hidden and Cook proceeds
		// regardless of purchases.
		if(Config.GetThis().BoolWithDictionary("Debug", "GeneralSpellbookDebugMode")) {
			ingredientsLeft = 0;
		}
		if(ingredientsLeft == 0) {
			buyButton.Hide();
		}

		towerLayer = transform.parent.GetComponent<TowerLayer>();

		LayerColor.Run(transform, Color.black, 1f, 0, -1, false);

		InputManager.GetThis().AddButtonListener(gameObject, (press) => {
			Close(press);
		}, InputButtonListener.ButtonType.Cancel);
	}

	public void SetOpacity(float opacity) {
		// Fades "layer_color" with duration 0 to opacity scaled by the background opacity; for
		// example 0.5 gives half of LayerColor.backgroundLayerColorOpacity.
		StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"), 0f, opacity * LayerColor.backgroundLayerColorOpacity));
	}

	/// <summary>
	/// Acts on release only; elementNumber is 1-based, matching the listeners set up in
	/// InitComponent.
	/// </summary>
	void Touch(bool touch, int  elementNumber) {
		if(touch) {
			return;
		}
		ShowItemPopup(itemsArray[elementNumber - 1]);
	}

	public void Cook() {
		// Both buttons are disabled before the cook sequence starts, so a second click cannot
		// start it again; Close then removes the dialog. Only Magicprotection and Summondragon
		// unlock an award here.
		if(ingredientsLeft == 0 || PlayerData.mode == PlayerData.Mode.FullUnlock) {
			AudioManager.PlaySound(SFX_candy_show, false, "SFX");
			cookButton.Disable(false);
			buyButton.Disable(false);
			spellbook.transform.parent.GetComponent<TowerSpellbookLayer>().CookSequence(spellbook, itemSpritesArray);
			switch(spellbook.type) {
				case Spellbook.Type.Candymagic:
					break;
				case Spellbook.Type.Magicprotection:
					PlayerData.GetThis().UnlockAward(16);
					break;
				case Spellbook.Type.Sodabar:
					break;
				case Spellbook.Type.Summondragon:
					PlayerData.GetThis().UnlockAward(15);
					break;
			}
			Close();
		}
		else {
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
			ShowCookNoIngredientPopup();
		}
	}

	void BuyIngredients() {
		towerLayer.HideButtonsForSpellIngredientsBuy(true);
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		PopupBuyCookingIngredients.Init(transform);
	}

	/// <summary>
	/// Marks every recipe item as bought and zeroes the counter, so the next Cook call proceeds.
	/// </summary>
	public void IngredientsBuyedFromIap() {
		foreach(ShopItem item in itemsArray) {
			if(!PlayerData.GetThis().BoughtItem(item.name)) {
				PlayerData.GetThis().AddBoughtItem(item.name, "all", "all");
			}
		}
		ingredientsLeft = 0;
	}

	public void EnableMenu() {
		towerLayer.HideButtonsForSpellIngredientsBuy(false);
	}

	/// <summary>
	/// Runs on release or when called without an argument, as Cook does; a press from the cancel
	/// listener is ignored.
	/// </summary>
	public void Close(bool touch = false) {
		if(touch) {
			return;
		}
		towerLayer.SpellbookRoomDialogDidClose();
		InputManager.actualTag = "Layer";
		DelayDestroy.Run(gameObject, 0);
	}

	void ShowItemPopup(ShopItem item) {
		// While a popup is open the status is DialogActive, so further ingredient touches are
		// ignored until ItemPopupDidClose sets it back to Idle.
		if(status == TowerLayer.TowerStatus.Idle) {
			status = TowerLayer.TowerStatus.DialogActive;
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");
			towerLayer.menu.SetExitEnabled(false, false);
			// Bought ingredients open the ordinary item popup; the rest open the "nope" variant.
			if(PlayerData.GetThis().BoughtItem(item.name)) {
				PopupItemIngredient.Init(transform, item);
			}
			else {
				PopupItemIngredientNope.Init(transform, item);
			}
		}

	}

	void ItemPopupDidClose() {
		if(!PlayerData.GetThis().UnlockedSpellbook(spellbook.type)) {
		}
		// Re-enables exit, returns to Idle and sets the input tag back to "Dialog" for this
		// dialog.
		towerLayer.menu.SetExitEnabled(true, false);
		status = TowerLayer.TowerStatus.Idle;
		InputManager.actualTag = "Dialog";
	}
	
	void ShowCookNoIngredientPopup() {
		PopupSpellMenuNoIngredients.Init(transform);
	}
	
	public void CookNoIngredientsPopupDidClose() {
		InputManager.actualTag = "Dialog";
	}
}
