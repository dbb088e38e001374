using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The battle. A turn goes MakeNextSpellReady, ShootSpell, then the spell's hit or exit hands the
/// new enemy to the grid; the grid's combo, bomb and cascade end in spellCollisionDidEnd, and
/// CheckForNextCicleWithEndTarget decides between the complete, a new cycle (one more column
/// walks in) and the next spell. A cycle that pushes the last column past kMaxNumOfColumns is
/// game over.
/// </summary>
public class GameLayer : MonoBehaviour
{
	public enum GameStatus
	{
		None,
		Idle,
		SpellReady,
		CandyMenu,
		Buying,
		Complete,
		CompleteWaitingForTreasures,
		Over,
		BossFailed
	}

	public static GameLayer gameLayer;

	public static int kZGameWarlockSelector = 5;
	public static int kZGameWarlockShoot = 10;
	static float kSpellSpeed = 2000f;
	static int kPetShootsToActivate = 5;
	static int kLovehamsterJumps = 2;

	public AudioClip SFX_card_fall;
	public AudioClip SFX_thunder;
	public AudioClip SFX_spell_cancel;

	public GameStatus gameStatus;
	public Hashtable stageDictionary;
	public GamePlayerData gamePlayerDataA;
	public GamePlayerData gamePlayerDataB;
	GamePlayerData currentTurnData;
	public GameUI gameUIA;
	public GameUI gameUIB;
	public EnemyGrid enemyGrid;
	public TreasureLayer treasureLayer;
	public MessageGameStart messageGameStart;
	public GameObject shooter;
	public Transform triggerButton;
	public TriggerAura triggerAura;
	public SpellReady spell_ready;
	public Transform finger;
	public Transform screenCollider;
	public Transform background;
	public WitchGame witch;
	public Warlock warlockA;
	public Warlock warlockB;
	public Pet pet;
	public bool noWarlocks;
	public Dress.Type equippedDress;
	public bool spellbookManabar;
	public bool spellbookSodabar;
	public bool electricBarrier;
	public bool isTutorialGame;
	public bool waitingForTouch;
	public bool isShootSpell;
	public bool gamePaused;
	public bool spritesToblack;
	public int all_loaded;
	public int totalToLoad;
	public InputCooldown inputCooldownX;
	public InputCooldown inputCooldownY;

	/// <summary>
	/// Aiming: the trigger moves from bottomMargin to -bottomMargin, and a higher trigger gives a
	/// smaller angle, from maxAngle down to -maxAngle.
	/// </summary>
	public float maxAngle = 60f;
	public float bottomMargin = -400f;
	public float angleCoefficient = 0.15f;
	public float finalAngle;

	public int currentCicle;
	public int spellsToNewCicle;
	public int spellsShoot;
	public int petShootsToActivate;
	public float battleTime;

	string stageName;
	string stageType;
	List<string> spells;
	int spellsForCicle;
	int initialColumns;
	Config.SpriteColor currentSpellColor;
	Config.SpriteColor nextSpellColor;
	SpellFired spell;
	Transform aimingArrow;
	Warlock activatingWarlock;
	Warlock activeWarlock;
	string touchAction;
	Transform slide;
	bool waitingForOgmiosMenu;
	GameStatus statusBeforePause;
	ShopInGame shopInGame;
	GameObject cicleEndTarget;
	string cicleEndSelector;

	public static GameLayer GetThis()
	{
		return gameLayer;
	}

	public GamePlayerData currentGamePlayerData
	{
		get { return currentTurnGamePlayerData_; }
	}

	// The boss layer sets up only gamePlayerDataA, whose turn it always is.
	public GamePlayerData currentTurnGamePlayerData_
	{
		get { return currentTurnData ?? gamePlayerDataA; }
		set { currentTurnData = value; }
	}

	// A cached layer is only deactivated, so it stops being the battle as soon as it is.
	void OnDisable()
	{
		if (gameLayer == this)
			gameLayer = null;
	}

	void Update()
	{
		if (gameStatus != GameStatus.Idle && gameStatus != GameStatus.SpellReady && gameStatus != GameStatus.CandyMenu)
			return;
		battleTime += Time.deltaTime;
		if (TimeIsUp() && gameStatus == GameStatus.SpellReady)
			GameOver();
	}

	bool TimeIsUp()
	{
		float timeLimit = MJsonTools.GetFloat(stageDictionary, "TimeLimit", 0f);
		return timeLimit > 0f && battleTime > timeLimit;
	}

#region init

	/// <summary>
	/// Reads "data/Stages/&lt;stage&gt;" and hands it to the grid at once; the pieces that come from
	/// the cache are set up in LoadStage, and AllItsReady starts the battle when it is done.
	/// </summary>
	public virtual void InitWithStage(string stage)
	{
		gameLayer = this;
		gameObject.tag = "Layer";
		InputManager.actualTag = "Layer";
		stageName = stage;
		stageDictionary = MJsonTools.hashtableFromJson((Resources.Load("data/Stages/" + stage, typeof(TextAsset)) as TextAsset).text);
		stageType = stageDictionary.GetKey<string>("Type") ?? "Classic";
		spells = new List<string>();
		ArrayList spellsArray = stageDictionary.GetKey<ArrayList>("Spells");
		if (spellsArray != null)
			foreach (string s in spellsArray)
				spells.Add(s);
		spellsForCicle = stageDictionary.GetInt("SpellsForCicle", 0);
		initialColumns = stageDictionary.GetInt("InitialColumns", 1);
		isTutorialGame = this is TutorialBasicLayer || this is TutorialCandyLayer || this is TutorialPuzzleMode || this is TutorialTimedMode || this is TutorialWarlockLayer;

		gameStatus = GameStatus.None;
		gamePaused = false;
		isShootSpell = false;
		spritesToblack = false;
		waitingForTouch = false;
		activeWarlock = null;
		battleTime = 0f;
		currentCicle = 0;
		spellsShoot = 0;
		spellsToNewCicle = spellsForCicle;
		petShootsToActivate = kPetShootsToActivate;
		UndoSaveDataArray.GetThis().ResetData();

		enemyGrid = transform.Find("EnemyGrid").GetComponent<EnemyGrid>();
		enemyGrid.initWithGameLayer();

		totalToLoad = 1;
		all_loaded = 0;
		StartCoroutine(LoadStage());
		StartCoroutine(AllItsReady());
	}

