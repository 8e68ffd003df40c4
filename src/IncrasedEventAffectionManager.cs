/*
 * Shows a before value, a now value and a localized gain message in three texts, set once in Start
 * according to the Inspector-chosen type. ChoiceIncreased uses the affection pair on
 * NBPTMainSystem. ReplenishIncreased uses eventStoryPointAdd. DestroyObject removes whatever
 * object a UI event passes in.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedEventAffectionManager : MonoBehaviour
{
    public enum Type
    {
        ChoiceIncreased,
        ReplenishIncreased,
    };
    public Text beforeText;
    public Text nowText;
    public Text yourChoice;
    public Type type;

    void Awake()
    {
        
    }

    void Start()
    {
        if (type == Type.ChoiceIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.yourChoiceIncreased);
            // [num] becomes now minus before, for example 12 minus 10 shows 2.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theAffectionIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.eventStoryPointAdd.addStoryPoint.ToString());
            // The earlier total is not stored, so it is rebuilt by subtraction: a current 50 after
            // adding 8 shows 42 as before.
            beforeText.text = (NBPTMainSystem.eventStoryPointAdd.currentStoryPoint - NBPTMainSystem.eventStoryPointAdd.addStoryPoint).ToString();
            nowText.text = NBPTMainSystem.eventStoryPointAdd.currentStoryPoint.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DestroyObject(GameObject obj)
    {
        Destroy(obj);
    }
}
