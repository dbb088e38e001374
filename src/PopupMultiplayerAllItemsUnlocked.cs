/*
 * Shows the shared popup prefab under a given node with an all-items-unlocked message and one Ok
 * label; confirming plays the back sound, tells the parent object DidNotBuyItem, then closes.
 */
using UnityEngine;

public class PopupMultiplayerAllItemsUnlocked : Popup
{
	public static void Init(Transform node)
	{
		GameObject popShop = Instantiate(Resources.Load("popups/popup")) as GameObject;
		// Parenting to node matters, since Confirm later messages transform.parent.
		popShop.transform.parent = node;
		popShop.name = "popup";
		popShop.AddComponent<PopupMultiplayerAllItemsUnlocked>();
		popShop.GetComponent<PopupMultiplayerAllItemsUnlocked>()
			.InitComponent(StringResources.GetThis().GetString("Shop_All_Items_Unlocked", string.Empty), StringResources.GetThis().GetString("Shop_Empty_Ok", "Ok button"), null);
	}

	protected override void Confirm()
	{
		AudioManager.PlaySound(SFX_menu_back, false, "Popup");
		transform.parent.gameObject.SendMessage("DidNotBuyItem");
		Close();
	}
}