	IEnumerator LoadStage()
	{
		DestroyOld(transform, "screen_collider");
		screenCollider = CacheManager.GetThis().GetFromCache("screen_collider", "objects").transform;
		screenCollider.parent = transform;
		PositionUtilities.SetZ(screenCollider, -500f, true);
		screenCollider.gameObject.SetActive(false);

		string backgroundName = stageDictionary.GetKey<string>("Background");
		if (backgroundName != null)
		{
			background = Instantiate(Resources.Load("images/Game/Background/" + backgroundName) as GameObject, new Vector3(0f, 0f, 90f), Quaternion.identity).transform;
			background.name = "backgroundImage";
			background.parent = transform;
		}
		string music = stageDictionary.GetKey<string>("BackgroundMusic");
		if (music != null)
			AudioManager.PlayMusic(Resources.Load("Sounds/OST/" + music) as AudioClip, "Music", false);

		SetupDressAndSpellbooks();
		SetupWitch();
		SetupWarlocks();
		SetupGamePlayerData();
		InitShooter();
		setupUI();

		treasureLayer = TreasureLayer.GetThis();
		treasureLayer.transform.parent = transform;
		treasureLayer.Init(currentTurnGamePlayerData_.maxSodaBottles, noWarlocks ? 0 : 10, 100, gameObject);

		pet = Pet.PetWithType(PlayerData.GetThis().pet);
		if (pet != null)
		{
			pet.transform.parent = transform;
			pet.Show(true);
		}

		// The first columns are made off screen, at the head; GameStartDidFinish walks them in.
		yield return StartCoroutine(enemyGrid.insertColumnAmount(initialColumns, false));
		all_loaded++;
	}

	/// <summary>
	/// The candy, puzzle and time tutorials run their own start and hand on through
	/// StartAfterTutorial; every other layer starts with GameStart.
	/// </summary>
	protected virtual IEnumerator AllItsReady()
	{
		while (all_loaded < totalToLoad)
			yield return null;

		if (this is TutorialBasicLayer)
			((TutorialBasicLayer)this).Init();
		else
			LoadingScreen.ShowBlackScreenInNode(true, null, null, 0.15f);
		AddInputs();
		yield return new WaitForSeconds(0.15f);

		if (this is TutorialCandyLayer)
			((TutorialCandyLayer)this).Init();
		else if (this is TutorialPuzzleMode)
			((TutorialPuzzleMode)this).Init();
		else if (this is TutorialTimedMode)
			((TutorialTimedMode)this).Init();
		else
		{
			if (this is TutorialWarlockLayer)
				((TutorialWarlockLayer)this).Init(warlockA.type);
			GameStart();
		}
	}

	// A reused layer still holds these from its last battle.
	static void DestroyOld(Transform parent, string name)
	{
		foreach (Transform child in parent)
			if (child.name == name)
				Destroy(child.gameObject);
	}

	public void SetupDressAndSpellbooks()
	{
		equippedDress = PlayerData.GetThis().dress;
		// The soda bar book gives the bigger bar and doubles every bottle picked.
		spellbookSodabar = PlayerData.GetThis().UnlockedSpellbook(Spellbook.Type.Sodabar);
		spellbookManabar = spellbookSodabar;
		electricBarrier = PlayerData.GetThis().UnlockedSpellbook(Spellbook.Type.Magicprotection);
	}

	public void SetupWitch()
	{
		witch = WitchGame.GetThis();
		witch.transform.parent = transform.Find("WitchSlot");
		witch.transform.localPosition = Vector3.zero;
		witch.WitchWithDress((int)equippedDress);
	}

	/// <summary>
	/// A stage naming a "Warlock" (the warlock tutorials) brings only that one; otherwise the
	/// player's two slots.
	/// </summary>
	void SetupWarlocks()
	{
		string stageWarlock = stageDictionary.GetKey<string>("Warlock");
		warlockA = AddWarlock(stageWarlock != null ? Warlock.TypeForName(stageWarlock) : PlayerData.GetThis().warlockA, "WarlocSlotA");
		warlockB = AddWarlock(stageWarlock != null ? Warlock.Type.None : PlayerData.GetThis().warlockB, "WarlocSlotB");
		noWarlocks = (warlockA == null && warlockB == null);
	}

	Warlock AddWarlock(Warlock.Type type, string slot)
	{
		DestroyOld(transform.Find(slot), "Warlock");
		Warlock warlock = Warlock.WarlockForType(type);
		if (warlock != null)
		{
			warlock.name = "Warlock";
			warlock.transform.parent = transform.Find(slot);
			warlock.transform.localPosition = Vector3.back;
		}
		return warlock;
	}

	protected virtual void SetupGamePlayerData()
	{
		int bottlesForInit = (PlayerData.mode == PlayerData.Mode.FullUnlock ? 5 : Config.GetThis().IntWithDictionary("Quantities", "InitialSodaBottles"));
		if (noWarlocks) { bottlesForInit = 0; }
		gamePlayerDataA = new GamePlayerData();
		gamePlayerDataA.InitWithGold(PlayerData.GetThis().gold, bottlesForInit, spellbookSodabar);
		currentTurnGamePlayerData_ = gamePlayerDataA;
	}

