/*
 * Lists the in-time events for one character as a horizontal thumbnail strip, shows the cost,
 * progress and time limit of the selected thumbnail, and runs the join flow for it. Awake picks
 * the character, taking the banner jump character if one is set, and builds the list through
 * SetEventList. SetEventList fills eventList in the same order as the thumbnails it places between
 * a header and a footer object, so a scroll index is also an eventList index. Update polls
 * MyScroll each frame and refreshes the texts and buttons when the index changes.
 * JoinEventCoroutine asks for confirmation, may charge coins, posts the start and status requests
 * in order, then loads the story scene.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class EventManager : MonoBehaviour {
  public ChangeSceneAsync changeSceneAsync;

  public UnityEngine.UI.Button joinButton;
  public UnityEngine.UI.Button joiningButton;
  public UnityEngine.UI.Text needCoinText;
  public UnityEngine.UI.Text progressText;
  public UnityEngine.UI.Text limitText;
  public GameObject eventThumnailObject;
  public GameObject eventHeaderFooterObject;
  public MyScroll eventThumnailMyScroll;
  public UnityEngine.UI.ScrollRect eventScrollRect;
  public GameObject eventContent;
  public TabManager tabManager;

  public UnityEngine.UI.ScrollRect tabScrollRect;
  public UnityEngine.UI.ContentSizeFitter tabContentSizeFitter;

  public GameObject POPUP_PurchaseGems;
  public GameObject POPUP_Replenish;
  /// <summary>
  /// Read by JoinEventCoroutine after the replenish popup closes: true means go on with the join,
  /// false means cancel. It is reset to false just before the popup is shown.
  /// </summary>
  public static bool isReplenish = false;

  public UnityEngine.UI.Text commingSoonText;

  /// <summary>
  /// Events shown for the current character, index-aligned with the thumbnails under eventContent.
  /// </summary>
  private List<NBPTMainSystem.NBPTEvent> eventList = new List<NBPTMainSystem.NBPTEvent>();
  /// <summary>
  /// Last scroll index that Update has handled; comparing against it makes the refresh run once per
  /// change rather than every frame.
  /// </summary>
  private int prevMyScrollNum = 0;

  void Awake() {
    NBPTMainSystem.isEventStoryPlay = false;
    // Tab numbers are one less than character indices (tab 0 shows character 1), so a banner jump
    // to the character at index 3 gives tab 2 and SetEventList(3). With no jump or no match,
    // initChara stays 0, which shows character 1.
    int initChara = 0;
    if (NBPTMainSystem.bannerJumpCharaID != null && NBPTMainSystem.bannerJumpCharaID != string.Empty) {
      for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++) {
        if (NBPTMainSystem.bannerJumpCharaID == NBPTMainSystem.characterGet.characters[i].characterID) {
          initChara = i - 1;
          break;
        }
      }
    }
    this.tabManager.tabNo = initChara;
    SetEventList(initChara + 1);
  }
  // Use this for initialization
  void Start() {
    // Cleared here rather than in Awake because SetEventList, called from Awake, still reads
    // bannerJumpID to choose the first selected event.
    NBPTMainSystem.bannerJumpCharaID = null;
    NBPTMainSystem.bannerJumpID = null;
    // Places the tab strip at the chosen tab: with 5 tabs and tabNo 2 the position is 1/4 * 2 =
    // 0.5.
    this.tabScrollRect.horizontalNormalizedPosition = (1.0f / (this.tabManager.tabList.Count - 1)) * this.tabManager.tabNo;
  }

  // Update is called once per frame
  void Update() {

    if (this.prevMyScrollNum != this.eventThumnailMyScroll.GetNum()) {
      this.prevMyScrollNum = this.eventThumnailMyScroll.GetNum();
      Debug.Log("prevMyScrollNum : " + this.prevMyScrollNum);
      SetScoreText(this.prevMyScrollNum);
      ButtonUpdate();
    }
  }

  /// <summary>
  /// Rebuilds eventList and its thumbnails for the character at index charaNo in characterGet. It
  /// then selects the banner jump event if that event is in the list, or else the first one.
  /// </summary>
  public void SetEventList(int charaNo) {
    this.eventList.Clear();

    // Old thumbnails, header and footer are removed before the new ones are added.
    List<GameObject> children = GetAllChildren.GetAll(this.eventContent);
    foreach (GameObject child in children) {
      Destroy(child);
    }


    {
      GameObject target = null;

      target = Instantiate(this.eventHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
      target.transform.SetParent(this.eventContent.transform, false);
      target.name = "header";
      target.SetActive(true);

      for (var i = 0; i < NBPTMainSystem.eventGet.events.Length; i++) {
        var isThisGameObject = false;
        NBPTMainSystem.NBPTEvent et = NBPTMainSystem.eventGet.events[i];

        // Events outside their time window are left out of both the list and the strip.
        if (!et.inTime)
          continue;

        // characterIDs is an array of arrays; the first match anywhere adds the event once and
        // leaves both loops.
        for (var j = 0; j < et.characterIDs.Length; j++) {
          for (var k = 0; k < et.characterIDs[j].Length; k++) {
            if (et.characterIDs[j][k] == NBPTMainSystem.characterGet.characters[charaNo].characterID) {
              this.eventList.Add(et);
              isThisGameObject = true;
              break;
            }
          }
          if (isThisGameObject)
            break;
        }

        if (!isThisGameObject) {
          continue;
        }

        target = null;

        target = Instantiate(this.eventThumnailObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
        target.transform.SetParent(this.eventContent.transform, false);
        target.SetActive(true);

        ThumnailScript thumnailScript = target.GetComponent<ThumnailScript>();
        // Only the first ';'-separated entry of eventMainImages is used, reduced to its file name
        // without extension.
        thumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(et.eventMainImages.Split(';')[0]));
        // Status 0 shows the full duration that starts on joining; e.g. limitTime 100000 seconds
        // gives 1 day and 13600 / 3600 = 3 hours. Otherwise the remaining time of the current
        // event is shown, switching to hours and minutes when less than a day is left.
        if (et.status == 0) {
          int restTime = et.limitTime.Value;
          int restDay = (restTime / (60 * 60 * 24));
          int restHour = ((restTime % (60 * 60 * 24)) / (60 * 60));
          thumnailScript.SetText("期間：從參加開始" + restDay + "日" + restHour + "小時");
        } else {
          int restTime = NBPTMainSystem.GetEventCurrentRestTime();
          int restDay = (restTime / (60 * 60 * 24));
          int restHour = ((restTime / (60 * 60)) % 24);
          int restMinutes = ((restTime / 60) % 60);
          if (restDay > 0) {
            thumnailScript.SetText("參加中：離結束還有" + restDay + "日" + restHour.ToString("00") + "小時");
          } else {
            thumnailScript.SetText("參加中：離結束還有" + restHour.ToString("00") + "小時" + restMinutes.ToString("00") + "分");
          }
        }
      }
      target = null;

      target = Instantiate(this.eventHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
      target.transform.SetParent(this.eventContent.transform, false);
      target.name = "footer";
      target.SetActive(true);
    }
    {
      // If several entries match bannerJumpID the last one wins; with no match or no jump the
      // first event (0) is selected.
      int number = 0;
      for (int n = 0; n < this.eventList.Count; n++) {
        if (this.eventList[n].eventID == NBPTMainSystem.bannerJumpID) {
          number = n;
        }
      }
      if (this.eventList.Count == 0) {
        this.commingSoonText.gameObject.SetActive(true);
        this.commingSoonText.text = "請等待配信開始";
      } else {
        this.commingSoonText.gameObject.SetActive(false);
      }
      SetScoreText(number);
      this.eventContent.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutHorizontal();
      this.eventScrollRect.horizontalNormalizedPosition = 0.0f;
      // The scroll maximum is the last index, which is -1 when the list is empty.
      this.eventThumnailMyScroll.SetMax(this.eventList.Count - 1);
      // ButtonUpdate is forced to the same index because the scroll itself only moves there a
      // frame later, in DelaySetScroll.
      StartCoroutine(DelaySetScroll(number));
      ButtonUpdate(number);
    }
  }
  /// <summary>
  /// Applies the index one frame later and stores it in prevMyScrollNum as well, so Update sees no
  /// change and does not redo the texts that SetEventList already set.
  /// </summary>
  IEnumerator DelaySetScroll(int no) {
    yield return null;
    this.eventThumnailMyScroll.SetNum(no);
    this.prevMyScrollNum = no;
  }

  /// <summary>
  /// Fills the cost, progress and limit texts for eventList[no]. no must be a valid index unless
  /// the list is empty, in which case zeros and an empty limit are shown.
  /// </summary>
  public void SetScoreText(int no) {
    if (this.eventList.Count == 0) {
      this.needCoinText.text = "0";
      this.progressText.text = "0";
      this.limitText.text = string.Empty;
    } else {
      // The coin cost is shown only for an event already played, matching JoinEventCoroutine,
      // which asks for coins only in that case.
      if (this.eventList[no].played) {
        this.needCoinText.text = this.eventList[no].needCoin.Value.ToString();
      } else {
        this.needCoinText.text = "0";
      }
      if (this.eventList[no].progress.Value == 100) {
        this.progressText.text = "CLEAR!";
      } else {
        this.progressText.text = this.eventList[no].progress.Value.ToString() + "%";
      }

      if (this.eventList[no].status == 0) {
        int restTime = this.eventList[no].limitTime.Value;
        int restDay = (restTime / (60 * 60 * 24));
        int restHour = ((restTime % (60 * 60 * 24)) / (60 * 60));
        this.limitText.text = "期間：從參加開始" + restDay + "日" + restHour + "小時";
      } else {
        // e.g. 5400 seconds left gives 0 days, so the text shows hours and minutes as 01 and 30.
        int restTime = NBPTMainSystem.GetEventCurrentRestTime();
        int restDay = (restTime / (60 * 60 * 24));
        int restHour = ((restTime / (60 * 60)) % 24);
        int restMinutes = ((restTime / 60) % 60);
        if (restDay > 0) {
          this.limitText.text = "參加中：離結束還有" + restDay + "日" + restHour.ToString("00") + "小時";
        } else {
          this.limitText.text = "參加中：離結束還有" + restHour.ToString("00") + "小時" + restMinutes.ToString("00") + "分";
        }
      }
    }



  }

  /// <summary>
  /// Shows either the join button or the joining button for the selected event; status 1 means
  /// already joined. forceNo replaces the scroll index when it is not -1. An empty list shows a
  /// disabled join button.
  /// </summary>
  public void ButtonUpdate(int forceNo = -1) {
    if (this.eventList.Count == 0) {
      this.joiningButton.gameObject.SetActive(false);
      this.joinButton.gameObject.SetActive(true);
      this.joinButton.interactable = false;
    } else {
      int num = this.eventThumnailMyScroll.GetNum();
      if (forceNo != -1) {
        num = forceNo;
      }
      if (this.eventList[num].status == 1) {
        this.joiningButton.gameObject.SetActive(true);
        this.joinButton.gameObject.SetActive(false);
        this.joiningButton.interactable = true;
      } else {
        this.joiningButton.gameObject.SetActive(false);
        this.joinButton.gameObject.SetActive(true);
        this.joinButton.interactable = true;
      }
    }
  }
  public void GoEventMain() {
    this.changeSceneAsync.LoadSceneAsync("EventMain");
  }

  public void JoinEvent() {
    StartCoroutine(JoinEventCoroutine());
  }

  public IEnumerator JoinEventCoroutine() {


    // When another event is already being joined, a YES/NO dialog is shown first, and NO ends the
    // coroutine.
    NBPTMainSystem.NBPTEvent nowJoiningEvent = NBPTMainSystem.GetJoiningEvent();
    if(nowJoiningEvent != null) {
      yield return FileManager.myDialog.ShowDialogYESNO("參加了本活動，現在參加的活動就會中斷，活動點數和進度都會清零，還請註意。");
      if (!FileManager.myDialog.GetReturnYESNO()) {
        yield break;
      }
    }

    // Replaying an event costs coins. The replenish popup is shown with the current coin count and
    // the needed cost, and the loop waits one frame at a time until the popup is closed. If
    // isReplenish is still false when it closes, the join is cancelled.
    if (this.eventList[this.eventThumnailMyScroll.GetNum()].played == true) {
      ReplenishManager.type = ReplenishManager.Type.Event;
      ReplenishManager.strReplenishText = "要參加活動，需要鑽石\n\n所持鑽石：" + NBPTMainSystem.userStatus.coin.ToString() + "個";
      ReplenishManager.strDecideButtonText = this.eventList[this.eventThumnailMyScroll.GetNum()].needCoin.Value + "個用掉參加";

      EventManager.isReplenish = false;

      this.POPUP_Replenish.SetActive(true);

      while (true) {
        if (this.POPUP_Replenish.activeSelf == false) {
          if (EventManager.isReplenish == false) {
            yield break;
          } else {
            break;
          }
        }

        yield return null;
      }
    }



    {
      // eventSystemObj is switched off for the start request and switched back on wherever the
      // flow stops early. DecideRoute in the route scene also switches it on again.
      NBPTMainSystem.eventSystemObj.SetActive(false);
      IEnumerator e = null;

      e = null;
      WWWForm form = new WWWForm();
      form.AddField("eventID", this.eventList[this.eventThumnailMyScroll.GetNum()].eventID);
      // Sends the part of the language code after its first underscore.
      form.AddField("lang", Config.GetLanguage().Split('_')[1]);
      e = MyWebRequest.Post("event/start", MyWebRequest.ErrorDialogType.YESNO, form);
      yield return StartCoroutine(e);
      // The request coroutine's last yielded value is read as its success flag.
      if (!(bool)e.Current) {
        NBPTMainSystem.eventSystemObj.SetActive(true);
        yield break;
      }
    }

    // The server can accept the request but report a coin shortage; in that case the purchase
    // popup is shown instead of going on with the join.
    if (NBPTMainSystem.eventStart.accept == "short coin") {
      NBPTMainSystem.eventSystemObj.SetActive(true);
      this.POPUP_PurchaseGems.SetActive(true);
      yield break;
    }

    {
      IEnumerator e = null;
      // The saved route choice and the end flag from a previous event are cleared before the new
      // event's status is fetched.
      PlayerPrefs.DeleteKey("nbpt_event_route_id");
      PlayerPrefs.DeleteKey("nbpt_event_end_after_flag");
      WWWForm form = new WWWForm();


      // Read again after event/start, so the status refresh targets the event now being joined.
      nowJoiningEvent = NBPTMainSystem.GetJoiningEvent();
      if (nowJoiningEvent != null) {
        form.AddField("eventID", nowJoiningEvent.eventID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        e = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(e);
      }

      e = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
      yield return StartCoroutine(e);
    }

    {
      IEnumerator e = null;
      // The prologue scenario ID is taken from the event/start response.
      string scenarioID = NBPTMainSystem.GetEventPrologueScenarioIDFromEventStart();
      WWWForm form = new WWWForm();
      form.AddField("eventID", this.eventList[this.eventThumnailMyScroll.GetNum()].eventID);
      form.AddField("scenarioID", scenarioID);
      form.AddField("lang", Config.GetLanguage().Split('_')[1]);
      e = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form);
      yield return StartCoroutine(e);
    }

    // Both this manager and EventRouteManager reset this flag to false when they load, so it only
    // stays set on the way into the story scene.
    NBPTMainSystem.isEventStoryPlay = true;
    this.changeSceneAsync.LoadSceneAsync("Main");
    ADVManager.returnScene = "EventRoute";
  }
}
