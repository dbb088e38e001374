/*
 * Runs a radial in-game menu of seven colour candies plus two extra item buttons. It loads their
 * stock from PlayerData, shows each count as a digit label and spends an item when its button is
 * released. The static CandyMenu factories find the menu or take it from cache, then call Init,
 * which wires input, builds particle emitters, puts the menu in its hidden pose and loads counts
 * through ReadData. Single play uses a gum/undo submenu, while other modes use a bomb submenu and,
 * for MultiB, the opponent's stock. The status field gates the flow: OpenMenu runs only from
 * Closed, UseCandyWithColor acts only in Open, and CloseMenuWithEndTarget runs only from Open or
 * CandySelected before messaging one of the CloseMenuDidFinish variants.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using SimpleJSON;

public class CandyLayer : MonoBehaviour {
	
	/// <summary>
	/// Lifecycle of the menu. Opening and Closing cover the 0.3-second animations, and
	/// CandySelected is set when a colour or bomb is picked, so further taps are rejected until the
	/// close finishes.
	/// </summary>
	public enum CandyMenuStatus {
		Opening,
		Open,
		CandySelected,
		Closing,
		Closed
	};
	
	public AudioClip SFX_gum_use;
	public AudioClip SFX_candy_use;
	public AudioClip SFX_spell_charge;
	public AudioClip SFX_candy_hide;
	
	/// <summary>
	/// Set by the two tutorial setup methods and cleared by a successful candy use. While set, only
	/// orange can be used, and a close without a use puts the orange count back to 1.
	/// </summary>
	public bool isTutorial_;
	
	public Sprite[] numbers;
	
	public int candyCount;
	
	/// <summary>
	/// Read by SetCuantity to pick label rotation and checked by every open, close and use method
	/// before it acts.
	/// </summary>
	public CandyMenuStatus status;
		
	/// <summary>
	/// Gum count for single play. ReadDataForMultiplayer sets it to 0 in multiplayer, so the gum
	/// path has nothing to spend there.
	/// </summary>
	public int chewingGum;
	public int undoItem;
	
	/// <summary>
	/// Per-colour counts indexed by (int)Config.SpriteColor. The colour loops touch only the first
	/// kLastValidColor+1 slots.
	/// </summary>
	int[] candyCount_;
	
	/// <summary>
	/// Bomb stocks used only outside single play, shown on the submenu's two buttons in place of
	/// gum and undo.
	/// </summary>
	int bombACount_;
	int bombBCount_;
	
	int z=0;
	
	/// <summary>
	/// Holds the gum menu in single play and the bomb menu otherwise. In both, button_obj1 and
	/// button_obj2 are the two extra item buttons.
	/// </summary>
	GameObject gumMenu_;
	
	/// <summary>
	/// Seven candy button transforms in red, blue, green, yellow, orange, purple, pink order.
	/// UseCandyWithColor and UpdateLabels index it by (int)colour, so this order has to follow the
	/// SpriteColor values.
	/// </summary>
	ArrayList candies;
	Menu menu;
	/// <summary>
	/// Three rotation particle emitters that play while the menu opens or closes and are stopped by
	/// StopRotationParticles.
	/// </summary>
	ParticleSystem partEmitter1_;
	ParticleSystem partEmitter2_;
	ParticleSystem partEmitter3_;
	
	GameUI.MultiplayerType multiplayerType_ = GameUI.MultiplayerType.Single;
	
	GameObject obj;
	string method;
	
	public AudioClip SFX_candy_show;
	
	/// <summary>
	/// Reuses a candy_menu child already under the GameLayer if one exists, otherwise takes one
	/// from the object cache. Either way it re-runs Init in single-player mode.
	/// </summary>
	public static CandyLayer CandyMenu (Vector3 position) {
        Transform cachedCandyMenu = GameLayer.GetThis().transform.Find("candy_menu");
		
		CandyLayer candyMenu;
		
		if (cachedCandyMenu == null) {
            candyMenu = CacheManager.GetThis().GetFromCache("candy_menu", "objects").transform.GetComponent<CandyLayer>();
		} else {
			candyMenu = cachedCandyMenu.GetComponent<CandyLayer>();
		}

        candyMenu.Init(position, GameUI.MultiplayerType.Single);

        return candyMenu;
	}
	
	/// <summary>
	/// Same lookup as the single-player factory, but passes the given multiplayer type on to Init,
	/// which picks the submenu and the data source.
	/// </summary>
	public static CandyLayer CandyMenu (Vector3 position, GameUI.MultiplayerType multiplayerType) {
        Transform cachedCandyMenu = GameLayer.GetThis().transform.Find("candy_menu");
		
		CandyLayer candyMenu;
		
		if (cachedCandyMenu == null) {
            candyMenu = CacheManager.GetThis().GetFromCache("candy_menu", "objects").transform.GetComponent<CandyLayer>();
		} else {
			candyMenu = cachedCandyMenu.GetComponent<CandyLayer>();
		}

        candyMenu.Init(position, multiplayerType);

        return candyMenu;
	}
	
	/// <summary>
	/// Rebuilds the menu from scratch, so a cached instance is fully reset on every call. It keeps
	/// this order: the button list, then listeners, submenu, navigation grid, particles, the hidden
	/// pose and finally the counts. UpdateLabels, reached through ReadData, needs candies and
	/// gumMenu_ to exist first.
	/// </summary>
	public void Init (Vector3 position, GameUI.MultiplayerType multiplayerType) {
		
		multiplayerType_ = multiplayerType;
		
		transform.position = position;
		
		status = CandyMenuStatus.Closed;
		
		candies = new ArrayList();
		
		// Order matters: slot i must be the button for SpriteColor i. For example, slot 4 is
		// orange, which the tutorial code and PositionForOrangeCandy rely on.
		candies.Add(transform.Find("button_red"));
		candies.Add(transform.Find("button_blue"));
		candies.Add(transform.Find("button_green"));
		candies.Add(transform.Find("button_yellow"));
		candies.Add(transform.Find("button_orange"));
		candies.Add(transform.Find("button_purple"));
		candies.Add(transform.Find("button_pink"));

		/* Inicio Gestion de eventos del menu */

        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(0).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorRed(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(1).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorBlue(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(2).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorGreen(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(3).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorYellow(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(4).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorOrange(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(5).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorPurple(touch); });
        InputManager.GetThis().AddTouchListener(candies.GetKey<Transform>(6).gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorPink(touch); });

        // Both the menu ball button and, further down, the Cancel button go to GameLayer's
        // OnTouchCandyMenu rather than closing the menu here.
        InputManager.GetThis().AddButtonListener(gameObject, (bool press) => { GameLayer.GetThis().OnTouchCandyMenu(press); }, InputButtonListener.ButtonType.CandyMenuBall);
        
        // MenuButton callbacks pass false, so they take the same release path as the touch
        // listeners above.
        candies.GetKey<Transform>(0).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorRed(false); }, string.Empty);
        candies.GetKey<Transform>(1).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorBlue(false); }, string.Empty);
        candies.GetKey<Transform>(2).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorGreen(false); }, string.Empty);
        candies.GetKey<Transform>(3).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorYellow(false); }, string.Empty);
        candies.GetKey<Transform>(4).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorOrange(false); }, string.Empty);
        candies.GetKey<Transform>(5).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorPurple(false); }, string.Empty);
        candies.GetKey<Transform>(6).GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorPink(false); }, string.Empty);

		// Sized ten, while the colour loops read and write only kLastValidColor+1 slots. A fresh
		// array zeroes any counts left from an earlier Init.
		candyCount_ = new int[10];

        foreach (Transform candy in candies) {
            // Shows or hides each button's colour-blind marker from the player's setting, checked
            // once per Init.
            candy.Find("button/colorbind").gameObject.SetActive(PlayerData.GetThis().colorBlindActivated);
        }
		
		// The submenu is looked up first as an existing child and only taken from cache when
		// absent. Its two buttons are then wired to gum/undo here or to bomb A/B below.
		if (multiplayerType_ == GameUI.MultiplayerType.Single) {
			// Gum Menu
			if (transform.Find("gum_menu") != null) {
				gumMenu_ = transform.Find("gum_menu").gameObject;
			} else {
				gumMenu_ = CacheManager.GetThis().GetFromCache("gum_menu","objects");
			}

            InputManager.GetThis().AddTouchListener(gumMenu_.transform.Find("button_obj1").gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorColorGum(touch); });
            InputManager.GetThis().AddTouchListener(gumMenu_.transform.Find("button_obj2").gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorColorUndo(touch); });

            gumMenu_.transform.Find("button_obj1").GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorColorGum(false); }, string.Empty);
            gumMenu_.transform.Find("button_obj2").GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorColorUndo(false); }, string.Empty);
        } else {
			// Bomb menu
			if (transform.Find("bomb_menu") != null) {
				gumMenu_ = transform.Find("bomb_menu").gameObject;
			} else {
				gumMenu_ = CacheManager.GetThis().GetFromCache("bomb_menu","objects");
			}
            
            InputManager.GetThis().AddTouchListener(gumMenu_.transform.Find("button_obj1").gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorBombA(touch); });
            InputManager.GetThis().AddTouchListener(gumMenu_.transform.Find("button_obj2").gameObject, (bool touch, Vector2 pos) => { OnUseCandyWithColorBombB(touch); });

            gumMenu_.transform.Find("button_obj1").GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorBombA(false); }, string.Empty);
            gumMenu_.transform.Find("button_obj2").GetComponent<MenuButton>().Init(delegate { OnUseCandyWithColorBombB(false); }, string.Empty);
		}

        // Reparenting keeps the submenu moving with the menu, so the rotations in OpenMenu and
        // CloseMenuWithEndTarget turn it together with the candies.
        gumMenu_.transform.parent = transform;
        gumMenu_.transform.localPosition = Vector3.zero;
        gumMenu_.transform.localScale = Vector3.one;

        // A navigation grid tagged "CandyLayer", the same tag OpenMenu writes to
        // InputManager.actualTag. Cells use the first index 0-4 and the second 0-1, with the extra
        // items in column 0 and cell (1,1) left empty.
        menu = Menu.Init(gameObject, 5, 2, "CandyLayer");

        menu.Add(gumMenu_.transform.Find("button_obj2").GetComponent<MenuButton>(), 0, 0);
        menu.Add(gumMenu_.transform.Find("button_obj1").GetComponent<MenuButton>(), 0, 1);
        menu.Add(candies.GetKey<Transform>(3).GetComponent<MenuButton>(), 1, 0);
        menu.Add(candies.GetKey<Transform>(4).GetComponent<MenuButton>(), 2, 0);
        menu.Add(candies.GetKey<Transform>(2).GetComponent<MenuButton>(), 2, 1);
        menu.Add(candies.GetKey<Transform>(0).GetComponent<MenuButton>(), 3, 0);
        menu.Add(candies.GetKey<Transform>(1).GetComponent<MenuButton>(), 3, 1);
        menu.Add(candies.GetKey<Transform>(6).GetComponent<MenuButton>(), 4, 0);
        menu.Add(candies.GetKey<Transform>(5).GetComponent<MenuButton>(), 4, 1);

        InputManager.GetThis().AddButtonListener(gameObject, (bool press) => { GameLayer.GetThis().OnTouchCandyMenu(press); }, InputButtonListener.ButtonType.Cancel);
		
		/* Fin Gestion de eventos del menu */
		
		StartCoroutine (TintTo.GetThis().Run(transform,0.0f,new Color(1,1,1,0),true));
		
		// Destroy cachedmenu obj    
		foreach (Transform child in transform) {
            // Removes a child named candy_menu_rotation for each child present, so nothing left by
            // an earlier Init stays alongside the three emitters taken from cache below.
            if (transform.Find("candy_menu_rotation") != null) {
                Destroy(transform.Find("candy_menu_rotation").gameObject);
            }
		}

        // Each emitter gets a fixed local offset and angle around the menu. Setting localScale
        // after reparenting keeps the cached object from carrying a leftover scale.
        partEmitter1_ = CacheManager.GetThis().GetFromCache("candy_menu_rotation", "particles").GetComponent<ParticleSystem>();
        partEmitter1_.transform.parent = transform;
        partEmitter1_.transform.localPosition = new Vector3(217, 165, 0);
        partEmitter1_.transform.eulerAngles = new Vector3(-30,90,0);
        partEmitter1_.transform.localScale = Vector3.one;
		
		partEmitter2_ = CacheManager.GetThis().GetFromCache("candy_menu_rotation", "particles").GetComponent<ParticleSystem>();
        partEmitter2_.transform.parent = transform;
        partEmitter2_.transform.localPosition = new Vector3(-192, 212, 0);
        partEmitter2_.transform.eulerAngles = new Vector3(-60,-60,-180);
        partEmitter2_.transform.localScale = Vector3.one;
		
		partEmitter3_ = CacheManager.GetThis().GetFromCache("candy_menu_rotation", "particles").GetComponent<ParticleSystem>();
        partEmitter3_.transform.parent = transform;
        partEmitter3_.transform.localPosition = new Vector3(0, -292, 0);
        partEmitter3_.transform.eulerAngles = new Vector3(90,90,0);
        partEmitter3_.transform.localScale = Vector3.one;

		isTutorial_ = false;

		// Starts hidden in the same pose OpenMenu resets to: transparent, 0.4 scale, the root at
		// 90 degrees and the submenu at 540.
		GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,0.0f);
		
		transform.localScale = Vector3.one * 0.4f;
		transform.eulerAngles = Vector3.forward * 90;
		gumMenu_.transform.eulerAngles = Vector3.forward * 270 * 2;
		
		StartCoroutine (TintTo.GetThis().Run(transform,0.0f,new Color(1.0f,1.0f,1.0f,0.0f),true));
		
        // ReadData must come last, because it ends in UpdateLabels, which touches every button
        // found above.
        ReadData();
	}

    /// <summary>
    /// Every handler acts only on release (press false), so a press-and-hold does not spend an item
    /// until the finger lifts.
    /// </summary>
    void OnUseCandyWithColorRed(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kRed);
    }

    void OnUseCandyWithColorBlue(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kBlue);
    }

    void OnUseCandyWithColorGreen(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kGreen);
    }

    void OnUseCandyWithColorYellow(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kYellow);
    }

    void OnUseCandyWithColorOrange(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kOrange);
    }

    void OnUseCandyWithColorPurple(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kPurple);
    }

    void OnUseCandyWithColorPink(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kPink);
    }

    /// <summary>
    /// Bomb handlers are wired only outside single play, to the bomb submenu's buttons.
    /// </summary>
    void OnUseCandyWithColorBombA(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kBombA);
    }

    void OnUseCandyWithColorBombB(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kBombB);
    }

    /// <summary>
    /// Gum and undo handlers are wired only in single play.
    /// </summary>
    void OnUseCandyWithColorColorGum(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kColorGum);
    }

    void OnUseCandyWithColorColorUndo(bool press)
    {
        if (!press)
            UseCandyWithColor(Config.SpriteColor.kColorUndo);
    }

	
	/// <summary>
	/// Maps the mode to a data source. Single reads own candies, gum and undo; MultiA and MultiPVP
	/// read own candies plus own bombs; MultiB reads the opponent's candies and bombs. Any other
	/// type reads nothing, and its labels are not refreshed.
	/// </summary>
	void ReadData () {
	
		if (multiplayerType_ == GameUI.MultiplayerType.Single) {
			ReadDataForMultiplayer(false,true); // false states that we are not in multiplayers
        } else if (multiplayerType_ == GameUI.MultiplayerType.MultiA || multiplayerType_ == GameUI.MultiplayerType.MultiPVP) {
			ReadDataForMultiplayer(true,true); // true states that we are in multiplayers, and we just want our candies
        } else if (multiplayerType_ == GameUI.MultiplayerType.MultiB) {
			ReadDataForMultiplayer(true,false); // true states that we are in multiplayers, and we just want the opponent candies
		}
		
	}
	
	/// <summary>
	/// With multiplayer true, gum is forced to 0 and undoItem is left untouched. playerSelf then
	/// picks between the player's own PlayerData fields and the opponent fields.
	/// </summary>
	void ReadDataForMultiplayer (bool multiplayer,bool playerSelf) {
		
		if (!multiplayer) {
			for (var i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
				candyCount_[i] = PlayerData.GetThis().CandiesforColor((Config.SpriteColor)i);
			}
			chewingGum = PlayerData.GetThis().chewingGum;
			undoItem = PlayerData.GetThis().undoItem;
		} else {
			if (playerSelf) {
				for (var i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
					candyCount_[i] = PlayerData.GetThis().CandiesforColor((Config.SpriteColor)i);		
				}
				chewingGum = 0;
				bombACount_ = PlayerData.GetThis().mpBombsA;
				bombBCount_ = PlayerData.GetThis().mpBombsB;
			} else {
				for (var i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
					candyCount_[i] = PlayerData.GetThis().MpOpponentCandiesforColor((Config.SpriteColor)i);
				}
				chewingGum = 0;
				bombACount_ = PlayerData.GetThis().mpOpponentBombsA;
				bombBCount_ = PlayerData.GetThis().mpOpponentBombsB;
			}
		}
		// Refreshes every label and enables or disables buttons by the freshly read counts.
		UpdateLabels();
	}
	
	/// <summary>
	/// Writes each colour count to its button, then the two submenu counts. The undo button is
	/// forced disabled whenever UndoSaveDataArray reports no undo available, even if undoItem is
	/// above zero.
	/// </summary>
	public void UpdateLabels () {
		for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
			SetCuantity(candies.GetKey<Transform>(i),candyCount_[i]);
		}

        if (multiplayerType_ == GameUI.MultiplayerType.Single) {
            SetCuantity(gumMenu_.transform.Find("button_obj1"), chewingGum);
            SetCuantity(gumMenu_.transform.Find("button_obj2"), undoItem, !UndoSaveDataArray.GetThis().UndoAvailable());
		} else {
            SetCuantity(gumMenu_.transform.Find("button_obj1"), bombACount_);
            SetCuantity(gumMenu_.transform.Find("button_obj2"), bombBCount_);
		}
	}
	
	/// <summary>
	/// Passes a rotation to the digit label by state. While Closed or Opening, submenu labels get
	/// 180 and candy labels get 90, matching the pre-opening pose; labels refreshed in any other
	/// state get 0.
	/// </summary>
	void SetCuantity (Transform destiny, int cuantity, bool forceBlock = false) {
		float rot1 = 0;
		float rot2 = 0;
		if (status == CandyMenuStatus.Closed || status == CandyMenuStatus.Opening) {
			rot1 = 180;
			rot2 = 90;
		}
		if (destiny.parent == gumMenu_.transform) {
			destiny.Find("button/numbers").GetComponent<Numbers>().SetValue(cuantity, true, 1, rot1);
		} else {
			destiny.Find("button/numbers").GetComponent<Numbers>().SetValue(cuantity, true, 1, rot2);
			// Two-digit candy counts have each digit's local x and y swapped and negated. For
			// example, a digit at (10, 0) moves to (0, -10).
			if (cuantity > 9) {
				foreach (Transform child in destiny.Find("button/numbers")) {
					child.localPosition = new Vector3(-child.localPosition.y,-child.localPosition.x,child.localPosition.z);
				}
			}
		}
		// A zero count, or a forced block, disables the button and shows both the no_candy and
		// image overlays. Any other count enables it and hides both.
		if (cuantity == 0 || forceBlock) {
			destiny.GetComponent<MenuButton>().Disable(false);
			destiny.Find("button/no_candy").gameObject.SetActive(true);
			destiny.Find("button/image").gameObject.SetActive(true);
		} else {
			destiny.GetComponent<MenuButton>().Enable();
			destiny.Find("button/no_candy").gameObject.SetActive(false);
			destiny.Find("button/image").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Adds to undoItem with no 99 cap, unlike SetUndoItem.
	/// </summary>
	public void AddIcecreams (int count) {
		undoItem += count;
		UpdateLabels();
	}
	
	public void AddChewingGums (int count) {
		chewingGum += count;
		UpdateLabels();
	}
	
	/// <summary>
	/// Returns the live array, so a caller writing into it changes this menu's counts directly.
	/// </summary>
	public int[] CandyCount () {
		return candyCount_;
	}
	
	/// <summary>
	/// Does nothing unless Closed. Status stays Opening for the whole 0.3-second scale, so
	/// UseCandyWithColor ignores taps until OpenMenuDidFinish sets Open.
	/// </summary>
	public IEnumerator OpenMenu () {
		
		if (status == CandyMenuStatus.Closed) {
		
			InputManager.actualTag = "CandyLayer";
			
			status = CandyMenuStatus.Opening;
			
			StartCoroutine (TintTo.GetThis().Run(this.transform,0.0f,new Color(1.0f,1.0f,1.0f,1.0f),true));
			
			// The hidden pose is reset here as well as in Init, because a close leaves the menu at
			// a different angle.
			GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,0.0f);		
			
			transform.localScale = Vector3.one * 0.4f;
			transform.eulerAngles = Vector3.forward * 90;
			gumMenu_.transform.eulerAngles = Vector3.forward * 270 * 2;
			
			// Labels are refreshed while the status is Opening, so they get the pre-opening
			// rotation offsets.
			UpdateLabels();
			
			GameObject treasureAura = CacheManager.GetThis().GetFromCache("treasureAura","objects");
			treasureAura.transform.parent = this.transform;
			treasureAura.transform.localPosition = Vector3.forward;
			
			// The aura is removed half a second later by DelayDestroy.
			DelayDestroy.Run(treasureAura,0.5f);
			
			partEmitter1_.Play();
			partEmitter2_.Play();
			partEmitter3_.Play();
			
			StartCoroutine (RotateBy.Run(transform,0.3f,270));	
			StartCoroutine(RotateBy.Run(gumMenu_.transform,0.3f,-540));
			
			AudioManager.PlaySound(SFX_candy_show,false,"SFX");
			
			StartCoroutine(FadeTo.GetThis().Run(transform,0.3f,1));
			// Only the scale is awaited; the fade and rotations were started with the same
			// 0.3-second duration and run alongside it.
			yield return StartCoroutine(ScaleTo.GetThis().Run(transform,0.3f,1));	
			
			
			StartCoroutine(OpenMenuDidFinish());
			
		}
		
	}
	
	/// <summary>
	/// Marks the menu Open and tells GameLayer the toggle finished. After a further 0.2 seconds it
	/// stops the particles that OpenMenu started.
	/// </summary>
	public IEnumerator OpenMenuDidFinish () {
		status = CandyMenuStatus.Open;
		MenuBlightAnimation();
		GameLayer.GetThis().ToggleCandyMenuDidFinish();
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f));
		StopRotationParticles();
	}
	
	/// <summary>
	/// endSelector is a method name sent to endTarget with SendMessage once the 0.3-second close
	/// animation ends. Callers here pass this object with one of the three CloseMenuDidFinish
	/// variants.
	/// </summary>
	public IEnumerator CloseMenuWithEndTarget (GameObject endTarget,string endSelector) {
		if (status == CandyMenuStatus.Open || status == CandyMenuStatus.CandySelected) {
			// Gives input back to the "Layer" tag and clears the navigation grid before the
			// animation, so no menu button reacts while closing.
			InputManager.actualTag = "Layer";
			menu.Clear();
			
			// Set at once, so a second UseCandyWithColor or close request during the animation is
			// ignored.
			status = CandyMenuStatus.Closing;
			StopMenuBlightAnimation();
			
			
			
			partEmitter1_.Play();
			partEmitter2_.Play();
			partEmitter3_.Play();

			StartCoroutine (RotateBy.Run(gumMenu_.transform,0.3f,540));
			
			AudioManager.PlaySound(SFX_candy_hide,false,"SFX");
			
			StartCoroutine (RotateBy.Run(transform,0.3f,270));
			StartCoroutine(FadeTo.GetThis().Run(transform,0.3f,0));
			yield return StartCoroutine(ScaleTo.GetThis().Run(transform,0.3f,0.4f));	

			// Reached only after the scale animation completes. Until then the status stays
			// Closing, and OpenMenu will not start.
			endTarget.SendMessage(endSelector);
			
		}
	}
	
	/// <summary>
	/// Standard close ending, used after a candy or bomb pick and after a pick that spent nothing.
	/// </summary>
	public void CloseMenuDidFinish() {
		
		status = CandyMenuStatus.Closed;
		StopRotationParticles();
		
        // Runs only while isTutorial_ is still set. A successful candy use clears it before the
        // close completes, so this refills orange only when a tutorial close spent nothing.
        if (isTutorial_) {
			candyCount_[4] = 1;
		}
		
		GameLayer.GetThis().ToggleCandyMenuDidFinish();
		
		StartCoroutine (TintTo.GetThis().Run(transform,0.0f,new Color(1.0f,1.0f,1.0f,0.0f),true));
		
	}
	
	/// <summary>
	/// Gum close ending. Unlike the other two endings it does not call
	/// GameLayer.ToggleCandyMenuDidFinish.
	/// </summary>
	public void CloseMenuDidFinishWithChewingGum () {
		status = CandyMenuStatus.Closed;
		StopRotationParticles();
		StartCoroutine (TintTo.GetThis().Run(transform,0.0f,new Color(1.0f,1.0f,1.0f,0.0f),true));
	}
	
	/// <summary>
	/// Undo close ending. It notifies GameLayer like the standard ending, but skips the tutorial
	/// refill.
	/// </summary>
	public void CloseMenuDidFinishWithUndoItem () {
		status = CandyMenuStatus.Closed;
		StopRotationParticles();
		GameLayer.GetThis().ToggleCandyMenuDidFinish();
		StartCoroutine (TintTo.GetThis().Run(transform,0.0f,new Color(1.0f,1.0f,1.0f,0.0f),true));
	}
	
	public void StopRotationParticles () {
		partEmitter1_.Stop();
		partEmitter2_.Stop();
		partEmitter3_.Stop();
	}
	
	public void MenuBlightAnimation () {
		transform.Find("blight").GetComponent<Animator>().Play("blight");
	}
	
	public void StopMenuBlightAnimation () {
		transform.Find("blight").GetComponent<Animator>().Play("none");
	}
	
	/// <summary>
	/// Returns true only when an item was actually spent. It acts only while Open, and every branch
	/// that acts starts a close.
	/// </summary>
	public bool UseCandyWithColor (Config.SpriteColor candyColor) {
		
		bool temp = false;
		
		if (status == CandyMenuStatus.Open) {
		
			if (isTutorial_) {		
				// In tutorial mode every colour other than orange returns false here, including
				// gum and undo.
				if (candyColor == Config.SpriteColor.kColorGum ||
					candyColor == Config.SpriteColor.kColorUndo ||
					candyColor != Config.SpriteColor.kOrange) {
					return false;
				}
			}
			
			if (isTutorial_) {		
				// Reports the pick to whichever tutorial layer is active before any count is
				// checked.
				if (GameLayer.GetThis() is TutorialCandyLayer) {
					((TutorialCandyLayer)GameLayer.GetThis()).CandyPicked();
				} else if (GameLayer.GetThis() is TutorialBasicLayer) {
					((TutorialBasicLayer)GameLayer.GetThis()).CandyPicked();
				}

			}
			
			
			// FullUnlock mode keeps the count unchanged. UpdateLabels runs while the status is
			// still Open, so labels get rotation 0.
			if (candyColor == Config.SpriteColor.kColorGum && chewingGum > 0) {
				
				AudioManager.PlaySound(SFX_gum_use,false,"SFX");
				
				if (PlayerData.mode != PlayerData.Mode.FullUnlock) {
					chewingGum--;
				}
            UpdateLabels();
            StartCoroutine(CloseMenuWithEndTarget(gameObject, "CloseMenuDidFinishWithChewingGum"));
            GameLayer.GetThis().UseChewingGum();
            temp = true;
				
						
			} else if (candyColor == Config.SpriteColor.kColorUndo && undoItem > 0 && UndoSaveDataArray.GetThis().UndoAvailable()) {
				
			    // Needs both a held undo item and an available undo in UndoSaveDataArray. The undo
			    // itself runs as a coroutine on GameLayer, not on this menu.
			    if (PlayerData.mode != PlayerData.Mode.FullUnlock) {
					undoItem--;
				}
				UpdateLabels();
                StartCoroutine(CloseMenuWithEndTarget(gameObject, "CloseMenuDidFinishWithUndoItem"));
				
				GameLayer.GetThis().StartCoroutine(GameLayer.GetThis().UseUndoItem());
				temp = true;
				
			} else if (candyColor <= Config.GetThis().kLastValidColor || candyColor == Config.SpriteColor.kBombA || candyColor == Config.SpriteColor.kBombB) {

				// Reached for any colour or bomb, even with zero stock. CandySelected stops
				// further picks until the close completes.
				status = CandyMenuStatus.CandySelected;
				
				AudioManager.PlaySound(SFX_candy_use,false,"SFX");
				
				// Restar un caramelo de un color
				if (candyColor <= Config.GetThis().kLastValidColor && candyCount_[(int)candyColor] > 0 && candyColor != GameLayer.GetThis().CurrentActiveSpellColor()) {
				    // A colour is spent only if it is in stock and is not GameLayer's active spell
				    // colour. For example, orange at 3 with blue active drops to 2 and returns
				    // true; with orange already active nothing is spent.
				    candyCount_[(int)candyColor]--;
					temp = true;
				} else if (candyColor == Config.SpriteColor.kBombA && bombACount_ > 0) {
				    bombACount_--;
					temp = true;
				} else if (candyColor == Config.SpriteColor.kBombB && bombBCount_ > 0) {
				    bombBCount_--;
					temp = true;
				}
				
				// Menu effects run only when something was spent. Otherwise the else branch just
				// closes the menu, and the method returns false.
				if (temp) {
					
					UpdateLabels();
					
					// Treasure aura
					GameObject treasureAura = CacheManager.GetThis().GetFromCache("treasureAura","objects");
					treasureAura.transform.parent = GameLayer.GetThis().transform;
					// The treasure aura is placed on the picked button's image, looked up by the
					// same colour index as the counts.
					Transform destinyBlight = candies.GetKey<Transform>((int)candyColor);
	                treasureAura.transform.position = Vector3.forward + destinyBlight.Find("button/image").position;
					
					DelayDestroy.Run(treasureAura,0.5f);
					
					// Animate
					AudioManager.PlaySound(SFX_spell_charge,false,"SFX");
					GameObject spellAura = CacheManager.GetThis().GetFromCache("spell_aura","objects");
					spellAura.transform.parent = this.transform;
					spellAura.transform.localPosition = Vector3.forward;
					// The spell aura is tinted with the picked colour, and both auras are removed
					// after half a second.
					spellAura.GetComponent<SpriteRenderer>().color = Config.GetThis().ColorForSpriteColor(candyColor);
					DelayDestroy.Run(spellAura,0.5f);
					
					// Change menu state and activate candy for levelgame
					GameLayer.GetThis().ChangeSpellReadyWithColor(candyColor);
					// GameLayer is told the spell colour before the close starts, so the spell is
					// ready while the menu is still animating.
					StartCoroutine(CloseMenuWithEndTarget(gameObject,"CloseMenuDidFinish"));
					
					// Cleared here so CloseMenuDidFinish will not refill orange after a tutorial
					// pick succeeds.
					isTutorial_ = false;
					
				} else {
					StartCoroutine(CloseMenuWithEndTarget(this.gameObject,"CloseMenuDidFinish"));
				}
				
				
				
			}
			
		}
		
		return temp;
		
	}
	
	/// <summary>
	/// Spends one gum for a game-over continue, then refreshes the labels so the gum button
	/// reflects the new count.
	/// </summary>
	public void GameoverContinueUsed () {
		chewingGum--;
		UpdateLabels();
	}
	
	public Vector3 Position () {
		return transform.position;
	}
	
	public bool HasChewingGums () {
		if (chewingGum > 0) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Writes colours, gum and undo to player data. The colour loop and the two fields are written
	/// again after SaveDataForMultiplayer, so single player writes them twice. MultiB saves nothing,
	/// since it loaded the opponent's stock.
	/// </summary>
	public void SaveCandyData () {
		
		if (multiplayerType_ == GameUI.MultiplayerType.Single) {
			SaveDataForMultiplayer(false);
		} else if (multiplayerType_ == GameUI.MultiplayerType.MultiA || multiplayerType_ == GameUI.MultiplayerType.MultiPVP) {
			SaveDataForMultiplayer(true);
		}
		
		if (multiplayerType_ != GameUI.MultiplayerType.MultiB) {
			for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
				PlayerData.GetThis().SetCandies(candyCount_[i], (Config.SpriteColor)i);
			}
		}
		
		if (multiplayerType_ == GameUI.MultiplayerType.Single) {
			PlayerData.GetThis().chewingGum = chewingGum;
			PlayerData.GetThis().undoItem = undoItem;
		}
		
	}
	
	/// <summary>
	/// In single play it writes colours, gum and undo; in the other saving modes it writes colours
	/// only. Bomb counts are not saved by either path.
	/// </summary>
	void SaveDataForMultiplayer (bool multiplayer) {
		
		if (!multiplayer) {
			for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
				PlayerData.GetThis().SetCandies(candyCount_[i], (Config.SpriteColor)i);
			}
			PlayerData.GetThis().chewingGum = chewingGum;
			PlayerData.GetThis().undoItem = undoItem;
		} else {
			for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
				PlayerData.GetThis().SetCandies(candyCount_[i], (Config.SpriteColor)i);
			}
		}
	}
	
	/// <summary>
	/// Sets up the first tutorial: all colours at zero except orange (slot 4) at one, and no gum or
	/// undo. It marks tutorial mode, so only orange can be used.
	/// </summary>
	public void SetCandyCountForTutorial () {
		
		isTutorial_ = true;
		
		for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
			candyCount_[i] = 0;
		}
		
		candyCount_[4] = 1;
		chewingGum = 0;
		undoItem = 0;
		
		for (int i = 0; i < (int)Config.GetThis().kLastValidColor+1; i++) {
			Transform currentButton = candies.GetKey<Transform>(i);
			SetCuantity(currentButton,candyCount_[i]);
			
			// Explicitly disables empty colour buttons after labelling. The UpdateLabels call
			// below then applies the undo-availability block to the submenu too.
			if (candyCount_[i] == 0) {
				currentButton.GetComponent<MenuButton>().Disable(false);
			}
		}	
		
		SetCuantity(gumMenu_.transform.Find("button_obj1"),chewingGum);
		SetCuantity(gumMenu_.transform.Find("button_obj2"),undoItem);
		
		UpdateLabels();
		
	}
	
	/// <summary>
	/// Adds one orange for the second tutorial and re-enters tutorial mode, so orange is again the
	/// only usable item.
	/// </summary>
	public void SetCandyCountForSecondTutorial () {
		
		isTutorial_ = true;
		
		candyCount_[4]++;
		
		UpdateLabels();
	}
	
	/// <summary>
	/// Slot 4 is the orange button, matching the tutorial code that seeds candyCount_[4].
	/// </summary>
	public Vector3 PositionForOrangeCandy () {
		return ((Transform)candies[4]).position;
	}
	
	public bool IsTutorial () {
		return isTutorial_;
	}
	
	/// <summary>
	/// Reads a slot by colour with no range check, so the colour value must fall within the
	/// ten-slot array.
	/// </summary>
	public int CandiesforColor(Config.SpriteColor color) {
		return candyCount_[(int)color];
	}

    /// <summary>
    /// Caps the result at 99. For example, 95 plus 10 gives 105, stored as 99. Labels are not
    /// refreshed; callers must call UpdateLabels.
    /// </summary>
    public void AddCandies(int number, Config.SpriteColor color)
    {
        candyCount_[(int)color] = candyCount_[(int)color] + number;
        if (candyCount_[(int)color] > 99)
            candyCount_[(int)color] = 99;
    }
	
	public void SetCandies (int number,Config.SpriteColor color) {
		candyCount_[(int)color] = number;
        if (candyCount_[(int)color] > 99) {
            candyCount_[(int)color] = 99;
        }
	}
	
	public void AddCandiesForAllColors (int number) {
		for (int i = 0;i <= (int)Config.GetThis().kLastValidColor; i++) {
			AddCandies(number,(Config.SpriteColor)i);
		}
	}
	
	public bool CandiesMaxedForColor(Config.SpriteColor color) {
		return candyCount_[(int)color] >= 99;
	}
	
	/// <summary>
	/// Scans all ten slots, including those past kLastValidColor, and matches exactly 99, the cap
	/// the add and set helpers apply.
	/// </summary>
	public bool CandiesMaxedForAnyColor() {
		for (int i = 0;i < candyCount_.Length; i++) {
			if (candyCount_[i] == 99) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Caps at 99 like the candy setters and does not refresh labels.
	/// </summary>
	public void SetChewingGum(int _chewingGum) {
		chewingGum = _chewingGum;
		if (chewingGum > 99) {
			chewingGum = 99;
		}
	}

    void SetUndoItem(int _undoItem) {
        undoItem = _undoItem;
        if (undoItem > 99) {
            undoItem = 99;
        }
    }
	
	public bool ChewingGumsMaxed () {
		return chewingGum >= 99;
	}
	
	public bool UndoItemsMaxed () {
		return undoItem >= 99;
	}

    /// <summary>
    /// Bomb stocks are capped at 99 like candies. Labels update only on the next UpdateLabels.
    /// </summary>
    public void AddBombsA(int number)
    {
        bombACount_ += number;
        if(bombACount_ > 99)
            bombACount_ = 99;
    }

    public void AddBombsB(int number)
    {
        bombBCount_ += number;
        if (bombBCount_ > 99)
            bombBCount_ = 99;
    }
	
	public bool BombsAMaxed () {
		return bombACount_ >= 99;
	}
	
	public bool BombsBMaxed () {
		return bombBCount_ >= 99;
	}
	
}
