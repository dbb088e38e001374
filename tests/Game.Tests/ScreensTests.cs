using UnityEngine;
using Xunit;

public class ScreensTests : EngineTest
{
	[Fact]
	public void TheSecretBonusIsMarkedPlayedForItsMapAtItsEnd()
	{
		SceneChangeTo("map_scene");
		PlayerData playerData = PlayerData.GetThis();
		playerData.currentMap = "map02";
		// The stage name marks map02's secret bonus, so only map02's played flag may be set.
		playerData.currentCityStage = "map02_secretBonus";
		playerData.gold = 100;
		GameObject go = new GameObject("secret_bonus_layer");
		SecretBonusLayer layer = go.AddComponent<SecretBonusLayer>();
		new GameObject("EnemyGrid").AddComponent<EnemyGrid>().transform.parent = go.transform;
		layer.Init();
		// The match's gold replaces the player's 100 at the end.
		layer.currentTurnGamePlayerData_ = new GamePlayerData { gold = 600 };

		layer.GameCompleteDidFinish();
		// The frames leave time for the scene change to map_scene to finish.
		EngineLoop.RunFrames(150);

		Assert.True(playerData.secretBonusMap02Played);
		Assert.False(playerData.secretBonusMap01Played || playerData.secretBonusMap03Played);
		Assert.Equal(600, playerData.gold);
		Assert.NotNull(GameObject.Find("Layer").transform.Find("map_scene"));
	}

	[Fact]
	public void TheFinalStageHandsOnToTheCredits()
	{
		SceneChangeTo("credits_layer");
		FinalStageLayer layer = Make<FinalStageLayer>();

		layer.StartCoroutine(layer.WhiteScreen());
		// The white screen needs these frames before it changes to the credits.
		EngineLoop.RunFrames(200);

		Assert.NotNull(GameObject.Find("Layer").transform.Find("credits_layer"));
	}

	// The map's buildings are stones with no particles; they still get their collider.
	[Fact]
	public void AMapStoneWithNoParticlesGetsItsCollider()
	{
		Managers();
		MagicStone stone = Make<MagicStone>();
		stone.gameObject.AddComponent<BoxCollider2D>();
		new GameObject("glow", typeof(SpriteRenderer)).transform.parent = stone.transform;
		new GameObject("image", typeof(SpriteRenderer)).transform.parent = stone.transform;

		stone.Init("map03", "building_01", null, null, false, false, false);

		Assert.Equal(new Vector2(100f, 100f), stone.GetComponent<BoxCollider2D>().size);
	}

	// Outside a match the candy bag is checked against the player's own stock.
	[Fact]
	public void TheShopRefusesTheCandyBagOutsideAMatchWhenAColourIsFull()
	{
		Managers();
		AudioManager.Initialize();
		// 99 red candies is the maximum, so the bag cannot be bought.
		PlayerData.GetThis().SetCandies(99, Config.SpriteColor.kRed);
		MultiplayerShopConsumables shop = Make<MultiplayerShopConsumables>();
		shop.SFX_city_nope = Resources.Load<AudioClip>("Sounds/SFX/M002-MENU_CLICK");
		Card bag = Make<Card>();
		bag.name = "BagCandy";

		shop.TryBuyItem(bag);

		// The refusal is seen through the temporary sound object named after the nope clip.
		Assert.NotNull(GameObject.Find("sound_tmp_" + shop.SFX_city_nope.name));
	}
}
