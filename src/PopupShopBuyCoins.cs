/*
 * Tells the player in the shop that they lack coins; confirming and cancelling both notify
 * ShopLayer and close the popup.
 */
using UnityEngine;

public class PopupShopBuyCoins : Popup {
    public static void Init(Transform node) {
        GameObject popup = Instantiate(Resources.Load("popups/popup")) as GameObject;
        popup.transform.parent = node;
        popup.name = "popup";
        popup.AddComponent<PopupShopBuyCoins>();
		popup.GetComponent<PopupShopBuyCoins>().InitComponent(StringResources.GetThis().GetString("Shop_InGame_Nochococoins", string.Empty),
                                                              StringResources.GetThis().GetString("Shop_Empty_Ok", string.Empty),
                                                              string.Empty);
    }

    /// <summary>
    /// Both handlers run the base behaviour first and then call InAppPurchasesDidClose on the
    /// parent's ShopLayer, which must be present.
    /// </summary>
    protected override void Confirm() {
		base.Confirm();
		transform.parent.GetComponent<ShopLayer>().InAppPurchasesDidClose();
        Close();
    }

	protected override void Cancel() {
		base.Cancel();
        transform.parent.GetComponent<ShopLayer>().InAppPurchasesDidClose();
        Close();
	}
}
