/*
 * A lockable map button shown in one of three states, blinking, closed or open, each set by
 * playing an Animator state and switching the chain sprites and a pooled aura on or off. Init
 * stores the target object and method, takes an aura from CacheManager, parents it under the
 * button and finds the chain and locker children by path. OpenAnimation plays the unlock sound,
 * spawns a CityAura, hides the chains and after 2.3 seconds calls Open. The state is kept in
 * actual so OnEnable can replay it after the object is switched off and on.
 */
using UnityEngine;
using System.Collections;

public class BattleButton : MenuButton
{
	public AudioClip SFX_map_city_openlock;

	public Sprite map_button_travel;
	public Sprite map_button_pairs;
	public Sprite map_button_puzzle;
	public Sprite map_button_sisters;
	public Sprite map_button_time;
	public Sprite map_button_bomb;
	public Sprite map_button_battle;

	public enum Actual
	{
		None,
		Blink,
		Close,
		Open
	}
	
	/// <summary>
	/// Last state applied, replayed by OnEnable. None means no state has been set yet, so OnEnable
	/// only calls UnSelected.
	/// </summary>
	public Actual actual = Actual.None;
	
	private MenuButtonAura aura;
	
	private Transform chains;
	private Transform chainsWhite;
	private Transform chainDownLeft;
	private Transform chainDownRight;
	private Transform chainUpLeft;
	private Transform chainUpRight;
	
	private Transform locker;
	
	private float battleButtonBlinkOnOpacity = 0.8f;
	private float battleButtonBlinkOffOpacity = 0.0f;
	private float battleButtonChainDuration = 0.5f;
	private float battleButtonBlinkSmallDelay = 0.3f;
	private float battleButtonBlinkFadeDuration = 1.0f;
	private float battleButtonBrokenChainDistance = 100.0f;
	
	public override void Init(GameObject objInit = null, string methodInit = "", string text = "")
	{
		obj = objInit;
		method = methodInit;
		
		Enable();
		
		aura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
		// The aura's opacity is set to 0.753 through a FadeTo requested with a duration of 0;
		// Open, Close and CloseBlink later only switch its visibility.
		StartCoroutine(FadeTo.GetThis().Run(aura.transform, 0, 0.753f));
		aura.Init(true, true, false);
		aura.transform.parent = transform;
		aura.transform.localPosition = Vector3.forward;
		
		locker = transform.Find("button/locker");
		chainDownLeft = transform.Find("button/chain_down_left");
		chainDownRight = transform.Find("button/chain_down_right");
		chainUpLeft = transform.Find("button/chain_up_left");
		chainUpRight = transform.Find("button/chain_up_right");
		
		chains = transform.Find("button/chains");
		chainsWhite = transform.Find("button/chains_white");
		// The white chains sit at local z -7 and start fully transparent (alpha 0) with a warm
		// white tint.
		chainsWhite.localPosition = new Vector3(0.0f, 0.0f, -7.0f);
		chainsWhite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 0.98f, 0.9215f, 0.0f);
	}
	
	public void OpenAnimation()
	{
		// Started by name, so StopCoroutine with the same string can stop it.
		StartCoroutine("OpenAnimationIE");
	}
	
	IEnumerator OpenAnimationIE()
	{
		actual = Actual.Open;
		
		AudioManager.PlaySound(SFX_map_city_openlock, false, "SFX");
		
		CityAura cityAura = CityAura.Init(Vector3.zero);
		cityAura.transform.parent = transform;
		cityAura.transform.localPosition = new Vector3(0, 0, -5);
		
		chainsWhite.gameObject.SetActive(false);
		chains.gameObject.SetActive(false);
		
		GetComponent<Animator>().Play("open_animation");
		aura.gameObject.SetActive(true);
		
		// Unity stops this coroutine if the object is deactivated during the wait; since actual is
		// already Open, OnEnable then calls Open and the button reaches the same end state.
		yield return new WaitForSeconds(2.3f);
		
		Open();
	}
	

	
	/// <summary>
	/// If the object is enabled before Init, for example when first instantiated active, actual is
	/// still None and the switch touches none of the fields Init fills.
	/// </summary>
	void OnEnable()
	{
		UnSelected();
		
		switch(actual)
		{
			case Actual.Blink:
				CloseBlink();
				break;
			case Actual.Open:
				Open();
				break;
			case Actual.Close:
				Close();
				break;
		}
	}
	
	public void Open()
	{
		actual = Actual.Open;
		
		GetComponent<Animator>().Play("opened");	
		aura.gameObject.SetActive(true);
		
		chains.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Close hides the aura and the white chains but leaves the chains sprite as it was; CloseBlink
	/// turns it back on.
	/// </summary>
	public void Close()
	{
		actual = Actual.Close;
		
		GetComponent<Animator>().Play("close");
		aura.gameObject.SetActive(false);
		chainsWhite.gameObject.SetActive(false);
	}
	
	public void CloseBlink()
	{
		actual = Actual.Blink;
		
		GetComponent<Animator>().Play("blink");
		aura.gameObject.SetActive(true);
		chains.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Maps a press to a Began touch and a release to Ended, the same types InputManager sends to
	/// menu buttons.
	/// </summary>
	public void Accept(bool press)
	{
		if(press)
		{
			Touch(InputManager.Type.Began);
		}
		else
		{
			Touch(InputManager.Type.Ended);
		}
	}
}
