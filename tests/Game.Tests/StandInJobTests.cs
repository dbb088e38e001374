using System.Collections;
using System.Collections.Generic;
using Steamworks;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SteamAchievementTests : EngineTest
{
	/// <summary>
	/// SteamAPI keeps its own static state, so it is reset before the base clears the engine and
	/// deletes the prefs file.
	/// </summary>
	public override void Dispose() { SteamAPI.Reset(); base.Dispose(); }

	SteamAchievementsManager StartManagers()
	{
		new GameObject("SteamManager", typeof(SteamManager));
		var achievements = Make<SteamAchievementsManager>();
		EngineLoop.RunFrame();
		achievements.Create();
		EngineLoop.RunFrames(2);
		return achievements;
	}

	[Fact]
	public void UnlocksAnAchievementThroughSteamOnceInitialized()
	{
		// Initialized is set before the managers start, so the unlock goes through and logs its
		// message.
		SteamManager.Initialized = true;
		StartManagers().UnlockAchievement("ACH_WIN");
		EngineLoop.RunFrames(2);
		Assert.Contains("Achievement 'ACH_WIN' unlocked!", EngineLoop.Log);
	}

	[Fact]
	public void DoesNothingWithoutSteam()
	{
		// The unlock is asked while Steam is not initialized; turning Initialized on afterwards
		// must not replay it, so no unlock line is logged.
		StartManagers().UnlockAchievement("ACH_WIN");
		SteamManager.Initialized = true;
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain("Achievement 'ACH_WIN' unlocked!", EngineLoop.Log);
	}
}

public class JsonReaderTests
{
	[Fact]
	public void ReadsNestedValuesAndDefaultsFromADecodedDocument()
	{
		Hashtable doc = "{\"a\": {\"n\": 3, \"f\": 1.5, \"b\": true}, \"s\": \"x\"}".hashtableFromJson();
		Assert.Equal(3, doc.GetInt("a", "n"));
		Assert.Equal(1.5f, doc.GetFloat("a", "f"));
		Assert.True(doc.GetBool("a", "b"));
		Assert.Equal("x", doc.GetKey<string>("s"));
		// A missing key gives the default passed last.
		Assert.Equal(7, doc.GetInt("missing", 7));
		// Encoding with toJson and decoding again keeps the nested value.
		Assert.Equal(3, doc.toJson().hashtableFromJson().GetInt("a", "n"));
	}

	[Fact]
	public void ArrayListReaderGivesNullForAnotherTypeOrPastTheEnd()
	{
		ArrayList list = "[{\"a\":2},\"x\"]".arrayListFromJson();
		Assert.Equal(2, list.GetKey<Hashtable>(0).GetInt("a"));
		// Element 1 is a string, so asking for a Hashtable gives null, and index 2 lies past the
		// end of the two-item list.
		Assert.Null(list.GetKey<Hashtable>(1));
		Assert.Null(list.GetKey<string>(2));
	}
}

public class EngineJobTests : EngineTest
{
	[Fact]
	public void ASpellFliesInFixedSteps()
	{
		Resources.RegisterPrefab("particles/spell_fired", () => new GameObject("spell_fired", typeof(ParticleSystem)));
		Managers();
		SpellFired spell = new GameObject("spell", typeof(Animator), typeof(SpriteRenderer)).AddComponent<SpellFired>();
		spell.spellWithColor(Config.SpriteColor.kRed, new Vector2(100f, 0f), Vector2.zero);
		EngineLoop.RunFrames(30);
		Assert.Equal(50f, spell.transform.position.x, 0.5f);
	}

	[Fact]
	public void StopCoroutineByNameLeavesOneStartedFromAnIEnumerator()
	{
		var runner = Make<MoveTo>();
		Transform t = new GameObject("moved").transform;
		runner.StartCoroutine(MoveTo.Run(t, 0.5f, new Vector3(10f, 0f, 0f)));
		// Stopping by name does not reach a coroutine started from an IEnumerator, so the move
		// still ends at x = 10.
		runner.StopCoroutine("Run");
		EngineLoop.RunFrames(40);
		Assert.Equal(new Vector3(10f, 0f, 0f), t.localPosition);
	}

	/// <summary>
	/// Presses the left button at the given screen point for one frame and releases it on the next.
	/// </summary>
	static void Click(float x, float y)
	{
		Input.mousePosition = new Vector3(x, y, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void AClickOnAnObjectsColliderReachesItsTouchListenerOnly()
	{
		Managers();
		new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
		GameObject button = new GameObject("button", typeof(BoxCollider2D));
		var touches = new List<bool>();
		InputManager.enabled = true;
		InputManager.GetThis().AddTouchListener(button, (began, pos) => touches.Add(began));
		// Only the centre click lands on the button's collider: its press adds true and its
		// release false, and the corner click adds nothing.
		Click(Screen.width / 2f, Screen.height / 2f);
		Click(10f, 10f);
		Assert.Equal(new[] { true, false }, touches);
	}

	[Fact]
	public void SoundsTakeTheirCategorysVolumeLoopsStopAndMuteSilences()
	{
		Managers();
		new GameObject("camera", typeof(Camera), typeof(CameraAdaptable)) { tag = "MainCamera" };
		EngineLoop.RunFrame();
		AudioManager.Initialize();
		AudioClip clip = Resources.Load<AudioClip>("Sounds/SFX/M002-MENU_CLICK");
		Assert.Equal(1f, AudioManager.PlaySound(clip).volume);
		// The clip's volume then follows the SFX category value.
		AudioManager.SetAudioCategoryValue("SFX", 0.5f);

		Assert.Equal(0.5f, AudioManager.PlaySound(clip).volume);
		// The second argument loops the sound, so it is still playing after three frames until
		// StopLoopedSound.
		AudioSource loop = AudioManager.PlaySound(clip, true);
		EngineLoop.RunFrames(3);
		Assert.True(loop.isPlaying);
		AudioManager.StopLoopedSound(clip);
		Assert.False(loop.isPlaying);
		AudioManager.Mute(true);
		// While muted, PlaySound gives no source at all.
		Assert.Null(AudioManager.PlaySound(clip));
	}
}
