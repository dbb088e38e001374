/*
 * Runs the tower scene, which has three room layers (warlock room, dressing room and spellbook
 * room) built under this transform; the shown room sits at z 0 and the rooms it leaves are parked
 * at z 300 and deactivated. Init builds the rooms, fills the object cache and places the witch and
 * pet, and the Select methods start the SelectRoom coroutine, which scales and crossfades between
 * rooms. The witch and the pet each exist twice, one copy in the shown room and one parked in
 * another room, and each switch swaps the pair so the incoming room already holds a figure. A
 * TowerStatus value gates room switches, dialogs, popups and the cooking sequence.
 */
using System;
using UnityEngine;
using System.Collections;

public class TowerLayer : MonoBehaviour {
  public AudioClip SFX_candy_hide;
  public AudioClip SFX_warlock_pick;
  public AudioClip SFX_menu_back;
  public AudioClip SFX_menu_click;

  public WitchGame witch;
  public WitchGame witchFade;
  public Pet pet;
  public Pet petFade;
  public Vector3 towerPetPosition;

  public TowerMenus menu;
  /// <summary>
  /// Idle allows room switches and new dialogs; DialogActive is set while a dialog or info popup is
  /// open; SequenceActive is set by CookSequenceStarted and is left untouched by
  /// SpellbookRoomDialogDidClose.
  /// </summary>
  public enum TowerStatus {
    Idle,
    DialogActive,
    SequenceActive
  }
  TowerStatus status;
  TowerWarlockroomLayer warlockroomLayer;
  TowerDressroomLayer dressroomLayer;
  TowerSpellbookLayer spellbookLayer;
  /// <summary>
  /// selectedLayer is the room on screen; actualLayer is set to the target as soon as SelectRoom
  /// starts, while selectedLayer changes only after the fade ends, so the two differ during a
  /// transition.
  /// </summary>
  public TowerBaseLayer selectedLayer, actualLayer;
  CrystalballDialog crystalballDialog_;
  SpellbookDialog spellDialog;

  /// <summary>
  /// Per-room depths returned by GetZ.
  /// </summary>
  float zTowerSceneWarlockroom = -30f; //WITCH_MAP_CASTLE_WITCHROOM_LAYER_Z_SORTING; 

  float zTowerSceneDressroom = -20f; //WITCH_ROOM_Z_SORTING;

  float zTowerSceneWitchroom = -10f; //WITCH_MAP_CASTLE_SPELLBOOK_LAYER_Z_SORTING;

  float zTowerSceneUI = -100f; //WITCH_MAP_CASTLE_UI_Z_SORTING;

  float zSpellMenu = -110f; //WITCH_MAP_CASTLE_MENU_Z_SORTING;

  /// <summary>
  /// Duration handed to both ScaleTo and FadeTo on every room change.
  /// </summary>
  float towerToggleRoomDuration = 0.4f; //WITCH_MAP_CASTLE_TOGGLE_ROOM_DURATION;
    
  float towerToggleRoomRate = 0.4f; //WITCH_MAP_CASTLE_TOGGLE_ROOM_RATE;

  float zTowerWitch = -15f; //WITCH_Z_SORTING;

  float zTowerElements = -25f; //ELEMENTS_Z_SORTING;

  /// <summary>
  /// Local position given to the incoming witch inside the new room on each switch.
  /// </summary>
  Vector3 witchPosition = new Vector3(-545.1641f,0,0);

