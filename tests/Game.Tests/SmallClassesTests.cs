/*
 * Covers DelayDestroy with and without an object pool, and the three PauseMenu choices, each of
 * which must end with its layer prefab loaded through a scene change.
 */
using System;
using UnityEngine;
using Xunit;

public class SmallClassesTests : EngineTest
{
	[Fact]
	public void DelayDestroyReturnsAPooledObjectToItsPoolAfterTheDelay()
	{
		Resources.RegisterPrefab("objects/spark", () => new GameObject("spark"));
		CacheManager cache = Managers();
		GameObject spark = cache.GetFromCache("spark", "objects");
		// Reparenting away from the cache makes the later return visible as a parent change back
		// to the cache's transform.
		spark.transform.parent = new GameObject("layer").transform;

		DelayDestroy.Run(spark, 0.5f);
		// Twenty frames fall short of the half-second delay, and forty pass it.
		EngineLoop.RunFrames(20);
		Assert.True(spark.activeSelf);
		EngineLoop.RunFrames(20);

		Assert.False(spark.activeSelf);
		Assert.Same(cache.transform, spark.transform.parent);
		// The same instance comes back out of the cache, so the object was pooled again and not
		// destroyed.
		Assert.Same(spark, cache.GetFromCache("spark", "objects"));
	}

	[Fact]
	public void DelayDestroyDestroysAnObjectThatHasNoPool()
	{
		Managers();
		GameObject loose = new GameObject("loose");

		DelayDestroy.Run(loose);
		EngineLoop.RunFrames(2);

		// The comparison goes through the engine's == on objects, which counts a destroyed
		// GameObject as null.
		Assert.True(loose == null);
	}

	// MapPopups' confirmation popups call the choices; the menu itself is a prefab, so it stays
	// inactive here. Each choice leaves the battle through SceneManager.
	static Transform RunChoice(string layerPrefab, Action<PauseMenu> choice)
	{
		SceneChangeTo(layerPrefab);
		GameObject menu = new GameObject("pause_menu");
		menu.SetActive(false);

		choice(menu.AddComponent<PauseMenu>());
		EngineLoop.RunFrames(120);
		// SceneChangeTo's factory gives the loaded layer a child named after its prefab, so
		// finding that child under Layer shows which scene was reached.
		return GameObject.Find("Layer").transform.Find(layerPrefab);
	}

	[Fact]
	public void BackToMapChangesToTheMapLayer()
	{
		Assert.NotNull(RunChoice("map_scene", menu => menu.BackToMap()));
	}

	[Fact]
	public void RestartBattleLoadsTheCitysBattleAgain()
	{
		Assert.NotNull(RunChoice("game_layer", menu => menu.RestartBattle()));
	}

	[Fact]
	public void QuitToMainMenuGoesToTheMapWithTheMainMenuShown()
	{
		// Cleared first, so the last assert shows that QuitToMainMenu set it.
		PlayerData.GetThis().showMainMenu = false;
		Assert.NotNull(RunChoice("map_scene", menu => menu.QuitToMainMenu()));
		Assert.True(PlayerData.GetThis().showMainMenu);
	}
}
