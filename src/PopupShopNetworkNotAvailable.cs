/*
 * Init shows the shared popup prefab with the not-connected message and an Ok label under a given
 * node, while this class's Confirm reports no purchase straight to the ShopLayer singleton instead
 * of messaging the parent.
 */
using UnityEngine;

public class PopupShopNetworkNotAvailable : Popup
{
	public static void Init(Transform node)
	{
		GameObject popShop = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popShop.transform.parent = node;
		popShop.name = "popup";
		popShop.AddComponent<PopupMultiplayerAllItemsUnlocked>();
		popShop.GetComponent<PopupMultiplayerAllItemsUnlocked>()
			.InitComponent(StringResources.GetThis().GetString("shop_purchase_notconnected", string.Empty), StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"), null);
	}

	protected override void Confirm()
	{
		AudioManager.PlaySound(SFX_menu_back, false, "Popup");
		ShopLayer.GetThis().DidNotBuyItem();
		Close();
	}
}
