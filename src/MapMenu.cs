/*
 * Builds and drives the HUD over the map: token and gold counters, a witch arrow, five city
 * arrows, a battle button and a city-name banner. InitComponent finds or creates these children,
 * binds the battle button by name to MapScene's TryPerformCurrentCityAction and hides most of
 * them. MapScene then calls the Update and Show methods. UpdateWitchArrow and UpdateCityArrow
 * clamp an arrow inside a box around the main camera and rotate it to point at the target, and
 * UpdateCityArrow also rebinds its click. SetIsEnabled enables or disables all buttons together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapMenu : MonoBehaviour
{

    public BattleButton battleButton;
    List<MenuButton> mapMenus = new List<MenuButton>();
    /// <summary>
    /// Index 0 to 4 maps to the children "city_arrow_1" to "city_arrow_5". ShowCityArrow and
    /// UpdateCityArrow use these indices.
    /// </summary>
    List<MenuButton> citiesArrows = new List<MenuButton>();
    MenuButton mapWitchArrow;
    Transform mapWitchArrowHead;
    public Transform cityNameSprite;
    public Transform moneyBagSprite;
    public Transform moneyBagLabel;

    public CoinCounter goldCounter;
    public CoinCounter tokenCounter;
    public Transform cityNameLabel;

    MapScene mapScene;

    /// <summary>
    /// Distances kept between the clamped arrow and the edge of the box around the camera.
    /// </summary>
    float arrowMargin = 45f;
    float witchMargin = 100f;
    float mapMenuToggleMenuDuration = 0.1f;

    public static MapMenu Init(MapScene scene)
    {
        GameObject mapMenu = CacheManager.GetThis().GetFromCache("map_menu", "Map");
        mapMenu.GetComponent<MapMenu>().InitComponent(scene);
        return mapMenu.GetComponent<MapMenu>();
    }

    public void InitComponent(MapScene scene)
    {
        mapScene = scene;

        // The token counter shares the gold counter's x and y but sits 5 lower in z.
        Vector3 tokenLocalPosition = new Vector3(-880f, -470f, mapScene.zMapGoldCounter - 5f);
        Vector3 goldLocalPosition = new Vector3(-880f, -470f, mapScene.zMapGoldCounter);

        tokenCounter = CoinCounter.Init(0.0f, true);
        tokenCounter.autoHide = true;
        tokenCounter.UpdateLabel(PlayerData.GetThis().tokens);
        tokenCounter.transform.parent = transform;
        tokenCounter.transform.localPosition = tokenLocalPosition;
        StartCoroutine(FadeTo.GetThis().Run(tokenCounter.transform, 0.0f, 0.0f));
        tokenCounter.gameObject.SetActive(true);

        goldCounter = CoinCounter.Init(0.0f);
        goldCounter.autoHide = true;
        goldCounter.UpdateLabel(PlayerData.GetThis().gold);
        goldCounter.transform.parent = transform;
        goldCounter.transform.localPosition = goldLocalPosition;
        StartCoroutine(FadeTo.GetThis().Run(goldCounter.transform, 0.0f, 0.0f));

        mapWitchArrow = transform.Find("map_witch_arrow").GetComponent<MenuButton>();
        // Clicking the witch arrow calls CenterWitch with 0.4.
        mapWitchArrow.Init(() =>
        {
            mapScene.CenterWitch(0.4f);
        });
        mapWitchArrowHead = transform.Find("map_witch_arrow/button/witch_head");


        MenuButton buttonArrow1 = transform.Find("city_arrow_1").GetComponent<MenuButton>();
        // Every city arrow starts inactive. ShowCityArrow or ShowAllCityArrows reveal them later.
        buttonArrow1.gameObject.SetActive(false);
        citiesArrows.Add(buttonArrow1);

        MenuButton buttonArrow2 = transform.Find("city_arrow_2").GetComponent<MenuButton>();
        buttonArrow2.gameObject.SetActive(false);
        citiesArrows.Add(buttonArrow2);

        MenuButton buttonArrow3 = transform.Find("city_arrow_3").GetComponent<MenuButton>();
        buttonArrow3.gameObject.SetActive(false);
        citiesArrows.Add(buttonArrow3);

        MenuButton buttonArrow4 = transform.Find("city_arrow_4").GetComponent<MenuButton>();
        buttonArrow4.gameObject.SetActive(false);
        citiesArrows.Add(buttonArrow4);

        MenuButton buttonArrow5 = transform.Find("city_arrow_5").GetComponent<MenuButton>();
        buttonArrow5.gameObject.SetActive(false);
        citiesArrows.Add(buttonArrow5);

        Transform myBattleButton = transform.Find("battle_button");
        // The battle button is either a prefab child or, if missing, taken from the cache,
        // parented here and placed at (785, -380).
        if (myBattleButton == null)
        {
            battleButton = (CacheManager.GetThis().GetFromCache("battle_button", "objects")).GetComponent<BattleButton>();
            battleButton.transform.parent = transform;
            battleButton.transform.localPosition = new Vector3(785f, -380f, 0f);
        }
        else
        {
            battleButton = myBattleButton.GetComponent<BattleButton>();
        }
        
        // The callback is named by string on MapScene's GameObject, not on this component.
        battleButton.Init(mapScene.gameObject, "TryPerformCurrentCityAction");
        battleButton.ActivateAnimations();
        // Passing false keeps the battle button active.
        UpdateBattleButtonPosition(false);

        cityNameLabel = transform.Find("city_name/city_name_label");
        moneyBagLabel = transform.Find("city_name/money_bag_sprite/money_bag_label");
        moneyBagSprite = transform.Find("city_name/money_bag_sprite");
        cityNameSprite = transform.Find("city_name");
        moneyBagSprite.gameObject.SetActive(false);

        mapMenus.Add(buttonArrow1);
        mapMenus.Add(buttonArrow2);
        mapMenus.Add(buttonArrow3);
        mapMenus.Add(buttonArrow4);
        mapMenus.Add(buttonArrow5);
        mapMenus.Add(mapWitchArrow);
        mapMenus.Add(battleButton);

        //@HACK: mapWitchArrowVisibility
        mapWitchArrow.gameObject.SetActive(false);

        // Start with cityname disabled
        cityNameSprite.gameObject.SetActive(false);
    }

    public void UpdateCityName(string stringName)
    {
        // The banner is shown first, then its text is set from StringResources and its label is
        // moved back to (0, 7, -1).
        StartCoroutine(Utils.GetThis().Show(cityNameSprite, true, false));
        TextUtilities.SetText(cityNameLabel, StringResources.GetThis().GetString(stringName));
        cityNameLabel.localPosition = new Vector3(0, 7, -1);
    }

    public void SetBattleButtonImage(string image)
    {
        // An image name not listed here leaves the button image unchanged.
        switch (image)
        {
            case "map_button_travel":
                battleButton.SetImage(battleButton.map_button_travel);
                break;
            case "map_button_pairs":
                battleButton.SetImage(battleButton.map_button_pairs);
                break;
            case "map_button_puzzle":
                battleButton.SetImage(battleButton.map_button_puzzle);
                break;
            case "map_button_sisters":
                battleButton.SetImage(battleButton.map_button_sisters);
                break;
            case "map_button_time":
                battleButton.SetImage(battleButton.map_button_time);
                break;
            case "map_button_bomb":
                battleButton.SetImage(battleButton.map_button_bomb);
                break;
            case "map_button_battle":
                battleButton.SetImage(battleButton.map_button_battle);
                break;
        }
    }

    public void ShowCityName(bool show)
    {
        cityNameSprite.gameObject.SetActive(show);
    }

    public void UpdateBattleButtonPosition(bool mainMenu)
    {
        // Passing true hides the battle button, as on the main menu, and false shows it.
        battleButton.gameObject.SetActive(!mainMenu);
    }

    public Vector3 BattleButtonWorldPosition()
    {
        return battleButton.transform.position;
    }

    public void ShowWitchArrow(bool show, bool fade = true)
    {
        if (mapWitchArrow != null)
            StartCoroutine(Utils.GetThis().Show(mapWitchArrow.transform, show, fade));
    }

    public void ShowAllCityArrows(bool show, bool fade = true)
    {
        foreach (MenuButton arrow in citiesArrows)
        {
            StartCoroutine(Utils.GetThis().Show(arrow.transform, show, fade, 0.753f));
        }
    }

    public void ShowCityArrow(int arrowIndex, bool show, bool fade)
    {
        // An index at or above the arrow count is ignored.
        if (arrowIndex < citiesArrows.Count && citiesArrows != null && citiesArrows[arrowIndex] != null)
            StartCoroutine(Utils.GetThis().Show(citiesArrows[arrowIndex].transform, show, fade, 0.753f));
    }

    public IEnumerator ShowBattleButton(bool show, bool fade = true)
    {
        // Skips the coroutine when the button is already in the requested state, so callers
        // waiting on it return at once.
        if (battleButton != null && battleButton.gameObject.activeSelf != show)
        {
            yield return StartCoroutine(Utils.GetThis().Show(battleButton.transform, show, fade));
        }
    }

    public void UpdateBattleButtonForPopupRequisiteMet(bool popup)
    {
        ReorderBattleButtonForPopupRequisiteMet(popup);
    }

    public void ReorderBattleButtonForPopupRequisiteMet(bool popup)
    {
        // With a popup the button goes to z -700 (flag true). Otherwise it returns to
        // mapScene.zMapUIMenu (flag false).
        if (popup)
            PositionUtilities.SetZ(battleButton.transform, -700, true);
        else
            PositionUtilities.SetZ(battleButton.transform, mapScene.zMapUIMenu, false);
    }

    /*
     * Returns the angle in degrees from the origin to the destination
     */
    float UpdateArrowOrigin(Vector3 origin, Vector3 destination)
    {
        // The utility takes the destination first and the origin second, and its radian result is
        // converted to degrees.
        return Mathf.Rad2Deg * Utils.calcAngleWithPoints(destination.x, destination.y, origin.x, origin.y);
    }

    /// <summary>
    /// Clamps the point into a box around the main camera, inset by margin. With the camera at
    /// (1000, 500) and margin 45, x is kept within 85..1915 and y within 5..995, so a target at x
    /// 3000 is pulled to 1915.
    /// </summary>
    Vector3 UpdateArrowDestination(Vector3 destination, float margin)
    {
        Vector3 camPosition = Camera.main.transform.position;

        if (destination.x < camPosition.x - 960f + margin)
        {
            destination.x = camPosition.x - 960f + margin;
        }
        if (destination.y < camPosition.y - 540f + margin)
        {
            destination.y = camPosition.y - 540f + margin;
        }
        if (destination.x > camPosition.x + 960f - margin)
        {
            destination.x = camPosition.x + 960f - margin;
        }
        if (destination.y > camPosition.y + 540f - margin)
        {
            destination.y = camPosition.y + 540f - margin;
        }

        return destination;
    }

    public void UpdateWitchArrow(Vector3 position)
    {
        if (mapWitchArrow != null)
        {
            // The arrow sits at the clamped point but is rotated toward the unclamped target, so
            // it points off screen toward the witch.
            mapWitchArrow.transform.position = UpdateArrowDestination(position, witchMargin);
            PositionUtilities.SetZ(mapWitchArrow.transform, -1, true);

            mapWitchArrow.transform.eulerAngles =
                Vector3.back * UpdateArrowOrigin(mapWitchArrow.transform.position, position) ;

            // @HACK: To prevent arrow from rotating (So it displays as an arrow and not a witch with a beard)
            mapWitchArrowHead.eulerAngles = Vector3.zero;
        }
    }

    public void UpdateCityArrow(int arrowIndex, Vector3 position, City city)
    {
        MenuButton arrow = null;

        if (arrowIndex < citiesArrows.Count)
        {
            arrow = citiesArrows[arrowIndex];
            if (arrow != null)
            {
                arrow.transform.position = UpdateArrowDestination(position, arrowMargin);

                PositionUtilities.SetZ(arrow.transform, -1, true);

                arrow.transform.eulerAngles =
                    Vector3.back * UpdateArrowOrigin(arrow.transform.position, position);

                // The click handler is rebound on every update so that the arrow centers the city
                // it currently points at.
                arrow.Init(() =>
                {
                    mapScene.CenterCity(city);
                });
            }
        }
    }

    /// <summary>
    /// Applies to every city arrow, hidden ones included, along with the battle button and witch
    /// arrow.
    /// </summary>
    public void SetIsEnabled(bool enabled)
    {
        if (enabled)
        {
            battleButton.Enable();
            mapWitchArrow.Enable();
            foreach (MenuButton arrow in citiesArrows)
            {
                arrow.Enable();
            }
        }
        else
        {
            battleButton.Disable(false);
            mapWitchArrow.Disable(false);
            foreach (MenuButton arrow in citiesArrows)
            {
                arrow.Disable(false);
            }
        }
    }
}