	public virtual void InitShooter()
	{
		shooter = transform.Find("shooter").gameObject;
		triggerButton = shooter.transform.Find("trigger");
		triggerAura = triggerButton.GetComponentInChildren<TriggerAura>();
		spell_ready = transform.Find("spell_ready_obj").GetComponent<SpellReady>();
		spell = transform.Find("spell").GetComponent<SpellFired>();
		aimingArrow = CacheManager.GetThis().GetFromCache("aiming_arrow", "objects").transform;
		aimingArrow.name = "aiming_arrow";
		aimingArrow.parent = transform;
		aimingArrow.position = spell_ready.transform.position;
		aimingArrow.GetComponent<AimingArrow>().Init();
		updateAimingAngleWithTouchPoint(0f);
		DeactivateAimingUI();
	}

	protected virtual void setupUI()
	{
		gameUIA = CacheManager.GetThis().GetFromCache("GameUI", "objects").GetComponent<GameUI>();
		gameUIA.name = "GameUI";
		gameUIA.gameLayer_ = this;
		gameUIA.setupUI(transform, spell_ready.transform.position, Config.SpriteColor.kRed, noWarlocks, spellbookSodabar, stageType == "Puzzle", spells, GameUI.MultiplayerType.Single, gamePlayerDataA);
		UpdateSodaBottles();
		updateAndShowGoldCounters();
	}

	protected virtual void AddInputs()
	{
		InputManager input = InputManager.GetThis();
		input.AddTouchListener(shooter, (bool touch, Vector2 pos) => OnTouchShooter(touch));
		input.AddMoveListener(shooter, (Vector2 pos, int touchId) => OnMoveShooter(pos));
		input.AddCancelListener(shooter, (bool cancel, Vector2 pos) => CancelAiming());
		input.AddTouchListener(spell_ready.gameObject, (bool touch, Vector2 pos) => OnTouchCandyMenu(touch));
		input.AddTouchListener(screenCollider.gameObject, (bool touch, Vector2 pos) => OnTouchScreen(touch, pos));
		input.AddButtonListener(gameObject, (bool press) => OnButtonShoot(press, Vector2.zero), InputButtonListener.ButtonType.Shoot);
		input.AddButtonListener(gameObject, OnButtonMageA, InputButtonListener.ButtonType.MageA);
		input.AddButtonListener(gameObject, OnButtonMageB, InputButtonListener.ButtonType.MageB);
		input.AddButtonListener(gameObject, OnCancel, InputButtonListener.ButtonType.Cancel);
		input.AddButtonListener(gameObject, (bool press) => { if (!press) TogglePauseAndOpenShop(false); }, InputButtonListener.ButtonType.Pause);
		input.AddButtonListener(gameObject, (bool press) => TreasureLayer.GetThis().PickCoin(press), InputButtonListener.ButtonType.PickCoinsGems);
		input.AddAxisListener(gameObject, (float axis) => OnButtonPointY(axis, InputButtonListener.ButtonType.AnalogPointY), InputButtonListener.ButtonType.AnalogPointY);
		input.AddAxisListener(gameObject, (float axis) => OnButtonPointY(axis, InputButtonListener.ButtonType.DigitalPointY), InputButtonListener.ButtonType.DigitalPointY);
		input.AddAxisListener(gameObject, (float axis) => OnButtonPointX(axis, InputButtonListener.ButtonType.AnalogPointX), InputButtonListener.ButtonType.AnalogPointX);
		input.AddAxisListener(gameObject, (float axis) => OnButtonPointX(axis, InputButtonListener.ButtonType.DigitalPointX), InputButtonListener.ButtonType.DigitalPointX);
		DestroyOld(transform, "input_cooldown");
		inputCooldownX = InputCooldown.Init(transform, InputButtonListener.ButtonType.AnalogPointX, InputButtonListener.ButtonType.DigitalPointX);
		inputCooldownY = InputCooldown.Init(transform, InputButtonListener.ButtonType.AnalogPointY, InputButtonListener.ButtonType.DigitalPointY);
	}

	public void ActivateAllInput()
	{
		InputManager.enabled = true;
	}

#endregion

#region start

	public virtual void GameStart()
	{
		StartCoroutine(GameStartIE());
	}

	IEnumerator GameStartIE()
	{
		MessageGameStart.Modes mode = MessageGameStart.Modes.Normal;
		if (stageType == "Time") mode = MessageGameStart.Modes.Timed;
		else if (stageType == "Puzzle") mode = MessageGameStart.Modes.Puzzle;
		else if (stageType == "Bomb") mode = MessageGameStart.Modes.Bomb;
		messageGameStart = MessageGameStart.EventGameStart(mode);
		messageGameStart.transform.parent = transform;
		messageGameStart.StartEvent();
		// The banner calls GameStartDidFinish once it has played out.
		yield return new WaitForSeconds(2f);
		messageGameStart.FinishGameStart();
	}

	public virtual void GameStartDidFinish()
	{
		gameStatus = GameStatus.Idle;
		ActivateAllInput();
		StartCoroutine(enemyGrid.moveAllEnemiesWithJumps(initialColumns, gameObject, "WillMakeNextSpellReady"));
	}

	/// <summary>
	/// The time and puzzle tutorials are marked as played here; the candy tutorial marks itself.
	/// </summary>
	public void StartAfterTutorial()
	{
		if (this is TutorialTimedMode)
			PlayerData.GetThis().timeModeTutorialPlayed = true;
		if (this is TutorialPuzzleMode)
			PlayerData.GetThis().puzzleModeTutorialPlayed = true;
		PlayerData.GetThis().SaveSharedPlayerData();
		GameStart();
	}

#endregion

#region spells

	public void WillMakeNextSpellReady()
	{
		if (gameStatus == GameStatus.Over || gameStatus == GameStatus.Complete || gameStatus == GameStatus.CompleteWaitingForTreasures)
			return;
		MakeNextSpellReady();
	}

