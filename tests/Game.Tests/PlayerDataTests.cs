using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlayerDataTests : EngineTest
{
	public PlayerDataTests()
	{
		SteamAPI.Reset();
	}

	public override void Dispose()
	{
		SteamAPI.Reset();
		base.Dispose();
	}

	static void MakeProgress(PlayerData data)
	{
		data.gold = 120;
		data.pet = Pet.Type.Unisheep;
		// City02 of map01 is set to Cleared with a silver medal, and the true argument also marks
		// it closed, which AssertProgress checks through closedStatusForCity.
		data.SetStatus(City.Status.Cleared, true, Config.MedalType.Silver, "city02", "map01");
		data.SaveSharedPlayerData(true);
	}

	static void AssertProgress(PlayerData data)
	{
		Assert.Equal(120, data.gold);
		Assert.Equal(Pet.Type.Unisheep, data.pet);
		Assert.Equal(City.Status.Cleared, data.StatusForCity("city02", "map01"));
		Assert.True(data.closedStatusForCity("city02", "map01"));
		Assert.Equal(Config.MedalType.Silver, data.MedalForCity("city02", "map01"));
	}

	[Fact]
	public void ProgressSurvivesAFreshStartThroughPlayerPrefs()
	{
		MakeProgress(PlayerData.GetThis());

		EngineLoop.Reset();
		PlayerData data = PlayerData.GetThis();
		data.LoadSharedPlayerData();
		AssertProgress(data);

		// After ClearSavedData a fresh load finds the defaults: 0 gold and a locked city.
		data.ClearSavedData();
		EngineLoop.Reset();
		PlayerData.GetThis().LoadSharedPlayerData();
		Assert.Equal(0, PlayerData.GetThis().gold);
		Assert.Equal(City.Status.Locked, PlayerData.GetThis().StatusForCity("city02", "map01"));
	}

	// Progress saved to the Steam cloud, then a fresh start with no PlayerPrefs that asks for the
	// cloud file.
	static PlayerData FreshStartReadingTheCloud()
	{
		// Steam is marked initialized before the first load, so the save in MakeProgress also
		// writes to the cloud, and RunCallbacks finishes that write.
		SteamManager.Initialized = true;
		PlayerData.GetThis().LoadSharedPlayerData();
		MakeProgress(PlayerData.GetThis());
		SteamAPI.RunCallbacks();

		EngineLoop.Reset();
		// PlayerPrefs is deleted, so the only copy of the progress left is the one in the cloud.
		PlayerPrefs.DeleteAll();
		PlayerData data = PlayerData.GetThis();
		data.LoadSharedPlayerData();
		return data;
	}

	[Fact]
	public void ProgressSurvivesAFreshStartThroughTheSteamCloud()
	{
		PlayerData data = FreshStartReadingTheCloud();
		// The cloud read has not come back yet, so the data still holds the default 0 gold until
		// RunCallbacks delivers the saved progress.
		Assert.Equal(0, data.gold);
		SteamAPI.RunCallbacks();
		AssertProgress(data);
	}

	// A cloud read slower than the save manager's ten seconds keeps the save unloaded, so a save
	// then does not write the new start's progress over the cloud's.
	[Fact]
	public void ASlowCloudReadIsNotWrittenOver()
	{
		FreshStartReadingTheCloud();
		SaveGameManager save = GameObject.Find("SaveGameManager").GetComponent<SaveGameManager>();
		// Each of the 700 frames calls Create while the cloud read is still pending, since
		// RunCallbacks is not called inside the loop.
		for (int i = 0; i < 700; i++)
		{
			EngineLoop.RunFrame();
			save.Create();
		}
		// This save comes after the wait has run out; the reload below expects the cloud's
		// progress rather than the empty progress of this fresh start.
		PlayerData.GetThis().SaveSharedPlayerData(true);
		SteamAPI.RunCallbacks();

		EngineLoop.Reset();
		PlayerData data = PlayerData.GetThis();
		data.LoadSharedPlayerData();
		SteamAPI.RunCallbacks();
		AssertProgress(data);
	}

	// A cloud file that holds no save is passed over, and the progress is that of PlayerPrefs.
	[Fact]
	public void ACloudFileWithNoSaveInItLeavesTheLocalProgress()
	{
		MakeProgress(PlayerData.GetThis());
		MemoryStream other = new MemoryStream();
		// The cloud file holds a serialized string, not a save object.
		new BinaryFormatter().Serialize(other, "no save");
		SteamRemoteStorage.FileWriteAsync("Supermagical/SaveGameData.dat", other.ToArray(), (uint)other.Length);
		SteamAPI.RunCallbacks();

		EngineLoop.Reset();
		SteamManager.Initialized = true;
		PlayerData data = PlayerData.GetThis();
		data.LoadSharedPlayerData();
		SteamAPI.RunCallbacks();
		AssertProgress(data);
	}

	[Fact]
	public void AwardsReachTheAchievementsManagerOnceStatsAreIn()
	{
		SteamManager.Initialized = true;
		PlayerData.GetThis().LoadSharedPlayerData();
		// Before RefreshAwards the unlock is not expected to reach the achievements manager, even
		// after a frame and the callbacks.
		PlayerData.GetThis().UnlockAward((int)Award.Type.Map03);
		EngineLoop.RunFrame();
		SteamAPI.RunCallbacks();
		// EngineLoop.Log collects the messages logged during the test.
		Assert.DoesNotContain("Achievement 'ACH_5' unlocked!", EngineLoop.Log);

		PlayerData.GetThis().RefreshAwards();
		SteamAPI.RunCallbacks();
		Assert.Contains("Achievement 'ACH_5' unlocked!", EngineLoop.Log);
	}

	[Fact]
	public void StarsMedalsAndClearedMapsCountThePlayableCities()
	{
		string root = EngineLoop.ResourcesRoot;
		// A temporary resources root holds three maps, each with a Time city, a Pairs city and a
		// ChangeMap city, and the original root is restored in the finally block.
		EngineLoop.ResourcesRoot = Path.Combine(Path.GetTempPath(), "playerdata-maps-" + Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(EngineLoop.ResourcesRoot, "data/Maps"));
		foreach (string map in new[] {"map01", "map02", "map03"})
			File.WriteAllText(Path.Combine(EngineLoop.ResourcesRoot, "data/Maps/" + map + ".json"),
				"{\"CitiesOrder\":[\"a\",\"b\",\"c\"],\"Cities\":{\"a\":{\"Type\":\"Time\"},\"b\":{\"Type\":\"Pairs\"},\"c\":{\"Type\":\"ChangeMap\"}}}");
		try
		{
			PlayerData data = PlayerData.GetThis();
			data.currentCity = "a";
			// Of the Gold then Bronze medals, Gold is kept; of the 80 and 95 second times, the
			// lower 80 is kept.
			data.setMedalForCurrentCity(Config.MedalType.Gold);
			data.setMedalForCurrentCity(Config.MedalType.Bronze);
			data.SetTimeForCurrentCity(80f);
			data.SetTimeForCurrentCity(95f);
			// Four increments from no medal are expected to stop at Gold.
			for (int i = 0; i < 4; i++)
				data.incrementMedalForCity("b", "map01");
			Assert.Equal(Config.MedalType.Gold, data.MedalForCity("a", "map01"));
			Assert.Equal(80f, data.TimeForCity("a", "map01"));
			Assert.Equal(Config.MedalType.Gold, data.MedalForCity("b", "map01"));
			Assert.True(data.AllCityStarsForMap("map01"));
			// Gold on both a and b gives 6 stars; the expected total of 18 matches the Time and
			// Pairs cities of three maps at three stars each, so the ChangeMap cities are not
			// counted.
			Assert.Equal(6, data.ObtainedStars());
			Assert.Equal(18, data.TotalStars());

			data.SetStatus(City.Status.Cleared, false, Config.MedalType.Gold, "a", "map01");
			// With only a cleared, map01 is not yet all cleared, and clearing b is enough, so the
			// ChangeMap city c is not required.
			Assert.False(data.AllCityClearedForMap("map01"));
			data.SetStatus(City.Status.Cleared, false, Config.MedalType.Gold, "b", "map01");
			Assert.True(data.AllCityClearedForMap("map01"));
		}
		finally
		{
			Directory.Delete(EngineLoop.ResourcesRoot, true);
			EngineLoop.ResourcesRoot = root;
		}
	}

	[Fact]
	public void CandiesStopAtTheirMaximumAndUniqueItemsCountEverywhere()
	{
		PlayerData data = PlayerData.GetThis();
		// Adding 60 and then 60 more would give 120, but the count stops at 99, and 99 counts as
		// maxed.
		data.AddCandies(60, Config.SpriteColor.kBlue);
		Assert.False(data.CandiesMaxedForColor(Config.SpriteColor.kBlue));
		data.AddCandies(60, Config.SpriteColor.kBlue);
		Assert.Equal(99, data.CandiesforColor(Config.SpriteColor.kBlue));
		Assert.True(data.CandiesMaxedForColor(Config.SpriteColor.kBlue));

		// Token is counted per city and map, while an item bought for "all" and "all" is counted
		// for any city and map.
		data.AddBoughtItem("Token", "city01", "map01");
		data.AddBoughtItem("KeyGold", "all", "all");
		Assert.Equal(1, data.BoughtItemQuantity("Token", "city01", "map01"));
		Assert.Equal(0, data.BoughtItemQuantity("Token", "city02", "map01"));
		Assert.Equal(1, data.BoughtItemQuantity("KeyGold", "city02", "map02"));
		Assert.True(data.BoughtItem("Token"));
	}

	[Fact]
	public void WarlocksUnlockIntoFreeSlotsAndLevelUpOnceUnlocked()
	{
		PlayerData data = PlayerData.GetThis();
		// Elipha is unlocked with false and takes no slot; Papus and Giordano fill slots A and B,
		// and Nostradamus finds both slots taken.
		data.UnlockWarlock(Warlock.Type.Elipha, false);
		data.UnlockWarlock(Warlock.Type.Papus);
		data.UnlockWarlock(Warlock.Type.Giordano);
		data.UnlockWarlock(Warlock.Type.Nostradamus);
		Assert.Equal(Warlock.Type.Papus, data.warlockA);
		Assert.Equal(Warlock.Type.Giordano, data.warlockB);
		Assert.Equal(1, data.LevelForWarlock(Warlock.Type.Elipha));

		data.LevelUpWarlock(Warlock.Type.Papus);
		// Paracelso was never unlocked, so the level up leaves it at -1.
		data.LevelUpWarlock(Warlock.Type.Paracelso);
		Assert.Equal(2, data.LevelForWarlock(Warlock.Type.Papus));
		Assert.Equal(-1, data.LevelForWarlock(Warlock.Type.Paracelso));
	}
}