  /// <summary>
  /// The tutorial flag picks which warlock room is built and which prefab child is hidden; tutorial
  /// mode first unlocks three warlocks and assigns two of them as warlockA and warlockB. Init must
  /// run before UpdatePet or any Select method, because those use the room layers and the witch set
  /// here.
  /// </summary>
  public void Init(bool tutorial) {
    menu = TowerMenus.Init(this);
    witch = WitchGame.GetThis();

    Transform tutorialLayer = transform.Find("tower_warlock_room_tutorial");
    Transform layer = transform.Find("tower_warlock_room_layer");
    if(!tutorial) {
      if(tutorialLayer != null) {
        tutorialLayer.gameObject.SetActive(false);
      }
      warlockroomLayer = TowerWarlockroomLayer.Init(transform);
      selectedLayer = warlockroomLayer;
      actualLayer = warlockroomLayer;
      warlockroomLayer.transform.localScale = Vector3.one;
      warlockroomLayer.CheckText();
      warlockroomLayer.transform.SetZ(0);
      // A fade with zero duration to full opacity, so the warlock room appears at once.
      StartCoroutine(FadeTo.GetThis().Run(warlockroomLayer.transform, 0, 1));
      warlockroomLayer.gameObject.SetActive(true);
    } else {
      if(layer != null) {
        layer.gameObject.SetActive(false);
      }
      PlayerData.GetThis().UnlockWarlock(Warlock.Type.Elipha,false);
      PlayerData.GetThis().UnlockWarlock(Warlock.Type.Giordano,false);
      PlayerData.GetThis().UnlockWarlock(Warlock.Type.Nostradamus,false);
      PlayerData.GetThis().warlockA = Warlock.Type.Elipha;
      PlayerData.GetThis().warlockB = Warlock.Type.Giordano;
      warlockroomLayer = TowerWarlockroomTutorial.Init(transform);
      selectedLayer = warlockroomLayer;
      actualLayer = warlockroomLayer;
      warlockroomLayer.gameObject.SetActive(true);
    }
    selectedLayer = warlockroomLayer;
    actualLayer.PrepareTransitionEnter();
    towerPetPosition = new Vector3(-515,-75,0);

    // Preloads pooled objects by name and folder; nine cauldron ingredient particles are kept, and
    // one of each other object.
    CacheManager.GetThis().AddToCache("cauldron_shine","particles",1);  
    CacheManager.GetThis().AddToCache("cauldron_explosion","objects",1);
    CacheManager.GetThis().AddToCache("cauldron_aura","tower",1);
    CacheManager.GetThis().AddToCache("tower_circle","objects",1);
    CacheManager.GetThis().AddToCache("equip_pet","particles",1);
    CacheManager.GetThis().AddToCache("equip_hat","particles",1);
    CacheManager.GetThis().AddToCache("popup_illustration","popups",1);
    CacheManager.GetThis().AddToCache("cauldron_ingredient","particles",9);
    CacheManager.GetThis().AddToCache("menu_button_aura","objects",1);
    CacheManager.GetThis().AddToCache("PopupItem","shop",1);

    dressroomLayer = TowerDressroomLayer.Init(transform);
    dressroomLayer.transform.localScale = Vector3.one;
    // Depth 300 is the parking depth for hidden rooms, the same value SelectRoom gives the room it
    // leaves.
    dressroomLayer.transform.SetZ(300);

    dressroomLayer.gameObject.SetActive(false);

    spellbookLayer = TowerSpellbookLayer.Init(transform);
    spellbookLayer.transform.localScale = Vector3.one;
    spellbookLayer.transform.SetZ(300);
    spellbookLayer.gameObject.SetActive(false);


    
    // The visible witch starts in the warlock room and its copy starts in the spellbook room, so
    // the first switch to the spellbook room reuses that copy without reparenting it.
    witch.transform.parent = warlockroomLayer.transform;
    
    if(witchFade == null)
    {
      witchFade = CacheManager.GetThis().GetFromCache("WitchGame", "objects").GetComponent<WitchGame>();
      witchFade.gameObject.name = "WitchGameFade";
    }

    witchFade.transform.parent = spellbookLayer.transform;
    // With paramDress false the type argument is ignored and the saved dress is applied.
    UpdateWitch(Dress.Type.Default, false);

    selectedLayer.transform.SetZ(0);

    status = TowerStatus.Idle;
    
    // The black screen lasts 0.15 s, matching the wait in FinishLoad before the music starts.
    LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);

    if(PlayerData.GetThis().introPlayed == false) {
      PlayerData.GetThis().introPlayed = true;
      PlayerData.GetThis().SaveSharedPlayerData(true);
    }
    
