/*
 * Shows the user's point value in the Text on the same object, wrapped by beforeText and
 * afterText. It refreshes on enable and every frame while NBPTMainSystem.eventSystemObj is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NBPTHeartTextUpdate : MonoBehaviour
{
    Text heartCountText;
    public String beforeText = String.Empty, afterText = String.Empty;

    void Awake()
    {
        if (heartCountText == null && GetComponent<Text>() != null)
        {
            heartCountText = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        if (heartCountText != null)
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
        if (NBPTMainSystem.userStatus != null)
        {
            // With beforeText "x", afterText empty and point 3, the text reads "x3".
            heartCountText.text = beforeText + NBPTMainSystem.userStatus.point.Value.ToString() + afterText;
        }
    }
}
