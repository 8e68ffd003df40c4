/*
 * Builds and runs an in-app gem shop panel: each time the object is enabled it writes a
 * coin-balance header for the current static Type and rebuilds a scrolling list of purchasable
 * products. The list pairs NBPTMainSystem.purchaseProducts with
 * NBPTMainSystem.storeItemGet.storeItems by index, drops rows the purchaser can't find, that
 * reached their purchase limit or whose time window has passed, and instantiates one row per
 * remaining product. A row's button starts PurchaseGemCoroutine, which stores the product ID and
 * asks the purchaser to buy it, passing GetItem and PurchaseFailed as callbacks. GetItem posts the
 * grant and a store log to the server, shows a completion dialog and rebuilds the list.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Chooses which header TextUpdate writes; Normal is the only value that shows textImageObject.
    /// </summary>
    public enum Type
    {
        Normal,
        Affection,
        Trust,
        Mission,
        Gacha
    }

    /// <summary>
    /// Static, so it is shared by every instance; it is read in OnEnable, so it must be set before
    /// the panel is enabled for the header to match.
    /// </summary>
    public static Type type;

    public ScrollRect scrollRect;

    /// <summary>
    /// Parent of the product rows; any children named "header" or "footer" survive each rebuild.
    /// </summary>
    public GameObject content;

    /// <summary>
    /// prefab_M is used for sale products and prefab_S for the rest; both must carry a PurchaseItem
    /// component.
    /// </summary>
    public GameObject prefab_M;
    public GameObject prefab_S;
    
    public Text purchaseText;
    
    public CanvasGroup canvasGroup;

    public GameObject textImageObject;

    [System.Serializable]
    public class PurchaseItemData
    {
        public bool best;
        public string icon;
        public string title;
        public string subTitle;
        public int value;
        public string price;
        public string itemID;
        public string productID;     
    }

    /// <summary>
    /// Reallocated on every rebuild with one slot per purchase product, so slot i always matches
    /// purchaseProducts[i] even when that product was skipped and its slot kept default fields.
    /// </summary>
    public static PurchaseItemData[] purchaseItems;

    public string presentAddItemID;

    public static bool isPurchaseFailed = false;
    public static bool isProcessPurchase = false;
    /// <summary>
    /// Static product ID of the purchase in progress, set in PurchaseGemCoroutine and read in
    /// GetItemCoroutine for the store log.
    /// </summary>
    private static string retstoreItemID;

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Every enable refreshes the header and rebuilds the product list, so balances and limits
    /// reflect the current state.
    /// </summary>
    void OnEnable()
    {
        TextUpdate();
        InitPerchaceItemList();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Affection and Trust join two localized lines and then replace "[num]" with the coin count,
    /// e.g. a balance of 25 turns "[num]" into "25"; Mission and Gacha put the count into a fixed
    /// literal.
    /// </summary>
    void TextUpdate()
    {
        switch(type)
        {
            case Type.Normal:
                purchaseText.text = string.Empty;
                textImageObject.SetActive(true);
                break;
            case Type.Affection:
                purchaseText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.buyGemsToEarnTheAffection);
                purchaseText.text += "\n";
                purchaseText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
                purchaseText.text = SystemTextManager.TextReplace(purchaseText.text, "[num]", new string[] { NBPTMainSystem.userStatus.coin.Value.ToString()});
                textImageObject.SetActive(false);
                break;
            case Type.Trust:
                purchaseText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.buyGemsToEarnTheTrust);
                purchaseText.text += "\n";
                purchaseText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
                purchaseText.text = SystemTextManager.TextReplace(purchaseText.text, "[num]", new string[] { NBPTMainSystem.userStatus.coin.Value.ToString() });
                textImageObject.SetActive(false);
                break;
            case Type.Mission:
                purchaseText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin.Value.ToString() + "個";
                textImageObject.SetActive(false);
                break;
            case Type.Gacha:
                purchaseText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin.Value.ToString() + "個";
                textImageObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Clears old rows, rebuilds purchaseItems from the purchaser's products, filters them by limit
    /// and time, instantiates a row per surviving product, then hides the panel until the coroutine
    /// has laid it out.
    /// </summary>
    public void InitPerchaceItemList()
    {
        List<GameObject> allObjs = GetAllChildren.GetAll(content);

        foreach (GameObject tmpObj in allObjs)
        {
            // The name check ignores case, so "Header" and "FOOTER" are kept as well.
            if (tmpObj.name.ToLower() != "header" && tmpObj.name.ToLower() != "footer")
            {
                // Destroy is deferred to the end of the frame, which is why the layout refresh
                // waits a frame in InitPerchaceItemListCoroutine.
                Destroy(tmpObj);
            }
        }

        purchaseItems = new PurchaseItemData[NBPTMainSystem.purchaseProducts.Length];

        {
            // Reset before the loop so the flag ends true only when at least one product shown in
            // this rebuild is on sale.
            NBPTMainSystem.isIAPSale = false;
            for (int i = 0; i < NBPTMainSystem.purchaseProducts.Length; i++)
            {
                purchaseItems[i] = new PurchaseItemData();
                Debug.Log("NBPTMainSystem.purchaseProducts[i].UnityProductId : " + NBPTMainSystem.purchaseProducts[i].UnityProductId);
                var p = NBPTMainSystem.purchaser.GetProduct(NBPTMainSystem.purchaseProducts[i].UnityProductId);
                if (p == null)
                {
                    Debug.LogError("dornerex  purchaseItems[i].productID " + purchaseItems[i].productID);
                    continue;
                }
                #region 购买限制
                // storeItems[i] is assumed to line up with purchaseProducts[i]; a product is
                // hidden once its count reaches its limit, e.g. limit 3 and count 3 gives 3 <= 3,
                // so it is skipped.
                if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit != null && 
                    NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount != null && 
                    NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit <= NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount)
                {
                    continue;
                }
                if (NBPTMainSystem.storeItemGet.storeItems[i].endHour != null)
                {
                    // userCreatedAt is read as "year-month-day hour:minute:second", split first on
                    // the space and then on '-' or ':'; a string of another shape throws here.
                    int year_create = int.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[0].Split('-')[0]);
                    int month_create = int.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[0].Split('-')[1]);
                    int day_create = int.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[0].Split('-')[2]);

                    int hour_create = int.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[1].Split(':')[0]);
                    int min_create = int.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[1].Split(':')[1]);
                    // Seconds go through float and are truncated, so a fractional part such as
                    // "12.7" becomes 12.
                    int sec_create = (int)float.Parse(NBPTMainSystem.userStatus.userCreatedAt.Split(' ')[1].Split(':')[2]);

                    DateTime timeCreated = new DateTime(year_create, month_create, day_create, hour_create, min_create, sec_create);
                    // The parsed time has no kind, so the subtraction compares its raw value with
                    // the UTC clock, which treats the creation time as UTC.
                    var timeNow = DateTimeOffset.Now.UtcDateTime;
                    var timeDiff = timeNow - timeCreated;
                    // endHour counts hours since account creation, e.g. endHour 72 and an account
                    // 80 hours old gives 80 > 72, so the product is hidden.
                    if (NBPTMainSystem.storeItemGet.storeItems[i].endHour != null 
                        && timeDiff.TotalHours > (double)NBPTMainSystem.storeItemGet.storeItems[i].endHour)
                    {
                        continue;
                    }
                }
                // closeAt uses the same text layout as userCreatedAt; once the current UTC time is
                // past it the product is hidden.
                if (NBPTMainSystem.storeItemGet.storeItems[i].closeAt != null)
                {
                    int year_close = int.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[0].Split('-')[0]);
                    int month_close = int.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[0].Split('-')[1]);
                    int day_close = int.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[0].Split('-')[2]);

                    int hour_close = int.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[1].Split(':')[0]);
                    int min_close = int.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[1].Split(':')[1]);
                    int sec_close = (int)float.Parse(NBPTMainSystem.storeItemGet.storeItems[i].closeAt.Split(' ')[1].Split(':')[2]);

                    DateTime timeClosed = new DateTime(year_close, month_close, day_close, hour_close, min_close, sec_close);
                    var timeNow = DateTimeOffset.Now.UtcDateTime;
                    var timeDiff = timeNow - timeClosed;
                    if (timeDiff.TotalSeconds > 0)
                    {
                        continue;
                    }
                }
                #endregion

                purchaseItems[i].icon = Path.GetFileNameWithoutExtension(NBPTMainSystem.purchaseProducts[i].ImageFile);
                Debug.Log("purchaseItems[i].icon : " + purchaseItems[i].icon);
                // One-based position of the product in purchaseProducts, not a count of shown
                // rows.
                purchaseItems[i].value = i + 1;
                // A missing, blank or "null"-containing store title is replaced by a fixed title
                // picked by product key, with a generic default for unknown keys.
                if (p.title == null || p.title.Trim().Equals(string.Empty) || p.title.IndexOf("null") >= 0)
                {
                    switch (p.key)
                    {
                        case "sh_gem_normal_001":
                            p.title = "钻石1个";
                            break;

                        case "sh_gem_normal_002":
                            p.title = "钻石5个";
                            break;

                        case "sh_gem_normal_003":
                            p.title = "钻石10个";
                            break;

                        case "sh_gem_normal_004":
                            p.title = "钻石20个";
                            break;

                        case "sh_gem_normal_005":
                            p.title = "钻石35个";
                            break;

                        case "sh_gem_normal_006":
                            p.title = "钻石60个";
                            break;

                        default:
                            p.title = "鑽石";
                            break;
                    }
                }
                // Keeps only the text before the first '(', e.g. "Gems 10 (Shop)" becomes "Gems 10
                // ".
                purchaseItems[i].title = p.title.Split('(')[0];
                purchaseItems[i].subTitle = string.Empty;
                purchaseItems[i].itemID = NBPTMainSystem.purchaseProducts[i].ItemId;
                purchaseItems[i].productID = NBPTMainSystem.purchaseProducts[i].UnityProductId;
                purchaseItems[i].price = p.price;
                purchaseItems[i].best = NBPTMainSystem.purchaseProducts[i].IsSale;
                if (NBPTMainSystem.purchaseProducts[i].IsSale)
                {
                    NBPTMainSystem.isIAPSale = NBPTMainSystem.purchaseProducts[i].IsSale;
                }

                GameObject tmpObj = null;
                string icon = string.Empty;

                if (purchaseItems[i].best == true)
                {
                    tmpObj = Instantiate(prefab_M, new Vector3(0, 0, 0), transform.rotation);
                    tmpObj.transform.SetParent(content.transform, false);
                    icon = purchaseItems[i].icon;
                }
                else
                {
                    tmpObj = Instantiate(prefab_S, new Vector3(0, 0, 0), transform.rotation);
                    tmpObj.transform.SetParent(content.transform, false);
                    icon = purchaseItems[i].icon;
                }

                // The for loop shares one i across every closure, so copying it gives each button
                // listener its own index.
                int thisIndex = i;

                PurchaseItem purchaseItem = tmpObj.GetComponent<PurchaseItem>();
                purchaseItem.titleText.text = purchaseItems[thisIndex].title;
                purchaseItem.subText.text = purchaseItems[thisIndex].price;
                {
                    Sprite newSprite = null;

                    // Looks in the main atlas first and falls back to the initial-data atlas when
                    // that atlas is absent or lacks the icon.
                    if (SpriteAtlasManager.spriteAtlas != null)
                    {
                        newSprite = SpriteAtlasManager.spriteAtlas.GetSprite(icon);
                    }

                    if (newSprite == null)
                    {
                        newSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(icon);
                    }

                    purchaseItem.iconImage.sprite = newSprite;
                }

                purchaseItem.purchaseButton.onClick.AddListener(() =>
                {
                    StartCoroutine(PurchaseGemCoroutine(purchaseItems[thisIndex].title, purchaseItems[thisIndex].price, purchaseItems[thisIndex].itemID, purchaseItems[thisIndex].productID));
                });
            }
        }

        // The panel stays invisible until the coroutine has recomputed the layout and reset the
        // scroll position.
        canvasGroup.alpha = 0;

        StartCoroutine(InitPerchaceItemListCoroutine());
    }

    IEnumerator InitPerchaceItemListCoroutine()
    {
        // Waiting one frame lets the deferred Destroy calls finish so the size fitter measures
        // only the new rows.
        yield return null;

        content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        // A normalized position of 1 scrolls to the top of the list.
        scrollRect.verticalNormalizedPosition = 1.0f;

        canvasGroup.alpha = 1;
    }

    IEnumerator PurchaseGemCoroutine(string title, string price, string itemID, string productID)
    {
        // Without an initialized purchaser the coroutine returns before showing any dialog or
        // starting a purchase.
        if (!NBPTMainSystem.purchaser.IsInitialized())
        {
            Debug.LogError("Not Initialize !!!");
            yield break;
        }

        // The connecting dialog stays up until GetItemCoroutine or PurchaseFailedCoroutine hides
        // it.
        yield return FileManager.myDialog.ShowDialogNOTIFY(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.connecting));

        presentAddItemID = itemID;
        retstoreItemID = productID;
        // GetItem or PurchaseFailed is called by the purchaser when the transaction ends.
        NBPTMainSystem.purchaser.BuyProductID(productID, GetItem, PurchaseFailed);
    }

    public void GetItem(string productID)
    {
        StartCoroutine(GetItemCoroutine(productID));
    }

    /// <summary>
    /// Blocks input while it posts the grant and then the store log, stopping at the first failed
    /// request; every exit path turns the event system back on.
    /// </summary>
    public IEnumerator GetItemCoroutine(string productID)
    {
        yield return FileManager.myDialog.HideDialogNOTIFY();

        NBPTMainSystem.eventSystemObj.SetActive(false); //20200225

        IEnumerator coroutine;
        WWWForm form = new WWWForm();
        form.AddField("presentID", productID);
        // Sends only the part after the first '_' of the language code, e.g. "xx_YY" sends "YY"; a
        // code without '_' throws.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return coroutine;

        {
            // Current holds the last value the request coroutine yielded, read here as its success
            // flag.
            bool responseValue = (bool)coroutine.Current;

            if(responseValue == false)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true); //20200225
                yield break;
            }
        }

        form = new WWWForm();
        // Uses the static product ID saved in PurchaseGemCoroutine rather than the productID
        // argument.
        form.AddField("storeItemID", retstoreItemID);
        form.AddField("amount ", 100);
        coroutine = MyWebRequest.Post("storeitem/log/add", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return coroutine;

        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true); //20200225
            yield break;
        }

        NBPTMainSystem.eventSystemObj.SetActive(true); //20200225

        yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.purchaseIsCompletedTheItemHasArrivedAtTheMailBox));
        // Rebuilding after a successful purchase refreshes the rows, including their limit and
        // time filters.
        InitPerchaceItemList();
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Linear search for the first purchase product whose UnityProductId equals the product's
    /// definition ID; returns its ItemId, or null when none matches.
    /// </summary>
    public static string GetPresentIDFromProductID(Product product)
    {
        for (int i = 0; i < NBPTMainSystem.purchaseProducts.Length; i++)
        {
            if (NBPTMainSystem.purchaseProducts[i].UnityProductId == product.definition.id)
            {
                return NBPTMainSystem.purchaseProducts[i].ItemId;
            }
        }

        return null;
    }


    /// <summary>
    /// The product and reason arguments are ignored; every failure or cancellation shows the same
    /// dialog.
    /// </summary>
    public void PurchaseFailed(string product = null, string reason = null)
    {
        StartCoroutine(PurchaseFailedCoroutine());
    }

    IEnumerator PurchaseFailedCoroutine()
    {
        // The connecting dialog from PurchaseGemCoroutine is closed before the error dialog opens.
        yield return FileManager.myDialog.HideDialogNOTIFY();
        yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.errorOrCanceled));
    }
}
