/*
 * Writes an old value, a new value and a localized gain message into three texts once, in Start,
 * with the type field choosing the source. ChoiceIncreased shows the affection pair held on
 * NBPTMainSystem. ReplenishIncreased shows mission points from eventMissionPointAdd, using the
 * mission point message. DestroyObject removes a given object on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedEventMissionManager : MonoBehaviour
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
            // The placeholder receives now minus before, such as 3 for 20 rising to 23.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theMissonPointIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.eventMissionPointAdd.addMissionPoint.ToString());
            // Before is derived as current minus the points just added: current 100 with 15 added
            // displays 85.
            beforeText.text = (NBPTMainSystem.eventMissionPointAdd.currentMissionPoint - NBPTMainSystem.eventMissionPointAdd.addMissionPoint).ToString();
            nowText.text = NBPTMainSystem.eventMissionPointAdd.currentMissionPoint.ToString();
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
