using UnityEngine;

/// <summary>
/// The battle's pause menu, the pooled "objects/pause_menu" piece that GameLayer.TogglePauseAndOpenShop
/// takes from the cache and returns on the second toggle. Each choice first asks with a popup from
/// MapPopups.cs, which calls back BackToMap, RestartBattle, QuitToMainMenu or Cancel.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	private Menu menu;

	void OnEnable()
	{
		// Shares the in-game shop's input tag: both pause the battle in the Buying status, and the
		// pause button, now a back button, resumes either.
		menu = Menu.Init(gameObject, 1, 4, "Shop");
		InputManager.actualTag = "Shop";

		AddChoice("map_button", 0, () => PopupConfirmationMap.Init(transform));
		AddChoice("restart_button", 1, () => PopupConfirmationRestart.Init(transform));
		AddChoice("quit_button", 2, () => PopupConfirmationQuit.Init(transform));
		menu.Add(GameLayer.GetThis().gamePlayerDataA.gameUI.pauseButton, 0, 3);

		InputManager.GetThis().AddButtonListener(gameObject, (bool press) => Resume(press), InputButtonListener.ButtonType.Cancel);
		InputManager.GetThis().AddButtonListener(gameObject, (bool press) => Resume(press), InputButtonListener.ButtonType.Pause);

		LayerColor.Run(transform, Color.black, 1f, 0f, -1f, false);
	}

	void AddChoice(string buttonName, int row, System.Action choice)
	{
		MenuButton button = transform.Find(buttonName).GetComponent<MenuButton>();
		button.Init(choice, string.Empty);
		menu.Add(button, 0, row);
	}

	void Resume(bool press)
	{
		if (press) return;

		GameLayer.GetThis().TogglePauseAndOpenShop(false);
	}

	public void BackToMap()
	{
		SceneManager.GetThis().ChangeLayer("RunMapScene");
	}

	public void RestartBattle()
	{
		SceneManager.GetThis().ChangeLayer("RunGameScene");
	}

	public void QuitToMainMenu()
	{
		PlayerData.GetThis().SaveSharedPlayerData();
		SceneManager.GetThis().ChangeLayer("RunMainMenuScene");
	}

	/// <summary>
	/// The popup was declined: input comes back to the menu, which stays open.
	/// </summary>
	public void Cancel()
	{
		InputManager.actualTag = "Shop";
	}
}
