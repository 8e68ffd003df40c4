/*
 * Keeps the header's page-name area in step with the active scene and slowly scrolls its
 * description text. Awake subscribes OnSceneLoaded to scene loads and OnDestroy removes it. On
 * each load, CheckPageNameUIShow first picks the header layout. Unless the scene is MyPage,
 * CheckPageNameShow then turns on the banner object for that scene, turns every other one off and
 * sets the description. SetPageDescription and Update share countf: setting a description resets
 * it, and every frame Update walks the scroll position down from it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HeaderPagenameManager : MonoBehaviour
{
	public GameObject statusUI;
	public GameObject pageNameUI;
	public GameObject pagenameOnlyUI;

	public Text pageDescription;

	public ScrollRect scrollRect;
	public ContentSizeFitter contentSizeFitter;
	
	public GameObject changename;
	public GameObject characterintro;
	public GameObject chat;
	public GameObject datetransfer;
	public GameObject _event;
	public GameObject free;
	public GameObject gacha;
	public GameObject help;
	public GameObject imagealbum;
	public GameObject menu;
	public GameObject mydate;
	public GameObject recommended;
	public GameObject scenarioalbum;
	public GameObject selectchara;
	public GameObject shop;
	public GameObject story;
	public GameObject storyselectend;
	public GameObject languageselect;
	public GameObject mission;
	public GameObject item;
	public GameObject eventlist;
	public GameObject trade;
	public GameObject mindcheck;
	public GameObject checklist;
	public GameObject stresscheck;
	public GameObject checkresult;
	public GameObject birthday;
	public GameObject itembox;
	public GameObject voicealbum;
	public GameObject faq;
	public GameObject storymissionaffection;
	public GameObject osusume;

	public GameObject eventfaq;

	public GameObject eventendselect;

	private string sceneName;

	private float countf;

	void Awake ()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
		sceneName = SceneManager.GetActiveScene ().name;
	}

	void OnDestroy ()
	{
		// Removing the handler here stops the static sceneLoaded event from calling into this
		// object after it is destroyed.
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void Update ()
	{
		// countf starts at 0, so before any description is set the first cycle opens with the
		// hold-at-bottom phase.
		countf -= 0.01f;

		// Only this band moves the view: countf from 1 to 0 maps straight onto
		// verticalNormalizedPosition, so countf 0.5 puts the view halfway. Outside it the position
		// is not written, so it holds where it was; the whole cycle is counted in frames, not
		// time.
		if (countf >= 0 && countf <= 1)
		{
			scrollRect.verticalNormalizedPosition = countf;
		}

		// Reached about 100 frames after countf passes 0. Restarting at 2 rather than 1 gives
		// roughly 100 frames at the top before scrolling resumes, about 300 frames per cycle.
		if (countf < -1)
		{
			countf = 2;

			scrollRect.verticalNormalizedPosition = 1;
		}
	}
	
	/// <summary>
	/// For MyPage, CheckPageNameUIShow returns false, so the per-page banner objects keep whatever
	/// state the previous scene left them in.
	/// </summary>
	void OnSceneLoaded (Scene scene, LoadSceneMode sceneMode)
	{
		if (CheckPageNameUIShow (scene.name))
		{
			CheckPageNameShow (scene.name);
		}
	}

	/// <summary>
	/// Returns whether the per-page banner should be updated. MyPage switches to the status-only
	/// layout and stops there; every other scene turns pageNameUI on.
	/// </summary>
	bool CheckPageNameUIShow (string targetName)
	{
		switch (targetName)
		{
			case "MyPage":
				statusUI.SetActive (true);
				pagenameOnlyUI.SetActive (false);
				pageNameUI.SetActive (false);
				return false;
		}

		pageNameUI.SetActive (true);
		return true;
	}

	/// <summary>
	/// Each block below sets its object active only on a name match and inactive otherwise, so
	/// every banner object is written on each call, and an unlisted scene name leaves all of them
	/// off. Blocks that do not call SetPageDescription leave the previous description text and
	/// scroll state in place.
	/// </summary>
	void CheckPageNameShow (string targetName)
	{
		// The default layout is status bar plus page name. The null check on statusUI also skips
		// pagenameOnlyUI, so both are left untouched when statusUI is unset.
		if (statusUI != null)
		{
			statusUI.SetActive (true);
			pagenameOnlyUI.SetActive (false);
		}

		//「名前の変更」ページ
		if (targetName == "ChangeName")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect (SystemTextManager.systemTextJson.etc.pleaseChooseTheNameYouWantToCallInTheStory));
			changename.SetActive (true);
		}
		else
		{
			changename.SetActive (false);
		}
		
		//「キャラクター紹介」ページ
		if (targetName == "CharacterIntroduction")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAnExplanationOfCharactersThatAppear));
			characterintro.SetActive (true);
		}
		else
		{
			characterintro.SetActive (false);
		}

		//「チャット」ページ
		if (targetName == "CHAT")
		{
			// An empty string still resets the scroll cycle through SetPageDescription, unlike the
			// pages further down that skip the call.
			SetPageDescription (string.Empty);
			chat.SetActive (true);
		}
		else
		{
			chat.SetActive (false);
		}

		//「日付引継」ページ
		if (targetName == "DateTransfer")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanTakeOverGameDataToANewTerminal));
			datetransfer.SetActive (true);

			// DateTransfer, Help, MyDate, FAQ and EventFAQ swap in the page-name-only layout,
			// overriding what the opening block and CheckPageNameUIShow set.
			if (statusUI != null)
			{
				statusUI.SetActive (false);
				pageNameUI.SetActive (false);
				pagenameOnlyUI.SetActive (true);
			}
		}
		else
		{
			datetransfer.SetActive (false);
		}
		
		//「イベント」ページ
		if (targetName == "Event")
		{
			SetPageDescription (string.Empty);
			eventlist.SetActive (true);
		}
		else
		{
			eventlist.SetActive (false);
		}
		
		//「FREE」ページ
		if (targetName == "FREE")
		{
			SetPageDescription (string.Empty);
			free.SetActive (true);
		}
		else
		{
			free.SetActive (false);
		}
		
		//「ガチャ」ページ
		if (targetName == "Gacha")
		{
			SetPageDescription (string.Empty);
			gacha.SetActive (true);
		}
		else
		{
			gacha.SetActive (false);
		}

		//「ヘルプ」ページ
		if (targetName == "Help")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.tapToReadTheDetailedDescriptionOfEachFunction));
			help.SetActive (true);

			if (statusUI != null)
			{
				statusUI.SetActive (false);
				pageNameUI.SetActive (false);
				pagenameOnlyUI.SetActive (true);
			}
		}
		else
		{
			help.SetActive (false);
		}
		
		//「画像アルバム」ページ
		if (targetName == "ImageAlbum")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime));
			imagealbum.SetActive (true);
		}
		else
		{
			imagealbum.SetActive (false);
		}
		
		//「メニュー」ページ
		if (targetName == "Menu")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAMenuListTapToPage));
			menu.SetActive (true);
		}
		else
		{
			menu.SetActive (false);
		}
		
		//「MyDate」ページ
		if (targetName == "MyDate")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsProgressOfTheCurrentGame));
			mydate.SetActive (true);

			if (statusUI != null)
			{
				statusUI.SetActive (false);
				pageNameUI.SetActive (false);
				pagenameOnlyUI.SetActive (true);
			}
		}
		else
		{
			mydate.SetActive (false);
		}

		//「情報管理チェック」ページ
		if (targetName == "MiniGame" || targetName == "MiniGameMain")
		{
			// Two scene names share the mindcheck banner; Story and StorySelectRoute likewise
			// share story below.
			SetPageDescription (string.Empty);
			mindcheck.SetActive (true);
		}
		else
		{
			mindcheck.SetActive (false);
		}

		//「おすすめ」ページ
		if (targetName == "Recommended")
		{
			SetPageDescription (string.Empty);
			recommended.SetActive (true);
		}
		else
		{
			recommended.SetActive (false);
		}
		
		//「シナリオアルバム」ページ
		if (targetName == "ScenarioAlbum")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike));
			scenarioalbum.SetActive (true);
		}
		else
		{
			scenarioalbum.SetActive (false);
		}

		//「キャラクター選択」ページ
		if (targetName == "SelectCharacter")
		{
			SetPageDescription (string.Empty);
			selectchara.SetActive (true);
		}
		else
		{
			selectchara.SetActive (false);
		}
		
		//「ショップ」ページ
		if (targetName == "Shop")
		{
			SetPageDescription (string.Empty);
			shop.SetActive (true);
		}
		else
		{
			shop.SetActive (false);
		}
		
		//「ストーリー」ページ
		if (targetName == "Story" || targetName == "StorySelectRoute")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
			story.SetActive (true);
		}
		else
		{
			story.SetActive (false);
		}
		
		//「ストーリー」ページ
		if (targetName == "StorySelectEnd")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
			storyselectend.SetActive (true);
		}
		else
		{
			storyselectend.SetActive (false);
		}
		
		//「言語選択」ページ
		if (targetName == "LanguageSelect")
		{
			SetPageDescription (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained));
			languageselect.SetActive (true);
		}
		else
		{
			languageselect.SetActive (false);
		}
		
		// 誕生日設定
		if (targetName == "BirthDayRegist")
		{
			birthday.SetActive (true);
		}
		else
		{
			birthday.SetActive (false);
		}
		
		//「アイテム」ページ
		if (targetName == "Item")
		{
			itembox.SetActive (true);
		}
		else
		{
			itembox.SetActive (false);
		}
		
		//「ストレスチェック」ページ
		if (targetName == "StressCheckTop")
		{
			checklist.SetActive (true);
		}
		else
		{
			checklist.SetActive (false);
		}
		
		//「ストレスチェック」ページ
		if (targetName == "StressCheckMain")
		{
			stresscheck.SetActive (true);
		}
		else
		{
			stresscheck.SetActive (false);
		}

		//「ストレスチェック」ページ
		if (targetName == "StressCheckResult")
		{
			checkresult.SetActive (true);
		}
		else
		{
			checkresult.SetActive (false);
		}

		//「トレード」ページ
		if (targetName == "Trade")
		{
			trade.SetActive (true);
		}
		else
		{
			trade.SetActive (false);
		}
		
		//「ボイスアルバム」ページ
		if (targetName == "VoiceAlbum")
		{
			voicealbum.SetActive (true);
		}
		else
		{
			voicealbum.SetActive (false);
		}
		
		//「FAQ」ページ
		if (targetName == "FAQ")
		{
			faq.SetActive (true);

			if (statusUI != null)
			{
				statusUI.SetActive (false);
				pageNameUI.SetActive (false);
				pagenameOnlyUI.SetActive (true);
			}
		}
		else
		{
			faq.SetActive (false);
		}
		
		//「次回予告」ページ
		if (targetName == "StoryMissionAffection")
		{
			storymissionaffection.SetActive (true);
		}
		else
		{
			storymissionaffection.SetActive (false);
		}
		
		//「ストーリーミッション」ページ
		if (targetName == "StoryMission")
		{
			mission.SetActive (true);
		}
		else
		{
			mission.SetActive (false);
		}
		
		//「おすすめゲーム一覧」ページ
		if (targetName == "OsusumeGame")
		{
			osusume.SetActive (true);
		}
		else
		{
			osusume.SetActive (false);
		}
		
		//イベント
		//「FAQ」ページ
		if (targetName == "EventFAQ")
		{
			eventfaq.SetActive (true);

			if (statusUI != null)
			{
				statusUI.SetActive (false);
				pageNameUI.SetActive (false);
				pagenameOnlyUI.SetActive (true);
			}
		}
		else
		{
			eventfaq.SetActive (false);
		}
		
		//「EventEndRoute
		if (targetName == "EventEndRoute")
		{
			eventendselect.SetActive (true);
		}
		else
		{
			eventendselect.SetActive (false);
		}
	}

	/// <summary>
	/// It is public, so other code can replace the text after a scene load; each call restarts the
	/// auto-scroll cycle from the top.
	/// </summary>
	public void SetPageDescription (string text)
	{
		pageDescription.text = text;

		// The text rect's height is set to the preferred height of the new wrapped text, so the
		// scrolled content matches it; otherwise the rect would keep the previous text's height.
		pageDescription.rectTransform.sizeDelta = new Vector2 (pageDescription.rectTransform.sizeDelta.x, pageDescription.preferredHeight);

		// Forces the fitter to recompute now rather than at the next layout pass, so the top
		// position set below applies to the resized content.
		contentSizeFitter.SetLayoutVertical ();

		scrollRect.verticalNormalizedPosition = 1;
		
		// A value of 2 starts the Update cycle with about 100 frames held at the top before
		// scrolling.
		countf = 2;
	}
}
