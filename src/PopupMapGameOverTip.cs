/*
 * Shows a random tip on the map after a game over, on a popup taken from the cache, and tells
 * MapScene when the player confirms.
 */
using UnityEngine;

public class PopupMapGameOverTip : Popup {
    public static void Init(Transform parent) {
        // With ints, Random.Range excludes the upper bound, so this gives 1 to 9. Formatted with
        // two digits, 3 becomes the key iap_reminder_03.
        int tipNumber = Random.Range(0, 9) + 1;
        GameObject popup = CacheManager.GetThis().GetFromCache("popup", "popups");
        popup.name = "popup";
        popup.transform.parent = parent;
        popup.AddComponent<PopupMapGameOverTip>();
        popup.GetComponent<PopupMapGameOverTip>().InitComponent(StringResources.GetThis().GetString("iap_reminder_" + (tipNumber).ToString("00"), string.Empty),
                                                                     StringResources.GetThis().GetString("Shop_Empty_Ok", string.Empty),
                                                                     null);
    }

    protected override void Confirm() {
        AudioManager.PlaySound(SFX_menu_back, false, "SFX");
        transform.parent.GetComponent<MapScene>().PopupGameOverTipDidClose();
        Close();
    }
}
