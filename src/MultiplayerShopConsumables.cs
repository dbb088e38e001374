/*
 * Shows a two-row, five-column grid of consumables for gold and applies a purchase either to the
 * live match or to stored player data. MultiplayerShopConsumableInGame takes the object from the
 * cache, fades it in and runs InitMultiplayerShopConsumableInGame, which builds the cards and
 * wires each one's touch listener to Touch. From there TryBuyItem checks limits and gold and opens
 * either the confirmation popup or the buy-coins popup. BuyItem then hands the card to
 * ProcessItem. The status field gates touches while a popup is open, buyingCard carries the chosen
 * card from TryBuyItem to BuyItem, and isInGame_ selects the data source in every step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
Consumables in the shop
*/
public class MultiplayerShopConsumables : MultiplayerMenu {
	
	/// <summary>
	/// Buying is set whenever a popup opens, and Touch only acts while Idle, so a second purchase
	/// cannot start over an open popup; BuyItem and DidNotBuyItem set it back to Idle.
	/// </summary>
	public enum Status {Idle, Buying};
	
	private int kMultiplayerShopConsumableBuyFontSize = 13;
	private int kMultiplayerShopConsumableHeaderFontSize = 12;

	public AudioClip SFX_city_nope;
	public AudioClip SFX_menu_back;
	public AudioClip SFX_menu_click;
	public AudioClip SFX_shop_buy;
	
	/// <summary>
	/// Filled in grid order by the init method; Close returns every entry to the cache.
	/// </summary>
	private List<Card> cardsArray;
	private Hashtable touchedElements_;
	/// <summary>
	/// Set by TryBuyItem only when the player has enough gold; BuyItem treats null as a cancelled
	/// purchase.
	/// </summary>
	private Card buyingCard;
	private CandyCounter candyCounter;
	private MenuButton buyButton_;
	private List<MenuButton> buttonMenu_;
	private Status status;
	/// <summary>
	/// True uses the current match through GameLayer; false uses stored PlayerData and sets the
	/// menu title in Start.
	/// </summary>
	private bool isInGame_;

	// INIT---------------------------------------------------

	// Items for purchase
	private int kMultiplayerShopConsumableCandyPinkPrice;
	private int kMultiplayerShopConsumableCandyRedPrice;
	private int kMultiplayerShopConsumableCandyYellowPrice;
	private int kMultiplayerShopConsumableCandyBluePrice;
	private int kMultiplayerShopConsumableCandyPurplePrice;
	private int kMultiplayerShopConsumableCandyGreenPrice;
	private int kMultiplayerShopConsumableCandyOrangePrice;
	private int kMultiplayerShopConsumableBagCandyPrice = 1250;
	private int kMultiplayerShopConsumableBomb1Price = 500;
	private int kMultiplayerShopConsumableBomb2Price = 1000;
	private int kMultiplayerShopConsumableSodaBottlePrice = 1000;
	/// <summary>
	/// Rows times columns must equal the ten entries of cardItems and cardPrices, or the grid loop
	/// indexes past those arrays.
	/// </summary>
	private int kMultiplayerShopConsumableRows = 2;
	private int kMultiplayerShopConsumableColumns = 5;
	private int kMultiplayerShopConsumableLabelFontSize = 12;

	// END INIT---------------------------------------------------

	public MultiplayerShopConsumables() : base() {
		
		kMultiplayerShopConsumableCandyPinkPrice = 200;
		kMultiplayerShopConsumableCandyRedPrice = 200;
		kMultiplayerShopConsumableCandyYellowPrice = 200;
		kMultiplayerShopConsumableCandyBluePrice = 200;
		kMultiplayerShopConsumableCandyPurplePrice = 200;
		kMultiplayerShopConsumableCandyGreenPrice = 200;
		kMultiplayerShopConsumableCandyOrangePrice = 200;
		kMultiplayerShopConsumableBagCandyPrice = 1250;
		kMultiplayerShopConsumableBomb1Price = 500;
		kMultiplayerShopConsumableBomb2Price = 1000;
		kMultiplayerShopConsumableSodaBottlePrice = 1000;
		kMultiplayerShopConsumableRows = 2;
		kMultiplayerShopConsumableColumns = 5;
		kMultiplayerShopConsumableLabelFontSize = 12;
	}

	/// <summary>
	/// Starts the fade from 0 to 1 and then initialises in the same call, so the returned component
	/// already has its cards built.
	/// </summary>
	public static MultiplayerShopConsumables MultiplayerShopConsumableInGame(bool isInGame) {
		
		GameObject go = CacheManager.GetThis().GetFromCache("MultiplayerShopConsumables","multiplayer");
		MultiplayerShopConsumables component = go.GetComponent<MultiplayerShopConsumables>();
		
		// Fade in
		component.StartCoroutine(FadeTo.GetThis().Run(component.transform,0,1));
		
		component.InitMultiplayerShopConsumableInGame(isInGame);
		return component;
	}

