/*
 * Runs a pairs memory minigame: it loads the stage's card names from JSON, shuffles them into a
 * 4x5 grid and lets the player turn cards two at a time, where a matched pair either adds a prize
 * to the list on the right or sets a multiplier, and a skull costs a life. The status field gates
 * input: Playing allows flips, ResolvingEvent blocks them while animations run, and WaitingTouch
 * lets a tap advance the dialog. NextStep walks a step counter through the intro dialog, the card
 * entry, the ending dialog, the item tally and the scene change. When every non-skull card is
 * matched or lives drop below zero, EndGame grants the won items to the shop, repeated by the
 * multiplier, and the cards fall away before the ending dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class PairsLayer : ManuelLayer 
{
	public AudioClip SFX_menu_dialogue_click;
	public AudioClip SFX_menu_dialogue_fail;
	public AudioClip SFX_menu_dialogue_ok;
	public AudioClip SFX_map_city_goto;
	public AudioClip SFX_card_show;
	public AudioClip SFX_map_city_nope;
	public AudioClip SFX_warlock_move;
	public AudioClip SFX_pairs_item;
	public AudioClip SFX_nice_text_2;
	public AudioClip SFX_win_count;

	public Sprite itemx2;
	public Sprite itemx4;
	// __local data
	public enum Status { 
		Starting, 
		WaitingTouch, 
		Playing,
		PickingItems,
		ResolvingEvent,
		Ending,
		DidEnd
	}
	private Vector3 initialItemPosition;
	/// <summary>
	/// Every card in the grid, in row-major creation order; the ending code walks it to stop,
	/// reveal and drop the cards.
	/// </summary>
	private List<Card> cardsArray;
	/// <summary>
	/// Cards whose flip animation is still running; together with flippedCards it is counted so the
	/// second pick blocks input at once.
	/// </summary>
	private List<Card> flippingCards;
	/// <summary>
	/// Face-up non-skull cards of the current attempt, holding at most two before MatchedCards or
	/// UnmatchedCards clears it.
	/// </summary>
	private List<Card> flippedCards;
	/// <summary>
	/// Keyed by card name; each value is a Hashtable holding the row's Sprite, Label, Value,
	/// Colorblind transforms, Quantity and, for some items, GoldAmount.
	/// </summary>
	private Hashtable obtainedItems;
	private Hashtable pairsDictionary;
	private List<Transform> itemsArray;
	private Transform multiplierSprite;
	private Hashtable cachedText = new Hashtable();
	private Menu menu;
	private int currentStep;
	private Status status;
	private Vector3 itemPosition;
	private Vector3 multiplierSpritePosition;
	/// <summary>
	/// Starts at pairsInitialLives (1) and drops per skull; the game ends only when it goes below
	/// zero, so the second skull ends it.
	/// </summary>
	private int lives;
	private int multiplier;
	private int itemsWon;
	/// <summary>
	/// Counts cards not yet matched; matching removes two, and the game ends once only skulls
	/// remain.
	/// </summary>
	private int remainingCards;
	private int skulls;
	/// <summary>
	/// Shared countdown for the enter and exit animations; it is reset and refilled by CardsEnter
	/// and CardsFallDelayingSkulls.
	/// </summary>
	private int fallingCards;
	private int itemsProcessed;
	// __pairs data
	private int distanceItems = 100;
	private int distanceMulti = 125;
	private int pairsInitialLives = 1;
	private int pairsInitialMultiplier = 1;
	private int pairsRows = 4;
	private int pairsColumns = 5;
	private float pairsFlipDuration = 0.25f;
	private float pairsWrongDuration = 0.6f;
	private float pairsFallSkullDelay = 1.5f;
	private float pairsActiveDuration = 1f;
	private float pairsActiveScaleUp = 1.06f;
	private float pairsActiveSkullDuration = 1f;
	private float pairsActiveSkullScaleUp = 1.16f;
	private float pairsActiveSkullScaleDown = 1.1f;
	private float pairsActiveBorderFadeIn = 224f;
	private float pairsActiveBorderFadeOut = 128f;
	private float pairsScaleDuration = 0.25f;
	private float pairsScaleUp = 1.4f;
	private float pairsRotateDuration = 0.2f;
	private float pairsRotateAngle = 12f;
	private float pairsSkullDuration = 0.9f;
	private float pairsSkullScaleUp = 1.4f;
	private float pairsSkullMoveX = 5f;
	private float pairsItemsScaleDuration = 1.4f;
	private float pairsItemsScalePeriod = 0.5f;
	private float pairsItemsScaleUpdate = 1.25f;
	private float pairsItemsScaleEndingInitialDelay = 0.2f;
	private float pairsItemsScaleEndingInterItemDelay = 0.3f;
	private float pairsItemsScaleEndingDuration = 0.1f;
	private float pairsItemsScaleEnding = 1.3f;

	/// <summary>
	/// Records whether the last press came from a touch or the Shoot button, set on press and read
	/// on release in Touch.
	/// </summary>
	string type = string.Empty;

	// ____initializations____

	public void		InitComponent()
	{
		// Base-class setup runs first, so leftBalloon is ready before its textMesh is used to wrap
		// the dialog text.
		Init();

		cachedText = new Hashtable();
		// The stage file is picked by the player's current city stage and must hold a Cards array
		// and a BackgroundMusic name.
		string jsonString = ((TextAsset)Resources.Load("data/Stages/" + PlayerData.GetThis().currentCityStage, typeof(TextAsset))).text;
		pairsDictionary = MJsonTools.hashtableFromJson(jsonString);
		ArrayList cardsArray = MJsonTools.GetKey<ArrayList>(pairsDictionary, "Cards");
		multiplierSprite = transform.Find("multiplier_sprite");
		// Stays hidden until an x2 or x4 pair is matched.
		multiplierSprite.gameObject.SetActive(false);
		// The shuffle consumes the parsed list and returns a new one, so the local is reassigned
		// to the shuffled copy.
		cardsArray = RandomList(cardsArray);
		this.cardsArray = new List<Card>();
		this.itemsArray = new List<Transform>();
		
		skulls = 0;
		int dx = 250;
		int dy = -250;
		// Keyboard/button navigation grid sized to the card layout; it stays disabled until every
		// card has entered.
		menu = Menu.Init(gameObject, pairsColumns, pairsRows, "Layer");

		for (int j = 0; j < pairsRows; j++) {
			for (int i = 0; i < pairsColumns; i++) {
				// Cards are laid out 250 units apart from the top left: i=0..4 gives x from -650
				// to 350 and j=0..3 gives y from 380 to -370, reading name j*5+i, so Cards needs
				// at least 20 entries.
				Card card = Card.Init(
					(string)cardsArray[j*pairsColumns+i],
					new Vector3(-650 + dx*i, 380 + dy*j, zPairsInactiveCard),
					false
				);
				card.gameObject.SetActive(false);
				card.transform.parent = transform;
				// The lambda captures this iteration's card, so each card routes its own transform
				// to Touch as a release.
				card.AddInputs(() => { Touch(false, card.transform); });
				this.cardsArray.Add(card);
				// The menu column is mirrored, so the card at i=0 sits in menu column 4.
				menu.Add(card, pairsColumns-(i+1), j);
				card.transform.SetZ(zPairsInactiveCard);

				if (card.name.Equals("Skull")) {
					skulls++;
				}
			}
		}

		menu.SetEnabled(false);
		remainingCards = this.cardsArray.Count;
		initialItemPosition = new Vector3(600, 400, zPairsUI);
		multiplierSpritePosition = new Vector3(640, 400, zPairsUI);
		transform.Find("item_label").SetText(StringResources.GetThis().GetString("Pairs_ItemsWon", "Items Won"));
		obtainedItems = new Hashtable();
		flippingCards = new List<Card>();
		flippedCards = new List<Card>();
		lives = pairsInitialLives;
		multiplier = pairsInitialMultiplier;
		itemsWon = 0;
		fallingCards = 0;
		status = Status.Starting;
		currentStep = 0;
		itemsProcessed = 0;

		// Balloon text is wrapped once here so the dialog coroutines can reuse it without
		// re-measuring.
		cachedText["Pairs_ManuelStart"] = TextUtilities.WrapText(Balloon.maxTextWidth, leftBalloon.textMesh, StringResources.GetThis().GetString("Pairs_ManuelStart"));
		cachedText["Pairs_ManuelFinish"] = TextUtilities.WrapText(Balloon.maxTextWidth, leftBalloon.textMesh, StringResources.GetThis().GetString("Pairs_ManuelFinish"));
		cachedText["Pairs_ManuelPerfect"] = TextUtilities.WrapText(
			Balloon.maxTextWidth,
			leftBalloon.textMesh,
			StringResources.GetThis().GetString("Pairs_ManuelPerfect")
		);
		cachedText["Pairs_ManuelSkulls"] = TextUtilities.WrapText(
			Balloon.maxTextWidth,
			leftBalloon.textMesh,
			StringResources.GetThis().GetString("Pairs_ManuelSkulls")
		);
		cachedText["Pairs_ManuelTokens"] = TextUtilities.WrapText(
			Balloon.maxTextWidth,
			leftBalloon.textMesh,
			StringResources.GetThis().GetString("Pairs_ManuelTokens")
		);
		
		// Layer-wide listeners pass the layer transform, which Touch uses only to advance dialog
		// or to focus the menu.
		InputManager.GetThis().AddTouchListener(gameObject, (touch, pos) => { Touch(touch, transform); });
		InputManager.GetThis().AddButtonListener(gameObject, (press) => { Touch(press, transform, "Button"); }, InputButtonListener.ButtonType.Shoot);
		StartCoroutine(FinishLoad());
	}
	
	private IEnumerator FinishLoad() {
		// The music clip is loaded before the black screen is shown, and it starts after a 0.15 s
		// pause, followed by step 0 of the sequence.
		AudioClip backgroundMusic = (AudioClip)Instantiate(Resources.Load("Sounds/OST/" + pairsDictionary.GetKey<string>("BackgroundMusic")));

		LoadingScreen.ShowBlackScreenInNode(true);
		yield return new WaitForSeconds(0.15f);
		
		AudioManager.PlayMusic(backgroundMusic, "Music", false);
		StartCoroutine(NextStep());
	}
	
	/// <summary>
	/// Moves elements one at a time from a random index into a new list until the input is empty,
	/// giving a uniform shuffle; the passed list is left empty.
	/// </summary>
	private ArrayList RandomList(ArrayList list) {
		ArrayList auxList = new ArrayList();
		
		while(list.Count != 0) {
			int randomValue = Random.Range(0, list.Count);
			auxList.Add(list[randomValue]);
			list.RemoveAt(randomValue);
		}
		return auxList;
	}
	
	// __inputs__

	private void Touch(bool touch, Transform element, string _type = "Touch") {
		// A press only stores the input type; actions happen on release, chosen by the current
		// status.
		if (!touch) {
			if (status == Status.Playing) {
				// In Playing only a transform carrying a Card starts a flip, so layer-wide taps do
				// nothing there.
				if (element.GetComponent<Card>() != null) {
					StartCoroutine(Flip(element.GetComponent<Card>()));
				}
			} else if (status == Status.WaitingTouch) {
				StartCoroutine(NextStep());
			} else if (status == Status.ResolvingEvent && type == "Button") {
				menu.Focus(element);
			}

		} else {
			type = _type;
		}
	}
	
	
	/// <summary>
	/// Steps advance in order: 0 from FinishLoad, 1, 3 and 4 from taps in WaitingTouch, and 2 from
	/// CardDidFall once every card has fallen. The counter is increased only after the yields
	/// inside a case finish, while status is ResolvingEvent so taps cannot start the same step
	/// again.
	/// </summary>
	private IEnumerator NextStep() {
		switch(currentStep) {
		case 0:
			// Preamble
			status = Status.Starting;
			StartCoroutine(ShowLeftFace());
			StartCoroutine(ShowLeftDialogStartA());
			break;

		case 1:
			// Start Game
			status = Status.ResolvingEvent;
			AudioManager.PlaySound(SFX_menu_dialogue_click, false, "SFX");
			yield return StartCoroutine(HideLeftDialog());
			yield return StartCoroutine(HideLeftFace());
			// CardsEnter switches the status to Playing right away, even before the cards finish
			// entering.
			CardsEnter();
			break;

		case 2:
			// End Game
			status = Status.ResolvingEvent;
			StartCoroutine(ShowLeftFace());
			StartCoroutine(ShowLeftDialogEndA());
			break;

		case 3:
			// Show Items
			status = Status.ResolvingEvent;
			AudioManager.PlaySound(SFX_menu_dialogue_click, false, "SFX");
			yield return StartCoroutine(HideLeftDialog());
			StartCoroutine(ShowLeftDialogEndB());
			break;
		
		case 4:
			// DidFinish
			status = Status.ResolvingEvent;
			AudioManager.PlaySound(SFX_menu_dialogue_click, false, "SFX");
			yield return StartCoroutine(HideLeftDialog());
			yield return StartCoroutine(HideLeftFace());
			DidEndGame();
			break;
		}
		currentStep++;
	}
	
	private void StartGame() {
		status = Status.Playing;
	}
	
	private IEnumerator Flip(Card card) {
		// Face-up or mid-flip cards are ignored, so a double tap cannot count one card twice.
		if (!card.faceUp && !card.flipping) {
			flippingCards.Add(card);
			card.Disable();
			// Input is blocked as soon as a skull or the second card of an attempt starts turning,
			// before its animation ends.
			if (card.name.Equals("Skull") || flippingCards.Count + flippedCards.Count == 2) {
				status = Status.ResolvingEvent;
			}
			
			yield return StartCoroutine(card.Flip());
			StartCoroutine(CardDidFlip(card));
		}
	}
	
	private IEnumerator CardDidFlip(Card card) {
		flippingCards.Remove(card);
		
		// A skull never joins flippedCards, so a single card already turned stays waiting for its
		// partner.
		if (card.name.Equals("Skull")) {
			AudioManager.PlaySound(SFX_menu_dialogue_fail, false, "SFX");
			yield return StartCoroutine(card.AnimateSkull());
			lives--;
			
			// With 1 starting life, the first skull leaves lives at 0 and play resumes; the second
			// makes it -1 and ends the game.
			if (lives < 0) {
				StartCoroutine(EndGame());
				
			} else {
				status = Status.Playing;
			}
		} else {
			flippedCards.Add(card);
			
			// The first card of an attempt stays highlighted until a second one turns up.
			if (flippedCards.Count == 1) {
				AudioManager.PlaySound(SFX_map_city_goto, false, "SFX");
				AudioManager.PlaySound(SFX_card_show, false, "SFX");

				card.AddFlipParticles();
				card.Activate();
			} else if (flippedCards.Count == 2) {
				foreach (Card flippedCard in flippedCards) {
					StartCoroutine(flippedCard.Deactivate());
				}
				string itemName = null;

				// A match is decided only by equal card names, so any two cards with the same name
				// form a pair.
				if (flippedCards[0].name.Equals(flippedCards[1].name)) {
					itemName = flippedCards[1].name;
				}

				if (itemName != null) {
					StartCoroutine(MatchedCards());
				} else {
					StartCoroutine(UnmatchedCards());
				}
			}
		}
	}
	
	private IEnumerator MatchedCards() {
		AudioManager.PlaySound(SFX_menu_dialogue_ok, false, "SFX");
		// Both cards share a name, so either one identifies the prize.
		ProcessItem(flippedCards[1]);

		foreach (Card flippedCard in flippedCards) {
			StartCoroutine(flippedCard.AnimateCorrect());
		}
		
		// pairsWrongDuration (0.6 s) is reused as the hold time for the correct animation before
		// the pair is dropped.
		yield return new WaitForSeconds(pairsWrongDuration);
		flippedCards.Clear();
		remainingCards -= 2;
		
		// Skulls are never matched, so when the count left equals the skull count the board is
		// cleared: with 4 skulls in 20 cards that happens after 8 matches.
		if (remainingCards == skulls) {
			StartCoroutine(EndGame());
		} else {
			status = Status.Playing;
		}
	}
	
	private IEnumerator UnmatchedCards() {
		AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
		
		foreach (Card flippedCard in flippedCards) {
			StartCoroutine(flippedCard.AnimateWrong());
		}
		
		yield return new WaitForSeconds(pairsWrongDuration);
		// UnflipCards sets status back to Playing as soon as the turn-back animations start, while
		// flippedCards is cleared 0.25 s later.
		UnflipCards();
		yield return new WaitForSeconds(0.25f);

		// Re-enables the two cards Flip disabled so they can be picked again.
		foreach (Card flippedCard in flippedCards) {
			flippedCard.Enable();
		}

		flippedCards.Clear();
	}
	
	private void UnflipCards() {
		foreach (Card flippedCard in flippedCards) {
			StartCoroutine(flippedCard.Flip());
		}
		
		UnmatchedCardsDidEnd();
	}
	
	private void UnmatchedCardsDidEnd() {
		status = Status.Playing;
	}
	
	private void ProcessItem(Card card) {
		itemsProcessed++;
		
		// The award fires on exactly the ninth processed pair, counting multiplier pairs too.
		if (itemsProcessed == 9) {
			PlayerData.GetThis().UnlockAward(13);
		}
		
		// Multiplier cards replace the current multiplier rather than stacking: matching x2 then
		// x4 leaves it at 4.
		if (card.name.Equals("x2")) {
			UpdateMultiplier(2);
		} else if (card.name.Equals("x4")) {
			UpdateMultiplier(4);
		} else {
			AddItem(card);
		}
	}
	
	// Adding new items to the game
	private void AddItem(Card card) {
		// An absent key returns null here, which marks the first pair of this item.
		Hashtable itemDictionary = obtainedItems.GetKey<Hashtable>(card.name);
		
		if (itemDictionary == null) { // First obtain for this item
			itemDictionary = new Hashtable();

			// Only these three items carry a gold value; other names leave GoldAmount unset and
			// their value display stays off.
			switch(card.name) {
			case "Chococoin":
				itemDictionary["GoldAmount"] = ShopLayer.GetThis().chococoinGoldAmount;
				break;
			case "MoneyBag":
				itemDictionary["GoldAmount"] = ShopLayer.GetThis().moneybagGoldAmount;
				break;
			case "Diamond":
				itemDictionary["GoldAmount"] = ShopLayer.GetThis().diamondGoldAmount;
				break;
			}

			GameObject singleItem = CacheManager.GetThis().GetFromCache("item_pairs", "objects");
			singleItem.transform.parent = transform;
			// Rows stack 100 units down from y=400 by how many distinct items exist: the third new
			// item lands at y=200.
			singleItem.transform.localPosition = new Vector3(
				initialItemPosition.x, 
				initialItemPosition.y - distanceItems * obtainedItems.Count, 
				0f
			);
			singleItem.name = singleItem.name + "_" + card.name;

			itemDictionary["Sprite"] = singleItem.transform.Find("image");
			itemDictionary["Colorblind"] = Colorblind.Init(((Transform)itemDictionary["Sprite"]).transform);
			itemDictionary["Label"] = singleItem.transform.Find("text");
			itemDictionary["Value"] = singleItem.transform.Find("value");
			((Transform)itemDictionary["Colorblind"]).gameObject.SetActive(PlayerData.GetThis().colorBlindActivated);
			((Transform)itemDictionary["Colorblind"]).localPosition = new Vector3(-55, 0, -1);
			// The sprite is hidden at this point and revealed by ScaleUpItem.
			itemPosition = AddItemAtPosition(itemPosition, itemDictionary, card.itemSpriteFrame, card.name);
			((Transform)itemDictionary["Label"]).SetText("x 1");
			itemDictionary["Quantity"] = 1;
			obtainedItems[card.name] = itemDictionary;
			StartCoroutine(ScaleUpItem(itemDictionary, false));
		} else { // Item is already on screen, update it
			// A repeat pair only bumps the quantity label, after a delay inside ScaleUpItem.
			StartCoroutine(ScaleUpItem(itemDictionary, true));
		}

		// The multiplier badge slides down to stay under the last item row.
		UpdateMultiplierPosition(true);
	}
	
	// Increasing quantity for an already obtained item 
	private void UpdateItemLabel(Hashtable itemDictionary) {
		// Adds exactly one per call; EndGame later reads this Quantity to grant the items.
		int previousQuantity = itemDictionary.GetInt("Quantity");
		int quantity = previousQuantity + 1;
		((Transform)itemDictionary["Label"]).SetText("x " + quantity);
		itemDictionary["Quantity"] = quantity;
	}
	
	private void UpdateMultiplier(int multiplier) {
		multiplierSprite.gameObject.SetActive(true);
		// Only 2 and 4 map to a sprite.
		this.multiplier = multiplier;
		Sprite spriteFrame = null;

		if (multiplier == 2) {
			spriteFrame = itemx2;
		} else if (multiplier == 4) {
			spriteFrame = itemx4;
		}

		if (multiplierSprite != null) {
			StartCoroutine(ScaleUpMultiplier(multiplierSprite, spriteFrame));
		} else {
			multiplierSprite.GetComponent<SpriteRenderer>().sprite = spriteFrame;
			StartCoroutine(ScaleUpMultiplier(multiplierSprite, null));
		}

		UpdateMultiplierPosition(false);
	}

	// Adding an item at a specific place in the screen
	private Vector3 AddItemAtPosition(Vector3 itemPosition, Hashtable itemDictionary, Sprite itemSprite, string cardName) {
		((Transform)itemDictionary["Sprite"]).GetComponent<SpriteRenderer>().sprite = itemSprite;

		if (PlayerData.GetThis().colorBlindActivated) {
			// Rebuilds the colorblind marker so it carries this card's name.
			itemDictionary["Colorblind"] = Colorblind.Init(
				((Transform)itemDictionary["Colorblind"]).parent, 
				cardName
			);
		}

		itemsArray.Add((Transform)itemDictionary["Sprite"]);
		int goldAmount = itemDictionary.GetInt("GoldAmount");
		((Transform)itemDictionary["Value"]).gameObject.SetActive(false);
		
		// The value display is filled here but stays hidden until the ending pulse turns it on.
		if (goldAmount != 0) {
			((Transform)itemDictionary["Value"]).GetComponent<Numbers>().SetValue(
				goldAmount,
				true
			);
		}

		return itemPosition;
	}
	
	// Animating the item
	private IEnumerator ScaleUpItem(Hashtable itemDictionary, bool update = false) {
		Transform sprite = itemDictionary.GetKey<Transform>("Sprite");
		
		// A new row starts invisible at scale 0, grows to 1 over 1.4 s, starts fading in after
		// 0.63 s over 0.14 s, and shows particles 0.07 s later.
		if (!update) {
			StartCoroutine(FadeTo.GetThis().Run(sprite, 0f, 0f));
			sprite.localScale = new Vector3(0, 0, 1);
			StartCoroutine(ScaleTo.GetThis().Run(sprite, pairsItemsScaleDuration, 1f));
			yield return new WaitForSeconds(0.45f * pairsItemsScaleDuration);
			StartCoroutine(FadeTo.GetThis().Run(sprite, 0.1f * pairsItemsScaleDuration, 1f));
			yield return new WaitForSeconds(0.05f * pairsItemsScaleDuration);
			AddItemParticles(sprite.position);
		} else {
			// A repeat waits 0.7 s, half the scale duration, before raising the count, so the
			// label changes in step with the particles.
			yield return new WaitForSeconds(0.5f * pairsItemsScaleDuration);
			
			if (itemDictionary != null) {
				UpdateItemLabel(itemDictionary);
				AddItemParticles(sprite.position);
			}

			StartCoroutine(ScaleTo.GetThis().Run(sprite, pairsItemsScaleDuration, 1f));
		}
	}
	
	private void UpdateLabel(Hashtable itemDictionary) {
		int previousQuantity = itemDictionary.GetInt("Quantity");
		int quantity = previousQuantity + 1;
		((Transform)itemDictionary["Label"]).SetText("x " + quantity);
		itemDictionary["Quantity"] = quantity;
	}
	
	/// <summary>
	/// With a new frame the badge first fades and shrinks out over 0.28 s each, swaps the frame and
	/// then reveals like a new item row; without one it only replays the reveal.
	/// </summary>
	private IEnumerator ScaleUpMultiplier(Transform spriteItem, Sprite spriteFrame) {
		if (spriteFrame != null) {
			yield return StartCoroutine(FadeTo.GetThis().Run(spriteItem, 0.2f * pairsItemsScaleDuration, 0f));
			yield return StartCoroutine(ScaleTo.GetThis().Run(spriteItem, 0.2f * pairsItemsScaleDuration, 0f));
			spriteItem.GetComponent<SpriteRenderer>().sprite = spriteFrame;
			StartCoroutine(FadeTo.GetThis().Run(spriteItem, 0f, 0f));
			StartCoroutine(ScaleTo.GetThis().Run(spriteItem, 0f, 0f));
			yield return new WaitForSeconds(0.45f * pairsItemsScaleDuration);
			StartCoroutine(FadeTo.GetThis().Run(spriteItem, 0.1f * pairsItemsScaleDuration, 1f));
			yield return new WaitForSeconds(0.05f * pairsItemsScaleDuration);
			AddItemParticles(spriteItem.position);
			StartCoroutine(ScaleTo.GetThis().Run(spriteItem, pairsItemsScaleDuration, 1f));
		} else {
			StartCoroutine(FadeTo.GetThis().Run(spriteItem, 0f, 0f));
			StartCoroutine(ScaleTo.GetThis().Run(spriteItem, 0f, 0f));
			yield return new WaitForSeconds(0.45f * pairsItemsScaleDuration);
			StartCoroutine(FadeTo.GetThis().Run(spriteItem, 0.1f * pairsItemsScaleDuration, 1f));
			yield return new WaitForSeconds(0.05f * pairsItemsScaleDuration);
			AddItemParticles(spriteItem.position);
			StartCoroutine(ScaleTo.GetThis().Run(spriteItem, pairsItemsScaleDuration, 1f));
		}
	}

	private void AddItemParticles(Vector3 position) {
		// Particles come from the shared cache and are placed at the item's z layer, then
		// destroyed after 1 s.
		GameObject itemParticles = CacheManager.GetThis().GetFromCache("pairs_item", "particles");
		itemParticles.transform.parent = transform;
		itemParticles.transform.position = position;
		itemParticles.transform.SetZ(zPairsParticles);
		DelayDestroy.Run(itemParticles, 1f);
		AudioManager.PlaySound(SFX_nice_text_2, false, "SFX");
	}

	private void UpdateMultiplierPosition(bool animated) {
		// The badge sits 105 units down per distinct item from y=400: with 2 items it is at y=190.
		Vector3 updatedPosition = new Vector3(
			multiplierSpritePosition.x, 
			multiplierSpritePosition.y - (distanceMulti-20) * obtainedItems.Count, 
			multiplierSpritePosition.z
		);

		if (animated) {
			// The animated move takes 0.42 s (0.3 times 1.4).
			StartCoroutine(
				MoveTo.Run(
					multiplierSprite, 
					0.3f * pairsItemsScaleDuration, 
					updatedPosition,
					MoveTo.Movement.Lineal
				)
			);
		} else {
			multiplierSprite.position = updatedPosition;
		}
	}
	
	/// <summary>
	/// Ending pulse for one item row: it shows the gold value, scales to 1.25 over 0.14 s, plays
	/// the count sound and scales back to 1.
	/// </summary>
	private IEnumerator ScaleUpItem(Hashtable item) {
		Transform sprite = (Transform)item["Sprite"];
		if (sprite != null) {
			CityAura.Init(
				sprite.position,
				1.0f,
				1.0f
			);
			((Transform)item["Value"]).gameObject.SetActive(true);
			yield return StartCoroutine(
				ScaleTo.GetThis().Run(sprite, pairsItemsScaleEndingDuration * pairsItemsScaleDuration, pairsItemsScaleUpdate)
			);
			AudioManager.PlaySound(SFX_win_count, false, "SFX");
			yield return StartCoroutine(ScaleTo.GetThis().Run(sprite, pairsItemsScaleEndingDuration * pairsItemsScaleDuration, 1f));
		}
	}
	
	private IEnumerator ScaleUpItem(Transform sprite) {
		// Skips the pulse while no multiplier frame has been set.
		if (sprite.GetComponent<SpriteRenderer>().sprite != null) {
			CityAura.Init(
				sprite.position,
				1.0f,
				1.0f
			);
			yield return StartCoroutine(
				ScaleTo.GetThis().Run(sprite, pairsItemsScaleEndingDuration * pairsItemsScaleDuration, pairsItemsScaleUpdate)
			);
			AudioManager.PlaySound(SFX_win_count, false, "SFX");
			yield return StartCoroutine(ScaleTo.GetThis().Run(sprite, pairsItemsScaleEndingDuration * pairsItemsScaleDuration, 1f));
		}
	}
	
	/// <summary>
	/// Items pulse one by one 0.3 s apart in the Hashtable's enumeration order, which need not
	/// match the order they were won; the multiplier badge pulses last after 0.42 s more.
	/// </summary>
	private IEnumerator ScaleUpAllItems() {
		foreach (DictionaryEntry item in obtainedItems) {
			yield return new WaitForSeconds(pairsItemsScaleEndingInterItemDelay);
			StartCoroutine(ScaleUpItem(item.Value as Hashtable));
		}
		
		yield return new WaitForSeconds(pairsItemsScaleEndingInterItemDelay * pairsItemsScaleDuration);
		yield return StartCoroutine(ScaleUpItem(multiplierSprite));
	}
	
	private IEnumerator EndGame() {
		foreach (Card card in cardsArray) {
			card.StopFloat();
		}
		
		status = Status.Ending;
		
		int quantity = 0;
		// Each pass grants every item's quantity once, so the multiplier repeats the whole set: 2
		// Diamonds with a x4 multiplier make 8 grants and add 8 to itemsWon.
		for (int it = 0; it < multiplier; it++) {
			foreach (DictionaryEntry itemEntry in obtainedItems) {
				// The multiplier variable is set by UpdateMultiplier when an x2 or x4 pair is
				// matched, and stays at pairsInitialMultiplier otherwise.
				quantity = (itemEntry.Value as Hashtable).GetInt("Quantity");
				for (int jt = 0; jt < quantity; jt++) {
					// Item IDs for the shop are the card name with "00" appended.
					ShopLayer.ProcessItem((string)itemEntry.Key + "00", true);
					itemsWon++;
				}
			}
		}
		
		// Clears the highlight of a lone face-up card left when the game ended mid-attempt.
		foreach (Card card in flippedCards) {
			StartCoroutine(card.Deactivate());
			card.ScaleBack();
		}
		
		// Waits half of pairsActiveDuration (0.5 s) so the deactivation can play before the cards
		// move.
		yield return new WaitForSeconds(pairsActiveDuration / 2);
		StartCoroutine(EndingSequence());
	}
	
	private IEnumerator EndingSequence() {
		menu.SetEnabled(false);
		foreach (Card card in cardsArray) {
			card.StopFloat();
		}
		
		// lives at 0 or above means the board was cleared: the hidden skulls are revealed and
		// removed one by one before the rest fall. Otherwise every face-down card is shown and
		// face-up skulls fall later.
		if (lives >= 0) {
			yield return new WaitForSeconds(0.6f);
			yield return StartCoroutine(ShowAndDisappearSkulls());
			CardsFallDelayingSkulls(false);
		} else {
			yield return StartCoroutine(ShowCards());
			CardsFallDelayingSkulls(true);
		}
	}
	
	private IEnumerator DoCardEnterAnimation(Card card) {
		// Each card enters after a random delay of 0 to 0.99 s in 0.01 s steps.
		float delay = Random.Range(0, 100) / 100.0f;
		
		yield return new WaitForSeconds(delay);
		card.gameObject.SetActive(true);
		AudioManager.PlaySound(SFX_card_fall, false, "SFX");
		card.gameObject.GetComponent<Animator>().Play("enter");
		yield return new WaitForSeconds(pairsEnterDuration);
		CardDidEnter();
		card.StartFloat();
		// Touch input for the card is only added once it has landed.
		InputManager.GetThis().AddTouchListener(card.gameObject, (t, p) => { Touch(t, card.transform); });
    }
	
	private void CardsEnter() {
		StartGame();
		// The counter is refilled to the card count (20), and CardDidEnter counts it down.
		fallingCards = 0;

		foreach (Card card in cardsArray) {
			fallingCards++;
			StartCoroutine(DoCardEnterAnimation(card));
		}
	}
	
	private void CardDidEnter() {
		fallingCards--;
		
		// The menu turns on only when the last card has landed.
		if (fallingCards == 0) {
			menu.SetEnabled(true);
		}
	}
	
	private IEnumerator ShowCards() {
		AudioManager.PlaySound(SFX_warlock_move, false, "SFX");

		foreach (Card card in cardsArray) {
			// Only cards whose back is still shown and that are face down get turned, so removed
			// or matched cards are left alone.
			if (card.backSpriteFrame.gameObject.activeSelf && !card.faceUp) {
				StartCoroutine(card.Flip(true, true, false));
			}
		}
		
		yield return new WaitForSeconds(pairsFallSkullDelay);
	}

	private IEnumerator ShowAndDisappearSkulls () {
		foreach (Card card in cardsArray) {
			if(card.name.Equals ("Skull")) {

				if(!card.faceUp) {
					// Skulls are handled one at a time because each flip and disappearance is
					// awaited before moving to the next.
					yield return StartCoroutine(card.Flip(true));
					yield return StartCoroutine(card.Disappear());
				} else {
					yield return StartCoroutine(card.Disappear());
				}

			}
		}
	}
	
	private void CardsFallDelayingSkulls(bool delaySkulls) {
		fallingCards = 0;

		foreach (Card card in cardsArray) {
			fallingCards++;
			float delay = Random.Range(0, 100) / 100.0f;
			// Only in the losing path do face-up skulls wait an extra 1.5 s, so they fall after
			// the other cards.
			if (delaySkulls && card.name.Equals ("Skull") && card.faceUp) {
				delay += pairsFallSkullDelay;
			}
			StartCoroutine(DoCardExitAnimation(card, delay));
		}
	}
	
	private IEnumerator DoCardExitAnimation(Card card, float delay) {
		Vector3 actualPosition = card.transform.position;
		
		yield return new WaitForSeconds(delay);
		AudioManager.PlaySound(SFX_card_fall, false, "SFX");
		card.gameObject.GetComponent<Animator>().Play("exit");
		yield return new WaitForSeconds(pairsEnterDuration);
		CardDidFall();
		// Each card object is removed after its exit plays, so the grid cannot be reused after
		// this.
		DelayDestroy.Run(card.gameObject);
	}
	
	private void CardDidFall() {
		fallingCards--;
		
		// The last card to fall starts step 2, the ending dialog.
		if (fallingCards == 0) {
			StartCoroutine(NextStep());
		}
	}
	
	// Dialog Options
	private IEnumerator ShowLeftDialogStartA() {	
		SetLeftDialogString(cachedText["Pairs_ManuelStart"] as string);
		yield return StartCoroutine(ShowLeftDialog());
		// Taps advance to step 1 only after the balloon is fully shown.
		status = Status.WaitingTouch;
	}

	// Dialog Options
	private IEnumerator ShowLeftDialogEndA() {
		string text = null;
		
		// itemsWon counts only granted items, so a game where only multiplier pairs were matched
		// still gets the skulls text.
		if (itemsWon > 0) {
			if (lives < 0) {
				text = cachedText["Pairs_ManuelFinish"] as string;
			} else {
				text = cachedText["Pairs_ManuelPerfect"] as string;
			}
		} else {
			text = cachedText["Pairs_ManuelSkulls"] as string;
		}


		SetLeftDialogString(text);
		yield return StartCoroutine(ShowLeftDialog());
		yield return new WaitForSeconds(pairsItemsScaleEndingInitialDelay);
		
		// The tally pulse plays only if something was granted, and taps are accepted only after it
		// ends.
		if (itemsWon > 0) {
			yield return StartCoroutine(ScaleUpAllItems());
		}
		status = Status.WaitingTouch;
	}

	// Dialog Options
	private IEnumerator ShowLeftDialogEndB() {
		// The balloon is hidden again before the tokens text is shown, which is one hide after the
		// one NextStep step 3 already awaited.
		yield return StartCoroutine(HideLeftDialog());
		SetLeftDialogString(cachedText["Pairs_ManuelTokens"] as string);
		yield return StartCoroutine(ShowLeftDialog());
		status = Status.WaitingTouch;
	}

	private void DidEndGame() {
		status = Status.DidEnd;
		// The medal, the Complete status and the save all happen before the scene change, so the
		// next scene reads the updated player data.
		PlayerData.GetThis().incrementMedalForCurrentCity();
		PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.Complete;
		PlayerData.GetThis().SaveSharedPlayerData();
		SceneManager.GetThis().ChangeLayer("RunGameCompleteScene");
	}
}
