/*
 * Shows the game-over message from the cached prefab. It keeps the singleplayer or multiplayer
 * background and sets the text from the mode's string key. After 0.5 s, singleplayer adds a
 * rotating, fading-in magic circle. About 4 s later the message tells GameLayer it is done and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class MessageGameOver : MonoBehaviour 
{
	public AudioClip SFX_battle_apear;
	GameObject magicCircle;
	bool isMultiplayer;

	#region Static Functions

	// Create from Prefab

	public enum Modes
	{
		Normal,
		Multiplayer,
		Boss,
	}

	public static MessageGameOver EventGameOver(Modes mode)
	{
		GameObject obj = CacheManager.GetThis().GetFromCache("game_over", "messages");
		MessageGameOver gameOver = obj.GetComponent<MessageGameOver>();
		string string_key = string.Empty;
		switch(mode)
		{
			case Modes.Normal: string_key = "battle_loose"; break;
			case Modes.Multiplayer: gameOver.isMultiplayer = true; string_key = "battle_loose"; break;
			// The boss mode is the only one with a different string key; multiplayer differs only
			// in its layout flag.
			case Modes.Boss: string_key = "battle_sister_loose"; break;
		}
		gameOver.Init(string_key);
		return gameOver;
	}
	#endregion

	Transform background;
	Transform text_obj;

	public void Init(string text) 
	{
		if(!isMultiplayer)
		{
			// The unused background is destroyed, and the text is moved under the kept one.
			DelayDestroy.Run(transform.Find("Multiplayer").gameObject, 0f);
			background = transform.Find("Singleplayer");
		}
		else
		{
			DelayDestroy.Run(transform.Find("Singleplayer").gameObject, 0f);
			background = transform.Find("Multiplayer");
		}

		background.gameObject.SetActive(true);
		text_obj = transform.Find("Text");
		text_obj.parent = background;
		// Here SetText receives the string key itself, with true as its third argument, not a
		// looked-up string.
		TextUtilities.SetText(text_obj, text, true);

			
		StartCoroutine(AddAura());
		AudioManager.PlaySound(SFX_battle_apear, false, "SFX");
	}

	private IEnumerator AddAura()
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));

		if(!isMultiplayer)
		{
			magicCircle = CacheManager.GetThis().GetFromCache("magic_circle_message", "messages");
			magicCircle.transform.parent = transform;
			magicCircle.transform.localPosition = new Vector3(630f, 0f, -2f);
			// The rotation runs without end; it stops when this object, the circle's new parent,
			// is destroyed.
			StartCoroutine(RotateBy.ForEverRun(magicCircle.transform, 14f, 360f ));
			StartCoroutine(FadeTo.GetThis().Run(magicCircle.transform, 1.7f, 1f ));
		}	

		// This 4 s wait counts from the end of the 0.5 s delay, so GameOverDidFinish fires about
		// 4.5 s after Init.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(4f));
		GameLayer.GetThis().GameOverDidFinish();
		DelayDestroy.Run(this.gameObject, 0f);
	}
}
