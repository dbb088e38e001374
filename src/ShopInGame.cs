/*
 * Builds an in-game shop screen with a grid of item cards, and runs the purchase flow for the
 * player whose turn it is. Item names and prices come from two parallel arrays, and each card is
 * registered in a Menu that also holds the pause button. A tap goes to TryBuyItem, which opens a
 * confirmation popup and sets status to Buying. BuyItem or DidNotBuyItem then sets status back to
 * Idle. ProcessItem grants the item and deducts gold, and Check runs after each step to disable
 * cards that are at their limit or cost too much.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopInGame : MonoBehaviour {
	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_shop_buy;

	public Sprite[] sprites;

	private Menu menu;
	private CandyCounter candyCounter;

	private ShopInGameStatus status;
	private Card buyingCard;

	List<Card> cardsArray;

	/// <summary>
	/// Rows times columns must not exceed the length of cardNamesArray and price, since grid cell
	/// indexes go straight into both arrays.
	/// </summary>
	private int multiplayerShopConsumableRows = 2;
	private int multiplayerShopConsumableColumns = 5;

	Hashtable prices = new Hashtable();
	/// <summary>
	/// Parallel to cardNamesArray: entry i is the price of cardNamesArray[i].
	/// </summary>
	int[] price = new int[]{150,150,150,150,150,150,150,300,500,4000};
	string[] cardNamesArray = new string[]{"CandyRed","CandyOrange","CandyYellow","CandyGreen","CandyBlue","CandyPurple","CandyPink","Icecream","SodaBottle","ChewingGum3"};

	public ShopInGame Init(){
		InitShopInGame();
		return GetComponent<ShopInGame>();
	}

	private void InitShopInGame(){
		cardsArray = new List<Card>();
		TextUtilities.SetText(transform.Find("shopLabel"), StringResources.GetThis().GetString("Shop_InGame_FancyCandy"), false, 0f);
		buyingCard = null;
		// The menu gets one more column than the card grid (6) so the pause button can sit in the
		// extra column.
		menu = Menu.Init(gameObject, multiplayerShopConsumableColumns+1, multiplayerShopConsumableRows, "Shop");
		InputManager.actualTag = "Shop";

		for(int rowIndex = 0; rowIndex < multiplayerShopConsumableRows; rowIndex++){
			for(int columnIndex = 0; columnIndex < multiplayerShopConsumableColumns; columnIndex++){
				// Row-major index: row 1, column 2 gives 1*5+2 = 7, which is "Icecream" at 300.
				int priceIndex = rowIndex * multiplayerShopConsumableColumns + columnIndex;
				
				string cardName = cardNamesArray[priceIndex];
				int price = this.price[priceIndex];
				Card card = Card.Init(cardName, Vector3.zero, true);
				card.transform.parent = transform;
				// Columns are 300 units apart starting at x = -600, so they span -600 to 600; the
				// two rows sit at y = 200 and y = -125.
				card.transform.localPosition = new Vector3(-600 + columnIndex * 300, 200 - 325 * rowIndex, -5);
				// The lambda captures the card variable declared inside the loop body, so each
				// card's input buys that same card.
				card.AddInputs(() => TryBuyItem(card));
				menu.Add(card, columnIndex, rowIndex);
				card.price = this.price[priceIndex];
				card.SetText("" + price, false, 400f);
				cardsArray.Add(card);
			}
		}

		// The pause button goes in column 5, on the last row (row 1).
		menu.Add(GameLayer.GetThis().gamePlayerDataA.gameUI.pauseButton, multiplayerShopConsumableColumns, multiplayerShopConsumableRows - 1);

		// The first pass disables cards that are already at their limit or cost more gold than the
		// current-turn player has.
		Check();

		// Close returns early on the press event (true), so the shop closes only on the release.
		InputManager.GetThis().AddButtonListener(gameObject, (bool press) => {
			Close(press);
		}, InputButtonListener.ButtonType.Cancel);
		InputManager.GetThis().AddButtonListener(gameObject, (bool press) => {
			Close(press);
		}, InputButtonListener.ButtonType.Pause);
		
		// Reuses a counter that is already a child; otherwise takes one from the cache and parents
		// it here.
		if(transform.Find("shop_candy_counter") == null){
			GameObject cachedCandyCounter = CacheManager.GetThis().GetFromCache("shop_candy_counter", "shop");
			cachedCandyCounter.transform.parent = transform;
			candyCounter = cachedCandyCounter.GetComponent<CandyCounter>().InitCandyCounter();
		}else{
			candyCounter = transform.Find("shop_candy_counter").GetComponent<CandyCounter>().InitCandyCounter();
		}
		
		candyCounter.transform.SetZ(-4f);
		
		LayerColor.Run(transform, Color.black, 1f, 0f, -1f, false);
		
		// Found by the child name "card_SodaBottle", so that name must match the card object.
		if(GameLayer.GetThis ().noWarlocks)
			DisableCard(transform.Find ("card_SodaBottle").GetComponent<Card>());
		
		candyCounter.SetCandyDelegate(PlayerData.GetThis());
	}
	
	private void Close(bool touch){
		if(touch) return;
		
		GameLayer.GetThis().TogglePauseAndOpenShop(false);
	}
	
	/// <summary>
	/// Checks each card against its item limit (candy per colour, chewing gum, soda bottles). It
	/// disables the card when the limit is reached, when the price is negative, or when the price
	/// exceeds the current-turn player's gold. Names with no branch, such as "Icecream", are judged
	/// on price alone. This method only disables cards and never re-enables them.
	/// </summary>
	void Check() {
		foreach(Card card in cardsArray) {
			string cardName = card.name;
			bool cardEnable = false;
			if (cardName.Contains("Candy") || cardName.Contains("BagCandy"))
			{
				if (cardName.Contains("BagCandy"))
				{
					cardEnable = GameLayer.GetThis ().CandyMenu ().CandiesMaxedForAnyColor ();
				}
				else
				{
					Config.SpriteColor candyColor = ShopLayer.CandyColorForItemKey(cardName);
					cardEnable = GameLayer.GetThis().CandyMenu().CandiesMaxedForColor(candyColor);
				}
			}
			else if (cardName.Contains("ChewingGum"))
			{
				cardEnable = GameLayer.GetThis().CandyMenu().ChewingGumsMaxed();
			}
			else if (cardName.Contains("SodaBottle"))
			{
				cardEnable = GameLayer.GetThis ().currentTurnGamePlayerData_.SodaBottlesMaxed ();
			}
			
			if (cardEnable || card.price < 0 || card.price > GameLayer.GetThis().currentTurnGamePlayerData_.gold)
			{
				DisableCard(card);
			} 	
			
		}
	}
	
	/// <summary>
	/// Sets the SFX and Music categories to 0 while the shop is active; OnDisable sets them back to
	/// 1.
	/// </summary>
	void OnEnable(){
		AudioManager.SetAudioCategoryValue("SFX", 0);
		AudioManager.SetAudioCategoryValue("Music", 0);
	}
	
	void OnDisable(){
		AudioManager.SetAudioCategoryValue("SFX", 1);
		AudioManager.SetAudioCategoryValue("Music", 1);
	}
	
	/// <summary>
	/// Refreshes the counter, then schedules the cards, the menu and the shop itself for
	/// destruction with no delay.
	/// </summary>
	public void OnExit(){
		candyCounter.UpdateLabels();
		
		foreach(Card card in cardsArray){
			DelayDestroy.Run(card.gameObject, 0f);
		}
		
		DelayDestroy.Run(menu.gameObject, 0f);
		DelayDestroy.Run(gameObject, 0f);
	}

	void DisableCard(Card card){
		card.Disable(true);
	}
	
	void TryBuyItem(Card card){
		string cardName = card.name;

		// Taps are ignored while a confirmation popup is open (status Buying).
		if(status != ShopInGameStatus.Idle) return;

		bool buyEnable = false;
		if (cardName.Contains("Candy") || cardName.Contains("BagCandy"))
		{
			if (cardName.Contains("BagCandy"))
			{
				buyEnable = GameLayer.GetThis ().CandyMenu ().CandiesMaxedForAnyColor ();
			}
			else
			{
				Config.SpriteColor candyColor = ShopLayer.CandyColorForItemKey(cardName);
				buyEnable = GameLayer.GetThis().CandyMenu().CandiesMaxedForColor(candyColor);
			}
		}
		else if (cardName.Contains("ChewingGum"))
		{
			buyEnable = GameLayer.GetThis().CandyMenu().ChewingGumsMaxed();
		}
		else if (cardName.Contains("SodaBottle"))
		{
			buyEnable = GameLayer.GetThis ().currentTurnGamePlayerData_.SodaBottlesMaxed ();
		}
		
		// A reached limit or a negative price plays the refusal sound. A price the player can't
		// afford disables the card without a sound.
		if (buyEnable || card.price < 0)
		{
			AudioManager.PlaySound(SFX_map_city_nope, false, "Shop");

			DisableCard(card);
		} 
		else if (card.price <= GameLayer.GetThis().currentTurnGamePlayerData_.gold) 
		{
			// Kept for BuyItem, which runs after the popup is confirmed.
			buyingCard = card;
			ShowBuyPopup();
		}
		else
		{
			DisableCard(card);
		}

		Check ();
	}
	
	public void ShowBuyPopup(){
		status = ShopInGameStatus.Buying;
		AudioManager.PlaySound(SFX_menu_click, false, "Shop");
		PopupShopConfirmation.Init(transform);
	}

	public void DidBuyItem(){
		candyCounter.UpdateLabels();
		status = ShopInGameStatus.Idle;
		InputManager.actualTag = "Shop";
	}

	/// <summary>
	/// Confirmation handler. With no card remembered, it takes the cancel path instead.
	/// </summary>
	public void BuyItem(){
		if(buyingCard != null){
			AudioManager.PlaySound(SFX_shop_buy, false, "Shop");
			ProcessItem(buyingCard.name, (int) buyingCard.price);
			status = ShopInGameStatus.Idle;
		}else{
			DidNotBuyItem();
		}

		Check();
	}

	private void UpdateGoldLabel(){
		GameLayer.GetThis().gamePlayerDataA.UpdateGoldCounter();
	}

	public void DidNotBuyItem(){
		AudioManager.PlaySound(SFX_menu_back, false, "Shop");
		candyCounter.UpdateLabels();
		status = ShopInGameStatus.Idle;
		InputManager.actualTag = "Shop";
	}
	
	/// <summary>
	/// Each branch adds one unit to the in-match counters. The persistent PlayerData copy and its
	/// gold deduction are applied only when PlayerData gold covers the price. The soda bottle
	/// branch records the purchase in PlayerData without touching PlayerData gold, and it disables
	/// its card once SodaBottlesMaxed reports true.
	/// </summary>
	void ProcessItem(string itemKey, int price){
		if(itemKey.Contains("Candy") || itemKey.Contains("BagCandy")){
			
			int candiesToAdd = 1;
			if(itemKey.Contains("BagCandy")){
				GameLayer.GetThis().CandyMenu().AddCandiesForAllColors(candiesToAdd);

				if(PlayerData.GetThis().gold >= price){
					PlayerData.GetThis().gold -= price;
					PlayerData.GetThis().AddCandiesForAllColors(candiesToAdd);
				}
			}else{
				Config.SpriteColor candyColor = ShopLayer.CandyColorForItemKey(itemKey);
				GameLayer.GetThis().CandyMenu().AddCandies(candiesToAdd, candyColor);

				if(PlayerData.GetThis().gold >= price){
					PlayerData.GetThis().gold -= price;
					PlayerData.GetThis().AddCandies(candiesToAdd, candyColor);
					PlayerData.GetThis().AddBoughtCandy();
				}
			}
			
			candyCounter.UpdateLabels();
			GameLayer.GetThis().CandyMenu().UpdateLabels();
		}else if(itemKey.Contains("ChewingGum")){
			GameLayer.GetThis().CandyMenu().chewingGum++;
			
			if(PlayerData.GetThis().gold >= price){
				PlayerData.GetThis().gold -= price;
				PlayerData.GetThis().chewingGum++;
			}
			
			candyCounter.UpdateLabels();
			GameLayer.GetThis().CandyMenu().UpdateLabels();
		}else if(itemKey.Contains("SodaBottle")) {
			GameLayer.GetThis().gamePlayerDataA.sodaBottles++;
			GameLayer.GetThis().gamePlayerDataA.gameUI.UpdateSodaBottles();
			PlayerData.GetThis().AddBoughtSodaBottle();
			
			if(GameLayer.GetThis().SodaBottlesMaxed())
			{
				DisableCard(transform.Find("card_SodaBottle").GetComponent<Card>());
			}
		}else if(itemKey.Contains("Icecream")){
			GameLayer.GetThis().CandyMenu().undoItem++;

			if(PlayerData.GetThis().gold >= price){
				PlayerData.GetThis().gold -= price;
				PlayerData.GetThis().undoItem ++;
			}
			
			candyCounter.UpdateLabels();
			GameLayer.GetThis().CandyMenu().UpdateLabels();
		}
		
		// Runs for every item key, including one that matches no branch.
		GameLayer.GetThis().currentTurnGamePlayerData_.AddGold (- price, false);
		
		// Sets status back to Idle and the input tag back to "Shop" before cards are checked
		// again.
		DidBuyItem();
		Check();
	}
	
	public enum ShopInGameStatus{
		Idle,
		Buying
	}
}
