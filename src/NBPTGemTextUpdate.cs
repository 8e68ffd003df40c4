/*
 * Shows the user's coin value in the Text on the same object, wrapped by beforeText and afterText.
 * It refreshes on enable and every frame while NBPTMainSystem.eventSystemObj is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NBPTGemTextUpdate : MonoBehaviour
{
    Text gemCountText;
    public String beforeText = String.Empty, afterText = String.Empty;

    void Awake()
    {
        if (gemCountText == null && GetComponent<Text>() != null)
        {
            gemCountText = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        if (gemCountText != null)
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
        // Until userStatus exists, the text keeps whatever it showed before.
        if (NBPTMainSystem.userStatus != null)
        {
            gemCountText.text = beforeText + NBPTMainSystem.userStatus.coin.Value.ToString() + afterText;
        }
    }
}
