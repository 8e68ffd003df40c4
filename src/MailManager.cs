/*
 * Shows the player's gift mailbox and sends requests to claim gifts, working from the gift list in
 * NBPTMainSystem.presentGet. ShowMail fetches that list, then SetMail rebuilds the rows for one
 * status: status 1 rows get a claim button, and status 0 rows show their received time. Claiming
 * one gift or all of them posts to the server, then re-fetches the player status and the gift
 * list. ChackSurprisedMark then recomputes the badges that flag unclaimed gifts. While any request
 * is running, input is blocked by disabling NBPTMainSystem.eventSystemObj, and every exit path
 * turns it back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Amazon.S3;
using System.IO;

public class MailManager : MonoBehaviour
{
    public GameObject mailCanvas;
    public ScrollRect mailScrollRect;
    public GameObject mailContent;
    public GameObject mail_item_S_prefab;
    public GameObject mail_item_S_Recieved_prefab;
    public GameObject surprisedmark;
    public GameObject popupSurprisedmark;
    public Button receiveAll;
    public Text historyText;
    public Text noUnreceivedText;

    private int listStatus;

    /// <summary>
    /// Any code can set this to true to ask for a badge recheck, which happens on the next Update;
    /// ChackSurprisedMark sets it back to false.
    /// </summary>
    public static bool isChackSurprisedMark = false;

    private void Awake()
    {
        // The labels are set in Awake and the canvas is hidden at once, so the panel stays closed
        // until ShowMail opens it.
        historyText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.displayHistoryFor14Days);
        noUnreceivedText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.thereAreNoUnreceivedItems);
        mailCanvas.SetActive(false);
    }

    private void Start()
    {
        ChackSurprisedMark();
    }

    private void Update()
    {
        if(isChackSurprisedMark)
        {
            ChackSurprisedMark();
        }
    }

    /// <summary>
    /// Starts from "nothing to claim", then turns both badges on and hides the empty-list text as
    /// soon as it finds a gift with status 1. With no gifts, both badges stay off.
    /// </summary>
    private void ChackSurprisedMark()
    {
        isChackSurprisedMark = false;

        surprisedmark.SetActive(false);
        popupSurprisedmark.SetActive(false);
        noUnreceivedText.gameObject.SetActive(true);
        for (int i=0;i< NBPTMainSystem.presentGet.presents.Length;i++)
        {
            if (NBPTMainSystem.presentGet.presents[i].status == 1 && NBPTMainSystem.presentGet.presents[i].status != null)
            {
                surprisedmark.SetActive(true);
                popupSurprisedmark.SetActive(true);
                noUnreceivedText.gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Input is disabled before the coroutine starts, so taps in the same frame cannot reach other
    /// UI.
    /// </summary>
    public void ShowMail()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(ShowMailCoroutine(1));
    }

    /// <summary>
    /// On a failed fetch the panel is not opened and input comes back. The panel stays fully
    /// transparent for a frame while the layout is rebuilt and the scroll is reset to the top, then
    /// it is shown. This hides the one frame where rows are unsized.
    /// </summary>
    IEnumerator ShowMailCoroutine(int status)
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        IEnumerator presentGetRequest = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO);
        yield return StartCoroutine(presentGetRequest);
        // After the request coroutine ends, its last yielded value is read as the success flag.
        if (!(bool)presentGetRequest.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        SetMail(status);
        mailCanvas.SetActive(true);
        var mailCanvasGroup = mailCanvas.GetComponent<CanvasGroup>();
        mailCanvasGroup.alpha = 0;
        yield return null;
        mailContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        mailScrollRect.verticalNormalizedPosition = 1;
        yield return null;
        mailCanvasGroup.alpha = 1;
        NBPTMainSystem.eventSystemObj.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Rebuilds the rows from scratch: old rows are destroyed, then one row is made for each gift
    /// with the requested status. Reading the array from last to first puts its last element at the
    /// top of the list. The tab buttons and empty-list text are then switched for that status.
    /// </summary>
    private void SetMail(int status)
    {
        List<GameObject> children = GetAllChildren.GetAll(mailContent);
        foreach (GameObject child in children)
        {
            Destroy(child);
        }

        bool loop = false;

        for (int i = NBPTMainSystem.presentGet.presents.Length - 1; i >= 0; i--)
        {
            // C# shares the for variable i across iterations, so a click handler that captured i
            // would see its final value. This per-iteration copy keeps each button tied to its own
            // gift.
            int index = i;
            // A gift whose status is null matches no status, so it is skipped here.
            if (NBPTMainSystem.presentGet.presents[i].status != status)
            {
                continue;
            }
            GameObject Obj = null;
            if (status == 0)
            {
                // If the inspector slot is empty, the received-row prefab is loaded from Resources
                // once and kept in the field.
                if (mail_item_S_Recieved_prefab == null)
                {
                    mail_item_S_Recieved_prefab
                        = Resources.Load<GameObject>("Prefab/Mail/Mail_Item_S_Recieved");
                }
                Obj = Instantiate(mail_item_S_Recieved_prefab, new Vector3(0, 0, 0), transform.rotation);
            }
            else
            {
                Obj = Instantiate(mail_item_S_prefab, new Vector3(0, 0, 0), transform.rotation);
            }
            Obj.transform.SetParent(mailContent.transform, false);
            MailItemScript mailItemScript = Obj.GetComponent<MailItemScript>();
            if (status == 0)
            {
                // The date string is split at the space into a date part and a time part, and
                // these are split at '-' and ':'. Seconds go through float with the invariant
                // culture, so "56.7" becomes 56. A string with no space or too few fields throws
                // here.
                int year = int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[0]);
                int month = int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[1]);
                int day = int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[0].Split('-')[2]);
                int hour = int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[0]);
                int minute = int.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[1]);
                int sencond = (int)float.Parse(NBPTMainSystem.presentGet.presents[i].receivedDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);
                var utcTime = new System.DateTime(year, month, day, hour, minute, sencond);
                // The parsed value is marked as UTC, so the DateTimeOffset conversion keeps it
                // unchanged. ToLocalTime then shows it in the device's time zone.
                utcTime = System.DateTime.SpecifyKind(utcTime, System.DateTimeKind.Utc);
                var localTime = (System.DateTimeOffset)utcTime;
                mailItemScript.titleText.text = localTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                int year = int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[0]);
                int month = int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[1]);
                int day = int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[0].Split('-')[2]);
                int hour = int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[0]);
                int minute = int.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[1]);
                int sencond = (int)float.Parse(NBPTMainSystem.presentGet.presents[i].presentDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);
                var utcTime = new System.DateTime(year, month, day, hour, minute, sencond);
                utcTime = System.DateTime.SpecifyKind(utcTime, System.DateTimeKind.Utc);
                var localTime = (System.DateTimeOffset)utcTime;
                Debug.Log(localTime.ToLocalTime().LocalDateTime);
                mailItemScript.titleText.text = localTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            }
            mailItemScript.DescriptionText.text = NBPTMainSystem.presentGet.presents[i].presentDescription;
            var spriteAtlasManager = mailItemScript.itemIconObject.GetComponent<SpriteAtlasManager>();
            // Only the first item's image is used for the icon, and the file name is kept without
            // folder or extension: "a/b/gem.png" gives "gem". A gift with no items throws here.
            spriteAtlasManager.filename = System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.presentGet.presents[i].items[0].itemImagePath);
            spriteAtlasManager.gameObject.SetActive(true);

            if (status == 0)
            {
                mailItemScript.recieveButton.gameObject.SetActive(false);
            }
            else
            {
                // Records that at least one claimable row was made, which decides whether Receive
                // All is enabled.
                loop = true;
                mailItemScript.recieveButton.onClick.AddListener(delegate { StartCoroutine(ReceiveCoroutine(Obj, NBPTMainSystem.presentGet.presents[index])); });
            }
        }
        if (status == 1)
        {
            receiveAll.gameObject.SetActive(true);
            historyText.gameObject.SetActive(false);

            if (loop == true)
            {
                noUnreceivedText.gameObject.SetActive(false);
                receiveAll.interactable = true;
            }
            else
            {
                noUnreceivedText.gameObject.SetActive(true);
                receiveAll.interactable = false;
            }
        }
        else
        {
            receiveAll.gameObject.SetActive(false);
            historyText.gameObject.SetActive(true);
            noUnreceivedText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The gift is claimed first, then the player status and the gift list are fetched again. The
    /// row is removed only after all three requests succeed. If any request fails, the row stays
    /// and input is restored. A claim that went through can then remain on screen until the next
    /// refresh.
    /// </summary>
    IEnumerator ReceiveCoroutine(GameObject obj, NBPTMainSystem.PresentList present)
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        form.AddField("presentID", present.presentID);
        // The language code is the text after the first underscore of Config.GetLanguage(); a
        // value with no underscore throws.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        IEnumerator request = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(request);
        if (!(bool)request.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        request = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
        yield return StartCoroutine(request);
        if (!(bool)request.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        request = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
        yield return StartCoroutine(request);
        if (!(bool)request.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        Destroy(obj);
        ChackSurprisedMark();
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Switches tabs by rebuilding from the current gift list without fetching it again.
    /// </summary>
    public void ChangeStatus(int status)
    {
        SetMail(status);
    }

    public void ReceiveAll()
    {
        StartCoroutine(ReceiveAllCoroutine());
    }

    /// <summary>
    /// Every gift whose status is not 0 is claimed by its own request, one after another. The loop
    /// stops at the first failure, and gifts claimed before that failure stay claimed. Status and
    /// gift list are fetched again only if something was sent. All rows are then cleared and the
    /// badges recomputed.
    /// </summary>
    public IEnumerator ReceiveAllCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator request = null;
        WWWForm form = new WWWForm();
        bool loop = false;
        for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++)
        {
            if (NBPTMainSystem.presentGet.presents[i].status == 0)
            {
                continue;
            }
            else
            {
                loop = true;
                form = new WWWForm();
                form.AddField("presentID", NBPTMainSystem.presentGet.presents[i].presentID);
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                request = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                yield return StartCoroutine(request);
                if (!(bool)request.Current)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
            }
        }
        if (loop)
        {
            request = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
            yield return StartCoroutine(request);
            if (!(bool)request.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            request = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
            yield return StartCoroutine(request);
            if (!(bool)request.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        List<GameObject> children = GetAllChildren.GetAll(mailContent);
        foreach (GameObject child in children)
        {
            Destroy(child);
        }
        ChackSurprisedMark();
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
