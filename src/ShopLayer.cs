/*
 * Runs a city shop screen on the map. Init finds the UI children, loads the items the city offers,
 * wires three tabs plus back and buy buttons into a menu, and then selects a tab. Selecting a tab
 * shows that item's image, texts, price and quantity, and restarts a looping scale animation. A
 * purchase goes from TryBuyItem (caps and gold checks) to a confirmation popup and then to
 * BuyItem. BuyItem deducts gold and applies the item through the static ProcessItem, whose
 * overloads also accept a null scene and counter. The tab index doubles as the index into
 * itemArray, so SetupTabs is rerun whenever the item list shrinks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ShopLayer : MonoBehaviour {
	/// <summary>
	/// Set to Buying when the confirmation popup opens; reset to Idle on purchase, on decline, or
	/// in DidBuyItem.
	/// </summary>
	public enum Status {
		Idle = 0,
		Buying
	};

	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_blacktext_click;
	public AudioClip SFX_shop_buy;
	public Sprite tabDeselectedFrame;
	public Sprite tabSelectedMiddleFrame;
	public Sprite tabSelectedFrame;
	public Sprite tabNoItemFrame;
	/// <summary>
	/// Filled from the "Quantities" config in GetThis; ProcessItem reads them through GetThis to
	/// credit gold for coin packs.
	/// </summary>
	public int chococoinGoldAmount;
	public int moneybagGoldAmount;
	public int diamondGoldAmount;
	public int goldBarGoldAmount;
	public int shopInGameCandyRedPrice = 250;
	public int shopInGameCandyOrangePrice = 250;
	public int shopInGameCandyYellowPrice = 250;
	public int shopInGameCandyGreenPrice = 250;
	public int shopInGameCandyBluePrice = 250;
	public int shopInGameCandyPinkPrice = 250;
	public int shopInGameCandyPurplePrice = 250;
	public int shopInGameBagCandyPrice = 400;
	public int shopInGameChewingGumPrice = 6000;
	public int shopInGameSodaBottlePrice = 3500;
	public int shopInGameCookingIngredients = 15000;

	bool doForeverAnimation = false;
	/// <summary>
	/// ItemElasticAnimation grows the item from scale 0 to 1 in 0.1 s, then pulses between 0.95 and
	/// 1.0, taking 3.8 s each way.
	/// </summary>
	float itemElasticBaseDuration = 0.1f;
	float itemScaleOut = 0.95f;
	float itemScaleDuration = 3.8f;
	float shopFadeDuration = 0.1f;
	/// <summary>
	/// Depth values for the shop layers, from -0.5 for deselected tabs down to -5 for popups. The
	/// selected tab moves past the background while deselected tabs stay on the other side of it.
	/// </summary>
	float zShopDeselectedTabs = -0.5f;
	int zShopBackground = -1;
	int zShopSelectedTabs = -2;
	int zShopUI = -3;
	int zShopCandyCounter = -4;
	int zShopPopup = -5;
	/// <summary>
	/// Shared instance returned by GetThis; cleared in OnDestroy.
	/// </summary>
	static ShopLayer shopLayer;
	/// <summary>
	/// Marker shown over the item image for single-color candies when colorblind mode is on.
	/// </summary>
	Transform colorblind;
	MapScene mapScene;
	Status status;
	City city;
	Vector3 topTab, middleTab, bottomTab;
	/// <summary>
	/// Entry i belongs to tabs[i]; only the first three entries get a tab.
	/// </summary>
	List<ShopItem> itemArray = new List<ShopItem>();
	List<Transform> tabs = new List<Transform>();
	List<Transform> category = new List<Transform>();
	List<MenuButton> buttonMenu = new List<MenuButton>();
	MenuButton buyButton, backButton;
	MenuButtonAura itemAura;
	CandyCounter candyCounter;
	bool showingTokenCounter = false;

	// interface elements
	Transform selectedTab;
	Transform itemImage, itemText, itemNameText, itemPriceText;
	Transform itemQuantityXText, itemQuantityText;
	Transform goldText;
	Transform textOrnament;
	
	/// <summary>
	/// Creates the shared instance on first use and loads the four coin-pack gold amounts from
	/// config. Later calls return the cached instance until OnDestroy clears it.
	/// </summary>
	public static ShopLayer GetThis() {
        if (shopLayer != null) return shopLayer;
		
		shopLayer = new ShopLayer();
		
		shopLayer.chococoinGoldAmount = Config.GetThis().IntWithDictionary("Quantities", "ChococoinGold");
		shopLayer.moneybagGoldAmount = Config.GetThis().IntWithDictionary("Quantities", "MoneyBagGold");
		shopLayer.diamondGoldAmount = Config.GetThis().IntWithDictionary("Quantities", "DiamondGold");
		shopLayer.goldBarGoldAmount = Config.GetThis().IntWithDictionary("Quantities", "GoldBarGold");
		
		return shopLayer;
	}
	
	/// <summary>
	/// Dropping the shared instance makes the next GetThis build a new one and reread the gold
	/// amounts.
	/// </summary>
	void OnDestroy() {
		shopLayer = null;
	}

	/// <summary>
	/// Tests color names in a fixed order by substring, and the first match wins. "CandyRed" gives
	/// kRed; a key with none of the seven names gives kColorNone.
	/// </summary>
	public static Config.SpriteColor CandyColorForItemKey(string itemKey) {
		if (itemKey.Contains("Red")) {
			return Config.SpriteColor.kRed;
		} else if (itemKey.Contains("Green")) {
			return Config.SpriteColor.kGreen;
		}else if (itemKey.Contains("Blue")) {
			return Config.SpriteColor.kBlue;
		}else if (itemKey.Contains("Yellow")) {
			return Config.SpriteColor.kYellow;
		}else if (itemKey.Contains("Orange")) {
			return Config.SpriteColor.kOrange;
		}else if (itemKey.Contains("Purple")) {
			return Config.SpriteColor.kPurple;
		}else if (itemKey.Contains("Pink")) {
			return Config.SpriteColor.kPink;
		}
		
		return Config.SpriteColor.kColorNone;
	}
	
	/// <summary>
	/// Passes a null scene and counter, so only player data changes and no labels or witch visuals
	/// update.
	/// </summary>
	public static int ProcessItem(string itemName, bool ignoreCandyDuplicity) {
		return ProcessItem(itemName, null, null, ignoreCandyDuplicity);
	}
	
	/// <summary>
	/// Keeps candy doubling enabled.
	/// </summary>
	public static int ProcessItem(string itemName, MapScene mapScene, CandyCounter candyCounter) {
		return ProcessItem(itemName, mapScene, candyCounter, false);
	}
	
	/// <summary>
	/// Applies an item's effect by matching its name prefix in a fixed order, then saves player
	/// data whichever branch ran, including names that match none. It returns the gold credited for
	/// coin packs and 1 for everything else.
	/// </summary>
	public static int ProcessItem(string itemName, MapScene mapScene, CandyCounter candyCounter, bool ignoreCandyDuplicity) {
		int chococoinsIAP = 1;
		// Pinyata items only record a stage name; BuyItem later sees the "pinyata" prefix and
		// switches scene.
		if (itemName.StartsWith("Pinyata") == true) {
			if (itemName == "Pinyata03") {
                PlayerData.GetThis().currentCityStage = "pinyata03";
			} else if (itemName == "Pinyata05") {
                PlayerData.GetThis().currentCityStage = "pinyata05";
			}
		} else if (itemName.StartsWith("IngredientPack") == true) {
			// Substring(14) strips the 14-character "IngredientPack" prefix, so "IngredientPackX"
			// looks up "Spellbook_X".
			string spellbookKey = "Spellbook_" + itemName.Substring(14);
			// The spellbooks JSON is loaded and parsed on each call; every ingredient of the
			// matched spellbook is added as a bought item.
			string jsonString = (Resources.Load("data/Configuration/spellbooks", typeof(TextAsset)) as TextAsset).text;
			Hashtable hashtable = SimpleJSON.MJsonTools.hashtableFromJson(jsonString);
			hashtable = SimpleJSON.MJsonTools.GetKey<Hashtable>(hashtable, spellbookKey);
			ArrayList ingredientsArray = SimpleJSON.MJsonTools.GetKey<ArrayList>(hashtable, "Ingredients");
			foreach (string ingredient in ingredientsArray) {
                PlayerData.GetThis().AddBoughtItem(ingredient, "all", "all");
			}
		} else if (itemName.StartsWith("Candy") == true || itemName.StartsWith("BagCandy") == true) {
            // Quantity is 2 when the Candymagic spellbook is unlocked and the caller did not ask
            // to ignore doubling; the counter then gets an x2 marker.
            int candyQuantity = (PlayerData.GetThis().UnlockedSpellbook(Spellbook.Type.Candymagic) == true) && (ignoreCandyDuplicity != true) ? 2 : 1;
            // "BagCandy" does not start with "Candy", which is why the outer test checks both
            // prefixes.
            if (itemName.StartsWith("BagCandy") == true) {
                PlayerData.GetThis().AddCandiesForAllColors(candyQuantity);

                if (candyQuantity == 2 && candyCounter != null) {
                    candyCounter.AddX2ForAllCandies();
                }
            } else {
                Config.SpriteColor candyColor = CandyColorForItemKey(itemName);
                PlayerData.GetThis().AddCandies(candyQuantity, candyColor);
                PlayerData.GetThis().AddBoughtCandy();

                if (candyQuantity == 2 && candyCounter != null) {
                    candyCounter.AddX2ForCandy(candyColor);
                }
            }

			if (candyCounter != null) {
				candyCounter.UpdateLabels();
			}
		} else if (itemName.StartsWith("ChewingGum3") == true) {
            PlayerData.GetThis().chewingGum += 3;

			if (candyCounter != null) {
				candyCounter.UpdateLabels();
			}
		} else if (itemName.StartsWith("ChewingGum") == true) {
            PlayerData.GetThis().chewingGum += 1;

			if (candyCounter != null) {
				candyCounter.UpdateLabels();
			}
		} else if (itemName.StartsWith("Icecream") == true) {
			// Icecream03 adds 3 undo items; any other Icecream name adds 1.
			if (itemName == "Icecream03") {
                PlayerData.GetThis().undoItem += 3;
			} else {
                PlayerData.GetThis().undoItem += 1;
            }
			if (candyCounter != null) {
				candyCounter.UpdateLabels();
			}
		} else if (itemName.StartsWith("Key") == true) {
			// Only these six names are equipped and pushed to the map witch; other Key names
			// change nothing but are still saved below.
			if ((itemName == "KeyGold") || (itemName == "KeySapphire") || (itemName == "KeyWood") || (itemName == "KeyTitanium") || (itemName == "KeyIce") || (itemName == "KeyStar")) {
                PlayerData.GetThis().equippedItem = itemName;
				mapScene.mapLayer.witch.equippedItem = itemName;
				mapScene.mapLayer.witch.LoadEquippedItem(PlayerData.GetThis().equippedItem);
			}
		} else if (itemName.StartsWith("Pet") == true) {
			// The pet is always unlocked but becomes active only when no pet is active yet.
			// Pumpkin also flags the map for reload.
			Pet.Type pet = Pet.TypeForName(itemName);
			PlayerData.GetThis().unlockPet(pet);
			
			if (PlayerData.GetThis().pet == Pet.Type.None) {
				PlayerData.GetThis().pet = pet;
				
				// The last test uses Unity's object-to-bool check on the witch.
				if ((mapScene != null) && (mapScene.mapLayer != null) && (mapScene.mapLayer.witch)) {
					mapScene.mapLayer.witch.SetPet(pet);
				}
				
				if (pet == Pet.Type.Pumpkin) {
					PlayerData.GetThis().reloadMap = true;
				}
			}
		} else if (itemName == "TransportBrightEyedTiger") {
            // Stores the tiger mount, and mirrors it on the witch when the map is loaded.
            PlayerData.GetThis().mount = WitchMap.Mount.Tiger;
			
			if ((mapScene != null) && (mapScene.mapLayer != null) && (mapScene.mapLayer.witch)) {
				mapScene.mapLayer.witch.mount = WitchMap.Mount.Tiger;
				mapScene.mapLayer.witch.SetMount(WitchMap.Mount.Tiger);
			}
			
		} else if (itemName == "HatRed") {
            // Each hat is unlocked, and is worn only if the player still has the default dress;
            // the yellow and green branches below follow the same pattern.
            PlayerData.GetThis().unlockDress(Dress.Type.Red);
			
			if (PlayerData.GetThis().dress == Dress.Type.Default) {
                PlayerData.GetThis().dress = Dress.Type.Red;
				
				if ((mapScene != null) && (mapScene.mapLayer != null) && (mapScene.mapLayer.witch)) {
                    mapScene.mapLayer.witch.dress = PlayerData.GetThis().dress;
                    mapScene.mapLayer.witch.SetDress(PlayerData.GetThis().dress);
				}
			}
		} else if (itemName == "HatYellow") {
            PlayerData.GetThis().unlockDress(Dress.Type.Yellow);
			
			if (PlayerData.GetThis().dress == Dress.Type.Default) {
                PlayerData.GetThis().dress = Dress.Type.Yellow;
				
				if ((mapScene != null) && (mapScene.mapLayer != null) && (mapScene.mapLayer.witch)) {
                    mapScene.mapLayer.witch.dress = PlayerData.GetThis().dress;
                    mapScene.mapLayer.witch.SetDress(PlayerData.GetThis().dress);
				}
			}
		} else if (itemName == "HatGreen") {
            PlayerData.GetThis().unlockDress(Dress.Type.Green);
			
			if (PlayerData.GetThis().dress == Dress.Type.Default) {
                PlayerData.GetThis().dress = Dress.Type.Green;
				
				if ((mapScene != null) && (mapScene.mapLayer != null) && (mapScene.mapLayer.witch)) {
                    mapScene.mapLayer.witch.dress = PlayerData.GetThis().dress;
                    mapScene.mapLayer.witch.SetDress(PlayerData.GetThis().dress);
				}
			}
		} else if (itemName.StartsWith("LevelUp") == true) {
			// Drops the 7-character "LevelUp" prefix and the last two characters. For example,
			// "LevelUpAb12" passes "Ab" to TypeForName.
			Warlock.Type warlockType = Warlock.TypeForName(itemName.Substring(7, itemName.Length - 9));
            PlayerData.GetThis().LevelUpWarlock(warlockType);	
		} else if (itemName.StartsWith("Chococoin") == true) {
            // Coin packs raise both the spendable gold and the lifetime total, and report the
            // amount as the return value.
            PlayerData.GetThis().gold += GetThis().chococoinGoldAmount;
            PlayerData.GetThis().totalGold += GetThis().chococoinGoldAmount;
			chococoinsIAP = GetThis().chococoinGoldAmount;
		} else if (itemName.StartsWith("MoneyBag") == true) {
            PlayerData.GetThis().gold += GetThis().moneybagGoldAmount;
            PlayerData.GetThis().totalGold += GetThis().moneybagGoldAmount;
			chococoinsIAP = GetThis().moneybagGoldAmount;
		} else if (itemName.StartsWith("Diamond") == true) {
            PlayerData.GetThis().gold += GetThis().diamondGoldAmount;
            PlayerData.GetThis().totalGold += GetThis().diamondGoldAmount;
			chococoinsIAP = GetThis().diamondGoldAmount;
		} else if (itemName.StartsWith("GoldBar") == true) {
            PlayerData.GetThis().gold += GetThis().goldBarGoldAmount;
            PlayerData.GetThis().totalGold += GetThis().goldBarGoldAmount;
			chococoinsIAP = GetThis().goldBarGoldAmount;
		} else if (itemName.StartsWith("Token") == true) {
            PlayerData.GetThis().tokens += 1;
		}
		
        PlayerData.GetThis().SaveSharedPlayerData(true);
		
		return chococoinsIAP;
	}
	
	
	/// <summary>
	/// Must run before the shop is used. It claims input with the "Shop" tag and hides the map gold
	/// counter, since the shop shows its own goldText. SetupTabs comes last because it relies on
	/// the candy counter, aura and colorblind marker set up here.
	/// </summary>
	public void Init(MapScene mapSceneInit, City cityInit) {
		InputManager.actualTag = "Shop";
		city = cityInit;
        colorblind = Colorblind.Init(transform);
		status = Status.Idle;
		mapScene = mapSceneInit;
		if (mapScene.mapMenu.goldCounter != null) {
			mapScene.mapMenu.goldCounter.gameObject.SetActive(false);
		}
		
		// locate interface elements
		tabs.Add(transform.Find("tab_0"));
		tabs.Add(transform.Find("tab_1"));
		tabs.Add(transform.Find("tab_2"));
		category.Add(transform.Find("tab_0").Find("button").Find("category"));
		category.Add(transform.Find("tab_1").Find("button").Find("category"));
		category.Add(transform.Find("tab_2").Find("button").Find("category"));
		itemText = transform.Find("item_text");
		itemNameText = transform.Find("item_name_text");
		itemPriceText = transform.Find("item_price_text");
		itemQuantityText = transform.Find("item_quantity_text");
		itemQuantityXText = transform.Find("item_quantityX_text");
		goldText = transform.Find("gold_text");
		textOrnament = transform.Find("watermark");
		
		// tab positions
		topTab = new Vector3(-667.3f, 393.0f, 1.0f);
		middleTab = new Vector3(-668.7f, 140.0f, 1.0f);
		bottomTab = new Vector3(-668.7f, -110.0f, 1.0f);
		tabs[0].localPosition = topTab;
		tabs[1].localPosition = middleTab;
		tabs[2].localPosition = bottomTab;

        // The city's item list decides how many tabs are active.
        itemArray = ShopItem.AvailableItemsInCity(city);

		for (int i = 0; i < tabs.Count; i++) {
			// Declared inside the loop so each lambda captures its own tab rather than a shared
			// variable.
			Transform actualTab = tabs[i];
			MenuButton tab = actualTab.GetComponent<MenuButton>();
			tab.Init(() => Touch(false, actualTab), "");
			tab.SetText("", false, 400.0f);
			tab.DeactivateAnimations();
			PositionUtilities.SetZ(actualTab, zShopDeselectedTabs);
			PositionUtilities.SetZ(category[i], zShopUI);
		}
		
		// Cleared so SetupTabs falls back to the first tab.
		selectedTab = null;
		
		// back button init
		backButton = transform.Find("back_button").GetComponent<MenuButton>();
		backButton.Init(() => Close(), "");
		backButton.ActivateAnimations();
		
		// buy button init
		buyButton = transform.Find("yes_button").GetComponent<MenuButton>();
		buyButton.Init(() => TryBuyItem(), "");
		buyButton.SetText(StringResources.GetThis().GetString("Shop_BuyLabel", "Buy Label"), false, 400.0f); 
		buyButton.ActivateAnimations();
		
		buttonMenu.Add(backButton);
		buttonMenu.Add(buyButton);

		// Registers the buttons in a 2 by 4 navigation grid. The tabs and back share first
		// coordinate 1, and buy sits beside back at coordinate 0.
		Menu menu = Menu.Init(gameObject, 2, 4, "Shop");
		menu.Add(tabs[0].GetComponent<MenuButton>(), 1, 0);
		menu.Add(tabs[1].GetComponent<MenuButton>(), 1, 1);
		menu.Add(tabs[2].GetComponent<MenuButton>(), 1, 2);
		menu.Add(backButton, 1, 3);
		menu.Add(buyButton, 0, 3);

		TextUtilities.SetText(goldText, Convert.ToString(PlayerData.GetThis().gold));
		TextUtilities.SetText(itemText, "");
		TextUtilities.SetText(itemNameText, "");
		TextUtilities.SetText(itemPriceText, "");
		TextUtilities.SetText(itemQuantityText, "∞");
		TextUtilities.SetText(itemQuantityXText, "x");
		
		// positions items and order layers
		PositionUtilities.SetZ(transform.Find("background"), zShopBackground);
		PositionUtilities.SetZ(goldText, zShopUI);

		itemImage = transform.Find("item_image");

		// aura
		Transform menuButtonAura = transform.Find("menu_button_aura");
		
		// Reuses an aura already under the shop if one exists; otherwise takes one from the cache
		// and places it at the item image, at depth 0.5.
		if (menuButtonAura == null) {
			itemAura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
			itemAura.transform.parent = transform;
			itemAura.transform.position = itemImage.position;
			PositionUtilities.SetZ(itemAura.transform, 0.5f);
		} else {
			itemAura = menuButtonAura.GetComponent<MenuButtonAura>();
		}
		
		itemAura.Init(false, true, false);
		itemAura.transform.localScale = new Vector3(1.04f, 1.04f, 1.0f);
		itemAura.gameObject.SetActive(false);

        // Tapping the item image redisplays it without the aura burst. The Cancel button routes to
        // Close, which ignores the press and acts on release.
        InputManager.GetThis().AddTouchListener(itemImage.gameObject, (touch, pos) => Touch(touch, itemImage));
        InputManager.GetThis().AddButtonListener(gameObject, press => Close(press), InputButtonListener.ButtonType.Cancel);

		Transform candyCounterTransform = transform.Find("shop_candy_counter");
		
		// A cached counter is parented to the shop at depth -4 when the prefab has none.
		if (candyCounterTransform == null) {
			candyCounterTransform = CacheManager.GetThis().GetFromCache("shop_candy_counter", "shop").transform;
			candyCounterTransform.parent = transform;
			candyCounterTransform.localPosition = new Vector3(0.0f, 0.0f, zShopCandyCounter);
		}
		
		candyCounter = candyCounterTransform.GetComponent<CandyCounter>().InitCandyCounter();

		SetupTabs();

		showingTokenCounter = false;
	}

	void Start() {
        // Fades in a black backdrop over shopFadeDuration.
        LayerColor.Run(transform, Color.black, 1.0f, shopFadeDuration);
    }

    public void SetOpacity(float opacity) {
        // Opacity is relative to LayerColor.backgroundLayerColorOpacity, so 0.5 fades to half of
        // that base.
        StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"), 0, opacity * LayerColor.backgroundLayerColorOpacity));
    }

	/// <summary>
	/// Gives the first min(item count, 3) tabs category icons and disables the rest. The current
	/// tab is kept if its index is still valid; otherwise tab 0 is used. For example, if there are
	/// 3 items, tab 2 is selected and its item sells out, the count drops to 2, so index 2 &gt;= 2
	/// and tab 0 is chosen.
	/// </summary>
	void SetupTabs() {
		for (int i = 0; i < 3; i++) {
			ShopItem item = null;
			
			if (i < itemArray.Count) {
				item = itemArray[i];
				tabs[i].GetComponent<MenuButton>().SetImage(tabDeselectedFrame);
                string categorySprite = "shop_icon_" + item.category;
                category[i].GetComponent<SpriteRenderer>().sprite = Resources.Load("images/shop/category/shop_icon_" + item.category, typeof(Sprite)) as Sprite;
				tabs[i].GetComponent<MenuButton>().Enable();
			} else {
				PositionUtilities.SetZ(tabs[i], zShopDeselectedTabs);
				tabs[i].GetComponent<MenuButton>().SetImage(tabNoItemFrame);
				tabs[i].GetComponent<MenuButton>().Disable(false);
			}
		}
		
		Transform tab = null;
		int tabsCount = itemArray.Count;
		
		if (tabsCount > 0) {
			if (selectedTab == null || tabs.IndexOf(selectedTab) >= tabsCount) {
				tab = tabs[0];
			} else {
				tab = selectedTab;
			}
		}
		
		// Clearing first makes SelectTab restyle the chosen tab even if it was already selected,
		// and skips the aura burst.
		selectedTab = null;
		SelectTab(tab);
		// With no items SelectTab(null) has already blanked the details; the popup tells the
		// player the shop is empty.
		if (tabsCount == 0) {
			ShowEmptyPopup();
		}
	}

	/// <summary>
	/// Acts only on release (touch false). A tap on the current tab does nothing, since that tab is
	/// disabled once selected.
	/// </summary>
	void Touch(bool touch, Transform element) {
		if (touch == false) {
			if (element == itemImage) {
				SetupSelectedItemShowAura(false);
			} else if (element != selectedTab) {
				AudioManager.PlaySound(SFX_menu_click);
				SelectTab(element);
			}
		}
	}
	
	/// <summary>
	/// Restores the old tab's frame, depth and input, choosing the no-item frame when its category
	/// icon is empty. Tab 0 gets its own selected frame. The aura burst plays only when switching
	/// away from an existing tab.
	/// </summary>
	void SelectTab(Transform tab) {
        colorblind.gameObject.SetActive(false);
		bool selectedTabWasNotNull = true;
		
		if (selectedTab != tab) {	
			if (selectedTab != null) {
				PositionUtilities.SetZ(selectedTab, zShopDeselectedTabs);
				selectedTab.GetComponent<MenuButton>().Enable();
				
				if (selectedTab.Find("button").Find("category").GetComponent<SpriteRenderer>().sprite != null) {
					selectedTab.GetComponent<MenuButton>().SetImage(tabDeselectedFrame);
				} else {
					selectedTab.GetComponent<MenuButton>().SetImage(tabNoItemFrame);
				}
			} else {
				selectedTabWasNotNull = false;
			}
			
			if (tab != null) {				
                if (tabs.IndexOf(tab) == 0) {
                    tab.GetComponent<MenuButton>().SetImage(tabSelectedFrame);
                } else {
                    tab.GetComponent<MenuButton>().SetImage(tabSelectedMiddleFrame);
                }

				tab.GetComponent<MenuButton>().Disable(false);
				PositionUtilities.SetZ(tab, zShopSelectedTabs);
			}
			
			selectedTab = tab;
		}
		
		SetupSelectedItemShowAura(selectedTabWasNotNull);
	}
	
	IEnumerator ItemElasticAnimation() {	
		// Stops any previous floating, then resets the image to a fixed spot at zero scale. The
		// loop below runs until StopAllCoroutines in SetupSelectedItemShowAura.
		Floating.GetThis().StopAll();
		
		// init
		itemImage.localPosition = new Vector3(225.0f, 0.0f, 0.0f);
		itemImage.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		
		// put it on position
		yield return StartCoroutine(ScaleTo.GetThis().Run(itemImage, itemElasticBaseDuration, 1.0f));
		
		StartCoroutine(Floating.GetThis().Run(itemImage, 0.2f, 10, 5));
		
		// do forever
		while (true) {
			yield return StartCoroutine(ScaleTo.GetThis().Run(itemImage, itemScaleDuration, itemScaleOut));
			
			yield return StartCoroutine(ScaleTo.GetThis().Run(itemImage, itemScaleDuration, 1.0f));
		}
	}
	
	void SetupSelectedItemShowAura(bool showAura) {
		if (itemArray.Count > 0) {
			// Requires selectedTab to be set whenever items exist; SetupTabs ensures this.
			ShopItem item = itemArray[tabs.IndexOf(selectedTab)];
			
			if (showAura) {
				CityAura cityAura = CityAura.Init(itemImage.position, 1.0f, 1.0f);
				// The burst is placed in front of the item image by the map's particle depth
				// offset.
				PositionUtilities.SetZ(cityAura.transform, itemImage.position.z + mapScene.zMapParticles);
			}
			
			itemImage.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/shop_items/" + item.imageFilename, typeof(Sprite)) as Sprite;
			
			// colorblind in candies
			if (PlayerData.GetThis().colorBlindActivated && item.name.StartsWith("Candy")){
				colorblind.gameObject.SetActive(true);
				Config.SpriteColor newColor = CandyColorForItemKey(item.name);
				colorblind.localPosition = new Vector3(335, -75, -5);
				colorblind = Colorblind.Init(transform, Config.GetThis().StringForColor(newColor));
				colorblind.localScale = new Vector3(1.8f, 1.8f, 1f);
			}
			
			// Stopping all coroutines first keeps a single animation running when items are
			// reselected.
			StopAllCoroutines();
			StartCoroutine("ItemElasticAnimation");
			TextUtilities.SetText(itemText, item.descriptionString, true, 340.0f);
			TextUtilities.SetText(itemNameText, item.nameString, true, 0.0f);
			TextUtilities.SetText(itemPriceText, Convert.ToString(item.price), false, 0.0f);
			itemAura.gameObject.SetActive(true);
			candyCounter.SelectItem(item.name);
			UpdateSelectedItem();
		} else {
			itemAura.gameObject.SetActive(false);
			itemImage.GetComponent<SpriteRenderer>().sprite = null;
			TextUtilities.SetText(itemText, "", false, 0.0f);
			TextUtilities.SetText(itemNameText, "", false, 0.0f);
			TextUtilities.SetText(itemPriceText, "", false, 0.0f);
			TextUtilities.SetText(itemQuantityText, "", false, 0.0f);
			TextUtilities.SetText(itemQuantityXText, "", false, 0.0f);
			buyButton.Disable(false);
			candyCounter.SelectItem("");
			
		}
		
		// Keeps the ornament 20 units below the description. For text at y 100 and height 80, the
		// ornament sits at y 0.
		textOrnament.localPosition = new Vector3(-313, itemText.localPosition.y - (itemText.GetComponent<Renderer>().bounds.size.y + 20), zShopUI);
	}
	
	/// <summary>
	/// Shows nothing for Unique items, an infinity sign at scale 20 for Unlimited, and the
	/// remaining count at scale 12 for Limited. The price turns red when it exceeds current gold.
	/// </summary>
	void UpdateSelectedItem() {
		if (itemArray.Count > 0) {
			ShopItem item = itemArray[tabs.IndexOf(selectedTab)];

			if (item.type == ShopItem.Type.Unique) {
				itemQuantityText.gameObject.SetActive(false);
				itemQuantityXText.gameObject.SetActive(false);
			} else if (item.type == ShopItem.Type.Unlimited) {
				itemQuantityText.gameObject.SetActive(true);
				itemQuantityText.localScale = new Vector3(20.0f, 20.0f, 1.0f);
				TextUtilities.SetText(itemQuantityText, "∞", false, 0.0f);
				itemQuantityXText.gameObject.SetActive(true);
			} else if (item.type == ShopItem.Type.Limited) {
				itemQuantityText.gameObject.SetActive(true);
				itemQuantityText.localScale = new Vector3(12.0f, 12.0f, 1.0f);
				TextUtilities.SetText(itemQuantityText, Convert.ToString(item.QuantityRemainingInCity(city.name, PlayerData.GetThis().currentMap)), false, 0.0f);
				itemQuantityXText.gameObject.SetActive(true);
			}
			
			if (item.price > PlayerData.GetThis().gold) {
				TextUtilities.SetColor(itemPriceText, new Color(0.937f, 0.0863f, 0.0863f));
			} else {
				TextUtilities.SetColor(itemPriceText, Color.white);
			}
			
			buyButton.SetText(StringResources.GetThis().GetString("Shop_BuyLabel", "buy"), false, 400.0f);
		}
	}

	/// <summary>
	/// Checks stackable items against their caps first; a capped item only plays the refusal sound.
	/// A price equal to the gold held counts as affordable; otherwise the coin-purchase popup
	/// opens.
	/// </summary>
	void TryBuyItem() {
		ShopItem item = itemArray[tabs.IndexOf(selectedTab)];
        bool maxedItem = false;

        if (item.name.StartsWith("Candy") || item.name.StartsWith("BagCandy")) {
            if (item.name.StartsWith("BagCandy")) {
                maxedItem = PlayerData.GetThis().CandiesMaxedForAnyColor();
            } else {
                Config.SpriteColor candyColor = CandyColorForItemKey(item.name);
                maxedItem = PlayerData.GetThis().CandiesMaxedForColor(candyColor);
            }
        } else if (item.name.StartsWith("Token")) {
            maxedItem = PlayerData.GetThis().TokensMaxed();
        } else if (item.name.StartsWith("ChewingGum")) {
            maxedItem = PlayerData.GetThis().ChewingGumsMaxed();
        } else if (item.name.StartsWith("Icecream")) {
            maxedItem = PlayerData.GetThis().UndoItemsMaxed();
        }

        if (!maxedItem) {
            if (item.price <= PlayerData.GetThis().gold) {
                ShowBuyPopup();
            } else {
                PopupShopBuyCoins.Init(transform);
            }
        } else {
            AudioManager.PlaySound(SFX_map_city_nope);
        }
	}

	void ShowBuyPopup() {
		status = Status.Buying;
		AudioManager.PlaySound(SFX_menu_click);
		PopupShopConfirmation.Init(transform);
	}

	/// <summary>
	/// Deducts the price, records the sale for this city and map, then applies the item. A pinyata
	/// stage gets the city name appended, so "pinyata03" in city "X" becomes "pinyata03_X" before
	/// the scene changes and the shop closes.
	/// </summary>
	void BuyItem() {
		InputManager.actualTag = "Shop";

		ShopItem item = itemArray[tabs.IndexOf(selectedTab)];
		PlayerData.GetThis().gold -= item.price;
		item.BuyInCity(city.name, PlayerData.GetThis().currentMap);
		if (item.name.Equals("DevelopersCheck")) {
			PlayerData.GetThis().UnlockAward(26);
		}
        ProcessItem(item.name, mapScene, candyCounter);
		if (item.name.StartsWith("Token")) {
			mapScene.mapMenu.tokenCounter.UpdateLabel(PlayerData.GetThis().tokens);
		}
		if (PlayerData.GetThis().currentCityStage.StartsWith("pinyata")) {
            PlayerData.GetThis().currentCityStage = PlayerData.GetThis().currentCityStage + "_" + city.name;
			SceneManager.GetThis().ChangeLayer("RunPinyataScene");
            Close();
            AudioManager.PlaySound(SFX_blacktext_click);
        } else {
            AudioManager.PlaySound(SFX_shop_buy);

            TextUtilities.SetText(goldText, Convert.ToString(PlayerData.GetThis().gold));

            // Removing a sold-out item shifts later indices down, so SetupTabs remaps tabs to
            // items.
            if (item.QuantityRemainingInCity(city.name, PlayerData.GetThis().currentMap) == 0) {
                itemArray.Remove(item);
            }

            SetupTabs();
            status = Status.Idle;
	    }
    }
	
	/// <summary>
	/// Called when the confirmation popup is declined; it hands input back to the shop.
	/// </summary>
	public void DidNotBuyItem() {
		InputManager.actualTag = "Shop";
		AudioManager.PlaySound(SFX_menu_back);
		status = Status.Idle;
	}
	
	void DidBuyItem() {
		UpdateSelectedItem();
		candyCounter.UpdateIcecreams();
		status = Status.Idle;
	}
	
	/// <summary>
	/// A true press is ignored, so closing happens on release. It notifies the map scene, restores
	/// the map gold counter with updated gold, returns the candy counter to the cache and destroys
	/// the shop.
	/// </summary>
	void Close(bool press = false) {
		if (press == true) return;
		
		mapScene.ShopClosing();
		mapScene.ShopDidClose();
		
		if (mapScene.mapMenu.goldCounter != null) {
			mapScene.mapMenu.goldCounter.UpdateActualGold();
			mapScene.mapMenu.goldCounter.gameObject.SetActive(true);
		}
		
		candyCounter.ReturnToCache();
		
		DelayDestroy.Run(gameObject, 0f);
	}
	
	public void InAppPurchasesDidClose() {
		// Hands input back to the shop after the in-app purchase screen closes.
		InputManager.actualTag = "Shop";
	}
	
	private void ShowEmptyPopup() {
		PopupShopEmpty.Init(transform);
	}	
}
