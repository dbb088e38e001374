using UnityEngine;
using Xunit;

public class ScreensTests : EngineTest
{
	// The managers and the fade that a scene change runs through; the layer it loads is marked by
	// a child of its own name.
	static void Managers(string layerPrefab)
	{
		Resources.RegisterPrefab("layers/game_manager", () =>
		{
			GameObject g = new GameObject("game_manager");
			g.AddComponent<GameManager>();
			g.AddComponent<CacheManager>();
			g.AddComponent<SceneManager>();
			g.AddComponent<InputManager>();
			return g;
		});
		new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
		Resources.RegisterPrefab("objects/LoadingScreen", () =>
		{
			GameObject loading = new GameObject("LoadingScreen");
			new GameObject("loading_logo").transform.parent = loading.transform;
			new GameObject("background").AddComponent<SpriteRenderer>().transform.parent = loading.transform;
			return loading.AddComponent<LoadingScreen>().gameObject;
		});
		Resources.RegisterPrefab("layers/" + layerPrefab, () =>
		{
			GameObject layer = new GameObject(layerPrefab);
			new GameObject(layerPrefab).transform.parent = layer.transform;
			return layer;
		});
	}

	[Fact]
	public void TheSecretBonusIsMarkedPlayedForItsMapAtItsEnd()
	{
		Managers("map_scene");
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
		Managers("credits_layer");
		FinalStageLayer layer = Make<FinalStageLayer>();

		layer.StartCoroutine(layer.WhiteScreen());
		EngineLoop.RunFrames(200);

		Assert.NotNull(GameObject.Find("Layer").transform.Find("credits_layer"));
	}
}