	/// <summary>
	/// The colour comes from the puzzle's spell list, or else by weight from the colours left on
	/// the board. A puzzle with no spell left is lost. Each ready spell is an undo step.
	/// </summary>
	public virtual void MakeNextSpellReady()
	{
		if (stageType == "Puzzle")
		{
			if (spellsShoot >= spells.Count)
			{
				GameOver();
				return;
			}
			MakeNextSpellReadyWithColor(Config.GetThis().SpriteColorForString(spells[spellsShoot]), true);
			gameUIA.NextSpellsUpdateWithSpellsArray(spells, spellsShoot);
		}
		else
		{
			MakeNextSpellReadyWithColor(currentCicle == 0 && spellsShoot == 0 ? NextColor() : nextSpellColor, true);
			nextSpellColor = NextColor();
			gameUIA.SetNextSpriteColor(nextSpellColor);
		}
		SaveUndoStep();
	}

	Config.SpriteColor NextColor()
	{
		return NextColorHandler.GetThis().NextColorWithCount(enemyGrid.ColorCount(), enemyGrid.ColorEnemyCount());
	}

	public void MakeNextSpellReadyWithColor(Config.SpriteColor color, bool show)
	{
		currentSpellColor = color;
		gameStatus = GameStatus.SpellReady;
		spell_ready.Activate();
		if (show)
			StartCoroutine(spell_ready.ShowWithSpriteColor(color));
		else
			spell_ready.SetSpriteColor(color);
		ActivateAimingUI();
	}

	public void ChangeSpellReadyWithColor(Config.SpriteColor color)
	{
		MakeNextSpellReadyWithColor(color, true);
	}

	public Config.SpriteColor CurrentActiveSpellColor()
	{
		return currentSpellColor;
	}

	public virtual void ShootSpell()
	{
		if (gameStatus != GameStatus.SpellReady)
			return;
		gameStatus = GameStatus.Idle;
		isShootSpell = true;
		spellsShoot++;
		spellsToNewCicle--;
		DeactivateAimingUI();
		spell_ready.Deactivate();
		StartCoroutine(witch.shoot());
		float angle = finalAngle * Mathf.Deg2Rad;
		spell.spellWithColor(currentSpellColor, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * kSpellSpeed, spell_ready.transform.position);
	}

	public void spellDidCollideWithColumn(int column, int row)
	{
		enemyGrid.InsertEnemyForCollidedSpell(spell, column, row);
	}

	/// <summary>
	/// A spell that crosses the whole board sticks to the head column, at its height; with no free
	/// cell there the shot is simply lost.
	/// </summary>
	public virtual void SpellDidLeftScreen()
	{
		int enemies = enemyGrid.AllEnemies().Count;
		enemyGrid.insertEnemyWithSpellY(spell.transform.position.y, spell.spellColor);
		if (enemyGrid.AllEnemies().Count == enemies)
			spellCollisionDidEnd();
	}

	/// <summary>
	/// The unisheep destroys the enemy nearest the centre every kPetShootsToActivate spells.
	/// </summary>
	public void spellCollisionDidEnd()
	{
		isShootSpell = false;
		if (pet is PetUnisheep && --petShootsToActivate <= 0 && !enemyGrid.IsGridClear())
		{
			petShootsToActivate = kPetShootsToActivate;
			StartCoroutine(pet.DestroyEnemy(enemyGrid.centerMostEnemyNotImmuneToWarlock(null)));
			return;
		}
		CheckForNextCicleWithEndTarget(gameObject, "WillMakeNextSpellReady");
	}

	public void UnisheepShootDidEnd()
	{
		CheckCascadeWithEndTarget(gameObject, "PetShootDidEnd");
	}

	void PetShootDidEnd()
	{
		CheckForNextCicleWithEndTarget(gameObject, "WillMakeNextSpellReady");
	}

	/// <summary>
	/// The number of enemies sent away in the combo. Nothing in the battle counts them.
	/// </summary>
	public void comboDidEndWithEnemyCount(int count)
	{
	}

	public void CheckCascadeWithEndTarget(GameObject target, string selector)
	{
		enemyGrid.CheckCascadeWithEndTarget(target, selector);
	}

#endregion

#region cicles

	/// <summary>
	/// A clear board with no stage column left is complete. A clear board with columns left, or
	/// a cycle with no spell left, brings the next column. Otherwise selector is sent at once; a
	/// new cycle sends it after the walk.
	/// </summary>
	public virtual void CheckForNextCicleWithEndTarget(GameObject target, string selector)
	{
		cicleEndTarget = target;
		cicleEndSelector = selector;
		if (gameStatus == GameStatus.Over || gameStatus == GameStatus.Complete || gameStatus == GameStatus.CompleteWaitingForTreasures)
			return;
		if (enemyGrid.IsGridClear() && enemyGrid.IsNextJumpWall())
			GameComplete();
		else if (enemyGrid.IsGridClear() || (spellsForCicle > 0 && spellsToNewCicle <= 0))
			NextCicle();
		else if (target != null)
			target.SendMessage(selector);
	}

	public virtual void NextCicle()
	{
		StartCoroutine(MoveEnemies());
	}

	IEnumerator MoveEnemies()
	{
		gameStatus = GameStatus.Idle;
		currentCicle++;
		spellsToNewCicle = spellsForCicle;
		yield return StartCoroutine(enemyGrid.insertColumnAmount(1, false));
		yield return StartCoroutine(enemyGrid.moveAllEnemiesWithJumps(1, null, null));
		EnemiesDidMove();
	}

	/// <summary>
	/// Past the last column the magic protection book burns the last columns once, then the
	/// lovehamster pushes the board back once; after both it is game over.
	/// </summary>
	void EnemiesDidMove()
	{
		ShowWarning(enemyGrid.ColumnCount() == Config.GetThis().kMaxNumOfColumns);
		if (enemyGrid.ColumnCount() > Config.GetThis().kMaxNumOfColumns)
		{
			if (electricBarrier)
			{
				electricBarrier = false;
				enemyGrid.destroyEnemiesByElectricBarrier();
			}
			else if (pet != null && pet.isLovehamsterAvailable)
				StartCoroutine(pet.LovehamsterLoveAnimation());
			else
				GameOver();
		}
		else if (cicleEndTarget != null)
			cicleEndTarget.SendMessage(cicleEndSelector);
	}

