/*
 * Reads the shipped data through the game's own loaders and checks values picked from it: string
 * tables and their fallbacks, the playable cities per map, shop items, ingredient packs, warlock
 * powers, treasure rewards, map waves, multiplayer avatars and pets, and the credits scroll.
 * Several tests first call Managers() to register the manager prefab, and register any other
 * prefab the code under test loads as a bare GameObject factory.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

// The shipped data files, each read through the game's own reader.
public class DataTests : EngineTest
{
	[Fact]
	public void StringsReadLocalizableAndCreditsWithFallbacks()
	{
		StringResources strings = StringResources.GetThis();
		Assert.Equal("Items Won", strings.GetString("Pairs_ItemsWon"));
		// The second argument is the fallback, unused here as both keys exist, so the marker text
		// comes back unchanged.
		Assert.Equal("$%&TITLE", strings.GetString("credits001", "Credits"));
		Assert.Equal("$%&END", strings.GetString("credits009", "Credits"));
		// A missing key gives the fallback, and with none the key itself.
		Assert.Equal("Credits", strings.GetString("credits999", "Credits"));
		Assert.Equal("no_such_key", strings.GetString("no_such_key"));
	}

	[Fact]
	public void MapsReachEveryPlayableCityType()
	{
		PlayerData data = PlayerData.GetThis();
		ArrayList map01 = data.AllPlayableCitiesandTypesForMap("map01");
		ArrayList map02 = data.AllPlayableCitiesandTypesForMap("map02");
		// Each entry is an ArrayList whose element 1 is the City.Type, so the expected arrays give
		// the types in map order, with Normal twice on map01.
		Assert.Equal(new[] {City.Type.Normal, City.Type.Time, City.Type.Puzzle, City.Type.Normal, City.Type.Bomb}, Array.ConvertAll(map01.ToArray(), c => (City.Type)((ArrayList)c)[1]));
		Assert.Equal(new[] {City.Type.Pairs, City.Type.Boss}, Array.ConvertAll(map02.ToArray(), c => (City.Type)((ArrayList)c)[1]));
		// The ChangeMap arrival and the Portal of map03 are left out: only its Boss counts.
		Assert.Single(data.AllPlayableCitiesandTypesForMap("map03"));
	}

	[Fact]
	public void TheItemCatalogueGivesTypesQuantitiesAndNames()
	{
		// ItemForName looks an item up by its id name; the shown name is a separate string key,
		// resolved through StringResources below.
		Assert.Equal(ShopItem.Type.Unlimited, ShopItem.ItemForName("CandyRed").type);
		ShopItem key = ShopItem.ItemForName("KeyWood");
		Assert.Equal(ShopItem.Type.Unique, key.type);
		Assert.Equal("Wooden Key", StringResources.GetThis().GetString(key.nameString));
		ShopItem icecream = ShopItem.ItemForName("Icecream01");
		Assert.Equal(ShopItem.Type.Limited, icecream.type);
		// Limited stock is asked per city and map; on the fresh player data of each test three
		// Icecream01 remain in city04 of map01.
		Assert.Equal(3, icecream.QuantityRemainingInCity("city04", "map01"));
	}

	[Fact]
	public void AnIngredientPackCreditsItsSpellbookIngredients()
	{
		// Buying the pack credits the ingredients it holds: Ingredient01 and Ingredient02 count as
		// bought afterwards, Ingredient03 does not.
		ShopLayer.ProcessItem("IngredientPackCandymagic", true);
		Assert.True(PlayerData.GetThis().BoughtItem("Ingredient01"));
		Assert.True(PlayerData.GetThis().BoughtItem("Ingredient02"));
		Assert.False(PlayerData.GetThis().BoughtItem("Ingredient03"));
	}

	[Fact]
	public void EachWarlockReadsItsPowers()
	{
		Managers();
		// The component types are ordered so that index i matches Warlock.Type i and the sprite
		// plist warlock(i + 1), from warlock1 to warlock6.
		Type[] kinds = {typeof(WarlockParacelso), typeof(WarlockElipha), typeof(WarlockNostradamus), typeof(WarlockPapus), typeof(WarlockGiordano), typeof(WarlockOgmios)};
		for (int i = 0; i < kinds.Length; i++)
		{
			Warlock warlock = (Warlock)new GameObject("warlock").AddComponent(kinds[i]);
			warlock.InitWithSpritePlist("warlock" + (i + 1), "warlock" + (i + 1));
			warlock.type = (Warlock.Type)i;
			warlock.level = 1;
			// The type name is the failure message, naming the warlock whose mana cost read as
			// zero or less.
			Assert.True(warlock.ManaCost() > 0, kinds[i].Name);
		}
	}

	[Fact]
	public void BattleRewardsComeFromTheMapsGroup()
	{
		Managers();
		// A foreach variable is captured per iteration, so each registered factory makes an object
		// named after its own prefab.
		foreach (string name in new[] {"treasure", "treasure_picked_scroll", "treasureAura"})
			Resources.RegisterPrefab("objects/" + name, () => new GameObject(name));
		// The current map decides which map's group the rewards are read from, so the numbers
		// below belong to map02.
		PlayerData.GetThis().currentMap = "map02";
		GameLayer.gameLayer = Make<GameLayer>();
		TreasureLayer treasures = TreasureLayer.GetThis();
		treasures.Init(0, 0, 100, null);
		// Combos of 4 and 9 give 30 and 75 coins, a cascade of 12 gives 24, and 3 soda bottles
		// trade for 150 gold.
		Assert.Equal(30, treasures.GetCoinValueForCombo(4));
		Assert.Equal(75, treasures.GetCoinValueForCombo(9));
		Assert.Equal(24, treasures.GetCoinValueForCascade(12));
		Assert.Equal(150, treasures.TradeSodaBottlesForGold(3));
	}

	[Fact]
	public void WavesBuildTheirGroupsFromTheMapConfig()
	{
		Managers();
		Resources.RegisterPrefab("Map/wave_01", () => new GameObject("wave_01"));
		Resources.RegisterPrefab("Map/wave_02", () => new GameObject("wave_02"));
		MapLayer map = Make<MapLayer>();
		// The -6 passed to Init turns up as the z of the placed wave objects, as the expected
		// position shows.
		Transform waves = Waves.Init(map, -6f).transform;
		// Find walks a path of child names; group01 holds two children and group02 one.
		Assert.Equal(2, waves.Find("group01").childCount);
		Assert.Equal(new Vector3(300f, 400f, -6f), waves.Find("group01").GetChild(0).position);
		Assert.Equal(1, waves.Find("group02").childCount);
	}

	[Fact]
	public void MultiplayerAvatarsAndPetsReadTheirItemsAndPoses()
	{
		MultiplayerAvatar avatar = Make<MultiplayerAvatar>();
		avatar.InitAvatarWithType(0);
		// Avatar type 0 faces the other way through a negative x scale, while type 2 keeps a scale
		// of 1; the name string and price come from its itemInfo.
		Assert.Equal(-1f, avatar.transform.localScale.x);
		Assert.Equal("Avatar 1", avatar.itemInfo.nameString);
		Assert.Equal(250, avatar.itemInfo.price);
		avatar.InitAvatarWithType(2);
		Assert.Equal(1f, avatar.transform.localScale.x);
		MultiplayerPet pet = Make<MultiplayerPet>();
		pet.InitWithType(1);
		// Pet type 1 is flipped the same way and reads its name string as Pet 2.
		Assert.Equal(-1f, pet.transform.localScale.x);
		Assert.Equal("Pet 2", pet.itemInfo.nameString);
	}

	[Fact]
	public void CreditsRunUpToTheirEndMarker()
	{
		Managers();
		// The loading screen and credits_label prefabs and a camera tagged MainCamera are set up
		// before Init runs.
		Resources.RegisterPrefab("objects/LoadingScreen", () => new GameObject("LoadingScreen").AddComponent<LoadingScreen>().gameObject);
		Resources.RegisterPrefab("objects/credits_label", () => new GameObject("credits_label", typeof(TextMesh), typeof(MeshRenderer)));
		new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
		CreditsLayer credits = Make<CreditsLayer>();
		credits.Init();
		EngineLoop.RunFrames(300);
		// Five shown lines: two titles and three names; the blank, the markers and the END make none.
		Assert.Equal(5, credits.transform.childCount);
		// Each line is gone after its 10 s climb, and none follows the END.
		EngineLoop.RunFrames(600);
		Assert.Equal(0, credits.transform.childCount);
		// An empty MoveTo.elements shows that no moved object is left in MoveTo's list either.
		Assert.Empty(MoveTo.elements);
	}
}
