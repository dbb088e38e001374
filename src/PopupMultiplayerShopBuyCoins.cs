/*
 * Asks in the shared popup prefab whether to buy more stars, under a given node; the answer goes
 * back to that node's object as a BuyCoins message on confirm or DidNotBuyItem on cancel, and
 * either way the popup closes.
 */
using UnityEngine;

public class PopupMultiplayerShopBuyCoins : Popup
{
	public static void Init(Transform node)
	{
		GameObject popShop = Instantiate(Resources.Load("popups/popup")) as GameObject;
		popShop.transform.parent = node;
		popShop.name = "popup";
		popShop.AddComponent<PopupMultiplayerShopBuyCoins>();
		popShop.GetComponent<PopupMultiplayerShopBuyCoins>()
			.InitComponent(StringResources.GetThis().GetString("multiplayer_buymultistars", string.Empty), StringResources.GetThis().GetString("Shop_Empty_Ok", "Yes button"), string.Empty);
	}

	protected override void Confirm()
	{
		base.Confirm();
		transform.parent.gameObject.SendMessage("BuyCoins");
		Close();
	}

	protected override void Cancel()
	{
		base.Cancel();
		transform.parent.gameObject.SendMessage("DidNotBuyItem");
		Close();
	}
}
