using UnityEngine;

// The popup layer that appears in the spellbook
public class PopupItemIngredientNope : PopupItem {

	public static void Init(Transform node, ShopItem item) {
		// Only shows and parents the popup; its layout comes from the default InitWithShopItem.
		PopupItem popupScript = PopupItem.ShowPopupInNode(node.gameObject, item);
		popupScript.transform.parent = node;
	}
}
