/*
 * Takes a jewel object from CacheManager and ties it to its item: the zero-based jewel number maps
 * to a one-based name, so 0 gives "Jewel_01" and 13 gives "Jewel_14".
 */
using UnityEngine;

public class MultiplayerJewel : MonoBehaviour{
	public MultiplayerItem itemInfo;
	public int itemID;
	public static int kNumberOfJewels = 14;

	public static MultiplayerJewel JewelWithType(int jewel){
		MultiplayerJewel jJewel = CacheManager.GetThis().GetFromCache("MultiplayerJewel","multiplayer").GetComponent<MultiplayerJewel>();
		jJewel.InitJewelWithType(jewel);
		return jJewel;
	}

	public void InitJewelWithType(int jewel){
		itemID = jewel;
		itemInfo = MultiplayerItem.ItemForName ( string.Format ("Jewel_{0:00}",jewel + 1) );
	}
}
