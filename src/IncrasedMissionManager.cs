/*
 * Sets three texts once, in Start, to an old value, a new value and a localized message whose
 * [num] shows the gain, choosing the source by the type field. ChoiceIncreased reads the affection
 * pair on NBPTMainSystem, and ReplenishIncreased reads missionPointAdd with the mission point
 * message. DestroyObject removes any object a UI event hands it.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedMissionManager : MonoBehaviour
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
            // The message number is now minus before, e.g. 7 going to 10 shows 3.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theMissonPointIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.missionPointAdd.addMissionPoint.ToString());
            // With only the total and the addition held, before is computed: total 60 after adding
            // 10 shows 50.
            beforeText.text = (NBPTMainSystem.missionPointAdd.currentMissionPoint - NBPTMainSystem.missionPointAdd.addMissionPoint).ToString();
            nowText.text = NBPTMainSystem.missionPointAdd.currentMissionPoint.ToString();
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
