/*
 * Tests of several screens outside the battle: the secret bonus end, the final stage, the crystal
 * ball dialog, the tower rooms, a map stone and the consumables shop. Each test builds only the
 * objects and prefabs that its path touches, with the managers registered first, and drives the
 * screen through a public call or, for hidden members, through reflection. Where a scene change is
 * involved, the engine loop runs a fixed number of frames and the test then looks for the loaded
 * layer under the object named Layer.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests : EngineTest
{
	[Fact]
	public void TheSecretBonusIsMarkedPlayedForItsMapAtItsEnd()
	{
		SceneChangeTo("map_scene");
		PlayerData playerData = PlayerData.GetThis();
		// Only map02 is current, so only map02's secret bonus flag is expected to be set, and the
		// 600 gold from the bonus replaces the 100 saved.
		playerData.currentMap = "map02";
		playerData.currentCityStage = "map02_secretBonus";
		playerData.gold = 100;
		GameObject go = new GameObject("secret_bonus_layer");
		SecretBonusLayer layer = go.AddComponent<SecretBonusLayer>();
		new GameObject("EnemyGrid").AddComponent<EnemyGrid>().transform.parent = go.transform;
		layer.Init();
		// The current turn's data is set after Init, so the bonus ends with 600 gold.
		layer.currentTurnGamePlayerData_ = new GamePlayerData { gold = 600 };

		layer.GameCompleteDidFinish();
		EngineLoop.RunFrames(150);

		Assert.True(playerData.secretBonusMap02Played);
		Assert.False(playerData.secretBonusMap01Played || playerData.secretBonusMap03Played);
		Assert.Equal(600, playerData.gold);
		Assert.NotNull(GameObject.Find("Layer").transform.Find("map_scene"));
	}

	[Fact]
	public void TheFinalStageHandsOnToTheCredits()
	{
		SceneChangeTo("credits_layer");
		FinalStageLayer layer = Make<FinalStageLayer>();

		// The 200 frames let the white screen and the scene change run until credits_layer is
		// loaded.
		layer.StartCoroutine(layer.WhiteScreen());
		EngineLoop.RunFrames(200);

		Assert.NotNull(GameObject.Find("Layer").transform.Find("credits_layer"));
	}

	// A held stick steps through the crystal ball's maps at a pace, not a map a frame.
	[Fact]
	public void AHeldStickStepsThroughTheCrystalBallsMapsAtAPace()
	{
		Managers();
		CrystalballDialog dialog = Make<CrystalballDialog>();
		dialog.contentPanel = new GameObject("content").transform;
		dialog.map_title = new GameObject("title", typeof(TextMesh), typeof(MeshRenderer)).transform;
		ScoreCityTemplate row = Make<ScoreCityTemplate>();
		row.score_city = new GameObject("score", typeof(RawImage));
		row.medal = Make<Image>();
		row.treasure = Make<Image>();
		row.city_name = Make<Text>();
		dialog.templateCityScore = row.gameObject;
		BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
		// The next and previous buttons are private fields, each given a MenuButton whose
		// button/image child holds a sprite renderer.
		foreach (string field in new[] { "nextButton_", "prevButton_" })
		{
			MenuButton button = Make<MenuButton>();
			Child(Child(button.transform, "button"), "image", typeof(SpriteRenderer));
			typeof(CrystalballDialog).GetField(field, hidden).SetValue(dialog, button);
		}
		typeof(CrystalballDialog).GetField("unlockedMaps_", hidden).SetValue(dialog, new List<string> { "map01", "map02", "map03" });
		MethodInfo changeMap = typeof(CrystalballDialog).GetMethod("DoChangeSelectedMap", hidden);

		// The -1 input is repeated on three frames in a row, and the expected map02 shows that the
		// selection does not step on every one of those frames.
		for (int frame = 0; frame < 3; frame++)
		{
			EngineLoop.RunFrame();
			changeMap.Invoke(dialog, new object[] { -1f });
		}

		Assert.Equal("map02", typeof(CrystalballDialog).GetField("selectedMap_", hidden).GetValue(dialog));
	}

	// An unlocked pet, or an owned warlock, stands in its slot of its room, wherever the room stands.
	[Fact]
	public void TheTowerRoomsPutTheirElementsInTheirSlots()
	{
		Managers();
		Resources.RegisterPrefab("objects/tower_name_sprite", () =>
		{
			Transform sprite = new GameObject("tower_name_sprite").transform;
			Child(sprite, "towerNameLabel", typeof(TextMesh), typeof(MeshRenderer));
			return sprite.gameObject;
		});
		Resources.RegisterPrefab("tower/tower_background", () =>
		{
			Transform background = new GameObject("tower_background", typeof(SpriteRenderer)).transform;
			Child(Child(background, "effects"), "cauldron_fire", typeof(Animator));
			background.gameObject.AddComponent<TowerBackground>().backgrounds = new Sprite[3];
			return background.gameObject;
		});
		Resources.RegisterPrefab("tower/tower_dress_room_layer", () => new GameObject("tower_dress_room_layer", typeof(TowerDressroomLayer)));
		Resources.RegisterPrefab("pets/pet_unisheep", () => new GameObject("pet_unisheep", typeof(PetUnisheep)));
		Resources.RegisterPrefab("tower/tower_warlock_room_layer", () =>
		{
			Transform room = new GameObject("tower_warlock_room_layer", typeof(TowerWarlockroomLayer)).transform;
			Child(room, "SlotA");
			Child(room, "SlotB");
			return room.gameObject;
		});
		Resources.RegisterPrefab("warlocks/Elipha", () =>
		{
			WarlockElipha elipha = new GameObject("Elipha", typeof(Animator)).AddComponent<WarlockElipha>();
			elipha.warlock = Child(elipha.transform, "warlock");
			Child(elipha.transform, "elipha_shadow");
			return elipha.gameObject;
		});
		PlayerData.GetThis().unlockPet(Pet.Type.Unisheep);
		PlayerData.GetThis().UnlockWarlock(Warlock.Type.Elipha);
		// The rooms are placed far apart before Init, and the checks compare local positions in x
		// and y only, so the slot positions hold wherever a room stands.
		TowerDressroomLayer.GetThis().transform.position = new Vector3(1920f, 540f, 0f);
		TowerWarlockroomLayer.GetThis().transform.position = new Vector3(-1920f, 540f, 0f);

		TowerDressroomLayer dressRoom = TowerDressroomLayer.Init(Make<TowerLayer>().transform);
		TowerWarlockroomLayer warlockRoom = TowerWarlockroomLayer.Init(Make<TowerLayer>().transform);

		// The unlocked pet's object is named pet_unisheep_dresroom inside the room.
		Vector3 pet = dressRoom.transform.Find("pet_unisheep_dresroom").localPosition;
		Assert.Equal((Vector2)dressRoom.petPositions[(int)Pet.Type.Unisheep], (Vector2)pet);
		Vector3 warlock = warlockRoom.transform.Find("Elipha").localPosition;
		Assert.Equal((Vector2)warlockRoom.warlockPositions[(int)Warlock.Type.Elipha], (Vector2)warlock);
	}

	// The map's buildings are stones with no particles; they still get their collider.
	[Fact]
	public void AMapStoneWithNoParticlesGetsItsCollider()
	{
		Managers();
		MagicStone stone = Make<MagicStone>();
		stone.gameObject.AddComponent<BoxCollider2D>();
		new GameObject("glow", typeof(SpriteRenderer)).transform.parent = stone.transform;
		new GameObject("image", typeof(SpriteRenderer)).transform.parent = stone.transform;

		// The null arguments leave the stone without particles, yet its collider is still sized to
		// 100 by 100.
		stone.Init("map03", "building_01", null, null, false, false, false);

		Assert.Equal(new Vector2(100f, 100f), stone.GetComponent<BoxCollider2D>().size);
	}

	// Outside a match the candy bag is checked against the player's own stock.
	[Fact]
	public void TheShopRefusesTheCandyBagOutsideAMatchWhenAColourIsFull()
	{
		Managers();
		AudioManager.Initialize();
		// Red candy is set to the maximum of 99 in the player's own stock.
		PlayerData.GetThis().SetCandies(99, Config.SpriteColor.kRed);
		MultiplayerShopConsumables shop = Make<MultiplayerShopConsumables>();
		shop.SFX_city_nope = Resources.Load<AudioClip>("Sounds/SFX/M002-MENU_CLICK");
		Card bag = Make<Card>();
		bag.name = "BagCandy";

		// The refusal plays the nope clip, which shows up as a temporary object named sound_tmp_
		// followed by the clip's name.
		shop.TryBuyItem(bag);

		Assert.NotNull(GameObject.Find("sound_tmp_" + shop.SFX_city_nope.name));
	}
}
