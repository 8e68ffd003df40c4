/*
 * Binds one UI slider to one audio mixer volume or message-window setting, chosen by inspector
 * flags; OnEnable reads the stored value into the slider and per-setting handlers write it back.
 * Audio volumes are kept on the mixer in decibels and shown on the slider as a linear fraction of
 * each channel's maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigSlider : MonoBehaviour
{
    public bool messageTextTransparent = false;
    public bool messageTransparent = false;
    public bool messageSpeed = false;
    public bool voice = false;
    public bool bgm = false;
    public bool se = false;

    private Slider slider;

    // Use this for initialization
    void Awake()
    {
        slider = this.GetComponent<Slider>();
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // The flags are checked in a fixed order and the first true one wins; with none set, the
        // slider ends at 1.
        float maxVal = 1.0f;
        float val = 1.0f;

        if (voice == true)
        {
            maxVal = 1.0f;
            var tmpVal = 1.0f;
            AudioManager.Mixer.GetFloat("VOICEVolume", out tmpVal);
            // Converts mixer decibels to linear gain; -6 dB gives about 0.5, and -80 dB gives
            // 0.0001.
            val = Mathf.Pow(10.0f, tmpVal / 20.0f);
        }
        else
        if (bgm == true)
        {
            // Dividing by the channel maximum maps 0 to bgmMaxVol onto the full slider; with a
            // maximum of 0.5 and the mixer at -12 dB (about 0.25), the slider shows 0.5.
            maxVal = AudioManager.bgmMaxVol;
            var tmpVal = 1.0f;
            AudioManager.Mixer.GetFloat("BGMVolume", out tmpVal);
            val = Mathf.Pow(10.0f, tmpVal / 20.0f);
        }
        else
        if (se == true)
        {
            maxVal = AudioManager.seMaxVol;
            var tmpVal = 1.0f;
            AudioManager.Mixer.GetFloat("SEVolume", out tmpVal);
            val = Mathf.Pow(10.0f, tmpVal / 20.0f);
        }
        else
        if (messageTransparent == true)
        {
            maxVal = 1.0f;
            val = ADVManager.messageTransparent;
        }
        else
        if (messageSpeed == true)
        {
            maxVal = 1.0f;
            val = ADVManager.messageSpeed;
        }
        else
        if (messageTextTransparent == true)
        {
            maxVal = 1.0f;
            val = ADVManager.messageTextTransparent;
        }

        slider.value = val / maxVal;
    }


    /// <summary>
    /// The message settings store the 0 to 1 slider value directly.
    /// </summary>
    public void Slider_MessageTextTransparent(Slider slider)
    {
        ADVManager.messageTextTransparent = (float)slider.value;
    }

    public void Slider_MessageTransparent(Slider slider)
    {
        ADVManager.messageTransparent = (float)slider.value;
    }

    public void Slider_MessageSpeed(Slider slider)
    {
        ADVManager.messageSpeed = (float)slider.value;
    }

    public void Slider_VOICE(Slider slider)
    {
        // The 0.0001 floor keeps Log10 finite: a slider at zero becomes -80 dB, and 0.5 becomes
        // about -6 dB.
        float val = Mathf.Clamp((float)slider.value, 0.0001f, 1.0f);
        float tmpVal = 20.0f * Mathf.Log10(val);
        AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(tmpVal, -80.0f, 0.0f));

    }

    public void Slider_BGM(Slider slider)
    {
        // Scales the slider by the channel maximum before converting, the inverse of OnEnable; the
        // outer clamp to 0 dB stops a maximum above 1 from boosting the mixer.
        float val = Mathf.Clamp((float)slider.value * AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol);
        float tmpVal = 20.0f * Mathf.Log10(val);
        AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(tmpVal, -80.0f, 0.0f));
    }

    public void Slider_SE(Slider slider)
    {
        float val = Mathf.Clamp((float)slider.value * AudioManager.seMaxVol, 0.0001f, AudioManager.seMaxVol);
        float tmpVal = 20.0f * Mathf.Log10(val);
        AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(tmpVal, -80.0f, 0.0f));
    }
}
