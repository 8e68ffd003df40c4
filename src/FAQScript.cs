/*
 * Fills a fixed set of FAQ heading labels with localized titles on Awake, and shows a popup
 * holding the title and body for one FAQ key. Headings and popup look up text through the same
 * string keys. GetHelpTitle and GetHelpText map those keys to entries of SystemTextManager's faq
 * data, and an unknown key gives an empty string. ShowHelpCanvas sets no text, so the popup shows
 * whatever SetPOPUPHelpText last wrote; it reveals the popup only after one frame of hidden
 * layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FAQScript : MonoBehaviour 
{
	/// <summary>
	/// Heading labels, one per FAQ key; any left unassigned in the scene is skipped by
	/// SetHelpTitle.
	/// </summary>
	public Text whatIsProblemShareHousedHouse;
	public Text aboutTheStory;
	public Text aboutMission;
	public Text aboutMindCheck;
	public Text aboutStressCheck;
	public Text aboutPoints;
	public Text aboutReliability;
	public Text aboutDiamond;
	public Text aboutHeart;
	public Text aboutMindHeartVoice;
	public Text aboutEvents;
	public Text aboutGacha;
	public Text aboutTrade;
	/// <summary>
	/// Popup title and body labels, written only by SetPOPUPHelpText.
	/// </summary>
	public Text popUpTitleText;
	public Text popUpText;
	/// <summary>
	/// Popup root, hidden in Awake; it must carry a CanvasGroup, which ShowHelpCanvasCoroutine uses
	/// to keep it invisible for its first frame.
	/// </summary>
	public GameObject popUpObj;
	public ScrollRect scrollRect;
	/// <summary>
	/// Scrolled popup content; it must have a ContentSizeFitter, which ShowHelpCanvasCoroutine
	/// forces to recompute.
	/// </summary>
	public GameObject content;

	private void Awake()
	{
		// Each key must match a case label in GetHelpTitle exactly; a misspelled key leaves the
		// label empty rather than raising an error.
		SetHelpTitle("whatIsProblemShareHousedHouse", whatIsProblemShareHousedHouse);
		SetHelpTitle("aboutTheStory", aboutTheStory);
		SetHelpTitle("aboutMission", aboutMission);
		SetHelpTitle("aboutMindCheck", aboutMindCheck);
		SetHelpTitle("aboutStressCheck", aboutStressCheck);
		SetHelpTitle("aboutPoints", aboutPoints);
		SetHelpTitle("aboutReliability", aboutReliability);
		SetHelpTitle("aboutDiamond", aboutDiamond);
		SetHelpTitle("aboutHeart", aboutHeart);
		SetHelpTitle("aboutMindHeartVoice", aboutMindHeartVoice);
		SetHelpTitle("aboutEvents", aboutEvents);
		SetHelpTitle("aboutGacha", aboutGacha);
		SetHelpTitle("aboutTrade", aboutTrade);

		// The popup starts hidden so that only ShowHelpCanvas makes it appear.
		popUpObj.SetActive(false);
	}

	private void Start() 
	{
	}

	private void SetHelpTitle(string item, Text text)
	{
		if (text != null) {
			text.text = GetHelpTitle(item);	
		}
	}

	public void SetPOPUPHelpText(string item)
	{
		// Tabs are stripped from both popup strings, e.g. "\tAbout" becomes "About"; heading
		// labels set in Awake keep any tabs.
		popUpTitleText.text = GetHelpTitle(item).Replace("\t", string.Empty);		
		popUpText.text = GetHelpText(item).Replace("\t", string.Empty);
		// Keeps the width but sets the body height to the preferred height of the text just
		// assigned, so the scroll content grows to fit long answers.
		popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
	}


	public void ShowHelpCanvas()
	{
		StartCoroutine(ShowHelpCanvasCoroutine());
	}

	IEnumerator ShowHelpCanvasCoroutine()
	{
		// Input is switched off while the popup is transparent and its layout unsettled, and
		// switched back on at the end of the coroutine.
		NBPTMainSystem.eventSystemObj.SetActive(false);
		// Clamped while the scroll position is forced so the content cannot overshoot; Elastic is
		// restored once the popup is visible.
		scrollRect.movementType = ScrollRect.MovementType.Clamped;
		popUpObj.SetActive(true);
		CanvasGroup popUpCanvasGroup = popUpObj.GetComponent<CanvasGroup>();
		// The popup is active, so layout runs, but at alpha 0 it stays invisible until the scroll
		// position is fixed.
		popUpCanvasGroup.alpha = 0;

		// Waits one frame so the resized body text and the layout rebuild take effect before
		// measuring.
		yield return null;

		content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		// 1 is the top of the scroll range, so every answer opens at its start.
		scrollRect.verticalNormalizedPosition = 1;        
		popUpCanvasGroup.alpha = 1;

		scrollRect.movementType = ScrollRect.MovementType.Elastic;
		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	/// <summary>
	/// Maps one of the 13 FAQ keys to the title of the faq entry of the same name; any other key
	/// returns an empty string. A new key needs a case here, a case in GetHelpText and a field plus
	/// call in Awake.
	/// </summary>
	private string GetHelpTitle(string item)
	{
		switch (item)
		{
		case "whatIsProblemShareHousedHouse":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.whatIsProblemShareHousedHouse);
		case "aboutTheStory":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTheStory);
		case "aboutMission":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMission);
		case "aboutMindCheck":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindCheck);
		case "aboutStressCheck":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutStressCheck);
		case "aboutPoints":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutPoints);
		case "aboutReliability":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutReliability);
		case "aboutDiamond":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutDiamond);
		case "aboutHeart":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutHeart);
		case "aboutMindHeartVoice":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindHeartVoice);
		case "aboutEvents":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutEvents);
		case "aboutGacha":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutGacha);
		case "aboutTrade":
			return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTrade);
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Same keys as GetHelpTitle, but returns the body text of each entry; the two switches must
	/// stay in step or the popup shows a title with an empty body.
	/// </summary>
	private string GetHelpText(string item)
	{
		switch (item)
		{
		case "whatIsProblemShareHousedHouse":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.whatIsProblemShareHousedHouse);
		case "aboutTheStory":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTheStory);
		case "aboutMission":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMission);
		case "aboutMindCheck":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindCheck);
		case "aboutStressCheck":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutStressCheck);
		case "aboutPoints":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutPoints);
		case "aboutReliability":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutReliability);
		case "aboutDiamond":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutDiamond);
		case "aboutHeart":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutHeart);
		case "aboutMindHeartVoice":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindHeartVoice);
		case "aboutEvents":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutEvents);
		case "aboutGacha":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutGacha);
		case "aboutTrade":
			return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTrade);
		default:
			return string.Empty;
		}
	}
}
