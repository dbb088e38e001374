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
		playerData.currentCityStage = "map02_secretBonus";
		playerData.gold = 100;
		GameObject go = new GameObject("secret_bonus_layer");
		SecretBonusLayer layer = go.AddComponent<SecretBonusLayer>();
		new GameObject("EnemyGrid").AddComponent<EnemyGrid>().transform.parent = go.transform;
		layer.Init();
		layer.currentTurnGamePlayerData_ = new GamePlayerData { gold = 600 };

		layer.GameCompleteDidFinish();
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
		EngineLoop.RunFrames(200);

		Assert.NotNull(GameObject.Find("Layer").transform.Find("credits_layer"));
	}
}
