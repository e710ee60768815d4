/*
 * Wraps Google Play in-app billing. Init subscribes to the billing events and queries the
 * inventory for the "premium" product. The inventory result fills the price table and clears lite
 * mode when a purchase already exists. A successful purchase, or a failure reported with code 7,
 * generates the key, clears lite mode and returns to scene 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Script de gestion de la boutique du jeu
 * */
public class ShopManager {
    /// <summary>
    /// Price and currency parsed from the store's formatted price string.
    /// </summary>
    public struct ShopItem {
        public string id;
        public float price;
        public string currency;
        public bool owned;
    }

    public Dictionary<string, ShopItem> item;

    public ShopManager() {
        item = new Dictionary<string, ShopItem>();
    }

    /// <summary>
    /// Handlers are added with +=, so each call to Init subscribes them again.
    /// </summary>
    public void Init() {
        GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");

        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        string[] sku = { "premium" };
        GoogleIAB.queryInventory(sku);
    }

    public void Purchase(string product) {
        GoogleIAB.purchaseProduct(product);
    }
    
    /// <summary>
    /// Keeps every character that is not a digit, comma, period or space, so "$4.99" gives "$" and
    /// "1,99 €" gives "€".
    /// </summary>
    string getCurrencyInString(string str) {
        string res = string.Empty;
        for(int i = 0; i < str.Length; i++) {
            if(!((str[i] <= '9' && str[i] >= '0') || str[i] == ',' || str[i] == '.' || str[i] == ' ')) {
                res += str[i].ToString();
            }
        }
        return res;
    }
    /// <summary>
    /// Keeps digits and separators and turns commas into periods, so "1,99 €" becomes "1.99" for an
    /// invariant-culture parse.
    /// </summary>
    string cleanNumber(string nb) {
        string res = string.Empty;
        for (int i = 0; i < nb.Length; i++) {
            if ((nb[i] <= '9' && nb[i] >= '0') || nb[i] == ',' || nb[i] == '.') {
                res += nb[i].ToString();
            }
        }
        res = res.Replace(',', '.');
        return res;
    }
    void purchaseSucceededEvent (GooglePurchase purchase ){
        Utils.generateDaKey();
        GameManager.isLite = false;
        GameManager.Instance.goTo(0);
    }
    void purchaseNotifServerResult(JSONObject response) {
    }
    void purchaseFailedEvent (string error ,int e){
        Debug.LogError("Purchase failed : " + error.ToString() + ", type : " + e);
        // Code 7 is handled exactly like a successful purchase.
        if(e == 7) {
            Utils.generateDaKey();
            GameManager.isLite = false;
            GameManager.Instance.goTo(0);
        }
    }
    void queryInventorySucceededEvent( List<GooglePurchase> purchases , List<GoogleSkuInfo> skus ){
		Debug.Log( "Query Inv Ok!" );
        foreach (GoogleSkuInfo sku in skus) {
            GoogleIAB.consumeProduct(sku.productId);
            ShopItem s = new ShopItem();
            s.id = sku.productId;
            Debug.Log("Sku price : " + sku.productId + " ;" + sku.price);
            s.price = float.Parse(cleanNumber(sku.price), System.Globalization.CultureInfo.InvariantCulture);
            s.currency = getCurrencyInString(sku.price);
            // Every SKU's entry is stored under the fixed key "premium".
            item.Add("premium", s);
        }
        // Any purchase already on the account unlocks the full version.
        foreach (GooglePurchase p in purchases) {
            Debug.Log("Got purchase : " + p.productId);
            GameManager.isLite = false;
            Utils.generateDaKey();
        }
    }
    void queryInventoryFailedEvent( string error ){
        Debug.Log( "Query Inv Ko !!!!!" + error);
        waitToReinit();
    }
    System.Collections.IEnumerator waitToReinit() {
        yield return new UnityEngine.WaitForSeconds(1f);
        Init();
    }
    void consumePurchaseSucceededEvent( GooglePurchase purchase ){
	}
    void consumePurchaseFailedEvent( string error ){
	}
}
