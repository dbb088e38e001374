using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GameLayerTests : EngineTest
{
	// The battle layer as SceneManager starts it, with the grid child it finds by name.
	static GameLayer Battle(string stage)
	{
		// The layer's object is named Layer and the grid is added as its child before
		// InitWithStage runs, because the init looks for the grid among its children.
		GameObject go = new GameObject("Layer");
		GameLayer layer = go.AddComponent<GameLayer>();
		new GameObject("EnemyGrid").AddComponent<EnemyGrid>().transform.parent = go.transform;
		layer.InitWithStage(stage);
		return layer;
	}

	[Fact]
	public void InitWithStageReadsTheStageAndHandsItToTheGrid()
	{
		// The checks cover the stage file's EnemiesForCombo value of 3, a spell cycle of 6 and a
		// grid whose next jump is not a wall.
		GameLayer layer = Battle("map01_stage01");
		// The layer registers itself as the instance that GetThis returns.
		Assert.Same(layer, GameLayer.GetThis());
		Assert.Equal(3, layer.stageDictionary.GetInt("EnemiesForCombo"));
		Assert.Equal(6, layer.spellsToNewCicle);
		Assert.False(layer.enemyGrid.IsNextJumpWall());
	}

	static void Prefab(string path, params System.Type[] components)
	{
		// Each call to the factory builds a new object named by the path, carrying the given
		// components and nothing else.
		Resources.RegisterPrefab(path, () => new GameObject(path, components));
	}

	// The battle with the managers, and the candy menu whose items its end saves. A prefab
	// stand-in has only the children and components that the path touches.
	static GameLayer BattleToEnd(string stage)
	{
		// This registers the managers, the camera, the loading screen and a map_scene layer, so
		// that the end of the battle can change scene to the map.
		SceneChangeTo("map_scene");
		AudioManager.Initialize();
		// The Popup audio category is set to 1.
		AudioManager.SetAudioCategoryValue("Popup", 1);
		GameLayer layer = Battle(stage);
		Resources.RegisterPrefab("objects/candy_menu", () =>
		{
			Transform menu = new GameObject("candy_menu", typeof(SpriteRenderer)).transform;
			Transform gum = Child(menu, "gum_menu");
			// The seven colour buttons hang under the menu itself, and obj1 and obj2 hang under
			// gum_menu; each button gets the numbers, colorbind, no_candy and image children.
			foreach (string name in new[] { "red", "blue", "green", "yellow", "orange", "purple", "pink", "obj1", "obj2" })
			{
				Transform button = Child(Child(name.StartsWith("obj") ? gum : menu, "button_" + name, typeof(MenuButton)), "button");
				// Each number display gets ten empty sprite slots.
				Child(button, "numbers", typeof(Numbers)).GetComponent<Numbers>().sprites = new Sprite[10];
				Child(button, "colorbind");
				Child(button, "no_candy");
				Child(button, "image", typeof(SpriteRenderer));
			}
			return menu.gameObject.AddComponent<CandyLayer>().gameObject;
		});
		Prefab("particles/candy_menu_rotation", typeof(ParticleSystem));
		Prefab("objects/input_cooldown", typeof(InputCooldown));
		layer.gameUIA = Make<GameUI>();
		layer.gameUIA.candyMenu = CandyLayer.CandyMenu(Vector3.zero);
		// The same GamePlayerData instance serves as both player A and the current turn's data, so
		// gold set through either one is seen by the other.
		layer.gamePlayerDataA = layer.currentTurnGamePlayerData_ = new GamePlayerData();
		// The battle starts with the gold the player already owns.
		layer.gamePlayerDataA.InitWithGold(PlayerData.GetThis().gold, 0, false);
		return layer;
	}

	[Fact]
	public void TheCompleteGivesTheCityItsMedalAndTimeKeepsTheGoldAndLeavesForTheMap()
	{
		PlayerData playerData = PlayerData.GetThis();
		playerData.currentCity = "city01";
		playerData.gold = 100;
		GameLayer layer = BattleToEnd("map01_stage01");
		// With 100 gold saved and 400 held at the end, the expected totalGold of 300 is the 300
		// earned in this battle.
		layer.currentTurnGamePlayerData_.gold = 400;
		layer.battleTime = 150f;

		// The 150 frames let the end sequence, the fade and the change to map_scene run their
		// course before the checks.
		layer.GameCompleteDidFinish();
		EngineLoop.RunFrames(150);

		// A finish in 150 seconds is expected to earn a silver medal, which counts as two stars,
		// and the 150 seconds are stored as the city's time.
		Assert.Equal(Config.MedalType.Silver, playerData.MedalForCity("city01", "map01"));
		Assert.Equal(2, playerData.ObtainedStars());
		Assert.Equal(150f, playerData.TimeForCity("city01", "map01"));
		Assert.Equal(400, playerData.gold);
		Assert.Equal(300, playerData.totalGold);
		Assert.Equal(GameLayer.GameStatus.Complete, playerData.endGameStatus);
		Assert.NotNull(GameObject.Find("map_scene"));
	}

	// The battle's shooter, witch and the game over's banner, popups and gum.
	static GameLayer ArmedBattle(string stage)
	{
		GameLayer layer = BattleToEnd(stage);
		// The shooter and its trigger child, the spell ready object with its Spell, Pulse Aura and
		// spell_ready children, and the fired spell are all children of the layer, and InitShooter
		// runs only once they exist.
		Transform shooter = Child(layer.transform, "shooter", typeof(Animator));
		Child(shooter, "trigger", typeof(TriggerAura));
		Transform spellReady = Child(layer.transform, "spell_ready_obj");
		Child(spellReady, "Spell", typeof(Animator), typeof(SpriteRenderer));
		Child(spellReady, "Pulse Aura", typeof(Animator), typeof(SpriteRenderer));
		Child(spellReady, "spell_ready", typeof(ParticleSystem));
		spellReady.gameObject.AddComponent<SpellReady>();
		Child(layer.transform, "spell", typeof(SpellFired), typeof(Animator), typeof(SpriteRenderer));
		Prefab("particles/spell_fired", typeof(ParticleSystem));
		Prefab("objects/aiming_arrow", typeof(AimingArrow), typeof(SpriteRenderer));
		layer.InitShooter();
		Make<WitchGame>();
		Prefab("witch/Witch_normal", typeof(Animator));
		// The dress and spellbooks are set up before the witch, which uses the Witch_normal prefab
		// registered just above.
		layer.SetupDressAndSpellbooks();
		layer.SetupWitch();
		Prefab("objects/event_game_over", typeof(EventGameOver));
		// The popup offers a firstButton and a secondButton, and each has a text mesh under
		// button/text.
		Resources.RegisterPrefab("popups/popup", () =>
		{
			Transform popup = new GameObject("popup").transform;
			Child(popup, "text", typeof(TextMesh), typeof(MeshRenderer));
			foreach (string name in new[] { "firstButton", "secondButton" })
				Child(Child(Child(popup, name, typeof(MenuButton)), "button"), "text", typeof(TextMesh), typeof(MeshRenderer));
			return popup.gameObject;
		});
		Prefab("objects/bubblegum", typeof(ChewingGum), typeof(SpriteRenderer));
		Prefab("particles/chewing_gum_scaling", typeof(ParticleSystem));
		// The banner has Singleplayer and Multiplayer children and a Text child.
		Resources.RegisterPrefab("messages/game_over", () =>
		{
			Transform banner = new GameObject("game_over", typeof(MessageGameOver)).transform;
			Child(banner, "Singleplayer");
			Child(banner, "Multiplayer");
			Child(banner, "Text", typeof(TextMesh), typeof(MeshRenderer));
			return banner.gameObject;
		});
		Prefab("messages/magic_circle_message", typeof(SpriteRenderer));
		return layer;
	}

	// The puzzle is lost when its spells run out. The gum owned is offered and thrown, and the
	// battle goes on; lost again with no gum and no gold, the banner ends it.
	[Fact]
	public void AGumContinuesTheLostBattleAndWithoutOneTheBattleEnds()
	{
		PlayerData.GetThis().chewingGum = 1;
		GameLayer layer = ArmedBattle("map01_stage03");
		// The comment above says a puzzle is lost when its spells run out, and 8 spells shot is
		// expected to run out stage03, so the next MakeNextSpellReady ends the game with status
		// Over.
		layer.spellsShoot = 8;

		layer.MakeNextSpellReady();
		Assert.Equal(GameLayer.GameStatus.Over, layer.gameStatus);
		layer.GameOverEventDidFinish();
		// Pressing the popup's first button takes the offered gum, which puts the battle back to
		// Idle, uses up the one gum and places a bubblegum object.
		layer.transform.Find("popup/firstButton").GetComponent<MenuButton>().Do();

		Assert.Equal(GameLayer.GameStatus.Idle, layer.gameStatus);
		Assert.False(layer.HasChewingGum());
		Assert.NotNull(GameObject.Find("bubblegum"));

		// With no gum left the second loss offers no popup, and the 450 frames let the banner and
		// the scene change finish, which is why the map scene is found and the popup is gone.
		layer.MakeNextSpellReady();
		layer.GameOverEventDidFinish();
		EngineLoop.RunFrames(450);

		Assert.Null(layer.GetComponentInChildren<Popup>());
		Assert.Equal(0, PlayerData.GetThis().chewingGum);
		Assert.Equal(GameLayer.GameStatus.Over, PlayerData.GetThis().endGameStatus);
		Assert.NotNull(GameObject.Find("map_scene"));
	}

	// The spell, readied and fired, and the soul are reused: after a blue one, a red spell and a
	// white soul lose the blue tint.
	[Fact]
	public void AReusedSpellOrSoulLosesTheTintOfItsLastColour()
	{
		GameLayer layer = ArmedBattle("map01_stage01");
		Soul soul = Make<Soul>();
		soul.gameObject.AddComponent<SpriteRenderer>();
		soul.soul = new Sprite[3];
		// The first pass readies and fires a blue spell and tints the soul blue; the second pass
		// readies and fires a red spell and turns the soul white.
		foreach (Config.SpriteColor color in new[] { Config.SpriteColor.kBlue, Config.SpriteColor.kRed })
		{
			layer.MakeNextSpellReadyWithColor(color, false);
			layer.ShootSpell();
			soul.soulWithColor(color == Config.SpriteColor.kRed ? Config.SpriteColor.kWhite : color, 0, Soul.SoulAnimation.SoulAnimationNone);
		}

		// A _HueAdjust of 1 on the ready spell, the fired spell and the soul shows that none of
		// them kept the blue setting from the first pass.
		Assert.Equal(1f, layer.transform.Find("spell_ready_obj/Spell").GetComponent<Renderer>().material.GetFloat("_HueAdjust"));
		Assert.Equal(1f, layer.transform.Find("spell").GetComponent<Renderer>().material.GetFloat("_HueAdjust"));
		Assert.Equal(1f, soul.GetComponent<Renderer>().material.GetFloat("_HueAdjust"));
	}

	// A drag off the shooter cancels the aim: the aura goes out, the trigger goes back and the
	// spell stays ready for the next aim.
	[Fact]
	public void ADragOffTheShooterCancelsTheAim()
	{
		Prefab("objects/screen_collider", typeof(BoxCollider2D));
		GameLayer layer = ArmedBattle("map01_stage01");
		// The collider of 200 by 800 around the shooter takes the press at the screen centre.
		layer.shooter.AddComponent<BoxCollider2D>().size = new Vector2(200f, 800f);
		// AddInputs is not public, so it is invoked through reflection to hook the layer to the
		// input manager.
		typeof(GameLayer).GetMethod("AddInputs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(layer, null);
		layer.MakeNextSpellReadyWithColor(Config.SpriteColor.kRed, false);
		InputManager.enabled = true;

		// A press at (640, 360) followed by a move up to y 432 is expected to light the aura and
		// aim at -16.2.
		Input.mousePosition = new Vector3(640f, 360f, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.RunFrame();
		Input.mousePosition = new Vector3(640f, 432f, 0f);
		EngineLoop.RunFrame();
		Assert.True(layer.triggerAura.bActive);
		Assert.Equal(-16.2f, layer.finalAngle, 0.001f);
		// Moving to (10, 10) leaves the shooter's collider; after the release the aim goes back to
		// 0 and the spell is still ready.
		Input.mousePosition = new Vector3(10f, 10f, 0f);
		EngineLoop.RunFrame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();

		Assert.False(layer.triggerAura.bActive);
		Assert.Equal(0f, layer.finalAngle, 0.001f);
		Assert.Equal(GameLayer.GameStatus.SpellReady, layer.gameStatus);
	}

	// The gum gives no time back, so a battle out of time ends with no continue offered.
	[Fact]
	public void ABattleOutOfTimeEndsWithoutTheGumContinue()
	{
		PlayerData.GetThis().chewingGum = 1;
		GameLayer layer = ArmedBattle("map01_stage02");
		layer.MakeNextSpellReadyWithColor(Config.SpriteColor.kRed, false);
		// At 120 seconds one frame is enough for the layer to end the battle, although a gum is
		// owned.
		layer.battleTime = 120f;
		EngineLoop.RunFrame();

		Assert.Equal(GameLayer.GameStatus.Over, layer.gameStatus);
		layer.GameOverEventDidFinish();
		// No gum popup is offered: the game over banner is shown straight away.
		Assert.Null(layer.GetComponentInChildren<Popup>());
		Assert.NotNull(layer.GetComponentInChildren<MessageGameOver>());
	}

	// The boss sets up only gamePlayerDataA; its UI reads the current turn's bottles and gold.
	// The scene goes on past the UI to the ball, which it hides until the reward.
	[Fact]
	public void TheBossSceneSetsUpItsUIOnItsOnlyPlayer()
	{
		SceneChangeTo("map_scene");
		AudioManager.Initialize();
		Prefab("objects/screen_collider", typeof(BoxCollider2D));
		Prefab("objects/menu_button_aura", typeof(SpriteRenderer));
		Resources.RegisterPrefab("objects/coin_counter", () =>
		{
			Transform counter = new GameObject("coin_counter").transform;
			Child(Child(counter, "coin_counter1"), "token_icon");
			Child(counter, "coin_counter2", typeof(SpriteRenderer));
			Child(counter, "coin_counter3");
			counter.gameObject.AddComponent<CoinCounter>().sprites = new Sprite[10];
			return counter.gameObject;
		});
		Resources.RegisterPrefab("objects/GameUI", () =>
		{
			Transform ui = new GameObject("GameUI").transform;
			// The names are children that the UI looks up, and each one is created empty.
			foreach (string name in new[] { "shop_button", "next_color", "ui_next", "mana_ui", "mana_ui1", "mana_bar_red", "mana_bar_red2" })
				Child(ui, name);
			Child(ui, "pause_button", typeof(MenuButton));
			ui.gameObject.AddComponent<GameUI>().sodaBottleSpritesArray_ = new List<Transform>();
			return ui.gameObject;
		});
		Resources.RegisterPrefab("layers/boss_layer", () =>
		{
			Transform layer = new GameObject("boss_layer").transform;
			foreach (string name in new[] { "pokemon", "face", "WarlocSlotA", "WitchSlot" })
				Child(layer, name);
			return layer.gameObject.AddComponent<BossLayer>().gameObject;
		});
		PlayerData.GetThis().currentCityBoss = "boss01";

		// The 100 frames let the scene change load the boss layer under the object named Layer and
		// run its setup.
		SceneManager.GetThis().ChangeLayer("RunBossScene");
		EngineLoop.RunFrames(100);

		BossLayer boss = GameObject.Find("Layer").GetComponent<BossLayer>();
		Assert.Same(boss.gamePlayerDataA, boss.currentGamePlayerData);
		Assert.Same(boss.gameUIA, boss.gamePlayerDataA.gameUI);
		// The pokemon child is expected to be inactive once the setup is done.
		Assert.False(boss.transform.Find("pokemon").gameObject.activeSelf);
	}

	[Fact]
	public void SodaBottlesStopAtTheirMaximum()
	{
		GameLayer layer = Battle("map01_stage01");
		GamePlayerData data = new GamePlayerData();
		// The second argument is the one the data's soda count starts from.
		data.InitWithGold(0, 4, false);
		GameUI ui = new GameObject("GameUI").AddComponent<GameUI>();
		ui.sodaBottleSpritesArray_ = new List<Transform>();
		ui.gamePlayerData_ = data;
		data.gameUI = ui;
		layer.currentTurnGamePlayerData_ = data;
		Assert.False(layer.SodaBottlesMaxed());
		// After three bottles are added the count is reported as maxed and equals the configured
		// MaxSodaBottles, so whatever goes past that value is dropped.
		data.AddSodaBottles(3);
		Assert.True(layer.SodaBottlesMaxed());
		Assert.Equal(Config.GetThis().IntWithDictionary("Quantities", "MaxSodaBottles"), layer.getCurrentSoda());
	}

	[Fact]
	public void UndoPutsBackTheGridAndGoldOfThePreviousSpell()
	{
		GameLayer layer = Battle("tutorialBasic");
		layer.currentTurnGamePlayerData_ = new GamePlayerData();
		UndoSaveDataArray undo = UndoSaveDataArray.GetThis();
		// Two steps are saved: the first with 120 gold and a grid of one empty seven-cell column
		// and a null column, the second with 300 gold and no grid.
		undo.PrepareNewStep();
		undo.SetGoldForCurrentStep(120);
		undo.SetEnemyGridForCurrentStep(new ArrayList { new ArrayList { "", "", "", "", "", "", "" }, null });
		undo.PrepareNewStep();
		undo.SetGoldForCurrentStep(300);
		layer.currentTurnGamePlayerData_.gold = 300;
		// Undoing the second step brings back the first step's grid and its 120 gold, and leaves
		// no further step to undo.
		layer.StartCoroutine(layer.UseUndoItem());
		EngineLoop.RunFrames(5);
		Assert.Equal(2, layer.enemyGrid.ColumnCount());
		Assert.Null(layer.enemyGrid.EnemyGridAsColorArray()[1]);
		Assert.Equal(120, layer.currentTurnGamePlayerData_.gold);
		Assert.False(undo.UndoAvailable());
	}
}
