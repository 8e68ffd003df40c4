/*
 * Drives an event route screen that builds a horizontally scrolled row of thumbnails from the
 * event's scenario statuses, shows the current character's name and mission point, and shows
 * progress for the thumbnail the scroll has selected. Start builds the row, then fills the text.
 * Update polls the scroll index each frame and recalculates progress only when that index changes.
 * scenarioStatusList is the shared state: each status kept in it gets one thumbnail, so list index
 * and scroll index line up. The remaining public methods act as button handlers that open the
 * scenario album, end the event through a server request, or open the replenish or purchase popup.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class EventData : MonoBehaviour {
    public ChangeSceneAsync changeSceneAsync;
    public Text routeText;
    public Text pointText;
    public Text progressText;
    public GameObject eventRouteThumnailObject;
    public GameObject eventRouteHeaderFooterObject;
    public MyScroll eventRouteThumnailMyScroll;
    public ScrollRect eventRouteScrollRect;
    public GameObject eventRouteContent;

    /// <summary>
    /// Last scroll index seen by Update; SetEventRouteList resets it to 0 so the comparison
    /// restarts with the rebuilt list.
    /// </summary>
    int prevMyScrollNum;
    public GameObject POPUP_Replenish;
    public GameObject POPUP_Perchase;
    /// <summary>
    /// Holds non-prologue statuses in source order; entry i describes the thumbnail at scroll
    /// position i.
    /// </summary>
    List<NBPTMainSystem.EventStatusScenarioStatus> scenarioStatusList = new List<NBPTMainSystem.EventStatusScenarioStatus>();

    void Start() {
        SetEventRouteList();
        TextUpdate();

        SetScoreText();
    }

    void Update() {
        // Comparing against the cached index means SetScoreText and its log run only when the
        // selection changes, not every frame.
        if (prevMyScrollNum != eventRouteThumnailMyScroll.GetNum()) {
            prevMyScrollNum = eventRouteThumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);

            SetScoreText();
        }

        // Name and point are rewritten every frame, so changes made elsewhere show up without any
        // trigger.
        TextUpdate();
    }

    public void TextUpdate() {
        NBPTMainSystem.CharacterData characterData = NBPTMainSystem.GetEventCurrentCharacterData();
        // With no current character the labels keep whatever text they last had.
        if (characterData != null) {
            routeText.text = characterData.lastName + "　" + characterData.firstName;
            pointText.text = NBPTMainSystem.GetEventCurrentMissionPoint().ToString();
        }
    }

    public void SetScoreText() {
        int scrollNum = eventRouteThumnailMyScroll.GetNum();
        Debug.Log(scenarioStatusList[scrollNum].eventStoryID);
        // A null story shows plain "0%" without the stage title.
        if (scenarioStatusList[scrollNum].story == null) {
            progressText.text = "0%";
            return;
        }

        // The float casts avoid integer division; for example, story 3 of 8 gives 37.5, which the
        // int cast truncates to 37, shown as "title 37%".
        int progressPercent = (int)((float)scenarioStatusList[scrollNum].story / (float)scenarioStatusList[scrollNum].currentStageStoryCount * 100);
        progressText.text = scenarioStatusList[scrollNum].currentStageTitle + " " + progressPercent + "%";
    }

    public void SetEventRouteList() {
        scenarioStatusList.Clear();

        // 子要素がある場合は、子要素を削除する
        List<GameObject> eventRouteContentAllChild = GetAllChildren.GetAll(eventRouteContent);
        foreach (GameObject eventRouteContentObject in eventRouteContentAllChild) {
            Destroy(eventRouteContentObject);
        }

        // ダミー要素生成
        GameObject instance = null;
        // Header and footer placeholders bracket the thumbnails as first and last children and are
        // not entries in scenarioStatusList.
        instance = Instantiate(eventRouteHeaderFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        instance.transform.SetParent(eventRouteContent.transform, false);
        instance.name = "header";
        instance.SetActive(true);
        for (int j = 0; j < NBPTMainSystem.eventStatus.scenarioStatus.Length; j++) {
            NBPTMainSystem.EventStatusScenarioStatus status = NBPTMainSystem.eventStatus.scenarioStatus[j];
            // IDs containing "prologue" anywhere get neither a list entry nor a thumbnail, which
            // keeps both sequences aligned.
            if (NBPTMainSystem.eventStatus.scenarioStatus[j].eventStoryID.IndexOf("prologue") == -1) {
                scenarioStatusList.Add(NBPTMainSystem.eventStatus.scenarioStatus[j]);
            } else {
                continue;
            }

            instance = null;
            instance = Instantiate(eventRouteThumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
            instance.transform.SetParent(eventRouteContent.transform, false);
            instance.SetActive(true);
            ThumnailScript thumnailScript = instance.GetComponent<ThumnailScript>();
            // 画像を設定する
            thumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(NBPTMainSystem.eventStatus.scenarioStatus[j].imagePath));
        }
        instance = null;
        instance = Instantiate(eventRouteHeaderFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        instance.transform.SetParent(eventRouteContent.transform, false);
        instance.name = "footer";
        instance.SetActive(true);

        eventRouteThumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;

        // The highest index is count minus one, so three kept statuses let the scroll run 0 to 2.
        eventRouteThumnailMyScroll.SetMax(scenarioStatusList.Count - 1);

        // サイズを更新するように命令
        eventRouteContent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // ページレイアウト更新
        eventRouteScrollRect.horizontalNormalizedPosition = 0f;

        // Runs after SetNum(0), so progress reflects the first entry.
        SetScoreText();
    }

    public void GoScenarioAlbum() {
        ScenarioAlbunManager.retTab1No = 2;
        // Picks the album's second tab from the character ID; an ID not listed leaves retTab2No at
        // its previous value.
        switch (NBPTMainSystem.GetEventCurrentCharacterData().characterID) {
            case "chara_01":
                ScenarioAlbunManager.retTab2No = 0;
                break;
            case "chara_02":
                ScenarioAlbunManager.retTab2No = 1;
                break;
            case "chara_03":
                ScenarioAlbunManager.retTab2No = 2;
                break;
            case "chara_04":
                ScenarioAlbunManager.retTab2No = 2;
                break;
            case "chara_05":
                ScenarioAlbunManager.retTab2No = 4;
                break;
            case "chara_06":
                ScenarioAlbunManager.retTab2No = 5;
                break;
        }

        changeSceneAsync.LoadSceneAsync("ScenarioAlbum");
    }

    public void EventEnd() {
        // Deactivated before the request starts; it is reactivated only when the request fails.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(EventEndCoroutine());
    }

    IEnumerator EventEndCoroutine() {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator e;
        // 通信開始
        e = null;

        WWWForm wf = new WWWForm();
        wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
        // Sends the part after the first underscore of the language setting, so "a_b" sends "b".
        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);
        e = MyWebRequest.Post("event/end", MyWebRequest.ErrorDialogType.YESNO, wf, true);
        yield return StartCoroutine(e);

        // データ戻し
        if ((bool)e.Current == false) {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Both stored keys are cleared only after the server accepted the end, before the Event
        // scene reloads.
        PlayerPrefs.DeleteKey("nbpt_event_route_id");
        PlayerPrefs.DeleteKey("nbpt_event_end_after_flag");
        changeSceneAsync.LoadSceneAsync("Event");
        changeSceneAsync.ResetReturnScene();
    }


    public void AddPoint() {
        // Coin is nullable; the purchase popup opens only when coin is known and zero or less,
        // while a null coin goes to the replenish path.
        if (NBPTMainSystem.userStatus.coin != null && NBPTMainSystem.userStatus.coin <= 0) {
            POPUP_Perchase.SetActive(true);
        } else {
            ReplenishManager.type = ReplenishManager.Type.EventMission;
            // Type and limit are set before the popup is activated.
            ReplenishManager.limitEventAffection = 999999;
            POPUP_Replenish.SetActive(true);
        }
    }
}
