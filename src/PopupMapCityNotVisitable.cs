/*
 * Shows a map notice that a city cannot be visited, using a new instance of the generic popup
 * prefab with one Ok text. Confirming plays the back sound, notifies MapScene and closes.
 */
using UnityEngine;

public class PopupMapCityNotVisitable : Popup {
    public static void Init(Transform node) {
        GameObject popup = Instantiate(Resources.Load("popups/popup")) as GameObject;
        popup.transform.parent = node;
        popup.name = "popup";
        popup.AddComponent<PopupMapCityNotVisitable>();
        // The third text is null, as in the other single-button popups here.
        popup.GetComponent<PopupMapCityNotVisitable>().InitComponent(StringResources.GetThis().GetString("Map_CityNotVisitable", string.Empty),
                                                                     StringResources.GetThis().GetString("Shop_Empty_Ok", string.Empty),
                                                                     null);
    }

    protected override void Confirm() {
        AudioManager.PlaySound(SFX_menu_back, false, "SFX");
        transform.parent.GetComponent<MapScene>().PopupCityNotVisitableDidClose();
        Close();
    }
}
