/*
 * Wires the app's four in-app products to Android billing callbacks and applies what each purchase
 * grants. init registers the products and handlers once and connects. A successful connection
 * triggers a product-details request, and its completion handler replays every owned purchase from
 * the inventory. Purchases of pay_1 and pay_2 are consumed right away, and crystals are added only
 * when the consume callback reports success. The other two products set permanent flags in
 * StaticUserData and trigger another inventory refresh through the static instance.
 */
using UnityEngine;
using SA.Common;
using SA.Common.Pattern;

/// <summary>
/// INAPP purchase manager class. Handles success, fail, and consume callbacks.
/// </summary>
public class GoogleBillingManager : MonoBehaviour {

    /// <summary>
    /// The product ids registered with the billing client. PURCHAS_1 and PURCHAS_2 are consumed
    /// after purchase; the other two stay owned and map to flags.
    /// </summary>
    public const string PURCHAS_REMOVE_ADS = "remove_ad";
    public const string PURCHAS_HEARTS_UNLIMIT = "unlimit_hearts";
    public const string PURCHAS_1 = "pay_1";
    public const string PURCHAS_2 = "pay_2";
    
    public static  GoogleBillingManager instance;

    void Awake() {
        // ReImportPurchase is reached through this static reference, so a component must have run
        // Awake before a heart or ad-removal purchase succeeds.
        instance = this;
    }

    /// <summary>
    /// Becomes true only after a product retrieval succeeds; nothing here resets it.
    /// </summary>
    private static bool _isInited = false;

    private static bool ListnersAdded =  false;


    public static void init() 
    {
        // Repeated calls return early, so products and handlers are registered only once. The flag
        // is set only after Connect has been requested.
        if(ListnersAdded) {
            return;
        }


        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_REMOVE_ADS);
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_HEARTS_UNLIMIT);
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_1);
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_2);


        AndroidInAppPurchaseManager.ActionProductPurchased 		+= OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed 		+= OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished  += OnBillingConnected; 


        
        AndroidInAppPurchaseManager.Client.Connect();
		ListnersAdded = true;
    }
    
    //--------------------------------------
    //  GET / SET
    //--------------------------------------

    public static void purchase(string SKU)
    {
		AndroidInAppPurchaseManager.Client.Purchase(SKU);
    }
    
    
    public static void consume(string SKU) 
    {
        AndroidInAppPurchaseManager.Client.Consume(SKU);
    }
    
    
    public static bool isInited {
        get {
            return _isInited;
        }
    }


    /// <summary>
    /// Consumables are not credited here. They are only consumed, and OnProcessingConsumeProduct
    /// adds the crystals once the consume succeeds.
    /// </summary>
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
		if(purchase.SKU == PURCHAS_1) {
            consume(PURCHAS_1);
		} else if(purchase.SKU == PURCHAS_2) {
			consume(PURCHAS_2);
		} else if(purchase.SKU == PURCHAS_HEARTS_UNLIMIT)  {
			StaticUserData.IsHeartUnlim = true;
			instance.ReImportPurchase();
		} else if(purchase.SKU ==  PURCHAS_REMOVE_ADS) {
			StaticUserData.isRemoveAd = true;
			instance.ReImportPurchase();
		}

	
    }
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
	{
		if(purchase.SKU == PURCHAS_1) {
			// For example, a consumed pay_1 adds 500 crystals and pay_2 adds 6000. Any other SKU
			// adds nothing, but the stats are still refreshed.
			StaticUserData.Total_cristals += 500;
		} else if(purchase.SKU == PURCHAS_2) {
			StaticUserData.Total_cristals += 6000;
		} 
		Core.GetInstance().UpdateStats();
	}


    private static void OnProductPurchased(BillingResult result) {
	


        if(result.IsSuccess) {
            OnProcessingPurchasedProduct(result.purchase);
        } else {

        }
    }

    private static void OnProductConsumed(BillingResult result) {

        if(result.IsSuccess) {
            OnProcessingConsumeProduct(result.purchase);
        } else {

        }
    
    }


    private static void OnBillingConnected(BillingResult result)
    {
        // The handler unsubscribes itself, so only the first setup result is handled.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.IsSuccess)  {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
        }
    }


	
	public void ReImportPurchase() {
		AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		// Each call adds one more subscription, and each finished event removes one of them.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
	}

    //INAPPS
    private static void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.IsSuccess) 
		{
			_isInited = true;

			// Owned items are replayed on every successful retrieval. A pay_1 or pay_2 still in
			// the inventory is consumed again, so its crystals arrive through the consume
			// callback.
			foreach(GooglePurchaseTemplate p in AndroidInAppPurchaseManager.Client.Inventory.Purchases) {
				SKUApplay(p.SKU);
			}


		}
		else {
		}
    }




	private static void SKUApplay(string _SKU) 
	{
		if(_SKU == PURCHAS_1) {
			consume(PURCHAS_1);
		} else if(_SKU == PURCHAS_2) {
			consume(PURCHAS_2);
		} else if(_SKU == PURCHAS_HEARTS_UNLIMIT)  {
			StaticUserData.IsHeartUnlim = true;
		} else if(_SKU ==  PURCHAS_REMOVE_ADS) {
			StaticUserData.isRemoveAd = true;
		}
	}
	
}
