/*
 * Opens the spellbook's item info popup: the shared ShopItem popup with the item's own
 * description, one Ok button and the big layout.
 */
using UnityEngine;

// The popup layer that appears in the spellbook
public class PopupItemInfo : PopupItem {
	/// <summary>
	/// ShowPopupInNode already runs the default InitWithShopItem, and the call below lays the popup
	/// out again with these settings. The popup moves to the camera position with a fixed z of
	/// -900.
	/// </summary>
	public static void Init(Transform node, ShopItem item) {
		PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
		popupScript.transform.parent = node;
		popupScript.name = "popup";
		popupScript.tag = "Popup";
		InputManager.actualTag = "Popup";
		popupScript.transform.position = Camera.main.transform.position;
		PositionUtilities.SetZ(popupScript.transform, -900);

		popupScript.InitWithShopItem(
			item,
            true,
			null,
			StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"),
			popupScript.gameObject, "Close",
			null, null, null,
            true);
    }
}
