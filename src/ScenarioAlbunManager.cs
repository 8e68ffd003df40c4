/*
 * Starts a side story from the album screen and brings the player back to the same tabs
 * afterwards. ReadSideStory runs a coroutine that turns input off and posts the start request. On
 * success, the coroutine stores the button and both tab numbers in static fields, then loads the
 * Main scene. Awake of the next album screen opens the stored tabs and resets them to 0, so a
 * later plain visit opens tab 0.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// シナリオアルバム画面。戻ってきたときは前に開いていたタブ（retTab1No / retTab2No）を開く。
/// </summary>
public class ScenarioAlbunManager : MonoBehaviour
{
    /// <summary>
    /// 次にこの画面を開いたときのタブ。Awake で使ったら 0 に戻す。
    /// </summary>
    public static int retTab1No = 0;
    public static int retTab2No = 0;

    /// <summary>
    /// 読みに行ったサイドストーリーのボタン。読み終えて戻ったとき Stopover が既読にする。
    /// </summary>
    public static ScenarioAlbumButton scenarioAlbumButton_ret;

    // タブコントロール
    public TabManager TAB1;
    public TabManager TAB2;

    public ChangeSceneAsync changeSceneAsync;

    private void Awake()
    {
        TAB1.ChangeTab(retTab1No);
        if (TAB2 != null)
        {
            TAB2.ChangeTab(retTab2No);
        }
        retTab1No = 0;
        retTab2No = 0;
    }

    /// <summary>
    /// サイドストーリーを読むボタン押下
    /// </summary>
    public void ReadSideStory(ScenarioAlbumButton button)
    {
        StartCoroutine(SideStoryScenarioStart(button));
    }

    private IEnumerator SideStoryScenarioStart(ScenarioAlbumButton button)
    {
        // Input stays off while the request runs; it comes back only when the request fails.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("sideStoryID", button.sideStoryID);
        // Sends the part of the language string after its first '_', so "a_b" sends "b"; the
        // string must contain '_'.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        IEnumerator ie = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
        yield return StartCoroutine(ie);

        // The request coroutine's last yielded value is its result, cast to bool.
        if (!(bool)ie.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.isSideStoryPlay = true;
        scenarioAlbumButton_ret = button;
        // 戻ってきたら今のタブを開く
        retTab1No = TAB1.tabNo;
        retTab2No = TAB2 != null ? TAB2.tabNo : 0;
        ADVManager.returnScene = "ScenarioAlbum";
        changeSceneAsync.LoadSceneAsync("Main");
    }
}
