/*
 * Opens the requisite popup on the map with the requisite text and one Ok button, and closes it by
 * calling MapScene directly and destroying the object.
 */
using UnityEngine;

// The popup layer that appears when buying or checking an item in the shop
public class PopupItemRequisite : PopupItem {
	public static void Init(Transform node, ShopItem item) {
        PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
        popupScript.transform.parent = node;
		popupScript.name = "popup";
        popupScript.transform.position = Camera.main.transform.position;
        // After the move to the camera position, z is fixed at -900.
        PositionUtilities.SetZ(popupScript.transform, -900, true);
        popupScript.InitWithShopItem(item, false, StringResources.GetThis().GetString("Shop_Requisite_Text", "Requisite text"),
                                                  StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"),
                                                  popupScript.gameObject, "Close",
                                                  null, null, null,
                                                  false);
	}

    /// <summary>
    /// These private methods share their names with PopupItem's and serve the Close selector. This
    /// path calls MapScene instead of using SendMessage, and it destroys the object instead of
    /// returning it to the cache.
    /// </summary>
    private void Close() {
		CloseWithSound(true);
	}

	private void CloseWithSound(bool sound) {
		// A MapScene must be present on the parent.
		transform.parent.GetComponent<MapScene>().ItemPopupDidClose();
		if(sound) {
			AudioManager.PlaySound(SFX_menu_back, false, "SFX");
		}
		DelayDestroy.Run(gameObject, 0.0f);
	}
}
