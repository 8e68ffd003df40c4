/*
 * Mirrors NBPTMainSystem.StoryGaugeGet into the Text on the same object, on enable and every frame
 * while NBPTMainSystem.eventSystemObj is active, so the display pauses while input is blocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class NBPTStoryGaugeTextUpdate : MonoBehaviour
{
    Text StoryGaugeCountText;

    void Awake()
    {
        if (StoryGaugeCountText == null && GetComponent<Text>() != null)
        {
            StoryGaugeCountText = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        if (StoryGaugeCountText != null)
        {
            SetText();
        }
    }

    void Update()
    {
        if (NBPTMainSystem.eventSystemObj.activeSelf == true)
        {
            SetText();
        }
    }

    void SetText()
    {
        StoryGaugeCountText.text = NBPTMainSystem.StoryGaugeGet().ToString();
    }
}
