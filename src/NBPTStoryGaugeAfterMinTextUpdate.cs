/*
 * Shows the hours and minutes left until NBPTMainSystem.StoryGaugeResetNextDateTime, framed by
 * beforeword and afterword, or nothing when the story gauge is full. It refreshes on enable and
 * every frame while the event system object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NBPTStoryGaugeAfterMinTextUpdate : MonoBehaviour
{
    Text thisText;
    public String beforeword = String.Empty, afterword = String.Empty;

    void Awake()
    {
        if (thisText == null && GetComponent<Text>() != null)
        {
            thisText = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        if (thisText != null)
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
        DateTime systemTime = DateTime.Now;
        TimeSpan dt = NBPTMainSystem.StoryGaugeResetNextDateTime - systemTime;
        // A reset time already passed makes the span negative, so zeros are shown instead.
        if (dt.Minutes < 0)
        {
            thisText.text = beforeword + " 00h:00m " + afterword;
        }
        else
        {
            // For example, 2 h 5 m 30 s left gives beforeword + " 02 h 05 m " + afterword, and the
            // seconds are dropped.
            thisText.text = (beforeword + " " + dt.Hours.ToString("00") + " h " + dt.Minutes.ToString("00") + " m " + afterword);
        }

        if (NBPTMainSystem.storyGauge >= NBPTMainSystem.storyGaugeMax)
        {
            thisText.text = String.Empty;
        }
    }
}
