/*
 * Drives the message shown before a battle. EventGameStart reuses an existing "game_start" object
 * or takes one from the cache, then sets the mode's localized text. The caller then calls
 * StartEvent to play the fade-in and, in singleplayer, to fade in a magic circle. FinishGameStart
 * waits until that circle is fully in, plays the "go" animation with particles and an aura, and
 * fades the panel out. A second later it notifies GameLayer and destroys itself. canFinish links
 * these two calls, so an early FinishGameStart only delays the go sequence.
 */
using UnityEngine;
using System.Collections;

public class MessageGameStart : MonoBehaviour 
{
	public AudioClip SFX_battle_apear;
	public AudioClip SFX_aura_rotation;
	public AudioClip SFX_go_shout;

	bool isMultiplayer;
	Transform magicCircle;
	/// <summary>
	/// Set true once the singleplayer circle has fully faded in. FinishGameStartAndDestroy waits on
	/// it.
	/// </summary>
	bool canFinish;

	#region Static Functions

	// Create from Prefab

	public enum Modes
	{
		Normal,
		Multiplayer,
		Timed,
		Puzzle,
		Bomb,
		Bonus,
	}

	public static MessageGameStart EventGameStart(Modes mode)
	{
		// An active scene object named "game_start" is reused before a new one is taken from the
		// cache.
		GameObject obj = GameObject.Find("game_start");
		if(obj == null) obj = CacheManager.GetThis().GetFromCache("game_start", "messages");

		MessageGameStart gameStart = obj.GetComponent<MessageGameStart>();
		string string_key = string.Empty;
		switch(mode)
		{
			case Modes.Normal: string_key = "battle_getready"; break;
			case Modes.Multiplayer: gameStart.isMultiplayer = true; string_key = "battle_getready"; break;
			case Modes.Timed: string_key = "battle_timemode"; break;
			case Modes.Puzzle: string_key = "battle_puzzle"; break;
			case Modes.Bomb: string_key = "battle_bomb"; break;
			case Modes.Bonus: string_key = "battle_bonus"; break;
		}
		gameStart.Init(StringResources.GetThis().GetString(string_key, string.Empty));
		return gameStart;
	}

	/// <summary>
	/// The boss variant uses the text as given and does not set isMultiplayer. Renaming the object
	/// means a later Find for "game_start" won't match it.
	/// </summary>
	public static MessageGameStart EventGameStartBoss(string text)
	{
		GameObject obj = CacheManager.GetThis().GetFromCache("game_start", "messages");
		obj.name = "MessageGameStart";
		MessageGameStart bossStart = obj.GetComponent<MessageGameStart>();
		bossStart.Init(text);
		return bossStart;
	}

	#endregion
	Transform background;
	Transform text_obj;
	TextMesh text_mesh;

	public void Init(string text) 
	{
	
		if(isMultiplayer)
		{
			DelayDestroy.Run(transform.Find("Singleplayer").gameObject, 0f);
			background = transform.Find("Multiplayer");
		}
		else
		{
			DelayDestroy.Run(transform.Find("Multiplayer").gameObject, 0f);
			background = transform.Find("Singleplayer");

			// Only the singleplayer path stops the looped aura-rotation sound.
			AudioManager.StopLoopedSound(SFX_aura_rotation);
		}

		background.gameObject.SetActive(true);

		text_obj = transform.Find("Text");
		text_obj.parent = background;
		TextUtilities.SetText(text_obj, text);
		TextUtilities.SetColor(text_obj, Color.white);
	}

	public void StartEvent()
	{
		StartCoroutine(DoStartEvent());
	}

	public IEnumerator DoStartEvent()
	{
		// Reset so that a FinishGameStart call made during this start waits for the new circle.
		canFinish = false;
		yield return  StartCoroutine(Utils.GetThis().WaitForSeconds(0.3f));

		AudioManager.PlaySound(SFX_battle_apear, false, "SFX");
		StartCoroutine(AddAura());

		// The fade-in animation starts 0.3 s after StartEvent, together with the aura coroutine.
		GetComponent<Animator>().Play("GameStartFadeIn");
	}
	
	private IEnumerator AddAura()
	{
		if(!isMultiplayer)
		{
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
			
			// An existing "MagicCircle" child is snapped to zero alpha and shown. If there is
			// none, a circle is taken from the cache and given that name so later lookups find it.
			magicCircle = transform.Find("MagicCircle");
            yield return StartCoroutine(FadeTo.GetThis().Run(magicCircle, 0f, 0f ));
            if(magicCircle != null)
            	magicCircle.gameObject.SetActive(true);
            else
            {
	        	magicCircle = CacheManager.GetThis().GetFromCache("magic_circle_message", "messages").transform;
	        	magicCircle.gameObject.name = "MagicCircle";
            }

			magicCircle.parent = background;
			magicCircle.localPosition = new Vector3(283f, 0f, -2f);
			// Yielding here means canFinish only turns true after the 1.7 s fade to 0.88 ends.
			yield return StartCoroutine(FadeTo.GetThis().Run(magicCircle, 1.7f, 0.88f ));
            
			// In multiplayer canFinish is never set to true, so FinishGameStartAndDestroy does not
			// wait on it.
			canFinish = true;
		}
	}

	/// <summary>
	/// Plays the go shout. GoAuraAndParticles calls it 0.15 s into the go sequence.
	/// </summary>
	void GoSFX()
	{
		AudioManager.PlaySound(SFX_go_shout, false, "SFX");
	}

	public void FinishGameStart()
	{
		StartCoroutine(FinishGameStartAndDestroy());
	}

	private IEnumerator FinishGameStartAndDestroy()
	{
		// Singleplayer polls once per frame until the circle is in; multiplayer passes straight
		// through.
		while(!canFinish && !isMultiplayer)
			yield return null;

		if(!isMultiplayer)
			StartCoroutine(FadeTo.GetThis().Run(magicCircle, 1.4f, 0f ));

		// The label text is cleared so that only the child "Go" animation shows.
		text_obj.GetComponent<TextMesh>().text =  "";
		text_obj.Find("Go").GetComponent<Animator>().Play("go");

		StartCoroutine(GoAuraAndParticles());

		GetComponent<Animator>().Play("GameStartFadeOut");

		// GameStartDidFinish is called 1 s after the fade-out starts, and then the object is
		// destroyed.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(1f));

		GameLayer.GetThis().GameStartDidFinish();
		DelayDestroy.Run(this.gameObject, 0f);
	}

	/// <summary>
	/// Prefabs instantiated under the "Go" child for the go effect.
	/// </summary>
	public GameObject go_particles;
	public GameObject go_aura;

	IEnumerator GoAuraAndParticles()
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.15f));

		GoSFX();

		// These are new instances rather than cached ones, parented under "Go" so they are
		// destroyed with this message.
		GameObject particles = GameObject.Instantiate(go_particles);
		particles.transform.parent = text_obj.Find("Go");
		particles.transform.localPosition = new Vector3(0, 0, -2);
		particles.GetComponent<ParticleSystem>().Play();

		GameObject goAura = GameObject.Instantiate(go_aura);
		goAura.transform.parent = text_obj.Find("Go");
		goAura.transform.localPosition = new Vector3(0, 0, -2);
	}
}
