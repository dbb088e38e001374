/*
 * Asks the player to confirm a purchase and reports the answer to its parent as a BuyItem or
 * DidNotBuyItem message before closing.
 */
using UnityEngine;

public class PopupShopConfirmation : Popup {
    public static void Init(Transform node) {
        GameObject popup = Instantiate(Resources.Load("popups/popup")) as GameObject;
        popup.transform.parent = node;
		popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// Centered under the node, then given a fixed z of -950.
		PositionUtilities.SetZ(popup.transform, -950);
        popup.name = "popup";
        popup.AddComponent<PopupShopConfirmation>();
        popup.GetComponent<PopupShopConfirmation>().InitComponent(StringResources.GetThis().GetString("Shop_Confirmation_Text", string.Empty),
                                                                  StringResources.GetThis().GetString("Shop_Confirmation_Yes", string.Empty),
                                                                  StringResources.GetThis().GetString("Shop_Confirmation_No", string.Empty));
    }

    protected override void Confirm() {
		base.Confirm();
        // With no parent the answer is dropped and only Close runs; otherwise SendMessage needs a
        // receiver on the parent, or Unity logs an error.
        if (transform.parent != null)
            transform.parent.gameObject.SendMessage("BuyItem");
        Close();
    }

	protected override void Cancel() {
		base.Cancel();
        if (transform.parent != null)
            transform.parent.gameObject.SendMessage("DidNotBuyItem");
        Close();
	}
}