	/// <summary>
	/// One walk from the end the warning shows and the enemies scream, until they are pushed back
	/// or the battle ends.
	/// </summary>
	void ShowWarning(bool show)
	{
		Transform warning = transform.Find("warning");
		if (show && warning == null)
		{
			CacheManager.GetThis().GetFromCache("warning", "objects").transform.parent = transform;
			enemyGrid.DoAllEnemiesScream();
		}
		else if (!show && warning != null)
		{
			CacheManager.GetThis().ReturnToCache(warning.gameObject);
			enemyGrid.StopAllEnemiesScream();
		}
	}

	public void electricBarrierDestructionDidFinish()
	{
		EnemiesDidMove();
	}

	public void LovehamsterShootDidEnd()
	{
		StartCoroutine(enemyGrid.moveAllEnemiesWithJumps(-kLovehamsterJumps, gameObject, "EnemiesDidMove"));
	}

#endregion

#region end

	/// <summary>
	/// The board is clear: the treasures left must be picked before the stage completes.
	/// </summary>
	public virtual void GameComplete()
	{
		gameStatus = GameStatus.CompleteWaitingForTreasures;
		ShowWarning(false);
		DeactivateAimingUI();
		spell_ready.Deactivate();
		CheckGameComplete();
	}

	public virtual void CheckGameComplete()
	{
		if (gameStatus == GameStatus.CompleteWaitingForTreasures && treasureLayer.NumberOfTreasures() == 0)
		{
			gameStatus = GameStatus.Complete;
			AudioManager.StopAllLoopedSound();
			ShowGameComplete();
		}
	}

	/// <summary>
	/// Unused bottles are paid in gold before the panel shows what was earned.
	/// </summary>
	void ShowGameComplete()
	{
		int bottles = currentTurnGamePlayerData_.sodaBottles;
		currentTurnGamePlayerData_.AddGold(treasureLayer.TradeSodaBottlesForGold(bottles));
		MessageGameComplete message = MessageGameComplete.EventGameComplete(MessageGameComplete.Modes.Normal);
		message.name = "game_complete";
		message.transform.parent = transform;
		message.GetComponentInChildren<MessageGameCompleteInfo>().InitMessageGame(currentTurnGamePlayerData_.CollectedGold(), bottles, treasureLayer.SodaBottlesGoldValue(), currentTurnGamePlayerData_.gold, battleTime, MedalForTime());
	}

	public void ShowGameCompleteMedalsMessage()
	{
		MessageGameCompleteMedals medals = transform.Find("game_complete").GetComponentInChildren<MessageGameCompleteMedals>(true);
		medals.gameObject.SetActive(true);
		medals.InitMessageGameCompleteMedals(stageDictionary.GetFloat("GoldTime", 0f), stageDictionary.GetFloat("SilverTime", 0f));
	}

	/// <summary>
	/// Gold up to "GoldTime" seconds, silver up to "SilverTime", bronze after.
	/// </summary>
	public Config.MedalType MedalForTime()
	{
		if (battleTime <= stageDictionary.GetFloat("GoldTime", 0f))
			return Config.MedalType.Gold;
		if (battleTime <= stageDictionary.GetFloat("SilverTime", 0f))
			return Config.MedalType.Silver;
		return Config.MedalType.Bronze;
	}

	/// <summary>
	/// Keeps the gold and items of the battle, gives the city its medal and time, and leaves for
	/// the map; the stage played after the first tutorial leaves for the intro instead.
	/// </summary>
	public virtual void GameCompleteDidFinish()
	{
		PlayerData playerData = PlayerData.GetThis();
		playerData.endGameStatus = GameStatus.Complete;
		KeepBattleGold();
		if (!stageName.StartsWith("tutorial"))
		{
			playerData.setMedalForCurrentCity(MedalForTime());
			playerData.SetTimeForCurrentCity(battleTime);
		}
		CandyMenu().SaveCandyData();
		playerData.SaveSharedPlayerData();
		SceneManager.GetThis().ChangeLayer(stageName == "tutorialBasic_stage" ? "RunIntroScene" : "RunGameCompleteScene");
	}

	protected void KeepBattleGold()
	{
		int goldEarned = currentTurnGamePlayerData_.gold - PlayerData.GetThis().gold;
		if (goldEarned > 0)
			PlayerData.GetThis().totalGold += goldEarned;
		PlayerData.GetThis().gold = currentTurnGamePlayerData_.gold;
	}

	void GameOver()
	{
		gameStatus = GameStatus.Over;
		ShowWarning(false);
		DeactivateAimingUI();
		spell_ready.Deactivate();
		EventGameOver.GetThis().Init(enemyGrid.enemiesForGameOver());
	}

	/// <summary>
	/// A chewing gum continues the battle: one owned is offered, or one to buy if the gold is
	/// there. The tutorials and a battle out of time have no continue.
	/// </summary>
	public void GameOverEventDidFinish()
	{
		bool canContinue = !isTutorialGame && !TimeIsUp();
		if (canContinue && HasChewingGum())
			PopupGameOverContinue.Init(transform);
		else if (canContinue && currentTurnGamePlayerData_.gold >= ShopLayer.GetThis().shopInGameChewingGumPrice)
			PopupGameoverBuyChewingGums.Init(transform);
		else
			DidNotBuyContinue();
	}

	public void BurntAnimation()
	{
		witch.DoBurntAnimation();
		if (warlockA != null) warlockA.DoBurntAnimation();
		if (warlockB != null) warlockB.DoBurntAnimation();
	}

