using UnityEngine;

// The popup layer that appears when buying or checking an item in the shop
public class PopupItemRequisitePairs : PopupItem {
	/// <summary>
	/// Only places the popup; its two-button layout comes from the overridden InitWithShopItem.
	/// </summary>
	public static void Init(Transform node, ShopItem item) {
        PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
        popupScript.transform.parent = node;
		popupScript.name = "popup";
        popupScript.transform.position = Camera.main.transform.position;
		PositionUtilities.SetZ(popupScript.transform, -900, true);
	}

    /// <summary>
    /// Both buttons use the shop caption; the first opens the shop and the second closes the popup.
    /// </summary>
    public override void InitWithShopItem(ShopItem item) {
		InitWithShopItem(item, false, StringResources.GetThis().GetString("Shop_Requisite_Text", "Requisite text"),
									  StringResources.GetThis().GetString("Shop_Requisite_Shop", "Shop button"),
									  this.gameObject, "OpenShop",
									  StringResources.GetThis().GetString("Shop_Requisite_Shop", "Shop button"),
									  this.gameObject, "Close", false);
	}

    private void Close() {
		// As with the other requisite popup, MapScene leaves its popup state on a plain close.
		transform.parent.GetComponent<MapScene>().ItemPopupDidClose();
		CloseWithSound(true);
	}

	private void CloseWithSound(bool sound) {
		if(sound) {
			AudioManager.PlaySound(SFX_menu_back, false, "SFX");
		}
		DelayDestroy.Run(gameObject, 0.0f);
	}

	private void OpenShop() {
		// The popup is closed before MapScene is told to open the shop.
		CloseWithSound(false);
		transform.parent.GetComponent<MapScene>().ItemPopupOpenShop();
	}
}
