using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GameLayerTests : EngineTest
{
	// The battle layer as SceneManager starts it, with the grid child it finds by name.
	static GameLayer Battle(string stage)
	{
		GameObject go = new GameObject("Layer");
		GameLayer layer = go.AddComponent<GameLayer>();
		new GameObject("EnemyGrid").AddComponent<EnemyGrid>().transform.parent = go.transform;
		layer.InitWithStage(stage);
		return layer;
	}

	[Fact]
	public void InitWithStageReadsTheStageAndHandsItToTheGrid()
	{
		GameLayer layer = Battle("map01_stage01");
		Assert.Same(layer, GameLayer.GetThis());
		Assert.Equal(3, layer.stageDictionary.GetInt("EnemiesForCombo"));
		Assert.Equal(6, layer.spellsToNewCicle);
		Assert.False(layer.enemyGrid.IsNextJumpWall());
	}

	[Fact]
	public void TheMedalFollowsTheStageTimes()
	{
		GameLayer layer = Battle("map01_stage01");
		layer.battleTime = 80f;
		Assert.Equal(Config.MedalType.Gold, layer.MedalForTime());
		layer.battleTime = 150f;
		Assert.Equal(Config.MedalType.Silver, layer.MedalForTime());
		layer.battleTime = 200f;
		Assert.Equal(Config.MedalType.Bronze, layer.MedalForTime());
	}

	[Fact]
	public void SodaBottlesStopAtTheirMaximum()
	{
		GameLayer layer = Battle("map01_stage01");
		GamePlayerData data = new GamePlayerData();
		data.InitWithGold(0, 4, false);
		GameUI ui = new GameObject("GameUI").AddComponent<GameUI>();
		ui.sodaBottleSpritesArray_ = new List<Transform>();
		ui.gamePlayerData_ = data;
		data.gameUI = ui;
		layer.currentTurnGamePlayerData_ = data;
		Assert.False(layer.SodaBottlesMaxed());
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
		undo.PrepareNewStep();
		undo.SetGoldForCurrentStep(120);
		undo.SetEnemyGridForCurrentStep(new ArrayList { new ArrayList { "", "", "", "", "", "", "" }, null });
		undo.PrepareNewStep();
		undo.SetGoldForCurrentStep(300);
		layer.currentTurnGamePlayerData_.gold = 300;
		layer.StartCoroutine(layer.UseUndoItem());
		EngineLoop.RunFrames(5);
		Assert.Equal(2, layer.enemyGrid.ColumnCount());
		Assert.Null(layer.enemyGrid.EnemyGridAsColorArray()[1]);
		Assert.Equal(120, layer.currentTurnGamePlayerData_.gold);
		Assert.False(undo.UndoAvailable());
	}
}
