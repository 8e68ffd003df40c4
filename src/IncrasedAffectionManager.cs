/*
 * Fills three UI texts once, in Start, with an old value, a new value and a localized message
 * whose [num] placeholder carries the gain. The Inspector-set type picks the source:
 * ChoiceIncreased reads the affection pair on NBPTMainSystem, and ReplenishIncreased reads
 * addStoryPoint. DestroyObject lets a UI event remove any given object.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedAffectionManager : MonoBehaviour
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
            // The gain is now minus before, so before 40 and now 45 puts 5 in the message.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theAffectionIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.addStoryPoint.addStoryPoint.ToString());
            // Only the current total and the amount added are held, so the old value is derived:
            // current 30 with 5 added shows 25.
            beforeText.text = (NBPTMainSystem.addStoryPoint.currentStoryPoint - NBPTMainSystem.addStoryPoint.addStoryPoint).ToString();
            nowText.text = NBPTMainSystem.addStoryPoint.currentStoryPoint.ToString();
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
