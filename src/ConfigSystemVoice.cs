/*
 * Shows the sprite of the selected system voice character and lets horizontal input from a button
 * slider cycle through the characters, wrapping at both ends. The index lives in the static
 * AudioManager.sysvoiceCharaNo, so the image is refreshed on Awake, on OnEnable and whenever
 * Config.initConfig is raised, while Config.upDateStop gates the input handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigSystemVoice : MonoBehaviour
{
    private AudioManager audiomanager;

    public MyButtonSliderEvent mybutontslider;
    [SerializeField] private Image targetImage;
    [SerializeField] private Sprite[] sprites;

    // Use this for initialization
    void Awake()
    {
        audiomanager = AudioManager.Instance;

        // sprites must hold at least sysvoiceCharaMax + 1 entries, since the index runs from 0 to
        // sysvoiceCharaMax inclusive.
        targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
        targetImage.SetNativeSize();
    }

    void OnEnable()
    {
        targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
        targetImage.SetNativeSize();
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Checked in both Update and FixedUpdate, so a raised flag is picked up by the next frame
        // or physics step.
        if (Config.initConfig)
        {
            Init();
        }

        if(Config.upDateStop == false)
        {
            Active();
        }
    }

    void FixedUpdate()
    {
        if (Config.initConfig)
        {
            Init();
        }
    }

    void Init()
    {
        targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
        targetImage.SetNativeSize();
    }
    void Active()
    {
        Vector2 input = mybutontslider.GetMove();

        // Any nonzero horizontal input marks the settings as changed, plays the select sound and
        // moves one step.
        if (input.x != 0)
        {
            Config.changeParam = true;

            //特殊処理
            bool seFlag = true;

            if (seFlag)
            {
                StartCoroutine(audiomanager.PlaySysSE("sysse_select"));
            }

            if (input.x < 0)
            {
                AudioManager.sysvoiceCharaNo--;
                // Wraps around: with a maximum of 3, stepping left from 0 goes to 3, and stepping
                // right from 3 returns to 0.
                if (AudioManager.sysvoiceCharaNo < 0)
                {
                    AudioManager.sysvoiceCharaNo = AudioManager.sysvoiceCharaMax;
                }
            }
            else
            if (input.x > 0)
            {
                AudioManager.sysvoiceCharaNo++;
                if (AudioManager.sysvoiceCharaNo > AudioManager.sysvoiceCharaMax)
                {
                    AudioManager.sysvoiceCharaNo = 0;
                }
            }

            targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
            targetImage.SetNativeSize();
        }

        if (!Input.GetButtonDown("Circle"))
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
            }
        }
    }
}
