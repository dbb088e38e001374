/*
 * Three-choice menu for a warlock. Each button's action calls Touch with its number: an available
 * choice makes the warlock select enemies, and a second touch on the already selected choice fires
 * after a short delay. The factory takes the menu from the cache and initializes it, which must
 * happen before any touch, since that step sets the buttons, the availability flags and the
 * warlock. Unavailable choices are disabled, show a no_money marker and play a refusal sound,
 * which checkButton keeps from repeating for the same choice. Cancel input is forwarded to
 * GameLayer.OnCancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OgmiosMenu : Menu
{
    public Sprite imageButton1;
    public Sprite imageButton2;
    public Sprite imageButton3;

    MenuButtonOgmios button1 = null;
    MenuButtonOgmios button2 = null;
    MenuButtonOgmios button3 = null;

    private bool level1Available_ = false;
    private bool level2Available_ = false;
    private bool level3Available_ = false;
    public Hashtable dictionary_;

    // Sounds
    public AudioClip SFX_menu_click;
    public AudioClip SFX_map_city_nope;

    /// <summary>
    /// Remembers which unavailable choice last played the refusal sound, so repeated tries on it
    /// stay silent.
    /// </summary>
    private bool notAvailableSFX1_ = false;
    private bool notAvailableSFX2_ = false;
    private bool notAvailableSFX3_ = false;

	Warlock warlock;

    public static OgmiosMenu OgmiosMenuWithWithLevel1Available(bool l1Aval, bool l2Aval, bool l3Aval, Hashtable dict, Warlock ogmios)
    {
        GameObject ogmiosMenu = CacheManager.GetThis().GetFromCache("ogmios_menu", "warlocks");
        OgmiosMenu matched = ogmiosMenu.GetComponent<OgmiosMenu>();
        matched.InitOgmiosMenuWithLevel1Available(l1Aval, l2Aval, l3Aval, dict, ogmios);
        return matched;
    }

    public void InitOgmiosMenuWithLevel1Available(bool l1Aval, bool l2Aval, bool l3Aval, Hashtable dict, Warlock ogmios)
    {
        gameObject.tag = "Warlock";
        InputManager.actualTag = "Warlock";
        warlock = ogmios;
        level1Available_ = l1Aval;
        level2Available_ = l2Aval;
        level3Available_ = l3Aval;
        // Cleared so each opening can play the refusal sound again.
        notAvailableSFX1_ = false;
        notAvailableSFX2_ = false;
        notAvailableSFX3_ = false;
        dictionary_ = dict;

        transform.position = new Vector3(0, 0, -100f);

        button1 = transform.Find("button1").gameObject.GetComponent<MenuButtonOgmios>();
        button1.transform.Find("button/no_money").gameObject.SetActive(!level1Available_);
        // The action ties each button to Touch with its own number. The number set next lets Touch
        // find the button's grid cell.
        button1.Init(delegate { Touch(1, false); }, "");
        button1.ButtonNumber(1);
        button1.NoFocus();
        if (!level1Available_)
        {
            button1.Disable(false);
        }

        button2 = transform.Find("button2").gameObject.GetComponent<MenuButtonOgmios>();
        button2.transform.Find("button/no_money").gameObject.SetActive(!level2Available_);
        button2.Init(delegate { Touch(2, false); }, "");
        button2.ButtonNumber(2);
        button2.NoFocus();
        if (!level2Available_)
        {
            button2.Disable(false);
        }

        button3 = transform.Find("button3").gameObject.GetComponent<MenuButtonOgmios>();
        button3.transform.Find("button/no_money").gameObject.SetActive(!level3Available_);
        button3.Init(delegate { Touch(3, false); }, "");
        button3.ButtonNumber(3);
        button3.NoFocus();
        if (!level3Available_)
        {
            button3.Disable(false);
        }

        // A 3 by 1 grid, with button1 at column 2 and button3 at column 0.
        InitComponent(gameObject, 3, 1);
        Add(button1, 2, 0);
        Add(button2, 1, 0);
        Add(button3, 0, 0);

        InputManager.GetThis().AddButtonListener(
            gameObject,
			(press) => {
				GameLayer.GetThis ().OnCancel (press);
			},
            InputButtonListener.ButtonType.Cancel
        );
    }

    protected override void Accept(bool touch)
    {
        if (!enabled || parent == null || !parent.activeInHierarchy)
        {
            return;
        }

        // With nothing selected, the first accept only focuses the first cell passing Check,
        // scanning columns then rows, and returns without pressing.
        if (row == -1 && col == -1)
        {
            col = 0;
            row = 0;

            for (int i = 0; i < colLength; i++)
            {
                for (int j = 0; j < rowLength; j++)
                {
                    if (Check(menu[i, j], true))
                    {
                        col = i;
                        row = j;

                        Focus(menu[col, row]);

                        return;
                    }
                }
            }
            return;
        }
        if (touch)
        {
            // A press records beginPressed. The release below acts only if a press came first, so
            // a release on its own is ignored.
            beginPressed = true;

            if (Check(menu[col, row], true))
            {
				menu[col, row].GetComponent<MenuButton>().Touch(InputManager.Type.Began);
            }
        }
        else if (beginPressed)
        {
            beginPressed = false;

            if (Check(menu[col, row], true))
            {
                // The focus highlight is cleared before the release runs the button's action.
                NoFocus(menu[col, row]);
				menu[col, row].GetComponent<MenuButton>().Touch(InputManager.Type.Ended);
            }
        }
    }

    public void Touch(int button, bool focus)
    {
        if (!focus)
        {
            // Touches that don't come from focus move the grid selection to the cell holding the
            // touched number.
            for (int i = 0; i < colLength; i++)
            {
                for (int j = 0; j < rowLength; j++)
                {
                    if (Check(menu[i, j], true) && menu[i, j].GetComponent<MenuButtonOgmios>().number == button)
                    {
                        col = i;
                        row = j;
                    }
                }
            }
        }

        ActivateButton(button);

        // Compared before the selection is updated below, so the first touch on a choice selects
        // it and a second touch on it fires.
        if (!focus && warlock.ogmiosSelectedButton == button)
        {
            AudioManager.PlaySound(SFX_menu_click, false, "SFX");
            StartCoroutine(Shoot());
        }

        // checkButton already ran inside ActivateButton. Its per-choice flag keeps the refusal
        // sound from playing twice for one touch.
        if (checkButton(button)) {
			warlock.ogmiosSelectedButton = button;
			warlock.SelectEnemies(button);
        }
    }

    IEnumerator Shoot()
    {
        // Waits 0.3 s after the click sound before the warlock shoots.
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.3f));

        warlock.Shoot();
    }

    bool checkButton(int button)
    {
        // Available choices return true with no sound. An unavailable choice plays the refusal
        // only if it is not the last refused choice, and then becomes that choice. Numbers other
        // than 1 to 3 return false silently.
        switch (button)
        {
            case 1:
                if (level1Available_)
                {
                    return true;
                }
                if (!notAvailableSFX1_)
                {
                    notAvailableSFX1_ = true;
                    notAvailableSFX2_ = false;
                    notAvailableSFX3_ = false;
                    AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
                }
                break;
            case 2:
                if (level2Available_)
                {
                    return true;
                }
                if (!notAvailableSFX2_)
                {
                    notAvailableSFX1_ = false;
                    notAvailableSFX2_ = true;
                    notAvailableSFX3_ = false;
                    AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
                }
                break;
            case 3:
                if (level3Available_)
                {
                    return true;
                }
                if (!notAvailableSFX3_)
                {
                    notAvailableSFX1_ = false;
                    notAvailableSFX2_ = false;
                    notAvailableSFX3_ = true;
                    AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
                }
                break;
        }
        return false;
    }

    public void ActivateButton(int button)
    {
        // Unavailable choices map to 0, which unfocuses all three buttons.
        if (!checkButton(button))
        {
            button = 0;
        }

        switch (button)
        {
            case 1:
                button1.Active();
                button2.NoFocus();
                button3.NoFocus();
                break;
            case 2:
                button1.NoFocus();
                button2.Active();
                button3.NoFocus();
                break;
            case 3:
                button1.NoFocus();
                button2.NoFocus();
                button3.Active();
                break;
            default:
                button1.NoFocus();
                button2.NoFocus();
                button3.NoFocus();
                break;
        }
    }
}
