using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time, each on a fresh engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".prefs");
		EngineLoop.Reset();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		File.Delete(PlayerPrefs.FilePath);
	}

	/// <summary>The manager prefab as the start registers it; returns the cache manager it holds.</summary>
	protected static CacheManager Managers()
	{
		Program.RegisterManagerPrefab();
		return CacheManager.GetThis();
	}

	/// <summary>The managers, the camera and the fade that a scene change runs through; the layer it
	/// loads is marked by a child of its own name, as registered prefabs outlive a test.</summary>
	protected static void SceneChangeTo(string layerPrefab)
	{
		Managers();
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

	protected static Transform Child(Transform parent, string name, params Type[] components)
	{
		Transform child = new GameObject(name, components).transform;
		child.parent = parent;
		return child;
	}

	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}
}