	public void DidNotBuyContinue()
	{
		MessageGameOver.EventGameOver(MessageGameOver.Modes.Normal).transform.parent = transform;
	}

	public void GameOverDidFinish()
	{
		PlayerData.GetThis().endGameStatus = GameStatus.Over;
		KeepBattleGold();
		CandyMenu().SaveCandyData();
		PlayerData.GetThis().SaveSharedPlayerData();
		// Sent by name: the first tutorial has its own RunGameOverScene that plays it again.
		SendMessage("RunGameOverScene");
	}

	void RunGameOverScene()
	{
		SceneManager.GetThis().ChangeLayer("RunGameOverScene");
	}

#endregion

#region items

	public bool HasChewingGum()
	{
		return CandyMenu().HasChewingGums();
	}

	public void UseChewingGum()
	{
		ThrowChewingGum();
	}

	public void UseChewingGumFromGameover()
	{
		CandyMenu().GameoverContinueUsed();
		witch.DoIdleAnimation();
		ThrowChewingGum();
	}

	void ThrowChewingGum()
	{
		gameStatus = GameStatus.Idle;
		DeactivateAimingUI();
		spell_ready.Deactivate();
		witch.DoChewingGumAnimation();
		ChewingGum.ChewingGumWithPosition(new Vector3(witch.transform.position.x + 300f, 0f, -150f));
	}

	public void DestroyEnemiesByChewingGum()
	{
		enemyGrid.DestroyAllEnemiesByChewingGum();
	}

	public void ChewingGumFinished()
	{
		gameStatus = GameStatus.Idle;
		CheckForNextCicleWithEndTarget(gameObject, "WillMakeNextSpellReady");
	}

	void SaveUndoStep()
	{
		UndoSaveDataArray undo = UndoSaveDataArray.GetThis();
		undo.PrepareNewStep();
		undo.SetGoldForCurrentStep(currentTurnGamePlayerData_.gold);
		undo.SetManaBottlesForCurrentStep(currentTurnGamePlayerData_.sodaBottles);
		undo.SetCandyCountForCurrentStep((int[])CandyMenu().CandyCount().Clone());
		undo.SetGumsForCurrentStep(CandyMenu().chewingGum);
		undo.SetCurrentColorForCurrentStep(currentSpellColor);
		undo.SetNextColorForCurrentStep(nextSpellColor);
		undo.SetPetShootsToActivateForCurrentStep(petShootsToActivate);
		undo.SetElectricBarrierForCurrentStep(electricBarrier);
		undo.SetCurrentCicleForCurrentStep(currentCicle);
		undo.SetSpellsForNewCicleForCurrentStep(spellsToNewCicle);
		undo.SetSpellsShootForCurrentStep(spellsShoot);
		undo.SetLastPlistCreatedColumnForCurrentStep(enemyGrid.lastPlistColumnCreated);
		undo.SetFirstGridColumnIsEvenForCurrentStep(enemyGrid.firstGridColumnIsEven);
		undo.SetWallColumnsForCurrentStep(enemyGrid.WallColumns());
		undo.SetEnemyGridForCurrentStep(enemyGrid.EnemyGridAsColorArray());
	}

	/// <summary>
	/// Puts back the battle as it was when the previous spell was ready; that step becomes the
	/// current one.
	/// </summary>
	public IEnumerator UseUndoItem()
	{
		UndoSaveData data = UndoSaveDataArray.GetThis().LastSaveStep();
		UndoSaveDataArray.GetThis().RemoveLastSaveStep();
		gameStatus = GameStatus.Idle;
		enemyGrid.firstGridColumnIsEven = data.firstGridColumnIsEven;
		yield return StartCoroutine(enemyGrid.SetEnemiesWithArray(data.enemyGridArray));
		enemyGrid.lastPlistColumnCreated = data.lastPlistCreatedColumn;
		enemyGrid.MoveWallToColumn(data.wallColumns);
		currentTurnGamePlayerData_.gold = data.gold;
		currentTurnGamePlayerData_.SetSodaBottles(data.manaBottles);
		petShootsToActivate = data.petShootsToActivate;
		electricBarrier = data.electricBarrier;
		currentCicle = data.currentCicle;
		spellsToNewCicle = data.spellsToNewCicle;
		spellsShoot = data.spellsShoot;
		nextSpellColor = data.nextColor;
		System.Array.Copy(data.CandyCount(), CandyMenu().CandyCount(), data.CandyCount().Length);
		CandyMenu().chewingGum = data.gumCount;
		CandyMenu().UpdateLabels();
		UpdateSodaBottles();
		currentTurnGamePlayerData_.UpdateGoldCounter();
		gameUIA.SetNextSpriteColor(nextSpellColor);
		MakeNextSpellReadyWithColor(data.currentColor, true);
	}

	public void AddSodaBottleWithColumn(int column, int row)
	{
		treasureLayer.AddSodaBottleWithColumn(column, row, currentTurnGamePlayerData_);
	}

	public bool SodaBottlesMaxed()
	{
		return currentTurnGamePlayerData_.SodaBottlesMaxed();
	}

	public void UpdateSodaBottles()
	{
		currentTurnGamePlayerData_.gameUI.UpdateSodaBottles();
	}

	public int getCurrentSoda()
	{
		return currentTurnGamePlayerData_.sodaBottles;
	}

	public void AddCoinsWithTotalValue(int totalValue, int column, int row)
	{
		treasureLayer.AddCoinsWithTotalValue(totalValue, column, row, currentTurnGamePlayerData_);
	}

	public void updateAndShowGoldCounters()
	{
		gamePlayerDataA.UpdateAndShowGoldCounter();
		if (gamePlayerDataB != null)
			gamePlayerDataB.UpdateAndShowGoldCounter();
	}

	public void WillRemoveTreasure(GameObject treasure)
	{
		treasureLayer.RemoveTreasure(treasure, true);
	}

#endregion

#region menus

