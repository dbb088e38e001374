/*
 * Runs a scripted boss encounter whose steps come from a JSON file loaded from Resources.
 * InitWithStage builds the scene, the balloons and the input listeners, and wraps every dialogue
 * and option string into per-type queues in all_texts. NextSequenceStep then walks sequenceArray
 * one item at a time. Each step's coroutine either calls NextSequenceStep itself when its
 * animation ends, or calls NotBusy so that the next release in Touch advances it; isBusy,
 * isQuestion and status decide which input is accepted. The sequence ends in BossComplete once
 * currentStep reaches the item count, or in BossFailedDidFinish when isBossFightFailed is set.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class BossLayer : GameLayer
{
    /// <summary>
    /// Clips are public fields assigned on the component and played through AudioManager on the
    /// "SFX" channel. SFX_pokeball_aura and SFX_pokeball_start are started as looped sounds, so
    /// each play of them has to be matched by a StopLoopedSound call.
    /// </summary>
    public AudioClip SFX_pokeball_aura;
    public AudioClip SFX_pokeball_open;
    public AudioClip SFX_pokeball_finish;
    public AudioClip SFX_pokeball_start;
    public AudioClip SFX_bossApearDisapear;
    public AudioClip SFX_hit_special;
    public AudioClip SFX_menu_dialogue;
    public AudioClip SFX_menu_dialogue_ok;
    public AudioClip SFX_menu_dialogue_fail;
    public AudioClip SFX_hit_low;
    public AudioClip SFX_pokeball_appear;
    public AudioClip SFX_map_city_unlock;

    /// <summary>
    /// Width used to push the face card fully off screen. On the left side a hide goes to -680 -
    /// 285 = -965 and then to -680 - 570 = -1250.
    /// </summary>
    float faceWitdth = 570f;
    /// <summary>
    /// Total time of a face slide. It is split into a first third (0.06 s) and the remaining two
    /// thirds (0.12 s); it is also the plain wait used when nothing has to move.
    /// </summary>
    float faceMovementDuration = 0.18f;

    /// <summary>
    /// Local z for the final image placed by ManuelGoodEnding.
    /// </summary>
    float zManuelGoodEnding = -365f;

    /// <summary>
    /// Indexed as rays[number - 1] by DoRayAnimation with numbers 1 to 3, so it needs at least
    /// three sprites.
    /// </summary>
    public Sprite[] rays;
    public Sprite[] balloonsSelected;
    public Sprite[] balloons;
    public Sprite pokemon2;
    /// <summary>
    /// Set only when the boss data's WarlockShown is not "None". WarlockEntry, WarlockExit and
    /// WarlockTeleport dereference it, so sequences that use those steps need a warlock.
    /// </summary>
    public Warlock warlock;

    /// <summary>
    /// Index of the next sequenceArray item. NextSequenceStep increments it before running the
    /// item, and a retry can reset it from ReturnSequenceItemForQuestionN.
    /// </summary>
    public int currentStep;

    private Menu menu;
    private Transform pokemon;
    /// <summary>
    /// When true, AddHeart stops rescheduling itself after its current heart.
    /// </summary>
    private bool stop;
    private GameObject sister;

    /// <summary>
    /// Gates the treasure and warlock-ball phase. WarlockBallOpen acts only in
    /// bossWaitingForWarlockPickup, and the WarlockBall pulse loop runs until this returns to
    /// bossNone.
    /// </summary>
    private BossStatus status;
    private Transform face;

    /// <summary>
    /// Question count stored when the fight fails. GameStartDidFinish and
    /// BossEntryWithPreviousState use it to pick where a retry resumes.
    /// </summary>
    private int lastQuestionAnswered;
    private float idle_times;
    private string warlockShown;
    private int bossNumber;
    /// <summary>
    /// While true, a release outside a question does nothing. Steps that wait for the player clear
    /// it through NotBusy, and NextSequenceStep sets it again.
    /// </summary>
    private bool isBusy;
    private Hashtable bossDictionary;
    private bool isQuestion;
    private bool isBossFightFailed;
    /// <summary>
    /// Starts true and is cleared by any wrong answer. BossCompleteDidFinish reads it to award a
    /// gold or a bronze medal.
    /// </summary>
    private bool isBossPerfect;
    /// <summary>
    /// Correct option of the current question: 1 is up, 2 is middle and 3 is down, matching
    /// currentOptionSelected.
    /// </summary>
    private int correctQuestion;
    private Animator sisterAnimator;
    /// <summary>
    /// Ordered list of Hashtables. Each has a "Type" and per-type keys such as Value, Correct,
    /// Face, MinValue and MaxValue.
    /// </summary>
    private ArrayList sequenceArray;
    /// <summary>
    /// Counts the Question steps reached so far; BossFailedDidFinish copies it into
    /// lastQuestionAnswered.
    /// </summary>
    private int currentQuestion;
    /// <summary>
    /// 0 until a choice is made, then 1, 2 or 3 for the up, middle or down balloon.
    /// </summary>
    private int currentOptionSelected;
    /// <summary>
    /// Tracks whether the shared face card sits on screen on the left or the right side. Show and
    /// Hide use these flags to choose between sliding the card and just waiting.
    /// </summary>
    private bool isLeftFaceShowed;
    private bool isRightFaceShowed;

    /// <summary>
    /// Once set by ManuelGoodEnding, the next release in Touch saves and leaves to the main menu,
    /// before any isBusy check.
    /// </summary>
    bool waitingForManuelFinalTouch;
    /// <summary>
    /// Target that WarlockTeleport moves the WarlocSlotA slot to.
    /// </summary>
    Vector3 warlockPosition;

    /// <summary>
    /// The up, middle and down balloons are the clickable answer buttons. bossBalloon and
    /// witchBalloon only display text and have their colliders deactivated.
    /// </summary>
    private Balloon upBalloon;
    private Balloon middleBalloon;
    private Balloon downBalloon;
    private Balloon witchBalloon;
    private Balloon bossBalloon;

    /// <summary>
    /// Maps a step type to an ArrayList used as a FIFO queue of wrapped strings. Each Question item
    /// adds three entries, one per option, in up, middle, down order.
    /// </summary>
    private Hashtable all_texts;

    /// <summary>
    /// Intentionally empty; this layer registers its listeners in InitWithStage.
    /// </summary>
    protected override void AddInputs() { }

    public override void InitShooter() { }

#region init

    protected override void setupUI()
    {
        gameUIA = null;
        gameUIB = null;

        if (gameUIA != null)
        {
            DelayDestroy.Run(gameUIA.gameObject, 0f);
        }

        // Uses gamePlayerDataA, so SetupGamePlayerData must have run first, as it does in
        // InitWithStage.
        gameUIA = GameUI.InitInNode(transform, gamePlayerDataA);
        UpdateSodaBottles();
        updateAndShowGoldCounters();
    }

    protected override void SetupGamePlayerData()
    {
        // Uses 5 bottles in FullUnlock mode, otherwise the configured initial count.
        int bottlesForInit = (PlayerData.mode == PlayerData.Mode.FullUnlock ? 5 : Config.GetThis().IntWithDictionary("Quantities", "InitialSodaBottles"));
        // InitWithStage sets noWarlocks to true before calling this, so the boss layer always
        // starts with 0 bottles.
        if (noWarlocks) { bottlesForInit=0; }
        gamePlayerDataA = new GamePlayerData();
        gamePlayerDataA.InitWithGold(PlayerData.GetThis().gold, bottlesForInit, spellbookSodabar);
    }

    /// <summary>
    /// Builds the whole encounter from the data file named by boss: the background, weather, witch,
    /// optional warlock, sister, balloons and text queues. Finally it bumps all_loaded so that the
    /// AllItsReady coroutine started earlier can continue.
    /// </summary>
    public override void InitWithStage(string boss)
    {
        // The "Layer" tag matches the tag the answer Menu is created with below.
        InputManager.actualTag = "Layer";
        screenCollider = CacheManager.GetThis().GetFromCache("screen_collider", "objects").transform;
        screenCollider.parent = transform;
        // The full-screen collider sits at z -500 and stays inactive until startWaitingForTouch.
        // While it is inactive, taps on empty screen do not reach Touch.
        PositionUtilities.SetZ(screenCollider, -500f, true);
        screenCollider.gameObject.SetActive(false);

        // With totalToLoad at 1, the single all_loaded++ at the end of this method is what
        // releases AllItsReady.
        totalToLoad = 1;
        all_loaded = 0;
        GameLayer.gameLayer = this;

        noWarlocks = true;

        // If the resource is missing, Resources.Load returns null, the as cast yields null, and
        // reading .text throws.
        bossDictionary = MJsonTools.hashtableFromJson((Resources.Load("data/bosses/" + boss, typeof (TextAsset)) as TextAsset).text);

        // BossNumber becomes part of every string key, such as "Boss2_BossText3".
        bossNumber = bossDictionary.GetInt("BossNumber", 0);

        sequenceArray = bossDictionary.GetKey<ArrayList>("Sequence");

        warlockPosition = new Vector3(-486.6714f, 289.2383f, 0f);

        SetupGamePlayerData();
        setupUI();

        // Pressing the ball calls WarlockBallOpen, which does nothing until status is
        // bossWaitingForWarlockPickup.
        pokemon = transform.Find("pokemon");

        InputManager.GetThis().AddTouchListener(pokemon.gameObject, delegate (bool touch, Vector2 pos) {
            StartCoroutine(WarlockBallOpen(touch));
        });

        pokemon.gameObject.SetActive(false);

        gameUIA.HideGameUI();

        treasureLayer = TreasureLayer.GetThis();
        treasureLayer.transform.parent = transform;
        face = transform.Find("face");

        treasureLayer.Init(0, 0, 100, gameObject);

        // Starting busy means that taps are ignored until the first step that waits for input
        // calls NotBusy.
        isBusy = true;
        isQuestion = false;
        isBossFightFailed = false;
        isBossPerfect = true;
        isLeftFaceShowed = false;
        isRightFaceShowed = false;
        currentStep = 0;
        correctQuestion = 0;
        currentQuestion = 0;
        currentOptionSelected = 0;

        // The string "None" means no warlock is created, and BossCompleteDidFinish then goes to
        // the map scene.
        warlockShown = bossDictionary.GetKey<string>("WarlockShown");

        waitingForManuelFinalTouch = false;
        
        string backgroundName = bossDictionary.GetKey<string>("Background");
        GameObject backgroundGO = Instantiate(Resources.Load("images/Game/Background/" + backgroundName) as GameObject, new Vector3(0f, 0f, 90f), Quaternion.identity);
        
        background = backgroundGO.transform;
        background.transform.parent = transform;

        string bgParticleEffect = bossDictionary.GetKey<string>("Particles");
        // Unknown or absent effect names add nothing. Each effect object is renamed
        // backgroundParticles and parented to this layer. The storm variants also create the white
        // screen and repeat DoRandomLightning every 5 or 3.5 seconds, starting immediately.
        if (bgParticleEffect != null)
        {
            switch (bgParticleEffect)
            {
                default:
                break;

                case "rain":
                    GameObject rain = CacheManager.GetThis().GetFromCache("ingame_rain", "particles");
                    rain.name = "backgroundParticles";
                    rain.transform.position = new Vector3(0f, 540f, transform.position.z - 13f);
                    rain.GetComponent<ParticleSystem>().Play();
                    rain.transform.parent = transform;
                    break;

                case "snow":
                    GameObject snow = CacheManager.GetThis().GetFromCache("ingame_snow", "particles");
                    snow.name = "backgroundParticles";
                    snow.transform.position = new Vector3(0f, 540f, transform.position.z - 13f);
                    snow.GetComponent<ParticleSystem>().Play();
                    snow.transform.parent = transform;
                    break;

                case "pollen":
                    GameObject pollen = CacheManager.GetThis().GetFromCache("ingame_pollen", "particles");
                    pollen.name = "backgroundParticles";
                    pollen.transform.position = new Vector3(0f, 0f, transform.position.z - 13f);
                    pollen.GetComponent<ParticleSystem>().Play();
                    pollen.transform.parent = transform;
                    break;

                case "sun1":
                    GameObject sun1 = CacheManager.GetThis().GetFromCache("sun_layer", "objects");
                    sun1.name = "backgroundParticles";
                    sun1.GetComponent<SunLayer>().Init(1);
                    sun1.transform.parent = transform;
                    break;

                case "sun2":
                    GameObject sun2 = CacheManager.GetThis().GetFromCache("sun_layer", "objects");
                    sun2.name = "backgroundParticles";
                    sun2.GetComponent<SunLayer>().Init(2);
                    sun2.transform.parent = transform;
                    break;

                case "sun3":
                    GameObject sun3 = CacheManager.GetThis().GetFromCache("sun_layer", "objects");
                    sun3.name = "backgroundParticles";
                    sun3.GetComponent<SunLayer>().Init(3);
                    sun3.transform.parent = transform;
                    break;

                case "storm":
                    GameObject rainStorm = CacheManager.GetThis().GetFromCache("ingame_rain_storm", "particles");
                    rainStorm.name = "backgroundParticles";
                    rainStorm.transform.parent = transform;
                    rainStorm.transform.position = new Vector3(0f, 540f, transform.position.z - 13f);
                    rainStorm.GetComponent<ParticleSystem>().Play();
                    CreateWhiteScreen();
                    InvokeRepeating("DoRandomLightning", 0f, 5f);
                    break;

                case "storm2":
                    GameObject storm2 = CacheManager.GetThis().GetFromCache("ingame_rain_storm", "particles");
                    storm2.name = "backgroundParticles";
                    storm2.transform.parent = transform;
                    storm2.transform.position = new Vector3(0f, 540f, transform.position.z - 13f);
                    storm2.GetComponent<ParticleSystem>().Play();
                    CreateWhiteScreen();
                    InvokeRepeating("DoRandomLightning", 0f, 3.5f);
                    break;
            }
        }

        SetupDressAndSpellbooks();
        SetupWitch();

        PositionUtilities.SetZ(witch.transform, 0f, true);

        // The warlock is parented under WarlocSlotA one unit toward the camera, mirrored with an x
        // scale of -1 and made unclickable. It stays hidden until WarlockEntry or WarlockTeleport
        // activates it.
        if (warlockShown != "None")
        {
            warlock = Warlock.WarlockForName(warlockShown);
            warlock.name = "Warlock";
            warlock.transform.parent = transform.Find("WarlocSlotA");
            warlock.transform.localPosition = Vector3.back;
            warlock.transform.localScale = new Vector3(-1, 1, 1);
            InputManager.GetThis().SetEnabled(transform.Find("WarlocSlotA/Warlock").gameObject, false);
            warlock.gameObject.SetActive(false);
        }

        // An unlisted SisterImage leaves sister null, and the Find call just below then throws.
        // Laziness and Lust also start a floating coroutine on the sister sprite and its shadow.
        switch (bossDictionary.GetKey<string>("SisterImage"))
        {
            case "Gluttony":
                sister =  CacheManager.GetThis().GetFromCache("SisterGluttony", "sisters");
                break;

            case "Laziness":
                sister =  CacheManager.GetThis().GetFromCache("SisterLaziness", "sisters");
                StartCoroutine(Floating.GetThis().Run(sister.transform.Find("sister"), sister.transform.Find("enemy_shadow"), 0.1f, 15f, 60f, 0.25f));
                break;

            case "Lust":
                sister =  CacheManager.GetThis().GetFromCache("SisterLust", "sisters");
                StartCoroutine(Floating.GetThis().Run(sister.transform.Find("sister"), sister.transform.Find("enemy_shadow"), 0.2f, 15f, 10f, 0.25f));
                break;

            case "Greed":
                sister =  CacheManager.GetThis().GetFromCache("SisterGreed", "sisters");
                break;

            case "Pride":
                sister =  CacheManager.GetThis().GetFromCache("SisterPride", "sisters");
                break;

            case "Wrath":
                sister =  CacheManager.GetThis().GetFromCache("SisterWrath", "sisters");
                break;

            case "Envy":
                sister =  CacheManager.GetThis().GetFromCache("SisterEnvy", "sisters");
                break;

            case "Manuel":
                sister =  CacheManager.GetThis().GetFromCache("SisterManuel", "sisters");
                break;
        }

        sisterAnimator = sister.transform.Find("sister").GetComponent<Animator>();

        // Each answer balloon is reachable two ways. The MenuButton callback calls Touch(false,
        // dir), acting like a release. The touch listener added later passes the real press state.
        upBalloon = Balloon.CreateBalloon(Balloon.Type.Up, false, string.Empty);
        upBalloon.Hide(true);
        upBalloon.name = "upBalloon";
        upBalloon.transform.parent = transform;

        upBalloon.transform.GetComponent<MenuButton>().Init(() =>
        {
            Touch(false, "up");
        });

        middleBalloon = Balloon.CreateBalloon(Balloon.Type.Middle, false, string.Empty);
        middleBalloon.Hide(true);
        middleBalloon.name = "middleBalloon";
        middleBalloon.transform.parent = transform;

        middleBalloon.transform.GetComponent<MenuButton>().Init(() =>
        {
            Touch(false, "middle");
        });

        downBalloon = Balloon.CreateBalloon(Balloon.Type.Down, false, string.Empty);
        downBalloon.Hide(true);
        downBalloon.name = "downBalloon";
        downBalloon.transform.parent = transform;

        downBalloon.transform.GetComponent<MenuButton>().Init(() =>
        {
            Touch(false, "down");
        });

        // A 1 by 3 menu holds the answer balloons in rows 0 to 2. It stays disabled until
        // ActiveQuestionMode.
        menu = Menu.Init(gameObject, 1, 3, "Layer");
        menu.Add(upBalloon, 0, 0);
        menu.Add(middleBalloon, 0, 1);
        menu.Add(downBalloon, 0, 2);
        menu.SetEnabled(false);

        bossBalloon = Balloon.CreateBalloon(Balloon.Type.Down, false, string.Empty);
        bossBalloon.DeactivateCollider();
        bossBalloon.Hide(true);
        bossBalloon.name = "bossBalloon";
        bossBalloon.transform.parent = transform;

        witchBalloon = Balloon.CreateBalloon(Balloon.Type.Up, false, string.Empty);
        witchBalloon.DeactivateCollider();
        witchBalloon.Hide(true);
        witchBalloon.name = "witchBalloon";
        witchBalloon.transform.parent = transform;

        // AllItsReady runs to its first yield right away: it loads the music, sees all_loaded 0
        // below totalToLoad 1, and waits. It resumes on a later frame after this method has
        // finished.
        StartCoroutine(AllItsReady());

        all_texts = new Hashtable();

        // Builds string keys from BossNumber, the type and Value. With BossNumber 2, a BossText
        // item with Value 3 reads "Boss2_BossText3", and a Question item with Value 1 reads
        // "Boss2_Question1_Option1" through "_Option3". All strings are wrapped to the balloon
        // width. Other step types queue nothing.
        foreach (Hashtable item in sequenceArray)
        {
            string type2 = item.GetKey<string>("Type");
            int value = item.GetInt("Value", 0);

            switch (type2)
            {
                case "BossText" :
                case "WitchText" :
                case "WarlockText" :
                    if (all_texts[type2] == null) { all_texts[type2] = new ArrayList(); }
                    (all_texts[type2] as ArrayList).Add(TextUtilities.WrapText(Balloon.maxTextWidth, middleBalloon.textMesh, StringResources.GetThis().GetString("Boss" + bossNumber + "_" + type2 + value, "")));
                break;

                case "Question" :
                    if (all_texts[type2] == null) { all_texts[type2] = new ArrayList(); }
                    (all_texts[type2] as ArrayList).Add(TextUtilities.WrapText(Balloon.maxTextWidth, middleBalloon.textMesh, StringResources.GetThis().GetString("Boss" + bossNumber + "_" + type2 + value + "_Option1", "")));
                    (all_texts[type2] as ArrayList).Add(TextUtilities.WrapText(Balloon.maxTextWidth, middleBalloon.textMesh, StringResources.GetThis().GetString("Boss" + bossNumber + "_" + type2 + value + "_Option2", "")));
                    (all_texts[type2] as ArrayList).Add(TextUtilities.WrapText(Balloon.maxTextWidth, middleBalloon.textMesh, StringResources.GetThis().GetString("Boss" + bossNumber + "_" + type2 + value + "_Option3", "")));
                break;
            }
        }

        // A press only reaches WarlockBallOpen; the choice is made on release.
        InputManager.GetThis().AddTouchListener(upBalloon.gameObject, delegate (bool touch, Vector2 pos) {
            Touch(touch, "up");
        });

        InputManager.GetThis().AddTouchListener(downBalloon.gameObject, delegate (bool touch, Vector2 pos) {
            Touch(touch, "down");
        });

        InputManager.GetThis().AddTouchListener(middleBalloon.gameObject, delegate (bool touch, Vector2 pos) {
            Touch(touch, "middle");
        });

        // The shoot button passes no choice, so during a question it does nothing. Outside
        // questions it advances the dialogue like a screen tap.
        InputManager.GetThis().AddButtonListener(gameObject, delegate (bool press) {
            Touch(press);
        }, InputButtonListener.ButtonType.Shoot);

        InputManager.GetThis().AddTouchListener(screenCollider.gameObject, delegate (bool touch, Vector2 pos) {
            Touch(touch);
        });

        InputManager.GetThis().AddButtonListener(gameObject, delegate (bool press) {
            TreasureLayer.GetThis().PickCoin(press);
        }, InputButtonListener.ButtonType.PickCoinsGems);

        status = BossStatus.bossNone;

        messageGameStart = MessageGameStart.EventGameStartBoss(StringResources.GetThis().GetString(bossDictionary.GetKey<string>("SisterImage") + "_name", ""));

        sister.name = "sister";
        sister.transform.parent = transform;
        // The sister is placed at a fixed local position and faded to alpha 0 at once. It stays
        // invisible until DoIdleAnimation tints it white during the entry.
        sister.transform.localPosition = new Vector3(735f, 65f, -2f);

        StartCoroutine(FadeTo.GetThis().Run(sister.transform, 0f, 0f));

        all_loaded++;
    }

    /// <summary>
    /// On a normal start this shows the black transition with the StartBossFight name and starts
    /// the music after 0.15 s. When the previous run ended in BossFailed, it plays the track
    /// through the looping SFX channel and starts the fight directly.
    /// </summary>
    protected override IEnumerator AllItsReady()
    {
        AudioClip backgroundMusic = Instantiate(Resources.Load("Sounds/OST/" + bossDictionary.GetKey<string>("BackgroundMusic"))) as AudioClip;

        while (all_loaded < totalToLoad)
        {
            yield return null;
        }
        if (PlayerData.GetThis().endGameStatus != GameStatus.BossFailed)
        {
            LoadingScreen.ShowBlackScreenInNode(true, gameObject, "StartBossFight", 0.150f);
            yield return new WaitForSeconds(0.150f);
            AudioManager.PlayMusic(backgroundMusic, "Music", false);
        }
        else
        {
            AudioManager.PlaySound(backgroundMusic, true, "SFX");
            StartCoroutine(StartBossFight());
        }
    }

    /// <summary>
    /// Invoked by name through InvokeRepeating, so renaming it stops the lightning.
    /// </summary>
    void DoRandomLightning()
    {
        StartCoroutine(DoRandomLightningIE());
    }

    IEnumerator DoRandomLightningIE()
    {
        // Random.Range(0, 100) returns 0 to 99, so values 0 to 49 give a 50% chance per call. A
        // strike is three flashes lasting 0.1 × 5 + 0.3 = 0.8 s, followed by thunder.
        int rnd = Random.Range(0, 100);
        if (rnd < 50)
        {
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.1f, 1f));
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.1f, 0f));
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.1f, 1f));
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.1f, 0f));
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.1f, 1f));
            yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.3f, 0f));
            AudioManager.PlaySound(SFX_thunder, false, "SFX");
        }
    }

    #endregion

    IEnumerator StartBossFight()
    {
        // La decimos al speaker que empiece a hablar
        messageGameStart.StartEvent();
        // Despues de 2s compueba si el speaker ha dicho todo. 
        // El speaker lo notifica con el metodo GameStartDidFinish.
        yield return new WaitForSeconds(2f);
        BossFightStart();
    }

    /// <summary>
    /// Resolves a question. It locks input, highlights the chosen balloon, always reveals the
    /// correct option with a particle burst, and on a mismatch plays the fail sound, shakes the
    /// screen and marks the chosen balloon bad. A wrong answer does not stop the fight; it only
    /// clears isBossPerfect. For example, with correctQuestion 2 and "down" chosen, middle shows
    /// good, down shows bad and the medal becomes bronze. After 0.5 s it advances.
    /// </summary>
    IEnumerator ChooseAnswer(string choosed)
    {
        isBusy = true;
        isQuestion = false;
        menu.SetEnabled(false);

        // Grey used for the options that were not picked; the picked one turns black.
        Color labelColor = new Color(0.49f, 0.49f, 0.49f, 1f);
        upBalloon.SetBackground(false);
        middleBalloon.SetBackground(false);
        downBalloon.SetBackground(false);

        if (choosed != null)
        {
            switch (choosed)
            {
                case "up":
                    currentOptionSelected = 1;
                    upBalloon.SetBackground(true);
                    upBalloon.SetColor(Color.black);
                    middleBalloon.SetColor(labelColor);
                    downBalloon.SetColor(labelColor);
                break;

                case "middle":
                    currentOptionSelected = 2;
                    middleBalloon.SetBackground(true);
                    middleBalloon.SetColor(Color.black);
                    upBalloon.SetColor(labelColor);
                    downBalloon.SetColor(labelColor);
                break;

                case "down":
                    currentOptionSelected = 3;
                    downBalloon.SetBackground(true);
                    downBalloon.SetColor(Color.black);
                    upBalloon.SetColor(labelColor);
                    middleBalloon.SetColor(labelColor);
                break;
            }
        }

        GameObject particle = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
        {
            // The particle is placed 22 units in front of the answer_good marker of the correct
            // balloon, found by its child path.
            switch (correctQuestion)
            {
                case 1 :
                    upBalloon.ShowAnswerGood();
                    Vector3 positionParticles = transform.Find("upBalloon/button/answer_good").position;
                    particle.transform.position = new Vector3(positionParticles.x, positionParticles.y, positionParticles.z - 22);
                break;

                case 2 :
                    middleBalloon.ShowAnswerGood();
                    positionParticles = transform.Find("middleBalloon/button/answer_good").position;
                    particle.transform.position = new Vector3(positionParticles.x, positionParticles.y, positionParticles.z - 22);
                break;

                case 3 :
                    downBalloon.ShowAnswerGood();
                    positionParticles = transform.Find("downBalloon/button/answer_good").position;
                    particle.transform.position = new Vector3(positionParticles.x, positionParticles.y, positionParticles.z - 22);
                break;
            }

            particle.GetComponent<ParticleSystem>().Play();

            DelayDestroy.Run(particle, 2);

            if (correctQuestion == currentOptionSelected)
            {
                AudioManager.PlaySound(SFX_menu_dialogue_ok, false, "SFX");
                particle.GetComponent<ParticleSystem>().Play();
                DelayDestroy.Run(particle.gameObject, 0f);
            }
            else
            {
                AudioManager.PlaySound(SFX_menu_dialogue_fail, false, "SFX");
                StartCoroutine(ShakeScreen());
                isBossPerfect = false;
                switch (currentOptionSelected)
                {
                    case 1 :
                        upBalloon.ShowAnswerBad();
                    break;

                    case 2 :
                        middleBalloon.ShowAnswerBad();
                    break;

                    case 3 :
                        downBalloon.ShowAnswerBad();
                    break;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
        NextSequenceStep();
    }

    /// <summary>
    /// Public entry that resets status and, over 0.4 s, switches to the warlock music and then
    /// starts WarlockBall.
    /// </summary>
    public void FinishWaitingForTreasures()
    {
        StartCoroutine(FinishWaitingForTreasuresIE());
    }

    IEnumerator FinishWaitingForTreasuresIE()
    {
        status = BossStatus.bossNone;
        yield return new WaitForSeconds(0.2f);
        ChangeBackgroundMusic();
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(WarlockBall());
    }

    /// <summary>
    /// The track name comes from the boss data's WarlockMusic key.
    /// </summary>
    void ChangeBackgroundMusic()
    {
        AudioClip warlockMusic = Instantiate(Resources.Load("Sounds/OST/" + bossDictionary.GetKey<string>("WarlockMusic"))) as AudioClip;
        AudioManager.PlayMusic(warlockMusic, "Music", false);
    }

    /// <summary>
    /// Every call, press or release, starts WarlockBallOpen, which does nothing unless press is
    /// true and the ball is waiting for pickup. Only a release does anything else. The final-ending
    /// flag wins first. After that, input is ignored while busy, questions need a balloon choice,
    /// and any other state advances the dialogue.
    /// </summary>
    void Touch(bool press, string choosed = null)
    {
        StartCoroutine(WarlockBallOpen(press));
        if (press == false)
        {
            if (waitingForManuelFinalTouch)
            {
                PlayerData.GetThis().SaveSharedPlayerData();
                SceneManager.GetThis().ChangeLayer("RunMainMenuScene");
            }
            else if (isBusy == false)
            {
                if (isQuestion)
                {
                    if (choosed != null)
                    {
                        StartCoroutine(ChooseAnswer(choosed));
                    }
                }
                else
                {
                    // Marks the layer busy before advancing, so a second release before the next
                    // step starts cannot advance twice.
                    isBusy = true;
                    AudioManager.PlaySound(SFX_menu_dialogue, false, "SFX");
                    NextSequenceStep();
                }
            }
        }
    }

    /// <summary>
    /// Runs only while the ball object is inactive, so a second call does nothing. It replaces the
    /// sister with the ball, aura and looped aura sound. It also turns off the screen collider, so
    /// only the ball's own listener takes taps. After a 0.3 s tint it opens the pickup state and
    /// pulses every 1.5 s until WarlockBallOpen sets status back to bossNone.
    /// </summary>
    IEnumerator WarlockBall()
    {
        if (pokemon.gameObject.activeSelf == false)
        {
            pokemon.gameObject.SetActive(true);
            DelayDestroy.Run(sister.gameObject, 0f);
            GameObject treasureAura = CacheManager.GetThis().GetFromCache("treasureAura", "objects");
            treasureAura.transform.position = new Vector3(pokemon.position.x, pokemon.position.y, -50);
            GameObject particles = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
            particles.transform.position = new Vector3(pokemon.position.x, pokemon.position.y, -49);
            AudioManager.PlaySound(SFX_pokeball_appear, false, "SFX");
            AudioManager.PlaySound(SFX_pokeball_aura, true, "SFX");
            pokemon.GetComponent<Animator>().Play("pokemon_float");
            GameObject warlockball = CacheManager.GetThis().GetFromCache("warlockball", "particles");
            warlockball.transform.parent = pokemon;
            warlockball.transform.localPosition = new Vector3(0f, 0f, -49f);
            stopWaitingForTouch();
            yield return StartCoroutine(TintTo.GetThis().Run(pokemon, 0.3f, Color.white));
            StartWaitingForWarlockBall();
            DelayDestroy.Run(treasureAura, 0f);
            DelayDestroy.Run(particles, 0f);
            while (status != BossStatus.bossNone)
            {
                if (pokemon != null)
                {
                    pokemon.GetComponent<Animator>().Play("none");
                }
                WarlockBallPulseLight();
                yield return new WaitForSeconds(1.5f);
            }
        }
    }

    void StartWaitingForWarlockBall()
    {
        status = BossStatus.bossWaitingForWarlockPickup;
    }

    void WarlockBallPulseLight()
    {
        pokemon.GetComponent<Animator>().Play("pokemon_aura");
    }

    /// <summary>
    /// Setting status to bossNone first makes repeated presses do nothing and ends the pulse loop
    /// in WarlockBall. After 2.6 s of opening effects, the Pride boss continues with KeyEntry and
    /// all others with WarlockEntry; both call NextSequenceStep.
    /// </summary>
    IEnumerator WarlockBallOpen(bool touch)
    {
        if (touch && status == BossStatus.bossWaitingForWarlockPickup)
        {
            status = BossStatus.bossNone;
            isBusy = true;
            WarlockBallPulseLight();
            AudioManager.StopLoopedSound(SFX_pokeball_aura);
            DelayDestroy.Run(transform.Find("pokemon/warlockball").gameObject, 0f);
            pokemon.GetComponent<Animator>().Play("none");
            AudioManager.PlaySound(SFX_pokeball_open, false, "SFX");
            AudioManager.PlaySound(SFX_pokeball_start, true, "SFX");
            GameObject treasureAura = CacheManager.GetThis().GetFromCache("treasureAura", "objects");
            treasureAura.transform.parent = pokemon.transform;
            treasureAura.transform.localPosition = new Vector3(0f, 0f, -2f);
            GameObject particles = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
            particles.transform.parent = treasureAura.transform;
            particles.transform.position = new Vector3(0f, 0f, -1f);
            pokemon.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/pokemon_02", typeof (Sprite)) as Sprite);
            pokemon.GetComponent<Animator>().Play("light_aura");
            pokemon.GetComponent<Animator>().Play("light_spawn");
            yield return new WaitForSeconds(2.6f);
            WarlockBallOpenFinishSFX();
            DelayDestroy.Run(treasureAura, 0f);
            DelayDestroy.Run(particles, 0f);
            if (bossDictionary.GetKey<string>("SisterImage") == "Pride")
            {
                StartCoroutine(KeyEntry());
            }
            else
            {
                StartCoroutine(WarlockEntry());
            }
        }
    }

    void WarlockBallOpenFinishSFX()
    {
        AudioManager.StopLoopedSound(SFX_pokeball_start);
        AudioManager.PlaySound(SFX_pokeball_finish, false, "SFX");
    }

    /// <summary>
    /// Turns the ball into the key item, adds KeyStar to the bought items, equips it, and advances
    /// after a 0.5 s tint. Input on the ball is disabled so it cannot be tapped again.
    /// </summary>
    IEnumerator KeyEntry()
    {
        yield return new WaitForSeconds(0.5f);
        InputManager.GetThis().SetEnabled(pokemon.gameObject, false);
        pokemon.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/shop_object_key_star", typeof (Sprite)) as Sprite);
        PlayerData.GetThis().AddBoughtItem("KeyStar", "all", "all");
        PlayerData.GetThis().SetEquippedItem("KeyStar");
        yield return StartCoroutine(TintTo.GetThis().Run(pokemon, 0.5f, Color.white));
        NextSequenceStep();
    }

    void BossFightStart()
    {
        messageGameStart.FinishGameStart();
    }

    /// <summary>
    /// A normal start runs the sequence from step 0. On a retry, currentQuestion is set one below
    /// lastQuestionAnswered. For example, with lastQuestionAnswered at n, the next Question step
    /// increments it back to n.
    /// </summary>
    public override void GameStartDidFinish()
    {
        if (PlayerData.GetThis().endGameStatus != GameStatus.BossFailed)
        {
            lastQuestionAnswered = 0;
            NextSequenceStep();
        }
        else
        {
            currentQuestion = (lastQuestionAnswered - 1);
            BossEntryWithPreviousState();
        }
    }

    /// <summary>
    /// The null checks let this run after Treasure has passed the three answer balloons to
    /// DelayDestroy.
    /// </summary>
    void HideAllUI()
    {
        if (witchBalloon != null) { witchBalloon.Hide(); }
        if (bossBalloon != null) { bossBalloon.Hide(); }
        if (upBalloon != null) { upBalloon.Hide(); }
        if (middleBalloon != null) { middleBalloon.Hide(); }
        if (downBalloon != null) { downBalloon.Hide(); }
    }

    /// <summary>
    /// Takes the next three option strings from the front of the Question queue in up, middle, down
    /// order. The queue order must therefore match the order of Question items in the sequence. It
    /// then shows the options, enables the menu and clears isBusy so that a release with a choice
    /// reaches ChooseAnswer.
    /// </summary>
    IEnumerator Question(int correctValue)
    {
        HideAllUI();

        correctQuestion = correctValue;
        yield return new WaitForSeconds(0.2f);
        Color textColor = new Color(0.49f, 0.49f, 0.49f, 1f);

        upBalloon.SetText(all_texts.GetKey<string>("Question", 0));
        (all_texts["Question"] as ArrayList).RemoveAt(0);
        upBalloon.SetColor(textColor);
        middleBalloon.SetText(all_texts.GetKey<string>("Question", 0));
        (all_texts["Question"] as ArrayList).RemoveAt(0);
        middleBalloon.SetColor(textColor);
        downBalloon.SetText(all_texts.GetKey<string>("Question", 0));
        (all_texts["Question"] as ArrayList).RemoveAt(0);
        downBalloon.SetColor(textColor);

        upBalloon.Show(false, false);
        middleBalloon.Show(false, false);
        downBalloon.Show(false, false);
        ActiveQuestionMode();
        NotBusy();
    }

    /// <summary>
    /// Resets the menu index so keyboard or controller selection starts from the first option of
    /// each question.
    /// </summary>
    void ActiveQuestionMode()
    {
        isQuestion = true;
        menu.ResetIndex();
        menu.SetEnabled(true);
    }

    /// <summary>
    /// The action argument is ignored; this only activates the full-screen collider so empty-screen
    /// taps reach Touch.
    /// </summary>
    public override void startWaitingForTouch(string action)
    {
        screenCollider.gameObject.SetActive(true);
    }

    public override void stopWaitingForTouch()
    {
        screenCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dispatches the item at currentStep. Text, question and unlock steps wait for input through
    /// NotBusy. Animation steps call back here when done. Treasure resumes through
    /// FinishWaitingForTreasures and the ball tap. With 5 items, currentStep is 5 after the fifth
    /// dispatch, so the next call completes the boss. An unrecognised Type advances currentStep but
    /// starts nothing and leaves isBusy true.
    /// </summary>
    void NextSequenceStep()
    {
        isBusy = true;
        if (isBossFightFailed)
        {
            BossFailedDidFinish();
        }
        else if (currentStep == sequenceArray.Count)
        {
            BossComplete();
        }
        else
        {
            Hashtable item = sequenceArray.GetKey<Hashtable>(currentStep);
            currentStep++;

            switch (item.GetKey<string>("Type"))
            {
                case "BossEntry" :
                    StartCoroutine(BossEntry(item.GetInt("Value", 0)));
                break;

                case "BossText" :
                    startWaitingForTouch("");
                    StartCoroutine(BossText());
                break;

                case "WitchText" :
                    startWaitingForTouch("");
                    StartCoroutine(WitchText());
                break;

                case "Question" :
                    stopWaitingForTouch();
                    currentQuestion++;
                    StartCoroutine(Question(item.GetInt("Correct", 0)));
                break;

                case "BossExit" :
                    stopWaitingForTouch();
                    StartCoroutine(BossExit(item.GetInt("Value", 0)));
                break;

                case "WarlockUnlockMessage" :
                    startWaitingForTouch("");
                    UnlockMessage(item.GetKey<string>("Sprite"), item.GetKey<string>("Text"));
                break;

                case "WarlockEntry" :
                    startWaitingForTouch("");
                    StartCoroutine(WarlockEntry());
                break;

                case "WarlockExit" :
                    startWaitingForTouch("");
                    StartCoroutine(WarlockExit());
                break;

                case "WarlockText" :
                    startWaitingForTouch("");
                    StartCoroutine(WarlockText());
                break;

                case "ShowLeftFace" :
                    StartCoroutine(ShowLeftFace(item.GetKey<string>("Face")));
                break;

                case "ShowRightFace" :
                    StartCoroutine(ShowRightFace(item.GetKey<string>("Face")));
                break;

                case "ChangeLeftFace" :
                    StartCoroutine(ChangeLeftFace(item.GetKey<string>("Face")));
                break;

                case "ChangeRightFace" :
                    StartCoroutine(ChangeRightFace(item.GetKey<string>("Face")));
                break;

                case "HideLeftFace" :
                    StartCoroutine(HideLeftFace());
                break;

                case "HideRightFace" :
                    StartCoroutine(HideRightFace());
                break;

                case "Treasure" :
                    stopWaitingForTouch();
                    Treasure(item.GetInt("MinValue", 0), item.GetInt("MaxValue", 0));
                break;

                case "WarlockTeleport" :
                    StartCoroutine(WarlockTeleport());
                break;

                case "KeyMove" :
                    stopWaitingForTouch();
                    StartCoroutine(KeyMove());
                break;
                
                case "ManuelGoodEnding" :
                    ManuelGoodEnding();
                    startWaitingForTouch("");
                break;
            }
        }
    }

    /// <summary>
    /// Shows the ending image fully opaque at once and sets the flag that makes the next release
    /// save and return to the main menu.
    /// </summary>
    void ManuelGoodEnding() {
        GameObject sprite_message = CacheManager.GetThis().GetFromCache("sprite_message", "messages");
        sprite_message.transform.parent = transform;
        sprite_message.transform.localPosition = new Vector3(0f, 0f, zManuelGoodEnding);
        sprite_message.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/manuel_ending", typeof(Sprite)) as Sprite);
        StartCoroutine(FadeTo.GetThis().Run(sprite_message.transform, 0f, 1f));
        waitingForManuelFinalTouch = true;
    }

    /// <summary>
    /// Slides the ball linearly to the witch over 2.5 s. AddKeyTreasureAura then places an aura
    /// just in front of her and advances 0.4 s later.
    /// </summary>
    IEnumerator KeyMove()
    {
        pokemon.GetComponent<Animator>().Play("key_move");
        yield return StartCoroutine(MoveTo.Run(pokemon, 2.5f, witch.transform.position, MoveTo.Movement.Lineal));
        StartCoroutine(AddKeyTreasureAura());
    }

    IEnumerator AddKeyTreasureAura()
    {
        GameObject treasureAura = CacheManager.GetThis().GetFromCache("treasureAura", "objects");
        treasureAura.transform.position = new Vector3(witch.transform.position.x, witch.transform.position.y, witch.transform.position.z - 1);
        yield return new WaitForSeconds(0.4f);
        NextSequenceStep();
    }

    /// <summary>
    /// Leaves a start effect at the old slot position, hides the warlock and moves the WarlocSlotA
    /// slot to warlockPosition over 0.5 s.
    /// </summary>
    IEnumerator WarlockTeleport()
    {
        HideAllUI();
        AudioManager.PlaySound(SFX_hit_low, false, "SFX");
        GameObject teleport = CacheManager.GetThis().GetFromCache("warlock_teleport", "objects");
        teleport.transform.parent = transform;
        teleport.name = "teleportStart";
        teleport.transform.position = new Vector3(transform.Find("WarlocSlotA").position.x, transform.Find("WarlocSlotA").position.y, -2f);
        warlock.gameObject.SetActive(false);
        yield return StartCoroutine(MoveTo.Run(transform.Find("WarlocSlotA"), 0.5f, warlockPosition, MoveTo.Movement.Lineal));
        StartCoroutine(WarlockTeleportExplosion());
    }

    IEnumerator WarlockTeleportExplosion()
    {
        // Scale 1 removes the -1 mirroring given at creation. The two effects are looked up later
        // by their teleportStart and teleportFinish names, so they must keep those names.
        warlock.transform.localScale = new Vector3(1,1,1);
        GameObject teleport = CacheManager.GetThis().GetFromCache("warlock_teleport", "objects");
        teleport.transform.parent = transform;
        teleport.name = "teleportFinish";
        teleport.transform.position = new Vector3(transform.Find("WarlocSlotA").position.x, transform.Find("WarlocSlotA").position.y, -4.01f);
        yield return new WaitForSeconds(0.2f);
        warlock.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.3f);
        DelayDestroy.Run(transform.Find("teleportStart").gameObject, 0f);
        DelayDestroy.Run(transform.Find("teleportFinish").gameObject, 0f);
        NextSequenceStep();
    }

    /// <summary>
    /// Without a face sprite it advances at once. Otherwise it plays the card sound and, if the
    /// left face is shown, slides it to -965 in 0.06 s and to -1250 in 0.12 s. If the left face is
    /// not shown, it waits the same 0.18 s. Every path calls NextSequenceStep once.
    /// </summary>
    IEnumerator HideLeftFace()
    {
        if (face.GetComponent<SpriteRenderer>().sprite == null)
        {
            NextSequenceStep();
        }
        else
        {
            AudioManager.PlaySound(SFX_card_fall, false, "SFX");
            if (isLeftFaceShowed)
            {
                isLeftFaceShowed = false;
                yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f, new Vector3(-680f - faceWitdth / 2f, 0f, face.position.z), MoveTo.Movement.Lineal));
                yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f * 2f, new Vector3(-680f - faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
                NextSequenceStep();
            }
            else
            {
                yield return new WaitForSeconds(faceMovementDuration);
                NextSequenceStep();
            }
        }
    }

    /// <summary>
    /// Mirror of HideLeftFace: the card goes to 965 and then 1250 when the right face is shown.
    /// </summary>
    IEnumerator HideRightFace()
    {
        if (face.GetComponent<SpriteRenderer>().sprite == null)
        {
            NextSequenceStep();
        }
        else
        {
            AudioManager.PlaySound(SFX_card_fall, false, "SFX");
            if (isRightFaceShowed)
            {
                isRightFaceShowed = false;
                yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f, new Vector3(680f + faceWitdth / 2f, 0f, face.position.z), MoveTo.Movement.Lineal));
                yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f * 2f, new Vector3(680f + faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
                NextSequenceStep();
            }
            else
            {
                yield return new WaitForSeconds(faceMovementDuration);
                NextSequenceStep();
            }
        }
    }

    /// <summary>
    /// Swaps the sprite from images/boss/ and snaps the card to -680 in zero time. The shown flags
    /// are left unchanged.
    /// </summary>
    IEnumerator ChangeLeftFace(string faceName)
    {
        face.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/" + faceName, typeof (Sprite)) as Sprite);
        yield return StartCoroutine(MoveTo.Run(face, 0f, new Vector3(-680f, 0f, face.position.z), MoveTo.Movement.Lineal));
        NextSequenceStep();
    }

    /// <summary>
    /// Swaps the sprite from images/boss/sisters/ and snaps the card to 680. The shown flags are
    /// left unchanged.
    /// </summary>
    IEnumerator ChangeRightFace(string faceName)
    {
        face.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/sisters/" + faceName, typeof (Sprite)) as Sprite);
        yield return StartCoroutine(MoveTo.Run(face, 0f, new Vector3(680f, 0f, face.position.z), MoveTo.Movement.Lineal));
        NextSequenceStep();
    }

    /// <summary>
    /// If the card is hidden, it jumps to 680 + 570 = 1250 and slides to 340 + 570 = 910 in 0.06 s,
    /// then to 680 in 0.12 s. If it is already shown, only the sprite changes, followed by the same
    /// 0.18 s wait.
    /// </summary>
    IEnumerator ShowRightFace(string faceName)
    {
        AudioManager.PlaySound(SFX_card_fall, false, "SFX");
        face.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/sisters/" + faceName, typeof (Sprite)) as Sprite);
        if (isRightFaceShowed == false)
        {
            isRightFaceShowed = true;
            StartCoroutine(MoveTo.Run(face, 0f, new Vector3(680f + faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
            yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f, new Vector3(340f + faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
            yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f * 2f, new Vector3(680f, 0f, face.position.z), MoveTo.Movement.Lineal));
            NextSequenceStep();
        }
        else
        {
            yield return new WaitForSeconds(faceMovementDuration);
            NextSequenceStep();
        }
    }

    /// <summary>
    /// Left mirror of ShowRightFace: -1250 to -910 to -680. Its sprite loads from images/boss/
    /// instead of the sisters folder.
    /// </summary>
    IEnumerator ShowLeftFace(string faceName)
    {
        AudioManager.PlaySound(SFX_card_fall, false, "SFX");
        face.GetComponent<SpriteRenderer>().sprite = (Resources.Load("images/boss/" + faceName, typeof (Sprite)) as Sprite);
        if (isLeftFaceShowed == false)
        {
            isLeftFaceShowed = true;
            StartCoroutine(MoveTo.Run(face, 0f, new Vector3(-680f - faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
            yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f, new Vector3(-340f - faceWitdth, 0f, face.position.z), MoveTo.Movement.Lineal));
            yield return StartCoroutine(MoveTo.Run(face, faceMovementDuration / 3f * 2f, new Vector3(-680f, 0f, face.position.z), MoveTo.Movement.Lineal));
            NextSequenceStep();
        }
        else
        {
            yield return new WaitForSeconds(faceMovementDuration);
            NextSequenceStep();
        }
    }

    /// <summary>
    /// Hides the warlock's appearance behind a white flash: 0.3 s fade in, 0.5 s hold, reveal, 0.3
    /// s fade out. It then removes the ball if it still exists. Both the sequence and
    /// WarlockBallOpen start this.
    /// </summary>
    IEnumerator WarlockEntry()
    {
        CreateWhiteScreen();
        yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.3f, 1f));
        yield return new WaitForSeconds(0.5f);
        warlock.gameObject.SetActive(true);
        yield return StartCoroutine(FadeTo.GetThis().Run(transform.Find("whiteScreen"), 0.3f, 0f));
        if (pokemon != null)
        {
            DelayDestroy.Run(pokemon.gameObject, 0f);
        }
        NextSequenceStep();
    }

    /// <summary>
    /// Waits 0.7 s after hiding the balloons, then hides the warlock and advances.
    /// </summary>
    IEnumerator WarlockExit()
    {
        HideAllUI();
        yield return new WaitForSeconds(0.7f);
        warlock.gameObject.SetActive(false);
        NextSequenceStep();
    }

    /// <summary>
    /// Shows the unlock sprite with a scale animation and then waits for a tap through NotBusy
    /// rather than advancing itself.
    /// </summary>
    void UnlockMessage(string spriteName, string labelText)
    {
        HideAllUI();
        GameObject message = Instantiate(Resources.Load("messages/sprite_message")) as GameObject;
        message.transform.parent = transform;
        message.GetComponent<SpriteRenderer>().sprite = (Resources.Load("path" + spriteName, typeof (Sprite)) as Sprite);
        AudioManager.PlaySound(SFX_map_city_unlock, false, "SFX");
        StartCoroutine(TintTo.GetThis().Run(message.transform, 0.06f, Color.white));
        StartCoroutine(TintTo.GetThis().Run(message.transform, 0f, new Color(0.63f, 0.325f, 0.141f, 1f)));
        message.GetComponent<Animator>().Play("unlock_message_scale");
        NotBusy();
    }

    /// <summary>
    /// Shows the next witch line after 0.2 s and removes it from the queue. Input unlocks 0.6 s
    /// later, so releases during the first 0.8 s of the step are ignored.
    /// </summary>
    IEnumerator WitchText()
    {
        HideAllUI();
        yield return new WaitForSeconds(0.2f);
        witchBalloon.SetText(all_texts.GetKey<string>("WitchText", 0));

        witchBalloon.Show(false, false);
        (all_texts["WitchText"] as ArrayList).RemoveAt(0);
        yield return new WaitForSeconds(0.6f);
        NotBusy();
    }

    /// <summary>
    /// Same timing as WitchText, but it uses the BossText queue and bossBalloon.
    /// </summary>
    IEnumerator BossText()
    {
        HideAllUI();
        yield return new WaitForSeconds(0.2f);
        bossBalloon.SetText(all_texts.GetKey<string>("BossText", 0));
        bossBalloon.Show(true, false);
        (all_texts["BossText"] as ArrayList).RemoveAt(0);
        yield return new WaitForSeconds(0.6f);
        NotBusy();
    }

    /// <summary>
    /// Warlock lines are shown in bossBalloon but taken from their own WarlockText queue.
    /// </summary>
    IEnumerator WarlockText()
    {
        HideAllUI();
        yield return new WaitForSeconds(0.2f);
        bossBalloon.SetText(all_texts.GetKey<string>("WarlockText", 0));
        bossBalloon.Show(true, false);
        (all_texts["WarlockText"] as ArrayList).RemoveAt(0);
        yield return new WaitForSeconds(0.6f);
        NotBusy();
    }

    /// <summary>
    /// The item's integer Value is the delay before the explosion. With Value 1, the next step
    /// starts after 1 + 0.48 + 1.28 = 2.76 s. DoBossInvisible hides the sister 0.48 s after the
    /// blast.
    /// </summary>
    IEnumerator BossExit(float value)
    {
        HideAllUI();
        DoDestructionAnimation();
        yield return new WaitForSeconds(value);
        StartCoroutine(AddBossExplosion());
        AudioManager.PlaySound(SFX_thunder, false, "SFX");
        yield return new WaitForSeconds(0.48f);
        DoBossInvisible();
        yield return new WaitForSeconds(1.28f);
        NextSequenceStep();
    }

    void NotBusy()
    {
        isBusy = false;
    }

    /// <summary>
    /// Spawns a heart on the sister every 3.5 s by restarting itself until StopHearts sets stop.
    /// Only the Lust boss starts it.
    /// </summary>
    IEnumerator AddHeart()
    {
        GameObject heart = CacheManager.GetThis().GetFromCache("heart_sister", "sisters");
        heart.transform.parent = sister.transform;
        heart.transform.localPosition = new Vector3(20f, 0f, 0f);
        heart.GetComponent<Animator>().Play("moveHeart");
        yield return new WaitForSeconds(3.5f);
        DelayDestroy.Run(heart, 0f);
        if (stop == false)
        {
            StartCoroutine(AddHeart());
        }
    }

    void StopHearts()
    {
        stop = true;
    }

    /// <summary>
    /// Makes the sister fully transparent at once, without destroying it.
    /// </summary>
    void DoBossInvisible()
    {
        StopHearts();
        StartCoroutine(TintTo.GetThis().Run(sister.transform, 0f, Color.clear));
    }

    /// <summary>
    /// Destroys the answer balloons and the menu, so later Question steps cannot be shown.
    /// </summary>
    void Treasure(int minValue, int maxValue)
    {
        DelayDestroy.Run(upBalloon.gameObject, 0f);
        DelayDestroy.Run(middleBalloon.gameObject, 0f);
        DelayDestroy.Run(downBalloon.gameObject, 0f);
        DelayDestroy.Run(menu.gameObject, 0f);
        // Hacemos que o la ciudad no este limpiada, o que estemos en modo full unlock
        if (PlayerData.GetThis().statusForCurrentCity() != City.Status.Cleared || PlayerData.mode == PlayerData.Mode.FullUnlock)
        {
            // Random.Range with ints excludes the maximum. For example, MinValue 100 and MaxValue
            // 200 give 100 to 199, and equal values give exactly that value. Coins spawn at the
            // warlock slot, and status waits for FinishWaitingForTreasures.
            int goldTotal = Random.Range(minValue, maxValue);
            treasureLayer.AddCoinsWithTotalValue(goldTotal, transform.Find("WarlocSlotA").position, gamePlayerDataA);
            status = BossStatus.bossWaitingForTreasures;
            // Each listed sister unlocks its fixed award number. Other SisterImage values unlock
            // none.
            switch (bossDictionary.GetKey<string>("SisterImage"))
            {
                case "Gluttony" :
                    PlayerData.GetThis().UnlockAward(5);
                break;

                case "Laziness" :
                    PlayerData.GetThis().UnlockAward(4);
                break;

                case "Lust" :
                    PlayerData.GetThis().UnlockAward(7);
                break;

                case "Greed" :
                    PlayerData.GetThis().UnlockAward(6);
                break;

                case "Pride" :
                    PlayerData.GetThis().UnlockAward(10);
                break;

                case "Wrath" :
                    PlayerData.GetThis().UnlockAward(8);
                break;

                case "Envy" :
                    PlayerData.GetThis().UnlockAward(9);
                break;
            }
        }
        else
        {
            // Llamamos directamente a BossComplete saltando la entrega de la llave magica
            // Esto acaba la pantalla de boss y vuelve atras sin mas
            BossComplete();
        }
    }

    /// <summary>
    /// The "Manuel" boss returns to the main menu. Any other boss records BossFailed and the
    /// question reached, then reloads the game scene, where AllItsReady and GameStartDidFinish take
    /// their retry branches.
    /// </summary>
    void BossFailedDidFinish()
    {
        if (bossDictionary.GetKey<string>("SisterImage") == "Manuel")
        {
            PlayerData.GetThis().SaveSharedPlayerData();
            SceneManager.GetThis().ChangeLayer("RunMainMenuScene");
        }
        else
        {
            PlayerData.GetThis().endGameStatus = GameStatus.BossFailed;
            lastQuestionAnswered = currentQuestion;
            SceneManager.GetThis().ChangeLayer("RunGameScene");
        }
    }

    void BossComplete()
    {
        BossCompleteDidFinish();
    }

    /// <summary>
    /// Commits the run. Gold gained is added to totalGold only when positive. For example, starting
    /// at 300 and ending at 450 adds 150. PlayerData.gold is then overwritten with the layer's gold
    /// either way. The stage is always marked complete with a gold or bronze medal, and the data is
    /// saved before the scene changes.
    /// </summary>
    void BossCompleteDidFinish()
    {
        HideAllUI();

        PlayerData.GetThis().endGameStatus = GameStatus.Complete;
        int goldEarned = gamePlayerDataA.gold - PlayerData.GetThis().gold;
        if (goldEarned > 0)
        {
            PlayerData.GetThis().totalGold += goldEarned;
        }
        PlayerData.GetThis().gold = gamePlayerDataA.gold;
        PlayerData.GetThis().SetTimeForCurrentCity(0f);
        if (isBossPerfect)
        {
            PlayerData.GetThis().setMedalForCurrentCity(Config.MedalType.Gold);
            PlayerData.GetThis().AddCompleteToStage(bossDictionary.GetKey<string>("SisterImage"));
        }
        else
        {
            PlayerData.GetThis().setMedalForCurrentCity(Config.MedalType.Bronze);
            PlayerData.GetThis().AddCompleteToStage(bossDictionary.GetKey<string>("SisterImage"));
        }

        PlayerData.GetThis().SaveSharedPlayerData();

        if (warlockShown == "None")
        {
            SceneManager.GetThis().ChangeLayer("RunMapScene");
        }
        else
        {
            SceneManager.GetThis().RunAfterBossTutorialWithWarlock(warlockShown);
        }
    }

    /// <summary>
    /// Resumes from the step index stored under ReturnSequenceItemForQuestionN. For example,
    /// lastQuestionAnswered 2 reads ReturnSequenceItemForQuestion2, and a missing key gives 0,
    /// which replays from the first step.
    /// </summary>
    void BossEntryWithPreviousState()
    {
        HideAllUI();
        currentStep = bossDictionary.GetInt("ReturnSequenceItemForQuestion" + lastQuestionAnswered, 0);
        StartCoroutine(BossEntry(0.5f));
    }

    /// <summary>
    /// Ray timeline: ray1 at 0 s, ray3 at about 0.27 s, the circle and ray2 at about 1.07 s, ray3
    /// at about 1.87 s, ray2 at about 1.95 s and ray1 at about 2.35 s. The end effects start at
    /// about 3.45 s. Each ray also plays thunder.
    /// </summary>
    IEnumerator BossEntry(float value)
    {
        HideAllUI();
        DoRayAnimation(1);
        yield return new WaitForSeconds(0.26666668f);
        DoRayAnimation(3);
        yield return new WaitForSeconds(0.8f);
        // The circle starts a looped aura sound. EndBossEntryEffects stops that looped sound,
        // which ends it.
        ShowBossCircle();
        DoRayAnimation(2);
        yield return new WaitForSeconds(0.8f);
        DoRayAnimation(3);
        yield return new WaitForSeconds(0.08f);
        DoRayAnimation(2);
        yield return new WaitForSeconds(0.4f);
        DoRayAnimation(1);
        yield return new WaitForSeconds(1.1f);
        StartCoroutine(EndBossEntryEffects());
    }

    /// <summary>
    /// Centres the rotating circle on the sister, 8 units in front of her.
    /// </summary>
    void ShowBossCircle()
    {
        GameObject boss_circle = CacheManager.GetThis().GetFromCache("boss_circle", "messages");
        boss_circle.transform.parent = transform;
        boss_circle.transform.position = new Vector3(sister.transform.position.x, sister.transform.position.y, sister.transform.position.z - 8);
        AudioManager.PlaySound(SFX_pokeball_aura, true, "SFX");
        boss_circle.GetComponent<Animator>().Play("boss_circle_rotation");
        boss_circle.GetComponent<Animator>().Play("boss_circle_fade_in");
    }

    /// <summary>
    /// Fades the circle out and stops the loop started by ShowBossCircle. The circle and the rays,
    /// looked up by their child names, are destroyed after 2 s. BossExplosionAnimation has already
    /// advanced the sequence by about 1.9 s.
    /// </summary>
    IEnumerator EndBossEntryEffects()
    {
        transform.Find("boss_circle").GetComponent<Animator>().Play("boss_circle_fade_out");
        AudioManager.StopLoopedSound(SFX_pokeball_aura);
        StartCoroutine(BossExplosionAnimation());
        AudioManager.PlaySound(SFX_thunder, false, "SFX");
        yield return new WaitForSeconds(2f);
        DelayDestroy.Run(transform.Find("boss_circle").gameObject, 0f);
        DelayDestroy.Run(transform.Find("ray1").gameObject, 0f);
        DelayDestroy.Run(transform.Find("ray2").gameObject, 0f);
        DelayDestroy.Run(transform.Find("ray3").gameObject, 0f);
    }

    /// <summary>
    /// The sister becomes visible 0.4 s after the blast, when DoIdleAnimation runs; the sequence
    /// continues 1.5 s after that.
    /// </summary>
    IEnumerator BossExplosionAnimation()
    {
        yield return new WaitForSeconds(0.1f);
        ParticleSystem boss_entry = CacheManager.GetThis().GetFromCache("boss_entry", "particles").GetComponent<ParticleSystem>();
        boss_entry.transform.position = new Vector3(sister.transform.position.x, sister.transform.position.y, sister.transform.position.z - 3);
        boss_entry.transform.parent = transform;
        StartCoroutine(AddBossExplosion());
        yield return new WaitForSeconds(0.3f);
        DoIdleAnimation();
        yield return new WaitForSeconds(1.5f);
        NextSequenceStep();
    }

    /// <summary>
    /// Places three explosion effects at fixed local positions around the sister and removes them
    /// after 2.25 s. Both the entry and BossExit use it.
    /// </summary>
    IEnumerator AddBossExplosion()
    {
        GameObject explosion_boss = CacheManager.GetThis().GetFromCache("explosion_boss", "messages");
        explosion_boss.transform.parent = transform;
        explosion_boss.transform.localPosition = new Vector3(760f, 234f, -3f);
        GameObject aura_explosion_boss = CacheManager.GetThis().GetFromCache("aura_explosion_boss", "messages");
        aura_explosion_boss.transform.parent = transform;
        aura_explosion_boss.transform.localPosition = new Vector3(695f, 117f, -4f);
        GameObject explosion_aura = CacheManager.GetThis().GetFromCache("explosion_aura", "messages");
        explosion_aura.transform.parent = transform;
        explosion_aura.transform.position = new Vector3(sister.transform.position.x, 0f, sister.transform.position.z - 5);
        yield return new WaitForSeconds(2.25f);
        DelayDestroy.Run(explosion_boss, 0f);
        DelayDestroy.Run(aura_explosion_boss, 0f);
        DelayDestroy.Run(explosion_aura, 0f);
    }

    void DoDestructionAnimation()
    {
        sisterAnimator.Play("destruction");
    }

    /// <summary>
    /// The instant white tint undoes the alpha 0 set in InitWithStage and makes the sister appear.
    /// </summary>
    void DoIdleAnimation()
    {
        StartCoroutine(TintTo.GetThis().Run(sister.transform, 0f, Color.white));
        sisterAnimator.Play("idle");

        if (bossDictionary.GetKey<string>("SisterImage") == "Lust")
        {
            StartCoroutine(AddHeart());
        }

        StartCoroutine(BlinkAnimation());
    }

    IEnumerator BlinkAnimation()
    {
        // Random.Range with floats can return 5, so times is 2 to 7, with 7 only on an exact 5.
        // The loop counts "blink" down from times to 0. For example, times 4 sets 4, 3, 2, 1, 0
        // over 4.5 s, and the routine then restarts for as long as the sister exists.
        int times = 2 + (int)Random.Range(0f, 5f);
        for (int i = times; i >= 0; i--)
        {
            if (sister != null)
            {
                sisterAnimator.SetInteger("blink", i);
            }
            yield return new WaitForSeconds(0.9f);
        }
        if (sister != null)
        {
            StartCoroutine(BlinkAnimation());
        }
    }

    /// <summary>
    /// Numbers 1 to 3 choose both the offset to the right of and above this layer and the sprite
    /// rays[number - 1]. Any other number leaves the cached object at its current position and
    /// indexes outside that range. Each ray is named ray1 to ray3 so EndBossEntryEffects can find
    /// it.
    /// </summary>
    void DoRayAnimation(int number)
    {
        GameObject ray = CacheManager.GetThis().GetFromCache("boss_ray", "objects");
        ray.name = "ray" + number;
        ray.transform.parent = transform;
        switch (number)
        {
            case 1 :
                ray.transform.position = new Vector3(transform.position.x + 340f, transform.position.y + 300f, transform.position.z - 7f);
            break;

            case 2 :
                ray.transform.position = new Vector3(transform.position.x + 630f, transform.position.y + 315f, transform.position.z - 7f);
            break;

            case 3 :
                ray.transform.position = new Vector3(transform.position.x + 855f, transform.position.y + 325f, transform.position.z - 7f);
            break;
        }
        ray.GetComponent<SpriteRenderer>().sprite = rays[number - 1];
        ray.GetComponent<Animator>().Play("start");
        AudioManager.PlaySound(SFX_thunder, false, "SFX");
    }

    /// <summary>
    /// bossWaitingForTreasures is set by Treasure and cleared by FinishWaitingForTreasures.
    /// bossWaitingForWarlockPickup is set once the ball is ready and cleared by WarlockBallOpen.
    /// </summary>
    public enum BossStatus
    {
        bossNone,
        bossWaitingForTreasures,
        bossWaitingForWarlockPickup,
        bossEnding
    }
}