    if(tutorial)
      menu.Show(false,false);
    UpdatePet();
    StartCoroutine(FinishLoad());
  }



  /// <summary>
  /// Builds the track path from "Sounds/OST/" plus a config value, shows the black screen again,
  /// and plays the music after 0.15 s; the as cast yields null if the loaded asset is not an
  /// AudioClip.
  /// </summary>
  IEnumerator FinishLoad()
  {
    AudioClip music = Resources.Load(("Sounds/OST/" + Config.GetThis().StringWithDictionary("Tower","BackgroundMusic"))) as AudioClip;

    LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);

    yield return new WaitForSeconds(0.15f);

    AudioManager.PlayMusic(music,"Music",false);
  }

  /// <summary>
  /// Picks a depth from the room's runtime type; any other type gives 0.
  /// </summary>
  float GetZ(TowerBaseLayer room) {
    if(room is TowerWarlockroomLayer)
      return zTowerSceneWarlockroom;
    else if (room is TowerDressroomLayer)
      return zTowerSceneDressroom;
    else if (room is TowerSpellbookLayer)
      return zTowerSceneWitchroom;
    return 0f;
  }

  /// <summary>
  /// Dresses both witch copies alike and resets their idle animation and scales. Player data is
  /// saved only when the visible witch's type still differs from the chosen dress after dressing.
  /// </summary>
  public void UpdateWitch(Dress.Type type, bool paramDress = false)
  {
    Dress.Type dress = type;
    if(paramDress == false)
    {
      dress = PlayerData.GetThis().dress;
    }
    if(witchFade == null)
    {
      witchFade = CacheManager.GetThis().GetFromCache("WitchGame", "objects").GetComponent<WitchGame>();
    }

    witchFade.WitchWithDress((int)dress);

    witch.WitchWithDress((int)dress) ;
    witchFade.DoTowerIdleAnimation();
    witch.DoTowerIdleAnimation();
    // Only the visible witch is moved to the witch depth; the parked copy keeps its z.
    witch.transform.SetZ(zTowerWitch);
    witch.DoTowerIdleAnimation();
    witch.transform.localScale = Vector3.one;
    witchFade.transform.localScale = Vector3.one;
    witch.witch.transform.localScale = Vector3.one;
    witchFade.witch.transform.localScale = Vector3.one;

    if(witch.type != dress) {
      PlayerData.GetThis().SaveSharedPlayerData(true);
    }
  }

  /// <summary>
  /// Syncs both pet copies with the saved pet type. A copy whose type differs is destroyed, type
  /// None leaves no pet, and a new pair is created only when both copies are null; for example,
  /// changing from one pet type to another destroys both and builds two new ones, and only the
  /// visible copy gets a 200 by 200 collider.
  /// </summary>
  public void UpdatePet()
  {
    Pet.Type type =  PlayerData.GetThis().pet;
    if(pet != null && pet.type != type) {
      Destroy(pet.gameObject);
      pet = null;
    }
    if(petFade != null && petFade.type != type) {
      Destroy(petFade.gameObject);
      petFade = null;
    }
    if(type == Pet.Type.None)
      return;
    if(pet == null && petFade == null) {
      pet = Pet.PetWithType(type);
      pet.name += "_tower";
      pet.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);

      petFade = Pet.PetWithType(type);
      petFade.name += "_fade";
    }
    pet.gameObject.SetActive(true);
    pet.transform.parent = selectedLayer.transform;
    pet.transform.localPosition = towerPetPosition;
    pet.transform.SetZ(zTowerElements);
    pet.DoIdleAnimation();
    pet.transform.localScale = Vector3.one;
    pet.Show(true);

    // The parked copy goes to the dressing room when the warlock room is shown, and to the warlock
    // room otherwise, so it waits in a room the player can switch to.
    petFade.transform.parent = (selectedLayer == warlockroomLayer) ? dressroomLayer.transform:warlockroomLayer.transform;
    petFade.gameObject.SetActive(true);
    petFade.transform.localPosition = towerPetPosition;
    petFade.transform.SetZ(zTowerElements);
    petFade.DoIdleAnimation();
    petFade.transform.localScale = Vector3.one;
    petFade.Show(true);
    
    PlayerData.GetThis().SaveSharedPlayerData(true);
  }

  /// <summary>
  /// The menu stays disabled for the whole transition and is re-enabled at the end, even when
  /// nothing happens because status is not Idle or the room is already shown. Any dragging is
  /// cancelled, and exit and enter are prepared before the figures are swapped and the animations
  /// start.
  /// </summary>
  IEnumerator SelectRoom(TowerBaseLayer room) {
    menu.SetEnabledAll(false);
    if (status == TowerStatus.Idle && selectedLayer != room) {
      selectedLayer.CancelAllDraggingElements(false);
      AudioManager.PlaySound(SFX_menu_click, false, "SFX");
      selectedLayer.PrepareTransitionExit();
      actualLayer = room;
      room.gameObject.SetActive(true);
      room.PrepareTransitionEnter();
      #region swap pets
      // The parked copy becomes the visible one. Going from the warlock room to the dressing room,
      // the copy UpdatePet parked in the dressing room is already under the target, so it is not
      // reparented or repositioned.
      if (pet != null && petFade != null) {
        Pet otherPet = pet;
        pet = petFade;
        petFade = otherPet;
        if (pet.transform.parent != room.transform) {
          pet.transform.parent = room.transform;
          pet.transform.localScale = Vector3.one;
          pet.transform.localPosition=towerPetPosition;
          pet.transform.SetZ(zTowerElements);
        }
      }
      #endregion
      #region swap witches
      // The witch pair is swapped without a null check, so both copies must exist; the incoming
      // witch is always reset to scale one, witchPosition and the witch depth.
      WitchGame otherWitch = witch;
      witch = witchFade;
      witchFade = otherWitch;
      if (witch.transform.parent != room.transform) {
        witch.transform.parent = room.transform;
      }
      witch.transform.localScale = Vector3.one;
      witch.witch.transform.localScale = Vector3.one;
      witch.transform.localPosition = witchPosition;
      witch.transform.SetZ(zTowerWitch);
      #endregion
      #region remove 2d item colliders
      // Colliders are stripped from every figure and then re-added only when entering the dressing
      // room, so the witch and pet can be touched only there.
      if (witch.gameObject.GetComponent<BoxCollider2D>() != null) {
        Destroy(witch.gameObject.GetComponent<BoxCollider2D>());
      }
      if (pet != null) {
        Destroy(pet.gameObject.GetComponent<BoxCollider2D>());
      }
      if (petFade != null) {
        Destroy(petFade.gameObject.GetComponent<BoxCollider2D>());
      }
      #endregion
      #region animation
      // Entering the warlock room scales it back to 1. Going from the warlock room to the dressing
      // room scales the old room up to 1.5; coming from the spellbook room, the dressing room
      // starts at 1.5 and shrinks to 1. Entering the spellbook room scales the old room to 1.5.
      if (room == warlockroomLayer) {
        StartCoroutine(ScaleTo.GetThis().Run(warlockroomLayer.transform, towerToggleRoomDuration, 1f));
      }
      else if (room == dressroomLayer) {
        witch.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        if (pet != null) {
          pet.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        }
        if (selectedLayer == warlockroomLayer) {
          dressroomLayer.transform.localScale = Vector3.one;
          StartCoroutine(ScaleTo.GetThis().Run(selectedLayer.transform, towerToggleRoomDuration, 1.5f));
        } 
        else {
          dressroomLayer.transform.localScale=new Vector3(1.5f, 1.5f, 1f);
          StartCoroutine(ScaleTo.GetThis().Run(dressroomLayer.transform, towerToggleRoomDuration,1f));
        }
      } 
      else if (room == spellbookLayer) {
        StartCoroutine(ScaleTo.GetThis().Run(selectedLayer.transform, towerToggleRoomDuration
          ,1.5f));
      }
      #endregion
      // Both fades share one duration, but the coroutine waits only on the incoming room's fade.
      StartCoroutine(FadeTo.GetThis().Run(selectedLayer.transform, towerToggleRoomDuration, 0));
      yield return StartCoroutine(FadeTo.GetThis().Run(room.transform, towerToggleRoomDuration, 1));
      // Only after the fade is the old room parked at z 300 and deactivated, and selectedLayer
      // updated, so during the transition selectedLayer still names the old room.
      selectedLayer.transform.SetZ(300);
      room.transform.SetZ(0);
      selectedLayer.gameObject.SetActive(false);
      selectedLayer = room;
    }
    menu.SetEnabledAll(true);
  }

  public void SelectWarlockroom() {
    StartCoroutine(SelectRoom(warlockroomLayer));
  }

  public void SelectDressroom() {
    StartCoroutine(SelectRoom(dressroomLayer));
  }

  public void SelectWitchroom() {
    StartCoroutine(SelectRoom(spellbookLayer));
  }

  /// <summary>
  /// With BackEnabled false, Exit saves, changes scene and destroys both witch copies after one
  /// second. Otherwise it closes the spell dialog if one is open, else the crystal ball dialog, and
  /// with neither open it does nothing.
  /// </summary>
  public void Exit() {
    if(!menu.BackEnabled()) {
      AudioManager.PlaySound(SFX_menu_back, false, "SFX");
      PlayerData.GetThis().showMainMenu = false;
      PlayerData.GetThis().SaveSharedPlayerData(true);
      SceneManager.GetThis().ChangeLayer("RunMapScene",false);
      DelayDestroy.Run(witch.gameObject, 1f);
      DelayDestroy.Run(witchFade.gameObject, 1f);
    } else if (spellDialog != null) {
      menu.SetExitEnabled(false, false);
      AudioManager.PlaySound(SFX_menu_back, false, "SFX");
      spellDialog.Close(false);
    } else if (crystalballDialog_ != null) {
      menu.SetExitEnabled(false, false);
      AudioManager.PlaySound(SFX_menu_back, false, "SFX");
      crystalballDialog_.Close();
    }
  }

  /// <summary>
  /// An uncooked spellbook opens the spellbook dialog; a cooked one shows the illustration popup.
  /// </summary>
  public void ShowSpellDialog(Spellbook spellbook) {
    if(!spellbook.cooked) {
      ShowSpellDialogUncooked(spellbook);
    } else {
      ShowInfoWithElement(spellbook.transform);
    }
  }

  /// <summary>
  /// Opens only from Idle, and blocks input to the shown room and the menu; the dialog sits at
  /// depth -110, in front of the UI depth of -100.
  /// </summary>
  public void ShowCrystalballDialog() {
    if (status == TowerStatus.Idle) {
      status = TowerStatus.DialogActive;
      InputManager.GetThis().SetEnabled(selectedLayer.gameObject, false);
      menu.SetEnabled(false);
      AudioManager.PlaySound(SFX_candy_hide, false, "SFX");
      AudioManager.PlaySound(SFX_warlock_pick, false, "SFX");
      crystalballDialog_ = CrystalballDialog.ShowCrystalballDialog();
      crystalballDialog_.transform.SetParent(transform);
      crystalballDialog_.transform.SetZ(zSpellMenu);
      menu.UpdateExitButtonForMenu(true);
    }
  }

  void ShowSpellDialogUncooked(Spellbook spellbook) {
    if (status == TowerStatus.Idle) {
      status = TowerStatus.DialogActive;
      InputManager.GetThis().SetEnabled(selectedLayer.gameObject, false);
      menu.SetEnabled(false);
      AudioManager.PlaySound(SFX_candy_hide, false, "SFX");
      AudioManager.PlaySound(SFX_warlock_pick, false, "SFX");
      spellDialog = SpellbookDialog.Init(spellbook,transform);
      spellDialog.transform.parent = transform;
      spellDialog.transform.SetZ(zSpellMenu);
      menu.UpdateExitButtonForMenu(true);
    }
  }

  public void HideButtonsForSpellIngredientsBuy(bool hide)
  {
    if(hide)
    {
      menu.HideExitButton();
    } else
    {
      menu.ShowExitButton();
    }
  }

  /// <summary>
  /// Clears both dialog references. Input, the menu and Idle status come back only outside a
  /// cooking sequence, so a dialog closed after CookSequenceStarted leaves everything locked until
  /// CookSequenceEnded.
  /// </summary>
  public void SpellbookRoomDialogDidClose() {
    spellDialog = null;
    crystalballDialog_ = null;
    menu.UpdateExitButtonForMenu(false);
    if (status != TowerStatus.SequenceActive) {
      InputManager.GetThis().SetEnabled(selectedLayer.gameObject, true);
      menu.SetEnabled(true);
      menu.SetExitEnabled(true, false);
      status = TowerStatus.Idle;
    }
  }

  /// <summary>
  /// Returns unless the element carries a Spellbook, Warlock, Pet or Dress. It opens a popup in any
  /// status other than DialogActive, including SequenceActive, which is how CookSequenceEnded can
  /// show one. Warlocks and spellbooks get an illustration; dresses, checked before pets, and pets
  /// get their shop item looked up by name.
  /// </summary>
  public void ShowInfoWithElement(Transform element) {
    if (element == null || element.GetComponent<Spellbook>() == null && element.GetComponent<Warlock>() == null && element.GetComponent<Pet>() == null && element.GetComponent<Dress>() == null) {
      return;
    }
    if (status != TowerStatus.DialogActive) {
      status = TowerStatus.DialogActive;
      menu.SetEnabled(false);
      menu.SetExitEnabled(false, false);
      AudioManager.PlaySound(SFX_candy_hide, false, "SFX");
      AudioManager.PlaySound(SFX_warlock_pick, false, "SFX");
      if (element.GetComponent<Warlock>() != null || element.GetComponent<Spellbook>() != null) {
        PopupIllustration.Init(transform, element, 0.1f);
      } else {
        string itemName = null;
        if (element.GetComponent<Dress>() != null) {
          itemName = element.GetComponent<Dress>().Name();
        } else if (element.GetComponent<Pet>() != null) {
          itemName = element.GetComponent<Pet>().Name();
        } else {
          return;
        }
        ShopItem item = ShopItem.ItemForName(itemName);
        PopupItemInfo.Init(transform, item);
      }
    }
  }

  /// <summary>
  /// Resets the input tag and returns to Idle; unlike SpellbookRoomDialogDidClose it does not check
  /// for SequenceActive.
  /// </summary>
  void ItemPopupDidClose() {
    InputManager.actualTag = "Layer";
    menu.SetEnabled(true);
    menu.SetExitEnabled(true, false);
    status = TowerStatus.Idle;
  }

  /// <summary>
  /// SequenceActive blocks room switches and new dialogs while all input and the menu are off and
  /// the menu is hidden.
  /// </summary>
  public void CookSequenceStarted() {
    status = TowerStatus.SequenceActive;
    InputManager.GetThis().SetEnabledAll(false);
    menu.Clear();
    menu.SetEnabled(false);
    menu.SetExitEnabled(false, false);
    menu.Show(false, true);
  }

  /// <summary>
  /// Grants the item named "IngredientPack" plus the spellbook's short name and unlocks the book;
  /// Summondragon also grants two transports and sets the mount to the dragon. The popup shown last
  /// moves status to DialogActive before input is re-enabled.
  /// </summary>
  public void CookSequenceEnded(Spellbook spellbook) {
    string itemName = "IngredientPack" + spellbook.ShortName();
    ShopLayer.ProcessItem(itemName, true);
    PlayerData.GetThis().AddBoughtItem(itemName, "all", "all");
    PlayerData.GetThis().UnlockSpellBook(spellbook.type);
    if (spellbook.type == Spellbook.Type.Summondragon) {
      PlayerData.GetThis().AddBoughtItem("TransportBrightEyedTiger", "all", "all");
      PlayerData.GetThis().AddBoughtItem("TransportEpicDragon", "all", "all");
      PlayerData.GetThis().mount = WitchMap.Mount.Dragon;
    }
    PlayerData.GetThis().SaveSharedPlayerData(true);
    menu.Show(true, true);
    ShowInfoWithElement(spellbook.transform);
    InputManager.GetThis().SetEnabledAll(true);
  }
}
