/*
 * Describes a multiplayer item by key, localized display name and price, built from a JSON
 * resource that is loaded once and kept in a static table for all later lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

public class MultiplayerItem {
	public string name;
	public string nameString;
	public int price;

	static Hashtable itemsDictionary;
	
	public MultiplayerItem(string _name, string _nameString,int _price){
		name = _name;
		nameString = _nameString;
		price = _price;
	}
	
	/// <summary>
	/// Returns one item per name in the same order, duplicates included.
	/// </summary>
	public static List<MultiplayerItem> ItemsForItemNames(List<string> itemNames){
		List<MultiplayerItem> items = new List<MultiplayerItem>();
		foreach (string itemName in itemNames){
			items.Add(MultiplayerItem.ItemForName(itemName));
		}
		return items;
	}
	
	public static MultiplayerItem ItemForName(string _name){
		if(itemsDictionary==null){
			 itemsDictionary = MJsonTools.hashtableFromJson((Resources.Load("data/Multiplayer/multiplayer_items", typeof(TextAsset)) as TextAsset).text);
		}
		Hashtable itemDictionary = MJsonTools.GetKey<Hashtable>(itemsDictionary,_name);
		// The Name entry is a string key that is replaced by its localized text, and Price falls
		// back to 0 when absent.
		string nameKey = MJsonTools.GetKey<string>(itemDictionary,"Name");
		if (nameKey!=null){
			nameKey = StringResources.GetThis().GetString(nameKey);
		}
		return new MultiplayerItem(_name,nameKey, MJsonTools.GetInt(itemDictionary,"Price",0));
	}

}
