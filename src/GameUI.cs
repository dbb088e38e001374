/*
 * Builds and drives one player's in-game HUD: the mana bar, the next-spell colour, the preview or
 * soda-bottle slots, the pause and shop buttons and the gold counter. setupUI must run first,
 * because it finds the child transforms by name, keeps one mana-bar variant visible, fills
 * slotsArray_ and sodaBottleSpritesArray_, and routes button touches to GameLayer's pause/shop
 * toggle. Later calls such as Show, TintToBlack and the shop and pause open/close methods start
 * FadeTo and TintTo coroutines and move elements to new z depths. The fields back, blink and
 * pauseButtonAura are shared state that PauseButtonBack and BlinkPauseButton keep in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Picks the HUD layout. Single and MultiPVP place the buttons at fixed positions and MultiA
	/// uses the multiplayer positions. MultiB gets neither button, and in the mana branch it also
	/// gets no next-colour indicator.
	/// </summary>
	public enum MultiplayerType
	{
		Single,
		MultiA,
		MultiB,
		MultiPVP
	}

	private const int kDistanceBetweenNextColors = -12;

	/// <summary>
	/// Holds whichever overlay renderer SetSpellColor touched last; every call reassigns it, so it
	/// is not tied to one transform.
	/// </summary>
	private SpriteRenderer colorblind;

	public Sprite backButtonSprite;

	public Sprite pauseButtonSprite;

	public Sprite mana_unit;

	/// <summary>
	/// Indexed by (int)SpriteColor, so it needs an entry for every colour up to kLastValidColor.
	/// </summary>
	public Sprite[] colors_blind;

	/// <summary>
	/// Indexed by (int)SpriteColor for the indicator and for the preview slots.
	/// </summary>
	public Sprite[] next_colors;

	public Color pauseColor_;

	public Vector3 goldCounterPosition_;

	/// <summary>
	/// World position used for Single and MultiPVP games.
	/// </summary>
	private Vector3 pauseButtonPosition = new Vector3(-890f, -470f, -100f);

	private Vector3 shopButtonPosition = new Vector3(-750f, -473f, -100f);

	/// <summary>
	/// Alpha that ClosePauseMenu restores to the gold counter after OpenPauseMenu hid it.
	/// </summary>
	public float goldCounterOpacity;

	public bool noWarlocks_;

	public Transform manaUI_;

	public CoinCounter goldCounter;

	public Config.SpriteColor nextColor_;

	private Transform next_color;

	private MenuButtonAura pauseButtonAura;

	public Transform redManaBar_;

	public Transform pauseButton;

	public Transform shopButton;

	private Vector3 pauseButtonMultiplayerPosition;

	private Vector3 shopButtonMultiplayerPosition;

	public GamePlayerData gamePlayerData_;

	public GameLayer gameLayer_;

	public CandyLayer candyMenu;

	/// <summary>
	/// Z depths that PauseButtonBack applies when the pause menu is closed or open.
	/// </summary>
	private int zPauseButtonClosed = -100;

	private int zPauseButtonOpened = -901;

	public List<Transform> sodaBottleSpritesArray_;

	public List<Config.SpriteColor> nextSpellArray_;

	public List<Transform> slotsArray_;

	/// <summary>
	/// Remembered so PauseButtonBack can reapply the blink state after it swaps the button sprite.
	/// </summary>
	private bool blink;

	public bool pauseButtonBlinking;

	private bool back;

	public CoinCounter GoldCounter()
	{
		return goldCounter;
	}

	public CandyLayer CandyMenu()
	{
		return candyMenu;
	}

	public Transform manaBar()
	{
		return manaUI_;
	}

	/// <summary>
	/// Takes a GameUI from the cache and sets it up as a single-player, red, no-mana HUD. Because
	/// hideRegularUI is true, only the slots, the hidden buttons and the gold counter get set up.
	/// </summary>
	public static GameUI InitInNode(Transform node, GamePlayerData gamePlayerData)
	{
		GameObject fromCache = CacheManager.GetThis().GetFromCache("GameUI", "objects");
		GameUI component = fromCache.GetComponent<GameUI>();
		component.setupUI(node, Vector3.zero, Config.SpriteColor.kRed, true, false, false, null, MultiplayerType.Single, gamePlayerData, true);
		return component;
	}

	public void setupUI(Transform parent, Vector3 arrowPosition, Config.SpriteColor startColor, bool noWarlocks, bool spellbookSoda, bool puzzleGame, List<string> spellsArray, MultiplayerType multiplayerType, GamePlayerData gamePlayerData, bool hideRegularUI = false)
	{
		noWarlocks_ = noWarlocks;
		base.transform.parent = parent;
		gamePlayerData_ = gamePlayerData;
		gamePlayerData_.gameUI = this;
		// Pre-caches one aura object so that AddPauseButtonAura can take it from the cache later.
		CacheManager.GetThis().AddToCache("menu_button_aura", "objects", 1);
		shopButton = base.transform.Find("shop_button");
		pauseButton = base.transform.Find("pause_button");
		// The MenuButton callback passes false, so it toggles the pause at once instead of waiting
		// for a release.
		pauseButton.GetComponent<MenuButton>().Init(delegate
		{
			OpenPause(false);
		}, string.Empty);
		// Both buttons start hidden; only Single, MultiA and MultiPVP turn them back on below.
		shopButton.gameObject.SetActive(false);
		pauseButton.gameObject.SetActive(false);
		slotsArray_ = new List<Transform>();
		// Expects children named slot0 to slot7; a missing child leaves a null entry in the list.
		for (int i = 0; i < 8; i++)
		{
			Transform slot = base.transform.Find("slot" + i);
			slotsArray_.Add(slot);
		}
		if (!hideRegularUI)
		{
			// No-mana layout: the ui_next panel takes the place of both mana bars, which are
			// hidden at once by a zero-duration fade to alpha 0.
			if (noWarlocks)
			{
				manaUI_ = base.transform.Find("ui_next");
				StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_ui"), 0f, 0f));
				StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_ui1"), 0f, 0f));
				nextColor_ = startColor;
				next_color = base.transform.Find("next_color");
				SetSpellColor(next_color, nextColor_);
				// Puzzle mode hides preview slots 0 to 3, then shows up to four spells starting at
				// index 0. With six spells only the first four are shown.
				if (puzzleGame)
				{
					nextSpellArray_ = new List<Config.SpriteColor>();
					for (int j = 0; j < 4; j++)
					{
						slotsArray_[j].gameObject.SetActive(false);
					}
					int previewCount = spellsArray.Count;
					if (previewCount > 4)
					{
						previewCount = 4;
					}
					for (int k = 0; k < previewCount; k++)
					{
						Transform slot = slotsArray_[k];
						SetSpellColor(slot, Config.GetThis().SpriteColorForString(spellsArray[k]));
						slot.gameObject.SetActive(true);
						nextSpellArray_.Add(Config.GetThis().SpriteColorForString(spellsArray[k]));
					}
				}
			}
			else
			{
				// The spellbook soda bar uses the second bar variant, and the other variant is
				// faded out. In both cases ui_next is hidden afterwards.
				if (GameLayer.GetThis().spellbookSodabar)
				{
					manaUI_ = base.transform.Find("mana_ui1");
					redManaBar_ = base.transform.Find("mana_bar_red2");
					StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_ui"), 0f, 0f));
					StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_bar_red"), 0f, 0f));
				}
				else
				{
					manaUI_ = base.transform.Find("mana_ui");
					redManaBar_ = base.transform.Find("mana_bar_red");
					StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_ui1"), 0f, 0f));
					StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("mana_bar_red2"), 0f, 0f));
				}
				StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("ui_next"), 0f, 0f));
				// For MultiB, next_color stays unset here.
				if (multiplayerType != MultiplayerType.MultiB)
				{
					next_color = base.transform.Find("next_color");
					nextColor_ = startColor;
					SetSpellColor(next_color, nextColor_);
				}
				// In this layout the eight slots become mana units, and the same transforms serve
				// as the soda bottles.
				for (int l = 0; l < slotsArray_.Count; l++)
				{
					slotsArray_[l].GetComponent<SpriteRenderer>().sprite = mana_unit;
				}
				sodaBottleSpritesArray_ = new List<Transform>();
				for (int m = 0; m < 8; m++)
				{
					sodaBottleSpritesArray_.Add(slotsArray_[m]);
				}
			}
			StartCoroutine(FadeTo.GetThis().Run(manaUI_, 0f, 1f));
			if (multiplayerType == MultiplayerType.Single || multiplayerType == MultiplayerType.MultiA || multiplayerType == MultiplayerType.MultiPVP)
			{
				shopButton.gameObject.SetActive(true);
				pauseButton.gameObject.SetActive(true);
				if (multiplayerType == MultiplayerType.Single || multiplayerType == MultiplayerType.MultiPVP)
				{
					shopButton.position = shopButtonPosition;
					pauseButton.position = pauseButtonPosition;
				}
				else
				{
					shopButton.position = shopButtonMultiplayerPosition;
					pauseButton.position = pauseButtonMultiplayerPosition;
				}
				// Listeners pass the touch state, and OpenPause and OpenShop act only when it is
				// false.
				InputManager.GetThis().AddTouchListener(pauseButton.gameObject, delegate(bool touch, Vector2 pos)
				{
					OpenPause(touch);
				});
				InputManager.GetThis().AddTouchListener(shopButton.gameObject, delegate(bool touch, Vector2 pos)
				{
					OpenShop(touch);
				});
			}
			// Puts the candy menu arrow at a fixed depth of -91 whatever z the caller passed.
			arrowPosition.z = -91f;
			candyMenu = CandyLayer.CandyMenu(arrowPosition, multiplayerType);
			candyMenu.transform.parent = parent;
		}
		// Both branches create the counter the same way, and only when none exists, so an existing
		// counter is reused.
		if (multiplayerType == MultiplayerType.Single || multiplayerType == MultiplayerType.MultiPVP)
		{
			if (goldCounter == null)
			{
				goldCounter = CoinCounter.Init(2f, false, true);
			}
		}
		else if (goldCounter == null)
		{
			goldCounter = CoinCounter.Init(2f, false, true);
		}
		goldCounter.transform.parent = base.transform;
		// Starts every element at its resting depth, behind any shop overlay.
		ShopReorder(false);
	}

	/// <summary>
	/// Pausing is allowed exactly while the pause button is active, which HideButtons, Show,
	/// TintToBlack and BuyCoinsReorder change.
	/// </summary>
	public bool CanPause()
	{
		return pauseButton.gameObject.activeSelf;
	}

	public void HideButtons()
	{
		pauseButton.gameObject.SetActive(false);
		shopButton.gameObject.SetActive(false);
	}

	private void OpenPause(bool touch)
	{
		if (!touch)
		{
			GameLayer.GetThis().TogglePauseAndOpenShop(false);
		}
	}

	private void OpenShop(bool touch)
	{
		if (!touch)
		{
			GameLayer.GetThis().TogglePauseAndOpenShop(true);
		}
	}

	/// <summary>
	/// Sets the base sprite from next_colors. When colour-blind mode is on and the colour is within
	/// kLastValidColor, it also shows a symbol sprite on a child overlay placed at local z -1. When
	/// the mode is off, an existing overlay is deactivated.
	/// </summary>
	private void SetSpellColor(Transform destiny, Config.SpriteColor spell_color)
	{
		destiny.GetComponent<SpriteRenderer>().sprite = next_colors[(int)spell_color];
		if (PlayerData.GetThis().colorBlindActivated && spell_color <= Config.GetThis().kLastValidColor)
		{
			// Each transform gets its own overlay child, made once and reused; later calls only
			// swap its sprite.
			Transform overlay = destiny.Find("colorblind");
			if (overlay == null)
			{
				GameObject colorblindObject = new GameObject();
				colorblindObject.name = "colorblind";
				colorblindObject.transform.parent = destiny;
				colorblindObject.transform.localPosition = new Vector3(0f, 0f, -1f);
				colorblind = colorblindObject.AddComponent<SpriteRenderer>();
			}
			else
			{
				colorblind = overlay.GetComponent<SpriteRenderer>();
			}
			colorblind.sprite = colors_blind[(int)spell_color];
		}
		else if (!PlayerData.GetThis().colorBlindActivated && destiny.Find("colorblind") != null)
		{
			destiny.Find("colorblind").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tints to opaque or transparent white. When fade is false the duration becomes 0, so the
	/// change is instant. Buttons are switched on or off only outside tutorial games, but they are
	/// tinted in every case.
	/// </summary>
	public void Show(bool show, bool fade, float duration)
	{
		Color end = ((!show) ? new Color(1f, 1f, 1f, 0f) : new Color(1f, 1f, 1f, 1f));
		duration = (fade ? duration : 0f);
		StartCoroutine(TintTo.GetThis().Run(manaUI_, duration, end, true, false));
		StartCoroutine(TintTo.GetThis().Run(goldCounter.transform, duration, end, true, false));
		StartCoroutine(TintTo.GetThis().Run(next_color, duration, end, true, false));
		if (!GameLayer.GetThis().isTutorialGame)
		{
			pauseButton.gameObject.SetActive(show);
			shopButton.gameObject.SetActive(show);
		}
		StartCoroutine(TintTo.GetThis().Run(pauseButton, duration, end, true, false));
		StartCoroutine(TintTo.GetThis().Run(shopButton, duration, end, true, false));
	}

	/// <summary>
	/// Tint true moves the HUD to Color.clear (all components zero) over 0.3 seconds, hides the
	/// aura and hides the buttons. Tint false brings them back to white.
	/// </summary>
	public void TintToBlack(bool tint)
	{
		Color color;
		if (tint)
		{
			color = Color.clear;
			PauseButtonAuraActive(false);
		}
		else
		{
			color = Color.white;
			PauseButtonAuraActive(true);
		}
		if (!GameLayer.GetThis().isTutorialGame)
		{
			pauseButton.gameObject.SetActive(!tint);
			shopButton.gameObject.SetActive(!tint);
		}
		StartCoroutine(TintTo.GetThis().Run(shopButton, 0.3f, color, true, false));
		goldCounter.TintToBlack(tint);
		StartCoroutine(TintTo.GetThis().Run(manaUI_, 0.3f, color, true, false));
		StartCoroutine(TintTo.GetThis().Run(next_color, 0.3f, color, true, false));
		foreach (Transform sodaBottleSprites_ in sodaBottleSpritesArray_)
		{
			StartCoroutine(TintTo.GetThis().Run(sodaBottleSprites_, 0.3f, color, true, false));
		}
	}

	/// <summary>
	/// Acts only when an aura exists and the pause button is blinking. Showing the aura calls Init
	/// on it again.
	/// </summary>
	private void PauseButtonAuraActive(bool active)
	{
		if (!(pauseButtonAura == null) && pauseButtonBlinking)
		{
			if (active)
			{
				pauseButtonAura.gameObject.SetActive(true);
				pauseButtonAura.Init(true, false, true);
			}
			else
			{
				pauseButtonAura.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The gold counter is hidden at once. AddPauseButtonAura makes sure an aura exists, and
	/// PauseButtonBack then switches the button to its back look and reapplies the blink state.
	/// </summary>
	public void OpenPauseMenu()
	{
		PauseButtonAuraActive(true);
		StartCoroutine(FadeTo.GetThis().Run(goldCounter.transform, 0f, 0f));
		AddPauseButtonAura();
		PauseButtonBack(true);
	}

	public void ClosePauseMenu()
	{
		PauseButtonAuraActive(false);
		StartCoroutine(FadeTo.GetThis().Run(goldCounter.transform, 0f, goldCounterOpacity));
		PauseButtonBack(false);
	}

	/// <summary>
	/// Dims the mana bar and the next colour to about 63% alpha and brings them in front of the
	/// shop. It waits for the counter's fade action before moving the counter to (450, -450),
	/// keeping its z.
	/// </summary>
	public IEnumerator OpenShopInGame()
	{
		PauseButtonAuraActive(true);
		StartCoroutine(TintTo.GetThis().Run(manaUI_, 0f, new Color(1f, 1f, 1f, 0.627f), true, false));
		StartCoroutine(TintTo.GetThis().Run(base.transform.Find("next_color"), 0f, new Color(1f, 1f, 1f, 0.627f), true, false));
		ShopReorder(true);
		yield return StartCoroutine(goldCounter.FadeInOutAction());
		goldCounter.transform.position = new Vector3(450f, -450f, goldCounter.transform.position.z);
		goldCounter.Show();
	}

	/// <summary>
	/// Reverses OpenShopInGame and returns the counter to (-880, -470) once its fade action
	/// finishes.
	/// </summary>
	public IEnumerator CloseShopInGame()
	{
		PauseButtonAuraActive(false);
		StartCoroutine(FadeTo.GetThis().Run(manaUI_, 0f, 1f));
		StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("next_color"), 0f, 1f));
		ShopReorder(false);
		yield return StartCoroutine(goldCounter.FadeInOutAction());
		goldCounter.transform.position = new Vector3(-880f, -470f, goldCounter.transform.position.z);
	}

	/// <summary>
	/// Front depths run from -900 to -905 so these elements sit over the shop. The resting depths
	/// are -1, -5, -2 and -102.
	/// </summary>
	public void ShopReorder(bool toFront)
	{
		if (toFront)
		{
			PositionUtilities.SetZ(base.transform.Find("mana_ui"), -901f, false);
			PositionUtilities.SetZ(base.transform.Find("next_color"), -905f, false);
			foreach (Transform sodaBottleSprites_ in sodaBottleSpritesArray_)
			{
				PositionUtilities.SetZ(sodaBottleSprites_, -902f, false);
			}
			PositionUtilities.SetZ(goldCounter.transform, -900f, false);
		}
		else
		{
			PositionUtilities.SetZ(base.transform.Find("mana_ui"), -1f, true);
			PositionUtilities.SetZ(base.transform.Find("next_color"), -5f, true);
			foreach (Transform sodaBottleSprites_2 in sodaBottleSpritesArray_)
			{
				PositionUtilities.SetZ(sodaBottleSprites_2, -2f, true);
			}
			PositionUtilities.SetZ(goldCounter.transform, -102f, true);
		}
	}

	/// <summary>
	/// Buying coins fades the mana bar and next colour out over 0.2 seconds. Leaving returns them
	/// and the pause button to 0.6275 alpha, the dimmed in-shop level.
	/// </summary>
	public void BuyCoinsReorder(bool buyCoins)
	{
		if (buyCoins)
		{
			pauseButton.gameObject.SetActive(false);
			StartCoroutine(FadeTo.GetThis().Run(manaUI_, 0.2f, 0f));
			StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("next_color"), 0.2f, 0f));
		}
		else
		{
			pauseButton.gameObject.SetActive(true);
			StartCoroutine(FadeTo.GetThis().Run(pauseButton, 0.2f, 0.6275f));
			StartCoroutine(FadeTo.GetThis().Run(manaUI_, 0.2f, 0.6275f));
			StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("next_color"), 0.2f, 0.6275f));
		}
	}

	/// <summary>
	/// Redraws the indicator, including its colour-blind overlay.
	/// </summary>
	public void SetNextSpriteColor(Config.SpriteColor nextSpriteColor)
	{
		nextColor_ = nextSpriteColor;
		SetSpellColor(next_color, nextColor_);
	}

	public Config.SpriteColor nextSpriteColor()
	{
		return nextColor_;
	}

	/// <summary>
	/// Needs redManaBar_, which is set only in the mana branch of setupUI.
	/// </summary>
	public void SodaBarRedBlink()
	{
		redManaBar_.GetComponent<Animator>().Play("blink");
	}

	/// <summary>
	/// Hides every bottle, then shows the first sodaBottles of them. With 10 bottles and 8 sprites,
	/// all 8 show; with 0 bottles, none show.
	/// </summary>
	public void UpdateSodaBottles()
	{
		foreach (Transform sodaBottleSprites_ in sodaBottleSpritesArray_)
		{
			sodaBottleSprites_.gameObject.SetActive(false);
		}
		for (int i = 0; i < gamePlayerData_.sodaBottles; i++)
		{
			if (i < sodaBottleSpritesArray_.Count)
			{
				sodaBottleSpritesArray_[i].gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// An index outside the list throws ArgumentOutOfRangeException.
	/// </summary>
	public Vector3 SodaBottlePosition(int sodaBottle)
	{
		Vector3 position = sodaBottleSpritesArray_[sodaBottle].position;
		return position;
	}

	/// <summary>
	/// Deactivates both mana-bar variants and ui_next, whichever one setupUI chose.
	/// </summary>
	public void HideGameUI()
	{
		base.transform.Find("next_color").gameObject.SetActive(false);
		base.transform.Find("ui_next").gameObject.SetActive(false);
		base.transform.Find("mana_ui").gameObject.SetActive(false);
		base.transform.Find("mana_ui1").gameObject.SetActive(false);
		base.transform.Find("mana_bar_red").gameObject.SetActive(false);
		base.transform.Find("mana_bar_red2").gameObject.SetActive(false);
	}

	public Vector3 GoldCounterPosition()
	{
		return goldCounter.GoldPosition();
	}

	public void AddSodaBottleAuraWithBottle(int bottle)
	{
	}

	/// <summary>
	/// Reuses an aura already parented under button/image. Otherwise it takes one from the cache
	/// and places it behind the image (local z 1) at 0.4 scale. Either way the aura ends up active
	/// and freshly initialised.
	/// </summary>
	private void AddPauseButtonAura()
	{
		if (pauseButton.transform.Find("button/image/menu_button_aura") == null)
		{
			pauseButtonAura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
			pauseButtonAura.transform.parent = pauseButton.transform.Find("button/image");
			pauseButtonAura.transform.localPosition = new Vector3(0f, 0f, 1f);
			pauseButtonAura.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
		}
		else
		{
			pauseButtonAura = pauseButton.transform.Find("button/image/menu_button_aura").GetComponent<MenuButtonAura>();
		}
		pauseButtonAura.gameObject.SetActive(true);
		pauseButtonAura.Init(true, false, true);
	}

	/// <summary>
	/// Back mode shows the back sprite, offsets the aura to (3, -3), stops the animation and moves
	/// the button to z -901. Closing restores the pause sprite, a centred aura and z -100.
	/// </summary>
	private void PauseButtonBack(bool backIn)
	{
		back = backIn;
		if (back)
		{
			pauseButton.Find("button/image").GetComponent<SpriteRenderer>().sprite = backButtonSprite;
			if (pauseButtonAura != null)
			{
				pauseButtonAura.transform.localPosition = new Vector3(3f, -3f, 0f);
			}
			pauseButton.GetComponent<Animator>().Play("none");
			PositionUtilities.SetZ(pauseButton, zPauseButtonOpened, true);
		}
		else
		{
			pauseButton.Find("button/image").GetComponent<SpriteRenderer>().sprite = pauseButtonSprite;
			if (pauseButtonAura != null)
			{
				pauseButtonAura.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			PositionUtilities.SetZ(pauseButton, zPauseButtonClosed, true);
		}
		BlinkPauseButton(blink);
	}

	public void NextSpellsUpdateWithSpellsArray(List<string> spellsArray, int spellsShot)
	{
		// Slots show the spells still to come after the one in play: with 7 spells and 2 shot,
		// indices 3..6 remain, so previewCount is 7-2-1 = 4. At most 4 slots are filled; a zero or
		// negative count leaves every slot hidden.
		int previewCount = spellsArray.Count - spellsShot - 1;
		previewCount = ((previewCount <= 4) ? previewCount : 4);
		// All eight slots are hidden first, so slots beyond previewCount stay hidden.
		foreach (Transform slots_ in slotsArray_)
		{
			slots_.gameObject.SetActive(false);
		}
		for (int i = 0; i < previewCount; i++)
		{
			Transform slot = slotsArray_[i];
			slot.GetComponent<SpriteRenderer>().sprite = next_colors[(int)Config.GetThis().SpriteColorForString(spellsArray[i + spellsShot + 1])];
			slot.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Back mode wins over blinking: it keeps the aura shown, stops the scale animation and resets
	/// the scale. pauseButtonBlinking becomes true only when blinking outside back mode, and only
	/// that state lets PauseButtonAuraActive toggle the aura.
	/// </summary>
	public void BlinkPauseButton(bool blinkIn)
	{
		blink = blinkIn;
		pauseButtonBlinking = false;
		if (!back && blink)
		{
			pauseButtonBlinking = true;
			AddPauseButtonAura();
			pauseButton.GetComponent<Animator>().Play("scale");
		}
		else if (back)
		{
			if (pauseButtonAura != null)
			{
				pauseButtonAura.gameObject.SetActive(false);
			}
			AddPauseButtonAura();
			pauseButton.GetComponent<Animator>().Play("none");
			pauseButton.localScale = Vector3.one;
		}
		else if (!blink)
		{
			if (pauseButtonAura != null)
			{
				pauseButtonAura.gameObject.SetActive(false);
			}
			pauseButton.GetComponent<Animator>().Play("none");
		}
	}
}
