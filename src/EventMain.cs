/*
 * Drives the event main screen. On start it clears the event-play flags and fills the headline,
 * character image, thumbnail strip and banner. The strip is built in one pass: a header clone, one
 * thumbnail per reward result, one per read result that has a thumbnail, then a footer clone. The
 * reward and read entries are kept in two lists, and SetItemText reads these using the MyScroll
 * index. Update refreshes the remaining-time label every frame. The buttons switch scenes, and
 * NextScenarioStart runs a chain of server posts that decides which scene the next scenario opens
 * in.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// イベント開催中か終了後かで開始ボタンの処理が変わるので要注意
public class EventMain : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;
    public Text headLineText;   // タイトル
    public Text limitTimeText;  // 期限
    public Text itemText;       // 現在のアイテムの状態
    public Image banner;        // 画像差し替え

    public GameObject thumnailObject;
    public GameObject headerFooterObject;

    public MyScroll thumnailMyScroll;
    public ScrollRect scrollRect;
    public GameObject content;

    public GameObject[] characterImageObjects;

    /// <summary>
    /// Last index read from thumnailMyScroll. It is reset to 0 whenever the strip is rebuilt, so
    /// Update only reacts to real scroll changes.
    /// </summary>
    private int prevMyScrollNum;

    private int prevTabNO = -1;

	/// <summary>
	/// Filled in the same order as the reward thumbnails, so index i here matches scroll position
	/// i.
	/// </summary>
	private List<NBPTMainSystem.EventStatusRewardResult> rewardResultList = new List<NBPTMainSystem.EventStatusRewardResult>();

	/// <summary>
	/// Holds only read results that have a thumbnail, so it can be shorter than the server array.
	/// </summary>
	private List<NBPTMainSystem.EventStatusReadResult> readResultList = new List<NBPTMainSystem.EventStatusReadResult>();

    // Start is called before the first frame update
    void Start()
    {
        // Resets the story-play flag and the pending start data, so a state left over from an
        // earlier visit does not carry into this screen.
        NBPTMainSystem.isEventStoryPlay = false;
        NBPTMainSystem.eventStart = null;
        headLineText.text = NBPTMainSystem.GetEventCurrentRouteProgressTitle();
        InitCharaImage();
        CreateItemList();
        InitBanner();
    }

    // Update is called once per frame
    void Update()
    {
        // Splits the remaining seconds into days, hours and minutes. For 90061 seconds: day 1,
        // hour 90061/3600=25 %24=1, minute 1, so the day branch shows 1 day 01 hours. Under one
        // day the text shows hours and minutes instead.
        int restTimeSeconds = NBPTMainSystem.GetEventCurrentRestTime();
        int day = restTimeSeconds / (24 * 60 * 60);
        int hour = restTimeSeconds / (60 * 60) % 24;
        int minute = restTimeSeconds / 60 % 60;
        if (day > 0)
        {
            limitTimeText.text = "還有" + day + "日" + hour.ToString("00") + "小時";
        }
        else
        {
            limitTimeText.text = "還有" + hour.ToString("00") + "小時" + minute.ToString("00") + "分";
        }

        // Only logs the scroll index when it changes. The item text itself is not updated here.
        if (prevMyScrollNum != thumnailMyScroll.GetNum())
        {
            prevMyScrollNum = thumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
        }
    }

    void InitBanner()
    {
        // バナーの切り替え
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    void InitCharaImage()
    {
        // The event character number is 1-based; it becomes a 0-based index. A 0 stays 0, so the
        // first image shows. For example, 3 activates element 2. A value outside the array leaves
        // every image inactive.
        int characterNumber = NBPTMainSystem.GetEventCurrentCharacterNumber();
        if (characterNumber > 0)
        {
            characterNumber--;
        }

        for (int i = 0; i < characterImageObjects.Length; i++)
        {
            if (i == characterNumber)
            {
                characterImageObjects[i].SetActive(true);
            }
            else
            {
                characterImageObjects[i].SetActive(false);
            }
        }
    }

    // サムネイル作成
    void CreateItemList()
    {
        // Both lists are cleared before the rebuild so their indexes stay aligned with the new
        // thumbnails.
        rewardResultList.Clear();
        readResultList.Clear();

        // 一度Alltemを削除
        List<GameObject> AllObj = GetAllChildren.GetAll(content);
        foreach (GameObject childObj in AllObj)
        {
            // Unity's Destroy runs at the end of the frame, so the old children are still in the
            // hierarchy while the new clones are added.
            Object.Destroy(childObj);
        }

        GameObject clone = null;

        // サムネイル作る
        {
            // The header is the first child but has no scroll index of its own. Scroll index 0
            // refers to the first reward thumbnail.
            clone = Object.Instantiate(headerFooterObject, new Vector3(0, 0, 0), transform.rotation);
            clone.transform.SetParent(content.transform, false);
            clone.name = "header";
            clone.SetActive(true);

            var rewardResults = NBPTMainSystem.eventRewardStatus.rewardResults;

            for (int i = 0; i < rewardResults.Length; i++)
            {
                rewardResultList.Add(rewardResults[i]);

                clone = null;

                clone = Object.Instantiate(thumnailObject, new Vector3(0, 0, 0), transform.rotation);
                clone.transform.SetParent(content.transform, false);
                clone.SetActive(true);

                ThumnailScript thumnailScript = clone.GetComponent<ThumnailScript>();
                // With no imagePath, the thumbnail keeps the prefab's image.
                if (rewardResults[i].imagePath != null)
                {
                    thumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(rewardResults[i].imagePath));
                }

                string newText = string.Empty;
                Debug.Log("NBPTMainSystem.GetEventCurrentRestTime() = " + NBPTMainSystem.GetEventCurrentRestTime());
                Debug.Log("rewardResultList[i].remainTime = " + rewardResultList[i].remainTime);
                // The status strings are compared exactly as spelled. Any status other than these
                // two falls through to the remaining-time text.
                if (rewardResultList[i].rewardStatus == "cleard")
                {
                    newText = "已獲得";
                }
                else if (rewardResultList[i].rewardStatus == "failed")
                {
                    newText = "時間結束了";
                }
                else
                {
                    // When remainTime is null the thumbnail text stays empty. SetItemText instead
                    // falls back to the event-wide rest time for the same case.
                    if (rewardResultList[i].remainTime != null)
                    {
                        var existsSeconds = (int)rewardResults[i].remainTime;

                        int day = existsSeconds / (24 * 60 * 60);
                        int hour = existsSeconds / (60 * 60) % 24;
                        int minute = existsSeconds / 60 % 60;
                        if (day > 0)
                        {
                            newText = "還有" + day + "日" + hour.ToString("00") + "小時";
                        }
                        else
                        {
                            newText = "還有" + hour.ToString("00") + "小時" + minute.ToString("00") + "分";
                        }
                    }
                }

                thumnailScript.SetText(newText);

            }
        }

        {
            var readResults = NBPTMainSystem.eventRewardStatus.readResults;
            for (int i = 0; i < readResults.Length; i++)
            {
                // Read results without a thumbnail get no entry in the list and no clone.
                if (readResults[i].thumbnail != null)
                {
                        readResultList.Add(readResults[i]);

                        clone = null;

                        clone = Object.Instantiate(thumnailObject, new Vector3(0, 0, 0), transform.rotation);
                        clone.transform.SetParent(content.transform, false);
                        clone.SetActive(true);

                        ThumnailScript thumnailScript = clone.GetComponent<ThumnailScript>();
                        thumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(readResults[i].thumbnail));

                        string newText = string.Empty;
                        // A read item that is not yet obtained shows the event's overall remaining
                        // time, because the per-item time is not used here.
                        if (readResults[i].status)
                        {
                            newText = "已獲得";
                        }
                        else
                        {
                            int day = NBPTMainSystem.GetEventCurrentRestTime() / (24 * 60 * 60);
                            int hour = NBPTMainSystem.GetEventCurrentRestTime() / (60 * 60) % 24;
                            int minute = NBPTMainSystem.GetEventCurrentRestTime() / 60 % 60;
                            if (day > 0)
                            {
                                newText = "還有" + day + "日" + hour.ToString("00") + "小時";
                            }
                            else
                            {
                                newText = "還有" + hour.ToString("00") + "小時" + minute.ToString("00") + "分";
                            }
                        }

                        thumnailScript.SetText(newText);
                }
            }

            clone = null;
            // The footer is added last, after all the thumbnails.
            clone = Object.Instantiate(headerFooterObject, new Vector3(0, 0, 0), transform.rotation);
            clone.transform.SetParent(content.transform, false);
            clone.name = "footer";
            clone.SetActive(true);

            // Resets the scroll index and the cached value together, so the next Update does not
            // log a change.
            thumnailMyScroll.SetNum(0);
            prevMyScrollNum = 0;

            // The highest scroll index counts only thumbnails. For example, 3 rewards and 2 read
            // items give a maximum of 4; with no items the maximum is -1.
            thumnailMyScroll.SetMax(rewardResultList.Count + readResultList.Count - 1);
            // Sizes the content horizontally right away, so moving the scroll position to the left
            // edge uses the new width.
            content.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
            scrollRect.horizontalNormalizedPosition = 0.0f;

            // 表示テキストを変更
            SetItemText();
        }
    }

    public void SetItemText()
    {
        int currentNum = thumnailMyScroll.GetNum();
        // Scroll positions beyond the reward count, which land on read items, have no entry in
        // rewardResultList, so the text is left empty for them.
        if (currentNum < 0 || currentNum >= rewardResultList.Count)
        {
            itemText.text = string.Empty;
            return;
        }
        // Same status rules as the reward thumbnails. The difference is that a null remainTime
        // falls back to the event rest time, which then must have a value because .Value is read.
        if (rewardResultList[currentNum].rewardStatus == "cleard")
        {
            itemText.text = "已獲得";
        }
        else if (rewardResultList[currentNum].rewardStatus == "failed")
        {
            itemText.text = "時間結束了";
        }
        else
        {
            if (rewardResultList[currentNum].remainTime != null)
            {
                var existsSeconds = (int)rewardResultList[currentNum].remainTime;

                int day = existsSeconds / (24 * 60 * 60);
                int hour = existsSeconds / (60 * 60) % 24;
                int minute = existsSeconds / 60 % 60;
                if (day > 0)
                {
                    itemText.text = "還有" + day + "日" + hour.ToString("00") + "小時";
                }
                else
                {
                    itemText.text = "還有" + hour.ToString("00") + "小時" + minute.ToString("00") + "分";
                }
            }
            else
            {
                int day = NBPTMainSystem.eventRewardStatus.restTime.Value / (24 * 60 * 60);
                int hour = NBPTMainSystem.eventRewardStatus.restTime.Value / (60 * 60) % 24;
                int minute = NBPTMainSystem.eventRewardStatus.restTime.Value / 60 % 60;
                if (day > 0)
                {
                    itemText.text = "還有" + day + "日" + hour.ToString("00") + "小時";
                }
                else
                {
                    itemText.text = "還有" + hour.ToString("00") + "小時" + minute.ToString("00") + "分";
                }
            }
        }
    }

    public void FAQ()
    {
        // Each button starts the scene load and then calls SetReturnScene on the same
        // ChangeSceneAsync.
        changeSceneAsync.LoadSceneAsync("EventFAQ");
        changeSceneAsync.SetReturnScene();
    }

    public void EventData()
    {
        changeSceneAsync.LoadSceneAsync("EventData");
        changeSceneAsync.SetReturnScene();
    }

    public void ALBUM()
    {
        changeSceneAsync.LoadSceneAsync("ScenarioAlbum");
        changeSceneAsync.SetReturnScene();

        // Tells the album scene which tabs to open when it returns: tab group 2, and the 0-based
        // character index as the second tab.
        ScenarioAlbunManager.retTab1No = 2;
        ScenarioAlbunManager.retTab2No = NBPTMainSystem.GetEventCurrentCharacterNumber() - 1;
    }

    public void NextScenarioStart()
    {
        // Turns off the event system object so the screen takes no more input while the coroutine
        // runs. Only the two failed-post paths turn it back on; every other path leaves the scene.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        StartCoroutine(NextScenarioStartCoroutine());
    }

    IEnumerator NextScenarioStartCoroutine()
    {
        // A stored flag of 1 means the event has ended. In that case the button goes straight to
        // the route scene with no server call.
        if (PlayerPrefs.GetInt("nbpt_event_end_after_flag", 0) == 1)        // イベント終了中の場合、このボタンを押した時に通る
        {
            changeSceneAsync.LoadSceneAsync("EventRoute");
        }
        else
        {
            NBPTMainSystem.eventSystemObj.SetActive(false);

            WWWForm form = new WWWForm();
            form.AddField(@"eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            // Sends the part of the language setting after the first underscore, so the setting
            // must contain an underscore.
            form.AddField(@"lang", Config.GetLanguage().Split('_')[1]);
		    IEnumerator eomw = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, form,
                true,
                null,
                null);

			yield return StartCoroutine(eomw);

            // After the request coroutine finishes, Current holds its last yielded value, which is
            // used here as a success flag. When it is false, input is turned back on and the flow
            // stops.
            if ((bool)eomw.Current == false)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

			IEnumerator isELOCoroutine = NBPTMainSystem.CheckEventLimitOver();

			// The nested enumerator is yielded directly, and its final Current tells whether the
			// event time limit has passed. If it has, the player is sent to MyPage.
			yield return isELOCoroutine;

			if ((bool)isELOCoroutine.Current)
			{
				changeSceneAsync.LoadSceneAsync("MyPage");
				yield break;
			}

			string scenarioID_ = null;

			NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();

			// With no next scenarios, the end data is fetched and the common first scenario is
			// started. The result of the end/get post is not checked.
			if (nextScenarios == null)
			{
                form = new WWWForm();
                form.AddField(@"eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField(@"lang", Config.GetLanguage().Split('_')[1]);
                eomw = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.OK_RETRY, form,
                    true,
                    null,
                    null);

				yield return StartCoroutine(eomw);
                scenarioID_ = NBPTMainSystem.GetEventCurrentCommonFirstScenarioID();
			}
			else if(nextScenarios.Length >= 2)
			{
                form = new WWWForm();
                form.AddField(@"eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField(@"lang", Config.GetLanguage().Split('_')[1]);
                eomw = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.OK_RETRY, form,
                    true,
                    null,
                    null);

				yield return StartCoroutine(eomw);

				changeSceneAsync.LoadSceneAsync("EventEndRoute");
				yield break;
			}

            form = new WWWForm();
            form.AddField(@"eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            // Uses the common first scenario if one was picked above; otherwise it uses the first
            // entry of nextScenarios.
            form.AddField(@"scenarioID", scenarioID_ != null ? scenarioID_ : nextScenarios[0].eventScenarioID);
            form.AddField(@"lang", Config.GetLanguage().Split('_')[1]);
			eomw = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form,
                true,
                null,
                null);

			yield return StartCoroutine(eomw);

            if ((bool)eomw.Current == false)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            // The scenario-start response decides where the player goes. A non-zero mission
            // requirement goes to the mission scene, which is checked before the story
            // requirement. A non-zero story requirement goes to the affection scene. Both zero
            // play the story in Main, with ADV set to return here.
            if (NBPTMainSystem.eventScenarioStart.route1RequiredMissionPoint != 0)
            {
                NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
                changeSceneAsync.LoadSceneAsync("EventMission");
                changeSceneAsync.SetReturnScene();
            }
            else if (NBPTMainSystem.eventScenarioStart.route1RequiredStoryPoint != 0)
            {
                NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
                changeSceneAsync.LoadSceneAsync("EventAffection");
                changeSceneAsync.SetReturnScene();
            }
            else
            {
                NBPTMainSystem.isEventStoryPlay = true;
                changeSceneAsync.LoadSceneAsync("Main");
                ADVManager.returnScene = "EventMain";
            }
        }
        yield break;
    }
}
