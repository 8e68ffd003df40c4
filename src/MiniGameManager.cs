/*
 * Runs the mini-game entry screen, which shows the gauge and either starts a play or skips
 * straight to the results. Both paths first check the gauge. When it is empty, they open the gem
 * purchase popup if coins are 0 or less, and the replenish popup otherwise. A play posts
 * minigame/get and then loads MiniGameMain. A skip posts user/minigame/play with a count taken
 * from the selected tab, deducts that count from the gauge, sets isSkip and loads MiniGameResult.
 * The shared event-system object is disabled during requests and re-enabled if a request fails.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using UnityEngine.UI;

public class MiniGameManager : MonoBehaviour {

	public GameObject POPUP_PurchaseGems;
	public GameObject POPUP_Replenish;

	public Text NowMiniGameGaugeText;
	public Text NeedMiniGameGaugeText;

	public GameObject POPUP_Skip;

	public ChangeSceneAsync changeSceneAsync;

	/// <summary>
	/// Static, so the value survives the scene change to MiniGameResult; Awake resets it each time
	/// this screen loads.
	/// </summary>
	public static bool isSkip;
	public static bool isAdReward;

	public Button[] SkipTimesButtons;
	/// <summary>
	/// Set by ReplenishEnd and handled on the next Update, which closes the replenish popup.
	/// </summary>
	private bool isReplenishEnd = false;

    public TabManager tabManager;
    public Button decideButton;


    private void Awake() {
		isSkip = false;
		isAdReward = false;
	}

	void Start () {
		// A negative tabNo means no skip count is chosen yet; Update re-enables the button once a
		// tab is chosen.
		if (tabManager.tabNo < 0) {
			decideButton.interactable = false;
		}
        NeedMiniGameGaugeText.text = "1";
	}
	
	void Update () {

		NowMiniGameGaugeText.text = NBPTMainSystem.miniGameGauge.ToString();

		if(isReplenishEnd){
            POPUP_Replenish.SetActive(false);
			isReplenishEnd = false;
		}

        if (tabManager.tabNo >= 0)
        {
            decideButton.interactable = true;
        }
    }

    public void MiniGameStart() {
        StartCoroutine(MiniGameStartCoroutine());
    }

    private IEnumerator MiniGameStartCoroutine(){

		if(NBPTMainSystem.MiniGameGaugeGet() <= 0){
			if(NBPTMainSystem.userStatus.coin <= 0)
            {
                POPUP_PurchaseGems.SetActive(true);
            }
            else
            {
                // Marks the replenish request as being for the mini-game before the popup opens.
                ReplenishManager.type = ReplenishManager.Type.MiniGame;
                POPUP_Replenish.SetActive(true);
            }
			yield break;
		}

		// Blocks all UI input while the request runs, so a second tap cannot start another
		// request.
		NBPTMainSystem.eventSystemObj.SetActive(false);
		IEnumerator iEnumerator = null;
        WWWForm wwwForm = new WWWForm();
        iEnumerator = MyWebRequest.Post("minigame/get", MyWebRequest.ErrorDialogType.YESNO, null, allowNoTokenPost: true);
		yield return StartCoroutine(iEnumerator);

		// The request coroutine's final value is false on error.
		if(!(bool)iEnumerator.Current){
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}

		// Reached only when the post reported success.
		changeSceneAsync.LoadSceneAsync("MiniGameMain");
	}

	public void POPUPShowMiniGameSkip(){

		if(NBPTMainSystem.MiniGameGaugeGet() <= 0){
			// Input is restored here because this path may follow a blocked state.
			NBPTMainSystem.eventSystemObj.SetActive(true);
			if(NBPTMainSystem.userStatus.coin <= 0){
				POPUP_PurchaseGems.SetActive(true);
			}else{
				ReplenishManager.type = ReplenishManager.Type.MiniGame;
				POPUP_Replenish.SetActive(true);
			}
			return;
		}
		for(int i = 0;i<SkipTimesButtons.Length;i++){
			// Button i skips i+1 plays, so with a gauge of 2 only the first two buttons stay
			// usable.
			if(NBPTMainSystem.MiniGameGaugeGet() < i+1){
				SkipTimesButtons[i].interactable = false;
			}else{
				SkipTimesButtons[i].interactable = true;
			}
		}
		POPUP_Skip.SetActive (true);
	}

	public void MiniGameSkip(){
		// Tab 0 means one skip, so the count sent is tabNo + 1.
		StartCoroutine(MiniGameSkipCoroutine(tabManager.tabNo+1));
	}

	private IEnumerator MiniGameSkipCoroutine(int num){
		NBPTMainSystem.eventSystemObj.SetActive(false);
        POPUP_Skip.SetActive(false);
        IEnumerator iEnumerator = null;
        WWWForm wwwForm = new WWWForm();
		wwwForm.AddField ("skipCount", num);
        Debug.Log("skipCount  : " + num);
        // Sends the part of the language setting after its first underscore.
        wwwForm.AddField("lang", Config.GetLanguage().Split('_')[1]);
        Debug.Log("lang  : " + Config.GetLanguage().Split('_')[1]);
        string storyID = NBPTMainSystem.GetCurrentScenarioStatus().storyID;
        wwwForm.AddField("storyID", storyID);
        Debug.Log("storyID : " + storyID);
        string ev = NBPTMainSystem.GetEventCurrentStoryID();
        wwwForm.AddField("eventStoryID", ev);
        Debug.Log("eventStoryID : " + ev);

        iEnumerator = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.YESNO, wwwForm, allowNoTokenPost: true);
		yield return StartCoroutine(iEnumerator);

		if(!(bool)iEnumerator.Current){
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}
		
		// The gauge is reduced only after the server accepts the skip, so a failed request costs
		// nothing.
		NBPTMainSystem.MiniGameGaugeDec (num);
		isSkip = true;
        POPUP_Skip.SetActive(false);
        changeSceneAsync.LoadSceneAsync("MiniGameResult");
        
	}

	public void ReplenishEnd(){
		isReplenishEnd = true;
	}
}
