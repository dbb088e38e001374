/*
 * Keeps the player's progress in a single PlayerData component that GetThis creates on first use,
 * on an object kept across scene loads. SavedFields picks the fields to keep by reflection. ToJson
 * turns them into one JSON text, and LoadSharedPlayerData writes a parsed text back into them
 * field by field. Most per-city, per-item, per-warlock and award facts are entries in the progress
 * Hashtable, under keys built from a prefix plus map, city or type names. Changes live only in
 * memory until SaveSharedPlayerData hands them to the save manager, and they reach storage only
 * when it is called with save set to true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;

/// <summary>
/// The player's progress. Every field below that is not NonSerialized is kept, as one JSON text
/// made by MJsonTools, under "playerData01" in the save manager (SteamSaveGameManager).
/// </summary>
public class PlayerData : MonoBehaviour {

	public enum Mode { Normal, ParcialUnlock, FullUnlock };

	// Debug modes: ParcialUnlock unlocks every city of the map, FullUnlock clears them too and
	// spends nothing.
	public static Mode mode = Mode.Normal;

	/// <summary>
	/// The only key under which the whole progress text is stored and read back.
	/// </summary>
	const string kSaveKey = "playerData01";
	/// <summary>
	/// Cap applied by SetCandies and tested by the Maxed checks; tokens, chewingGum, undoItem and
	/// the bomb counters are only tested against it here, never clamped.
	/// </summary>
	const int kMaxItems = 99;
	/// <summary>
	/// The level LevelUp sets directly, and the level CheckAwardWarlocksLeveledUp requires of each
	/// warlock.
	/// </summary>
	const int kMaxLevel = 2;
	/// <summary>
	/// The order matters: maps[0] is always unlocked, and ObtainedStars and TotalStars walk all
	/// three entries.
	/// </summary>
	static readonly string[] maps = {"map01", "map02", "map03"};
	// A city's stars are its medal's place here: bronze one, silver two, gold three.
	static readonly Config.MedalType[] medals = {Config.MedalType.None, Config.MedalType.Bronze, Config.MedalType.Silver, Config.MedalType.Gold};

	/// <summary>
	/// Cleared in OnDestroy, so the next GetThis builds a fresh instance.
	/// </summary>
	static PlayerData playerData;

	public int gold;
	public int totalGold;
	public int tokens;
	public int chewingGum;
	public int undoItem;
	public int mpBombsA;
	public int mpBombsB;
	public int exiledMinix;
	public int playedBronzeHordes;
	public int playedSilverHordes;
	public int playedGoldHordes;
	public int mpAvatarSelected;
	public int mpPetSelected;
	public int mpJewelSelected;
	/// <summary>
	/// Enum fields are written as their int value and read back through Enum.ToObject, so
	/// reordering an enum's members changes what older saves load into.
	/// </summary>
	public Warlock.Type mpPowerSelected = Warlock.Type.Elipha;
	public Warlock.Type warlockA = Warlock.Type.None;
	public Warlock.Type warlockB = Warlock.Type.None;
	public Dress.Type dress = Dress.Type.Default;
	public Pet.Type pet = Pet.Type.None;
	public WitchMap.Mount mount = WitchMap.Mount.None;
	public WitchMap.Orientation witchMapOrientation = WitchMap.Orientation.Right;
	public string equippedItem = string.Empty;
	public string currentMap = "map01";
	public string currentCity = string.Empty;
	public City.Type currentCityType = City.Type.Normal;
	public string currentCityStage = string.Empty;
	public string currentCityBoss = string.Empty;
	public string currentMultiplayerStage = string.Empty;
	public string lastClearedCity = string.Empty;
	public GameLayer.GameStatus endGameStatus = GameLayer.GameStatus.None;
	public bool colorBlindActivated;
	public bool introPlayed;
	public bool candyTutorialPlayed;
	public bool timeModeTutorialPlayed;
	public bool puzzleModeTutorialPlayed;
	public bool secretBonusMap01Played;
	public bool secretBonusMap02Played;
	public bool secretBonusMap03Played;
	// Cities, items, levels and awards, under keys such as "Status_map01_city02".
	Hashtable progress = new Hashtable();

	// This session only
	[NonSerialized] public bool showMainMenu = true;
	[NonSerialized] public bool showingMainMenu;
	[NonSerialized] public bool reloadMap;
	[NonSerialized] public bool refreshedAwards;
	[NonSerialized] public bool acceptingInvite;
	[NonSerialized] public bool mpServer;
	[NonSerialized] public int mpOpponentBombsA;
	[NonSerialized] public int mpOpponentBombsB;
	/// <summary>
	/// Ten slots indexed by (int)color in MpOpponentCandiesforColor.
	/// </summary>
	[NonSerialized] public int[] mpOpponentCandies = new int[10];
	/// <summary>
	/// NonSerialized so the snapshot of the defaults is not itself part of what is saved.
	/// </summary>
	[NonSerialized] string defaults;

	public static PlayerData GetThis()
	{
		if (playerData == null)
		{
			// AddComponent runs Awake at once on this new active object, so the defaults snapshot
			// is taken before any load can change the fields.
			GameObject playerDataObject = new GameObject("PlayerData");
			DontDestroyOnLoad(playerDataObject);
			playerData = playerDataObject.AddComponent<PlayerData>();
		}
		return playerData;
	}

	void Awake()
	{
		// What ClearSavedData goes back to
		defaults = ToJson();
	}

	void OnDestroy()
	{
		playerData = null;
	}

	//------------------------------------------
	// SAVING
	//------------------------------------------
	static FieldInfo[] SavedFields()
	{
		// Instance excludes the statics and constants, DeclaredOnly keeps MonoBehaviour's
		// inherited fields out, and NonPublic brings in progress.
		return Array.FindAll(typeof(PlayerData).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), field => !field.IsNotSerialized);
	}

	string ToJson()
	{
		Hashtable data = new Hashtable();
		foreach (FieldInfo field in SavedFields())
		{
			object value = field.GetValue(this);
			// Enums become plain numbers in the JSON; every other value, progress included, is
			// handed to the serializer as it is.
			data[field.Name] = field.FieldType.IsEnum ? Convert.ToInt32(value) : value;
		}
		return data.toJson();
	}

	// The managers live on objects of their own, made once; LogoLayer makes the save manager first.
	static T Manager<T>(string name) where T : Component
	{
		// The first call creates the object and adds T, and later calls find the same object by
		// its name.
		GameObject manager = GameObject.Find(name);
		if (manager == null)
		{
			manager = new GameObject(name);
			manager.AddComponent<T>();
		}
		return manager.GetComponent<T>();
	}

	/// <summary>
	/// Puts the progress in the save manager; save also writes it out.
	/// </summary>
	public void SaveSharedPlayerData(bool save = false)
	{
		SaveGameManager saveGameManager = Manager<SteamSaveGameManager>("SaveGameManager");
		// Replaces the whole text under the key each time; without save it stays only in the
		// manager.
		saveGameManager.SetString(kSaveKey, ToJson());
		if (save)
			saveGameManager.Save();
	}

	/// <summary>
	/// With a Steam cloud file the read ends later, and SteamSaveGameManager loads its text again.
	/// The achievements manager starts here too, so its stats are in before the first award.
	/// </summary>
	public void LoadSharedPlayerData()
	{
		SaveGameManager saveGameManager = Manager<SteamSaveGameManager>("SaveGameManager");
		// Create runs before GetString so the manager is ready before the text is read.
		saveGameManager.Create();
		AchievementsManager();
		LoadSharedPlayerData(saveGameManager.GetString(kSaveKey, string.Empty));
	}

	/// <summary>
	/// An empty or unreadable text changes nothing, so a new player keeps the defaults.
	/// </summary>
	public void LoadSharedPlayerData(string json)
	{
		Hashtable data = json.hashtableFromJson();
		if (data == null)
			return;
		foreach (FieldInfo field in SavedFields())
		{
			// A field absent from the text keeps its current value, so a save made before a field
			// existed leaves that field as it is.
			if (!data.ContainsKey(field.Name))
				continue;
			object value = data[field.Name];
			// Enums come back from ints, the progress table is assigned as parsed, and anything
			// else goes through Convert.ChangeType, so a parsed number becomes the field's int or
			// float.
			if (field.FieldType.IsEnum)
				value = Enum.ToObject(field.FieldType, Convert.ToInt32(value));
			else if (field.FieldType != typeof(Hashtable))
				value = Convert.ChangeType(value, field.FieldType);
			field.SetValue(this, value);
		}
	}

	public void ClearSavedData()
	{
		// The defaults text holds every saved field, including the empty progress table, so every
		// saved field is overwritten; the reset is then written out at once.
		LoadSharedPlayerData(defaults);
		SaveSharedPlayerData(true);
	}

	void Count(string key)
	{
		// A key that was never counted starts from what GetInt returns for a missing key.
		progress[key] = progress.GetInt(key) + 1;
	}

	//------------------------------------------
	// AWARDS
	//------------------------------------------
	static Achievements AchievementsManager()
	{
		// Create is called on every use, including each UnlockAward.
		Achievements achievements = Manager<SteamAchievementsManager>("AchievementsManager");
		achievements.Create();
		return achievements;
	}

	public void UnlockAward(int award)
	{
		// Stored in progress before it is sent, so RefreshAwards can send it again later.
		progress["Award_" + award] = true;
		AchievementsManager().UnlockAchievement("ACH_" + award);
	}

	/// <summary>
	/// Sends every kept award again, for those won while the achievements could not take them.
	/// </summary>
	public void RefreshAwards()
	{
		// The keys are copied first because UnlockAward writes into progress, and that write would
		// break an enumeration running over the live key collection.
		foreach (string key in new ArrayList(progress.Keys))
		{
			if (key.StartsWith("Award_"))
				UnlockAward(int.Parse(key.Substring(6)));
		}
	}

	/// <summary>
	/// Ogmios always fights at level 2 (Warlock.PostInit), so the award wants the others levelled up.
	/// </summary>
	public void CheckAwardWarlocksLeveledUp()
	{
		// Walks the types from Elipha up to but not including Ogmios in enum order; a locked
		// warlock (-1) also stops the check.
		for (Warlock.Type type = Warlock.Type.Elipha; type < Warlock.Type.Ogmios; type++)
		{
			if (LevelForWarlock(type) < kMaxLevel)
				return;
		}
		UnlockAward((int)Award.Type.WarlocksLeveledUp);
	}

	public void CheckAwardAllPetsAndHats()
	{
		// Every Pet.Type from 0 below kPetAmount, then every Dress.Type below kDressAmount, must
		// be unlocked; the first one missing ends the check without an award.
		for (int i = 0; i < Pet.kPetAmount; i++)
		{
			if (!unlockedPet((Pet.Type)i))
				return;
		}
		for (int i = 0; i < Dress.kDressAmount; i++)
		{
			if (!unlockedDress((Dress.Type)i))
				return;
		}
		UnlockAward((int)Award.Type.AllPetsAndHats);
	}

	//------------------------------------------
	// CITIES AND MAPS
	//------------------------------------------
	public void SetStatus(City.Status status, bool closed, Config.MedalType medal, string city, string map)
	{
		// The three facts are written together, with the enums stored as ints.
		progress["Status_" + map + "_" + city] = (int)status;
		progress["Closed_" + map + "_" + city] = closed;
		progress["Medal_" + map + "_" + city] = (int)medal;
	}

	public City.Status StatusForCity(string city, string map)
	{
		// A city with no entry reads as Locked.
		return (City.Status)progress.GetInt("Status_" + map + "_" + city, (int)City.Status.Locked);
	}

	public City.Status statusForCurrentCity()
	{
		return StatusForCity(currentCity, currentMap);
	}

	public bool closedStatusForCity(string city, string map)
	{
		return progress.GetBool("Closed_" + map + "_" + city);
	}

	public Config.MedalType MedalForCity(string city, string map)
	{
		return (Config.MedalType)progress.GetInt("Medal_" + map + "_" + city, (int)Config.MedalType.None);
	}

	int StarsForCity(string city, string map)
	{
		// Gives 0 for None up to 3 for Gold.
		return Array.IndexOf(medals, MedalForCity(city, map));
	}

	/// <summary>
	/// A replay keeps the better medal.
	/// </summary>
	public void setMedalForCurrentCity(Config.MedalType medal)
	{
		// Example: Silver stored (2 stars) and Bronze given (1) leaves Silver in place.
		if (Array.IndexOf(medals, medal) > StarsForCity(currentCity, currentMap))
			progress["Medal_" + currentMap + "_" + currentCity] = (int)medal;
	}

	/// <summary>
	/// Each game won there raises the medal a step, up to gold.
	/// </summary>
	public void incrementMedalForCity(string city, string map)
	{
		// Min holds the index at 3: None becomes Bronze, Silver becomes Gold, and Gold stays Gold.
		progress["Medal_" + map + "_" + city] = (int)medals[Mathf.Min(StarsForCity(city, map) + 1, medals.Length - 1)];
	}

	public void incrementMedalForCurrentCity()
	{
		incrementMedalForCity(currentCity, currentMap);
	}

	/// <summary>
	/// Keeps the best (shortest) time; 0 is no time, as a boss gives.
	/// </summary>
	public void SetTimeForCurrentCity(float time)
	{
		float best = TimeForCity(currentCity, currentMap);
		// Example: with no stored time, any positive time is kept; with 42.5 stored, 40 replaces
		// it but 45 does not.
		if (time > 0 && (best <= 0 || time < best))
			progress["Time_" + currentMap + "_" + currentCity] = time;
	}

	public float TimeForCity(string city, string map)
	{
		return progress.GetFloat("Time_" + map + "_" + city);
	}

	public void setMoneybagsClearStatus(bool status, string city, string map)
	{
		progress["Moneybags_" + map + "_" + city] = status;
	}

	public bool MoneybagClearStatusForCity(string city, string map)
	{
		return progress.GetBool("Moneybags_" + map + "_" + city);
	}

	public void AddPickedMoneyBagOnMap(string map)
	{
		Count("PickedMoneyBags_" + map);
	}

	public void addPickedMitem(string mitem, string city, string map)
	{
		progress["Mitem_" + map + "_" + city + "_" + mitem] = true;
	}

	public bool pickedMitem(string mitem, string city, string map)
	{
		return progress.GetBool("Mitem_" + map + "_" + city + "_" + mitem);
	}

	public void SetStoryPlayerForMap(string map)
	{
		progress["Story_" + map] = true;
	}

	public bool StoryPlayedForMap(string map)
	{
		return progress.GetBool("Story_" + map);
	}

	/// <summary>
	/// map01 is where the game starts; every other map is first entered through its story.
	/// </summary>
	public List<string> UnlockedMaps()
	{
		List<string> unlockedMaps = new List<string>();
		foreach (string map in maps)
		{
			// The first map needs no story to be unlocked.
			if (map == maps[0] || StoryPlayedForMap(map))
				unlockedMaps.Add(map);
		}
		return unlockedMaps;
	}

	/// <summary>
	/// [name, City.Type] of each city of data/Maps/&lt;map&gt; that has a game, in CitiesOrder: all but
	/// the ChangeMap and Portal ones.
	/// </summary>
	public ArrayList AllPlayableCitiesandTypesForMap(string map)
	{
		// The map's text asset is loaded and parsed on every call, so ObtainedStars and TotalStars
		// parse all three maps each time.
		Hashtable mapDictionary = MJsonTools.hashtableFromJson((Resources.Load("data/Maps/" + map, typeof(TextAsset)) as TextAsset).text);
		ArrayList cities = new ArrayList();
		foreach (string city in mapDictionary.GetKey<ArrayList>("CitiesOrder"))
		{
			// The city's type comes from the "Type" string in its entry under "Cities".
			City.Type type = City.TypeForString(mapDictionary.GetKey<Hashtable>("Cities", city).GetKey<string>("Type"));
			if (type != City.Type.ChangeMap && type != City.Type.Portal)
				cities.Add(new ArrayList {city, type});
		}
		return cities;
	}

	public bool AllCityClearedForMap(string map)
	{
		foreach (ArrayList city in AllPlayableCitiesandTypesForMap(map))
		{
			// A map with no playable city counts as all cleared.
			if (StatusForCity((string)city[0], map) != City.Status.Cleared)
				return false;
		}
		return true;
	}

	public bool AllCityStarsForMap(string map)
	{
		foreach (ArrayList city in AllPlayableCitiesandTypesForMap(map))
		{
			// Only Gold counts here, so a map with no playable city also passes.
			if (MedalForCity((string)city[0], map) != Config.MedalType.Gold)
				return false;
		}
		return true;
	}

	public int ObtainedStars()
	{
		int stars = 0;
		foreach (string map in maps)
		{
			foreach (ArrayList city in AllPlayableCitiesandTypesForMap(map))
				stars += StarsForCity((string)city[0], map);
		}
		return stars;
	}

	public int TotalStars()
	{
		int stars = 0;
		foreach (string map in maps)
			stars += AllPlayableCitiesandTypesForMap(map).Count * (medals.Length - 1);
		return stars;
	}

	//------------------------------------------
	// ITEMS
	//------------------------------------------
	/// <summary>
	/// Unique items are bought under "all"/"all" and count in every city.
	/// </summary>
	public void AddBoughtItem(string item, string city, string map)
	{
		// Records both a once-bought flag and a count kept per map and city.
		progress["Bought_" + item] = true;
		Count("Bought_" + item + "_" + map + "_" + city);
	}

	public bool BoughtItem(string item)
	{
		return progress.GetBool("Bought_" + item);
	}

	public int BoughtItemQuantity(string item, string city, string map)
	{
		int quantity = progress.GetInt("Bought_" + item + "_" + map + "_" + city);
		// Example: bought twice in city02 of map01 and once under all/all gives 2 + 1 = 3; asking
		// for "all" itself does not add the all/all count a second time.
		if (city != "all")
			quantity += progress.GetInt("Bought_" + item + "_all_all");
		return quantity;
	}

	public void SetEquippedItem(string item)
	{
		equippedItem = item;
	}

	public int CandiesforColor(Config.SpriteColor color)
	{
		return progress.GetInt("Candies_" + color);
	}

	public int MpOpponentCandiesforColor(Config.SpriteColor color)
	{
		return mpOpponentCandies[(int)color];
	}

	public void SetCandies(int number, Config.SpriteColor color)
	{
		// Only the top is capped: 95 + 10 stores 99, and a negative number lowers the count with
		// no floor.
		progress["Candies_" + color] = Mathf.Min(number, kMaxItems);
	}

	public void AddCandies(int number, Config.SpriteColor color)
	{
		SetCandies(CandiesforColor(color) + number, color);
	}

	public void AddCandiesForAllColors(int number)
	{
		// The loop includes kLastValidColor itself.
		for (int i = 0; i <= (int)Config.GetThis().kLastValidColor; i++)
			AddCandies(number, (Config.SpriteColor)i);
	}

	public bool CandiesMaxedForColor(Config.SpriteColor color)
	{
		return CandiesforColor(color) >= kMaxItems;
	}

	public bool CandiesMaxedForAnyColor()
	{
		for (int i = 0; i <= (int)Config.GetThis().kLastValidColor; i++)
		{
			if (CandiesMaxedForColor((Config.SpriteColor)i))
				return true;
		}
		return false;
	}

	/// <summary>
	/// These only report the cap; the counters are not clamped in this class.
	/// </summary>
	public bool TokensMaxed() { return tokens >= kMaxItems; }
	public bool ChewingGumsMaxed() { return chewingGum >= kMaxItems; }
	public bool UndoItemsMaxed() { return undoItem >= kMaxItems; }
	public bool MultiplayerBombsAMaxed() { return mpBombsA >= kMaxItems; }
	public bool MultiplayerBombsBMaxed() { return mpBombsB >= kMaxItems; }

	public void AddBoughtCandy() { Count("BoughtCandies"); }
	public void AddBoughtSodaBottle() { Count("BoughtSodaBottles"); }
	public void AddBrokenPinyataForSmall(bool isSmall) { Count(isSmall ? "BrokenSmallPinyatas" : "BrokenPinyatas"); }
	public void AddCompleteToStage(string stage) { Count("Complete_" + stage); }
	public void addExiledMinix() { exiledMinix++; }

	public void UnlockSpellBook(Spellbook.Type type) { progress["Spellbook_" + type] = true; }
	public bool UnlockedSpellbook(Spellbook.Type type) { return progress.GetBool("Spellbook_" + type); }
	public void unlockPet(Pet.Type type) { progress["Pet_" + type] = true; }
	public bool unlockedPet(Pet.Type type) { return progress.GetBool("Pet_" + type); }
	public void unlockDress(Dress.Type type) { progress["Dress_" + type] = true; }
	public bool unlockedDress(Dress.Type type) { return progress.GetBool("Dress_" + type); }

	//------------------------------------------
	// WARLOCKS: -1 locked, 1 unlocked, kMaxLevel levelled up
	//------------------------------------------
	public int LevelForWarlock(Warlock.Type type)
	{
		// A warlock with no entry reads as -1, locked.
		return progress.GetInt("Warlock_" + type, -1);
	}

	/// <summary>
	/// A new warlock takes a free slot, unless equip is false (the tower tutorial sets the slots).
	/// </summary>
	public void UnlockWarlock(Warlock.Type type, bool equip = true)
	{
		// A warlock that is already unlocked or levelled up keeps its level, and the slots stay as
		// they are.
		if (LevelForWarlock(type) != -1)
			return;
		progress["Warlock_" + type] = 1;
		// Fills A first, then B; with both slots taken the warlock is unlocked but not equipped.
		if (equip && warlockA == Warlock.Type.None)
			warlockA = type;
		else if (equip && warlockB == Warlock.Type.None)
			warlockB = type;
	}

	void LevelUp(string key)
	{
		// A locked entry (-1) is left locked; an unlocked one jumps straight to kMaxLevel.
		if (progress.GetInt(key, -1) != -1)
			progress[key] = kMaxLevel;
	}

	public void LevelUpWarlock(Warlock.Type type) { LevelUp("Warlock_" + type); }
	public int LevelForMultiplayerPower(Warlock.Type type) { return progress.GetInt("Power_" + type, -1); }
	public void UnlockMultiplayerPower(Warlock.Type type) { progress["Power_" + type] = 1; }
	public void LevelUpMultiplayerPower(Warlock.Type type) { LevelUp("Power_" + type); }

	//------------------------------------------
	// MULTIPLAYER
	//------------------------------------------
	public void UnlockMultiplayerItem(MultiplayerMenuScene.ItemType type, int item)
	{
		// The key joins the item type's name and index, for example "MpAvatar_3".
		progress["Mp" + type + "_" + item] = true;
	}

	public bool UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType type, int item)
	{
		return progress.GetBool("Mp" + type + "_" + item);
	}

	static int MultiplayerItemsCount(MultiplayerMenuScene.ItemType type)
	{
		// Any type other than Avatar or Pet is counted as jewels.
		if (type == MultiplayerMenuScene.ItemType.Avatar)
			return MultiplayerAvatar.kNumberOfAvatars;
		return type == MultiplayerMenuScene.ItemType.Pet ? MultiplayerPet.kNumberOfPets : MultiplayerJewel.kNumberOfJewels;
	}

	int MultiplayerItemsUnlocked(MultiplayerMenuScene.ItemType type)
	{
		int unlocked = 0;
		// Only indices 0 to count - 1 are checked, so entries beyond that range are never counted.
		for (int i = 0; i < MultiplayerItemsCount(type); i++)
		{
			if (UnlockedMultiplayerItem(type, i))
				unlocked++;
		}
		return unlocked;
	}

	public bool UnlockedAllItems(MultiplayerMenuScene.ItemType type)
	{
		return MultiplayerItemsUnlocked(type) == MultiplayerItemsCount(type);
	}

	public int AvatarsUnlocked() { return MultiplayerItemsUnlocked(MultiplayerMenuScene.ItemType.Avatar); }
	public int PetsUnlocked() { return MultiplayerItemsUnlocked(MultiplayerMenuScene.ItemType.Pet); }
	public int JewelsUnlocked() { return MultiplayerItemsUnlocked(MultiplayerMenuScene.ItemType.Jewel); }

	public bool IsLastPlayedHerd(int horde)
	{
		// {0:00} pads the number to two digits: horde 3 matches "multiplayer_herd03" and horde 12
		// matches "multiplayer_herd12".
		return currentMultiplayerStage == string.Format("multiplayer_herd{0:00}", horde);
	}
}
