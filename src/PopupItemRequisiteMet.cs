/*
 * Opens the map popup saying the requisite is already owned: the small ShopItem layout with that
 * text and an Ok button, closed through the base PopupItem path.
 */
using UnityEngine;

// The popup layer that appears when buying or checking an item in the shop
public class PopupItemRequisiteMet : PopupItem {
    public static void Init(Transform node, ShopItem item) {
        PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
        popupScript.transform.parent = node;
        popupScript.name = "popup";
        popupScript.transform.position = Camera.main.transform.position;
        PositionUtilities.SetZ(popupScript.transform, -900, true);
        // Same layout as the requisite popup; only the resource key for the text differs.
        popupScript.InitWithShopItem(item, false, StringResources.GetThis().GetString("Shop_Requisite_YouHaveIt", "Requisite text"),
                                                  StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"), 
                                                  popupScript.gameObject, "Close",
                                                  null, null, null,
                                                  false);
	}
}
