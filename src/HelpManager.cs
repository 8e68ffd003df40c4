/*
 * Shows localized help text. On Awake it writes each help section's title into its label, lays out
 * the inquiry popup at its top and hides both popups. SetPOPUPHelpText fills the popup with one
 * section's title and body, using the same key strings as the labels, and sizes the body to fit.
 * ShowHelpCanvas opens the help popup through a coroutine that blocks input and keeps the popup
 * invisible for one frame while layout settles, then refits the content, scrolls to the top and
 * restores visibility and input. GetHelpTitle and GetHelpText map each key to the same help entry,
 * one reading its title and the other its text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ヘルプ管理クラス
public class HelpManager : MonoBehaviour
{
    /// <summary>
    /// Section title labels. Awake fills each one under the key that matches its field name, and
    /// skips any label left unassigned.
    /// </summary>
    public Text story;
    public Text storyGauge;
    public Text affection;
    public Text gem;
    public Text useOfMaterials;
    public Text dataTransfer;
    public Text compatibleTerminal;
    public Text inquire;
    public Text privacyPolicy;
    public Text termsOfService;
    public Text notationBasedOnFundSettlementLaw;
    public Text displayBasedOnSpecifiedCommercialTransactionsLaw;
    public Text credit;

    /// <summary>
    /// Title and body of the shared popup, both written by SetPOPUPHelpText.
    /// </summary>
    public Text popUpTitleText;
    public Text popUpText;
    /// <summary>
    /// Hidden in Awake and made visible only through ShowHelpCanvasCoroutine.
    /// </summary>
    public GameObject popUpObj;

    /// <summary>
    /// Its movement type is Clamped while the popup is laid out and goes back to Elastic
    /// afterwards.
    /// </summary>
    public ScrollRect helpCanvasScrollRect;
    public GameObject helpCanvasContent;

    //お問い合わせのヘルプに関して
    public GameObject popUpObj_toiawase;
    /// <summary>
    /// Scroll view of the inquiry popup. It is reset to the top each time it is laid out, both in
    /// Awake and in ShowToiawase.
    /// </summary>
    public ScrollRect toiawaseScrollRect;
    public ContentSizeFitter toiawaseContentSizeFitter;

    // Use this for initialization
    private void Awake()
    {
        //ヘルプ画面の各タイトル設定処理
        SetHelpTitle("story", story);
        SetHelpTitle("storyGauge", storyGauge);
        SetHelpTitle("affection", affection);
        SetHelpTitle("gem", gem);
        SetHelpTitle("useOfMaterials", useOfMaterials);
        SetHelpTitle("dataTransfer", dataTransfer);
        SetHelpTitle("compatibleTerminal", compatibleTerminal);
        SetHelpTitle("inquire", inquire);
        SetHelpTitle("privacyPolicy", privacyPolicy);
        SetHelpTitle("termsOfService", termsOfService);
        SetHelpTitle("notationBasedOnFundSettlementLaw", notationBasedOnFundSettlementLaw);
        SetHelpTitle("displayBasedOnSpecifiedCommercialTransactionsLaw", displayBasedOnSpecifiedCommercialTransactionsLaw);
        SetHelpTitle("credit", credit);

        // The layout is fitted and scrolled to the top (1 is the top edge) before the popup is
        // hidden, so the popup is already arranged when it is first shown.
        toiawaseContentSizeFitter.SetLayoutVertical();
        toiawaseScrollRect.verticalNormalizedPosition = 1;
        popUpObj_toiawase.SetActive(false);

        popUpObj.SetActive(false);
    }

    // Use this for initialization
    private void Start()
    {
    }

    public void ShowToiawase()
    {
        // Repeats the refit and scroll-to-top from Awake, so every opening starts at the top of
        // the inquiry text.
        toiawaseContentSizeFitter.SetLayoutVertical();
        toiawaseScrollRect.verticalNormalizedPosition = 1;
        popUpObj_toiawase.SetActive(true);
    }

    // ヘルプ項目のタイトルを設定
    private void SetHelpTitle(string item, Text text)
    {
        // A label left unassigned in the inspector is skipped instead of throwing.
        if (text != null)
        {
            text.text = GetHelpTitle(item);
        }
    }

    // ヘルプ項目のタイトルと説明文を設定
    public void SetPOPUPHelpText(string item)
    {
        // Tab characters are removed from both title and body. An unknown key gives empty strings,
        // which leaves the popup blank.
        popUpTitleText.text = GetHelpTitle(item).Replace("\t", string.Empty);
        popUpText.text = GetHelpText(item).Replace("\t", string.Empty);
        // Keeps the body's width and sets its height to preferredHeight. That height is measured
        // from the text just assigned, so this line must come after the assignment.
        popUpText.GetComponent<RectTransform>().sizeDelta = new Vector2(popUpText.GetComponent<RectTransform>().sizeDelta.x, popUpText.preferredHeight);
    }

    // ヘルプ画面のUI再設定
    public void ShowHelpCanvas()
    {
        StartCoroutine(ShowHelpCanvasCoroutine());
    }
    IEnumerator ShowHelpCanvasCoroutine()
    {
        // Input is switched off during the one-frame wait and switched back on at the end of the
        // coroutine.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Clamped;
        popUpObj.SetActive(true);
        CanvasGroup canvasGroup = popUpObj.GetComponent<CanvasGroup>();
        // The popup is active but fully transparent, so the frame before the content is refitted
        // is never seen.
        canvasGroup.alpha = 0.0f;

        // 自動サイズ調整を行うまでに１フレーム待機
        yield return null;

        // Fitting comes before the scroll position is set, so the position applies to the refitted
        // height.
        helpCanvasContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        helpCanvasScrollRect.verticalNormalizedPosition = 1;

        canvasGroup.alpha = 1.0f;

        // Elastic movement returns only after the jump to the top, so that jump happens under
        // Clamped movement.
        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    // ヘルプ項目のタイトルを取得
    private string GetHelpTitle(string item)
    {
        // A null key falls through to the empty string, and so does any key not listed below.
        if (item != null)
        {
            switch (item)
            {
                case "story":
                    // Each case passes its entry to the title getter, and GetHelpText passes the
                    // same entries to the text getter. A new key therefore needs a matching case
                    // there and a label set in Awake.
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.story);
                case "storyGauge":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.storyGauge);
                case "affection":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.affection);
                case "gem":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.gem);
                case "useOfMaterials":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.useOfMaterials);
                case "dataTransfer":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.dataTransfer);
                case "compatibleTerminal":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.compatibleTerminal);
                case "inquire":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.inquire);
                case "privacyPolicy":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.privacyPolicy);
                case "termsOfService":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.termsOfService);
                case "notationBasedOnFundSettlementLaw":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.notationBasedOnFundSettlementLaw);
                case "displayBasedOnSpecifiedCommercialTransactionsLaw":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.displayBasedOnSpecifiedCommercialTransactionsLaw);
                case "credit":
                    return SystemTextManager.GetSystemTitleAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.credit);
            }
        }

        return string.Empty;
    }

    // ヘルプ項目の説明文を取得
    private string GetHelpText(string item)
    {
        // Mirrors GetHelpTitle key for key but reads the body text instead of the title. A null or
        // unlisted key gives an empty string.
        if (item != null)
        {
            switch (item)
            {
                case "story":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.story);
                case "storyGauge":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.storyGauge);
                case "affection":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.affection);
                case "gem":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.gem);
                case "useOfMaterials":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.useOfMaterials);
                case "dataTransfer":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.dataTransfer);
                case "compatibleTerminal":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.compatibleTerminal);
                case "inquire":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.inquire);
                case "privacyPolicy":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.privacyPolicy);
                case "termsOfService":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.termsOfService);
                case "notationBasedOnFundSettlementLaw":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.notationBasedOnFundSettlementLaw);
                case "displayBasedOnSpecifiedCommercialTransactionsLaw":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.displayBasedOnSpecifiedCommercialTransactionsLaw);
                case "credit":
                    return SystemTextManager.GetSystemTextAutoLanguageSelect(
                        SystemTextManager.systemTextJson.help.credit);
            }
        }

        return string.Empty;
    }
}
