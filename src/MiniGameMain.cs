/*
 * Runs one multiple-choice minigame using the question data stored in NBPTMainSystem.miniGameGet.
 * The player's pick is posted along with the minigame, story and event IDs. Only after the server
 * accepts it is the gauge lowered by one and the result scene loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameMain : MonoBehaviour
{
    public Text question;
    public Text selection01;
    public Text selection02;
    public Text selection03;

    public ChangeSceneAsync changeSceneAsync;

    // Use this for initialization
    void Start()
    {
        // Exactly three answer labels are filled, so selections must hold at least three entries
        // or this throws.
        question.text = NBPTMainSystem.miniGameGet.question;
        selection01.text = NBPTMainSystem.miniGameGet.selections[0].selection;
        selection02.text = NBPTMainSystem.miniGameGet.selections[1].selection;
        selection03.text = NBPTMainSystem.miniGameGet.selections[2].selection;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Answer(int no)
    {
        StartCoroutine(AnswerCoroutine(no));
    }

    /// <summary>
    /// Input stays off while the request runs. The language sent is the text after the first
    /// underscore of Config.GetLanguage().
    /// </summary>
    public IEnumerator AnswerCoroutine(int no)
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        form.AddField("selection", no);
        Debug.Log("selection : " + no);
        form.AddField("minigameID", NBPTMainSystem.miniGameGet.minigameID);
        Debug.Log("minigameID : " + NBPTMainSystem.miniGameGet.minigameID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
        string storyID = NBPTMainSystem.GetCurrentScenarioStatus().storyID;
        form.AddField("storyID", storyID);
        Debug.Log("storyID : " + storyID);
        string eventCurrentStoryID = NBPTMainSystem.GetEventCurrentStoryID();
        form.AddField("eventStoryID", eventCurrentStoryID);
        Debug.Log("eventStoryID : " + eventCurrentStoryID);

        IEnumerator request = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(request);
        // A failed request returns the player to the same question with input back on, and the
        // gauge is not spent.
        if (!(bool)request.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        // The gauge is lowered only after the server has accepted the answer, just before the
        // result scene starts loading.
        NBPTMainSystem.MiniGameGaugeDec(1);

        changeSceneAsync.LoadSceneAsync("MiniGameResult");
    }
}
