/*
 * Runs a gem-spending replenish panel. A static type, set before the panel is enabled, decides on
 * OnEnable which buttons are gated by coins and limits and what text is shown. Each public
 * Replenish method starts a coroutine that checks the coin balance, confirms in a yes/no dialog,
 * posts a form through MyWebRequest and, on success, refreshes the owning screen or plays an
 * increase effect before closing. Coins, gauges and story points are read from shared
 * NBPTMainSystem state. While a dialog, request or effect is in front, replenishCanvasGroup alpha
 * is set to zero, which hides the panel but keeps it active so its coroutines keep running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplenishManager : MonoBehaviour
{
    /// <summary>
    /// Selects the button initializer and text layout used by OnEnable. Trust, MiniGame and Event
    /// only change the text, because OnEnable has no button initializer for them.
    /// </summary>
    public enum Type
    {
        Normal,
        Affection,
        Trust,
        Mission,
        EventAffrction,
        EventMission,
        MiniGame,
        Event,
    }
    /// <summary>
    /// Static, so callers set it before activating the panel. OnEnable reads it on every
    /// activation, and TextUpdate reads it again after a story-gauge purchase.
    /// </summary>
    public static Type type;
    public StoryManager storyManager;
    public EventData eventData;
    public MiniGameManager miniGameManager;
    public EventMission eventMission;
    public Text replenishText;
    public static string strReplenishText;
    public CanvasGroup replenishCanvasGroup;
    public GameObject parentObject;
    /// <summary>
    /// Used only by the Normal flow. In every initializer the button at index i is treated as
    /// costing i+1 coins.
    /// </summary>
    public Button[] replenishButtons;
    /// <summary>
    /// Shared by the affection, mission, event affection and event mission initializers, so one
    /// array of buttons serves all four flows.
    /// </summary>
    public Button[] replenishAffectionButtons;
    /// <summary>
    /// Instantiated after each successful affection or mission purchase. Each flow fetches a
    /// different manager component from the instance, so the assigned prefab must carry the
    /// component that flow asks for.
    /// </summary>
    public GameObject IncreasedAffection;
    public Text decideButtonText;
    public static string strDecideButtonText;
    /// <summary>
    /// Static caps set from outside before the panel opens. limitAffection and limitEventAffection
    /// are subtracted from current story points to disable buttons that would overshoot.
    /// </summary>
    public static int limitAffection;
    public static int limitMission;
    public static int limitEventAffection;
    public static int limitEventMission;

    void OnEnable()
    {
        // Types without a case here leave the buttons as the previous activation left them.
        switch(type)
        {
            case Type.Normal:
                InitReplenishButton();
                break;
            case Type.Affection:
                InitReplenishAffrctionButton();
                break;
            case Type.Mission:
                InitReplenishMissionButton();
                break;
                
            case Type.EventAffrction:
                InitReplenishEventAffectionButton();
                break;
            case Type.EventMission:
                InitReplenishEventMissionButton();
                break;
        }
        // Runs after the button setup so the text matches the type even when no initializer ran.
        TextUpdate();
    }

    void TextUpdate()
    {
        switch(type)
        {
            case Type.Normal:
                // This case reads coin.Value, while the Mission and event cases concatenate coin
                // directly.
                replenishText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin.Value.ToString() + "個";
                break;
            case Type.Affection:
            replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheAffection);
            replenishText.text += "\n";
            replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
            // Builds two localized lines and then swaps the [num] placeholder for the current coin
            // count.
            replenishText.text = SystemTextManager.TextReplace(replenishText.text, "[num]", new string[] { NBPTMainSystem.userStatus.coin.Value.ToString()});
                break;
                
            case Type.Trust:
                replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheTrust);
                replenishText.text += "\n";
                replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond);
                replenishText.text = SystemTextManager.TextReplace(replenishText.text, "[num]", new string[] { NBPTMainSystem.userStatus.coin.Value.ToString()});
                break;
            case Type.Mission:
                replenishText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin + "個";
                break;
            case Type.EventAffrction:
                replenishText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin + "個";
                break;
            case Type.EventMission:
                replenishText.text = "所持鑽石：" + NBPTMainSystem.userStatus.coin + "個";
                break;
            case Type.MiniGame:
                replenishText.text = "使用鑽石回覆體力吧\n\n所持鑽石：" + NBPTMainSystem.userStatus.coin.ToString() + "個";
                break;
            case Type.Event:
                // Shows text supplied through the static strings. This is the only case that also
                // relabels the decide button.
                replenishText.text = strReplenishText;
                decideButtonText.text = strDecideButtonText;
                break;
        }
    }

    void InitReplenishButton()
    {
        for (int i=0; i<replenishButtons.Length; i++)
        {
            // Coin gate. With 2 coins, index 0 (cost 1) and index 1 (cost 2) stay enabled, and
            // index 2 (cost 3) is disabled. When coin is null the condition is false, so the
            // button is enabled.
            if (NBPTMainSystem.userStatus.coin != null && i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishButtons[i].interactable = false;
            }
            else
            {
                replenishButtons[i].interactable = true;
            }

            // Applied after the coin gate, so it can only disable. With storyGauge 3, i=0 gives 4
            // and i=1 gives 5, so both stay on, while i=2 gives 6 and is disabled.
            if(i+1 + NBPTMainSystem.storyGauge > 5)
            {
                replenishButtons[i].interactable = false;
            }
        }
    }

    void InitReplenishAffrctionButton()
    {
        // Read once before the loop, so every button is compared against the same story point
        // value.
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        for (int i=0; i<replenishAffectionButtons.Length; i++)
        {
            if (NBPTMainSystem.userStatus.coin != null && i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }

            Debug.Log("limitAffection : " + limitAffection);
            // With limitAffection 10 and currentStoryPoint 5 the remainder is 5. i=0 gives 0 and
            // i=1 gives 3, which stay enabled, while i=2 gives 6 and is disabled. A null
            // currentStoryPoint skips this limit.
            if (scenarioStatus.currentStoryPoint != null && i * 3 >= limitAffection - scenarioStatus.currentStoryPoint)
            {
                replenishAffectionButtons[i].interactable = false;
            }
        }
    }

    void InitReplenishMissionButton()
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        // Only the coin gate applies here. No story-point limit is checked against scenarioStatus.
        for (int i=0; i<replenishAffectionButtons.Length; i++)
        {
            if (NBPTMainSystem.userStatus.coin != null && i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
        }
    }

    void InitReplenishEventAffectionButton()
    {
        for (int i=0; i<replenishAffectionButtons.Length; i++)
        {
            if (NBPTMainSystem.userStatus.coin != null && i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }

            // With limitEventAffection 500 and a current event story point of 350 the remainder is
            // 150. i=0 and i=1 (0 and 100) stay enabled, while i=2 (200) is disabled.
            if (i * 100 >= limitEventAffection - NBPTMainSystem.GetEventCurrentStoryPoint())
            {
                replenishAffectionButtons[i].interactable = false;
            }
        }
    }

    void InitReplenishEventMissionButton()
    {
        // Only the coin gate applies. No event mission limit is checked.
        for (int i=0; i<replenishAffectionButtons.Length; i++)
        {
            if (NBPTMainSystem.userStatus.coin != null && i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
        }
    }

    public void ReplenishStoryGauge(int num)
    {
        // Void wrapper that starts the coroutine on this component with the gem amount the caller
        // passes.
        StartCoroutine(ReplenishStoryGaugeCoroutine(num));
    }

    public IEnumerator ReplenishStoryGaugeCoroutine(int num)
    {
        // Does nothing at all, not even showing a dialog, when coins are below num or the story
        // gauge is already at its maximum.
        if (!(NBPTMainSystem.userStatus.coin < num)
        &&  NBPTMainSystem.storyGauge < NBPTMainSystem.storyGaugeMax)
        {
            // Hides the panel behind the confirmation dialog. The yield below waits until the
            // dialog coroutine finishes.
            replenishCanvasGroup.alpha = 0;
            IEnumerator coroutine;
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.TextReplace(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youHaveUsedGemsToReplenish), "[num]", new string[] {num.ToString()}));
            replenishCanvasGroup.alpha = 1;

            // Reads the answer after the dialog closes. Choosing No ends the coroutine with the
            // panel still open and visible.
            if (FileManager.myDialog.GetReturnYESNO())
            {
                WWWForm form = new WWWForm();
                form.AddField("usePoint", num);
                // Sends the current gauge alongside the amount spent.
                form.AddField("storyGauge", NBPTMainSystem.StoryGaugeGet());
                // Sends the part after the first underscore of the language setting, so ab_CD
                // becomes CD. A setting without an underscore throws here.
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);

                coroutine = MyWebRequest.Post("user/storypoint/addStoryGauge", MyWebRequest.ErrorDialogType.YESNO, form);
                replenishCanvasGroup.alpha = 0;
                yield return StartCoroutine(coroutine);
                replenishCanvasGroup.alpha = 1;

                // The last value yielded by the request coroutine is taken as its success flag. On
                // failure only the event system object is reactivated, and the panel stays open.
                if ((bool)coroutine.Current == false)
                {
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                }

                NBPTMainSystem.eventSystemObj.SetActive(true);
                // Refreshes text, buttons and the story screen from the NBPTMainSystem values as
                // they stand after the request, then closes the panel. The next activation runs
                // OnEnable again.
                TextUpdate();
                InitReplenishButton();
                if (storyManager != null)
                {
                    storyManager.StatusUpdate(false);
                }
                NBPTMainSystem.eventSystemObj.SetActive(true);
                replenishCanvasGroup.alpha = 1;
                parentObject.SetActive(false);
                yield break;

            }
        }
    }

    public void ReplenishAffection(int num)
    {
        StartCoroutine(ReplenishAffectionCoroutine(num));
    }

    public IEnumerator ReplenishAffectionCoroutine(int num)
    {
        // Captured before the dialog, so the storyID sent is the one that was current when the
        // coroutine started.
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        if (!(NBPTMainSystem.userStatus.coin < num))
        {
            replenishCanvasGroup.alpha = 0;
            IEnumerator coroutine;
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourAffectionWithGems));
            replenishCanvasGroup.alpha = 1;

            if (FileManager.myDialog.GetReturnYESNO())
            {
                WWWForm form = new WWWForm();
                form.AddField("usePoint", num);
                // Identifies which story receives the affection points.
                form.AddField("storyID", scenarioStatus.storyID);
                Debug.Log("storyID : " + scenarioStatus.storyID);

                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                
                coroutine = MyWebRequest.Post("user/storypoint/addStoryPoint", MyWebRequest.ErrorDialogType.YESNO, form);
                replenishCanvasGroup.alpha = 0;
                yield return StartCoroutine(coroutine);
                replenishCanvasGroup.alpha = 1;

                if ((bool)coroutine.Current == false)
                {
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                }

                // Waits one frame after the request before showing the increase effect.
                yield return null;

                NBPTMainSystem.eventSystemObj.SetActive(true);
                replenishCanvasGroup.alpha = 0;
                // The effect type is set right after Instantiate, before the new object's own
                // Start would run.
                GameObject incrasedAffectionObj = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
                incrasedAffectionObj.GetComponent<IncrasedAffectionManager>().type = IncrasedAffectionManager.Type.ReplenishIncreased;

                // Polls each frame until the effect destroys itself. A destroyed Unity object
                // compares equal to null, which ends the loop.
                while (!(incrasedAffectionObj == null))
                {
                    yield return null;
                }

                // The buttons are re-gated while the panel is still active, then the story manager
                // is told to update with true, unlike the gauge flow which passes false.
                InitReplenishAffrctionButton();

                if (storyManager != null)
                {
                    storyManager.StatusUpdate(true);
                }

                replenishCanvasGroup.alpha = 1;
                parentObject.SetActive(false);
                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
        }
    }

    public void ReplenishMission(int num)
    {
        StartCoroutine(ReplenishMissionCoroutine(num));
    }

    public IEnumerator ReplenishMissionCoroutine(int num)
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        // Same coin gate as the affection flow, with no limit check before the dialog.
        if (!(NBPTMainSystem.userStatus.coin < num))
        {
            replenishCanvasGroup.alpha = 0;
            IEnumerator coroutine;
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourMissionPointWithGems), string.Empty, MyDialog.POPSIZE.M, 36, 0.6f);
            replenishCanvasGroup.alpha = 1;

            if (FileManager.myDialog.GetReturnYESNO())
            {
                WWWForm form = new WWWForm();
                form.AddField("usePoint", num);
                form.AddField("storyID", scenarioStatus.storyID);
                Debug.Log("storyID : " + scenarioStatus.storyID);

                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                
                // Posts to the mission-point endpoint with the same fields as the affection
                // request.
                coroutine = MyWebRequest.Post("user/missionpoint/add", MyWebRequest.ErrorDialogType.YESNO, form);
                replenishCanvasGroup.alpha = 0;
                yield return StartCoroutine(coroutine);
                replenishCanvasGroup.alpha = 1;

                if ((bool)coroutine.Current == false)
                {
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                }

                yield return null;

                NBPTMainSystem.eventSystemObj.SetActive(true);
                replenishCanvasGroup.alpha = 0;
                // Reuses the IncreasedAffection prefab field but asks it for
                // IncrasedMissionManager, so the assigned prefab must have that component or the
                // next line throws.
                GameObject incrasedMissionObj = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
                incrasedMissionObj.GetComponent<IncrasedMissionManager>().type = IncrasedMissionManager.Type.ReplenishIncreased;

                while(!(incrasedMissionObj == null))
                {
                    yield return null;
                }

                InitReplenishMissionButton();

                if (storyManager != null)
                {
                    storyManager.StatusUpdate(true);
                }

                replenishCanvasGroup.alpha = 1;
                parentObject.SetActive(false);

                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
        }
    }

    public void ReplenishEventAffection(int num)
    {
        StartCoroutine(ReplenishEventAffectionCoroutine(num));
    }

    public IEnumerator ReplenishEventAffectionCoroutine(int num)
    {
        // Event flows send no storyID and take the event identifiers instead.
        if (!(NBPTMainSystem.userStatus.coin < num))
        {
            replenishCanvasGroup.alpha = 0;
            IEnumerator coroutine;
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourAffectionWithGems));
            replenishCanvasGroup.alpha = 1;

            if (FileManager.myDialog.GetReturnYESNO())
            {
                WWWForm form = new WWWForm();
                form.AddField("usePoint", num);

                // The event id comes from the joined event, and the route id comes from a
                // PlayerPrefs key written elsewhere.
                form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField("eventStoryID", PlayerPrefs.GetString("nbpt_event_route_id"));

                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                
                coroutine = MyWebRequest.Post("event/storypoint/add", MyWebRequest.ErrorDialogType.YESNO, form);
                replenishCanvasGroup.alpha = 0;
                yield return StartCoroutine(coroutine);
                replenishCanvasGroup.alpha = 1;

                if ((bool)coroutine.Current == false)
                {
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                }

                yield return null;

                NBPTMainSystem.eventSystemObj.SetActive(true);
                replenishCanvasGroup.alpha = 0;
                GameObject incrasedAffectionObj = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
                // Marks the effect as a replenish increase, using the event-affection manager
                // type.
                incrasedAffectionObj.GetComponent<IncrasedEventAffectionManager>().type = IncrasedEventAffectionManager.Type.ReplenishIncreased;

                while (!(incrasedAffectionObj == null))
                {
                    yield return null;
                }
                
                InitReplenishEventAffectionButton();

                // Refreshes the event screen's text and score only when an EventData reference is
                // assigned.
                if (eventData != null)
                {
                    eventData.TextUpdate();
                    eventData.SetScoreText();
                }

                replenishCanvasGroup.alpha = 1;
                parentObject.SetActive(false);

                NBPTMainSystem.eventSystemObj.SetActive(true);

            }
        }
    }

    public void ReplenishEventMission(int num)
    {
        StartCoroutine(ReplenishEventMissionCoroutine(num));
    }

    public IEnumerator ReplenishEventMissionCoroutine(int num)
    {
        if (!(NBPTMainSystem.userStatus.coin < num))
        {
            replenishCanvasGroup.alpha = 0;
            IEnumerator coroutine;
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourMissionPointWithGems), string.Empty, MyDialog.POPSIZE.M, 36, 0.6f);
            replenishCanvasGroup.alpha = 1;

            if (FileManager.myDialog.GetReturnYESNO())
            {
                WWWForm form = new WWWForm();
                form.AddField("usePoint", num);

                form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField("eventStoryID", PlayerPrefs.GetString("nbpt_event_route_id"));

                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                
                // Sends the same event identifiers as the event affection request, to the mission
                // endpoint.
                coroutine = MyWebRequest.Post("event/missionpoint/add", MyWebRequest.ErrorDialogType.YESNO, form);
                replenishCanvasGroup.alpha = 0;
                yield return StartCoroutine(coroutine);
                replenishCanvasGroup.alpha = 1;

                if ((bool)coroutine.Current == false)
                {
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                }

                yield return null;
                
                NBPTMainSystem.eventSystemObj.SetActive(true);
                replenishCanvasGroup.alpha = 0;
                GameObject incrasedMissionObj = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
                incrasedMissionObj.GetComponent<IncrasedEventMissionManager>().type = IncrasedEventMissionManager.Type.ReplenishIncreased;

                while (!(incrasedMissionObj == null))
                {
                    yield return null;
                }

                InitReplenishEventMissionButton();

                // The event mission screen is refreshed and told the replenish ended. Unlike the
                // other purchase flows, this one does not deactivate parentObject.
                if (eventMission != null)
                {
                    eventMission.TextUpdate();
                    eventMission.ButtonUpdate();
                    eventMission.ReplenishEnd();
                }

                replenishCanvasGroup.alpha = 1;

                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
        }
    }

    public void ReplenishMiniGameGauge()
    {
        StartCoroutine(ReplenishMiniGameGaugeCoroutine());
    }

    /// <summary>
    /// Has no coin check, no confirmation dialog and no alpha change. It spends one point on
    /// stamina directly.
    /// </summary>
    public IEnumerator ReplenishMiniGameGaugeCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("usePoint", 1);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        
        IEnumerator coroutine = MyWebRequest.Post("user/stamina/add", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(coroutine);

        // On failure only the event system object is reactivated, and the mini game is not
        // notified.
        if ((bool)coroutine.Current == false)
        {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
        }

        // Lets the mini game resume once the stamina request has succeeded.
        if (miniGameManager != null)
        {
            miniGameManager.ReplenishEnd();
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    public void ReplenishEvent()
    {
        // Spends nothing and sends no request. It only raises the static flag for EventManager to
        // read and closes the panel.
        EventManager.isReplenish = true;
        parentObject.SetActive(false);
    }
}