	public CandyLayer CandyMenu()
	{
		return currentTurnGamePlayerData_.CandyMenu();
	}

	/// <summary>
	/// A press opens the closed menu while a spell is ready, or closes the open one.
	/// </summary>
	public void OnTouchCandyMenu(bool touch)
	{
		if (!touch)
			return;
		CandyLayer menu = CandyMenu();
		if (menu.status == CandyLayer.CandyMenuStatus.Closed && gameStatus == GameStatus.SpellReady)
		{
			gameStatus = GameStatus.CandyMenu;
			DeactivateAimingUI();
			StartCoroutine(menu.OpenMenu());
		}
		else if (menu.status == CandyLayer.CandyMenuStatus.Open)
			StartCoroutine(menu.CloseMenuWithEndTarget(menu.gameObject, "CloseMenuDidFinish"));
	}

	public virtual void ToggleCandyMenuDidFinish()
	{
		if (CandyMenu().status == CandyLayer.CandyMenuStatus.Closed && gameStatus == GameStatus.CandyMenu)
		{
			gameStatus = GameStatus.SpellReady;
			ActivateAimingUI();
		}
	}

	/// <summary>
	/// Pauses with the shop or the pause menu while a spell is ready; a second call closes either
	/// and resumes.
	/// </summary>
	public void TogglePauseAndOpenShop(bool shop)
	{
		if (gamePaused)
		{
			gamePaused = false;
			gameStatus = statusBeforePause;
			InputManager.actualTag = "Layer";
			if (shopInGame != null)
			{
				StartCoroutine(gameUIA.CloseShopInGame());
				CacheManager.GetThis().ReturnToCache(shopInGame.gameObject);
				shopInGame = null;
			}
			else
			{
				gameUIA.ClosePauseMenu();
				CacheManager.GetThis().ReturnToCache(transform.Find("pause_menu").gameObject);
			}
		}
		else if (gameStatus == GameStatus.SpellReady)
		{
			gamePaused = true;
			statusBeforePause = gameStatus;
			gameStatus = GameStatus.Buying;
			GameObject menu = CacheManager.GetThis().GetFromCache(shop ? "shop_in_game" : "pause_menu", shop ? "shop" : "objects");
			menu.name = shop ? "shop_in_game" : "pause_menu";
			menu.transform.parent = transform;
			if (shop)
			{
				shopInGame = menu.GetComponent<ShopInGame>().Init();
				StartCoroutine(gameUIA.OpenShopInGame());
			}
			else
				gameUIA.OpenPauseMenu();
		}
	}

	public void ShopReorder(bool toFront)
	{
		gameUIA.ShopReorder(toFront);
	}

#endregion

#region input

	public void OnTouchShooter(bool touch)
	{
		if (touch)
			triggerAura.activateAura();
		else
		{
			triggerAura.deactivateAura();
			ShootSpell();
		}
	}

	public void OnMoveShooter(Vector2 pos)
	{
		if (gameStatus == GameStatus.SpellReady)
			updateAimingAngleWithTouchPoint(pos.y);
	}

	/// <summary>
	/// A drag off the shooter drops the aim: the release there shoots nothing.
	/// </summary>
	public void CancelAiming()
	{
		if (!triggerAura.bActive)
			return;
		triggerAura.deactivateAura();
		updateAimingAngleWithTouchPoint(0f);
		AudioManager.PlaySound(SFX_spell_cancel);
	}

	public void updateAimingAngleWithTouchPoint(float posY)
	{
		posY = Mathf.Clamp(posY, bottomMargin, -bottomMargin);
		triggerButton.position = new Vector3(triggerButton.position.x, posY, triggerButton.position.z);
		finalAngle = maxAngle - (posY - bottomMargin) * angleCoefficient;
		aimingArrow.rotation = Quaternion.Euler(0f, 0f, finalAngle);
	}

	public void ActivateAimingUI()
	{
		aimingArrow.gameObject.SetActive(true);
		aimingArrow.GetComponent<AimingArrow>().SetColor(currentSpellColor);
	}

	public void DeactivateAimingUI()
	{
		aimingArrow.gameObject.SetActive(false);
		triggerAura.deactivateAura();
	}

	/// <summary>
	/// A press shoots the ready spell, or the active warlock while it waits for its shot.
	/// </summary>
	public virtual void OnButtonShoot(bool press, Vector2 pos)
	{
		if (!press)
			return;
		if (activeWarlock != null && waitingForTouch && touchAction != "slider")
			activeWarlock.Shoot();
		else
			ShootSpell();
	}

	void OnTouchScreen(bool touch, Vector2 pos)
	{
		if (activeWarlock == null || !waitingForTouch || touchAction == "slider")
			return;
		if (touch && touchAction == "selector")
		{
			Vector2 cell = enemyGrid.rowColForPosition(pos);
			activeWarlock.selector.MoveTo((int)cell.x, (int)cell.y);
		}
		else if (!touch)
			activeWarlock.Shoot();
	}

	public void OnButtonMageA(bool press)
	{
		if (warlockA != null)
			warlockA.OnTouchMage(press);
	}

	public void OnButtonMageB(bool press)
	{
		if (warlockB != null)
			warlockB.OnTouchMage(press);
	}

	public void OnButtonPointX(float axis, InputButtonListener.ButtonType type = InputButtonListener.ButtonType.AnalogPointX)
	{
		if (activeWarlock != null && activeWarlock.selector != null && inputCooldownX.Move(type, axis))
			activeWarlock.selector.Move(axis > 0 ? Menu.Arrow.Right : Menu.Arrow.Left);
	}

