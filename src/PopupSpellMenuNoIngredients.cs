/*
 * Tells the player in the spellbook that there are no ingredients to cook, and notifies
 * SpellbookDialog on the parent once the popup has closed.
 */
using UnityEngine;

public class PopupSpellMenuNoIngredients : Popup {

    public static void Init(Transform node) {
        GameObject popup = Instantiate(Resources.Load("popups/popup")) as GameObject;
        popup.transform.parent = node;
        popup.name = "popup";
        popup.AddComponent<PopupSpellMenuNoIngredients>();
        popup.GetComponent<PopupSpellMenuNoIngredients>().InitComponent(StringResources.GetThis().GetString("Spellbook_CookNoIngredients", string.Empty),
                                                                  StringResources.GetThis().GetString("Shop_Empty_Ok", string.Empty),
                                                                  null);
    }

    protected override void Confirm() {
        AudioManager.PlaySound(SFX_menu_back, false, "SFX");
        Close();
    }

    /// <summary>
    /// The dialog is notified before the base close logic runs; Confirm plays the back sound itself
    /// before calling Close.
    /// </summary>
    protected override void DidClose() {
        transform.parent.GetComponent<SpellbookDialog>().CookNoIngredientsPopupDidClose();
        base.DidClose();
    }
}
