/*
 * Fills the shared CacheManager pools ahead of each scene so later GetFromCache calls can hand out
 * ready objects. The second argument is the same category name those lookups pass, such as
 * "objects" or "Map". Map caching always adds the layer, candy menu, coin counter and map item
 * entries. It then adds scenery chosen by PlayerData's current map, with numbers that differ per
 * map. The pairs and game sets go through AddAsyncToCache with 1 for every entry.
 */
using UnityEngine;

public class Cache : MonoBehaviour {
	/// <summary>
	/// For an unrecognised map name, only the first four entries are added. Within each map, City
	/// and shop_sign always get the same number: 22, 32 or 19.
	/// </summary>
	public static void CacheMapObjects(){
		CacheManager.GetThis().AddToCache("map_layer", "layers", 1);
		CacheManager.GetThis().AddToCache("candy_menu", "objects", 1);
		CacheManager.GetThis().AddToCache("coin_counter", "objects", 2);
		CacheManager.GetThis().AddToCache("mitem", "Map", 4);
		
		// map01 is the only map that adds clouds, the red temple with its particles, and the
		// butterflies. map03 adds no wave entries at all.
		switch(PlayerData.GetThis().currentMap){
		case "map01":
			CacheManager.GetThis().AddToCache("City", "Map", 22);
			CacheManager.GetThis().AddToCache("shop_sign", "Map", 22);

			CacheManager.GetThis().AddToCache("manuel_map", "Map", 4);
			CacheManager.GetThis().AddToCache("Cloud", "Map", 4);
			CacheManager.GetThis().AddToCache("magic_stone", "Map", 4);
			CacheManager.GetThis().AddToCache("temple_red", "Map", 4);
			CacheManager.GetThis().AddToCache("temple_red_particle", "particles", 4);
			CacheManager.GetThis().AddToCache("butterfly_white", "Map", 11);
			CacheManager.GetThis().AddToCache("butterfly_yellow", "Map", 11);
			CacheManager.GetThis().AddToCache("wave_01", "Map", 13);
			CacheManager.GetThis().AddToCache("wave_02", "Map", 12);
			CacheManager.GetThis().AddToCache("wave_03", "Map", 12);
			CacheManager.GetThis().AddToCache("wave_04", "Map", 8);
			CacheManager.GetThis().AddToCache("wave_05", "Map", 4);
			CacheManager.GetThis().AddToCache("wave_06", "Map", 2);
			CacheManager.GetThis().AddToCache("wave_07", "Map", 6);
			break;
		// map02 uses the largest numbers. For example, wave_02 gets 36 here against 12 in map01.
		case "map02":
			CacheManager.GetThis().AddToCache("City", "Map", 32);
			CacheManager.GetThis().AddToCache("shop_sign", "Map", 32);

			CacheManager.GetThis().AddToCache("manuel_map", "Map", 6);
			CacheManager.GetThis().AddToCache("magic_stone", "Map", 16);
			CacheManager.GetThis().AddToCache("wave_01", "Map", 19);
			CacheManager.GetThis().AddToCache("wave_02", "Map", 36);
			CacheManager.GetThis().AddToCache("wave_03", "Map", 26);
			CacheManager.GetThis().AddToCache("wave_04", "Map", 32);
			CacheManager.GetThis().AddToCache("wave_05", "Map", 12);
			CacheManager.GetThis().AddToCache("wave_06", "Map", 13);
			CacheManager.GetThis().AddToCache("wave_07", "Map", 28);
			break;
		case "map03":
			CacheManager.GetThis().AddToCache("City", "Map", 19);
			CacheManager.GetThis().AddToCache("shop_sign", "Map", 19);

			CacheManager.GetThis().AddToCache("manuel_map", "Map", 3);
			CacheManager.GetThis().AddToCache("magic_stone", "Map", 29);
			break;
		}
	}
	
	/// <summary>
	/// Covers the card and item objects together with the flip, correct, skull, item and background
	/// particles named for pairs.
	/// </summary>
	public static void CachePairsObjects(){
		CacheManager.GetThis().AddAsyncToCache("card", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_flip", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_correct", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_skull", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("item_pairs", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_item", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_background_a", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("pairs_background_b", "particles", 1);
	}
	
	/// <summary>
	/// Covers objects asked for during play. One of them is "colorblind", which Colorblind.Init
	/// takes from the "objects" category when a parent has no marker yet.
	/// </summary>
	public static void CacheGameObjects(){
		CacheManager.GetThis().AddAsyncToCache("Enemy", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("colorblind", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("lightning", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("treasure", "objects", 1);

		CacheManager.GetThis().AddAsyncToCache("soul", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("explosion", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("lightning_explosion", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("aura_white", "objects", 1);

		CacheManager.GetThis().AddAsyncToCache("shield", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("hit", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("fire_explosion", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("Bomb2Fire", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("aura_combo", "objects", 1);

		CacheManager.GetThis().AddAsyncToCache("aura_bomb", "objects", 1);
		// Messages sit in their own "messages" category, so lookups for them must pass that name
		// rather than "objects".
		CacheManager.GetThis().AddAsyncToCache("game_over", "messages", 1);
		CacheManager.GetThis().AddAsyncToCache("game_over_debrii", "objects", 1);
		CacheManager.GetThis().AddAsyncToCache("game_over_smoke", "particles", 1);

		CacheManager.GetThis().AddAsyncToCache("game_complete", "messages", 1);
		CacheManager.GetThis().AddAsyncToCache("game_start", "messages", 1);
		CacheManager.GetThis().AddAsyncToCache("coin_picked", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("pause_menu", "objects", 1);

		CacheManager.GetThis().AddAsyncToCache("warning", "objects", 1);
		// The in-game shop and its candy counter live under the "shop" category.
		CacheManager.GetThis().AddAsyncToCache("shop_in_game", "shop", 1);
		CacheManager.GetThis().AddAsyncToCache("shop_candy_counter", "shop", 1);
		CacheManager.GetThis().AddAsyncToCache("card", "objects", 1);
		
		CacheManager.GetThis().AddAsyncToCache("candy_menu_rotation", "particles", 1);
		CacheManager.GetThis().AddAsyncToCache("candy_white", "objects", 1);
	}
	
}
