/*
 * Base behaviour for the multiplayer sub-menus. It finds the scene on Start and fades a menu out
 * over 0.3 seconds before deactivating it. Showing activates the menu before fading it in, since a
 * coroutine can't start on an inactive object. CloseMenuDidFinish returns to the main state by
 * clearing busy, showing all four menus again and resetting the title.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class MultiplayerMenu : MonoBehaviour
{
    protected MultiplayerMenuScene scene_;
    protected List<MenuButton> menu_;
    protected MultiplayerMenuScene.MenuStatus menuStatus_;

    void Start()
    {
        scene_ = MultiplayerMenuScene.GetThis();
    }
	
    public void HideMenu()
    {
        StartCoroutine(DoHideMenu());
    }
    public virtual void Close()
    {

    }

    IEnumerator DoHideMenu()
    {
        yield return StartCoroutine(FadeTo.GetThis().Run(transform, 0.3f, 0.0f));
        gameObject.SetActive(false);
    }
    public void ShowMenu()
    {
        gameObject.SetActive(true);
        StartCoroutine(FadeTo.GetThis().Run(transform, 0.3f, 1.0f));
    }
    public void CloseMenuDidFinish()
    {
        menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;
        scene_.busy = false;

        scene_.ShowMainMenu();
        scene_.ShowPowerMenu();
        scene_.ShowAvatarMenu();
        scene_.ShowShopMenu();

        scene_.SetTitleText(StringResources.GetThis().GetString("multiplayer_mainmenu"));
    }

    public void MenuTransitionEnded()
    {
        menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
    }

}
