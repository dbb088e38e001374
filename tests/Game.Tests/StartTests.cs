/*
 * Boots the program for three frames and checks that GameManager holds the SceneManager and the
 * CacheManager singleton, and that the missing logo layer prefab was logged.
 */
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
	[Fact]
	public void StartGameReachesTheLogoSceneAndStopsAtItsPrefab()
	{
		Program.Boot();
		EngineLoop.RunFrames(3);
		GameObject manager = GameObject.Find("GameManager");
		Assert.NotNull(manager.GetComponent<SceneManager>());
		Assert.Same(manager.GetComponent<CacheManager>(), CacheManager.GetThis());
		Assert.Contains("Warning: Resources.Load(\"layers/logo_layer\"): not in the repository (a prefab or engine scene)", EngineLoop.Log);
	}
}
