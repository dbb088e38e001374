/*
 * Runs a scripted piñata bonus round: an opening dialog, a piñata that breaks on the third hit, a
 * spread of prize sprites the player collects one by one, and a closing dialog before the
 * completion scene. InitComponent reads the config name and city from the player's current stage
 * string. It rolls all prizes at once through CalculateItems, Roll and AddItem, and builds one
 * sprite per prize in the index-aligned lists items and itemSprites. Touch and button input drive
 * the NextStep coroutine, whose currentStep counter and the shared status value decide which input
 * is accepted. Collection runs through GetItem, and DidGetItem counts prizes down so that the last
 * one moves on to the ending dialog and DidEndGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Status = PairsLayer.Status;

public class PinyataLayer : ManuelLayer 
{
	//SONIDOS
	public AudioClip SFX_bg_pinata_mode;
	public AudioClip SFX_menu_dialogue_click;
	public AudioClip SFX_pinata_hit1;
	public AudioClip SFX_pinata_hit2;
	public AudioClip SFX_pinata_open;
	public AudioClip SFX_diamond_get;
	public AudioClip SFX_menu_dialogue_ok;
	public AudioClip SFX_shop_buy;
	public AudioClip SFX_coin_get;

	/// <summary>
	/// Dialog strings wrapped to the balloon width, keyed by their string-resource key; they are
	/// filled once in InitComponent so that showing a dialog does not wrap the text again.
	/// </summary>
	Hashtable cachedText = new Hashtable();

	/// <summary>
	/// Used as the duration of both the move and the scale toward a counter in GetItem, so both
	/// tweens end together.
	/// </summary>
	float treasureMoveToCounterDuration = 0.2f;

	float pinyataStarMovementX = -15f;
	float pinyataStarMovementXDuration = 7.5f;
	float pinyataStarMovementY = 15f;
	float pinyataStarMovementYDuration = 7f;
	float pinyataStarRotationAngle = 10f;
	float pinyataStarRotationDuration = 7.2f;

	float pinyataMovementX = -15f;
	float pinyataMovementXDuration = 1.5f;
	float pinyataMovementY = 15f;
	float pinyataMovementYDuration = 1f;
	float pinyataRotationAngle = 10f;
	float pinyataRotationDuration = 1.2f;

	float pinyataItemMovementX = -8f;
	float pinyataItemMovementXDuration = 0.5f;
	float pinyataItemMovementY = 8f;
	float pinyataItemMovementYDuration = 0.5f;
	float pinyataItemRotationAngle = 4f;
	float pinyataItemRotationDuration = 0.7f;

	float pinyataDropOutRadius = 260f;
	float pinyataDropOutDuration = 0.5f;

	float pinyataItemFadeDuration = 0.1f;

	/// <summary>
	/// Cooldown in seconds for the random-pick button. Update counts it down, and PickRandomItem
	/// needs it below zero and then resets it to 0.2.
	/// </summary>
	float pausetime = 0.2f;

	//VARIABLES
	string cityName;
	/// <summary>
	/// True until the first dropped prize lands in DropOut; Touch ignores item picks while it is
	/// set.
	/// </summary>
	bool blocked;
	string pinyataBasename;
	String pinyataPlist;
	/// <summary>
	/// items and itemSprites are index-aligned: entry i of each describes the same prize, and
	/// GetItem removes both entries together.
	/// </summary>
	List<ShopItem> items;
	List<Transform> itemSprites;
	CandyCounter candyCounter;
	CoinCounter goldCounter;
	CoinCounter tokenCounter;
	Transform pinyata;
	/// <summary>
	/// Shared state that gates input: Touch, PickRandomItem and GetItem(bool) each act only in
	/// certain states.
	/// </summary>
	Status status;
	/// <summary>
	/// Index of the NextStep stage just run; it starts at -1 so the first NextStep runs stage 0.
	/// </summary>
	int currentStep;
	/// <summary>
	/// Number of hits taken so far: 0 and 1 swap the damage frame, and 2 breaks the piñata.
	/// </summary>
	int pinyataState;
	/// <summary>
	/// Prizes not yet collected; DidGetItem moves on to the ending when this reaches zero.
	/// </summary>
	int spritesCount;
	public void InitComponent()
	{
		Init();
		cachedText = new Hashtable();

		PlayerData.GetThis().SaveSharedPlayerData(true);

		// The stage string is expected as "<config>_<city>", so index 1 needs at least one
		// underscore. It is cleared afterwards so a later scene does not read it again.
		String[] currentStage = PlayerData.GetThis().currentCityStage.Split('_');
		pinyataPlist = currentStage[0];
		cityName = currentStage[1];
		PlayerData.GetThis().currentCityStage = string.Empty;

		blocked = true;

		cachedText["Pinata_ManuelStart"] = TextUtilities.WrapText(Balloon.maxTextWidth, leftBalloon.textMesh, StringResources.GetThis().GetString("Pinata_ManuelStart"));
		cachedText["Pinata_ManuelFinish"] = TextUtilities.WrapText(Balloon.maxTextWidth, leftBalloon.textMesh, StringResources.GetThis().GetString("Pinata_ManuelFinish"));

		// The basename chooses the sprite set whose _01 to _03 frames are loaded below and in
		// HitPinyata, and "pinyata02" also counts the break as large there.
		if (pinyataPlist.StartsWith("pinyata03"))
		{
			pinyataBasename = "pinyata01";
		}
		else if (pinyataPlist.StartsWith("pinyata05") || pinyataPlist.Equals("pinyata_test"))
		{
			pinyataBasename = "pinyata02";
		}

		pinyata = transform.Find("pinyata");
		pinyata.gameObject.SetActive(false);

		// Eight child objects named pinyata_star_0 to pinyata_star_7 must exist; each starts its
		// own floating loop.
		for (int i = 0; i < 8; i++)
		{
			StartCoroutine(Floating.GetThis().Run(transform.Find("pinyata_star_" + i), 0.2f, 10f, 5f));
		}

		// The candy counter is taken from the cache, faded to alpha 0 at once and deactivated;
		// HitPinyata shows it when the piñata breaks.
		GameObject shopCounterInstance = CacheManager.GetThis().GetFromCache("shop_candy_counter", "shop");
		shopCounterInstance.transform.parent = transform;
		PositionUtilities.SetZ(shopCounterInstance.transform, -26f, true);
		candyCounter = shopCounterInstance.GetComponent<CandyCounter>().InitCandyCounter();
		StartCoroutine(FadeTo.GetThis().Run(candyCounter.transform, 0f, 0f));
		shopCounterInstance.SetActive(false);

		items = new List<ShopItem>();
		itemSprites = new List<Transform>();

		pinyata.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/pinyata/" + pinyataBasename + "_01", typeof(Sprite)) as Sprite;

		// The gold and token counters sit at the same spot and start invisible. DropOut activates
		// both, and GetItem fades one out before showing the other.
		goldCounter = CoinCounter.Init(0f, false, false);
		goldCounter.gameObject.SetActive(false);
		goldCounter.autoHide = true;
		goldCounter.transform.parent = transform;
		goldCounter.transform.localPosition = new Vector3(-880f, -470f, zPairsGoldCounter);
		goldCounter.UpdateLabel(PlayerData.GetThis().gold);
		StartCoroutine(FadeTo.GetThis().Run(goldCounter.transform, 0f, 0f));

		tokenCounter = CoinCounter.Init(0f, true, false);
		tokenCounter.gameObject.SetActive(false);
		tokenCounter.name = "token_counter";
		tokenCounter.autoHide = true;
		tokenCounter.transform.parent = transform;
		tokenCounter.transform.localPosition = new Vector3(-880f, -470f, zPairsTokenCounter);
		StartCoroutine(FadeTo.GetThis().Run(tokenCounter.transform, 0f, 0f));

		status = Status.Starting;

		// Must come after the lists are created above, because CalculateShopItems fills items and
		// itemSprites and sets spritesCount.
		CalculateItems();

		currentStep = -1;
		pinyataState = 0;

		// Started by name so that StopCoroutine("NextStep") can reach it; Unity only stops
		// coroutines by name when they were started with a string.
		StartCoroutine("NextStep");

		CacheManager.GetThis().AddToCache("PopupItem", "shop", 1);
		CacheManager.GetThis().AddToCache("menu_button_aura", "objects", 1);

		// Touches on the layer itself pass the layer's own transform, which Touch treats as a tap
		// to continue rather than an item pick.
		InputManager.GetThis().AddTouchListener(gameObject, delegate(bool touch, Vector2 pos)
		{
			Touch(touch, transform);
		});

		InputManager.GetThis().AddButtonListener(gameObject, delegate(bool press)
		{
			Touch(press, transform);
		}, InputButtonListener.ButtonType.Shoot);

		StartCoroutine(FinishLoad());
	}

	IEnumerator FinishLoad()
	{
		// The black screen fades over 0.15 s, and the music starts after the same wait.
		LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);
		yield return new WaitForSeconds(0.15f);

		AudioManager.PlayMusic(SFX_bg_pinata_mode, "Music");
	}

	/// <summary>
	/// Acts only on release (touch false). element is either the layer transform or one prize
	/// sprite.
	/// </summary>
	void Touch(bool touch, Transform element)
	{
		if (touch)
		{
			return;
		}

		// Item picks need PickingItems, a prize sprite and a cleared blocked flag; taps on the
		// layer during picking do nothing.
		if (status == Status.PickingItems && element != transform && !blocked)
		{
			StartCoroutine(GetItem(element));
		}
		else if (status == Status.Playing || status == Status.WaitingTouch)
		{
			if (element == transform)
			{
				StartCoroutine("NextStep");
			}
		}
	}

	/// <summary>
	/// Each call runs one stage. 0 shows the start dialog, 1 drops the piñata in, 2 to 4 are the
	/// three hits, 5 shows the finish dialog and 6 ends the game. Later calls match no case and do
	/// nothing.
	/// </summary>
	IEnumerator NextStep()
	{
		// Stops NextStep coroutines that were started by name while items are being picked.
		if (status == Status.PickingItems)
		{
			//No se pueden hacer clicks en items mientras se avanza en el tutorial, lo obvio.
			StopCoroutine("NextStep");
		}

		currentStep++;
		switch (currentStep)
		{
		case 0:
			status = Status.Starting;
			yield return StartCoroutine(ShowLeftFace());
			yield return StartCoroutine(ShowLeftDialogStartA());
			break;
		case 1:
			status = Status.ResolvingEvent;
			AudioManager.PlaySound(SFX_menu_dialogue_click);
			yield return StartCoroutine(HideLeftDialog());
			yield return StartCoroutine(HideLeftFace());
			yield return StartCoroutine(ShowPinyata());

			break;
		// Hits are started without waiting, so NextStep returns at once. Status stays Playing
		// through the first two hits, and each released tap lands the next hit.
		case 2:
			StartCoroutine(HitPinyata());
			break;
		case 3:
			StartCoroutine(HitPinyata());
			break;
		case 4:
			StartCoroutine(HitPinyata());
			break;
		// Stage 5 is reached only through DidGetItem, after the last prize is collected.
		case 5:
			yield return StartCoroutine(ShowLeftFace());
			yield return StartCoroutine(ShowLeftDialogEndA());
			break;
		// Stage 6 follows a tap once ShowLeftDialogEndA has set WaitingTouch.
		case 6:
			AudioManager.PlaySound(SFX_menu_dialogue_click);
			yield return StartCoroutine(HideLeftDialog());
			yield return StartCoroutine(HideLeftFace());
			DidEndGame();
			break;
		}
	}

	IEnumerator ShowPinyata()
	{
		// The piñata is lifted 1000 units and then moved down by the same amount, so it ends where
		// it was placed.
		pinyata.position = new Vector3(pinyata.position.x, pinyata.position.y + 1000f, pinyata.position.z);
		pinyata.gameObject.SetActive(true);
		yield return new WaitForSeconds(pairsFallDuration * 0f);
		AudioManager.PlaySound(SFX_card_fall);
		yield return StartCoroutine(MoveBy.Run(pinyata, pairsEnterDuration, new Vector3(0f, -1000f, 0f)));
		// Playing lets Touch forward taps to NextStep, which lands the hits.
		status = Status.Playing;
		StartCoroutine(Floating.GetThis().Run(pinyata, 0.2f, 10f, 5f));
	}

	/// <summary>
	/// Hits 0 and 1 only swap the damage frame. Hit 2 breaks the piñata, records it and releases
	/// the prizes.
	/// </summary>
	IEnumerator HitPinyata()
	{
		switch (pinyataState)
		{
		case 0:
			AudioManager.PlaySound(SFX_pinata_hit1);
			HitPinyata(pinyataBasename + "_02");
			break;
		case 1:
			AudioManager.PlaySound(SFX_pinata_hit2);
			HitPinyata(pinyataBasename + "_03");
			break;
		case 2:
			AudioManager.PlaySound(SFX_pinata_open);
			// Set before the first yield, so taps during the break and white flash are ignored by
			// Touch.
			status = Status.ResolvingEvent;
			HitPinyata(null);

			bool isSmall = true;
			if (pinyataBasename.Equals("pinyata02"))
			{
				isSmall = false;
			}
			PlayerData.GetThis().AddBrokenPinyataForSmall(isSmall);

			yield return StartCoroutine(WhiteScreen());
			yield return new WaitForSeconds(0.02f);
			// Items can be picked from here on, but blocked stays true until the first DropOut
			// finishes.
			status = Status.PickingItems;

			StartCoroutine(Utils.GetThis().Show(candyCounter.transform, true, true, 0.3f));
			AddItems(pinyata.position);
			break;
		}
		// In case 2 this runs only after the white screen and the wait have finished.
		pinyataState++;
	}

	/// <summary>
	/// A non-empty frame plays a hit effect and swaps the sprite. Null or empty breaks the piñata:
	/// it plays two explosion effects and hides it.
	/// </summary>
	void HitPinyata(string frame)
	{
		ShakeScreen(2f);
		if (!string.IsNullOrEmpty(frame))
		{
			GameObject fromCache = CacheManager.GetThis().GetFromCache("pinyata_hit", "particles");
			fromCache.transform.parent = pinyata;
			fromCache.transform.localPosition = new Vector3(pinyata.position.x, pinyata.position.y, zPairsPinyata);
			DelayDestroy.Run(fromCache, 3f);
			pinyata.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/pinyata/" + frame, typeof(Sprite)) as Sprite;
		}
		else
		{
			GameObject fromCache = CacheManager.GetThis().GetFromCache("pinyata_explode", "particles");
			fromCache.transform.parent = pinyata;
			fromCache.transform.localPosition = new Vector3(pinyata.position.x, pinyata.position.y, zPairsPinyata);
			DelayDestroy.Run(fromCache, 3f);

			GameObject explosionCache = CacheManager.GetThis().GetFromCache("pinyata_explosion", "particles");
			explosionCache.transform.position = new Vector3(pinyata.position.x, pinyata.position.y, zPairsPinyata);
			DelayDestroy.Run(explosionCache, 3f);
			pinyata.gameObject.SetActive(false);
		}

		// The aura still uses the piñata's position even after it has been hidden.
		CityAura aura = CityAura.Init(pinyata.position, 7f, 1f);
		PositionUtilities.SetZ(aura.transform, zPairsAuras);
	}

	void CalculateItems()
	{
		List<string> itemNameArray = new List<string>();
		// The config asset name is the first part of the stage string. Its SuperGroups table maps
		// each group to a Probability, an optional MaxAmount and nested Groups of Items.
		Hashtable jsonHashTable = MiniJSON.jsonDecode((Resources.Load("data/Configuration/" + pinyataPlist) as TextAsset).text) as Hashtable;

		// A missing ItemNumber gives zero prizes, so both loops below are skipped.
		int numberOfItems = MJsonTools.GetInt(jsonHashTable, "ItemNumber", 0);

		Hashtable groups = MJsonTools.GetKey<Hashtable>(jsonHashTable, "SuperGroups");

		//Si los items son 5, el último item es el treasure de uncommon. Asignarlo como cualquier otro no es lo correcto, ya que su drop chance es mayor.
		if (numberOfItems == 5)
		{
			// With exactly five prizes, one slot is filled first from the Uncommon group's
			// Ingredients, chosen uniformly among the items the player does not own yet.
			Hashtable uncommonTreasureDictionary = ((groups["Uncommon"] as Hashtable)["Groups"] as Hashtable)["Ingredients"] as Hashtable;
			ArrayList uncommonTreasureItemArray = MJsonTools.GetKey<ArrayList>(uncommonTreasureDictionary, "Items");

			List<string> uncommonTreasureItemList = new List<string>();
			foreach (string item in uncommonTreasureItemArray)
			{
				uncommonTreasureItemList.Add(item);
			}

			// Walks backward so that RemoveAt does not shift entries that are still to be checked.
			for (int j = uncommonTreasureItemList.Count - 1; j >= 0; j--)
			{
				if(PlayerData.GetThis().BoughtItem(uncommonTreasureItemList[j])){
					uncommonTreasureItemList.RemoveAt(j);
				}
			}
			if(uncommonTreasureItemList.Count > 0){
				int index = UnityEngine.Random.Range(0, uncommonTreasureItemList.Count);
				AddItem(uncommonTreasureItemList[index], itemNameArray);
				numberOfItems--;
			} else {
				// When every uncommon treasure is already owned, the treasure group is removed and
				// the remaining uncommon groups are rescaled to sum to 1, then one of them is
				// rolled instead. This roll takes the treasure's slot, so the weighted loop draws
				// four more.
				Hashtable uncommonGroupsDictionary = (groups["Uncommon"] as Hashtable)["Groups"] as Hashtable;
				// This changes the shared groups table, so later Uncommon rolls in the loop below
				// also leave out Ingredients and use the rescaled weights.
				uncommonGroupsDictionary.Remove("Ingredients");
				NormalizeGroupsDictionary(uncommonGroupsDictionary);
				Roll(uncommonGroupsDictionary, itemNameArray);
				numberOfItems--;
			}
		}

		while (numberOfItems > 0)
		{
			// Weighted pick by subtracting each probability in turn. With weights 0.6 and 0.4 and
			// a draw of 0.75, the result is 0.15 and then -0.25, so the second group wins. Each
			// group's chance equals its weight whatever order the Hashtable lists them in.
			float random = UnityEngine.Random.value;

			foreach (DictionaryEntry entry in groups){
				Hashtable concreteGroup = groups[entry.Key] as Hashtable;
				float probability = MJsonTools.GetFloat(concreteGroup, "Probability", 0f);

				random -= probability;
				if (random <= 0f)
				{
					//Revisamos el MaxAmount del superGrupo.
					int maxAmount = MJsonTools.GetInt(concreteGroup, "MaxAmount", 0);
					// A MaxAmount of -1 means unlimited, a positive value is a remaining quota
					// that is lowered in the decoded table, and 0 or a missing key means the group
					// is exhausted.
					if (maxAmount == -1 || maxAmount > 0)
					{
						if (maxAmount > 0)
						{
							maxAmount--;
							concreteGroup["MaxAmount"] = maxAmount;
						}

						Hashtable groupsDictionary = concreteGroup["Groups"] as Hashtable;
						Roll(groupsDictionary, itemNameArray);

						numberOfItems--;
					}

					// An exhausted group, or a draw larger than the sum of all weights, leaves
					// numberOfItems unchanged, so the while loop draws again.
					break;
				}
			}
		}
		CalculateShopItems(itemNameArray);
	}

	/// <summary>
	/// Rescales the weights in place so they sum to 1; for example, 0.2 and 0.3 become 0.4 and 0.6.
	/// </summary>
	void NormalizeGroupsDictionary (Hashtable groupsDictionary)
	{
		float totalProbability = 0f;
		foreach (DictionaryEntry entry in groupsDictionary){
			Hashtable concreteGroup = entry.Value as Hashtable;
			float probability = MJsonTools.GetFloat(concreteGroup, "Probability", 0f);
			totalProbability += probability;
		}
		foreach (DictionaryEntry entry in groupsDictionary){
			Hashtable concreteGroup = entry.Value as Hashtable;
			float probability = MJsonTools.GetFloat(concreteGroup, "Probability", 0f);
			probability = probability / totalProbability;
			// Writes go into each inner group table, not into the dictionary being enumerated, so
			// the foreach stays valid.
			concreteGroup["Probability"] = probability;
		}
	}

	/// <summary>
	/// Chooses a group by the same subtraction as CalculateItems, then one of its Items uniformly.
	/// If the draw is larger than the weights' sum, nothing is added, but the caller still counts
	/// the slot.
	/// </summary>
	void Roll (Hashtable groupsDictionary, List<string> itemNames)
	{

		float randomItem = UnityEngine.Random.value;

		foreach (DictionaryEntry entry in groupsDictionary)
		{
			Hashtable concreteGroup = entry.Value as Hashtable;
			float probability = MJsonTools.GetFloat(concreteGroup, "Probability", 0f);

			randomItem -= probability;
			if (randomItem <= 0f)
			{
				//Revisamos los ítems dentro del grupo
				ArrayList itemArray = MJsonTools.GetKey<ArrayList>(concreteGroup, "Items");
				List<string> itemList = new List<string>();
				foreach (string item in itemArray)
				{
					itemList.Add(item);
				}

				int randomSubItem = UnityEngine.Random.Range(0, itemList.Count);

				AddItem(itemList[randomSubItem], itemNames);

				break;
			}
		}
	}

	/// <summary>
	/// Appends itemName, or a substitute when the item is already owned or already rolled:
	/// Ingredients become MoneyBag, and Hat, Pet and LevelUp names become GoldBar. Repeats of the
	/// substitutes themselves are allowed.
	/// </summary>
	void AddItem(string itemName, List<string> itemNameArray){
		if (itemName.StartsWith("Ingredient"))
		{
			//Si es un ingrediente que ya tiene o ha salido, se le pone un Monedero de Oro.
			if (PlayerData.GetThis().BoughtItem(itemName) || itemNameArray.Contains(itemName))
			{
				itemNameArray.Add("MoneyBag");
				return;
			}
		}
		else if (itemName.StartsWith("Hat") || itemName.StartsWith("Pet"))
		{
			//Si es un Hat/Pet que ya tiene o ha salido, se le pone una Barra de Oro.
			if (PlayerData.GetThis().BoughtItem(itemName) || itemNameArray.Contains(itemName))
			{
				itemNameArray.Add("GoldBar");
				return;
			}
		}
		else if (itemName.StartsWith("LevelUp"))
		{
			// Drops the 7-character "LevelUp" prefix and the last two characters; a 12-character
			// name keeps characters 7 to 9.
			Warlock.Type currentType = Warlock.TypeForName(itemName.Substring(7, itemName.Length - 9));
			int warlockLevel = PlayerData.GetThis().LevelForWarlock(currentType);
			//Si es un level up y ya se poseee el warlock, se coloquea una Barra de Oro
			if (warlockLevel == -1 || itemNameArray.Contains(itemName))
			{
				itemNameArray.Add("GoldBar");
				return;
			}
		}

		itemNameArray.Add(itemName);
	}

	void CalculateShopItems(List<string> itemNameArray)
	{
		// Every rolled name gets a sprite, so the countdown starts at the full prize count.
		spritesCount = itemNameArray.Count;
		for (int i = 0; i < itemNameArray.Count; i++)
		{
			ShopItem item = ShopItem.ItemForName(itemNameArray[i]);
			items.Add(item);
			GameObject itemSprite = CacheManager.GetThis().GetFromCache("item_pinyata", "objects");

			itemSprite.name = item.name;
			itemSprite.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/shop_items/" + item.imageFilename, typeof(Sprite)) as Sprite;
			itemSprite.SetActive(false);
			itemSprite.transform.parent = transform;
			itemSprite.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			Floating.GetThis().Run(itemSprite.transform, 0.2f, 10f, 5f);

			// itemSprite is declared inside the loop body, so each delegate captures its own
			// sprite.
			InputManager.GetThis().AddTouchListener(itemSprite, delegate(bool touch, Vector2 pos)
			{
				Touch(touch, itemSprite.transform);
			});
			itemSprites.Add(itemSprite.transform);
		}

		// The PickCoinsGems button picks a random remaining prize through PickRandomItem.
		InputManager.GetThis().AddButtonListener(gameObject, delegate(bool press)
		{
			PickRandomItem(press);
		}, InputButtonListener.ButtonType.PickCoinsGems);
	}

	/// <summary>
	/// Counts the pick cooldown down and stops once it goes below zero.
	/// </summary>
	void Update()
	{
		if(pausetime >= 0){
			pausetime -= Time.deltaTime;
		}
	}

	void PickRandomItem (bool press)
	{
		if (press)
		{
			return;
		}

		// Goes through Touch, so the blocked check still applies. The cooldown resets even when
		// Touch ignores the pick.
		if (status == Status.PickingItems && itemSprites.Count != 0 && pausetime < 0)
		{
			Touch(press, itemSprites[UnityEngine.Random.Range(0, itemSprites.Count)]);
			pausetime = 0.2f;
		}
	}

	/// <summary>
	/// Prizes leave one after another, 0.1 s apart, and each gets a direction from Config.Latitude,
	/// starting at SW.
	/// </summary>
	void AddItems(Vector3 position)
	{
		Config.Latitude firstLatitude = Config.Latitude.SW;//con la que comienza siempre.
		int latitudeDeltaIndex = 2;//para que sea circular.

		Config.Latitude latitude = firstLatitude;
		float dropOutDelay = 0f;
		for (int i = 0; i < items.Count; i++)
		{
			StartCoroutine(DropOut(itemSprites[i], latitude, dropOutDelay, items.Count));
			dropOutDelay += 0.1f;
			// Steps two latitudes ahead, wrapping around. Adding the latitude count before the
			// modulo keeps the value non-negative.
			latitude = (Config.Latitude) (((int) latitude + ((int) Config.GetThis().kLastLatitude + 1) + latitudeDeltaIndex) % ((int) Config.GetThis().kLastLatitude + 1));
			if (latitude == firstLatitude)
			{
				// When the walk comes back to SW it moves one place forward, so with six latitudes
				// and SW at s, the order is s, s+2, s+4, s+1, s+3, s+5 (mod 6).
				latitude = (Config.Latitude) (((int) firstLatitude + (latitudeDeltaIndex / System.Math.Abs(latitudeDeltaIndex))) % ((int) Config.GetThis().kLastLatitude + 1));
			}
		}
	}

	/// <summary>
	/// Flies one prize out along a curve from its position, through a point at two-thirds of the
	/// radius and 30° away, to a point on the radius in its latitude's direction.
	/// </summary>
	IEnumerator DropOut(Transform sprite, Config.Latitude latitude, float delay, int items)
	{
		goldCounter.gameObject.SetActive(true);
		tokenCounter.gameObject.SetActive(true);
		Vector3 middlePoint = Vector3.zero;
		Vector3 endPoint = Vector3.zero;
		float middleRadiusFactor = 2f / 3f;
		int middleAngleDelta = 30;
		float radius = pinyataDropOutRadius;
		// The radius is 300, or 225 when there are exactly three prizes.
		radius = 300f;
		if(items == 3){
			radius = radius*(3f/4f);
		}

		switch (latitude)
		{
		case Config.Latitude.N:
			// N ends at 90° and passes through 60°. With radius 300, the middle point is offset by
			// (100, 173.2) and the end point by (0, 300).
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((90 - middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((90 - middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(90f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(90f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		case Config.Latitude.NE:
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((30 + middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((30 + middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(30f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(30f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		case Config.Latitude.SE:
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((330 + middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((330 + middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(330f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(330f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		case Config.Latitude.S:
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((270 + middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((270 + middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(270f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(270f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		case Config.Latitude.SW:
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((210 - middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((210 - middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(210f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(210f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		case Config.Latitude.NW:
			middlePoint = new Vector3((float) (sprite.position.x + radius * middleRadiusFactor * System.Math.Cos(((150 - middleAngleDelta) * Config.DEG_TO_RAD))),
				(float) (sprite.position.y + radius * middleRadiusFactor * System.Math.Sin(((150 - middleAngleDelta) * Config.DEG_TO_RAD))),
				sprite.position.z);
			endPoint = new Vector3((float) (sprite.position.x + radius * System.Math.Cos(150f * Config.DEG_TO_RAD)),
				(float) (sprite.position.y + radius * System.Math.Sin(150f * Config.DEG_TO_RAD)),
				sprite.position.z);
			break;
		// Any latitude outside the six handled cases logs an error and pauses the editor, leaving
		// both points at the origin.
		default:
			Debug.LogError("FATAL ERROR in (trasure dropOut): Wrong latitude (lat: " + latitude + ").");
			Debug.Break();
			break;
		}

		sprite.gameObject.SetActive(true);
		yield return new WaitForSeconds(delay);
		AudioManager.PlaySound(SFX_card_fall);

		// Duration 0, so the prize becomes fully opaque at once before it moves.
		StartCoroutine(FadeTo.GetThis().Run(sprite, 0f, 1f));
		yield return StartCoroutine(MoveTo.RunCurve(sprite, pinyataDropOutDuration, middlePoint, endPoint));
		Floating.GetThis().Run(sprite, 0.2f, 10f, 5);
		// The first prize to land, the one with no delay, enables picking for all of them.
		blocked = false;
	}

	/// <summary>
	/// Maps each candy color to its pill image; any other value gives null.
	/// </summary>
	public Sprite SpriteForColor (Config.SpriteColor spriteColor)
	{
		switch (spriteColor)
		{
		case Config.SpriteColor.kRed:
			return Resources.Load("images/shop_items/shop_object_pills01", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kGreen:
			return Resources.Load("images/shop_items/shop_object_pills02", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kBlue:
			return Resources.Load("images/shop_items/shop_object_pills03", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kYellow:
			return Resources.Load("images/shop_items/shop_object_pills04", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kOrange:
			return Resources.Load("images/shop_items/shop_object_pills07", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kPurple:
			return Resources.Load("images/shop_items/shop_object_pills05", typeof(Sprite)) as Sprite;
		case Config.SpriteColor.kPink:
			return Resources.Load("images/shop_items/shop_object_pills06", typeof(Sprite)) as Sprite;
		default:
			return null;
		}
	}

	/// <summary>
	/// Collects one prize: it removes the prize from the lists, applies it through
	/// ShopLayer.ProcessItem, animates it to its counter or opens a popup, and counts it via
	/// DidGetItem.
	/// </summary>
	IEnumerator GetItem(Transform sprite)
	{
		// Input is turned off on the sprite first, so a second tap cannot collect the same prize
		// again.
		InputManager.GetThis().SetEnabled(sprite.gameObject, false);

		//Contiene la instancia del aura, para poder destruirla por separado.
		CityAura cityAuraSprite = CityAura.Init(sprite.position, 5f, 1f);
		PositionUtilities.SetZ(cityAuraSprite.transform, zPairsAuras);

		ShopItem item = items[itemSprites.IndexOf(sprite)];
		items.Remove(item);
		itemSprites.Remove(sprite);

		// The returned value is shown only by the TreasurePickedScroll in the coin branch.
		int value = ShopLayer.ProcessItem(item.name, true);

		MoveTo.elements.Remove(sprite);
		yield return null;

		// "Candy" matches the start of the name only, so BagCandy falls through to its own branch
		// below.
		if (item.name.StartsWith("ChewingGum") || item.name.StartsWith("Candy") || item.name.StartsWith("Icecream"))
		{
			Vector3 destinationPosition;

			if (item.name.StartsWith("ChewingGum"))
			{
				PlayUncommonSound();
				destinationPosition = candyCounter.PositionForGum();
			}
			else if (item.name.StartsWith("Icecream"))
			{
				PlayUncommonSound();
				destinationPosition = candyCounter.PositionForIceCream();
			}
			else
			{
				PlayCommonSound();
				Config.SpriteColor candyColor = ShopLayer.CandyColorForItemKey(item.name);
				destinationPosition = candyCounter.PositionForCandy(candyColor);
			}
			Floating.GetThis().elements.Remove(sprite);
			// The move is not awaited; the scale has the same duration and is awaited, so both
			// finish together.
			StartCoroutine(MoveTo.Run(sprite, treasureMoveToCounterDuration, destinationPosition, MoveTo.Movement.Lineal));
			yield return StartCoroutine(ScaleTo.GetThis().Run(sprite, treasureMoveToCounterDuration, 0.3f));
			
			CityAura cityAura = CityAura.Init(destinationPosition, 5f, 1f);
			PositionUtilities.SetZ(cityAura.transform, zPairsAuras);

			candyCounter.UpdateLabels();

			yield return StartCoroutine(FadeTo.GetThis().Run(sprite, pinyataItemFadeDuration, 0f));

			DidGetItem();
		}
		else if (item.name.StartsWith("BagCandy"))
		{
			// Sends one candy sprite per color to its counter slot in turn. The labels update and
			// the prize is counted only on the last color.
			PlayUncommonSound();
			for (int i = 0; i <= (int) Config.GetThis().kLastValidColor; i++)
			{
				GameObject candySprite = new GameObject();
				candySprite.AddComponent<SpriteRenderer>().sprite = SpriteForColor((Config.SpriteColor)i);
				candySprite.name = ((Config.SpriteColor) i).ToString();
				candySprite.transform.parent = transform;
				candySprite.transform.localPosition = new Vector3(sprite.position.x, sprite.position.y, zPairsPinyataItems);

				Vector3 destinationPosition = candyCounter.PositionForCandy((Config.SpriteColor) i);
				StartCoroutine(MoveTo.Run(candySprite.transform, treasureMoveToCounterDuration, destinationPosition, MoveTo.Movement.Lineal));
				yield return StartCoroutine(ScaleTo.GetThis().Run(candySprite.transform, treasureMoveToCounterDuration, 0.3f));
				
				CityAura cityAura = CityAura.Init(destinationPosition, 5f, 1f);
				PositionUtilities.SetZ(cityAura.transform, zPairsAuras);

				if (i == (int) Config.GetThis().kLastValidColor)
				{
					candyCounter.UpdateLabels();
				}

				yield return StartCoroutine(FadeTo.GetThis().Run(candySprite.transform, pinyataItemFadeDuration, 0f));

				DelayDestroy.Run(candySprite, 0f);
				if (i == (int) Config.GetThis().kLastValidColor)
				{
					DidGetItem();
				}
			}
		}
		else if (item.name.StartsWith("Chococoin") || item.name.StartsWith("MoneyBag") || item.name.StartsWith("Diamond") || item.name.StartsWith("GoldBar") || item.name.StartsWith("Token"))
		{
			if(item.name.StartsWith("Chococoin")){
				PlayCoinSound();
			} else {
				PlayCommonSound();
			}

			// Tokens fade the gold counter and show the token counter; every other coin type fades
			// the token counter and shows the gold one.
			if(item.name.StartsWith("Token")){
				yield return StartCoroutine(goldCounter.FadeInOutAction());
				tokenCounter.Show();
			} else {
				yield return StartCoroutine(tokenCounter.FadeInOutAction());
				goldCounter.Show();
				TreasurePickedScroll treasurepicked = TreasurePickedScroll.Init(sprite.position, value, 1.5f);
				PositionUtilities.SetZ(treasurepicked.transform, zPairsParticles);
			}

			Floating.GetThis().elements.Remove(sprite);
			// Both tokens and gold fly to the gold counter's position.
			StartCoroutine(MoveTo.Run(sprite, treasureMoveToCounterDuration, goldCounter.GoldPosition(), MoveTo.Movement.Lineal));
			yield return StartCoroutine(ScaleTo.GetThis().Run(sprite, treasureMoveToCounterDuration, 0.3f));
			
			CityAura cityAura = CityAura.Init(goldCounter.GoldPosition(), 5f, 1f);
			PositionUtilities.SetZ(cityAura.transform, zPairsAuras);

			if(item.name.StartsWith("Token")){
				tokenCounter.UpdateAndShow(PlayerData.GetThis().tokens, true, goldCounter.gameObject, "Show");
			} else {
				goldCounter.UpdateLabel(PlayerData.GetThis().gold);
			}
			
			yield return StartCoroutine(FadeTo.GetThis().Run(sprite, pinyataItemFadeDuration, 0f));
			
			DidGetItem();
		}
		else
		{
			// Ingredients, Hats, Pets and LevelUps are recorded as bought and shown in a popup;
			// the prize is counted later, in ItemPopupDidClose.
			if(item.name.StartsWith("Ingredient")){
				PlayUncommonSound();
			} else {
				PlayRareSound();
			}

			PlayerData.GetThis().AddBoughtItem(item.name, "all", "all");
			yield return StartCoroutine(FadeTo.GetThis().Run(sprite, 0.2f, 0f));
			PopupItemInfo.Init(transform, item);
		}

		// Every branch ends here; for BagCandy the original sprite was never moved and is simply
		// removed.
		DelayDestroy.Run(sprite.gameObject, 0f);
	}

	/// <summary>
	/// Pick handler with the same status rules as Touch: on release it collects a random prize
	/// while picking, or advances NextStep while playing or waiting.
	/// </summary>
	void GetItem(bool touch)
	{
		if (touch)
		{
			return;
		}

		if (status == Status.PickingItems)
		{
			StartCoroutine(GetItem(itemSprites[UnityEngine.Random.Range(0, itemSprites.Count)]));
		}
		else if (status == Status.Playing || status == Status.WaitingTouch)
		{
			StartCoroutine("NextStep");
		}
	}

	/// <summary>
	/// Sound tiers: coin, common (one clip), uncommon (two clips) and rare (three clips).
	/// </summary>
	void PlayCoinSound(){
		AudioManager.PlaySound(SFX_coin_get);
	}

	void PlayCommonSound(){
		AudioManager.PlaySound(SFX_diamond_get);
	}

	void PlayUncommonSound(){
		AudioManager.PlaySound(SFX_diamond_get);
		AudioManager.PlaySound(SFX_menu_dialogue_ok);
	}

	void PlayRareSound(){
		AudioManager.PlaySound(SFX_shop_buy);
		AudioManager.PlaySound(SFX_diamond_get);
		AudioManager.PlaySound(SFX_menu_dialogue_ok);
	}

	/// <summary>
	/// Sets the input tag back to "Layer" and counts the popup's prize as collected.
	/// </summary>
	void ItemPopupDidClose()
	{
		InputManager.actualTag = "Layer";

		DidGetItem();
	}

	/// <summary>
	/// Leaving PickingItems before NextStep stops further item picks and lets stage 5 run.
	/// </summary>
	void DidGetItem()
	{
		spritesCount--;
		if (spritesCount == 0)
		{
			status = Status.ResolvingEvent;
			StartCoroutine("NextStep");
		}
	}

	/// <summary>
	/// Taps are accepted only once the dialog is fully shown, because WaitingTouch is set after the
	/// show finishes.
	/// </summary>
	IEnumerator ShowLeftDialogStartA()
	{
		SetLeftDialogString(cachedText["Pinata_ManuelStart"] as string);
		yield return StartCoroutine(ShowLeftDialog());
		status = Status.WaitingTouch;
	}

	IEnumerator ShowLeftDialogEndA()
	{
		SetLeftDialogString(cachedText["Pinata_ManuelFinish"] as string);
		yield return StartCoroutine(ShowLeftDialog());
		status = Status.WaitingTouch;
	}

	/// <summary>
	/// Records the medal for the city on the current map, resets the end-game status, saves, and
	/// switches to the completion scene.
	/// </summary>
	void DidEndGame()
	{
		status = Status.DidEnd;

		PlayerData.GetThis().incrementMedalForCity(cityName, PlayerData.GetThis().currentMap);
		PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.None;
		PlayerData.GetThis().SaveSharedPlayerData(true);

		SceneManager.GetThis().ChangeLayer("RunGameCompleteScene", false);
	}
}