	public void InitMultiplayerShopConsumableInGame(bool isInGame) {

		isInGame_ = isInGame;

		buyingCard = null;

		touchedElements_ = new Hashtable();

		int[] cardPrices;
		
		// Set the ordering of the cards
		string[] cardItems = null;
		// The two lists differ only in slot 7: a match sells SodaBottle there, the menu sells
		// BagCandy. cardPrices and cardItems are parallel by index.
		if(isInGame_) {

			cardPrices = new int[] {kMultiplayerShopConsumableCandyRedPrice,kMultiplayerShopConsumableCandyOrangePrice,kMultiplayerShopConsumableCandyYellowPrice,kMultiplayerShopConsumableCandyGreenPrice,kMultiplayerShopConsumableCandyBluePrice,kMultiplayerShopConsumableCandyPurplePrice,kMultiplayerShopConsumableCandyPinkPrice,kMultiplayerShopConsumableSodaBottlePrice,kMultiplayerShopConsumableBomb1Price,kMultiplayerShopConsumableBomb2Price};
			cardItems = new string[] {"CandyRed","CandyOrange","CandyYellow","CandyGreen","CandyBlue","CandyPurple","CandyPink","SodaBottle","Bomb1","Bomb2"};
		} else {

			cardPrices = new int[] {kMultiplayerShopConsumableCandyRedPrice,kMultiplayerShopConsumableCandyOrangePrice,kMultiplayerShopConsumableCandyYellowPrice,kMultiplayerShopConsumableCandyGreenPrice,kMultiplayerShopConsumableCandyBluePrice,kMultiplayerShopConsumableCandyPurplePrice,kMultiplayerShopConsumableCandyPinkPrice,kMultiplayerShopConsumableBagCandyPrice,kMultiplayerShopConsumableBomb1Price,kMultiplayerShopConsumableBomb2Price};
			cardItems = new string[] {"CandyRed","CandyOrange","CandyYellow","CandyGreen","CandyBlue","CandyPurple","CandyPink","BagCandy","Bomb1","Bomb2"};
		}
		
		cardsArray = new List<Card>();
		Vector2 cardSize = Vector3.one * 280;
		int i;
		int j;
		for(i = 0;  i< kMultiplayerShopConsumableRows; i++) {
			for(j = 0;  j< kMultiplayerShopConsumableColumns; j++) {

				// For example, row i=1 and column j=2 give index 7, the slot that holds SodaBottle
				// or BagCandy.
				int index = (i * kMultiplayerShopConsumableColumns) + j;
				string item = cardItems[index];

				// Columns step 300 units leftward from x=600 and rows step 325 units down from
				// y=200, so index 7 sits at (0, -125).
				Card card = Card.Init(item,new Vector3(600-(j*300),200-(325*i),-5),true);//UI card
				// card is declared inside the loop body, so each listener captures its own card.
				// The touch position is ignored.
				InputManager.GetThis().AddTouchListener(card.gameObject,
				                                        delegate(bool touch,Vector2 pos) {
					Touch(touch,card);
				});
				
				card.transform.parent = transform;
				
				// The price is kept on the card because TryBuyItem and BuyItem later read it from
				// there rather than from the arrays.
				card.price = cardPrices[index];
				card.SetText(card.price.ToString(),false,400);
				cardsArray.Add(card);
			}
		}	
		
		// Buy button 
		buyButton_ = transform.Find("buyButton").GetComponent<MenuButton>();
		// The string names ShowBuyCoinsButtonPopup as the button's handler on this object, so
		// renaming that method needs this string changed with it.
		buyButton_.Init(gameObject,"ShowBuyCoinsButtonPopup",StringResources.GetThis().GetString("buy_shop_multistars"));
		buttonMenu_ = new List<MenuButton>{buyButton_};
		
		// Candy counter
		GameObject counter = CacheManager.GetThis().GetFromCache("shop_candy_counter","shop");
		counter.transform.parent = transform;
		// The cards sit at z = -5 and the counter at z = -4.
		PositionUtilities.SetZ(counter.transform,-4,true);
		candyCounter = counter.GetComponent<CandyCounter>().InitMultiplayerCandyCounter();
		candyCounter.MultiplayerUpdateLabels();
	}

