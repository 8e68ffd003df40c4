/*
 * Holds the game's localized system texts, loaded from the Json/SystemText resource into the
 * static systemTextJson, and hands them out per language. InitSystemText parses the JSON with
 * LitJson into the nested SystemTextJson tree, whose groups map each key to a SystemLanguage entry
 * of en, fr, de and ja title/text pairs. The static getters pick one language entry, either from
 * Config.GetLanguage or from an explicit code, and strip its tab characters; TextReplace then
 * fills placeholders in a result. As a component, Awake writes the terms-of-service text into
 * targetText and resizes it, which needs InitSystemText to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SystemTextManager : MonoBehaviour {

/// <summary>
/// Root of the parsed JSON. JsonMapper fills fields by name, so renaming a field here means the
/// matching key in the resource must change too.
/// </summary>
[System.Serializable]
public class SystemTextJson{

    public SystemTextManager.SystemTextItem_Help help;
    public SystemTextManager.SystemTextItem_FAQ faq;
    public SystemTextManager.SystemTextItem_EventFAQ eventfaq;
    public SystemTextManager.SystemTextItem_ETC etc;

}

/// <summary>
/// Miscellaneous UI messages; each field is one key that callers pass to the language getters
/// below.
/// </summary>
[System.Serializable]
public class SystemTextItem_ETC{

    public SystemTextManager.SystemLanguage      appName;
    public SystemTextManager.SystemLanguage      mailerRequestTitle;
    public SystemTextManager.SystemLanguage      mailerRequestCAUTION;
    public SystemTextManager.SystemLanguage      startLanguageSelect;
    public SystemTextManager.SystemLanguage      dontDisplay;
    public SystemTextManager.SystemLanguage      useYourGems;
    public SystemTextManager.SystemLanguage      possessionDiamond;
    public SystemTextManager.SystemLanguage      LetsPurchaseGems;
    public SystemTextManager.SystemLanguage      diaPurchaseText1;
    public SystemTextManager.SystemLanguage      diaPurchaseText2;
    public SystemTextManager.SystemLanguage      yourChoiceIncreased;
    public SystemTextManager.SystemLanguage      before;
    public SystemTextManager.SystemLanguage      now;
    public SystemTextManager.SystemLanguage      useYourGemsToEarnTheTrust;
    public SystemTextManager.SystemLanguage      buyGemsToEarnTheTrust;
    public SystemTextManager.SystemLanguage      useYourGemsToEarnTheAffection;
    public SystemTextManager.SystemLanguage      buyGemsToEarnTheAffection;
    public SystemTextManager.SystemLanguage      youCanDoItAsManyTimesAsYouLike;
    public SystemTextManager.SystemLanguage      thereIsCharacterNameLimit;
    public SystemTextManager.SystemLanguage      informationWillNotBeShared;
    public SystemTextManager.SystemLanguage      letsCreateTheNecessaryCodeForDateTakeover;
    public SystemTextManager.SystemLanguage      enterThePassword;
    public SystemTextManager.SystemLanguage      passwordSetAtCodeCreation;
    public SystemTextManager.SystemLanguage      pleaseInputUsingHalfWidthEnglishNumbersAndLetters;
    public SystemTextManager.SystemLanguage      pleaseInputPassword;
    public SystemTextManager.SystemLanguage      afterInputTheCodeIsCreatedAutomatically;
    public SystemTextManager.SystemLanguage      retypePassword;
    public SystemTextManager.SystemLanguage      pleaseSaveCarefullyWithScreenshotsAndMemosEtc;
    public SystemTextManager.SystemLanguage      ifYouTakeoverBetweenDifferentOSs;
    public SystemTextManager.SystemLanguage      whenTrasrferOfTheAbovePattern;
    public SystemTextManager.SystemLanguage      afterDownloadingTheGameOnTheDestinationTerminal;
    public SystemTextManager.SystemLanguage      enterYourDataTransferIDAndPassword;
    public SystemTextManager.SystemLanguage      currentPlayDataWillBeDeleted;
    public SystemTextManager.SystemLanguage      notes;
    public SystemTextManager.SystemLanguage      iDAndPASSAreWrong;
    public SystemTextManager.SystemLanguage      displayHistoryFor14Days;
    public SystemTextManager.SystemLanguage      youHaveUsedGemsToReplenish;
    public SystemTextManager.SystemLanguage      thereAreNoUnreceivedItems;
    public SystemTextManager.SystemLanguage      deletingTheCachedData;
    public SystemTextManager.SystemLanguage      nameChangeCompleted;
    public SystemTextManager.SystemLanguage      couldNotConnectToTheNetworkDoYouWantToReconnect;
    public SystemTextManager.SystemLanguage      timeIsOutOfOrder;
    public SystemTextManager.SystemLanguage      inPreparationPleaseTryAgainAfterAWhile;
    public SystemTextManager.SystemLanguage      skippingIsPossibleAfterTheNextTime;
    public SystemTextManager.SystemLanguage      timeSettingErrorPleaseRestartTheApplication;
    public SystemTextManager.SystemLanguage      networkConnectionIsRequiredForGameProgress;
    public SystemTextManager.SystemLanguage      pleaseInputUsingMoreThan8CharactersButLessThan12;
    public SystemTextManager.SystemLanguage      pleaseEnterTheSamePasswordInTheTwoFields;
    public SystemTextManager.SystemLanguage      youCanTakeOverAgainAfterHoursSinceTheLastTakeover;
    public SystemTextManager.SystemLanguage      purchaseIsCompletedTheItemHasArrivedAtTheMailBox;
    public SystemTextManager.SystemLanguage      doYouIncreaseYourAffectionWithGems;
    public SystemTextManager.SystemLanguage      theAffectionIncreased;
    public SystemTextManager.SystemLanguage      copyCompletedOnClipboard;
    public SystemTextManager.SystemLanguage      pleaseUseThisCodeOnADifferentTerminal;
    public SystemTextManager.SystemLanguage      youCanNotLogInBecauseItIsAHandedOverAccount;
    public SystemTextManager.SystemLanguage      itIsADifferentPasswordPleaseEnterTheCorrectPassword;
    public SystemTextManager.SystemLanguage      theAppHasANewVersion;
    public SystemTextManager.SystemLanguage      connecting;
    public SystemTextManager.SystemLanguage      errorOrCanceled;
    public SystemTextManager.SystemLanguage      theStoryGreetedTheEnding;
    public SystemTextManager.SystemLanguage      whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset;
    public SystemTextManager.SystemLanguage      itIsAMenuListTapToPage;
    public SystemTextManager.SystemLanguage      itIsProgressOfTheCurrentGame;
    public SystemTextManager.SystemLanguage      pleaseChooseTheNameYouWantToCallInTheStory;
    public SystemTextManager.SystemLanguage      youCanTakeOverGameDataToANewTerminal;
    public SystemTextManager.SystemLanguage      itIsAnExplanationOfCharactersThatAppear;
    public SystemTextManager.SystemLanguage      youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike;
    public SystemTextManager.SystemLanguage      youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime;
    public SystemTextManager.SystemLanguage      tapToReadTheDetailedDescriptionOfEachFunction;
    public SystemTextManager.SystemLanguage      pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed;
    public SystemTextManager.SystemLanguage      youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained;
    public SystemTextManager.SystemLanguage      couldNotInitializeStoreInformation;
    public SystemTextManager.SystemLanguage      theMissonPointIncreased;
    public SystemTextManager.SystemLanguage      doYouIncreaseYourMissionPointWithGems;
}

/// <summary>
/// Event FAQ entries. Its aboutMission is a separate key from the one in SystemTextItem_FAQ because
/// the two live in different groups.
/// </summary>
[System.Serializable]
public class SystemTextItem_EventFAQ{

    public SystemTextManager.SystemLanguage whatIsAnEvent;
    public SystemTextManager.SystemLanguage aboutConsumptionOfDiamonds;
    public SystemTextManager.SystemLanguage aboutMission;
    public SystemTextManager.SystemLanguage aboutEventPoint;
    public SystemTextManager.SystemLanguage aboutTheEventBenefit;

}

[System.Serializable]
public class SystemTextItem_FAQ{

    public SystemTextManager.SystemLanguage whatIsProblemShareHousedHouse;
    public SystemTextManager.SystemLanguage aboutTheStory;
    public SystemTextManager.SystemLanguage aboutMission;
    public SystemTextManager.SystemLanguage aboutMindCheck;
    public SystemTextManager.SystemLanguage aboutStressCheck;
    public SystemTextManager.SystemLanguage aboutPoints;
    public SystemTextManager.SystemLanguage aboutReliability;
    public SystemTextManager.SystemLanguage aboutDiamond;
    public SystemTextManager.SystemLanguage aboutHeart;
    public SystemTextManager.SystemLanguage aboutMindHeartVoice;
    public SystemTextManager.SystemLanguage aboutEvents;
    public SystemTextManager.SystemLanguage aboutGacha;
    public SystemTextManager.SystemLanguage aboutTrade;

}

/// <summary>
/// Help entries. Some keys have an _ios counterpart next to them; in this file only termsOfService
/// is read, by Awake.
/// </summary>
[System.Serializable]
public class SystemTextItem_Help{

    public SystemTextManager.SystemLanguage story;
    public SystemTextManager.SystemLanguage storyGauge;
    public SystemTextManager.SystemLanguage affection;
    public SystemTextManager.SystemLanguage gem;
    public SystemTextManager.SystemLanguage useOfMaterials;
    public SystemTextManager.SystemLanguage dataTransfer;
    public SystemTextManager.SystemLanguage compatibleTerminal;
    public SystemTextManager.SystemLanguage compatibleTerminal_ios;
    public SystemTextManager.SystemLanguage inquire;
    public SystemTextManager.SystemLanguage privacyPolicy;
    public SystemTextManager.SystemLanguage termsOfService;
    public SystemTextManager.SystemLanguage notationBasedOnFundSettlementLaw;
    public SystemTextManager.SystemLanguage displayBasedOnSpecifiedCommercialTransactionsLaw;
    public SystemTextManager.SystemLanguage displayBasedOnSpecifiedCommercialTransactionsLaw_ios;
    public SystemTextManager.SystemLanguage credit;

}

/// <summary>
/// One entry per supported language. The getters choose en, fr or de by code and use ja for every
/// other code. A language missing from the JSON leaves its field null, and a getter asked for that
/// language then throws.
/// </summary>
[System.Serializable]
public class SystemLanguage{

	public SystemTextManager.SystemText en;
	public SystemTextManager.SystemText fr;
	public SystemTextManager.SystemText de;
	public SystemTextManager.SystemText ja;

}

/// <summary>
/// The Title getters return title and the Text getters return text, so an entry may fill only the
/// field its callers read.
/// </summary>
[System.Serializable]
public class SystemText{
    public string title;
    public string text;
}


    /// <summary>
    /// Static, so it is shared by every instance and every static getter. It stays null until
    /// InitSystemText runs, and any getter call on one of its entries before then throws.
    /// </summary>
    public static SystemTextJson systemTextJson;

    /// <summary>
    /// Must be assigned in the inspector; Awake writes to it unconditionally.
    /// </summary>
    public Text targetText;

    /// <summary>
    /// Runs before Start and reads the static table, so InitSystemText has to be called before any
    /// object with this component wakes.
    /// </summary>
    void Awake(){ 
        string textString = string.Empty;
        textString = GetSystemTextAutoLanguageSelect(systemTextJson.help.termsOfService);
        targetText.text = textString.Replace("\t",string.Empty);
        // Keeps the current width and sets the height to preferredHeight, so the RectTransform
        // grows to fit the whole terms text.
        targetText.rectTransform.sizeDelta = new Vector2(
            targetText.rectTransform.sizeDelta.x,
            targetText.preferredHeight);
    }

	// Use this for initialization
	void Start () {
	}

	public static void InitSystemText(){

        // Resources.Load looks for a TextAsset at Json/SystemText under a Resources folder. If
        // none exists, the as cast gives null and ga.text throws.
        TextAsset ga = Resources.Load( "Json/SystemText" ) as TextAsset;
        // Each call rebuilds and replaces the whole table, so calling again reloads it from the
        // resource.
        systemTextJson = JsonMapper.ToObject<SystemTextManager.SystemTextJson>(ga.text);

	}

    /// <summary>
    /// Replaces occurrences of target one at a time, the i-th occurrence getting strArray[i]. Each
    /// pass searches from the start of the current result, so inserted text is searched too.
    /// Example: text "A {0} B {0}", target "{0}", strArray {"x","y"}: pass 0 gives "A x B {0}",
    /// pass 1 gives "A x B y". The text must hold at least as many targets as strArray has items;
    /// otherwise IndexOf returns -1 and Substring throws ArgumentOutOfRangeException. An empty
    /// array returns the text unchanged.
    /// </summary>
    public static string TextReplace( string text , string target , string[] strArray ){

        string result = text;
        string resultWork = string.Empty;
        string resultwork2 = string.Empty;

        for( int i = 0 ; i < strArray.Length ; i++ ){

            int index = result.IndexOf(target);
            // Splits around the match: the prefix before it, and the suffix whose length is the
            // total length minus the prefix and the target.
            resultWork = result.Substring(0,index);
            resultwork2 = result.Substring(index + target.Length , result.Length - index - target.Length);
            result = resultWork + strArray[i] + resultwork2;

        }

        return result;
    }

    /// <summary>
    /// 置き換える文字列が1つのとき用。
    /// </summary>
    public static string TextReplace( string text , string target , string str ){
        return TextReplace( text , target , new string[] { str } );
    }

    /// <summary>
    /// Reads the current language code from Config.GetLanguage and returns that language's text
    /// with tab characters removed. Any code other than "_en", "_fr" and "_de", null included,
    /// returns the Japanese text.
    /// </summary>
    public static string GetSystemTextAutoLanguageSelect( SystemTextManager.SystemLanguage systenLanguage ){
        string lang = Config.GetLanguage();
        switch(lang){
            case "_en" :
                return systenLanguage.en.text.Replace("\t",string.Empty);
            case "_fr" :
                return systenLanguage.fr.text.Replace("\t",string.Empty);
            case "_de" :
                return systenLanguage.de.text.Replace("\t",string.Empty);
            default :
                return systenLanguage.ja.text.Replace("\t",string.Empty);
        }
    }

    /// <summary>
    /// Same language selection and tab removal as GetSystemTextAutoLanguageSelect, but returns the
    /// title field.
    /// </summary>
    public static string GetSystemTitleAutoLanguageSelect( SystemTextManager.SystemLanguage systenLanguage ){
        string lang = Config.GetLanguage();
        switch(lang){
            case "_en" :
                return systenLanguage.en.title.Replace("\t",string.Empty);
            case "_fr" :
                return systenLanguage.fr.title.Replace("\t",string.Empty);
            case "_de" :
                return systenLanguage.de.title.Replace("\t",string.Empty);
            default :
                return systenLanguage.ja.title.Replace("\t",string.Empty);
        }
    }

    /// <summary>
    /// Takes the language code from the caller instead of Config, so a text can be fetched in a
    /// language other than the current setting. The codes and the Japanese fallback are the same as
    /// in the automatic variant.
    /// </summary>
    public static string GetSystemTextLanguageSelect( SystemTextManager.SystemLanguage systenLanguage , string lang ){
        switch(lang){
            case "_en" :
                return systenLanguage.en.text.Replace("\t",string.Empty);
            case "_fr" :
                return systenLanguage.fr.text.Replace("\t",string.Empty);
            case "_de" :
                return systenLanguage.de.text.Replace("\t",string.Empty);
            default :
                return systenLanguage.ja.text.Replace("\t",string.Empty);
        }
    }

    /// <summary>
    /// Title counterpart of GetSystemTextLanguageSelect: same explicit code and Japanese fallback,
    /// returning the title field.
    /// </summary>
    public static string GetSystemTitleLanguageSelect( SystemTextManager.SystemLanguage systenLanguage , string lang ){
        switch(lang){
            case "_en" :
                return systenLanguage.en.title.Replace("\t",string.Empty);
            case "_fr" :
                return systenLanguage.fr.title.Replace("\t",string.Empty);
            case "_de" :
                return systenLanguage.de.title.Replace("\t",string.Empty);
            default :
                return systenLanguage.ja.title.Replace("\t",string.Empty);
        }
    }

}
