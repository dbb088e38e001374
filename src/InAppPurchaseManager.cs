/*
 * Maps a product id, via Config's product type lookup, to a fixed amount held for that product and
 * returns it as a string, or null for any type it does not handle. The single instance is built on
 * the first GetThis call.
 */
using System;
using UnityEngine;

public class InAppPurchaseManager : MonoBehaviour {

    private static InAppPurchaseManager inAppPurchaseManager;

    /// <summary>
    /// Amounts for the five tiered products, rising from 15000 to 1000000; ProductPrice returns
    /// them as text.
    /// </summary>
    private float valueForInAppSP1 = 15000;
    private float valueForInAppSP2 = 30000;
    private float valueForInAppSP3 = 75000;
    private float valueForInAppSP4 = 150000;
    private float valueForInAppSP5 = 1000000;

    /// <summary>
    /// The three single-category products all share the amount 15000.
    /// </summary>
    private float valueForInAppSPIcecreams = 15000;
    private float valueForInAppSPChewingGums = 15000;
    private float ForInAppSPCookingIngredients = 15000;

    private float valueForFirstInAppBonus = 10000;

    private float dolarValueForInAppSP1 = 1;
    private float dolarValueForInAppSP2 = 2;
    private float dolarValueForInAppSP3 = 4;
    private float dolarValueForInAppSP4 = 6;
    private float dolarValueForInAppSP5 = 11;

    private float dolarValueForInAppSPIcecreams = 1;
    private float dolarValueForInAppSPChewingGums = 1;
    private float dolarValueForInAppSPCookingIngredients = 1;

    public static InAppPurchaseManager GetThis() {
        // Created by a direct constructor call, with Init run once at this first creation; later
        // calls return the same instance.
        if (inAppPurchaseManager == null) {
            inAppPurchaseManager = new InAppPurchaseManager();
            inAppPurchaseManager.Init();
        }
        return inAppPurchaseManager;
    }

    void OnDestroy() {
        inAppPurchaseManager = null;
    }

    public void Init() {
    }

	public string ProductPrice(string productId) {

        Config.ProductType productType = Config.GetThis().StringToProductType(productId);
        
        // Example: ProductID2 returns "30000"; the conversion follows the current culture's number
        // formatting, and any type not listed returns null.
        switch (productType) {
            case Config.ProductType.ProductID1:
                return System.Convert.ToString(valueForInAppSP1);
            case Config.ProductType.ProductID2:
                return System.Convert.ToString(valueForInAppSP2);
            case Config.ProductType.ProductID3:
                return System.Convert.ToString(valueForInAppSP3);
            case Config.ProductType.ProductID4:
                return System.Convert.ToString(valueForInAppSP4);
            case Config.ProductType.ProductID5:
                return System.Convert.ToString(valueForInAppSP5);
            case Config.ProductType.ProductIcecreams:
                return System.Convert.ToString(valueForInAppSPIcecreams);
            case Config.ProductType.ProductChewingGums:
                return System.Convert.ToString(valueForInAppSPChewingGums);
            case Config.ProductType.ProductCookingIngredients:
                return System.Convert.ToString(ForInAppSPCookingIngredients);
            default:
                return null;
        }
	}
}
