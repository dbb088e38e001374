/*
 * Drops coins and soda bottles on the board, lets the player pick them and reports back when none
 * remain. GetThis finds or creates a single instance. Init loads the rewards table group chosen by
 * map, dress or multiplayer, which supplies every coin value. AddTreasureWithEnemies rolls for
 * drops, and coin totals are split into staggered coins whose latitudes spread around a ring.
 * treasureArray holds the treasures still pickable. PickTreasure takes them out with effects and
 * copies coins for a player B. RemoveTreasure calls the boss or game completion logic once the
 * list is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TreasureLayer : MonoBehaviour
{
	/// <summary>
	/// Combo counts above 6 all read the shared key "Combo7+".
	/// </summary>
	private int maxDefinedComboValue = 6;
	
	/// <summary>
	/// Cascade buckets are named by their exclusive upper bound; counts of 25 and above read
	/// "Cascade26+".
	/// </summary>
	private int definedCascadeValue1 = 5;
	private int definedCascadeValue2 = 10;
	private int definedCascadeValue3 = 15;
	private int definedCascadeValue4 = 20;
	private int definedCascadeValue5 = 25;
	
	public Config.Latitude initialLatitude = Config.Latitude.NE;
	public int latitudeDelta = 2;
	
	/// <summary>
	/// Re-armed whenever a bottle or coin is added; only the boss branch of RemoveTreasure clears
	/// it, so the boss is told once per batch.
	/// </summary>
	private bool callFinishWaiting = true;
	
	public Config.Latitude nextLatitude;
	
	public Hashtable currentRewardGroupDictionary;
	
	public List<GameObject> treasureArray;
	
	public GamePlayerData gamePlayerData;
	
	public int maxSodaBottlesDrop;
	public int sodaBottlesDroped;
	public int sodaBottleDropProbability;
	public int coinDropProbability;
	
	public bool tutorial;
	public bool tutorialAvailableTreasures;
	
	private static TreasureLayer treasureLayer;

	public static TreasureLayer GetThis()
	{
		if (treasureLayer == null)
		{
			GameObject parent = GameObject.Find("TreasureLayer");
			if (parent == null)
			{
				parent = new GameObject();
				parent.name = "TreasureLayer";
				parent.AddComponent<TreasureLayer>();
			}
			
			treasureLayer = parent.GetComponent<TreasureLayer>();
			
			// The layer is moved to z = -150 whenever the static reference is first set.
			treasureLayer.transform.position = Vector3.back * 150;
		}

		return treasureLayer;
	}

	private void OnDestroy()
	{
		treasureLayer = null;
	}

	public void Init(int maxSodaBottles, int sodaBottleProbability, int coinProbability, GameObject parent)
	{
		// Drops and picks made by this layer belong to player A unless a caller passes other data.
		gamePlayerData = GameLayer.GetThis().gamePlayerDataA;
		
		nextLatitude = Config.Latitude.NE;

		// The whole rewards file is parsed here and then narrowed to one group below.
		currentRewardGroupDictionary = SimpleJSON.MJsonTools.hashtableFromJson((Resources.Load("data/Configuration/rewards", typeof(TextAsset))as TextAsset).text);
		
		// map01 to map03 give 1 to 3, any other map stays 1, the Yellow dress adds 1 and
		// multiplayer always uses 5. For example, map02 with Yellow reads "RewardsGroup03".
		int levelIndex = 1;
		
		if (! (GameLayer.GetThis() is MultiplayerGameLayer) )
		{
			if (PlayerData.GetThis().currentMap == "map01")
				levelIndex = 1;
			else if (PlayerData.GetThis().currentMap == "map02")
				levelIndex = 2;
			else if (PlayerData.GetThis().currentMap == "map03")
				levelIndex = 3;
			
			if (GameLayer.GetThis().equippedDress == Dress.Type.Yellow)
				levelIndex++;
		}
		else
			levelIndex = 5;

		currentRewardGroupDictionary = SimpleJSON.MJsonTools.GetKey<Hashtable>(currentRewardGroupDictionary, "RewardsGroup0" + levelIndex);
		
		sodaBottlesDroped = 0;
		maxSodaBottlesDrop = maxSodaBottles;
		sodaBottleDropProbability = sodaBottleProbability;
		coinDropProbability = coinProbability;
		// A fresh list per Init drops references left from an earlier level.
		treasureArray = new List<GameObject>();
		
		tutorial = false;
		tutorialAvailableTreasures = false;
		
		// Fills the cache with the objects the drops and picks fetch later.
		CacheManager.GetThis().AddToCache("treasure", "objects", 10);
		CacheManager.GetThis().AddToCache("treasure_picked_scroll", "objects", 10);
		CacheManager.GetThis().AddToCache("treasureAura", "objects", 20);
	}

	public void PickCoin(bool press)
	{
		if (!press)
			return;
		
		if (treasureArray.Count != 0)
		{
			// The integer Range excludes Count, so the index is always valid, and the picked
			// treasure leaves the list.
			PickTreasure(true, treasureArray[UnityEngine.Random.Range(0, treasureArray.Count)]);
		}
	}

	private bool IsMultiplayer()
	{
		if (GameLayer.GetThis() is MultiplayerGameLayer)
			return true;
		else
			return false;
	}

	public void AddTreasureWithEnemies(int numberOfKilledEnemies, int column, int row, bool isCombo)
	{
		// In the tutorial only a fixed 45-coin drop can happen, and only once it has been enabled.
		// The early return also skips auto-collect.
		if (tutorial)
		{
			if (tutorialAvailableTreasures)
			{
				GameLayer.GetThis().AddCoinsWithTotalValue(45, column, row);
			}
			return;
		}
		else
		{
			// The roll is 1 to 100, and each probability is subtracted in turn, so the checks
			// cover consecutive bands. With bottle chance 20 and coin chance 30, a roll of 10
			// gives a bottle and a roll of 35 falls to -15 on the coin step, giving coins.
			float random = UnityEngine.Random.Range(0, 100) + 1;
			// Above 15 enemies the coin check runs even after a bottle drops, so one roll can give
			// both. At 15 or fewer a dropped bottle skips the coin check.
			if (numberOfKilledEnemies > 15)
			{
				if (sodaBottlesDroped < maxSodaBottlesDrop)
				{
					random = random - sodaBottleDropProbability;
					if (random <= 0 && !GameLayer.GetThis().SodaBottlesMaxed())
					{
						GameLayer.GetThis().AddSodaBottleWithColumn(column, row);
					}
				}

				random = random - coinDropProbability;
				if (random <= 0)
				{
					if (isCombo)
						GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCombo(numberOfKilledEnemies), column, row);
					else
						GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCascade(numberOfKilledEnemies), column, row);
				}
			}
			else
			{
				if (sodaBottlesDroped < maxSodaBottlesDrop)
				{
					random = random - sodaBottleDropProbability;
					if (random <= 0 && !GameLayer.GetThis().SodaBottlesMaxed())
					{
						GameLayer.GetThis().AddSodaBottleWithColumn(column, row);
					}
					else
					{
						random = random - coinDropProbability;
						if (random <= 0)
						{
							if (isCombo)
								GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCombo(numberOfKilledEnemies), column, row);
							else
								GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCascade(numberOfKilledEnemies), column, row);
						}
					}
				}
				else
				{
					random = random - coinDropProbability;
					if (random <= 0)
					{
						if (isCombo)
							GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCombo(numberOfKilledEnemies), column, row);
						else
							GameLayer.GetThis().AddCoinsWithTotalValue(GetCoinValueForCascade(numberOfKilledEnemies), column, row);
					}
				}
			}
		}
			
		// With the Red dress, whatever is now on the board is picked at once.
		CheckAutoCollectCoins();
	}

	public void AddSodaBottleWithColumn(int column, int row, GamePlayerData gamePlayerData)
	{
		Vector3 position = GameLayer.GetThis().enemyGrid.PositionForColumn(column, row);
		AddSodaBottleWithPosition(position, gamePlayerData);
	}

	public void AddSodaBottleWithPosition(Vector3 position, GamePlayerData gamePlayerData)
	{
		// A new treasure means the completion callback must fire again when the list next empties.
		callFinishWaiting = true;
		
		// Only player A's treasures are touchable.
		bool touch = (gamePlayerData == GameLayer.GetThis().gamePlayerDataA);
		
		GameObject treasure = CacheManager.GetThis().GetFromCache("treasure", "objects");
		treasure.GetComponent<Treasure>().Init(Treasure.TreasureType.treasureMana, 1, (Vector2)position, Config.Latitude.N, 0, false, IsMultiplayer(), gamePlayerData, touch, true);
		treasure.transform.parent = transform;
		// One unit nearer on z than Init placed it, keeping it above the grid.
		treasure.transform.position = new Vector3(treasure.transform.position.x, treasure.transform.position.y, treasure.transform.position.z - 1);
		
		treasureArray.Add(treasure);
		
		// Counted here so AddTreasureWithEnemies stops rolling for bottles once maxSodaBottlesDrop
		// is reached.
		sodaBottlesDroped++;
	}

	public void AddCoinsWithTotalValue(int totalValue, int column, int row, GamePlayerData gamePlayerData)
	{
		AddCoinsWithTotalValue(totalValue, EnemyGrid.GetThis().PositionForColumn(column, row), gamePlayerData);
	}

	public void AddCoinsWithTotalValue(int totalValue, Vector3 position, GamePlayerData gamePlayerData)
	{
		StartCoroutine(AddCoinsWithTotalValueIE(totalValue, position, gamePlayerData));
	}

	public IEnumerator AddCoinsWithTotalValueIE(int totalValue, Vector3 position, GamePlayerData gamePlayerData)
	{
		float delay = 0;

		while (totalValue > 0)
		{
			int nextCoinValue;
			
			// Coins are taken largest first while the remainder stays positive, so 380 gives 250,
			// 100, 25 and 25. A remainder under 25 still yields a 25 coin.
			if (totalValue >= 250)
				nextCoinValue = 250;
			else if (totalValue >= 100)
				nextCoinValue = 100;
			else
				nextCoinValue = 25;
			
			AddCoinWithValue(nextCoinValue, position, nextLatitude, delay, gamePlayerData);

			totalValue -= nextCoinValue;
			// Each coin appears 0.1 seconds after the previous one.
			delay += .1f;

			// The latitude steps by latitudeDelta around the ring of kLastLatitude + 1 values;
			// adding the ring size first keeps the sum non-negative for a negative delta.
			// nextLatitude persists across calls and is reset only by Init.
			nextLatitude = (Config.Latitude)(((int)nextLatitude + ((int)Config.GetThis().kLastLatitude + 1) + latitudeDelta) % ((int)Config.GetThis().kLastLatitude + 1));
			if (nextLatitude == initialLatitude)
			{	
				// Choose an alternated latitude
				nextLatitude = (Config.Latitude)(((int)initialLatitude + latitudeDelta/System.Math.Abs(latitudeDelta)) % ((int)Config.GetThis().kLastLatitude + 1));
			}
		}
		
		// Callers start this without waiting on it, so the final pause does not hold up the drop.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
	}

	public bool CheckTreasureCollisionForTouch()
	{
		foreach (GameObject treasure in treasureArray)
		{
			// True while any treasure of this layer's player is still on the board and not already
			// being picked.
			if (treasure.GetComponent<Treasure>().gamePlayerData == gamePlayerData && !treasure.GetComponent<Treasure>().beingPicked)
				return true;
		}
		
		return false;
	}

	private GameObject AddCoinWithValue(int value, Vector3 position, Config.Latitude latitude, float delay, GamePlayerData gamePlayerData)
	{
		return AddCoinWithValue(value, position, latitude, delay, gamePlayerData, true); 
	}

	private GameObject AddCoinWithValue(int value, Vector3 position, Config.Latitude latitude, float delay, GamePlayerData gamePlayerData, bool addToTreasureArray)
	{
		callFinishWaiting = true;
		
		bool touch = (gamePlayerData == GameLayer.GetThis().gamePlayerDataA);
		
		// Untracked coins, such as player B's copies, are never touchable.
		if (!addToTreasureArray)
			touch = false;
	
		GameObject treasure = CacheManager.GetThis().GetFromCache("treasure", "objects");
		treasure.transform.GetComponent<Treasure>().Init(Treasure.TreasureType.treasureCoin, value, (Vector2)position, latitude, delay, tutorial, IsMultiplayer(), gamePlayerData, touch, true); 
		treasure.transform.parent = transform;
		treasure.transform.position = new Vector3(position.x, position.y, position.z - 1);
		if (addToTreasureArray)
		{
			treasureArray.Add(treasure);
		}
		
		return treasure;
	}
	
	/// <summary>
	/// Red dress picks up everything at once. The loop runs backwards because PickTreasure
	/// removes from the list.
	/// </summary>
	public void CheckAutoCollectCoins()
	{
		if (GameLayer.GetThis().equippedDress == Dress.Type.Red)
		{
			for (int i = treasureArray.Count - 1; i >= 0; i--)
			{
				PickTreasure(true, treasureArray[i]);
			}
		}
	}

	public void ClearTreasureLayer()
	{
		// Tracked treasures are scheduled for destruction, then every child is destroyed at once,
		// which also catches untracked coins parented here.
		for (int i = treasureArray.Count - 1; i >= 0; i--)
		{
			DelayDestroy.Run(treasureArray[i], 0);
		}
		
		treasureArray = new List<GameObject>();
		
		foreach (Transform child in transform)
			Destroy(child.gameObject);
	}
	
	public void WillRemoveTreasure(GameObject treasure)
	{
		GameLayer.GetThis().WillRemoveTreasure(treasure);
	}

	public void RemoveTreasure(GameObject treasure, bool removeFromParent)
	{
		// If the treasure is no longer in the list, Remove does nothing, but Dealloc still runs.
		treasureArray.Remove(treasure);
		treasure.GetComponent<Treasure>().Dealloc();
		
		if (removeFromParent)
			DelayDestroy.Run(treasure, 0);
		
		// Since GetThis returns a GameLayer, the "is GameLayer" test holds for any non-null layer.
		// Every layer that is not a boss layer therefore calls CheckGameComplete each time the
		// list empties.
		if (treasureArray.Count == 0 && GameLayer.GetThis().gameStatus != GameLayer.GameStatus.Complete && callFinishWaiting)
		{
			if (GameLayer.GetThis() is BossLayer)
			{
				callFinishWaiting = false;
				BossLayer bossLayer = (BossLayer)GameLayer.GetThis();
				bossLayer.FinishWaitingForTreasures();
			}
			else if (GameLayer.GetThis() is GameLayer || GameLayer.GetThis() is MultiplayerGameLayer || GameLayer.GetThis() is SecretBonusLayer)
				GameLayer.GetThis().CheckGameComplete();
		}
	}

	public void RemoveAllTreasures()
	{
		for (int i = treasureArray.Count - 1; i >= 0; i--)
		{
			DelayDestroy.Run(treasureArray[i], 0);
			// Unlike RemoveTreasure, this skips Dealloc and the completion check.
			treasureArray.RemoveAt(i);
		}
	}

	public void PickTreasure(bool touch, GameObject treasure)
	{
		if (!touch)
			return;
		
		
		// Removing first keeps auto-collect and PickCoin from choosing the same treasure again.
		treasureArray.Remove(treasure);
		
		// The aura is parented to the treasure so it follows the treasure's pick movement.
		GameObject auraFX = CacheManager.GetThis().GetFromCache("treasureAura", "objects");
		auraFX.transform.name = "PickTreasure";
		auraFX.transform.parent = treasure.transform;
		auraFX.transform.localPosition = new Vector3(0, 0, 0);
		
		if (treasure.GetComponent<Treasure>().type == Treasure.TreasureType.treasureCoin)
		{
			// The value shown in the scroll and copied for player B is what the coin's own pick
			// returns.
			int coinValue = treasure.GetComponent<Treasure>().PickTreasure(gamePlayerData);
			
			TreasurePickedScroll picked = TreasurePickedScroll.Init(new Vector3(treasure.transform.position.x, treasure.transform.position.y, treasure.transform.position.z - 2), coinValue, 1.0f);
			picked.transform.parent = transform;
			
			// When a player B exists, B gets an untracked coin of the same value, and this treasure
			// is also picked for B.
			if (GameLayer.GetThis() != null && GameLayer.GetThis().gamePlayerDataB != null)
			{
				AddCoinWithValue(coinValue, treasure.transform.position, Config.Latitude.None, 0f, GameLayer.GetThis().gamePlayerDataB, false);
				treasure.GetComponent<Treasure>().PickTreasure(GameLayer.GetThis().gamePlayerDataB);
			}
			
			GameObject particleArround = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
			particleArround.transform.parent = treasure.transform;
			particleArround.transform.localPosition = new Vector3(0, 0, 1);
			particleArround.GetComponent<ParticleSystem>().Play();
			DelayDestroy.Run(particleArround, 1);
		}
		else if (treasure.GetComponent<Treasure>().type == Treasure.TreasureType.treasureMana)
		{	
			treasure.GetComponent<Treasure>().PickTreasure(gamePlayerData);
			
			GameObject particleArround = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
			particleArround.transform.position = treasure.transform.position;
			particleArround.GetComponent<ParticleSystem>().Play();
			DelayDestroy.Run(particleArround, 1);
			
			if (GameLayer.GetThis().SodaBottlesMaxed())
			{
				// With bottles maxed the scroll shows the gold exchange value of one bottle
				// instead.
				TreasurePickedScroll sodaPicked = TreasurePickedScroll.Init(new Vector3(treasure.transform.position.x, treasure.transform.position.y, treasure.transform.position.z - 2), SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "ManaBottlesToGoldExchange", 0), 1.0f);
				sodaPicked.transform.parent = transform;
			}
			else
			{
				if (GameLayer.GetThis().spellbookManabar)
				{
					// The x2 indicator appears only when spellbookManabar is set.
					TreasurePickedx2Soda(treasure.transform.position);
				}
			}	
		}
	}
	
	public void TreasurePickedx2Soda(Vector3 position)
	{
		StartCoroutine(TreasurePickedx2SodaIE(position));
	}
	
	private IEnumerator TreasurePickedx2SodaIE(Vector3 position)
	{
		GameObject itemX2 = CacheManager.GetThis().GetFromCache("item_x2", "objects");
		itemX2.transform.position = new Vector3(position.x, position.y, position.z);
		// The item rises 120 units over 0.6 seconds; the fade starts 0.3 seconds in, and the item
		// is then handed to DelayDestroy.
		StartCoroutine(MoveBy.Run(itemX2.transform, .6f, new Vector3(0, 120, 0)));
		
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.3f));
		
		yield return StartCoroutine(FadeTo.GetThis().Run(itemX2.transform, 0, 0));
		
		DelayDestroy.Run(itemX2, 0f);
	}
	
	public void ChangeManaDrop(int dropProb, int maxBottles)
	{
		// The dropped-bottle count is kept, so bottles already dropped still count toward the new
		// maximum.
		maxSodaBottlesDrop = maxBottles;
		sodaBottleDropProbability = dropProb;
	}
	
	public int GetCoinValueForCombo(int combo)
	{
		int coinValue = 0;
		
		// Combo 3 reads "Combo3", and combo 9 reads "Combo7+"; a missing key yields 0.
		if (combo <= maxDefinedComboValue)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Combo" + combo, 0);
		else
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Combo" + (maxDefinedComboValue + 1) + "+", 0);
		
		return coinValue;
	}

	public int GetCoinValueForCascade(int cascade)
	{
		int coinValue = 0;
		
		// Cascade 3 reads "Cascade5", 12 reads "Cascade15" and 30 reads "Cascade26+". The final
		// test is always true when reached.
		if (cascade < definedCascadeValue1)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + definedCascadeValue1, 0);
		else if (cascade < definedCascadeValue2)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + definedCascadeValue2, 0);
		else if (cascade < definedCascadeValue3)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + definedCascadeValue3, 0);
		else if (cascade < definedCascadeValue4)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + definedCascadeValue4, 0);
		else if (cascade < definedCascadeValue5)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + definedCascadeValue5, 0);
		else if (cascade >= definedCascadeValue5)
			coinValue = SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "Cascade" + (definedCascadeValue5 + 1) + "+", 0);
		
		return coinValue;
	}

	public int TradeSodaBottlesForGold(int numberOfBottles)	
	{
		// Gold scales linearly: bottles times the per-bottle rate.
		return SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "ManaBottlesToGoldExchange", 0) * numberOfBottles;
	}
	
	public int NumberOfTreasures()
	{
		return treasureArray.Count;
	}
	
	public void SetTutorial()
	{
		tutorial = true;
	}

	public void SetTutorialAvailableTreasures()
	{
		tutorialAvailableTreasures = true;
	}

	public void AddTutorialEliphaManaBottle()
	{
		GameObject treasure = CacheManager.GetThis().GetFromCache("treasure", "objects");
		// The tutorial bottle has a fixed position, is always touchable and belongs to the current
		// player. It is not counted in sodaBottlesDroped.
		treasure.transform.GetComponent<Treasure>().Init(Treasure.TreasureType.treasureMana, 1, (Vector2)new Vector3(100.0f, -400.0f, -2f),  Config.Latitude.S, 0, true, IsMultiplayer(), GameLayer.GetThis().currentGamePlayerData, true, true); 
		
		treasure.transform.parent = transform;
		treasure.transform.position = new Vector3(treasure.transform.position.x, treasure.transform.position.y, treasure.transform.position.z - 1);
		
		treasureArray.Add(treasure.gameObject);
	}
	
	public void AddSecretBonusTreasure(int value, Vector3 position)
	{
		GameObject treasure = CacheManager.GetThis().GetFromCache("treasure", "objects");
		// Secret bonus treasure is set up by its own initializer for this layer's player and is
		// tracked like any coin.
		treasure.transform.GetComponent<Treasure>().InitBonusSecret(value, position, gamePlayerData); 
		
		treasure.transform.parent = transform;
		treasure.transform.position = new Vector3(treasure.transform.position.x, treasure.transform.position.y, treasure.transform.position.z - 1);
		
		treasureArray.Add(treasure);
	}

	public int SodaBottlesGoldValue()
	{
		return SimpleJSON.MJsonTools.GetInt(currentRewardGroupDictionary, "ManaBottlesToGoldExchange", 0);
	}
}
