/*
 * Shows the empty-shop notice with one Ok text; confirming closes it, while cancelling only runs
 * the base behaviour.
 */
using UnityEngine;

public class PopupShopEmpty : Popup {

    public static void Init(Transform node) {
        GameObject popup = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        popup.name = "popup";
        popup.AddComponent<PopupShopEmpty>();
        popup.GetComponent<PopupShopEmpty>().InitComponent(StringResources.GetThis().GetString("Shop_Empty_Text", string.Empty),
                                                           StringResources.GetThis().GetString("Shop_Empty_Ok", string.Empty),
                                                           null);
	}

    protected override void Confirm() {
        base.Confirm();
        Close();
    }

	protected override void Cancel() {
		base.Cancel();
	}
}
