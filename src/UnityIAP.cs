/*
 * Acts as the Unity IAP store listener, kept as a lazily created singleton that survives scene
 * loads. Purchase shows a busy dialog and starts a store purchase. The result arrives through the
 * IStoreListener callbacks, which only set static flags on PurchaseManager and NBPTMainSystem for
 * other code to poll. OnInitialized also stores the controller that Purchase needs and copies
 * localized prices into PurchaseManager.purchaseItems.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class UnityIAP : MonoBehaviour , IStoreListener
{
    private static UnityIAP mInstance;

    public IStoreController Controller { get; set; }
    public IExtensionProvider Extensions { get; set; }

    public static UnityIAP Instance
    {
        get
        {
            // First access builds a GameObject carrying this component and marks it
            // DontDestroyOnLoad, so later scenes reuse the same instance.
            if(mInstance == null)
            {
                GameObject gameObject = new GameObject();
                gameObject.name = "UnityIAP";
                mInstance = gameObject.AddComponent<UnityIAP>();
                DontDestroyOnLoad(gameObject);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

	void Start ()
    {
	}

    void Update()
    {

    }

    #region Initialize
    public void Initialize()
    {
    }

    #endregion
    #region Purchase
    public IEnumerator Purchase(string productID)
    {
        //通信中表示
        yield return StartCoroutine(FileManager.myDialog.ShowDialogNOTIFY("通信中"));

        // Failure is carried out of the try in a flag because C# forbids yield return inside a try
        // block that has a catch clause.
        bool buyID = false;
        try
        {
            // Before OnInitialized sets Controller, this line throws, and the catch sends the flow
            // down the error path.
            Product product = Controller.products.WithID(productID);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                Controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                buyID = true;
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            buyID = true;
        }

        // On the success path the busy dialog is not hidden here.
        if (buyID)
        {
            //通信中非表示
            yield return StartCoroutine(FileManager.myDialog.HideDialogNOTIFY());

            yield return StartCoroutine(FileManager.myDialog.ShowDialogOK("出現錯誤"));
        }
    }
    #endregion
    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("成功");
        Controller = controller;
        Extensions = extensions;
        //ここからProductListの要素からぶち込む
        for (int i = 0; i < controller.products.all.Length; i++) 
        {
            // Prices are copied by index, so purchaseItems must follow the order of
            // controller.products.all and hold at least as many entries.
            PurchaseManager.purchaseItems[i].price = controller.products.all[i].metadata.localizedPriceString;
            Debug.Log("localizedPriceString = " + controller.products.all[i].metadata.localizedPriceString);
        }
        NBPTMainSystem.isIAPInitialize = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("失敗");
        NBPTMainSystem.isIAPInitializeFailed = true;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("購買失敗");
        PurchaseManager.isPurchaseFailed = true;
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("購買成功");
        PurchaseManager.isProcessPurchase = true;
        // Complete tells Unity IAP the purchase is finished, so it is not delivered again as
        // pending.
        return PurchaseProcessingResult.Complete;
    }
    #endregion
}
