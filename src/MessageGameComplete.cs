/*
 * Shows the game-complete popup from the cached prefab. It tags the object and
 * InputManager.actualTag as "Popup", keeps either the singleplayer or the multiplayer background,
 * destroys the other one, and sets the text. In singleplayer it then fades in a rotating magic
 * circle after a delay.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;

public class MessageGameComplete : MonoBehaviour 
{
	public AudioClip SFX_base;
	bool isMultiplayer;

	#region Static Functions

	// Create from Prefab

	public enum Modes
	{
		Normal,
		Multiplayer,
	}

	public static MessageGameComplete EventGameComplete(Modes mode)
	{
		GameObject obj = CacheManager.GetThis().GetFromCache("game_complete", "messages");
		obj.tag = "Popup";
		InputManager.actualTag = "Popup";
		MessageGameComplete gameOver = obj.GetComponent<MessageGameComplete>();
		string string_key = string.Empty;
		switch(mode)
		{
			case Modes.Normal: string_key = "battle_loose"; break;
			case Modes.Multiplayer: gameOver.isMultiplayer = true; string_key = "battle_loose"; break;
		}
		gameOver.Init(string_key);
		return gameOver;
	}
	#endregion

	Transform background;
	Transform text_obj;
	Transform magicCircle;

	private void Init(string text) 
	{
		magicCircle = transform.Find("main/MagicCircle");
		if(isMultiplayer)
		{
			DelayDestroy.Run(transform.Find("main/Singleplayer").gameObject, 0f);
			background = transform.Find("main/Multiplayer");
			// The multiplayer layout has no magic circle, so the circle is destroyed along with
			// the unused background.
			DelayDestroy.Run(magicCircle.gameObject, 0f);
		}
		else
		{
			DelayDestroy.Run(transform.Find("main/Multiplayer").gameObject, 0f);
			background = transform.Find("main/Singleplayer");
		}

		background.gameObject.SetActive(true);
		text_obj = transform.Find("main/Text");
		// Reparenting the text under the kept background makes the text move and show with it.
		text_obj.parent = background;
		// The label always shows the "battle_win" string, whatever text argument is passed in.
		TextUtilities.SetText(text_obj, StringResources.GetThis().GetString("battle_win", string.Empty), false);

		if(!isMultiplayer)
		{
			// Stops any aura coroutine already running on this object before starting a new one.
			StopAllCoroutines();

			StartCoroutine(AddAura());
		}
	}

	private IEnumerator AddAura()
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));

		AudioManager.StopLoopedSound(SFX_base);

		magicCircle.gameObject.SetActive(true);
		magicCircle.parent = background;
		magicCircle.localPosition = new Vector3(283f, 0f, -2f);

		magicCircle.GetComponent<Animator>().Play("rotate");
		// The circle's alpha is snapped to zero first, then raised to 0.88 over 1.7 s, so it fades
		// in from invisible.
		yield return StartCoroutine(FadeTo.GetThis().Run(magicCircle, 0f, 0f ));
		StartCoroutine(FadeTo.GetThis().Run(magicCircle, 1.7f, 0.88f ));
	}
}
