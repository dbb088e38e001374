/*
 * Runs the world map screen. It builds cities, paths, pickable items and animated scenery from a
 * JSON map file under Resources/data/Maps, lets the player pan the camera and pick cities, walks
 * the witch along path curves, and plays the clear-and-unlock sequence for cities. Most input
 * handlers check the shared status field first, so the current status decides which actions are
 * allowed. Init creates the layer and calls InitComponent when no scene instance exists, then
 * HideElements; StartWithFade shows the map again each time it is entered. Update makes the camera
 * follow a walking witch, refreshes the on-screen arrows and turns off the animators of scenery
 * that is out of view, a few objects per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using SimpleJSON;
using UnityEngine.UI;

/// <summary>
/// Map layer component. InitComponent stores the live instance in the static mapLayer, and
/// OnDestroy clears it, so GetThis returns null before initialisation and after destruction.
/// </summary>
public class MapLayer : MonoBehaviour
{
    public AudioClip SFX_map_city_arrived;
    public AudioClip SFX_map_center_witch;

    /// <summary>
    /// Stone sound sets, one per map. PlayStoneSound indexes them by a stone's position in the
    /// stones list: up to index 3 on map01 and up to index 4 on map02 and map03, so the arrays need
    /// at least four and five clips.
    /// </summary>
    public AudioClip[] SFX_mp009_stone;
    public AudioClip[] SFX_mp010_stone;
    public AudioClip[] SFX_mp014_stone;

    public AudioClip SFX_map_city_goto;
    public AudioClip SFX_coin_get;
    public AudioClip SFX_diamond_get;
    public AudioClip SFX_menu_dialogue_click;

    /// <summary>
    /// Manuel's speech balloon sprites: index 0 is used when the figure is flipped with a negative
    /// x scale, index 1 otherwise, so at least two sprites must be assigned.
    /// </summary>
    public Sprite[] balloons;

    const float kXCorrectionFactor = 200.0f;
    const float yCorrectionFactor = 70.0f;
    const float kIpadFactor = 2.0f;
    const float kMoveMapSpeedFactor = 2.0f;

    /// <summary>
    /// Wait in seconds, after a city is tapped, before the camera recenters on the witch and the
    /// walk starts.
    /// </summary>
    float centerWitchInitialDelay = 0.250f;
    float moneybagFadeOutDuration = 0.2f;
    float centeredWitchThreshold = 10;

    /// <summary>
    /// Fixed size of tilesBounds; numOfTiles (56 on map01, 54 elsewhere) must never exceed it or
    /// the tile loop in InitComponent writes out of range.
    /// </summary>
    private const int numMaxTiles = 56;

    public float centerWitchDuration = 0.4f;

    /// <summary>
    /// Set when an item is tapped; PopupTipClosing reads it after a scroll's tip popup closes, to
    /// record and destroy that scroll.
    /// </summary>
    private Mitem pickedMitem;

    /// <summary>
    /// OnTouchCity starts the walk only while this is false; MoveWitchToCity places the witch at
    /// the target at once when it receives true.
    /// </summary>
    bool witchTeleport = false;

    float witchWalkDuration;

    /// <summary>
    /// Every city built in InitComponent is appended here; the list must already exist (assigned
    /// from the inspector) before InitComponent runs.
    /// </summary>
    public List<City> citiesBatchNode;

    /// <summary>
    /// Destination set by MoveWitchToCity and read by WitchDidArriveCity, which makes it the
    /// current city and then resets it to null.
    /// </summary>
    City witchWillMoveToCity;
    /// <summary>
    /// Touchable decorations in creation order; a stone's index plus one is its number in the
    /// secret bonus sequence. AddElements rebuilds the list on each call.
    /// </summary>
    List<Transform> stones = null;
    /// <summary>
    /// Created in InitComponent; StartWithFade destroys every non-null object in it each time the
    /// map is shown.
    /// </summary>
    List<GameObject> reactivateArray = null;

    /// <summary>
    /// Decides whether the battle button shows while status is RequisitePopup.
    /// </summary>
    public bool requisitesMet = false;

    /// <summary>
    /// Cities in the order given by CitiesOrder in the map JSON; citySelected indexes into this
    /// list.
    /// </summary>
    private List<City> citiesArray = new List<City>();
    private List<Transform> manuelArray = new List<Transform>();

    /// <summary>
    /// Everything HideElements turns off and StartWithFade turns back on. Entries can be destroyed
    /// elsewhere, so both loops skip null; the tower button is appended on each StartWithFade, so
    /// entries can repeat.
    /// </summary>
    public List<Transform> mapElements = new List<Transform>();
    /// <summary>
    /// Items currently placed on the map. AddMitems fills it, and a pick or WitchDidLeaveCity
    /// removes entries.
    /// </summary>
    private List<Mitem> mitemArray = new List<Mitem>();
    /// <summary>
    /// Locked neighbours waiting to be unlocked, used as a stack: UnlockNextCity and
    /// CenterNextCityAction both work on the last element.
    /// </summary>
    private List<City> citiesToUnlock;

    /// <summary>
    /// Number of stones to touch in order to start the secret bonus on each map; they match the
    /// stones AddElements registers per map (four temple stones on map01, five on map02 and on
    /// map03).
    /// </summary>
    int secretBonusStepsMap01 = 4;
    int secretBonusStepsMap02 = 5;
    int secretBonusStepsMap03 = 5;

    /// <summary>
    /// Count of stones touched in the correct order so far; CheckSecretBonus resets it to 0 on a
    /// wrong stone or on success.
    /// </summary>
    int secretBonusStep = 0;
    /// <summary>
    /// Lets only one Manuel greeting run at a time; TouchManuelIE sets it at the start and clears
    /// it at the end, and StartWithFade resets it.
    /// </summary>
    bool showingDialog = false;

    /// <summary>
    /// Base unit for the greeting animation: 4x (0.08 s) for the squash and balloon scale, 2x (0.04
    /// s) for the fades, 1x (0.02 s) for the balloon moves.
    /// </summary>
    float manuelHolaFadeBaseDuration = 0.02f;
    float manuelHolaVisibleTime = 2.0f;

    /// <summary>
    /// Extra world units around a city or the witch that still count as visible in ElementVisible;
    /// this decides when an off-screen arrow appears.
    /// </summary>
    int cityMargin = 200;
    int witchMargin = 200;

    public enum MapEdge { Left, Bottom, Right, Top, None }

    /// <summary>
    /// Map size in world units for map01. InitComponent switches both to 4608 x 3072 on every other
    /// map; ToScreen clamps the camera using them.
    /// </summary>
    public int mapWidth = 3584;
    public int mapHeight = 4096;

    public int mapWidthMap_2_3 = 4608;
    public int mapHeightMap_2_3 = 3072;

    /// <summary>
    /// World position of the map's lower-left corner: (0, -5.5) on map01 and (-512, 512) elsewhere.
    /// ToScreen uses it as the lower camera limit, and many decoration positions are shifted by it.
    /// </summary>
    public float xIni;
    public float yIni;

    /// <summary>
    /// Camera scroll time used by CenterCityAction and CenterNextCityAction.
    /// </summary>
    float centerCityDuration = 1.0f;
    float centerCityWitchDuration = 0.6f;

    float unlockCityFireworksDelay = 0.5f;

    /// <summary>
    /// Z depths for each kind of map object, stepping down from -5 for ground details to -120 for
    /// debug UI; the relative order decides which objects are placed in front of which.
    /// </summary>
    int zMapDetails = -5;
    int zMapDetailsUpper = -6;
    float treasureMoveToCounterDuration = 0.6f;

    int zMapPaths = -8;
    int zMapShopButton = -12;
    int zMapCities = -14;
    int zMapItems = -20;
    int zMapManuel = -25;
    int zMapWitch = -35;
    int zMapDetailsOverWitch = -40;

    int zMapTiles;

    public int zMapTowerButton = -60;
    public int zMapParticles = -90;

    int zMapFloatingDetails = -92;

    int zMapPigeon = -94;
    int zMapClouds = -95;
    int zMapEagle = -100;

    int zMapUI = -110;
    int zMapDebugUI = -120;

    private Transform towerButton;
    private GameObject atmosphericParticles;

    /// <summary>
    /// Number of tile children, named tile-0 to tile-(n-1), read from the tile layer; InitComponent
    /// lowers it to 54 on maps other than map01.
    /// </summary>
    int numOfTiles = 56;
    public string mapName = "map01";

    /// <summary>
    /// Index into citiesArray of the city chosen with the pad or keys; SelectCity moves it, and
    /// UpdateAllCitysArrow resets it to 0 when browsing times out.
    /// </summary>
    int citySelected = 0;

    /// <summary>
    /// Shared gate for input and flow: most handlers act only in Idle (or Exploring), and the
    /// clear, walk and popup sequences set it while they run.
    /// </summary>
    public MapScene.Status status = MapScene.Status.Idle;

    /// <summary>
    /// Drag state: a background touch sets iniMovCamera, so the next move event only records
    /// prevTouchBG as the starting point instead of moving the camera.
    /// </summary>
    bool iniMovCamera = false;
    Vector2 prevTouchBG;

    public MapScene mapScene;

    string currentCityName;

    /// <summary>
    /// Path entries from the JSON, each a table with FirstCity, SecondCity and Curves.
    /// UpdateNeighbours and MoveWitch read it.
    /// </summary>
    ArrayList pathArray;

    public WitchMap witch;

    private City cityBeingUnlocked;
    public City currentCity;

    /// <summary>
    /// Whether the current city had already been cleared before ClearCurrentCity ran;
    /// EndClearCurrentCity uses it to record lastClearedCity only on a first clear.
    /// </summary>
    private bool currentCityWasCleared = false;

    private GameObject shopOnCurrentCity;

    private Transform map_tiles;

    /// <summary>
    /// Placement of the two yellow floating stones built on map01 in AddElements.
    /// </summary>
    private Vector3 yellowStoneAPosition = new Vector3(2366f, 3924f, 0);
    private Vector3 yellowStoneBPosition = new Vector3(2758f, 3831f, 0);

    private float yellowStoneAScale = 0.9f;
    private float yellowStoneBScale = 1f;

    private float yellowStoneARotation = 6f;
    private float yellowStoneBRotation = -7f;

    private Bounds[] tilesBounds = new Bounds[numMaxTiles];

    /// <summary>
    /// Browse timeout in seconds. -1 means idle, a positive value counts down after SelectCity, and
    /// the frame it reaches 0 UpdateAllCitysArrow recenters on the current city and sets it back to
    /// -1.
    /// </summary>
    float normal_mode_coldown = -1.0f;

    private List<ShopButton> shopButtonsArray;
    private ShopButton shopButton;

    /// <summary>
    /// Turn analog and digital axis input into single left/right and up/down steps for SelectCity.
    /// </summary>
    private InputCooldown inputCooldownX = null;
    private InputCooldown inputCooldownY = null;

    private static MapLayer mapLayer;

    /// <summary>
    /// Start index of the next batch of ten objects that UpdateAnimations checks.
    /// </summary>
    int updateAnimationStep = 0;

    List<Transform> animatedObjects = null;

    /// <summary>
    /// Debounce for stone touches in CheckSecretBonus: after a counted touch, further touches are
    /// ignored for 0.1 s.
    /// </summary>
    float waitTimeBetweenTouch = 0.1f;
    float actualTimeBetweenTouch = 0.0f;

    /// <summary>
    /// Returns the instance stored by InitComponent, or null if none is initialised.
    /// </summary>
    public static MapLayer GetThis()
    {
        return mapLayer;
    }

    void OnDestroy()
    {
        mapLayer = null;
    }

    /// <summary>
    /// Replaces the tile layer with a fresh copy of "&lt;mapName&gt;_tiles" from the cache. Any
    /// previous layer is destroyed with a delay, and the new one is parented to this layer.
    /// </summary>
    void ActiveNeighbourTilesMap()
    {
        //first active from cache the new map
        if (map_tiles != null)
        {
            DelayDestroy.Run(map_tiles.gameObject);
        }

        map_tiles = CacheManager.GetThis().GetFromCache(mapName + "_tiles", "layers").transform;
        map_tiles.parent = transform;
    }

    /// <summary>
    /// Reuses the map layer already in the scene at /Layer/map_layer; only when there is none does
    /// it take one from the cache and run InitComponent. Either way the elements are hidden, so the
    /// caller must call StartWithFade to show the map.
    /// </summary>
    public static MapLayer Init(Transform parent)
    {
        GameObject MapInstance = GameObject.Find("/Layer/map_layer");
        if (MapInstance == null)
        {
            MapInstance = CacheManager.GetThis().GetFromCache("map_layer", "layers");
            MapInstance.transform.parent = parent;
            MapInstance.GetComponent<MapLayer>().InitComponent();
        }
        MapInstance.GetComponent<MapLayer>().HideElements();
        return MapInstance.GetComponent<MapLayer>();
    }

    /// <summary>
    /// Acts on release only: a press (true) is ignored and a release switches to the main menu
    /// layer.
    /// </summary>
    void OpenMainMenu(bool press)
    {
        if (press)
        {
            return;
        }
            
        SceneManager.GetThis().ChangeLayer("RunMainMenuScene");
    }

    /// <summary>
    /// Builds the whole map once: it reads the current map and city from PlayerData, loads the map
    /// JSON, sets map geometry, registers input listeners, creates cities, Manuel figures, the tile
    /// layer, the witch and neighbour lists, then adds scenery, current-city items and hidden shop
    /// signs. It must run before StartWithFade, which relies on the witch, currentCity and the
    /// lists filled here.
    /// </summary>
    public void InitComponent()
    {
        reactivateArray = new List<GameObject>();

        // Makes GetThis return this instance from now on.
        mapLayer = this.GetComponent<MapLayer>();

        // The parent object must carry a MapScene; most UI calls below go through it.
        mapScene = transform.parent.GetComponent<MapScene>();

        mapName = PlayerData.GetThis().currentMap;

        currentCityName = PlayerData.GetThis().currentCity;

        string jsonPath = "data/Maps";
        // The map JSON is a TextAsset at data/Maps/<mapName>; FinishLoad reads the same file again
        // for the music name.
        string contentFile = (Resources.Load(jsonPath + "/" + mapName, typeof(TextAsset)) as TextAsset).text;

        Hashtable mapDictionary = MJsonTools.hashtableFromJson(contentFile);
        if (mapDictionary == null)
        {
            // Debug.Break pauses the editor player, but this method keeps running with a null
            // table.
            Debug.LogError("FATAL ERROR in [MapLayer Start:" + mapName + "]: Map json not found.", this.transform);
            Debug.Break();
        }

        Transform background = transform.Find("Background");

        xIni = 0f;
        yIni = 0f;

        // map03 gets an extra background object placed under MapScene at its zMapBg depth. On
        // other maps, a copy left over from an earlier map03 load is destroyed.
        if (mapName.Equals("map03"))
        {
            GameObject mapScenebBackground;
            mapScenebBackground = CacheManager.GetThis().GetFromCache("map03_background", "objects");
            mapScenebBackground.transform.parent = mapScene.transform;
            mapScenebBackground.transform.SetZ(mapScene.zMapBg);
        }
        else if (mapScene.transform.Find("map03_background") != null)
        {
            DelayDestroy.Run(mapScene.transform.Find("map03_background").gameObject);
        }

        // Every map except map01 uses the 4608 x 3072 layout: 54 tiles, a matching background
        // collider and a lower-left corner at (-512, 512), which feeds the camera limits in
        // ToScreen.
        if (mapName != "map01")
        {
            numOfTiles = 54;
            background.GetComponent<BoxCollider2D>().size = new Vector2(4608f, 3072f);
            mapWidth = 4608;
            xIni = -512;

            yIni = 512;

            mapHeight = 3072;
        }
        else
        {
            yIni = -5.5f;
        }
            
        // Background drags pan the camera, a cancel acts as one last drag step, and a touch starts
        // a new drag. The two map axes pan the camera directly.
        InputManager.GetThis().AddMoveListener(background.gameObject, (Vector2 pos, int touchId) => OnMoveCamera(pos, touchId));
        InputManager.GetThis().AddCancelListener(background.gameObject, (bool cancel, Vector2 pos) => OnCancel(cancel));
        InputManager.GetThis().AddTouchListener(background.gameObject, (bool touch, Vector2 pos) => OnTouchBackground(touch));
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => OnMoveCameraX(axis), InputButtonListener.ButtonType.MapPointX);
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => OnMoveCameraY(axis), InputButtonListener.ButtonType.MapPointY);

        InputManager.GetThis().AddButtonListener(base.gameObject, (press) => PressAction(press), InputButtonListener.ButtonType.MapAction);
        InputManager.GetThis().AddButtonListener(base.gameObject, (press) => OpenShop(press), InputButtonListener.ButtonType.MapOpenShop);
        InputManager.GetThis().AddButtonListener(base.gameObject, (press) => GoToTower(press), InputButtonListener.ButtonType.MapGoToTower);
        InputManager.GetThis().AddButtonListener(base.gameObject, (press) => OpenMainMenu(press), InputButtonListener.ButtonType.MapMenu);
        // Outside Normal mode the mapping button clears the current city directly, through
        // ClearCurrentCityButton.
        if (PlayerData.mode != PlayerData.Mode.Normal)
            InputManager.GetThis().AddButtonListener(base.gameObject, (press) => ClearCurrentCityButton(press), InputButtonListener.ButtonType.ButtonMapping);

        // Removes an input_cooldown child left by an earlier initialisation before the two new
        // ones are created below.
        foreach(Transform child in transform)
        {
            if(transform.Find("input_cooldown") != null)
            {
                Destroy(transform.Find("input_cooldown").gameObject);
            }
        }

        // Horizontal steps call SelectCity with Left or Right. Up behaves like Right and Down like
        // Left, since SelectCity only moves through list order.
        inputCooldownX = InputCooldown.Init(this.transform, InputButtonListener.ButtonType.AnalogPointX, InputButtonListener.ButtonType.DigitalPointX, () => SelectCity(Menu.Arrow.Left), () => SelectCity(Menu.Arrow.Right));
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => inputCooldownX.Move(InputButtonListener.ButtonType.AnalogPointX, axis), InputButtonListener.ButtonType.AnalogPointX);
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => inputCooldownX.Move(InputButtonListener.ButtonType.DigitalPointX, axis), InputButtonListener.ButtonType.DigitalPointX);

        inputCooldownY = InputCooldown.Init(this.transform, InputButtonListener.ButtonType.AnalogPointY, InputButtonListener.ButtonType.DigitalPointY, () => SelectCity(Menu.Arrow.Up), () => SelectCity(Menu.Arrow.Down));
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => inputCooldownY.Move(InputButtonListener.ButtonType.AnalogPointY, axis), InputButtonListener.ButtonType.AnalogPointY);
        InputManager.GetThis().AddAxisListener(base.gameObject, (axis) => inputCooldownY.Move(InputButtonListener.ButtonType.DigitalPointY, axis), InputButtonListener.ButtonType.DigitalPointY);

        // Cities is a table keyed by city name; CitiesOrder lists those names and fixes the order
        // of citiesArray.
        Hashtable citiesArrays = MJsonTools.GetKey<Hashtable>(mapDictionary, "Cities");

        Hashtable cityDictionary = null;
        ArrayList citiesOrderArray = MJsonTools.GetKey<ArrayList>(mapDictionary, "CitiesOrder");
        int index = 0;
        foreach (string cityName in citiesOrderArray)
        {
            cityDictionary = MJsonTools.GetKey<Hashtable>(citiesArrays, cityName);

            string stage = MJsonTools.GetKey<string>(cityDictionary, "Stage");
            string type = MJsonTools.GetKey<string>(cityDictionary, "Type");
            string boss = MJsonTools.GetKey<string>(cityDictionary, "Boss");
            string unlockWarlock = MJsonTools.GetKey<string>(cityDictionary, "UnlockWarlock");

            ArrayList cityItemsArray = MJsonTools.GetKey<ArrayList>(cityDictionary, "Items");
            ArrayList requisitesArray = MJsonTools.GetKey<ArrayList>(cityDictionary, "Requisites");

            List<string> cityRequisitesArray = new List<string>();

            // Requisites is optional; a city without it gets an empty list.
            if (requisitesArray != null)
            {
                foreach (String requisite in requisitesArray)
                {
                    cityRequisitesArray.Add(requisite);
                }
            }

            Vector2 shopPosition = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(cityDictionary, "ShopPosition"));
            Vector2 manuelPosition = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(cityDictionary, "ManuelPosition"));
            bool flipManuel = MJsonTools.GetBool(cityDictionary, "ManuelFlipX");
            Hashtable mapItems = MJsonTools.GetKey<Hashtable>(cityDictionary, "MapItems");

            City.Status mCityStatus;
            // The Debug/MapCitiesUnlockAll config flag overrides the saved status and unlocks
            // every city.
            if(Config.GetThis().BoolWithDictionary("Debug","MapCitiesUnlockAll"))
            {
                mCityStatus    = City.Status.Unlocked;
            }
            else 
            {
                mCityStatus    = PlayerData.GetThis().StatusForCity(cityName, mapName);
            }

            bool mcityClosedStatus = PlayerData.GetThis().closedStatusForCity(cityName, mapName);
            Config.MedalType medalType = PlayerData.GetThis().MedalForCity(cityName, mapName);

            Vector2 position = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(cityDictionary, "Position"));

            City city = City.CreateCity(cityName, stage, type, boss, unlockWarlock, cityItemsArray, cityRequisitesArray, shopPosition, manuelPosition, flipManuel,
                mapItems, mCityStatus, mcityClosedStatus, medalType);

            citiesArray.Add(city);
            city.transform.position = new Vector3(position.x, position.y, zMapCities);
            // Both the MenuButton callback and the touch listener pass into OnTouchCity; the
            // MenuButton path always passes touch as true.
            city.GetComponent<MenuButton>().Init(() => OnTouchCity(true, city));
            InputManager.GetThis().AddTouchListener(city.gameObject, (bool touch, Vector2 pos) => OnTouchCity(touch, city));

            index++;

            // FullUnlock mode clears and unlocks every city, ParcialUnlock only unlocks, and
            // Normal keeps the saved status.
            if (PlayerData.mode == PlayerData.Mode.FullUnlock)
            {
                city.Clear();
                city.Unlock();
            }
            else if (PlayerData.mode == PlayerData.Mode.ParcialUnlock)
            {
                city.Unlock();
            }

            // Refreshes the city from PlayerData after any mode override above.
            city.UpdatePlayerData();

            citiesBatchNode.Add(city);

            mapElements.Add(city.transform);

            // Only Pairs cities get a Manuel figure, at the JSON ManuelPosition. Tapping it plays
            // the greeting in TouchManuel.
            if (city.type == City.Type.Pairs)
            {
                GameObject manuel = CacheManager.GetThis().GetFromCache("manuel_map", "Map");
                manuel.transform.parent = transform;
                manuel.transform.position = manuelPosition;
                if (flipManuel)
                {
                    manuel.transform.localScale = new Vector3(-1, 1, 1);
                    manuel.transform.Find("manuel_balloon").GetComponent<SpriteRenderer>().sprite = balloons[0];
                }
                else
                {
                    manuel.transform.Find("manuel_balloon").GetComponent<SpriteRenderer>().sprite = balloons[1];
                }
                manuel.transform.SetZ(zMapManuel);
                manuel.GetComponent<MenuButton>().Init(() => TouchManuel(manuel.transform));
                manuelArray.Add(manuel.transform);
                mapElements.Add(manuel.transform);
            }
        }

        // With no saved current city, the map's StartCity is used and then saved as current.
        if (string.IsNullOrEmpty(currentCityName))
        {
            currentCityName = MJsonTools.GetKey<string>(mapDictionary, "StartCity");
        }

        PlayerData.GetThis().currentCity = currentCityName;

        // The chosen name must match a city built above, because the calls below dereference
        // currentCity.
        foreach (City city in citiesArray)
        {
            if (city.name.Equals(currentCityName))
            {
                currentCity = city;
            }
        }

        // The current city is always unlocked, even if the save says otherwise.
        currentCity.Unlock();
        ActiveNeighbourTilesMap();

        // Records the renderer bounds of each tile, tile-0 to tile-(numOfTiles-1); every one must
        // exist in the tile layer or Find returns null and this throws.
        for (int i = 0; i < numOfTiles; i++)
        {
            // Obtiene el componente de position para cada Tile
            Transform tile = map_tiles.Find("tile-" + i);
            // Almacena el límite para cada Tile
            tilesBounds[i] = tile.gameObject.GetComponent<Renderer>().bounds;
        }

        // Puts the camera straight over the current city, keeping its z; this position is not
        // clamped by ToScreen.
        float cameraZ = Camera.main.transform.position.z;
        Camera.main.transform.position = new Vector3(currentCity.transform.position.x, currentCity.transform.position.y, cameraZ);
        // The witch lives under MapScene and is reused if already there; only a newly created
        // witch is added to mapElements.
        Transform existingWitch = mapScene.transform.Find("witch_complete_map");
        if (existingWitch == null)
        {
            witch = CacheManager.GetThis().GetFromCache("witch_complete_map", "Map").GetComponent<WitchMap>();
            witch.transform.parent = mapScene.transform;
            mapElements.Add(witch.transform);
        }
        else
        {
            witch = existingWitch.GetComponent<WitchMap>();
        }
        witch.transform.position = currentCity.transform.position;

        witch.transform.SetZ(zMapWitch);

        witch.gameObject.SetActive(true);
        pathArray = MJsonTools.GetKey<ArrayList>(mapDictionary, "Paths");

        // Each city receives the names listed in its NeighbourCities entry, which must be present;
        // UnlockNeighbours uses these names.
        foreach (City city in citiesArray)
        {
            List<string> cityNeighbours = new List<string>();
            cityDictionary = MJsonTools.GetKey<Hashtable>(citiesArrays, city.name);
            ArrayList neighboursArray = MJsonTools.GetKey<ArrayList>(cityDictionary, "NeighbourCities");
            foreach (string neighbourName in neighboursArray)
            {
                cityNeighbours.Add(neighbourName);
            }
            city.SetNeighbours(cityNeighbours);
        }

        AddElements();

        // Items appear only on an already cleared city. Otherwise ShowMoneybagCounter runs with
        // its first flag false, as WitchDidLeaveCity does.
        if (currentCity.type != City.Type.ChangeMap)
        {
            if (currentCity.status == City.Status.Cleared)
            {
                AddMitems(currentCity, false, true);
            }
            else
            {
                StartCoroutine(mapScene.ShowMoneybagCounter(false, false, false));
            }
        }

        // First call creates every shop sign, hidden; the flags false, false keep any sign from
        // being shown with animation here.
        ShowShops(false, false);
    }

    /// <summary>
    /// Treats a negative shop coordinate on either axis as meaning the city has no shop.
    /// </summary>
    private bool HasShop(Transform shop)
    {
        // Valores default
        if (shop.position.x < 0 || shop.position.y < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Creates one shop sign per city on its first call, then updates visibility. With a pet, only
    /// the current city's sign follows show, and only while that city is cleared or being cleared.
    /// Without a pet, every cleared city's sign is shown.
    /// </summary>
    public void ShowShops(bool show = true, bool animated = true)
    {
        if( shopButtonsArray == null )
        {
            shopButtonsArray = new List<ShopButton>(); 

            // shopButton es para la ciudad
            foreach (var city in citiesArray)
            {
                City myCity = city;
                ShopButton _shopButton = CacheManager.GetThis().GetFromCache("shop_sign", "Map").GetComponent<ShopButton>();
                _shopButton.Init(myCity);      
                _shopButton.Show(false, false);              
                _shopButton.transform.parent = this.transform;
                // A zero-length tint resets the sign's colour to white at once.
                StartCoroutine(TintTo.GetThis().Run(_shopButton.transform, 0f, Color.white));
                // Each sign opens the shop of its own city; false marks the call as a release,
                // which OpenShop acts on.
                _shopButton.GetComponent<MenuButton>().Init(() =>  OpenShop(false, _shopButton.city));
                _shopButton.transform.position = myCity.shopPosition;
                _shopButton.transform.SetZ(zMapShopButton);
                myCity.shopButton = _shopButton;
                shopButtonsArray.Add(_shopButton);
                mapElements.Add(_shopButton.transform);
            }
        }

        // si hay pet mostramos el shop de la ciudad actual
        if( PlayerData.GetThis().pet != Pet.Type.None )
        {
            // With a pet and a city that is neither cleared nor being cleared, no sign is changed.
            if( currentCity.status == City.Status.Cleared || 
                status == MapScene.Status.ClearingCity )
            {
                foreach (var _shopButton in shopButtonsArray)
                {
                    if (_shopButton.city == currentCity)
                    {
                        _shopButton.Show(show, animated);
                    }
                    else
                    {
                        _shopButton.Show(false, animated);
                    }
                }
            }
        }
        else
        {
            
            // Without a pet, signs are only turned on here, for every cleared city plus the
            // current city during ClearingCity, whatever show says.
            foreach (var city in citiesArray)
            {
                if (city.status == City.Status.Cleared ||
                    (
                        status == MapScene.Status.ClearingCity &&
                        currentCity == city
                    )
                )
                {
                    city.shopButton.Show(true, animated);
                }
            }
        }

    }

    /// <summary>
    /// Turns off every map element that still exists and sets the browse timeout to -1, so no
    /// pending recenter fires while the map is hidden.
    /// </summary>
    public void HideElements()
    {
        foreach (Transform transform in mapElements)
        {
            if (transform != null)
            { 
                transform.gameObject.SetActive(false);
            }
        }

        normal_mode_coldown = -1.0f;
    }

    /// <summary>
    /// Runs the greeting as a coroutine so a tap returns at once.
    /// </summary>
    void TouchManuel(Transform manuel)
    {
        StartCoroutine( TouchManuelIE(manuel) );
    }

    /// <summary>
    /// Squashes Manuel briefly, pops his balloon up with a sound, keeps it for
    /// manuelHolaVisibleTime, then fades it out. A second tap during this is ignored through
    /// showingDialog.
    /// </summary>
    IEnumerator TouchManuelIE(Transform manuel)
    {
        if(showingDialog == false)
        {
            showingDialog = true;

            CityAura cityAura = CityAura.Init(manuel.position, 2, 0.5f);
            cityAura.transform.localScale = new Vector3(0.75f, 0.75f, 1);
            cityAura.transform.SetZ(manuel.position.z - 1, false);

            yield return StartCoroutine(ScaleTo.GetThis().Run(manuel, manuelHolaFadeBaseDuration * 4, new Vector3(manuel.localScale.x, 0.75f, 1)));
            StartCoroutine(ScaleTo.GetThis().Run(manuel, manuelHolaFadeBaseDuration * 4, new Vector3(manuel.localScale.x, 1, 1)));

            Transform manuelDialog = manuel.Find("manuel_balloon");
            // The balloon moves up 80 and later down 20, a net +60 per greeting, so it is reset to
            // this local position each time to keep it from drifting.
            manuelDialog.localPosition = new Vector3(-110, 10, -1);
            // A zero-length fade makes the balloon transparent before it is turned on and faded
            // in.
            StartCoroutine(FadeTo.GetThis().Run(manuelDialog, 0f, 0f));
            manuelDialog.localScale = new Vector3(manuelDialog.localScale.x, 0, manuelDialog.localScale.z);
            AudioManager.PlaySound(SFX_diamond_get);
            manuelDialog.gameObject.SetActive(true);

            StartCoroutine(FadeTo.GetThis().Run(manuelDialog, manuelHolaFadeBaseDuration * 2, 1));
            StartCoroutine(MoveBy.Run(manuelDialog, manuelHolaFadeBaseDuration, new Vector3(0, 80, 0)));
            yield return StartCoroutine(ScaleTo.GetThis().Run(manuelDialog, manuelHolaFadeBaseDuration * 4, new Vector3(manuelDialog.localScale.x, 1, 1)));

            yield return new WaitForSeconds(manuelHolaVisibleTime);

            StartCoroutine(MoveBy.Run(manuelDialog, manuelHolaFadeBaseDuration, new Vector3(0, -20, 0)));
            yield return StartCoroutine(FadeTo.GetThis().Run(manuelDialog, manuelHolaFadeBaseDuration * 2, 0));
            manuelDialog.gameObject.SetActive(false);
            showingDialog = false;
        }
    }

    /// <summary>
    /// Tests whether an element lies in a 1920 x 1080 world-unit box centred on the camera, widened
    /// by margin on every side. Example: camera x 1000, margin 200: an element at x 2100 passes,
    /// since 1960 &gt; 1900 and 40 &lt; 2300.
    /// </summary>
    public bool ElementVisible(Transform element, float margin)
    {
        Vector3 cameraPosition = Camera.main.transform.position;
        Vector3 elementPosition = element.position;

        if (cameraPosition.x + 960 > elementPosition.x - margin && cameraPosition.x - 960 < elementPosition.x + margin
            && cameraPosition.y + 540 > elementPosition.y - margin && cameraPosition.y - 540 < elementPosition.y + margin)
        {
            return true;
        }

        return false;
    }

    public void UpdateAndShowWitchArrow()
    {
        mapScene.mapMenu.UpdateWitchArrow(witch.transform.position);
        mapScene.mapMenu.ShowWitchArrow(true);
    }

    /// <summary>
    /// Treats a cancelled touch as one more drag step at the current pointer position, converted to
    /// world coordinates.
    /// </summary>
    private void OnCancel(bool touch)
    {
        OnMoveCamera(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    /// <summary>
    /// Pops the last city from citiesToUnlock, unlocks it and plays its unlock animation. The
    /// animation receives the name of the method to run next on this object: WillUnlockNextCity
    /// while cities remain, EndUnlockCities after the last one.
    /// </summary>
    void UnlockNextCity()
    {
        cityBeingUnlocked = citiesToUnlock[citiesToUnlock.Count - 1];
        citiesToUnlock.RemoveAt(citiesToUnlock.Count - 1);

        string unlockCompletionSelector = null;
        if (citiesToUnlock.Count == 0)
        {
            citiesToUnlock.Clear();
            unlockCompletionSelector = "EndUnlockCities";
        }
        else
        {
            unlockCompletionSelector = "WillUnlockNextCity";
        }

        cityBeingUnlocked.Unlock();
        StartCoroutine(cityBeingUnlocked.UnlockAnimation(gameObject, unlockCompletionSelector));

    }

    /// <summary>
    /// Ends the unlock chain: recenter on the witch, then finish the clear.
    /// </summary>
    void EndUnlockCities()
    {
        StartCoroutine(EndUnlockCitiesIE());
    }

    IEnumerator EndUnlockCitiesIE()
    {
        yield return StartCoroutine(CenterWitch(0.4f));

        EndClearCurrentCity();
    }

    /// <summary>
    /// Collects the locked neighbours of the city in citiesArray order. Because the chain pops from
    /// the end, they unlock in reverse of that order. With none to unlock, the clear finishes at
    /// once.
    /// </summary>
    void UnlockNeighbours(City city)
    {
        citiesToUnlock = new List<City>();

        foreach (City cityToUnlock in citiesArray)
        {
            if (city.neighbours.Contains(cityToUnlock.name) && cityToUnlock.status == City.Status.Locked)
            {
                citiesToUnlock.Add(cityToUnlock);
            }
        }

        if (citiesToUnlock != null && citiesToUnlock.Count > 0)
        {
            WillUnlockNextCity();
        }
        else
        {
            EndClearCurrentCity();
        }
    }

    void WillUnlockNextCity()
    {
        StartCoroutine(WillUnlockNextCityIE());
    }

    /// <summary>
    /// Scrolls the camera to the next city in the stack before it is unlocked; CenterNextCityAction
    /// reads the same last element that UnlockNextCity then pops.
    /// </summary>
    IEnumerator WillUnlockNextCityIE()
    {
        cityBeingUnlocked = null;

        yield return StartCoroutine(CenterNextCityAction());

        UnlockNextCity();
    }

    /// <summary>
    /// Does not scroll during ClearingCity, so the unlock chain keeps control of the camera.
    /// </summary>
    public IEnumerator CenterCityAction(City city)
    {
        if (status != MapScene.Status.ClearingCity)
        {
            yield return StartCoroutine(ScrollToPoint(city.transform.position, centerCityDuration, true));
        }
    }

    IEnumerator CenterNextCityAction()
    {
        yield return StartCoroutine(ScrollToPoint(citiesToUnlock[citiesToUnlock.Count - 1].transform.position, centerCityDuration, true));
    }

    /// <summary>
    /// Finishes a clear: it records lastClearedCity only for non-Pairs cities cleared for the first
    /// time, refreshes the scene, returns to Idle, checks map awards and saves.
    /// </summary>
    void EndClearCurrentCity()
    {
        cityBeingUnlocked = null;

        if (currentCity.type != City.Type.Pairs)
        {
            if (!currentCityWasCleared)
            {
                PlayerData.GetThis().lastClearedCity = currentCity.name;
            }
        }
        mapScene.UpdateMapForCurrentCity();
        status = MapScene.Status.Idle;
        CheckClearCurrentCityAwards();
        PlayerData.GetThis().SaveSharedPlayerData(true);
    }

    /// <summary>
    /// Unlocks the award for the current map when all its cities are cleared, and the MasterOfMagic
    /// award when map01, map02 and map03 all report every city's stars.
    /// </summary>
    public void CheckClearCurrentCityAwards()
    {
        if (PlayerData.GetThis().AllCityClearedForMap(PlayerData.GetThis().currentMap))
        {
            if (PlayerData.GetThis().currentMap.Equals("map01"))
                PlayerData.GetThis().UnlockAward((int)Award.Type.Map01);
            else if (PlayerData.GetThis().currentMap.Equals("map02"))
                PlayerData.GetThis().UnlockAward((int)Award.Type.Map02);
            else if (PlayerData.GetThis().currentMap.Equals("map03"))
                PlayerData.GetThis().UnlockAward((int)Award.Type.Map03);
        }
        if (PlayerData.GetThis().AllCityStarsForMap("map01") &&
            PlayerData.GetThis().AllCityStarsForMap("map02") &&
            PlayerData.GetThis().AllCityStarsForMap("map03"))
        {
            PlayerData.GetThis().UnlockAward((int)Award.Type.MasterOfMagic);
        }
    }

    /// <summary>
    /// Shows the map each time the layer is entered. It preloads cached prefabs, places the witch
    /// on the current city, reactivates elements while keeping locked cities hidden, rebuilds
    /// scenery, sets up the tower button, then reacts to the result of the last game before playing
    /// music.
    /// </summary>
    public void StartWithFade(bool fade)
    {
        // cache on demand

        CacheManager.GetThis().AddToCache("shop_button_under_particles", "particles");
        CacheManager.GetThis().AddToCache("city_unlock", "particles");
        CacheManager.GetThis().AddToCache("shop_sign", "Map");
        CacheManager.GetThis().AddToCache("mitem", "Map", 4);
        CacheManager.GetThis().AddToCache("shop_layer", "shop");
        CacheManager.GetThis().AddToCache("PopupItem", "shop");
        CacheManager.GetThis().AddToCache("popup", "popups");

        showingDialog = false;

        foreach (Transform manuel in manuelArray)
        {
            Transform manuelDialog = manuel.Find("manuel_balloon");
            StartCoroutine(FadeTo.GetThis().Run(manuelDialog, 0f, 0f));
        }

        witch.transform.position = currentCity.transform.position;
        witch.transform.SetZ(zMapWitch);
        witch.gameObject.SetActive(true);

        foreach (City city in citiesArray)
        {
            city.UpdatePlayerData();
        }

        // Turns every element back on, then turns locked cities off again so only reachable cities
        // show.
        foreach (Transform transform in mapElements)
        {
            if (transform != null)
            { 
                transform.gameObject.SetActive(true);

                if (transform.GetComponent<City>() != null && transform.GetComponent<City>().status == City.Status.Locked)
                {
                    transform.gameObject.SetActive(false);
                }
            }
        }

        if (reactivateArray.Count > 0)
        {
            foreach (GameObject obj in reactivateArray)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }

        // AddElements destroys the previous animated scenery and builds it again.
        AddElements();

        InputManager.actualTag = "Layer";
        gameObject.tag = "Layer";

        witch.Init(this);
        // The tower button is reused if it is already a child, and gets a fresh Init, witch link
        // and tap handler on every show.
        towerButton = transform.Find("tower_button");
        if (towerButton == null)
        {
            towerButton = CacheManager.GetThis().GetFromCache("tower_button", "Map").transform;
            towerButton.parent = this.transform;
        }
        mapElements.Add(towerButton);
        towerButton.GetComponent<TowerButton>().SetWitch(witch);
        towerButton.transform.SetZ(zMapTowerButton, false);
        towerButton.GetComponent<TowerButton>().Init();
        towerButton.GetComponent<TowerButton>().EndFollowingWitch();
        towerButton.GetComponent<MenuButton>().Init(() => GoToTower());

        mapScene.mapMenu.tokenCounter.autoHide = true;
        // A cleared Pairs city keeps the token counter on screen; everywhere else it hides itself.
        if (currentCity.type == City.Type.Pairs && currentCity.status == City.Status.Cleared)
        {
            mapScene.mapMenu.tokenCounter.autoHide = false;
            mapScene.mapMenu.tokenCounter.Show();
        }

        // Centers on the witch at once, then waits 0.15 s before the centering sound.
        StartCoroutine(CenterWitch(0f, true, 0.150f));

        // A completed game clears the current city and starts the unlock chain. Otherwise signs
        // are shown, a lost game opens the game over tip popup, and a ChangeMap city is cleared as
        // soon as the map is shown.
        if (PlayerData.GetThis().endGameStatus == GameLayer.GameStatus.Complete)
        {
            ClearCurrentCity();
        }
        else
        {	
            ShowShops(true, false);

            if (PlayerData.GetThis().endGameStatus == GameLayer.GameStatus.Over)
            {
                PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.None;
                status = MapScene.Status.RequisitePopup;
                PopupMapGameOverTip.Init(mapScene.transform);
            }

            if (currentCity.type == City.Type.ChangeMap)
            {
                ClearCurrentCity();
            }
            else
            {
                PlayerData.GetThis().SaveSharedPlayerData(true);
                status = MapScene.Status.Idle;
            }
        }


        // Resets the stored game result so the same result is not acted on the next time the map
        // is shown.
        PlayerData.GetThis().endGameStatus = GameLayer.GameStatus.None;
        mapScene.UpdateCityName();
        mapScene.UpdateCityActionButton();

        // Resets the map03 background shader's _HiliteValue to 0 at once and sets the witch's tint
        // back to white.
        StartCoroutine(ShaderTo.GetThis().Run(mapScene.transform.Find("map03_background"), 0.0f, 0.0f, "_HiliteValue", true));
        StartCoroutine(TintTo.GetThis().Run(witch.transform, 0f, Color.white));

        StartCoroutine(FinishLoad());
    }

    /// <summary>
    /// Reads BackgroundMusic from the map JSON, loads it from Sounds/OST, starts a 0.15 s
    /// black-screen transition and refreshes the arrows, then starts the music 0.15 s later.
    /// </summary>
    IEnumerator FinishLoad()
    {
        string jsonPath = "data/Maps";
        string contentFile = (Resources.Load(jsonPath + "/" + mapName, typeof(TextAsset)) as TextAsset).text;

        Hashtable mapDictionary = MJsonTools.hashtableFromJson(contentFile);

        string backgroundMusicFilename = MJsonTools.GetKey<string>(mapDictionary, "BackgroundMusic");

        AudioClip music = Resources.Load("Sounds/OST/" + backgroundMusicFilename) as AudioClip;

        LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);

        UpdateArrows();
        yield return new WaitForSeconds(0.15f);

        AudioManager.PlayMusic(music);
    }

    /// <summary>
    /// Clears the current city when the mapping button is released; the listener exists only
    /// outside Normal mode.
    /// </summary>
    private void ClearCurrentCityButton(bool touch)
    {
        if (!touch)
            ClearCurrentCity();
    }

    /// <summary>
    /// Starts clearing the current city. Status becomes ClearingCity before ShowShops, so the
    /// current city's sign is included. A named warlock is unlocked, and items spawn only on a city
    /// not cleared before. The previous cleared state is saved before Clear so EndClearCurrentCity
    /// can tell a first clear from a repeat.
    /// </summary>
    void ClearCurrentCity()
    {
        mapScene.HideUI();
        status = MapScene.Status.ClearingCity;

        if( ! string.IsNullOrEmpty( currentCity.unlockWarlock ) )
        {
            PlayerData.GetThis().UnlockWarlock( Warlock.TypeForName( currentCity.unlockWarlock ) );
        }
        if (currentCity.type != City.Type.ChangeMap)
        {
            ShowShops();

            if (currentCity.status != City.Status.Cleared) 
            {
                AddMitems(currentCity, true, true);

                if (currentCity.type == City.Type.Pairs)
                {
                    mapScene.mapMenu.tokenCounter.autoHide = false;
                    mapScene.mapMenu.tokenCounter.Show();
                }
            }
        }

        currentCityWasCleared = currentCity.status == City.Status.Cleared;
        currentCity.Clear();
        UnlockNeighbours(currentCity);
    }

    /// <summary>
    /// Walks the witch along the path or, with teleport, puts her on the city and runs the arrival
    /// logic at once.
    /// </summary>
    void MoveWitchToCity(City city, bool teleport)
    {
        witchWillMoveToCity = city;
        if (!teleport)
        {
            MoveWitch(city);
        }
        else
        {
            witch.transform.position = city.transform.position;
            WitchDidArriveCity();
            witchWalkDuration = 0.0f;
        }
    }

    /// <summary>
    /// Destroys every placed item and empties the list; items not yet picked appear again from the
    /// JSON the next time AddMitems runs for that city.
    /// </summary>
    void RemoveMitemsForCurrentCity()
    {
        foreach (Mitem item in mitemArray)
        {
            DelayDestroy.Run(item.gameObject);
        }
        mitemArray.Clear();
    }

    /// <summary>
    /// Runs when the witch sets off: it hides the current signs, removes items, lets the token
    /// counter hide itself and updates the moneybag counter.
    /// </summary>
    void WitchDidLeaveCity()
    {
        ShowShops(false);
        RemoveMitemsForCurrentCity();

        mapScene.mapMenu.tokenCounter.autoHide = true;

        StartCoroutine(Utils.GetThis().Show(mapScene.mapMenu.tokenCounter.transform, false, true));

        StartCoroutine(mapScene.ShowMoneybagCounter(false, true, false));
    }

    /// <summary>
    /// Handles arrival. A cleared city returns to Idle with signs and faded-in items (and the token
    /// counter for Pairs). An unlocked but closed city opens the requisite popup, whether or not
    /// requisites are unmet, except for a Pairs city with none unmet. Any other city returns to
    /// Idle.
    /// </summary>
    void WitchDidArriveCity()
    {
        AudioManager.PlaySound(SFX_map_city_arrived);
        ChangeCurrentCity(witchWillMoveToCity);

        if (currentCity.status == City.Status.Cleared)
        {
            /*
				The current city has already been cleared
			*/
            status = MapScene.Status.Idle;
            if (currentCity.type != City.Type.ChangeMap)
            {
                ShowShops();
                AddMitems(currentCity, true, true);
            }

            if (currentCity.type == City.Type.Pairs)
            {
                mapScene.mapMenu.tokenCounter.autoHide = false;
                StartCoroutine(Utils.GetThis().Show(mapScene.mapMenu.tokenCounter.transform, true, true));
            }
        }
        else if (currentCity.status == City.Status.Unlocked && currentCity.closed)
        {
            if (currentCity.UnmetRequisites() > 0)
            {
                // Status is not changed in this branch; the popup coroutine takes over from here.
                StartCoroutine(mapScene.ShowRequisitePopup());
            }
            /// Pairs
            else if(currentCity.type != City.Type.Pairs){
                StartCoroutine(mapScene.ShowRequisitePopup(0.2f,true));
            }
        }
        else
        {
            status = MapScene.Status.Idle;
        }
        witchWillMoveToCity = null;
        witch.DoIdleAnimation();
        // Snaps the camera to the witch and refreshes the arrows.
        StartCoroutine(ScrollToPoint(witch.transform.position, 0f, true));
    }

    /// <summary>
    /// Clamps a camera target so the 1920 x 1080 view stays inside the map and sets z to the
    /// camera's. Example on map02 (width 4608, height 3072, corner -512, 512): x is kept in 448 to
    /// 3136 and y in 1052 to 3044.
    /// </summary>
    public Vector3 ToScreen(Vector3 position)
    {
        if (position.x > mapWidth + xIni - 960)
        {
            position.x = mapWidth + xIni - 960;
        }

        if (position.x < xIni + 960)
        {
            position.x = xIni + 960;
        }

        if (position.y > mapHeight + yIni - 540)
        {
            position.y = mapHeight + yIni - 540;
        }

        if (position.y < yIni + 540)
        {
            position.y = yIni + 540;
        }

        position.z = Camera.main.transform.position.z;

        return position;
    }

    /// <summary>
    /// Moves the camera to the clamped point with all input turned off, then turns input back on. A
    /// duration of 0 still goes through MoveTo, and update also refreshes the arrows.
    /// </summary>
    public IEnumerator ScrollToPoint(Vector3 position, float duration = 0.3f, bool update = false)
    {
        InputManager.GetThis().SetEnabledAll(false);

        yield return StartCoroutine(MoveTo.Run(Camera.main.transform, duration, ToScreen(position)));
        if (update == true)
            UpdateArrows();

        InputManager.GetThis().SetEnabledAll(true);
    }

    /// <summary>
    /// Recomputes which cities the witch can reach. All are reset, then a city joined to the
    /// current one by any path, or any other city while the witch rides the dragon, is marked
    /// neighbour. Once marked, a city is not unmarked by later paths, and the current city is never
    /// marked.
    /// </summary>
    public void UpdateNeighbours()
    {
        foreach (City city in citiesArray)
        {
            city.MakeNotNeighbour();
        }

        string currentCityName = currentCity.name;

        foreach (City city in citiesArray)
        {
            string cityName = city.name;

            foreach (Hashtable path in pathArray)
            {
                string firstCity = MJsonTools.GetKey<string>(path, "FirstCity");
                string secondCity = MJsonTools.GetKey<string>(path, "SecondCity");

                if (city != currentCity)
                {
                    if (currentCityName.Equals(firstCity) && cityName.Equals(secondCity) ||
                        (currentCityName.Equals(secondCity) && cityName.Equals(firstCity)) ||
                        witch.mount == WitchMap.Mount.Dragon)
                    {
                        city.MakeNeighbour();
                        continue;
                    }
                }
                if (city.witchToCityStatus != City.WitchToCityStatus.kCityNeighbour)
                {
                    city.MakeNotNeighbour();
                }
            }
        }
    }

    public bool WitchVisible()
    {
        return ElementVisible(witch.transform, witchMargin);
    }

    /// <summary>
    /// Inactive cities (locked ones are turned off) are never visitable. On the dragon every active
    /// city is, and otherwise only marked neighbours are.
    /// </summary>
    private bool IsCityVisitable(City city)
    {
        if (!city.gameObject.activeSelf)
        {
            return false;
        }

        if (witch.mount == WitchMap.Mount.Dragon)
        {
            return true;
        }

        return city.witchToCityStatus == City.WitchToCityStatus.kCityNeighbour;
    }

    /// <summary>
    /// Acts only on release and only in Idle, so items cannot be picked during walks, popups or
    /// clears.
    /// </summary>
    private void PickMitem(bool touch, Mitem mitem, City city)
    {
        if (touch || status != MapScene.Status.Idle)
            return;

        StartCoroutine(PickMitemIE(touch, mitem, city));
    }

    private IEnumerator PickMitemIE(bool touch, Mitem mitem, City city)
    {
        // Stops the aura of the items on map01's city01 once one is picked.
        if ((mitem.city.name.Equals("city01")) && (mitem.city.MapName().Equals("map01")))
        {
            mitem.StopAura();
        }


        pickedMitem = mitem;

        // Moneybag: coin sound, particles, aura and a floating value, then the bag flies to the
        // gold counter in 0.6 s. Only after that are gold and totalGold raised by its value, the
        // pick saved and counters refreshed, before the bag fades out and is destroyed.
        if (mitem.type == Mitem.Type.Moneybag)
        {
            AudioManager.PlaySound(SFX_coin_get);
            mapScene.mapMenu.goldCounter.Show();
            GameObject particles = CacheManager.GetThis().GetFromCache("coin_picked", "particles");

            particles.transform.parent = mitem.transform;
            particles.transform.localPosition = new Vector3(0, 0, zMapParticles);

            CityAura cityAura = CityAura.Init(mitem.transform.position, 1, 1);
            cityAura.transform.SetZ(zMapParticles);

            TreasurePickedScroll treasurePickedScroll = TreasurePickedScroll.Init(mitem.transform.position, Convert.ToInt32(mitem.value), 1);
            treasurePickedScroll.transform.SetZ(zMapParticles);

            Vector3 goldCounterPosition = mapScene.mapMenu.goldCounter.GoldPosition();
            // Counts the picked bag for the map before the fly animation.
            PlayerData.GetThis().AddPickedMoneyBagOnMap(PlayerData.GetThis().currentMap);

            yield return StartCoroutine(MoveTo.Run(mitem.transform, treasureMoveToCounterDuration, mapScene.mapMenu.goldCounter.transform));

            CityAura cityAuraGold = CityAura.Init(goldCounterPosition, 1, 1);
            cityAuraGold.transform.parent = mapScene.mapMenu.goldCounter.transform;
            cityAuraGold.transform.localPosition = Vector3.zero;
            cityAuraGold.transform.SetZ(zMapParticles);

            // value holds an integer string set by AddMitems, so this conversion works on
            // moneybags.
            PlayerData.GetThis().gold += Convert.ToInt32(mitem.value);
            PlayerData.GetThis().totalGold += Convert.ToInt32(mitem.value);
            // Saves the pick so AddMitems skips this item from now on.
            PlayerData.GetThis().addPickedMitem(mitem.name, city.name, mapName);
            mitemArray.Remove(mitem);
            // With updatePlayerData true, the city is marked as emptied of moneybags once none
            // remain.
            UpdateMoneybagConter(city, true);
            PlayerData.GetThis().SaveSharedPlayerData(true);

            mapScene.UpdateGoldCounter();

            StartCoroutine(FadeTo.GetThis().Run(mitem.transform, moneybagFadeOutDuration, 0));
            mitemArray.Remove(mitem);
            UpdateMoneybagConter(currentCity, true);

            DelayDestroy.Run(treasurePickedScroll.gameObject);
            DelayDestroy.Run(mitem.gameObject);


        }
        else if (mitem.type == Mitem.Type.Scroll)
        {
            // Scroll: status becomes TipPopup and arrows hide. The scroll's aura fades to 0.66275
            // alpha at once, the camera scrolls to 300 units above the scroll, and a tip popup
            // shows the string keyed by the scroll's value in the "tip" table. PopupTipClosing
            // finishes the pick.
            status = MapScene.Status.TipPopup;
            mapScene.mapMenu.ShowAllCityArrows(false);
            mapScene.mapMenu.ShowWitchArrow(false, true);

            AudioManager.PlaySound(SFX_menu_dialogue_click);

            Transform aura = mitem.transform.Find("aura");
            aura.gameObject.SetActive(true);
            aura.localPosition = new Vector3(0f, 0f, 1);
            StartCoroutine(FadeTo.GetThis().Run(aura, 0f, 0.66275f));

            yield return StartCoroutine(ScrollToPoint(new Vector3(mitem.transform.position.x, mitem.transform.position.y + 300, mitem.transform.position.z)));

            PopupTip popupTip = CacheManager.GetThis().GetFromCache("popup_tip", "popups").GetComponent<PopupTip>();
            popupTip.ShowPopupInNode(this.transform, StringResources.GetThis().GetString(mitem.value, "tip"), new Vector3(mitem.transform.position.x, mitem.transform.position.y - 50, 0));
        }
    }

    /// <summary>
    /// Points the given arrow slot at the city and shows it.
    /// </summary>
    private void UpdateAndShowCityArrow(int cityArrowIndex, City city)
    {
        Vector3 position = city.transform.position;
        mapScene.mapMenu.UpdateCityArrow(cityArrowIndex, position, city);
        mapScene.mapMenu.ShowCityArrow(cityArrowIndex, true, true);
    }

    // muestra las ciudades veinles a las que tiene que ir la bruja
    private void UpdateAndShowAllNeighbourCityArrows()
    {

        int index = 0;
        while(index < 5)
        {
          
            foreach (City city in citiesArray)
            {
                if (
                        city != currentCity &&
                        IsCityVisitable(city) &&
                        // la ciudad no es visible a la camara
                        !ElementVisible(city.transform, cityMargin) &&
                        city.status == City.Status.Unlocked)
                {   
                    UpdateAndShowCityArrow(index, city);
                    index++;
                }
            }

            for (; index < 5; index++ )
            {
                mapScene.mapMenu.ShowCityArrow(index, false, true);
            }

        }
        
    }

    /// <summary>
    /// Steps through citiesArray to the next unlocked neighbour, wrapping at both ends, and centers
    /// the camera on it. After two wraps without a match it gives up and returns to Idle. Example
    /// with 4 cities: at index 3, Right moves to 0 and counts one wrap. A found city starts the 2 s
    /// browse timeout.
    /// </summary>
    private void SelectCity(Menu.Arrow type)
    {
        if (status == MapScene.Status.Idle || status == MapScene.Status.Exploring)
        {
            status = MapScene.Status.Exploring;
            CleanAllCitysArrow();

            int times = 0;

            do
            {
                switch (type)
                {
                    case Menu.Arrow.Right:
                        citySelected += 1;
                        break;
                    case Menu.Arrow.Left:
                        citySelected += -1;
                        break;
                    case Menu.Arrow.Up:
                        citySelected += 1;
                        break;
                    case Menu.Arrow.Down:
                        citySelected += -1;
                        break;
                }

                if (citySelected >= citiesArray.Count)
                {
                    citySelected = 0;
                    times++;
                }
                if (citySelected < 0)
                {
                    citySelected = citiesArray.Count - 1;
                    times++;
                }
                if (times == 2)
                {
                    status = MapScene.Status.Idle;
                    return;
                }
            } while (citiesArray[citySelected].witchToCityStatus != City.WitchToCityStatus.kCityNeighbour || citiesArray[citySelected].status == City.Status.Locked);
            citiesArray[citySelected].UpdateSprite();
            StartCoroutine(CenterCityAction(citiesArray[citySelected]));
            normal_mode_coldown = 2.0f;
            UpdateArrows();
        }
    }

    /// <summary>
    /// Removes the direction arrow from every city before a new one is selected.
    /// </summary>
    private void CleanAllCitysArrow()
    {
        foreach (City city in citiesArray){ city.CleanArrow(); }
    }

    /// <summary>
    /// Runs each frame from Update. While a shop or tip is open, a running countdown is held at 2
    /// s. Otherwise it counts down by frame time, clearing every arrow but the selected city's. The
    /// frame after it reaches 0, it restores city sprites, recenters on the current city, resets
    /// citySelected and leaves Exploring.
    /// </summary>
    private IEnumerator UpdateAllCitysArrow()
    {
        if (status == MapScene.Status.ShopActive || status == MapScene.Status.TipPopup)
        {
            if (normal_mode_coldown > 0.0f)
            {
                // Only a countdown that is already running is held; -1 and 0 are left alone.
                normal_mode_coldown = 2.0f;
            }
        }

        if (normal_mode_coldown > 0.0f)
        {
            normal_mode_coldown -= Time.deltaTime;
            for (int i = 0; i < citiesArray.Count; i++)
            {
                if (i != citySelected)
                    citiesArray[i].CleanArrow();
            }
            if (normal_mode_coldown <= 0.0f)
                normal_mode_coldown = 0.0f;
        }
        else if (normal_mode_coldown == 0.0f)
        {
            for (int i = 0; i < citiesArray.Count; i++)
            {
                // esto pisa las flechas de los caminos que no son visitables
                citiesArray[i].UpdateSprite();
            }


            // Set to -1 before the recenter yields, so later frames do not start it again.
            normal_mode_coldown = -1.0f;
            yield return StartCoroutine(CenterCityAndUnlock(currentCity));
            citySelected = 0;
            if (status == MapScene.Status.Exploring)
            {
                status = MapScene.Status.Idle;
            }
            UpdateArrows();
        }
    }

    /// <summary>
    /// Centers the camera on the current city.
    /// </summary>
    private IEnumerator CenterCityAndUnlock(City city)
    {
        yield return StartCoroutine(CenterCityAction(currentCity));
    }

    /// <summary>
    /// While browsing, the action button goes to the selected city; action true lets OnTouchCity
    /// past its Idle check. In Idle it presses the battle button when that is shown.
    /// </summary>
    void PressAction(bool press)
    {
        if (status == MapScene.Status.Exploring)
        {
            OnTouchCity(press, citiesArray[citySelected], true);
        }
        else if(status == MapScene.Status.Idle && 
                mapScene.mapMenu.battleButton.gameObject.activeSelf)
        {
            mapScene.mapMenu.battleButton.Accept(press);
        }

    }

    /// <summary>
    /// Opens a shop on release, and not during walks, move preparation or clears. Without a pet it
    /// opens the browsed city's shop while exploring and the given city otherwise; with a pet it
    /// opens only a cleared, non-ChangeMap current city's shop and never while exploring.
    /// </summary>
    void OpenShop(bool press = false, City shopCity = null)
    {
        if( status == MapScene.Status.Exploring && 
            PlayerData.GetThis().pet != Pet.Type.None)
        {
            return;
        }

        if (press ||
            status == MapScene.Status.WitchWalking ||
            status == MapScene.Status.PreparingToMove ||
            status == MapScene.Status.ClearingCity)
        {
            return;
        }
        if( PlayerData.GetThis().pet == Pet.Type.None)
        {
            // en esta parte el shopcity
            if(  status == MapScene.Status.Exploring ){

                mapScene.OpenShop( citiesArray[citySelected] );
            }else{
                mapScene.OpenShop( shopCity );
            }
        }else{

            if( currentCity.status == City.Status.Cleared &&
                ( currentCity.type != City.Type.ChangeMap) )
            {
                mapScene.OpenShop(currentCity);
            }


        }
        
    }

    /// <summary>
    /// Goes to the tower on release, only in Idle.
    /// </summary>
    void GoToTower(bool press = false)
    {
        if (!press && status == MapScene.Status.Idle)
        {
            mapScene.GoToTower();
        }
    }

    /// <summary>
    /// Called when a scroll's tip popup closes: it restores the input tag and weather particles,
    /// saves the scroll as picked, destroys it, returns to Idle and shows the battle button again.
    /// pickedMitem must have been set by a scroll pick.
    /// </summary>
    public void PopupTipClosing()
    {
        InputManager.actualTag = "Layer";
        if (atmosphericParticles != null )
            atmosphericParticles.SetActive(true);

        PlayerData.GetThis().addPickedMitem(pickedMitem.name, currentCity.name, mapName);
        PlayerData.GetThis().SaveSharedPlayerData(true);
        mitemArray.Remove(pickedMitem);
        DelayDestroy.Run(pickedMitem.gameObject);
        status = MapScene.Status.Idle;
        UpdateArrows();
        StartCoroutine(mapScene.mapMenu.ShowBattleButton(true));
    }

    /// <summary>
    /// Scrolls to the witch, waits delay, then plays the centering sound.
    /// </summary>
    public IEnumerator CenterWitch(float duration = 0.4f, bool update = false, float delay = 0.0f)
    {
        yield return StartCoroutine(ScrollToPoint(witch.transform.position, duration, update));
        yield return new WaitForSeconds(delay);

        AudioManager.PlaySound(SFX_map_center_witch);
    }

    /// <summary>
    /// Places each item of the city that PlayerData has not recorded as picked, at its JSON
    /// position on the item layer. Moneybags get their value normalised to an integer string (0
    /// when missing) and are counted to decide whether the moneybag counter shows.
    /// </summary>
    void AddMitems(City city, bool fade, bool updateCounter)
    {
        Hashtable item = new Hashtable();
        int coinCounter = 0;

        foreach (DictionaryEntry kvp in city.mapItems)
        {
            Mitem mitem = null;

            if (!PlayerData.GetThis().pickedMitem(kvp.Key as string, city.name, mapName))
            {
                item = city.mapItems[kvp.Key as string] as Hashtable;

                mitem = CacheManager.GetThis().GetFromCache("mitem", "Map").GetComponent<Mitem>();
                mitem.Init(MJsonTools.GetKey<string>(item, "Kind"), kvp.Key as string, MJsonTools.GetKey<string>(item, "Value"), city, fade);
                mitem.transform.parent = transform;
                mitem.transform.position = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(item, "Position"));
                mitem.transform.SetZ(zMapItems);

                if (mitem.type == Mitem.Type.Moneybag)
                {
                    coinCounter++;
                    mitem.value = MJsonTools.GetInt(item, "Value", 0).ToString();
                }

                StartCoroutine(TintTo.GetThis().Run(mitem.transform, 0f, Color.white));

                mitemArray.Add(mitem);
                mapElements.Add(mitem.transform);

                // The listener passes the current city at tap time, not the city argument.
                InputManager.GetThis().AddTouchListener(mitem.gameObject, (bool touch, Vector2 pos) => PickMitem(touch, mitem, currentCity));
            }
        }

        if (coinCounter > 0)
        {
            StartCoroutine(mapScene.ShowMoneybagCounter(true, fade));
        }

        if (updateCounter)
        {
            UpdateMoneybagConter(currentCity);
        }
    }

    /// <summary>
    /// Counts placed moneybags belonging to the city; only items still in mitemArray count.
    /// </summary>
    private int RemainingMoneybags(City city)
    {
        int remaining = 0;
        foreach (Mitem item in mitemArray)
        {
            if (item.type == Mitem.Type.Moneybag && item.city == city)
            {
                remaining++;
            }
        }

        return remaining;
    }

    /// <summary>
    /// Pushes the remaining count to the scene and, when asked, records in PlayerData that the city
    /// has no moneybags left.
    /// </summary>
    private void UpdateMoneybagConter(City city, bool updatePlayerData = false)
    {
        int remaining = RemainingMoneybags(city);

        if (updatePlayerData && remaining == 0)
        {
            PlayerData.GetThis().setMoneybagsClearStatus(true, city.name, mapName);
        }

        mapScene.UpdateMoneybagCounter(remaining);
    }

    /// <summary>
    /// The caller passes the arrival city; it becomes current, is marked, is saved to PlayerData
    /// and the scene is refreshed for it.
    /// </summary>
    private void ChangeCurrentCity(City city)
    {
        CacheManager.GetThis().ReturnToCache(shopOnCurrentCity);

        currentCity = city;

        if (city != null)
        {
            currentCity.MakeCurrent();
        }

        PlayerData.GetThis().currentCity = currentCity.name;

        mapScene.UpdateMapForCurrentCity();
    }

    /// <summary>
    /// Starts the walk from the saved current city. On the dragon it is a straight line with
    /// duration distance / mapMoveSpeed (600 units at speed 300 take 2 s). Otherwise it finds the
    /// path joining both cities and follows its Curves; if no path joins them, no walk starts. The
    /// saved current city is switched to the destination as the walk starts.
    /// </summary>
    private void MoveWitch(City city)
    {
        string cityToGo = city.name;
        string currentCity = PlayerData.GetThis().currentCity;
        List<float> pathDurationArray = new List<float>();

        List<List<Vector3>> witchPathArray = new List<List<Vector3>>();

        if (witch.mount == WitchMap.Mount.Dragon)
        {
            float pathDuration = Vector2.Distance(witch.transform.position, city.transform.position) / witch.mapMoveSpeed;

            Vector3 path = new Vector3(city.transform.position.x, city.transform.position.y, zMapWitch);

            StartCoroutine(MoveWitch(path, pathDuration));

            PlayerData.GetThis().currentCity = cityToGo;
        }
        else
        {
            foreach (Hashtable path in pathArray)
            {
                string firstCity = MJsonTools.GetKey<string>(path, "FirstCity");
                string secondCity = MJsonTools.GetKey<string>(path, "SecondCity");

                if (currentCity.Equals(firstCity) || currentCity.Equals(secondCity))
                {
                    if (cityToGo.Equals(firstCity) || cityToGo.Equals(secondCity))
                    {
                        ArrayList pathsArray = MJsonTools.GetKey<ArrayList>(path, "Curves");

                        foreach (ArrayList line in pathsArray)
                        {
                            List<Vector3> pathArray1 = new List<Vector3>();

                            // Each curve is [start, control, end, length]; its duration is length
                            // / mapMoveSpeed, so a length of 240 at speed 120 takes 2 s.
                            float pathDuration = float.Parse(line[3].ToString());
                            pathDuration = pathDuration / witch.mapMoveSpeed;
                            pathDurationArray.Add(pathDuration);

                            Vector2 p1 = Utils.GetThis().Vector2DFromString(line[0].ToString());
                            Vector2 p2 = Utils.GetThis().Vector2DFromString(line[1].ToString());
                            Vector2 p3 = Utils.GetThis().Vector2DFromString(line[2].ToString());
                            PlayerData.GetThis().currentCity = cityToGo;
                            pathArray1.Add(new Vector3(p1.x, p1.y, zMapWitch));
                            pathArray1.Add(new Vector3(p2.x, p2.y, zMapWitch));
                            pathArray1.Add(new Vector3(p3.x, p3.y, zMapWitch));

                            // Paths are stored from FirstCity to SecondCity. Going the other way,
                            // each curve's points are reversed here and the curve order below, so
                            // the witch walks them backwards.
                            if (currentCity.Equals(secondCity) && cityToGo.Equals(firstCity))
                            {
                                pathArray1.Reverse();
                            }
                            witchPathArray.Add(pathArray1);
                        }

                        if (currentCity.Equals(secondCity) && cityToGo.Equals(firstCity))
                        {
                            pathDurationArray.Reverse();
                            witchPathArray.Reverse();
                        }
                        StartCoroutine(MoveWitch(witchPathArray, pathDurationArray));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Straight dragon flight: a 0.1 s pause, leave logic, walk animation facing the target, the
    /// move, then arrival.
    /// </summary>
    private IEnumerator MoveWitch(Vector3 path, float pathDuration)
    {
        yield return new WaitForSeconds(0.1f);
        WitchDidLeaveCity();

        witch.DoWalkAnimation();
        witch.UpdateOrientation(path);

        yield return StartCoroutine(MoveTo.Run(witch.transform, pathDuration, path));
        WitchDidArriveCity();
    }

    /// <summary>
    /// Path walk: each curve runs in turn from wherever the witch stands, through its control point
    /// to its end point, with the witch turned toward that end point first.
    /// </summary>
    private IEnumerator MoveWitch(List<List<Vector3>> path, List<float> pathDuration)
    {
        WitchDidLeaveCity();

        witch.DoWalkAnimation();

        for (int i = 0; i < path.Count; i++)
        {
            witch.UpdateOrientation(path[i][2]);

            yield return StartCoroutine(MoveTo.RunCurve(witch.transform, pathDuration[i], path[i][1], path[i][2]));
        }
        WitchDidArriveCity();
    }

    /// <summary>
    /// Acts on touch (true) and only in Idle unless action is set. Tapping another active city sets
    /// PreparingToMove; a visitable one gets a sound and aura and starts the walk, and an
    /// unvisitable one opens a popup instead.
    /// </summary>
    private void OnTouchCity(bool touch, City city, bool action = false)
    {
        if (!touch || (status != MapScene.Status.Idle && !action))
            return;


        if (city.gameObject.activeSelf && city != currentCity)
        {
            status = MapScene.Status.PreparingToMove;

            if (IsCityVisitable(city))
            {
                AudioManager.PlaySound(SFX_map_city_goto);

                CityAura cityAura = CityAura.Init(city.transform.position, 1, 1);
                cityAura.transform.parent = this.transform;
                cityAura.transform.SetZ(zMapParticles);

                if (!witchTeleport)
                {
                    mapScene.HideUI();
                    StartCoroutine(MoveWitchToTouchedCity(city));
                }
            }
            else if (city.gameObject.activeSelf)
            {
                mapScene.ShowPopupCityNotVisitable();
            }
        }
    }

    /// <summary>
    /// Waits briefly, centers on the witch, then sets WitchWalking; Update makes the camera follow
    /// her from then on.
    /// </summary>
    private IEnumerator MoveWitchToTouchedCity(City city)
    {
        yield return new WaitForSeconds(centerWitchInitialDelay);
        yield return StartCoroutine(CenterWitch());
        status = MapScene.Status.WitchWalking;
        MoveWitchToCity(city, witchTeleport);
    }

    /// <summary>
    /// Marks the start of a drag so the next move event only records its position.
    /// </summary>
    private void OnTouchBackground(bool touch)
    {
        if (touch)
            iniMovCamera = true;
    }

    /// <summary>
    /// Pans 20 world units per unit of axis, opposite to the axis sign, and only in Idle; ToScreen
    /// keeps the view inside the map.
    /// </summary>
    private void OnMoveCameraX(float axis)
    {
        if (axis != 0 && status == MapScene.Status.Idle)
        {
            Vector3 newPosition = Camera.main.transform.position;
            newPosition.x -= axis * 20;
            Camera.main.transform.position = ToScreen(newPosition);
            UpdateArrows();
        }
    }

    private void OnMoveCameraY(float axis)
    {
        if (axis != 0 && status == MapScene.Status.Idle)
        {
            Vector3 newPosition = Camera.main.transform.position;
            newPosition.y -= axis * 20;
            Camera.main.transform.position = ToScreen(newPosition);
            UpdateArrows();
        }
    }

    /// <summary>
    /// Drags the map with the finger in Idle: the camera moves by the negative of the finger's
    /// movement, so with the camera at (1000, 1000) a finger moving from (500, 500) to (520, 490)
    /// takes it to (980, 1010). Moves of 2 units or less on both axes after clamping are ignored.
    /// </summary>
    private void OnMoveCamera(Vector2 touch_pos, int touchId = 0)
    {
        if (status != MapScene.Status.Idle)
            return;

        if (iniMovCamera)
        {

            prevTouchBG = touch_pos;
            iniMovCamera = false;

        }
        else
        {

            float deltaX = -(touch_pos.x - prevTouchBG.x);
            float deltaY = -(touch_pos.y - prevTouchBG.y);

            deltaX += Camera.main.transform.position.x;
            deltaY += Camera.main.transform.position.y;

            Vector3 checkPosition = ToScreen(new Vector3(deltaX, deltaY, 0));

            if (checkPosition.x < Camera.main.transform.position.x - 2 ||
                checkPosition.x > Camera.main.transform.position.x + 2 ||
                checkPosition.y < Camera.main.transform.position.y - 2 ||
                checkPosition.y > Camera.main.transform.position.y + 2)
            {

                // The touch is turned into a screen point before the camera moves and back to
                // world after, so prevTouchBG is in the new camera frame and the next delta does
                // not include the camera's own move.
                Vector2 v2 = Camera.main.WorldToScreenPoint(touch_pos);
                Camera.main.transform.position = ToScreen(new Vector3(deltaX, deltaY, 0));
                touch_pos = Camera.main.ScreenToWorldPoint(v2);
                UpdateArrows();

            }
            prevTouchBG = touch_pos;
        }
    }

    /// <summary>
    /// Refreshes the map UI for the status; Update calls it every frame. In Idle the witch arrow
    /// shows with the battle button and city name hidden while the witch is out of view, the
    /// opposite otherwise, and neighbour arrows are refreshed. In RequisitePopup the battle button
    /// follows requisitesMet, and in any other status both are hidden.
    /// </summary>
    public void UpdateArrows()
    {
        // Esto es para los simbolos de flecha del map

        switch( status )
        {
            case MapScene.Status.Idle:
                
            // el mapa esta en idle , puedo tocarlo
                if (!WitchVisible() && mapScene!=null && mapScene.mapMenu!=null )
                {
                    UpdateAndShowWitchArrow();
                    StartCoroutine(mapScene.mapMenu.ShowBattleButton(false));
                    mapScene.ShowCityName(false);
                    
                }
                else
                {
                    mapScene.mapMenu.ShowWitchArrow(false);

                    if( mapScene !=null && mapScene.gameObject.activeInHierarchy )
                    {
                        StartCoroutine(mapScene.mapMenu.ShowBattleButton(true));
                    }
                    mapScene.ShowCityName(true);
                    

                }
                UpdateAndShowAllNeighbourCityArrows();
            break;
            case MapScene.Status.RequisitePopup:
                mapScene.mapMenu.ShowWitchArrow(false);
                StartCoroutine(mapScene.mapMenu.ShowBattleButton(requisitesMet ));
                mapScene.ShowCityName(false);
            break;
            default:
                StartCoroutine(mapScene.mapMenu.ShowBattleButton(false));
                mapScene.ShowCityName(false);
                break;
        }
    }

    /// <summary>
    /// Checks ten animated objects per frame in a round robin and turns each Animator off while its
    /// sprite is not visible to any camera, and on again when it is. Objects without their own
    /// SpriteRenderer use the first direct child that has one. Example with 25 objects: frames
    /// cover 0-9, 10-19, 20-24, then start over.
    /// </summary>
    void UpdateAnimations()
    {
        if (updateAnimationStep >= animatedObjects.Count)
        {
            updateAnimationStep = 0;
        }
        int maxStep = updateAnimationStep + 10;
        if (maxStep >= animatedObjects.Count)
        {
            maxStep = animatedObjects.Count;
        }

        for (int i = updateAnimationStep; i < maxStep; i++)
        {
            Transform objTransform = animatedObjects[i];
            if (objTransform != null)
            {
                Renderer renderer = objTransform.GetComponent<SpriteRenderer>();
                Animator animator = objTransform.GetComponent<Animator>();

                if (animator != null)
                {
                    if (renderer == null)
                    {
                        foreach (Transform objDescendant in objTransform.transform)
                        {
                            renderer = objDescendant.GetComponent<SpriteRenderer>();
                            if (renderer != null)
                            {
                                break;
                            }
                        }
                    }

                    if (renderer != null)
                    {
                        if (animator.enabled && !renderer.isVisible)
                        {
                            animator.enabled = false;
                        }
                        else if (!objTransform.GetComponent<Animator>().enabled && renderer.isVisible)
                        {
                            animator.enabled = true;
                        }
                    }
                }
            }
        }

        updateAnimationStep = maxStep;
    }

    /// <summary>
    /// Acts on touch (true): it shows an aura on the stone and plays the sound for the stone's
    /// index in stones.
    /// </summary>
    void TouchStone(bool touch, Transform stone)
    {
        if (!touch)
        {
            return;
        }

        CityAura cityAura = CityAura.Init(stone.position, 1, 1);
        cityAura.transform.parent = this.transform;
        cityAura.transform.SetZ(zMapParticles);

        for (int i = 0; i < stones.Count; i++)
        {
            if (stones[i] == stone)
            {
                PlayStoneSound(i);
            }
        }
    }

    /// <summary>
    /// Plays the stone's clip only for indices the map's array covers, then passes the 1-based
    /// stone number to the secret bonus check.
    /// </summary>
    void PlayStoneSound(int index)
    {
        if (mapName.Equals("map01"))
        {
            if (index <= 3)
            {
                AudioManager.PlaySound(SFX_mp009_stone[index]);
            }
        }
        else if (mapName.Equals("map02"))
        {
            if (index <= 4)
            {
                AudioManager.PlaySound(SFX_mp010_stone[index]);
            }
        }
        else if (mapName.Equals("map03"))
        {
            if (index <= 4)
            {
                AudioManager.PlaySound(SFX_mp014_stone[index]);
            }
        }

        CheckSecretBonus(index + 1);

    }


    /// <summary>
    /// Waits one frame, then adds the moving creatures of map01 or map02 to the layer and to
    /// animatedObjects. The water dragon and krakens are reused when already children, and clouds
    /// are destroyed and recreated.
    /// </summary>
    IEnumerator AddMovements()
    {
        yield return null;

        if (mapName.Equals("map01"))
        {
            Transform waterDragon = transform.Find("water_dragon");
            if (waterDragon == null)
            {
                waterDragon = CacheManager.GetThis().GetFromCache("water_dragon", "Map").transform;
            }
            waterDragon.parent = this.transform;
            waterDragon.SetZ(zMapDetailsUpper);

            waterDragon.GetComponent<WaterDragon>().Init();

            animatedObjects.Add(waterDragon);

            GameObject eagle = Eagle.Init(this, zMapEagle);
            animatedObjects.Add(eagle.transform);

            GameObject pigeon1 = Pigeon.Init(this, zMapPigeon);
            GameObject pigeon2 = Pigeon.Init(this, zMapPigeon);

            GameObject butterfly = Butterflies.Init(transform);
            butterfly.transform.localPosition = new Vector3(320f, 1850f, zMapDetailsOverWitch);
            foreach (Transform obj in butterfly.transform)
            {
                animatedObjects.Add(obj);
            }

            if (transform.Find("clouds") != null)
            {
                Destroy(transform.Find("clouds").gameObject);
            }
            GameObject clouds = Clouds.Init(this, zMapClouds);
            foreach (Transform obj in clouds.transform)
            {
                animatedObjects.Add(obj);
            }
        }
        else if (mapName.Equals("map02"))
        {
            Transform kraken1 = transform.Find("kraken1");
            if (kraken1 == null)
            {
                kraken1 = CacheManager.GetThis().GetFromCache("kraken", "Map").transform;
                kraken1.name = "kraken1";
                kraken1.parent = this.transform;
            }
			
            kraken1.localPosition = new Vector3(1840f, 700f);
            kraken1.SetZ(zMapDetailsUpper - 2);
            kraken1.GetComponent<Kraken>().Init();

            GameObject pigeon1 = Pigeon.Init(this, zMapPigeon);
            GameObject pigeon2 = Pigeon.Init(this, zMapPigeon);
            animatedObjects.Add(kraken1);

            Transform kraken2 = transform.Find("kraken2");
            if (kraken2 == null)
            {
                kraken2 = CacheManager.GetThis().GetFromCache("kraken", "Map").transform;
                kraken2.name = "kraken2";
                kraken2.parent = this.transform;
            }

            kraken2.localPosition = new Vector3(700f, 640f);
            kraken2.SetZ(zMapDetailsUpper - 2);
            kraken2.GetComponent<Kraken>().Init();
            animatedObjects.Add(kraken2);

            GameObject butterfly1 = Butterflies.Init(transform);
            butterfly1.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(316.0f, 148.0f, zMapDetailsOverWitch)) +
            new Vector3(xIni, yIni, 0);
            foreach (Transform obj in butterfly1.transform)
            {
                animatedObjects.Add(obj);
            }
			
            GameObject butterfly2 = Butterflies.Init(transform);
            butterfly2.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(638.0f, 511.0f, zMapDetailsOverWitch)) +
            new Vector3(xIni, yIni, 0);
            foreach (Transform obj in butterfly2.transform)
            {
                animatedObjects.Add(obj);
            }
			
            GameObject butterfly3 = Butterflies.Init(transform);
            butterfly3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(988.0f, 423.0f, zMapDetailsOverWitch)) +
            new Vector3(xIni, yIni, 0);
            foreach (Transform obj in butterfly3.transform)
            {
                animatedObjects.Add(obj);
            }
        }
    }

    /// <summary>
    /// Builds the scenery for the current map and registers touchable stones. Objects from a
    /// previous call are sent a Destroy message and destroyed with a delay; the list itself is not
    /// emptied, and destroyed entries compare equal to null, so UpdateAnimations skips them.
    /// </summary>
    private void AddElements()
    {
        stones = new List<Transform>();
        if (animatedObjects == null)
        {
            animatedObjects = new List<Transform>();
        }
        else
        {
            foreach (Transform animatedObject in animatedObjects)
            {
                if (animatedObject != null)
                {
                    animatedObject.SendMessage("Destroy", null, SendMessageOptions.DontRequireReceiver);
                    DelayDestroy.Run(animatedObject.gameObject);
                }
            }
        }
        // Creatures are added a frame later in AddMovements.
        StartCoroutine(AddMovements());

        if (mapName.Equals("map01"))
        {
            GameObject wave = Waves.Init(this, zMapDetailsUpper);
            wave.transform.parent = this.transform;
            foreach (Transform child in wave.transform)
            {
                foreach (Transform child2 in child)
                {
                    animatedObjects.Add(child2);
                }
            }

            MagicStone yellowstoneJewelA = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            yellowstoneJewelA.transform.localPosition = yellowStoneAPosition;
            yellowstoneJewelA.transform.SetZ(zMapFloatingDetails);
            yellowstoneJewelA.Init(this.mapName, "yellowstone", "map_stone_yellow_a", this.transform, true, false, true);
            yellowstoneJewelA.transform.localScale = new Vector3(yellowStoneAScale, yellowStoneAScale, 1);
            yellowstoneJewelA.transform.eulerAngles = new Vector3(0, 0, yellowStoneARotation);
            animatedObjects.Add(yellowstoneJewelA.transform);

            MagicStone yellowstoneJewelB = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            yellowstoneJewelB.transform.localPosition = yellowStoneBPosition;
            yellowstoneJewelB.transform.SetZ(zMapFloatingDetails);
            yellowstoneJewelB.Init(this.mapName, "yellowstone", "map_stone_yellow_b", this.transform, true, false, true);
            yellowstoneJewelB.transform.localScale = new Vector3(yellowStoneBScale, yellowStoneBScale, 1);
            yellowstoneJewelB.transform.eulerAngles = new Vector3(0, 0, yellowStoneBRotation);
            animatedObjects.Add(yellowstoneJewelB.transform);

            MagicStone blouestoneEye = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            blouestoneEye.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(158, 592, zMapFloatingDetails));
            blouestoneEye.Init(this.mapName, "yellowstone", "map_temple_blue_stone", this.transform, true, false, true);
            blouestoneEye.transform.localScale = new Vector3(yellowStoneBScale, yellowStoneBScale, 1);
            blouestoneEye.transform.eulerAngles = new Vector3(0, 0, Utils.GetThis().CorrectRotation(-8));
            animatedObjects.Add(blouestoneEye.transform);

            MagicStone redstone = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            redstone.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1203f, 739f, zMapFloatingDetails));
            redstone.Init(this.mapName, "redstone", "map_stone_red", this.transform, true, false, true);
            animatedObjects.Add(redstone.transform);

            Transform templeOrange = CacheManager.GetThis().GetFromCache("temple_orange", "Map").transform;
            templeOrange.GetComponent<TempleOrange>().Init();
            templeOrange.parent = this.transform;
            templeOrange.localPosition = new Vector3(842, 3454, zMapDetails);
            animatedObjects.Add(templeOrange.transform);

            Transform templeYellow = CacheManager.GetThis().GetFromCache("temple_yellow", "Map").transform;
            templeYellow.GetComponent<TempleYellow>().Init();
            templeYellow.parent = this.transform;
            templeYellow.localPosition = new Vector3(2609, 3880, zMapDetails);
            animatedObjects.Add(templeYellow.transform);

            // add glow
            if (transform.Find("cave_glow") == null)
            {
                GameObject caveGlow = CacheManager.GetThis().GetFromCache("cave_glow", "Map");
                caveGlow.transform.parent = this.transform;
                caveGlow.transform.localPosition = new Vector3(1021.7f, 3741.3f, zMapDetails);
            }
            // mp001_statue_eyes
            if (transform.Find("statue_eyes") == null)
            {
                GameObject statueEyes = CacheManager.GetThis().GetFromCache("statue_eyes", "Map");
                statueEyes.transform.parent = this.transform;
                statueEyes.transform.localPosition = new Vector3(210, 1875, zMapDetails);
            }

            Transform redStoneTempleLeft = CacheManager.GetThis().GetFromCache("temple_red", "Map").transform;
            redStoneTempleLeft.GetComponent<TempleRed>().Init();
            redStoneTempleLeft.parent = this.transform;
            redStoneTempleLeft.localPosition = Utils.GetThis().CorrectPosition(new Vector3(569, 1235, zMapDetails));

            // The four temple stones are numbers 1 to 4 of the map01 secret sequence, in this
            // creation order.
            stones.Add(redStoneTempleLeft);
            animatedObjects.Add(redStoneTempleLeft);

            Transform redStoneTempleLeft2 = CacheManager.GetThis().GetFromCache("temple_red", "Map").transform;
            redStoneTempleLeft2.GetComponent<TempleRed>().Init();
            redStoneTempleLeft2.parent = this.transform;
            redStoneTempleLeft2.localPosition = Utils.GetThis().CorrectPosition(new Vector3(620, 1148, zMapDetails));

            stones.Add(redStoneTempleLeft2);
            animatedObjects.Add(redStoneTempleLeft2);

            Transform redStoneTempleLeft3 = CacheManager.GetThis().GetFromCache("temple_red", "Map").transform;
            redStoneTempleLeft3.GetComponent<TempleRed>().Init();
            redStoneTempleLeft3.parent = this.transform;
            redStoneTempleLeft3.localPosition = Utils.GetThis().CorrectPosition(new Vector3(760, 1188, zMapDetails));

            stones.Add(redStoneTempleLeft3);
            animatedObjects.Add(redStoneTempleLeft3);

            Transform redStoneTempleLeft4 = CacheManager.GetThis().GetFromCache("temple_red", "Map").transform;
            redStoneTempleLeft4.GetComponent<TempleRed>().Init();
            redStoneTempleLeft4.parent = this.transform;
            redStoneTempleLeft4.localPosition = Utils.GetThis().CorrectPosition(new Vector3(705, 1261, zMapDetails));

            stones.Add(redStoneTempleLeft4);
            animatedObjects.Add(redStoneTempleLeft4);

            GameObject mapSmoke1 = MapSmoke1.Init(transform);
            mapSmoke1.transform.position = new Vector3(1790, 450, zMapDetails);
            GameObject mapSmoke2 = MapSmoke2.Init(transform);
            mapSmoke2.transform.position = new Vector3(1432, 764, zMapDetails);

        }
        else if (mapName.Equals("map02"))
        {
            atmosphericParticles = Snow.Init(this);
            animatedObjects.Add(atmosphericParticles.transform);

            GameObject wave = Waves.Init(this, zMapDetailsUpper);
            wave.transform.parent = this.transform;
            foreach (Transform child in wave.transform)
            {
                foreach (Transform child2 in child)
                {
                    animatedObjects.Add(child2);
                }
            }

            GameObject fish = Fishes.Init(this.transform);
            fish.transform.localPosition = new Vector3(632f, 296f, zMapDetailsOverWitch);
            animatedObjects.Add(fish.transform);

            if (transform.Find("lighthouse_light") == null)
            {
                GameObject lighthouseLight = CacheManager.GetThis().GetFromCache("lighthouse_light", "Map");
                lighthouseLight.transform.parent = this.transform;
                lighthouseLight.transform.localPosition = new Vector3(518.4f, 3099.2f, zMapDetails);
            }

            MagicStone mapJewelA1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelA1.transform.localPosition = new Vector3(-3, 1461, zMapFloatingDetails);
            mapJewelA1.Init(this.mapName, "yellowstone", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelA1.RotateImages(90f);
            animatedObjects.Add(mapJewelA1.transform);

            MagicStone mapJewelA2 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelA2.transform.localPosition = new Vector3(-40f, 1428, zMapFloatingDetails);
            mapJewelA2.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelA2.RotateImages(90f);
            animatedObjects.Add(mapJewelA2.transform);

            MagicStone mapJewelA3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelA3.transform.localPosition = new Vector3(45f, 1428, zMapFloatingDetails);
            mapJewelA3.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelA3.transform.eulerAngles = new Vector3(0, 0, -10);
            mapJewelA3.RotateImages(90f);
            animatedObjects.Add(mapJewelA3.transform);

            MagicStone mapJewelB1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelB1.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1712, 316, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapJewelB1.Init(this.mapName, "yellowstone", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelB1.transform.eulerAngles = new Vector3(0, 0, -10);
            mapJewelB1.RotateImages(90f);
            // Jewels B1 to B5 are numbers 1 to 5 of the map02 secret sequence.
            stones.Add(mapJewelB1.transform);
            animatedObjects.Add(mapJewelB1.transform);

            MagicStone mapJewelB2 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelB2.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1656, 358, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapJewelB2.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelB2.RotateImages(90f);
            stones.Add(mapJewelB2.transform);
            animatedObjects.Add(mapJewelB2.transform);

            MagicStone mapJewelB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1531f, 280, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapJewelB3.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelB3.RotateImages(90f);
            stones.Add(mapJewelB3.transform);
            animatedObjects.Add(mapJewelB3.transform);

            MagicStone mapJewelB4 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelB4.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1716, kXCorrectionFactor, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapJewelB4.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelB4.RotateImages(90f);
            stones.Add(mapJewelB4.transform);
            animatedObjects.Add(mapJewelB4.transform);

            MagicStone mapJewelB5 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelB5.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1802, 326, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapJewelB5.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelB5.RotateImages(90f);
            stones.Add(mapJewelB5.transform);
            animatedObjects.Add(mapJewelB5.transform);

            MagicStone mapJewelC1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelC1.transform.localPosition = new Vector3(2200f, 3461f, zMapFloatingDetails);
            mapJewelC1.Init(this.mapName, "yellowstone", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelC1.RotateImages(90f);
            mapJewelC1.transform.eulerAngles = new Vector3(0, 0, -10);
            animatedObjects.Add(mapJewelC1.transform);

            MagicStone mapJewelC2 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelC2.transform.localPosition = new Vector3(2285f, 3516f, zMapFloatingDetails);
            mapJewelC2.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelC2.RotateImages(90f);
            animatedObjects.Add(mapJewelC2.transform);

            MagicStone mapJewelC3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelC3.transform.localPosition = new Vector3(2139f, 3513f, zMapFloatingDetails);
            mapJewelC3.Init(this.mapName, "yellowstone_small", "map_stone_yellow_a", this.transform, true, false, true);
            mapJewelC3.RotateImages(90f);
            mapJewelC3.transform.eulerAngles = new Vector3(0, 0, -10);
            animatedObjects.Add(mapJewelC3.transform);

            MagicStone orangestone1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            orangestone1.transform.localPosition = new Vector3(125f, 2267f, zMapFloatingDetails);
            orangestone1.Init(this.mapName, "orangestone", "map_stone_orange", this.transform, true, false, true);
            orangestone1.RotateGlow(90f);
            animatedObjects.Add(orangestone1.transform);

            MagicStone orangestone2 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            orangestone2.transform.localPosition = new Vector3(2941f, 2783f, zMapFloatingDetails);
            orangestone2.Init(this.mapName, "orangestone", "map_stone_orange", this.transform, true, false, true);
            orangestone2.RotateGlow(90f);
            animatedObjects.Add(orangestone2.transform);

            MagicStone mapJewelD1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelD1.transform.localPosition = new Vector3(2850f, 2556f, zMapFloatingDetails);
            mapJewelD1.Init(this.mapName, "orangestone_small", "map_stone_orange", this.transform, true, false, true);
            mapJewelD1.RotateImages(90f);
            animatedObjects.Add(mapJewelD1.transform);

            MagicStone mapJewelD2 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelD2.transform.localPosition = new Vector3(3045f, 2563f, zMapFloatingDetails);
            mapJewelD2.Init(this.mapName, "orangestone_small", "map_stone_orange", this.transform, true, false, true);
            mapJewelD2.RotateImages(90f);
            animatedObjects.Add(mapJewelD2.transform);

            mapJewelD2.transform.eulerAngles = new Vector3(0, 0, -10);

            MagicStone mapJewelE1 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapJewelE1.transform.localPosition = new Vector3(781f, 1988f, zMapFloatingDetails);
            mapJewelE1.Init(this.mapName, "orangestone_small", "map_stone_orange", this.transform, true, false, true);
            mapJewelE1.RotateImages(90f);
            animatedObjects.Add(mapJewelE1.transform);
        }
        else if (mapName.Equals("map03"))
        {

            atmosphericParticles = Rain.Init(this);
            animatedObjects.Add(atmosphericParticles.transform);

            if (transform.Find("map03_portal") == null)
            {
                Transform map03Portal = CacheManager.GetThis().GetFromCache("map03_portal", "particles").transform;
                map03Portal.parent = this.transform;
                map03Portal.position = new Vector3(1930, 2600, zMapDetails);
            }

            if (transform.Find("star_glow") == null)
            {
                Transform map03Glow = CacheManager.GetThis().GetFromCache("star_glow", "Map").transform;
                map03Glow.parent = this.transform;
                map03Glow.position = new Vector3(1946, 2023.79f, zMapDetails);
            }

            MagicStone mapObjectsCityB3 = null;
            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(744, 720, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_01", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-18));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(854, 780, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_01", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-18));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1116, 780, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_01", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-18));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1232, 720, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_01", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-18));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(804, 506, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1161, 506, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1040, 438, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(914, 410, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1810, 574, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1560, 632, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_05", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);


            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(96, 300, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_06", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(159, 360, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_06", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-10));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(436, 590, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_06", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1220, 294, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_06", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);


            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(80, 988, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_03", null, this.transform, false, false, false);
            // These five buildings, in creation order, are numbers 1 to 5 of the map03 secret
            // sequence.
            stones.Add(mapObjectsCityB3.transform);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(238, 1072, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_03", null, this.transform, false, false, false);
            stones.Add(mapObjectsCityB3.transform);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(270, 982, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-12));
            stones.Add(mapObjectsCityB3.transform);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(340, 1074, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            stones.Add(mapObjectsCityB3.transform);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(322, 864, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-12));
            stones.Add(mapObjectsCityB3.transform);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(415, 815, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(588, 1180, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_03", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(750, 1140, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_03", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(850, 1180, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1112, 1112, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1248, 1068, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_04", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-12));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1520, 1174, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_04", null, this.transform, false, false, false);
            mapObjectsCityB3.AddShadow(Utils.GetThis().CorrectValue(-12));
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(1449, 1019, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_04", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

            mapObjectsCityB3 = CacheManager.GetThis().GetFromCache("magic_stone", "Map").GetComponent<MagicStone>();
            mapObjectsCityB3.transform.localPosition = Utils.GetThis().CorrectPosition(new Vector3(534, 994, zMapDetails)) +
            new Vector3(xIni, yIni, 0);
            mapObjectsCityB3.Init(this.mapName, "building_02", null, this.transform, false, false, false);
            animatedObjects.Add(mapObjectsCityB3.transform);

        }

        // Turns on each stone's collider and adds a touch listener. element is declared inside the
        // loop, so each listener gets its own stone.
        for (int i = 0; i < stones.Count; i++)
        {
            Transform element = stones[i];
            if (element.GetComponent<MagicStone>() != null)
            {
                element.GetComponent<MagicStone>().SetColliderEnabled(true);
            }
            if (element.GetComponent<TempleRed>() != null)
            {
                element.GetComponent<TempleRed>().SetColliderEnabled(true);
            }
            InputManager.GetThis().AddTouchListener(element.gameObject, (bool touch, Vector2 pos) => TouchStone(touch, element));
        }
    }

    /// <summary>
    /// Darkens the map03 scene during thunder and restores it afterwards: the background and named
    /// children play the to_black or to_normal animation, and the witch and other children are
    /// tinted to 0.1255 grey or white over Rain.rainThunderFadeInDuration. It needs the
    /// map03_background object under MapScene.
    /// </summary>
    public void IsThundering(bool thundering)
    {
        Color finishColor;
       
        string animationName;
        if(thundering)
        {
            animationName = "to_black";
            finishColor = new Color(0.1255f, 0.1255f, 0.1255f);
        }
        else
        {
            animationName ="to_normal";
            finishColor = new Color(1f, 1f, 1f);
        }

        mapScene.transform.Find("map03_background").GetComponent<Animator>().Play(animationName);

        StartCoroutine(TintTo.GetThis().Run(witch.transform, Rain.rainThunderFadeInDuration, finishColor, true, true));

        foreach (Transform child in this.transform)
        {
            switch(child.name)
            {
                case "City":
                    if(thundering)
                    {
                        child.GetComponent<City>().IsThundering(true);
                    }else
                    {
                        child.GetComponent<City>().IsThundering(false);
                    }
                    break;
                case "shop_sign":
                    child.GetComponent<Animator>().Play(animationName);
                    break;
                case "magic_stone":
                    child.GetComponent<Animator>().Play(animationName);
                    break;
                case "manuel_map":
                    child.GetComponent<Animator>().Play(animationName);
                    break;
                case "tower_button":
                    child.GetComponent<Animator>().Play(animationName);
                    break;
                case "map03_tiles":
                    foreach(Transform tChild in child)
                    {
                        tChild.GetComponent<Animator>().Play(animationName);
                    }
                    break;
                default:
                    StartCoroutine(TintTo.GetThis().Run(child, Rain.rainThunderFadeInDuration, finishColor, true, true));
                    break;
            }
        }     
    }

    /// <summary>
    /// Counts stones touched in sequence to open the secret bonus stage once per map. Touches
    /// within 0.1 s of a counted one are ignored. A correct next stone adds one, and any other
    /// stone resets to 0, even stone 1: touching 1, 2, 1 leaves the count at 0. At the map's step
    /// count the stage "&lt;map&gt;_secretBonus" is loaded.
    /// </summary>
    void CheckSecretBonus(int stone)
    {
        if (actualTimeBetweenTouch > 0)
        {
            return;
        }
        actualTimeBetweenTouch = waitTimeBetweenTouch;
        
        if (PlayerData.GetThis().currentMap.Equals("map01"))
        {
            if (!PlayerData.GetThis().secretBonusMap01Played)
            {
                if (stone == secretBonusStep + 1)
                {
                    secretBonusStep++;
                }
                else
                {
                    secretBonusStep = 0;
                }
                if (secretBonusStep == secretBonusStepsMap01)
                {
                    secretBonusStep = 0;
                    PlayerData.GetThis().currentCityStage = PlayerData.GetThis().currentMap + "_secretBonus";
                    SceneManager.GetThis().ChangeLayer("RunSecretBonusStage");
                }
            }
        }
        else if (PlayerData.GetThis().currentMap.Equals("map02"))
        {
            if (!PlayerData.GetThis().secretBonusMap02Played)
            {
                if (stone == secretBonusStep + 1)
                {
                    secretBonusStep++;
                }
                else
                {
                    secretBonusStep = 0;
                }
                if (secretBonusStep == secretBonusStepsMap02)
                {
                    secretBonusStep = 0;
                    PlayerData.GetThis().currentCityStage = PlayerData.GetThis().currentMap + "_secretBonus";
                    SceneManager.GetThis().ChangeLayer("RunSecretBonusStage");
                }
            }
        }
        else if (PlayerData.GetThis().currentMap.Equals("map03"))
        {
            if (!PlayerData.GetThis().secretBonusMap03Played)
            {
                if (stone == secretBonusStep + 1)
                {
                    secretBonusStep++;
                }
                else
                {
                    secretBonusStep = 0;
                }
                if (secretBonusStep == secretBonusStepsMap03)
                {
                    secretBonusStep = 0;
                    PlayerData.GetThis().currentCityStage = PlayerData.GetThis().currentMap + "_secretBonus";
                    SceneManager.GetThis().ChangeLayer("RunSecretBonusStage");
                }
            }
        }
    }

    /// <summary>
    /// Each frame: runs down the stone debounce, makes the camera follow a walking witch and
    /// advances her, refreshes the arrows and the browse timeout, and checks the next batch of
    /// animators.
    /// </summary>
    private void Update()
    {
        if (actualTimeBetweenTouch >= 0.0f)
        {
            actualTimeBetweenTouch -= Time.deltaTime;
        }

        // While she walks, the camera snaps to the witch every frame through ScrollToPoint, which
        // also keeps input off during the walk.
        if (status == MapScene.Status.WitchWalking || (witch != null && witch.status == WitchMap.Status.Walking))
        {
            StartCoroutine(ScrollToPoint(witch.transform.position, 0f));
            witch.Move();
        }

        UpdateArrows();
        StartCoroutine(UpdateAllCitysArrow());
        UpdateAnimations();
    }

}
