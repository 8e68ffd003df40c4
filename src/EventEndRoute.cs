/*
 * Builds the route choice screen shown after an event story ends, then starts the chosen route.
 * Start clears the event story play flag, shows the banner and fills a horizontal scroll with one
 * thumbnail for each next scenario whose stage is 100. Each frame, Update polls the tab manager
 * and the scroll index. A tab change rebuilds the list for stage (tab + 1) * 100, and a scroll
 * change redraws the required-point label. DecideEnd blocks input and posts the chosen scenario to
 * the server. It then loads one of three scenes, chosen by which required-point field of the reply
 * is nonzero.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// イベントストーリー終了後ルート選択画面を制御するクラス
/// </summary>
public class EventEndRoute : MonoBehaviour
{
    /// <summary>
    /// Its sprite comes from the asset bundle through InitBanner when the screen starts.
    /// </summary>
    public Image banner;

    /// <summary>画面遷移スクリプト</summary>
    public ChangeSceneAsync changeSceneAsync;

    /// <summary>決定ボタン</summary>
    public Button decideButton;

    /// <summary>必要ポイントテキスト</summary>
    public Text needPointText;

    /// <summary>必要ポイント欄</summary>
    public GameObject needPoint;

    /// <summary>ルート選択時のサムネイルオブジェクト</summary>
    public GameObject thumnailObject;

    /// <summary>ヘッダーとフッター</summary>
    public GameObject headerFooterObject;

    /// <summary>ルート選択時のサムネイルオブジェクト</summary>
    public MyScroll thumnailMyScroll;

    /// <summary>ルート選択スクロールを制御するスクリプト</summary>
    public ScrollRect scrollRect;

    /// <summary>ルート選択のコンテンツ</summary>
    public GameObject content;

    /// <summary>ルート選択タブを管理するスクリプト</summary>
    public TabManager tabManager;

    /// <summary>
    /// Last scroll index that Update acted on. SetEventRouteList resets it to 0 together with the
    /// scroll, so the label is not redrawn on the next frame.
    /// </summary>
    private int prevMyScrollNum;

    /// <summary>
    /// Starts at -1 and is synced in Start right after the first build, so the first Update does
    /// not rebuild the same list again.
    /// </summary>
    private int prevTabNO = -1;

    /// <summary>
    /// Next scenarios for the current stage, in the same order as the thumbnails between header and
    /// footer. MyScroll index i therefore selects nextscenarioList[i] in SetScoreText and
    /// DecideEndCoroutine.
    /// </summary>
    List<NBPTMainSystem.EventStatusScenarioStatusNextScenario> nextscenarioList
      = new List<NBPTMainSystem.EventStatusScenarioStatusNextScenario>();


    /// <summary> 初期化処理 </summary>
    void Start()
    {
        // Only the plain-story branch of DecideEndCoroutine sets this back to true.
        NBPTMainSystem.isEventStoryPlay = false;

        // バナーを表示
        InitBanner();

        // デフォルトでハッピーエンドルートを表示
        SetEventRouteList(100);
        prevTabNO = tabManager.tabNo;
    }

    /// <summary> 時間毎に呼ばれる </summary>
    void Update()
    {
        // Tab 0 maps to stage 100 and tab 1 to stage 200. The switch in SetEventRouteList gives
        // thumbnail images and clear checks only to those two stages.
        if (prevTabNO != tabManager.tabNo)
        {
            SetEventRouteList((tabManager.tabNo + 1) * 100);
            prevTabNO = tabManager.tabNo;
        }

        // Polling instead of a callback, so any scroll index change, from a swipe or from SetNum,
        // redraws the required-point label.
        if (prevMyScrollNum != thumnailMyScroll.GetNum())
        {
            prevMyScrollNum = thumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText(prevMyScrollNum);
        }
    }

    /// <summary>
    /// バナーを初期化する。
    /// </summary>
    /// <returns>なし</returns>
    private void InitBanner()
    {
        // Only the file name without extension is used as the bundle key. For example,
        // "banners/ev01.png" becomes "ev01".
        banner.sprite
          = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    /// <summary>
    /// イベントストーリー終了後メイン画面のルート選択画面のコンテンツリストを作成するメソッド
    /// </summary>
    /// <param name="stage">ステージ番号</param>
    /// <returns>なし</returns>
    public void SetEventRouteList(int stage)
    {
        // Cleared before rebuilding so that list indices stay in step with the new thumbnails.
        nextscenarioList.Clear();

        // すべての子オブジェクトを取得
        List<GameObject> children = GetAllChildren.GetAll(content);

        // すべての子オブジェクトを削除
        foreach (GameObject child in children)
        {
            // Unity's Destroy is deferred to the end of the frame, so the old children are gone
            // only after this method returns.
            Destroy(child);
        }

        // ヘッダー作って
        GameObject newObj = null;
        // Instantiated at the origin, then parented with worldPositionStays false so the layout
        // places it. The same prefab serves as header and footer and is told apart only by its
        // name.
        newObj = Instantiate(headerFooterObject,
            new Vector3(0, 0, 0),
            transform.rotation) as GameObject;
        newObj.transform.SetParent(content.transform, false);
        newObj.name = "header";
        newObj.SetActive(true);

        NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextscenarios
          = NBPTMainSystem.GetEventNextScenarios();

        for (int i = 0; i < nextscenarios.Length; i++)
        {
            if (nextscenarios[i].stage == stage)
            {
                // Added before its thumbnail is created, so list position and thumbnail position
                // match.
                nextscenarioList.Add(nextscenarios[i]);

                // サムネイル作って
                newObj = null;
                newObj = Instantiate(thumnailObject,
                    new Vector3(0, 0, 0),
                    transform.rotation) as GameObject;
                newObj.transform.SetParent(content.transform, false);
                newObj.SetActive(true);

                ThumnailScript newobj = newObj.GetComponent<ThumnailScript>();

                // Starts true and turns false at the first matching end that is not cleared.
                bool clearFlag = true;

                // 対象エンドのサムネイルとクリア状況を処理する
                NBPTMainSystem.EventEndGetEventStoryEnd[] ends = NBPTMainSystem.GetEventCurrentEnds();

                // This loop does not use nextscenarios[i], so every thumbnail of one stage gets
                // the same image and clear state. Take ends [happy cleared A, happy uncleared B,
                // happy C] at stage 100: the image is set to A, then to B, and the loop stops
                // before C with clearFlag false.
                for (int j = 0; j < ends.Length; j++)
                {
                    switch (stage)
                    {
                        case 100:
                            if (ends[j].endType == "happy")
                            {
                                newobj.SetThumnailImage(Path.GetFileNameWithoutExtension(ends[j].endID));
                                if (!ends[j].cleared)
                                {
                                    clearFlag = false;
                                }
                            }
                            break;
                        case 200:
                            if (ends[j].endType == "normal")
                            {
                                newobj.SetThumnailImage(Path.GetFileNameWithoutExtension(ends[j].endID));
                                if (!ends[j].cleared)
                                {
                                    clearFlag = false;
                                }
                            }
                            break;
                    }

                    // Stops at the first uncleared matching end, so the last image set is that
                    // end's.
                    if (!clearFlag)
                    {
                        break;
                    }
                }

                // True when every matching end visited was cleared, and also when no end matched
                // the stage at all.
                if (clearFlag)
                {
                    newobj.SetClearIcon();
                }
            }
        }

        // フッター作って
        newObj = null;
        newObj = Instantiate(headerFooterObject,
            new Vector3(0, 0, 0),
            transform.rotation) as GameObject;
        newObj.transform.SetParent(content.transform, false);
        newObj.name = "footer";
        newObj.SetActive(true);


        // 一度スクロールを一番左に戻してみる
        thumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;

        // Highest valid index. With 3 scenarios the max is 2; with none it is -1.
        thumnailMyScroll.SetMax(nextscenarioList.Count - 1);

        // コンテンツを調整
        content.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        // レイアウトを再構築
        scrollRect.horizontalNormalizedPosition = 0;

        // Shows the first entry's points, or hides the box when the list is empty.
        SetScoreText(0);
    }

    /// <summary>
    /// Shows route1RequiredMissionPoint of list entry no. The caller must pass an index below
    /// nextscenarioList.Count.
    /// </summary>
    private void SetScoreText(int no)
    {
        needPoint.SetActive(true);
        // An empty list hides the whole point box rather than showing a blank value.
        if (nextscenarioList.Count != 0)
        {
            // A fixed label, then an ideographic space (U+3000), then the point value.
            needPointText.text = "需要點數\u3000" + nextscenarioList[no].route1RequiredMissionPoint.Value.ToString();
        }
        else
        {
            needPoint.SetActive(false);
        }
    }

    /// <summary>
    /// 決定ボタンを押したらAPI読んで次話を表示するユーティリティー
    /// </summary>
    /// <returns>なし</returns>
    public void DecideEnd()
    {
        // Turning the event system off blocks all touches while the request runs. It is turned
        // back on when there is no route or the request fails; on success the scene changes.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        // The server request needs several frames, so it runs as a coroutine.
        StartCoroutine(DecideEndCoroutine());
    }

    /// <summary>
    /// 決定ボタンを押したらAPI読んで次話を表示するコルーチン
    /// </summary>
    /// <returns>なし</returns>
    private IEnumerator DecideEndCoroutine()
    {
        // Nothing to choose: input comes back on and no request is sent.
        if (nextscenarioList.Count == 0)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        if (nextscenarioList.Count != 0)
        {
            Debug.Log(thumnailMyScroll.GetNum());

            // The scenario under the current scroll index. The scroll max set in SetEventRouteList
            // keeps this index within the list.
            string eventScenarioID = nextscenarioList[thumnailMyScroll.GetNum()].eventScenarioID;

            IEnumerator ie = null;
            WWWForm form = new WWWForm();
            form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            form.AddField("scenarioID", eventScenarioID);
            // Takes the part after the first underscore of the language setting, so "ja_JP" sends
            // "JP". A setting without an underscore would fail at the index.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            // Run to its end by the StartCoroutine below. Its last yielded value is then read as
            // the success flag.
            ie = MyWebRequest.Post(
              "event/scenario/start",
              MyWebRequest.ErrorDialogType.YESNO,
              form,
              true,
              null,
              null
              );
            yield return StartCoroutine(ie);

            // After the inner coroutine finishes, Current holds its final yielded value. False
            // means the request failed, so input is turned back on and the scene stays.
            if (!(bool)ie.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            else
            {
                // 勇気
                if (NBPTMainSystem.eventScenarioStart.route1RequiredMissionPoint != 0)
                {
                    // Mission points are checked before story points, so a reply with both nonzero
                    // goes to the mission scene. The returned scenario ID is kept in a static
                    // field for the next scene.
                    NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
                    changeSceneAsync.LoadSceneAsync("EventEndMission");
                    // Called after the load starts, in both point branches.
                    changeSceneAsync.SetReturnScene();
                    // 知性
                }
                else if (NBPTMainSystem.eventScenarioStart.route1RequiredStoryPoint != 0)
                {
                    NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
                    changeSceneAsync.LoadSceneAsync("EventEndAffection");
                    changeSceneAsync.SetReturnScene();
                    // 物語
                }
                else
                {
                    // Neither point is needed, so the story plays straight away in Main, with
                    // EventMain as the scene to return to.
                    NBPTMainSystem.isEventStoryPlay = true;
                    changeSceneAsync.LoadSceneAsync("Main");
                    ADVManager.returnScene = "EventMain";

                    yield break;
                }
            }
        }
    }
}