	/// <summary>
	/// Only the generated cards and the counter are returned to the cache; the buy button is a
	/// found child and stays in place.
	/// </summary>
	public override void Close() {
		// RETURN TO CACHE
	
		foreach(Card c in cardsArray) {
			CacheManager.GetThis().ReturnToCache(c.gameObject);
		}
		
		CacheManager.GetThis().ReturnToCache(candyCounter.gameObject);
	}

	/**
	 * UNITY
	 */

	private void Start() {

		if(isInGame_) {
			
		} else {
			MultiplayerMenuScene.GetThis().SetTitleText(StringResources.GetThis().GetString("Shop_Title_Candy"));
		}
	}
	
	/// <summary>
	/// Acts on release (touch false), and only while no popup is open.
	/// </summary>
	private void Touch(bool touch,Card card) {

		if(!touch) {
			if(status == Status.Idle) {
				TryBuyItem(card);
			}
		}
	}

	/// <summary>
	/// Decides between rejecting the card, confirming it, or offering coins. Limits come from the
	/// match's player data and candy menu in a game, and from PlayerData otherwise. Candy cards
	/// fall to the default case, which maps the item key to a colour.
	/// </summary>
	public void TryBuyItem(Card card) {
		
		GameLayer gl = GameLayer.GetThis();
		bool maxed = false;
			
		if(isInGame_) {
			switch (card.name) {
			case "SodaBottle":
				maxed = gl.currentGamePlayerData.SodaBottlesMaxed();
				break;
			case "Bomb1":
				maxed = gl.CandyMenu().BombsAMaxed();
				break;
			case "Bomb2":
				maxed = gl.CandyMenu().BombsBMaxed();
				break;
			case "BagCandy":
				maxed = gl.CandyMenu().CandiesMaxedForAnyColor();
				break;
			default:
				Config.SpriteColor color = ShopLayer.CandyColorForItemKey(card.name);
				maxed = gl.CandyMenu().CandiesMaxedForColor(color);
				break;
			}
		} else {
			
			switch (card.name) {
			case "SodaBottle":
				maxed = PlayerData.GetThis().CandiesMaxedForAnyColor();
				break;
			case "Bomb1":
				maxed = PlayerData.GetThis().MultiplayerBombsAMaxed();
				break;
			case "Bomb2":
				maxed = PlayerData.GetThis().MultiplayerBombsBMaxed();
				break;
			case "BagCandy":
				maxed = PlayerData.GetThis().CandiesMaxedForAnyColor();
				break;
			default:
				Config.SpriteColor color = ShopLayer.CandyColorForItemKey(card.name);
				maxed = PlayerData.GetThis().CandiesMaxedForColor(color);
				break;
			}
		}
			
		// A maxed item or a negative price is refused first. Otherwise, for example, a 500 price
		// with 400 gold opens the coin popup, and with 600 gold it opens the confirmation.
		if(maxed || card.price < 0) {
			AudioManager.PlaySound(SFX_city_nope,false,"SFX");
		} else if(card.price <= PlayerData.GetThis().gold) {
			Debug.Log("gold");
			buyingCard = card;
			ShowBuyPopup();
		} else {
			Debug.Log("nogold");
			ShowBuyCoinsPopup();
		}
	}

	public void ShowBuyPopup() {
		
		status = Status.Buying;
		AudioManager.PlaySound(SFX_menu_click,false,"SFX");

		if (isInGame_) {
		}

		PopupShopConfirmation.Init(transform);
	}

	/// <summary>
	/// In a match the shop is reordered with false before the coin shop is opened.
	/// </summary>
	private void ShowBuyCoinsButtonPopup() {
		
		status = Status.Buying;
		AudioManager.PlaySound(SFX_menu_click,false,"SFX");
		
		if (isInGame_) {
			GameLayer.GetThis().ShopReorder(false);
		} 

		OpenCoinShop();
	}

	public void ShowBuyCoinsPopup() {

		status = Status.Buying;
		AudioManager.PlaySound(SFX_city_nope,false,"SFX");
		
		PopupMultiplayerShopBuyCoins.Init(transform);
	}

	/// <summary>
	/// Without a recorded card this behaves like a cancel, playing the back sound and returning to
	/// Idle.
	/// </summary>
	public void BuyItem() {
			
		if(buyingCard != null) {
			
			if (isInGame_) {
			} 
			
			// Play sound
			AudioManager.PlaySound(SFX_shop_buy,false,"SFX");
			
			// Process item
			ProcessItem(buyingCard.name,(int)buyingCard.price);
			
			// Reset the status
			status = Status.Idle;
			
		} else {
			
			DidNotBuyItem();
		}
	}

