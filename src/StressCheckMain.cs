/*
 * Runs a four-part questionnaire whose questions come from NBPTMainSystem.checkStart groups A to
 * D, then posts the answers. index_category picks the group and index the question within it. Next
 * and Back move both and step past the end of a group, and TextUpdate redraws the question and
 * buttons. Answers are kept in checkFinish_Post as 1-based choice numbers with 0 meaning unset,
 * and Update redraws the gauges and selection marks from that state every frame. After the last
 * group, Result sends the answers as JSON and loads the result scene on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class StressCheckMain : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;
    public GaugeMaskScript gaugeMaskScript_arrow;
    public GaugeMaskScript gaugeMaskScript;
    public Text questionText;
    public Text[] answerTexts;
    public Text[] answerTexts_Select;
    public Button[] answerButtons;
    public GameObject[] selectImageObjects;
    public Button back;
    public Button next;

    /// <summary>
    /// index is the position inside the current group; index_category runs 0 to 3 for A to D and
    /// reaches 4 once every group is passed.
    /// </summary>
    private int index = 0;
    private int index_category = 0;
    /// <summary>
    /// Payload sent by Result; its answer arrays are allocated in Start and must exist before any
    /// Answer or TextUpdate call.
    /// </summary>
    private NBPTMainSystem.CheckFinish_Post checkFinish_Post = new NBPTMainSystem.CheckFinish_Post();

    private float progress = 0;
    /// <summary>
    /// questionCount counts Next presses less Back presses, not stored answers, and questionNum is
    /// the total across all four groups.
    /// </summary>
    private int questionCount = 0;
    private int questionNum = 0;


    void Start()
    {
        // Keeps the part after the first underscore of the language setting; a value with no
        // underscore throws here.
        checkFinish_Post.lang = Config.GetLanguage().Split('_')[1];

        checkFinish_Post.answerA = new int[NBPTMainSystem.checkStart.questionA.Length];
        checkFinish_Post.answerB = new int[NBPTMainSystem.checkStart.questionB.Length];
        checkFinish_Post.answerC = new int[NBPTMainSystem.checkStart.questionC.Length];
        checkFinish_Post.answerD = new int[NBPTMainSystem.checkStart.questionD.Length];
        // Defaults to 1 when no count is stored.
        checkFinish_Post.resumeCount = PlayerPrefs.GetInt("nbpt_resume_count", 1);
        questionNum = NBPTMainSystem.checkStart.questionA.Length + NBPTMainSystem.checkStart.questionB.Length + NBPTMainSystem.checkStart.questionC.Length + NBPTMainSystem.checkStart.questionD.Length;

        //カテゴリー移行
        while (CheckNextCategory())
        {
            // Skips leading groups that are empty, so the first question shown is in the first
            // nonempty group.
            index = 0;
            index_category++;
        }
        TextUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        // Both counts are cast before dividing to avoid integer division: 12 of 48 gives 0.25 for
        // both gauges.
        progress = (float)questionCount / (float)questionNum;
        gaugeMaskScript_arrow.value = progress;
        gaugeMaskScript.value = progress;
        SelectImageUpdate();
    }

    private void TextUpdate()
    {
        // Showing a question preselects the first choice unless an answer is already held for it.
        int[] held = index_category == 0 ? checkFinish_Post.answerA : index_category == 1 ? checkFinish_Post.answerB : index_category == 2 ? checkFinish_Post.answerC : checkFinish_Post.answerD;
        // Stores 1 through Answer(0), so moving on without tapping still records the first choice.
        if (held[index] == 0) Answer(0);

        switch (index_category)
        {
            case 0:
                questionText.text = NBPTMainSystem.checkStart.questionA[index].question + "\n";
                // The description line is added only when present.
                if (NBPTMainSystem.checkStart.questionA[index].itemDescription != null)questionText.text += NBPTMainSystem.checkStart.questionA[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionA[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionA[index].selections);
                break;
            case 1:
                questionText.text = NBPTMainSystem.checkStart.questionB[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionB[index].itemDescription != null)questionText.text += NBPTMainSystem.checkStart.questionB[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionB[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionB[index].selections);
                break;
            case 2:
                questionText.text = NBPTMainSystem.checkStart.questionC[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionC[index].itemDescription != null)questionText.text += NBPTMainSystem.checkStart.questionC[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionC[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionC[index].selections);
                break;
            case 3:
                questionText.text = NBPTMainSystem.checkStart.questionD[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionD[index].itemDescription != null)questionText.text += NBPTMainSystem.checkStart.questionD[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionD[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionD[index].selections);
                break;
        }
    }

    /// <summary>
    /// Shows one button per selection and hides the rest; answerTexts and answerTexts_Select are
    /// indexed alongside answerButtons, so they need an entry for every shown button.
    /// </summary>
    void ButtonUpdate(NBPTMainSystem.CheckStartQuestionSelection[] selections)
    {
        for (int i = 0; i < answerButtons.Length; i++)
        {
            if (i >= selections.Length)
            {
                answerButtons[i].gameObject.SetActive(false);
            }
            else
            {
                answerButtons[i].gameObject.SetActive(true);
                answerTexts[i].text = selections[i].title;
                answerTexts_Select[i].text = selections[i].title;
            }
        }
    }

    /// <summary>
    /// Lights the mark at the stored answer minus one; a stored 0 gives -1, which matches no mark,
    /// so all are hidden. Once index_category is 4 no case matches and the marks stay as they were.
    /// </summary>
    void SelectImageUpdate()
    {
        switch (index_category)
        {
            case 0:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerA[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }
                break;
            case 1:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerB[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }
                break;
            case 2:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerC[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }
                break;
            case 3:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerD[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }
                break;
        }
    }

    public void Answer(int no)
    {
        switch (index_category)
        {
            case 0:
                // Stores no plus one so 0 can keep meaning unanswered: button 2 stores 3.
                checkFinish_Post.answerA[index] = no + 1;
                break;
            case 1:
                checkFinish_Post.answerB[index] = no + 1;
                break;
            case 2:
                checkFinish_Post.answerC[index] = no + 1;
                break;
            case 3:
                checkFinish_Post.answerD[index] = no + 1;
                break;
        }
    }

    //戻る
    public void Back()
    {
        questionCount--;
        // Clamped so the gauge cannot drop below zero when Back is pressed on the first question.
        if (questionCount < 0) questionCount = 0;
        index--;
        // Stepping back from the first question of a group lands on the last question of the
        // previous group: from B at 0 with A holding 5 questions, index becomes 4. On the first
        // question of A it stays put.
        if (index < 0)
        {
            index = 0;
            index_category--;
            if (index_category < 0)
            {
                index_category = 0;
            }
            else
            {
                switch (index_category)
                {
                    case 0:
                        index = NBPTMainSystem.checkStart.questionA.Length - 1;
                        break;
                    case 1:
                        index = NBPTMainSystem.checkStart.questionB.Length - 1;
                        break;
                    case 2:
                        index = NBPTMainSystem.checkStart.questionC.Length - 1;
                        break;
                    case 3:
                        index = NBPTMainSystem.checkStart.questionD.Length - 1;
                        break;
                }
            }
        }
        TextUpdate();
    }

    //次に進む
    public void Next()
    {
        questionCount++;
        // At the last question of a 5-question A, index becomes 5 and the loop moves to B at 0; an
        // empty B is passed over to C the same way.
        index++;

        //カテゴリー移行
        while (CheckNextCategory())
        {
            index = 0;
            index_category++;
        }

        // Past group D the questionnaire is over.
        if (index_category > 3)
        {
            StartCoroutine(Result());
        }
        else
        {
            TextUpdate();
        }
    }

    //結果
    public IEnumerator Result()
    {
        // Input is switched off for the request and restored only on failure, so no button can
        // fire mid-send.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        //クエリを作る
        WWWForm form = new WWWForm();

        //Jsonファイルを作る
        string json = JsonMapper.ToJson(checkFinish_Post);

        // The JSON body goes in the last argument; the coroutine's final Current value is read
        // below as the success flag.
        IEnumerator post = MyWebRequest.Post("user/check/finish", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null, json);
        yield return StartCoroutine(post);
        // On failure index_category is still 4, so pressing Next again runs Result again and
        // resends.
        if (!(bool)post.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
        }
        else
        {
            changeSceneAsync.LoadSceneAsync("StressCheckResult");
        }
    }

    //カテゴリー移行
    public bool CheckNextCategory()
    {
        // Returns true when index has run past the current group's end; any category above 3
        // returns false, which ends the skipping loops.
        switch (index_category)
        {
            case 0:
                if (index >= NBPTMainSystem.checkStart.questionA.Length) return true;
                break;
            case 1:
                if (index >= NBPTMainSystem.checkStart.questionB.Length) return true;
                break;
            case 2:
                if (index >= NBPTMainSystem.checkStart.questionC.Length) return true;
                break;
            case 3:
                if (index >= NBPTMainSystem.checkStart.questionD.Length) return true;
                break;
        }

        return false;
    }
}
