/*
 * Shows what a finished event story unlocked. Start stores a PlayerPrefs flag, shows the event
 * banner, lists rewards in a scroll and sets the clear message. The list and the message both read
 * NBPTMainSystem.eventScenarioEnd. The clear present, the special presents and the read-scenario
 * unlocks each add rows between a header and a footer. The present box button is enabled only when
 * a present row is added, and is swapped for the scenario check button otherwise.
 * ChangeSceneScenarioAlbum opens the album with its return tabs set.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// イベントストーリー終了後シナリオメイン画面を制御するクラス
/// </summary>
public class EventEndingAfter : MonoBehaviour
{
    /// <summary>画面遷移スクリプト</summary>
    public ChangeSceneAsync changeSceneAsync;

    /// <summary>シナリオ選択時のサムネイルオブジェクト</summary>
    public GameObject thumnailObject;

    /// <summary>ヘッダーとフッター</summary>
    public GameObject headerFooterObject;

    /// <summary>シナリオ選択時のサムネイルオブジェクト</summary>
    public MyScroll thumnailMyScroll;

    /// <summary>シナリオ選択スクロールを制御するスクリプト</summary>
    public ScrollRect scrollRect;

    /// <summary>シナリオ選択のコンテンツ</summary>
    public GameObject content;

    /// <summary>バナー画像</summary>
    public Image banner;

    /// <summary>アイテムを表示している部分ゲームオブジェクト</summary>
    public GameObject itemSpace;

    /// <summary>クリア状況表示テキスト</summary>
    public Text clearText;

    /// <summary>クリア状況表示テキスト2(報酬を受け取ると表示されない文章用)</summary>
    public Text clearText2;

    /// <summary>プレゼント箱ボタン</summary>
    public Button presentBoxButton;

    /// <summary>既読確認ボタン</summary>
    public Button scenarioCheckButton;

    /// <summary> 初期化処理 </summary>
    void Start()
    {
        // このシーンが呼ばれたらイベント後のイベント、ストーリー閲覧を有効にしておく
        PlayerPrefs.SetInt("nbpt_event_end_after_flag", 1);
        // Save writes the key to disk now instead of waiting for a normal application quit.
        PlayerPrefs.Save();

        // バナーを表示
        InitBanner();

        // アイテムリスト
        CreateItemList();

        // クリア状況表示テキストを初期化
        InitClearText();
    }

    /// <summary> 時間毎に呼ばれる </summary>
    void Update()
    {
    }

    /// <summary>
    /// クリア状況表示テキストを初期化する
    /// </summary>
    /// <returns>なし</returns>
    private void InitClearText()
    {
        // Both texts are blanked first, so whichever one is not chosen below stays empty.
        if (clearText != null)
        {
            clearText.text = string.Empty;
        }

        if (clearText2 != null)
        {
            clearText2.text = string.Empty;
        }

        // True when any reward exists. The || stops at the first true part, so
        // specialPresentIDs.Length is read only when the first two are null, and the array must
        // then be non-null.
        if (NBPTMainSystem.eventScenarioEnd.clearReadScenarios != null ||
            NBPTMainSystem.eventScenarioEnd.clearPresentID != null ||
            NBPTMainSystem.eventScenarioEnd.specialPresentIDs.Length > 0)
        {
            if (clearText != null)
            {
                // Every matching status overwrites the text, so the last match wins. With no match
                // the text stays empty.
                for (int i = 0; i < NBPTMainSystem.eventStatus.scenarioStatus.Length; i++)
                {
                    NBPTMainSystem.EventStatusScenarioStatus statusScenario = NBPTMainSystem.eventStatus.scenarioStatus[i];

                    if (statusScenario.eventStoryID == NBPTMainSystem.eventScenarioEnd.eventStoryID)
                    {
                        // Stage title, a space, then a fixed completion word.
                        clearText.text = statusScenario.currentStageTitle + " " + "完成了";
                    }
                }
            }
        }
        else
        {
            if (clearText2 != null)
            {
                // The same lookup, but written to clearText2 when the event gave no reward.
                for (int i = 0; i < NBPTMainSystem.eventStatus.scenarioStatus.Length; i++)
                {
                    NBPTMainSystem.EventStatusScenarioStatus statusScenario = NBPTMainSystem.eventStatus.scenarioStatus[i];

                    if (statusScenario.eventStoryID == NBPTMainSystem.eventScenarioEnd.eventStoryID)
                    {
                        clearText2.text = statusScenario.currentStageTitle + " " + "完成了";
                    }
                }
            }
        }
    }

    /// <summary>
    /// バナーを初期化する。
    /// </summary>
    /// <returns>なし</returns>
    private void InitBanner()
    {
        // Uses the same banner lookup as the route screen: the bundle key is the path's file name
        // without extension.
        banner.sprite
          = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    /// <summary>
    /// アイテムリストを表示する。
    /// </summary>
    /// <returns>なし</returns>
    private void CreateItemList()
    {
        // アイテム欄を非表示
        itemSpace.SetActive(false);

        // プレゼント箱ボタンは使用不可
        presentBoxButton.interactable = false;

        // すべての子オブジェクトを取得
        List<GameObject> children = GetAllChildren.GetAll(content);

        // すべての子オブジェクトを削除
        foreach (GameObject child in children)
        {
            // Old rows are removed before the header is added. Destroy takes effect at the end of
            // the frame.
            Destroy(child);
        }

        // ヘッダー作って
        GameObject newObj = null;
        // The header prefab doubles as the footer and is told apart only by its name.
        newObj = Instantiate(headerFooterObject,
            new Vector3(0, 0, 0),
            transform.rotation) as GameObject;
        newObj.transform.SetParent(content.transform, false);
        newObj.name = "header";
        newObj.SetActive(true);

        // クリアによるアイテムを枠作って表示して、
        // presentIDからアイテム情報を取ってきて表示
        if (NBPTMainSystem.eventScenarioEnd.clearPresentID != null)
        {
            // アイテム欄を表示
            itemSpace.SetActive(true);

            // プレゼント箱ボタンは使用可
            presentBoxButton.interactable = true;

            // One row for the clear reward. Its fields are set below only if a lookup finds an
            // image path.
            newObj = null;
            newObj = Instantiate(thumnailObject,
                new Vector3(0, 0, 0),
                transform.rotation) as GameObject;
            newObj.transform.SetParent(content.transform, false);
            newObj.SetActive(true);

            EventRewardItemScript newobj = newObj.GetComponent<EventRewardItemScript>();

            // First looked up as a present. If that gives null or no image path, it is looked up
            // again as an item. If both fail, the row keeps the prefab's icon and texts.
            NBPTMainSystem.PresentList clearPresentInfo
              = NBPTMainSystem.GetEventPresentInfo(NBPTMainSystem.eventScenarioEnd.clearPresentID);

            if (clearPresentInfo != null && clearPresentInfo.presentImagePath != null)
            {
                newobj.SetItemIcon(Path.GetFileNameWithoutExtension(clearPresentInfo.presentImagePath));
                newobj.titleText.text = clearPresentInfo.presentTitle;
                newobj.DescriptionText.text = clearPresentInfo.presentDescription;
            }
            else
            {
                clearPresentInfo = NBPTMainSystem.GetEventPresentInfoForItem(
                    NBPTMainSystem.eventScenarioEnd.clearPresentID);

                if (clearPresentInfo != null && clearPresentInfo.presentImagePath != null)
                {
                    newobj.SetItemIcon(Path.GetFileNameWithoutExtension(clearPresentInfo.presentImagePath));
                    newobj.titleText.text = clearPresentInfo.presentTitle;
                    newobj.DescriptionText.text = clearPresentInfo.presentDescription;
                }
            }
        }

        // スペシャルプレゼントによるアイテムを枠作って表示して、
        // presentIDからアイテム情報を取ってきて表示
        for (int i = 0; i < NBPTMainSystem.eventScenarioEnd.specialPresentIDs.Length; i++)
        {
            // アイテム欄を表示
            itemSpace.SetActive(true);

            // プレゼント箱ボタンは使用可
            presentBoxButton.interactable = true;

            newObj = null;
            newObj = Instantiate(thumnailObject,
                new Vector3(0, 0, 0),
                transform.rotation) as GameObject;
            newObj.transform.SetParent(content.transform, false);
            newObj.SetActive(true);

            EventRewardItemScript newobj = newObj.GetComponent<EventRewardItemScript>();

            // Special present IDs are numbers and are turned into strings for the same two-step
            // lookup as the clear present.
            NBPTMainSystem.PresentList specialPresentInfo
              = NBPTMainSystem.GetEventPresentInfo(
                  NBPTMainSystem.eventScenarioEnd.specialPresentIDs[i].presentID.ToString());

            if (specialPresentInfo != null && specialPresentInfo.presentImagePath != null)
            {
                newobj.SetItemIcon(Path.GetFileNameWithoutExtension(specialPresentInfo.presentImagePath));
                newobj.titleText.text = specialPresentInfo.presentTitle;
                newobj.DescriptionText.text = specialPresentInfo.presentDescription;
            }
            else
            {
                specialPresentInfo = NBPTMainSystem.GetEventPresentInfoForItem(
                    NBPTMainSystem.eventScenarioEnd.specialPresentIDs[i].presentID.ToString());

                if (specialPresentInfo != null && specialPresentInfo.presentImagePath != null)
                {
                    newobj.SetItemIcon(Path.GetFileNameWithoutExtension(specialPresentInfo.presentImagePath));
                    newobj.titleText.text = specialPresentInfo.presentTitle;
                    newobj.DescriptionText.text = specialPresentInfo.presentDescription;
                }
            }
        }

        // 実績による解放を枠作って表示
        if (NBPTMainSystem.eventScenarioEnd.clearReadScenarios != null)
        {
            // アイテム欄を表示
            itemSpace.SetActive(true);

            // One row for each read scenario, all with the same icon and texts, since none of them
            // depend on i.
            for (int i = 0; i < NBPTMainSystem.eventScenarioEnd.clearReadScenarios.Length; i++)
            {
                // Present rows are built before this loop, so interactable is still false only
                // when neither a clear present nor a special present exists. In that case the
                // check button replaces the present box button.
                if (!presentBoxButton.interactable)
                {
                    scenarioCheckButton.gameObject.SetActive(true);
                    presentBoxButton.gameObject.SetActive(false);
                }

                newObj = null;
                newObj = Instantiate(thumnailObject,
                    new Vector3(0, 0, 0),
                    transform.rotation) as GameObject;
                newObj.transform.SetParent(content.transform, false);
                newObj.SetActive(true);

                EventRewardItemScript newobj = newObj.GetComponent<EventRewardItemScript>();

                // Indexed by character number minus 1, so numbers 1 to 6 map to these six names.
                // For example, 3 gives "p32_character_icon_3", which has no extension for
                // GetFileNameWithoutExtension to strip.
                string[] characterIconTexts = new string[]{
            "p32_character_icon_1",
            "p32_character_icon_2",
            "p32_character_icon_3",
            "p32_character_icon_4",
            "p32_character_icon_5",
            "p32_character_icon_6"
          };

                Debug.Log("サムネイル = " + characterIconTexts[NBPTMainSystem.GetEventCurrentCharacterNumber() - 1]);

                newobj.SetItemIcon(Path.GetFileNameWithoutExtension(
                    characterIconTexts[NBPTMainSystem.GetEventCurrentCharacterNumber() - 1]));
                // The characters array is indexed by the character number itself, while the icon
                // array above uses the number minus 1.
                newobj.titleText.text
                  = NBPTMainSystem.characterGet.characters[NBPTMainSystem.GetEventCurrentCharacterNumber()].firstName;

                // A space and a fixed suffix are added after the first name, and the description
                // is a fixed sentence.
                newobj.titleText.text += " " + "劇情回看特典";
                newobj.DescriptionText.text = "可以隨時在相冊觀看活動劇情";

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
    }

    /// <summary>
    /// アルバム画面に移動する。
    /// </summary>
    /// <returns>なし</returns>
    public void ChangeSceneScenarioAlbum()
    {
        // The static tab fields are set after the load starts: tab 2 of the first row, and the
        // character number minus 1 in the second.
        changeSceneAsync.LoadSceneAsync("ScenarioAlbum");
        ScenarioAlbunManager.retTab1No = 2;
        ScenarioAlbunManager.retTab2No = NBPTMainSystem.GetEventCurrentCharacterNumber() - 1;
    }
}
