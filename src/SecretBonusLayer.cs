using UnityEngine;
using System.Collections;
using SimpleJSON;

/// <summary>
/// The hidden bonus of a map, opened by its magic stones. Its stage "&lt;map&gt;_secretBonus"
/// has no enemies: after the start banner its "Treasures" (X, Y, Value) lie on the screen, and
/// the stage ends when the last one is picked. It gives gold only, no medal and no city.
/// </summary>
public class SecretBonusLayer : GameLayer
{
	public void Init()
	{
		InitWithStage(PlayerData.GetThis().currentCityStage);
	}

	public override void GameStartDidFinish()
	{
		foreach (Hashtable treasure in stageDictionary.GetKey<ArrayList>("Treasures"))
			treasureLayer.AddSecretBonusTreasure(treasure.GetInt("Value", 0), new Vector3(treasure.GetFloat("X", 0f), treasure.GetFloat("Y", 0f), 0f));
		gameStatus = GameStatus.CompleteWaitingForTreasures;
		ActivateAllInput();
	}

	public override void CheckGameComplete()
	{
		if (gameStatus != GameStatus.CompleteWaitingForTreasures || treasureLayer.NumberOfTreasures() > 0)
			return;
		gameStatus = GameStatus.Complete;
		MessageGameComplete message = MessageGameComplete.EventGameComplete(MessageGameComplete.Modes.Normal);
		message.name = "game_complete";
		message.transform.parent = transform;
		message.GetComponentInChildren<MessageGameCompleteInfo>().InitSecretBonus(currentTurnGamePlayerData_.CollectedGold(), currentTurnGamePlayerData_.gold);
	}

	/// <summary>
	/// Each map's bonus is played once. endGameStatus stays as it is, so the map clears no city.
	/// </summary>
	public override void GameCompleteDidFinish()
	{
		PlayerData playerData = PlayerData.GetThis();
		if (playerData.currentMap == "map01")
			playerData.secretBonusMap01Played = true;
		else if (playerData.currentMap == "map02")
			playerData.secretBonusMap02Played = true;
		else if (playerData.currentMap == "map03")
			playerData.secretBonusMap03Played = true;
		KeepBattleGold();
		playerData.SaveSharedPlayerData();
		SceneManager.GetThis().ChangeLayer("RunMapScene");
	}
}
