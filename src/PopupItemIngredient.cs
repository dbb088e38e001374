/*
 * Opens the spellbook's ingredient popup: the ShopItem popup in the small layout, with the
 * ingredient text and a single Ok button.
 */
using UnityEngine;

// The popup layer that appears in the spellbook
public class PopupItemIngredient : PopupItem {

	public static void Init(Transform node, ShopItem item) {
		PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
		popupScript.transform.parent = node;
		popupScript.name = "popup";
		popupScript.tag = "Popup";
		InputManager.actualTag = "Popup";
		popupScript.transform.position = Camera.main.transform.position;
		PositionUtilities.SetZ(popupScript.transform, -900);
		// showDescription is false, but the non-empty ingredient text still turns the description
		// on, in place of the item's own description.
		popupScript.InitWithShopItem(item,
									 false,
									 StringResources.GetThis().GetString("Spellbook_Ingredient", "No ingredient"),
									 StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"),
									 popupScript.gameObject, "Close",
									 null, null, null,
                                     false);
	}
}
