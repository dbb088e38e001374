/*
 * Numbered button for OgmiosMenu that runs its action on touch release or on focus, and shows its
 * image while active.
 */
using UnityEngine;
using System;

public class MenuButtonOgmios : MenuButton
{
    public int number;

    public void ButtonNumber(int numberIn)
    {
        number = numberIn;
    }

    public override void Touch(InputManager.Type type, bool touch = false)
    {
        // Disabled buttons ignore every touch phase.
        if (!enabledButton)
        {
            return;
        }
        switch (type)
        {
            case InputManager.Type.Began:
                break;
            case InputManager.Type.Ended:
                // Only the release runs the action. Press and cancel do nothing here.
                Do();
                break;
            case InputManager.Type.Cancel:
                break;
        }
    }

    public void Active()
    {
        // Without an image, neither the image nor the focus flag changes.
        if (image != null)
        {
            focus = true;
            image.gameObject.SetActive(true);
        }
    }

    public override void Focus()
    {
        // Focusing runs the action itself, so moving the selection onto this button acts like a
        // tap.
        Do();
    }

    public override void NoFocus()
    {
        if (image != null)
        {
            focus = false;
            image.gameObject.SetActive(false);
        }
    }
}