	/// <summary>
	/// In a match this reorders the shop with true and refreshes the match gold counter; otherwise
	/// it updates the menu scene label.
	/// </summary>
	public void UpdateGoldLabel() {
		
		if (isInGame_) {
			GameLayer gl = GameLayer.GetThis();
			gl.ShopReorder(true);
			gl.currentGamePlayerData.UpdateGoldCounter();
		} else {
			MultiplayerMenuScene.GetThis().UpdateGoldLabel();
		}
	}

	public void DidNotBuyItem() {
		
		AudioManager.PlaySound(SFX_menu_back,false,"SFX");
		
		status = Status.Idle;
	}

	/// <summary>
	/// Waits 0.1 seconds before opening the coin shop.
	/// </summary>
	private IEnumerator BuyCoins() {
		yield return new WaitForSeconds(0.1f);
		
		OpenCoinShop();
	}

	private void OpenCoinShop() {
		
		// Shows the network-unavailable popup when Config reports no connection.
		if(Config.GetThis().ConnectedToNetwork()) {
		} else {
			PopupShopNetworkNotAvailable.Init(transform);
		}
	}

	public void ProcessItem(string itemKey,int price) {
		
		// This is null when the current layer is not a MultiplayerGameLayer; every use of gl is
		// guarded by isInGame_.
		MultiplayerGameLayer gl = GameLayer.GetThis() as MultiplayerGameLayer;
		
		// In a match, each case first changes live match state and sends the item through
		// SendBoughtItem. Stored gold is then reduced only if it covers the price. For example,
		// Bomb1 at 500 with 1200 gold leaves 700 and adds one mpBombsA. The SodaBottle case
		// changes no stored gold or counts.
		switch (itemKey) {
		case ("SodaBottle"):
			if (isInGame_) {
				gl.gamePlayerDataA.sodaBottles ++;
				gl.SendBoughtItem(Config.SpriteColor.kColorSoda);
				gl.gamePlayerDataA.gameUI.UpdateSodaBottles();
				PlayerData.GetThis().AddBoughtSodaBottle();
			}
			break;
		case ("Bomb1"):
			if (isInGame_) {
				gl.CandyMenu().AddBombsA(1);
				gl.SendBoughtItem(Config.SpriteColor.kBombA);
				gl.CandyMenu().UpdateLabels();
			} 
			if (PlayerData.GetThis().gold >= price) {
				PlayerData.GetThis().gold -= price;
				PlayerData.GetThis().mpBombsA ++;
			}

			break;
		case ("Bomb2"):
			if (isInGame_) {
				gl.CandyMenu().AddBombsB(1);
				gl.SendBoughtItem(Config.SpriteColor.kBombB);
				gl.CandyMenu().UpdateLabels();
			} 
			if (PlayerData.GetThis().gold >= price) {
				PlayerData.GetThis().gold -= price;
				PlayerData.GetThis().mpBombsB ++;
			}
			break;
		default:
			int quantity = 1;

			// BagCandy adds one candy of every colour; any other key is mapped to a single colour
			// and also counted through AddBoughtCandy.
			if (itemKey == "BagCandy") {
				if (isInGame_) {
					gl.CandyMenu().AddCandiesForAllColors(quantity);
					gl.SendBoughtItem(Config.SpriteColor.kColorCandyBag);

				}
				if (PlayerData.GetThis().gold >= price){
					PlayerData.GetThis().gold -= price;
					PlayerData.GetThis().AddCandiesForAllColors(quantity);
				}
			} else {

				Config.SpriteColor color = ShopLayer.CandyColorForItemKey(itemKey);
				if (isInGame_) {
					gl.CandyMenu().AddCandies(quantity, color);
					gl.SendBoughtItem(color);
				}
				if (PlayerData.GetThis().gold >= price){
					PlayerData.GetThis().gold -= price;
					PlayerData.GetThis().AddCandies(quantity, color);
					PlayerData.GetThis().AddBoughtCandy();
				}
			}
			
			// Dynamically update candy labels
			if(isInGame_) {
				gl.CandyMenu().UpdateLabels();
			}
			
			break;
		}
		
		// Subtract the gold
		if (isInGame_) {
			gl.currentGamePlayerData.AddGold(-price,false);
		} else {
			MultiplayerMenuScene.GetThis().UpdateGoldLabel();
			PlayerData.GetThis().SaveSharedPlayerData(true);
		}
		
		// Runs after every item so the counter matches the updated totals.
		candyCounter.MultiplayerUpdateLabels();
	}

	/// <summary>
	/// Refreshes the gold display through UpdateGoldLabel.
	/// </summary>
	private void inAppPurchasesDidClose() {
		
		UpdateGoldLabel();
	}
}