	/// <summary>
	/// Moves the active warlock's selector, or else the trigger.
	/// </summary>
	public void OnButtonPointY(float axis, InputButtonListener.ButtonType type = InputButtonListener.ButtonType.AnalogPointY)
	{
		if (activeWarlock != null && activeWarlock.selector != null)
		{
			if (inputCooldownY.Move(type, axis))
				activeWarlock.selector.Move(axis > 0 ? Menu.Arrow.Up : Menu.Arrow.Down);
		}
		else if (gameStatus == GameStatus.SpellReady)
			updateAimingAngleWithTouchPoint(triggerButton.position.y + axis * InputManager.ArrowSpeed);
	}

	/// <summary>
	/// A release cancels the active warlock, or closes the candy menu, or pauses.
	/// </summary>
	public void OnCancel(bool press)
	{
		if (press)
			return;
		if (activeWarlock != null)
			activeWarlock.Cancel();
		else if (CandyMenu().status == CandyLayer.CandyMenuStatus.Open)
			OnTouchCandyMenu(true);
		else
			TogglePauseAndOpenShop(false);
	}

	public virtual void startWaitingForTouch(string action)
	{
		waitingForTouch = true;
		touchAction = action;
		screenCollider.gameObject.SetActive(true);
		// Nostradamus' slide takes the collider's touch; the warlock tutorials keep their own.
		if (!(this is TutorialWarlockLayer))
			InputManager.GetThis().AddTouchListener(screenCollider.gameObject, (bool touch, Vector2 pos) => OnTouchScreen(touch, pos));
	}

	public virtual void stopWaitingForTouch()
	{
		waitingForTouch = false;
		screenCollider.gameObject.SetActive(false);
	}

	public void startWaitingForOgmiosMenu()
	{
		waitingForOgmiosMenu = true;
	}

	public void stopWaitingForOgmiosMenu()
	{
		waitingForOgmiosMenu = false;
	}

	public void StartWaitingForSlideWithSlide(Transform _slide)
	{
		slide = _slide;
	}

	public void stopWaitingForSlide()
	{
		slide = null;
	}

#endregion

#region warlocks

	/// <summary>
	/// A warlock charges only while a spell is ready and the bottles pay for it; otherwise the soda
	/// bar blinks.
	/// </summary>
	public virtual void startActivatingWarlock(Warlock warlock)
	{
		if (gameStatus == GameStatus.SpellReady && activeWarlock == null && (PlayerData.mode == PlayerData.Mode.FullUnlock || currentTurnGamePlayerData_.sodaBottles >= warlock.ManaCost()))
		{
			activatingWarlock = warlock;
			warlock.StartActivating();
		}
		else
			currentTurnGamePlayerData_.gameUI.SodaBarRedBlink();
	}

	public virtual void warlockDidActivate()
	{
		activeWarlock = activatingWarlock;
		gameStatus = GameStatus.Idle;
		DeactivateAimingUI();
	}

	public void warlockDidCancel(Warlock warlock)
	{
		activeWarlock = null;
		stopWaitingForTouch();
		SpellReadyAgain();
	}

	public void WarlockDeactivate()
	{
	}

	public virtual void WarlockShootDidStart()
	{
		gameStatus = GameStatus.Idle;
	}

	public virtual void WarlockDidShootWithIsLastShoot(bool isLastShoot)
	{
		if (isLastShoot)
			WarlockShootDidEnd();
		else
			CheckForNextCicleWithEndTarget(gameObject, "WarlockUpdateSelector");
	}

	public virtual void WarlockShootDidEnd()
	{
		activeWarlock = null;
		ShowWarning(enemyGrid.ColumnCount() == Config.GetThis().kMaxNumOfColumns);
		CheckForNextCicleWithEndTarget(gameObject, "SpellReadyAgain");
	}

	void WarlockUpdateSelector()
	{
		if (activeWarlock != null && activeWarlock.selector != null)
			activeWarlock.selector.MoveToCenter();
	}

	// The spell that was ready before the warlock stays ready.
	void SpellReadyAgain()
	{
		gameStatus = GameStatus.SpellReady;
		spell_ready.Activate();
		ActivateAimingUI();
	}

	public void warlockOgmiosSelection(int columns)
	{
		enemyGrid.UnselectAllEnemies();
		enemyGrid.selectEnemiesForLastColumns(columns);
	}

#endregion

#region effects

	public IEnumerator ShakeScreen()
	{
		return ShakeScreen(transform);
	}

	/// <summary>Shakes a layer for a few frames and puts it back where it was.</summary>
	public static IEnumerator ShakeScreen(Transform layer)
	{
		Vector3 position = layer.position;
		for (int i = 0; i < 8; i++)
		{
			layer.position = position + new Vector3(Random.Range(-12f, 12f), Random.Range(-12f, 12f), 0f);
			yield return null;
		}
		layer.position = position;
	}

	public void CreateWhiteScreen()
	{
		if (transform.Find("whiteScreen") != null)
			return;
		GameObject whiteScreen = CacheManager.GetThis().GetFromCache("colored", "images");
		whiteScreen.name = "whiteScreen";
		whiteScreen.transform.parent = transform;
		whiteScreen.transform.localPosition = new Vector3(0f, 0f, -300f);
		whiteScreen.transform.localScale = new Vector3(1020f, 600f, 1f);
		whiteScreen.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// Darkens the board for a warlock's shot; enemies made meanwhile read spritesToblack.
	/// </summary>
	public void tintScreenToBlack()
	{
		TintScreen(true, new Color(0.1254f, 0.1254f, 0.1254f));
	}

	public void tintBackScreen()
	{
		TintScreen(false, Color.white);
	}

	void TintScreen(bool black, Color color)
	{
		spritesToblack = black;
		if (background != null)
			StartCoroutine(TintTo.GetThis().Run(background, 0.3f, color));
		foreach (Enemy enemy in enemyGrid.AllEnemies())
			StartCoroutine(TintTo.GetThis().Run(enemy.transform, 0.3f, color));
		gameUIA.TintToBlack(black);
		spell_ready.TintToBlack(black);
	}

#endregion
}
