/*
 * Drives the event FAQ screen. Awake fills five title labels through GetHelpTitle and hides the
 * popup. A button calls SetPOPUPHelpText with one of the same five keys to fill the popup's title
 * and body, then calls ShowHelpCanvas to reveal it. The reveal shows the popup fully transparent,
 * waits one frame for layout, scrolls to the top, makes it visible and turns input back on. A key
 * outside the five gives empty strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// イベントFAQ画面を制御するクラス
/// </summary>
public class EventFAQ : MonoBehaviour
{
    /// <summary>イベントとは?の文言</summary>
    public Text whatIsAnEvent;

    /// <summary>ダイヤの消費に関して の文言</summary>
    public Text aboutConsumptionOfDiamonds;

    /// <summary>ミッションに関して の文言</summary>
    public Text aboutMission;

    /// <summary>イベントポイントに関して の文言</summary>
    public Text aboutEventPoint;

    /// <summary>イベントの特典に関して の文言</summary>
    public Text aboutTheEventBenefit;

    /// <summary> ポップアップ タイトルテキスト</summary>
    public Text popUpTitleText;

    /// <summary> ポップアップ テキスト</summary>
    public Text popUpText;

    /// <summary> ポップアップ オブジェクト</summary>
    public GameObject popUpObj;

    /// <summary>スクロールを制御するスクリプト</summary>
    public ScrollRect scrollRect;

    /// <summary>コンテンツ</summary>
    public GameObject content;


    /// <summary> 初期化処理 </summary>
    void Awake()
    {
        // Each key must match a case label in GetHelpTitle and GetHelpText exactly, or the label
        // is set to an empty string.
        SetHelpTitle("whatIsAnEvent", whatIsAnEvent);
        SetHelpTitle("aboutConsumptionOfDiamonds", aboutConsumptionOfDiamonds);
        SetHelpTitle("aboutMission", aboutMission);
        SetHelpTitle("aboutEventPoint", aboutEventPoint);
        SetHelpTitle("aboutTheEventBenefit", aboutTheEventBenefit);

        // Hidden until ShowHelpCanvas turns it on.
        popUpObj.SetActive(false);
    }

    /// <summary> 開始時に呼ばれる </summary>
    void Start()
    {
    }

    /// <summary>
    /// 引数 item と合致するジャンル名の FAQ タイトルを設定
    /// </summary>
    /// <param name="item">FAQタイトルジャンル名</param>
    /// <param name="text">FAQのタイトルを表示するテキスト</param>
    private void SetHelpTitle(string item, Text text)
    {
        // A label left unassigned in the scene is skipped.
        if (text != null)
        {
            text.text = GetHelpTitle(item);
        }
    }

    /// <summary>
    /// 引数 item と合致するジャンル名の FAQ 項目を POPUP に表示
    /// </summary>
    /// <param name="item">FAQ項目ジャンル名</param>
    public void SetPOPUPHelpText(string item)
    {
        // Tabs are stripped from both strings before they are shown.
        popUpTitleText.text = GetHelpTitle(item).Replace("\t", string.Empty);
        popUpText.text = GetHelpText(item).Replace("\t", string.Empty);

        // The width stays the same and the height becomes the text's preferred height, so the
        // scroll content can size itself to the whole body.
        popUpText.rectTransform.sizeDelta
          = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
    }

    /// <summary>
    /// ヘルプを表示する
    /// </summary>
    /// <returns>なし</returns>
    public void ShowHelpCanvas()
    {
        StartCoroutine(ShowHelpCanvasCoroutine());
    }

    /// <summary>
    /// ヘルプを表示するコルーチン
    /// </summary>
    /// <returns>なし</returns>
    private IEnumerator ShowHelpCanvasCoroutine()
    {
        // 親オブジェクトを無効にして全タッチを受け付けないようにする
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Clamped while the position is reset, so it cannot overshoot the bounds. Elastic comes
        // back once the popup is visible.
        scrollRect.movementType = ScrollRect.MovementType.Clamped;

        popUpObj.SetActive(true);
        // The popup must have a CanvasGroup. Alpha 0 hides it during the frame its layout needs.
        var cg = popUpObj.GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;

        // Waits one frame so the new text and its size are applied before the content is fitted.
        yield return null;

        //コンテンツを調整
        content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        //レイアウトを再構築しないとスクロール制の場合位置がずれているので
        scrollRect.verticalNormalizedPosition = 1.0f;

        // Shown only after the layout is fitted and the scroll is at the top.
        cg.alpha = 1.0f;

        scrollRect.movementType = ScrollRect.MovementType.Elastic;

        // 親オブジェクトを有効にして全タッチを受け付けるようにする
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Maps a key to its eventfaq entry and returns that entry's title in the current language.
    /// GetHelpText uses the same entries for the body.
    /// </summary>
    private string GetHelpTitle(string item)
    {
        switch (item)
        {
            case "whatIsAnEvent":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.whatIsAnEvent);
            case "aboutConsumptionOfDiamonds":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutConsumptionOfDiamonds);
            case "aboutMission":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutMission);
            case "aboutEventPoint":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutEventPoint);
            case "aboutTheEventBenefit":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutTheEventBenefit);
            default:
                break;
        }

        // Unknown keys fall through to here.
        return string.Empty;
    }

    /// <summary>
    /// Same five keys as GetHelpTitle, but asks for the body text instead of the title.
    /// </summary>
    private string GetHelpText(string item)
    {
        switch (item)
        {
            case "whatIsAnEvent":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.whatIsAnEvent);
            case "aboutConsumptionOfDiamonds":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutConsumptionOfDiamonds);
            case "aboutMission":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutMission);
            case "aboutEventPoint":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutEventPoint);
            case "aboutTheEventBenefit":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(
                    SystemTextManager.systemTextJson.eventfaq.aboutTheEventBenefit);
            default:
                break;
        }

        // Unknown keys give an empty body.
        return string.Empty;
    }
}
