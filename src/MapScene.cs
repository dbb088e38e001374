/*
 * Runs the world map screen. LoadMap builds the map menu and map layer, and the player's press on
 * the current city's button either opens a closed city (by spending a token, using an equipped
 * item, or after a requisites popup) or leaves for a game, story, tower or other map scene. The
 * status field on mapLayer is the state the methods share: they set it to MainMenu, ShopActive,
 * RequisitePopup or Idle, and the button logic branches on it. The shop and the popups report back
 * through the DidClose callbacks, and most of these reset the input tag to "Layer" and the status
 * to Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScene : MonoBehaviour
{
    private static int backgroundMusicTime = 0;


    /// <summary>
    /// Sound clips for menu clicks, starting a battle, going back, refusing a city and dialogue
    /// confirmation, plus the music for the main menu.
    /// </summary>
    public AudioClip SFX_menu_click;
    public AudioClip SFX_map_battle;
    public AudioClip SFX_menu_back;
    public AudioClip SFX_map_city_nope;
    public AudioClip SFX_menu_dialogue_ok;
    public AudioClip SFX_bg_mmenu;

    #region MAP

    public MapLayer mapLayer;

    #endregion

    #region START CITY

    private bool autoScroll;
    private Transform headphones;
    /// <summary>
    /// Map-space ends of the main menu's camera pan. ShowMainMenu chooses them and MoveMap moves
    /// between them.
    /// </summary>
    private Vector3 startPoint;
    private Vector3 endPoint;
    public MapMenu mapMenu;
    /// <summary>
    /// Created in ShowMainMenu and destroyed in MainMenuStart once the intro has been played.
    /// </summary>
    private MainMenu mainMenu;

    #endregion

    #region ADMÍ

    public CoinCounter tokenCounter;

    #endregion

    #region STATUS

    /// <summary>
    /// Values stored in mapLayer.status. This class sets MainMenu, ShopActive, RequisitePopup and
    /// Idle.
    /// </summary>
    public enum Status
    {
        Idle,
        MainMenu,
        Exploring,
        WitchWalking,
        PreparingToMove,
        ShopActive,
        RequisitePopup,
        TipPopup,
        ClearingCity
    }

    #endregion

    #region SORT

    /// <summary>
    /// Z depths used for layering. In this class SetZ receives zMapUIMenu (and offsets of -2 and
    /// -10 from it), zMapUIMainMenu, zMapUIShop, and zMapUIItems minus 50.
    /// </summary>
    public int zMapBg = 20;
    private int zMapBgEffects = -30;
    public int zMap = -35;
    public int zMapParticles = -90;
    public int zMapEffects = -40;
    private int zMapUIShop = -200;
    private int zMapUICityName = -230;
    private int zMapTokenCounter = -245;
    public int zMapGoldCounter = -250;
    private int zMapUIMainMenu = -245;
    public int zMapUIMenu = -255;
    private int zMapUIItems = -256;

    #endregion

    #region FONTS

    /// <summary>
    /// The city name label moves to the left position while the money bag is shown and returns to
    /// the center when it hides.
    /// </summary>
    private Vector3 mapSceneCityNameLabelPositionLeft = new Vector3(-150, 7, -1);
    private Vector3 mapSceneCityNameLabelPositionCenter = new Vector3(0, 7, -1);
    /// <summary>
    /// Applied to the money bag count label each time the count changes.
    /// </summary>
    private Color mapSceneTextCityNameColor = new Color(0.4706f, 0.157f, 0.157f);
    private int mapCityNameFontSize = 13;
    private int mapMoneyBagCounterFontSize = 12;
    /// <summary>
    /// Seconds taken by each one-way leg of the main menu camera pan.
    /// </summary>
    private float mainMenuScrollDuration = 120f;

    #endregion

    #region STARTUP
    /// <summary>
    /// Entry point. LoadMap creates mapMenu and mapLayer, and the other methods read both.
    /// </summary>
    public void Init()
    {
        LoadMap();
    }

    public void CenterCity(City city)
    {
        // Runs the layer's centering as a coroutine on this object, so it stops if this object is
        // disabled.
        StartCoroutine(mapLayer.CenterCityAction(city));
    }

    #endregion

    private void LoadMap()
    {
        // The menu is parented to the main camera so it stays on screen while the map scrolls. It
        // must exist before UpdateMapForCurrentCity uses it.
        mapMenu = MapMenu.Init(this);
        mapMenu.transform.parent = Camera.main.transform;
        mapMenu.transform.SetZ(zMapUIMenu, false);

        mapLayer = MapLayer.Init(transform);

        // Update UI
        UpdateMapForCurrentCity();
		
        // If a shop_layer child is present, it is removed at once and ShopDidClose restores the
        // input tag, the button and the Idle status.
        if (transform.Find("shop_layer") != null)
        {
            DelayDestroy.Run(transform.Find("shop_layer").gameObject, 0f);
            ShopDidClose();
        }

        // One-shot flag. It is cleared before the main menu starts, so the next load of this scene
        // goes straight to the map fade-in.
        if (PlayerData.GetThis().showMainMenu)
        {
            PlayerData.GetThis().showMainMenu = false;
            StartCoroutine(ShowMainMenu());
        }
        else
        {
            mapLayer.StartWithFade(false);
        }

        Config.GetThis().showLogo = false;
    }

    public void UpdateGoldCounter()
    {
        mapMenu.goldCounter.UpdateAndShow(PlayerData.GetThis().gold);
    }

    ///////////////////////
    #region UI METHODS
    ///////////////////////
    public void HideUI()
    {
        // Hides the city arrows, the witch arrow, the battle button and the city name together, as
        // before the shop or the main menu.
        mapMenu.ShowAllCityArrows(false);
        mapMenu.ShowWitchArrow(false);
        StartCoroutine(mapMenu.ShowBattleButton(false));
        ShowCityName(false, true);
    }
	
    public void ShowCityName(bool show, bool fade = true)
    {
        StartCoroutine(Utils.GetThis().Show(mapMenu.cityNameSprite, show, fade));
    }

    /// <summary>
    /// On show, the label jumps left at once and the bag appears without a fade. On hide, the code
    /// waits for the bag's fade and then centers the label, sliding it over 0.4 s if textAnimation
    /// is set.
    /// </summary>
    public IEnumerator ShowMoneybagCounter(bool show, bool fade, bool textAnimation = false)
    {
        if (show)
        {
            mapMenu.cityNameLabel.localPosition = mapSceneCityNameLabelPositionLeft;
            yield return StartCoroutine(Utils.GetThis().Show(mapMenu.moneyBagSprite, show, false));
        }
        else
        {
            yield return StartCoroutine(Utils.GetThis().Show(mapMenu.moneyBagSprite, show, fade));
            if (textAnimation)
            {
                StartCoroutine(MoveTo.Run(mapMenu.cityNameLabel, 0.4f, mapSceneCityNameLabelPositionCenter, MoveTo.Movement.Lineal));
            }
            else
            {
                mapMenu.cityNameLabel.localPosition = mapSceneCityNameLabelPositionCenter;
            }
        }
    }
    #endregion
    ///////////////////////
    #region ACTIONS

    public void CenterWitch(float time=0.4f)
    {
        StartCoroutine(mapLayer.CenterWitch(time, true, 0f));
    }

    public void TryPerformCurrentCityAction()
    {
        StartCoroutine(TryPerformCurrentCityActionIE());
    }

    /// <summary>
    /// The battle button is disabled first and re-enabled only on the paths that reach the end. The
    /// Portal branch changes scene before that point. The branches are: start from the main menu;
    /// open a closed city or refuse it; or act on an open city.
    /// </summary>
    private IEnumerator TryPerformCurrentCityActionIE()
    {
        mapMenu.battleButton.Disable();

        if (mapLayer.status == Status.MainMenu)
        {
            StartCoroutine(MainMenuStart());
        }
        else if (mapLayer.currentCity.closed)
        {
            if (mapLayer.currentCity.type == City.Type.Pairs)
            {
                // In FullUnlock mode the count is not decremented, but the label is still
                // refreshed. Otherwise, with 2 tokens, the count drops to 1 and the city opens.
                if (PlayerData.GetThis().tokens > 0 || PlayerData.mode == PlayerData.Mode.FullUnlock)
                {
                    if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                        PlayerData.GetThis().tokens--;
                    mapMenu.tokenCounter.UpdateLabel(PlayerData.GetThis().tokens);

                    mapLayer.currentCity.Open();
                    mapMenu.battleButton.OpenAnimation();
                }
                else
                {
                    StartCoroutine(ShowRequisitePopup(0f, false));
                }
            }
            else if (
                mapLayer.currentCity.UnmetRequisites() <= 0 ||
                Config.GetThis().BoolWithDictionary("Debug", "MapDebugModeNoRequisites")
            )
            {
                // Si abrio una ciudad con cartel de requisitos mientras tenia uno abierto, elimino el primer popup.
                if (transform.Find("popup") != null)
                {
                    // Destroying the popup does not trigger its close callback, so
                    // ItemPopupDidClose is called directly to restore input and status.
                    Object.Destroy(transform.Find("popup").gameObject);
                    ItemPopupDidClose();
                }

                // Si la ciudad actual necesita un objeto que tengo equipado, automaticamente lo uso
                if (mapLayer.currentCity.requisites.Contains(mapLayer.witch.equippedItem))
                {
                    // The city is opened later by DidUseEquippedObject, when the roughly 1 s item
                    // animation ends, not here.
                    StartCoroutine(UseEquippedObject());
                }
                else
                {
                    mapLayer.currentCity.Open();
                    mapMenu.battleButton.OpenAnimation();
                }
            }
            else
            {
                // Shown when the city is not a Pairs city, has unmet requisites and the debug
                // override is off.
                StartCoroutine(ShowRequisitePopup(0f, false));
            }
        }
        else
        {
            // ChangeMap cities play no battle sound. Every other open city type does.
            if (mapLayer.currentCity.type == City.Type.ChangeMap)
            {

            }
            else
            {
                AudioManager.PlaySound(SFX_map_battle);
            }

            if (mapLayer.currentCity.type == City.Type.Portal)
            {
                // Portal copies the city's stage, type and boss into PlayerData. It then waits 1.5
                // s behind a black screen and loads the game scene itself, skipping
                // PerformCurrentCityAction.
                PlayerData.GetThis().currentCityStage = mapLayer.currentCity.stage;
                PlayerData.GetThis().currentCityType = mapLayer.currentCity.type;
                PlayerData.GetThis().currentCityBoss = mapLayer.currentCity.boss;

                LoadingScreen.ShowBlackScreenInNode(false, null, null, 1.5f);
                yield return new WaitForSeconds(1.5f);
                SceneManager.GetThis().ChangeLayer("RunGameScene");
            }
            else
            {
                // Only on the map named map03 is the rain object removed. Its Rain coroutines are
                // stopped before it is destroyed.
                if (name == "map03")
                {
                    // parar la animacion de lluvia bajo la witch
                    (mapLayer.transform.Find("map_rain")).GetComponent<Rain>().StopAllCoroutines();

                    Object.Destroy((mapLayer.transform.Find("map_rain")).gameObject);
                }
                // Begin battle animation
                GameObject particles = CacheManager.GetThis().GetFromCache("battle_button_particle", "particles");
                // Particles and aura are placed at the battle button, just in front of or behind
                // the menu layer by the -10 and -2 offsets. Both are handed to DelayDestroy after
                // 1 s.
                particles.transform.position = mapMenu.BattleButtonWorldPosition();
                particles.transform.SetZ(zMapUIMenu - 10, true);
                particles.GetComponent<ParticleSystem>().Play();

				
                GameObject goAura = CacheManager.GetThis().GetFromCache("GoAura", "warlocks");
                goAura.transform.position = mapMenu.BattleButtonWorldPosition();
                goAura.transform.SetZ(zMapUIMenu - 2, true);

                DelayDestroy.Run(particles, 1f);
                DelayDestroy.Run(goAura, 1f);

                yield return new WaitForSeconds(0.2f);
                // PerformCurrentCityAction has no direct caller in this class and is named here
                // only as a string, so renaming it breaks this link.
                LoadingScreen.ShowBlackScreenInNode(gameObject, "PerformCurrentCityAction");
            }
        }

        mapMenu.battleButton.Enable();
    }
		
    private IEnumerator UseEquippedObject()
    {
        // The item sprite is reparented to the scene so the flight does not follow the witch. It
        // is turned 90 degrees and placed above the item layer.
        Transform itemSprite = mapLayer.witch.equippedItemSprite;

        itemSprite.parent = transform;
        itemSprite.eulerAngles = new Vector3(0, 0, 90);
        itemSprite.SetZ(zMapUIItems - 50, false);

        Vector3 battleButtonPosition = mapMenu.BattleButtonWorldPosition();
        // The target keeps the sprite's own z, so only x and y change during the 1 s linear move.
        battleButtonPosition.z = itemSprite.position.z;

        yield return StartCoroutine(MoveTo.Run(itemSprite, 1f, battleButtonPosition, MoveTo.Movement.Lineal));
        DidUseEquippedObject();

        // reset item
        itemSprite.parent = mapLayer.witch.transform;
        // The sprite goes back under the witch but stays hidden until another item is equipped.
        itemSprite.gameObject.SetActive(false);
    }


    /// <summary>
    /// Clears the equipped item both in PlayerData and on the witch, opens the city, and saves so
    /// the used item stays gone.
    /// </summary>
    private void DidUseEquippedObject()
    {
        // Met equipped object in city
        PlayerData.GetThis().equippedItem = string.Empty;
        mapLayer.witch.equippedItem = string.Empty;

        mapLayer.currentCity.Open();
        mapMenu.battleButton.OpenAnimation();
        PlayerData.GetThis().SaveSharedPlayerData();
    }

    private void PerformCurrentCityAction()
    {
        LoadingScreen.ShowBlackScreenInNode(false);

        // Sets backgroundMusicTime back to 0 before any scene change.
        backgroundMusicTime = 0;
        if (mapLayer.currentCity.type == City.Type.ChangeMap)
        {
            mapLayer.currentCity.Clear();
            mapLayer.CheckClearCurrentCityAwards();

            // The ChangeMap stage string is split on '_'. For example, "mapA_cityB_left" sets
            // currentMap to mapA, currentCity to cityB and the orientation to Left. Any other
            // third token gives Right. With fewer than two parts, the city is cleared but no scene
            // change happens.
            string[] tokensArray = mapLayer.currentCity.stage.Split('_');

            if (tokensArray.Length >= 2)
            {
                PlayerData.GetThis().currentMap = tokensArray[0];
                PlayerData.GetThis().currentCity = tokensArray[1];
                PlayerData.GetThis().currentCityType = mapLayer.currentCity.type;
                if (tokensArray.Length == 3)
                    PlayerData.GetThis().witchMapOrientation = tokensArray[2].Equals("left") ? WitchMap.Orientation.Left : WitchMap.Orientation.Right;

                // The old map layer and the cache are discarded before the new map scene loads.
                if (transform.Find("map_layer") != null)
                {
                    Object.Destroy(transform.Find("map_layer").gameObject);
                    CacheManager.GetThis().CleanCache();
                }

                // A map whose story has already played loads directly. Otherwise the story scene
                // runs first.
                if (PlayerData.GetThis().StoryPlayedForMap(PlayerData.GetThis().currentMap))
                    SceneManager.GetThis().ChangeLayer("RunMapScene");
                else
                    SceneManager.GetThis().ChangeLayer("RunStoryMapScene");
            }
        }
        else
        {
            // Every other city type hands its stage, type and boss to PlayerData for the game
            // scene.
            PlayerData.GetThis().currentCityStage = mapLayer.currentCity.stage;
            PlayerData.GetThis().currentCityType = mapLayer.currentCity.type;
            PlayerData.GetThis().currentCityBoss = mapLayer.currentCity.boss;
			
            SceneManager.GetThis().ChangeLayer("RunGameScene");
        }
    }

    #endregion

    #region TOWER METHODS

    public void GoToTower()
    {
        LoadingScreen.ShowBlackScreenInNode(false);
        AudioManager.PlaySound(SFX_menu_click);
        SceneManager.GetThis().ChangeLayer("RunTowerScene");
    }

    #endregion

    #region MAIN MENU

    /// <summary>
    /// Sets MainMenu status before UpdateCityActionButton and UpdateCityName, so the button shows
    /// travel and the name is hidden. The camera then pans along one random row.
    /// </summary>
    public IEnumerator ShowMainMenu()
    {
        PlayerData.GetThis().showingMainMenu = true;
        mapLayer.status = Status.MainMenu;
        UpdateCityActionButton();
        UpdateCityName();

        AudioManager.PlayMusic(SFX_bg_mmenu, "Music", false);

        HideUI();

        // The ends keep a 960 x and 540 y margin from the map edges. For mapWidth 3000, x runs
        // from 960 to 2040. Random.Range on ints excludes maxHeight.
        float minHeight = 540;
        float maxHeight = mapLayer.mapHeight - 540;
        float minWidth = 960;
        float maxWidth = mapLayer.mapWidth - 960;

        int startY = Random.Range((int)minHeight, (int)maxHeight);
        bool up = Random.value > 0.5;

        startPoint = new Vector3(minWidth, startY, 0);
        endPoint = new Vector3(maxWidth, startY, 0);

        // On a coin flip, the ends are swapped so the pan starts from the right instead.
        bool left = Random.value > 0.5;
        if (left)
        {
            Vector3 temp = endPoint;
            endPoint = startPoint;
            startPoint = temp;
        }

        mainMenu = MainMenu.Init(this);
        mainMenu.transform.parent = Camera.main.transform;
        mainMenu.transform.localPosition = new Vector3(0, 0, 0);
        mainMenu.transform.SetZ(zMapUIMainMenu, false);

        // Started by name because MainMenuStart stops it with StopCoroutine("MoveMap"), which only
        // matches coroutines started by string.
        StartCoroutine("MoveMap");

        LoadingScreen.ShowWhiteScreenInNode();
        // Awards are refreshed once per run of the flag, 5 s after the main menu appears.
        if (!PlayerData.GetThis().refreshedAwards)
        {
            PlayerData.GetThis().refreshedAwards = true;
            yield return new WaitForSeconds(5f);
            PlayerData.GetThis().RefreshAwards();
        }
    }

    private IEnumerator MoveMap()
    {
        // Jumps instantly to startPoint, then moves between the two ends forever, each leg taking
        // mainMenuScrollDuration seconds. Only StopCoroutine ends the loop.
        StartCoroutine(mapLayer.ScrollToPoint(startPoint, 0f, false));

        while (true)
        {
            yield return StartCoroutine(MoveTo.Run(Camera.main.transform, mainMenuScrollDuration, mapLayer.ToScreen(endPoint), MoveTo.Movement.Lineal));
            yield return StartCoroutine(MoveTo.Run(Camera.main.transform, mainMenuScrollDuration, mapLayer.ToScreen(startPoint), MoveTo.Movement.Lineal));
        }
    }

    /// <summary>
    /// Leaving the main menu: the battle button hides. If the intro has not played, the pre-intro
    /// scene loads instead.
    /// </summary>
    public IEnumerator MainMenuStart()
    {
        PlayerData.GetThis().showingMainMenu = false;

        StartCoroutine(mapMenu.ShowBattleButton(false));
        LoadingScreen.ShowBlackScreenInNode(false);

        if (PlayerData.GetThis().introPlayed)
        {
            StopCoroutine("MoveMap");
            // Stopping MoveMap does not stop the MoveTo.Run coroutine it started, so the camera is
            // also taken out of MoveTo.elements.
            MoveTo.elements.Remove(Camera.main.transform);

            // Cities are hidden while the witch is centered. The wait matches
            // mapLayer.centerWitchDuration.
            foreach (City city in mapLayer.citiesBatchNode)
                city.gameObject.SetActive(false);
            yield return new WaitForSeconds(mapLayer.centerWitchDuration);

            DelayDestroy.Run(mainMenu.gameObject, 0f);
            mapLayer.status = Status.Idle;
            mapLayer.StartWithFade(true);

            UpdateMapForCurrentCity();
        }
        else
        {
            SceneManager.GetThis().ChangeLayer("RunPreIntroScene");
        }
    }

    #endregion

    #region SHOP

    /// <summary>
    /// ShopActive also tells ItemPopupDidClose to leave state alone when the shop was opened from
    /// an item popup.
    /// </summary>
    public void OpenShop(City city)
    {
        AudioManager.PlaySound(SFX_menu_click);
        mapLayer.status = Status.ShopActive;
        HideUI();

        GameObject go = CacheManager.GetThis().GetFromCache("shop_layer", "shop");
        go.transform.parent = transform;
        go.transform.position = Camera.main.transform.position;
        go.GetComponent<ShopLayer>().Init(this, city);
        go.transform.SetZ(zMapUIShop, true);
    }

    /// <summary>
    /// Called as the shop begins closing. If the witch is visible, the button and city name come
    /// back. Otherwise the witch arrow points to her.
    /// </summary>
    public void ShopClosing()
    {
        AudioManager.PlaySound(SFX_menu_back);
        if (mapLayer.WitchVisible())
        {
            StartCoroutine(mapMenu.ShowBattleButton(true));
            ShowCityName(true, true);
        }
        else
        {
            mapLayer.UpdateAndShowWitchArrow();
        }
    }

    /// <summary>
    /// If reloadMap is set, the map scene is reloaded, but the lines after it still run on this
    /// instance.
    /// </summary>
    public void ShopDidClose()
    {
        InputManager.actualTag = "Layer";

        if (PlayerData.GetThis().reloadMap)
        {
            PlayerData.GetThis().reloadMap = false;
            SceneManager.GetThis().ChangeLayer("RunMapScene");
        }

        UpdateCityActionButton();
        mapMenu.SetIsEnabled(true);
        mapLayer.status = Status.Idle;
    }

    #endregion

    #region POP UP NO CITY
    public void ShowPopupCityNotVisitable()
    {
        AudioManager.PlaySound(SFX_map_city_nope);
        // Uses RequisitePopup status although this popup is not about requisites.
        mapLayer.status = Status.RequisitePopup;

        PopupMapCityNotVisitable.Init(transform);
    }

    /// <summary>
    /// Like the other close callbacks, gives input back to the "Layer" tag and refreshes the
    /// arrows.
    /// </summary>
    public void PopupCityNotVisitableDidClose()
    {
        InputManager.actualTag = "Layer";
        mapLayer.status = Status.Idle;
        mapLayer.UpdateArrows();
    }
    #endregion

    #region POPUP GAME OVER

    public void PopupGameOverTipDidClose()
    {
        InputManager.actualTag = "Layer";
        mapLayer.status = Status.Idle;
        mapLayer.UpdateArrows();
        // Clears the stored game end status and saves, so this tip is not shown again for the same
        // result.
        PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.None;
        PlayerData.GetThis().SaveSharedPlayerData();
        StartCoroutine(mapMenu.ShowBattleButton(true));
    }

    #endregion

    public IEnumerator ShowRequisitePopup(float delay = 0f, bool requisiteMet = false)
    {
        // Waits one frame before changing any state.
        yield return null;
		
        mapLayer.status = Status.RequisitePopup;
        mapLayer.UpdateArrows();
        mapLayer.requisitesMet = requisiteMet;

        mapMenu.ShowAllCityArrows(false);
        mapMenu.ShowWitchArrow(false);
        ShowCityName(true, true);

        // Prepare popup
        List<string> requisites = mapLayer.currentCity.Requisites();
        // One requisite is picked at random to display. With 3 requisites, the index is 0, 1 or 2.
        // At least one requisite is required.
        ShopItem item = ShopItem.ItemForName(requisites[Random.Range(0, requisites.Count)]);

        if (!requisiteMet)
        {
            AudioManager.PlaySound(SFX_map_city_nope);

            // Pairs cities get their own popup type when refused.
            if (mapLayer.currentCity.type == City.Type.Pairs)
            {
                PopupItemRequisitePairs.Init(transform, item);
            }
            else
            {
                PopupItemRequisite.Init(transform, item);
            }
        }
        else
        {
            // When requisites are met, the battle button is shown and reordered for the popup.
            AudioManager.PlaySound(SFX_menu_dialogue_ok);
            StartCoroutine(mapMenu.ShowBattleButton(true));
            PopupItemRequisiteMet.Init(transform, item);
            mapMenu.UpdateBattleButtonForPopupRequisiteMet(true);
        }
    }

    public void ItemPopupDidClose()
    {
        InputManager.actualTag = "Layer";
        // If the popup led to the shop, status stays ShopActive and the shop's close handlers
        // restore the map.
        if (mapLayer.status != Status.ShopActive)
        {
            mapMenu.SetIsEnabled(true);
            mapMenu.ReorderBattleButtonForPopupRequisiteMet(false);
            mapLayer.status = Status.Idle;

            mapLayer.UpdateArrows();
        }
    }

    public void ItemPopupOpenShop()
    {
        OpenShop(mapLayer.currentCity);
    }

    #region UPDATE UI

    /// <summary>
    /// Refreshes neighbours first, then the name and the button, which depend on the current city
    /// and status.
    /// </summary>
    public void UpdateMapForCurrentCity()
    {
        mapLayer.UpdateNeighbours();
        UpdateCityName();
        UpdateCityActionButton();
    }

    public void UpdateCityName()
    {
        if (mapLayer.status == Status.MainMenu)
        {
            mapMenu.ShowCityName(false);
        }
        else
        {
            // The name key is built as currentMap_currentCity_name, for example mapA_cityB_name.
            mapMenu.UpdateCityName(PlayerData.GetThis().currentMap + "_" + PlayerData.GetThis().currentCity + "_name");
        }
    }

    public void UpdateMoneybagCounter(int remaining)
    {
        // At 0 the bag fades out and the label slides to center. Otherwise the label reads, for
        // example, "x 3".
        if (remaining == 0)
        {
            StartCoroutine(ShowMoneybagCounter(false, true, true));
        }
        else
        {
            mapMenu.moneyBagLabel.SetText("x " + remaining);
            TextUtilities.SetColor(mapMenu.moneyBagLabel, mapSceneTextCityNameColor);
        }
    }

    /// <summary>
    /// In MainMenu status the button is always open with the travel image. Otherwise a closed city
    /// shows Close when it cannot be opened yet and CloseBlink when it can, and the image is chosen
    /// by city type.
    /// </summary>
    public void UpdateCityActionButton()
    {
        if (mapLayer.status == Status.MainMenu)
        {
            mapMenu.UpdateBattleButtonPosition(true);
            mapMenu.battleButton.Open();
            mapMenu.SetBattleButtonImage("map_button_travel");
        }
        else
        {
            if (mapLayer.currentCity.closed)
            {
                // A non-Pairs city is blocked by unmet requisites, and a Pairs city by having no
                // tokens. The debug override and FullUnlock mode are not checked here.
                if ((mapLayer.currentCity.type != City.Type.Pairs && mapLayer.currentCity.UnmetRequisites() > 0)
                    || (mapLayer.currentCity.type == City.Type.Pairs && PlayerData.GetThis().tokens <= 0))
                {
                    mapMenu.battleButton.Close();
                }
                else
                {
                    mapMenu.battleButton.CloseBlink();
                }
            }
            else
            {
                mapMenu.battleButton.Open();
            }

            if (mapLayer.currentCity.type == City.Type.ChangeMap)
            {
                mapMenu.SetBattleButtonImage("map_button_travel");
            }
            else if (mapLayer.currentCity.type == City.Type.Pairs)
            {
                mapMenu.SetBattleButtonImage("map_button_pairs");
            }
            else if (mapLayer.currentCity.type == City.Type.Boss)
            {
                // A cleared Boss city shows the puzzle image, and an uncleared one shows the
                // sisters image.
                if (mapLayer.currentCity.status == City.Status.Cleared)
                {
                    mapMenu.SetBattleButtonImage("map_button_puzzle");
                }
                else
                {
                    mapMenu.SetBattleButtonImage("map_button_sisters");
                }
            }
            else if (mapLayer.currentCity.type == City.Type.Time)
            {
                mapMenu.SetBattleButtonImage("map_button_time");
            }
            else if (mapLayer.currentCity.type == City.Type.Puzzle)
            {
                mapMenu.SetBattleButtonImage("map_button_puzzle");
            }
            else if (mapLayer.currentCity.type == City.Type.Bomb)
            {
                mapMenu.SetBattleButtonImage("map_button_bomb");
            }
            else
            {
                // Any city type not listed above falls back to the battle image.
                mapMenu.SetBattleButtonImage("map_button_battle");
            }
        }
    }
    #endregion
}
