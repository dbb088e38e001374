// The start: does what Unity does to start the game (the main scene's camera and StartGame object, the
// "layers/game_manager" prefab with the manager components), then runs the frame loop and prints the log.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 120;
		EngineLoop.EchoLog = true;
		Boot();
		EngineLoop.RunFrames(frames);
		Console.WriteLine("Ran " + frames + " frames.");
		return 0;
	}

	/// <summary>The main scene and the manager prefab; the first frame then runs StartGame.Start.</summary>
	public static void Boot()
	{
		RegisterManagerPrefab();
		GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraAdaptable), typeof(FullScreenPlayback));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("StartGame", typeof(StartGame));
	}

	/// <summary>The "layers/game_manager" prefab: the object holding the managers that the code looks up on it.</summary>
	public static void RegisterManagerPrefab()
	{
		Resources.RegisterPrefab("layers/game_manager", () =>
			new GameObject("game_manager", typeof(GameManager), typeof(SceneManager), typeof(CacheManager), typeof(InputManager)));
	}
}
