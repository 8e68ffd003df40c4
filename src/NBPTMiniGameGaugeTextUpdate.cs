/*
 * Mirrors the value from NBPTMainSystem.MiniGameGaugeGet into the Text on the same object, on
 * enable and every frame while the shared event system object is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class NBPTMiniGameGaugeTextUpdate : MonoBehaviour
{
    Text MiniGameGaugeCountText;

    void Awake()
    {
        // The Text is looked up once here, so the per-frame refresh does not call GetComponent.
        if (MiniGameGaugeCountText == null && GetComponent<Text>() != null)
        {
            MiniGameGaugeCountText = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        if (MiniGameGaugeCountText != null)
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
        MiniGameGaugeCountText.text = NBPTMainSystem.MiniGameGaugeGet().ToString();
    }
}
