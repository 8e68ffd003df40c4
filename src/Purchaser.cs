/*
 * Sells consumable products through Unity IAP. Initialize registers every ConsumableProducts entry
 * with a configuration builder and starts initialization, and the store reports back through
 * OnInitialized or OnInitializeFailed, which also set static flags on NBPTMainSystem. BuyProductID
 * keeps one pair of callbacks and starts a purchase; ProcessPurchase or OnPurchaseFailed later
 * takes that pair, clears it and calls the matching callback. Only one pair is held, so a purchase
 * started before the previous one ends replaces the earlier callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// ジェム（消費型アイテム）の課金。Unity IAP のストアを初期化して購入を頼み、結果を受け取る。
/// 購入の成功はストアの ProcessPurchase でだけ伝える（ここで勝手に成功にはしない）。
/// </summary>
public class Purchaser : IStoreListener
{
    /// <summary>
    /// ストアの商品1つ（storeitem/get や IAPList から作る）。
    /// </summary>
    public class PurchaseProduct
    {
        /// <summary>ストアの商品ID</summary>
        public string UnityProductId;
        /// <summary>購入で受け取るプレゼントのID</summary>
        public string ItemId;
        public string ImageFile;
        public bool IsSale;
        public int purchaseLimit;
        public int order;
    }

    /// <summary>Initialize でストアに登録する商品</summary>
    public PurchaseProduct[] ConsumableProducts = new PurchaseProduct[0];

    private IStoreController storeController;
    /// <summary>
    /// True from the start of initialization until either result callback, so repeated Initialize
    /// calls start no second initialization.
    /// </summary>
    private bool isInitializing;
    /// <summary>
    /// A non-null onPurchaseSuccess is what marks a store purchase event as requested by this
    /// client.
    /// </summary>
    private Action<string> onPurchaseSuccess;
    private Action<string, string> onPurchaseFailed;

    public void Initialize()
    {
        // Once initialized this returns early, so entries added to ConsumableProducts afterwards
        // are never registered with the store.
        if (IsInitialized() || isInitializing)
        {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        if (ConsumableProducts != null)
        {
            foreach (PurchaseProduct product in ConsumableProducts)
            {
                builder.AddProduct(product.UnityProductId, ProductType.Consumable);
            }
        }
        isInitializing = true;
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null;
    }

    /// <summary>
    /// ストアでの商品名と価格。未初期化か、ストアに無い商品なら null。
    /// </summary>
    public Welletec8MapData.ProductData GetProduct(string productID)
    {
        if (!IsInitialized())
        {
            return null;
        }
        Product product = storeController.products.WithID(productID);
        if (product == null)
        {
            return null;
        }
        Welletec8MapData.ProductData data = new Welletec8MapData.ProductData();
        data.key = product.definition.id;
        data.title = product.metadata.localizedTitle;
        data.price = product.metadata.localizedPriceString;
        return data;
    }

    /// <summary>
    /// 購入を頼む。ストアが購入を確かめたら onSuccess(プレゼントID)、失敗・キャンセルなら onFailed(商品ID, 理由)。
    /// </summary>
    public void BuyProductID(string productID, Action<string> onSuccess, Action<string, string> onFailed)
    {
        // A missing or unavailable product fails at once, and the stored callbacks of any earlier
        // purchase stay untouched.
        Product product = IsInitialized() ? storeController.products.WithID(productID) : null;
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            if (onFailed != null)
            {
                onFailed(productID, "ProductUnavailable");
            }
            return;
        }
        onPurchaseSuccess = onSuccess;
        onPurchaseFailed = onFailed;
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        isInitializing = false;
        NBPTMainSystem.isIAPInitialize = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        isInitializing = false;
        NBPTMainSystem.isIAPInitializeFailed = true;
    }

    /// <summary>
    /// ストアが購入を確かめたとき。頼んだ購入なら、その商品のプレゼントIDで onSuccess を呼ぶ。
    /// 頼んでいない購入（前回の続きなど）は Pending のままにして、次の機会に受け取る。
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The callback is copied to a local before the fields are cleared, so the callback may
        // start a new purchase without its own callbacks being wiped.
        Action<string> callback = onPurchaseSuccess;
        if (callback == null)
        {
            return PurchaseProcessingResult.Pending;
        }
        // Clearing both fields means each request succeeds once, and any further purchase event
        // without a new request returns Pending.
        onPurchaseSuccess = null;
        onPurchaseFailed = null;

        string productID = args.purchasedProduct.definition.id;
        // If no ConsumableProducts entry has this UnityProductId, the store product ID itself is
        // passed on as the item ID.
        string itemID = productID;
        for (int i = 0; ConsumableProducts != null && i < ConsumableProducts.Length; i++)
        {
            if (ConsumableProducts[i].UnityProductId == productID)
            {
                itemID = ConsumableProducts[i].ItemId;
                break;
            }
        }
        callback(itemID);
        // Complete tells the store the consumable has been handed over, so the store stops
        // reporting this purchase.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.id, failureReason));
        // The failed callback is read before the fields are cleared, so it can safely start
        // another purchase.
        Action<string, string> callback = onPurchaseFailed;
        onPurchaseSuccess = null;
        onPurchaseFailed = null;
        if (callback != null)
        {
            callback(product.definition.id, failureReason.ToString());
        }
    }
}
