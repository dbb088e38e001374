/*
 * Drives the title menu and its options panel, which live in one hierarchy. Init takes the layer
 * from the cache, and InitComponent binds each MenuButton to a callback on this object given by
 * method name, sets the labels and registers the main-menu input grid. GoOptions and
 * backToMainMenu slide the same eight objects by opposite offsets and swap the active Menu grid
 * and InputManager.actualTag, so each undoes the other. The remaining callbacks start story mode,
 * open the credits layer, quit, toggle colorblind mode or clear saved data.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

    public AudioClip SFX_menu_mplayer;
    public AudioClip SFX_map_travel;

    /// <summary>
    /// Debug config flag. The reset button is shown and bound only when it is true.
    /// </summary>
    bool buttonReset;

    MapScene mapScene;
    Transform lbColorblind;
    MenuButton buttonStory;
    MenuButton buttonOptions;
    MenuButton buttonExit;
    MenuButton buttonCredits;
    MenuButton buttonColorblind;
    MenuButton buttonBack;
    GameObject witch_happy;
    GameObject logo;

    Color mainMenuTextRed = new Color(0.753f, 0.251f, 0.251f);

    public static MainMenu Init(MapScene mapSceneInit)
    {
        GameObject mainMenuLayer = CacheManager.GetThis().GetFromCache("main_menu_layer", "layers");
        mainMenuLayer.GetComponent<MainMenu>().InitComponent(mapSceneInit);
        return mainMenuLayer.GetComponent<MainMenu>();
    }

    public void InitComponent(MapScene mapSceneInit)
    {
        mapScene = mapSceneInit;

        LayerColor.Run(transform, Color.white, 1.0f, 0.0f, 0.5f);

        /*******************
        * Main Menu Screen
        * ******************/
        buttonStory = transform.Find("button_story").GetComponent<MenuButton>();
        // Callbacks are given as method-name strings, so these must stay in step with the method
        // names below.
        buttonStory.Init(gameObject, "StoryButtonCallback", string.Empty);
        buttonStory.SetText(StringResources.GetThis().GetString("button_storymode"));
        buttonStory.ActivateAnimations();
        MenuButton buttonMultiplayer = transform.Find("button_multiplayer").GetComponent<MenuButton>();
        buttonOptions = transform.Find("button_options").GetComponent<MenuButton>();
        buttonOptions.Init(gameObject, "GoOptions", string.Empty);
        buttonOptions.SetText(StringResources.GetThis().GetString("Options"));
        buttonOptions.ActivateAnimations();
        buttonExit = transform.Find("button_exit").GetComponent<MenuButton>();
        buttonExit.Init(gameObject, "GoExit", string.Empty);
        buttonExit.SetText(StringResources.GetThis().GetString("Exit"));
        buttonExit.ActivateAnimations();
        // Only the main-menu grid is registered here. The options grid is registered when
        // GoOptions runs.
        setMainMenuInput();

        /*******************
        * Options Screen
        * ******************/
        buttonCredits = transform.Find("button_credits").GetComponent<MenuButton>();
        buttonCredits.Init(gameObject, "ShowCredits", string.Empty);
        buttonCredits.SetText(StringResources.GetThis().GetString("Credits"));
        buttonCredits.ActivateAnimations();

        buttonReset = Config.GetThis().BoolWithDictionary("Debug", "GeneralEnableResetButtons");
        // SetActive runs whatever the flag is, so the reset button is hidden when the flag is
        // false. It is bound only inside the if below.
        transform.Find("button_reset").gameObject.SetActive(buttonReset);

        if (buttonReset)
        {
            MenuButton buttonResetData = transform.Find("button_reset").GetComponent<MenuButton>();
            buttonResetData.Init(gameObject, "ResetData", string.Empty);
            // This label is a literal and does not come from StringResources.
            buttonResetData.SetText("Reset data");
            buttonResetData.ActivateAnimations();
        }

        buttonBack = transform.Find("button_back").GetComponent<MenuButton>();
        buttonBack.Init(gameObject, "backToMainMenu", string.Empty);
        buttonBack.ActivateAnimations();
        MenuButton buttonMultiplayerPVP = transform.Find("button_multiplayer_pvp").GetComponent<MenuButton>();
        buttonColorblind = transform.Find("button_colorblind").GetComponent<MenuButton>();
        buttonColorblind.Init(gameObject, "ColorblindButtonCallback", string.Empty);
        buttonColorblind.SetText(StringResources.GetThis().GetString("button_colorblind"));
        buttonColorblind.ActivateAnimations();
        MenuButton buttonMoreGames = transform.Find("button_more_games").GetComponent<MenuButton>();

        witch_happy = transform.Find("witch_happy").gameObject;
        logo = transform.Find("logo").gameObject;

        // Makes the colorblind label match the saved setting as soon as the menu opens.
        UpdateColorblindLabel();
        PlayerData.GetThis().CheckAwardWarlocksLeveledUp();
        PlayerData.GetThis().CheckAwardAllPetsAndHats();

        SetAudioConfiguration();
    }

    void setMainMenuInput()
    {
        InputManager.actualTag = "MainMenu";
        Menu MM = Menu.Init(gameObject, 1, 3, "MainMenu");
        // This is called again each time the player returns from options, so the grid is cleared
        // before the buttons are added.
        MM.Clear();
        MM.Add(buttonStory, 0, 0);
        MM.Add(buttonOptions, 0, 1);
        MM.Add(buttonExit, 0, 2);
        MM.ResetIndex();
    }

    void setOptionsMenuInput()
    {
        InputManager.actualTag = "OptionsMenu";
        Menu OM = Menu.Init(gameObject, 2, 2, "OptionsMenu");
        OM.Clear();
        OM.Add(buttonCredits, 0, 0);
        OM.Add(buttonColorblind, 0, 1);
        // The options grid holds credits, colorblind and back only. The debug reset button is
        // never added, so it can only be reached by touch.
        OM.Add(buttonBack, 1, 1);
        OM.ResetIndex();
    }

    void SetAudioConfiguration()
    {
        // All five audio categories are set to 1 every time the menu initializes.
        AudioManager.SetAudioCategoryValue("Popup", 1);
        AudioManager.SetAudioCategoryValue("Shop", 1);
        AudioManager.SetAudioCategoryValue("Pause", 1);
        AudioManager.SetAudioCategoryValue("SFX", 1);
        AudioManager.SetAudioCategoryValue("Music", 1);
    }

    void StoryButtonCallback()
    {
        // Unlocks award 1, clears showingMainMenu, calls the black-screen helper with false, then
        // hands off to the map scene's current city action.
        PlayerData.GetThis().UnlockAward(1);

        AudioManager.PlaySound(SFX_map_travel);
        PlayerData.GetThis().showingMainMenu = false;
        LoadingScreen.ShowBlackScreenInNode(false, null, null);
        mapScene.TryPerformCurrentCityAction();
    }

    void MultiplayerButtonCallback()
    {
        // Both multiplayer callbacks only clear showingMainMenu and play the multiplayer sound.
        PlayerData.GetThis().showingMainMenu = false;
        AudioManager.PlaySound(SFX_menu_mplayer);
    }

    void MultiplayerPVPButtonCallback()
    {
        PlayerData.GetThis().showingMainMenu = false;
        AudioManager.PlaySound(SFX_menu_mplayer);
    }

    void ResetData()
    {
        PlayerData.GetThis().ClearSavedData();
    }

    void GoOptions()
    {
        // backToMainMenu uses the same duration and the negated offsets, so the two slides cancel
        // out exactly.
        float duration = 0.5f;
        Vector3 moveMent = new Vector3(2000, 0, 0);
        Vector3 logoMoveMent = new Vector3(283, 0, 0);

        StartCoroutine(MoveBy.Run(buttonStory.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonOptions.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonExit.transform, duration, moveMent));
        // The logo moves 283 units while everything else moves 2000, so it shifts partway instead
        // of leaving the screen.
        StartCoroutine(MoveBy.Run(logo.transform, duration, logoMoveMent));
        StartCoroutine(MoveBy.Run(buttonCredits.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonColorblind.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(witch_happy.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonBack.transform, duration, moveMent));
        // The input grid switches at once, while the slides are still running.
        setOptionsMenuInput();
    }

    void GoExit()
    {
        Application.Quit();
    }

    void ShowCredits()
    {
        // Switches straight to the credits layer. CreditsLayer.FinishCredits later switches to
        // "RunAfterCreditsScene".
        SceneManager.GetThis().ChangeLayer("RunCreditsScene");
    }

    void backToMainMenu()
    {
        float duration = 0.5f;
        Vector3 moveMent = new Vector3(-2000, 0, 0);
        Vector3 logoMoveMent = new Vector3(-283, 0, 0);

        StartCoroutine(MoveBy.Run(buttonStory.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonOptions.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonExit.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(logo.transform, duration, logoMoveMent));
        StartCoroutine(MoveBy.Run(buttonCredits.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonColorblind.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(witch_happy.transform, duration, moveMent));
        StartCoroutine(MoveBy.Run(buttonBack.transform, duration, moveMent));
        setMainMenuInput();
    }

    void UpdateColorblindLabel()
    {
        // The path reaches through the colorblind button's child hierarchy. Renaming any of these
        // objects makes the label lookup fail.
        Transform labelText = transform.Find("button_colorblind/button/lb_color_blind");
        if (PlayerData.GetThis().colorBlindActivated)
        {
            TextUtilities.SetText(labelText, "colorblind_on", true, 0f);
            TextUtilities.SetColor(labelText, new Color(0.2f, 1.0f, 0.57f, 1.0f));
        }
        else
        {
            TextUtilities.SetText(labelText, "colorblind_off", true, 0f);
            TextUtilities.SetColor(labelText, new Color(1.0f, 0.95f, 0.55f, 1.0f));
        }
    }

    void ColorblindButtonCallback()
    {
        // Flips the flag, refreshes the label, then saves shared player data, so the choice
        // persists.
        PlayerData.GetThis().colorBlindActivated = !PlayerData.GetThis().colorBlindActivated;
        UpdateColorblindLabel();
        PlayerData.GetThis().SaveSharedPlayerData(true);

    }
}
