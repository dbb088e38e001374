/*
 * Root of the multiplayer menu screen, kept as one cached instance and initialised on the first
 * GetThis. Init parents the background, which sits on this same object, and the four sub-menus
 * under it, then starts the coop music and shows the black loading screen. The sub-menus work
 * through the shared busy flag and the Show and Hide methods, and the main menu reaches
 * FinishScene and StartHorde by SendMessage. Depth is set by local z: background 0, visible menus
 * -2, hidden menus -1 and the waiting layer -5.
 */
using UnityEngine;


public class MultiplayerMenuScene : MonoBehaviour
{
	static MultiplayerMenuScene multiplayerMenuScene;

    public MultiplayerMenuBackground bg_;
    public MultiplayerMainMenu mainMenu_;
    public MultiplayerPowersMenu powerMenu_;
    public MultiplayerAvatarsMenu avatarMenu_;
    public MultiplayerShopMenu shopMenu_;

    public bool busy;

    public enum MenuStatus
    {
        Open,
        Closed,
        Transition
    }
    public enum ItemType
    {
        Avatar,
        Pet,
        Jewel
    }

    public static int kMPMainMenuButtonsPosY = -47;
    public static int kMPPowerButtonPosX;
    public int kMPAvatarButtonPosX=130;
    public int kMPShopButtonPosX=370;
	
	public AudioClip SFX_coop;
    public static MultiplayerMenuScene GetThis()
    {
		if(multiplayerMenuScene==null){
			multiplayerMenuScene = CacheManager.GetThis().GetFromCache("MultiplayerMenuScene","multiplayer").GetComponent<MultiplayerMenuScene>();
			// The static is assigned before Init, so a GetThis call made during Init returns this
			// instance instead of initialising again.
			multiplayerMenuScene.Init();
		}
		return multiplayerMenuScene;
    }
	
	void OnDestroy(){
		multiplayerMenuScene=null;
	}

    public void Init()
    {
        bg_ = GetComponent<MultiplayerMenuBackground>();
        bg_.transform.parent = transform;
        SetZLocalPos(bg_.transform, 0);

        mainMenu_ = MultiplayerMainMenu.CrateMultiplayerMainMenu();
        mainMenu_.transform.parent = transform;
        SetZLocalPos(mainMenu_.transform, -2);

        powerMenu_ = MultiplayerPowersMenu.CreateMultiplayerPowersMenu();
        powerMenu_.transform.parent = transform;
        SetZLocalPos(powerMenu_.transform, -2);

        avatarMenu_ = MultiplayerAvatarsMenu.CreateMultiplayerAvatarsMenu();
        avatarMenu_.transform.parent = transform;
        SetZLocalPos(avatarMenu_.transform, -2);

        shopMenu_ = MultiplayerShopMenu.CreateMultiplayerShopMenu();
        shopMenu_.transform.parent = transform;
        SetZLocalPos(shopMenu_.transform, -2);
        // busy starts cleared so the menu callbacks accept input.
        busy = false;
		AudioManager.PlayMusic(SFX_coop,"Music");
		LoadingScreen.ShowBlackScreenInNode();
    }

    public void SetTitleText(string str)
    {
        bg_.SetTitleText(str);
    }

    public void FinishScene()
    {
        SceneManager.GetThis().ChangeLayer("RunMainMenuScene");
    }

    public void StartHorde()
    {
		Debug.Log("MultiplayerMainMenu.StartHorde()");
    }

    /// <summary>
    /// Opens the waiting layer at once and places it at z -5, in front of the menus.
    /// </summary>
    public void StartHordeDirect()
    {
		Debug.Log("MultiplayerMainMenu.StartHordeDirect()");
		
		MultiplayerWaitingForPlayerLayer layer = MultiplayerWaitingForPlayerLayer.MultiplayerWaitingForPlayer();
        layer.transform.parent = transform;
        SetZLocalPos(layer.transform, -5);
    }

    public void HideMainMenu()
    {
        mainMenu_.HideMenu();
        // A hidden menu moves back to z -1, one step behind the visible menus at -2.
        SetZLocalPos(mainMenu_.transform, -1);
    }
    public void ShowMainMenu()
    {
        mainMenu_.ShowMenu();
        SetZLocalPos(mainMenu_.transform, -2);
    }

    public void HideAvatarMenu()
    {
        avatarMenu_.HideMenu();
        SetZLocalPos(avatarMenu_.transform, -1);
    }
    public void ShowAvatarMenu()
    {
        avatarMenu_.ShowMenu();
        SetZLocalPos(avatarMenu_.transform, -2);
    }
    public void HidePowerMenu()
    {
        powerMenu_.HideMenu();
        SetZLocalPos(powerMenu_.transform, -1);
    }
    public void ShowPowerMenu()
    {
        SetZLocalPos(powerMenu_.transform, -2);
        powerMenu_.ShowMenu();
    }

    public void HideShopMenu()
    {
        shopMenu_.HideMenu();
        SetZLocalPos(shopMenu_.transform, -1);
    }
    public void ShowShopMenu()
    {
        SetZLocalPos(shopMenu_.transform, -2);
        shopMenu_.ShowMenu();
    }

    public void UpdateGoldLabel()
    {
        bg_.UpdateGoldLabel();
    }
    
    /// <summary>
    /// Forwards to the avatar menu so callers need only the scene instance.
    /// </summary>
    public void UpdateAvailableItemsInSelection()
    {
        avatarMenu_.UpdateAvailableItems();
    }
    
    public void UpdateAvailablePowersInSelection()
    {
        powerMenu_.UpdateUnlockedIcons();
    }

    /// <summary>
    /// Changes only z; x and y stay as they were.
    /// </summary>
    void SetZLocalPos(Transform obj, float z)
    {
        Vector3 p = obj.transform.localPosition;
        p.z = z;
        obj.transform.localPosition = p;
    }
}
