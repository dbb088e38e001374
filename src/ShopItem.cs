/*
 * Describes a purchasable shop item built from the items JSON configuration and works out how many
 * a player can still buy per city and map. Item data is parsed once into a shared static table,
 * and each lookup builds a fresh ShopItem. Stock is the configured quantity minus the purchases
 * recorded in PlayerData, which BuyInCity adds to.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ShopItem 
{
	public string name;
	public string nameString;
	public string descriptionString;
	public string category;
	public string imageFilename;
	public int price;
	public int quantity;
	public ShopItem.Type type;
    private static Hashtable itemsDictionary = null;

    public enum Type 
	{
		Unique,
		Unlimited,
		Limited
	}; 

	//------------------------------------------
	// PUBLIC
	//-----------------------------------------
	public ShopItem(string _name, string _nameString, string _descriptionString, string _category, string _imageFilename, int _price, int _quantity)
	{
		name				= _name;
		nameString			= _nameString;
		descriptionString	= _descriptionString;
		category			= _category;
		imageFilename		= _imageFilename;
		price				= _price;

		// Quantity encodes the type: -2 unlimited, -1 unique with one copy, 0 or more limited
		// stock. Other negatives match no branch, leaving type at its default Unique and quantity
		// 0.
		if(_quantity == -2)
		{
			type = Type.Unlimited;
		}
		else if(_quantity == -1)
		{
			type = Type.Unique;
			quantity = 1;
		}
		else if(_quantity >= 0)
		{
			type = Type.Limited;
			quantity = _quantity;
		}
	}

	//------------------------------------------
	// PUBLIC STATIC
	//-----------------------------------------
	public static List<ShopItem> ItemsForItemNames(List<string> itemNames)
	{
		List<ShopItem> items = new List<ShopItem>();
		foreach(string name in itemNames)
		{
			items.Add(ItemForName(name));
		}
		return items;
	}

    public static List<ShopItem> ItemsForItemNames(ArrayList itemNames)
    {
        List<ShopItem> items = new List<ShopItem>();
        // Each element is cast to string; a non-string entry throws InvalidCastException.
        foreach(string name in itemNames)
        {
            items.Add(ItemForName(name));
        }
        return items;
    }

	public static List<ShopItem> AvailableItemsInCity(City city)
	{
		List<ShopItem> availableItems = new List<ShopItem>();
		foreach(ShopItem itemInCity in ItemsForItemNames(city.items)) 
		{
			if(itemInCity.type == Type.Unlimited)
			{
				availableItems.Add(itemInCity);
			}
			else if(itemInCity.QuantityRemainingInCity(city.name, PlayerData.GetThis().currentMap) > 0)
			{
				availableItems.Add(itemInCity);
			}
		}
		return availableItems;
	}

	public static ShopItem ItemForName(string _name)
	{
		if (itemsDictionary == null) {
            // Loaded on the first lookup only and shared by every later call.
            itemsDictionary = MiniJSON.jsonDecode (((TextAsset)Resources.Load ("data/Configuration/items")).text) as Hashtable;
		}
			
		Hashtable item = itemsDictionary.GetKey<Hashtable> (_name);

		// A Quantity of 0 yields a Limited item with no stock, which AvailableItemsInCity leaves
		// out.
		return new ShopItem (_name, 
							item.GetKey<string> ("Name"), 
							item.GetKey<string> ("Description"), 
							item.GetKey<string> ("Category"), 
							item.GetKey<string> ("ImageFilename"),
							item.GetInt ("Price", 0), 
							item.GetInt ("Quantity", 0)
						);
	}

	public static ShopItem ShopItemWithName(string _name, string _nameString, string _descriptionString, string _category, string _imageFilename, int _price, int _quantity)
	{
		return new ShopItem(_name, _nameString, _descriptionString, _category, _imageFilename, _price, _quantity);
	}

	//------------------------------------------
	// PUBLIC METHODS
	//-----------------------------------------
	public void BuyInCity(string city, string map)
	{
		if(this.type == Type.Unique)
		{
			// Unique purchases are recorded under all and all instead of the given city and map.
			PlayerData.GetThis().AddBoughtItem(name, "all", "all");
		}
		else
		{
			PlayerData.GetThis().AddBoughtItem(name, city, map);
		}
	}

	public int QuantityRemainingInCity(string city, string map)
	{
		if(this.type == Type.Unlimited)
		{
			// -2 is the unlimited sentinel, matching the constructor's encoding.
			return -2;
		}

		int remaining = this.quantity - PlayerData.GetThis().BoughtItemQuantity(name, city, map);
		// Clamping keeps oversold stock from reading as a sentinel: quantity 3 with 5 bought gives
		// -2, which would look unlimited, and becomes 0.
		if(remaining < 0) 
		{
			remaining = 0;
		}

		return remaining;
	}

	//------------------------------------------
	// PRIVATE METHODS
	//-----------------------------------------
	private int QuantityRemainingInCity(City city)
	{
		// Same rule as the public overload, but takes the map from city.MapName().
		if(this.type == Type.Unlimited)
		{
			return -2;
		}

		int remaining = this.quantity - PlayerData.GetThis().BoughtItemQuantity(name, city.name, city.MapName());
		if(remaining < 0) 
		{
			remaining = 0;
		}
		return remaining;
	}
}
