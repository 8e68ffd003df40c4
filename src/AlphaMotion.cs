/*
 * Fades the alpha of this object's CanvasGroup and/or Image once per frame, chosen by the
 * _canvasgroup and _image flags: up to alphaMax (Show), down to zero (Hide), or back and forth
 * between alphaMin and alphaMax (Loop). Awake and OnEnable reset the counters, restore or inherit
 * the starting alpha, and on every enable the motion starts over from initalpha. Update waits out
 * the delay and the first frame, then runs the chosen action until it sets animationend. Show and
 * Hide set the shared Config.upDateStop flag while running, and it is cleared once when they end
 * or when the component is disabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlphaMotion : MonoBehaviour
{
    /// <summary>
    /// When true, Update turns this component off on the first frame after a Show or Hide finishes.
    /// </summary>
    public bool endDisable;

    public float alphaMin;
    /// <summary>
    /// Alpha change per frame: with 0.01, a fade from 0 to 1 takes 100 active frames. In Loop mode
    /// its sign flips at each bound.
    /// </summary>
    public float addalpha = 0.01f;
    public float alphaMax = 1.0f;

    /// <summary>
    /// Frames to wait before animating, counted from each enable.
    /// </summary>
    public int delay;

    Image image;
    CanvasGroup canvasgroup;

    public byte motiontype;// 0:None 1:Show 2:Hide 3:Loop

    /// <summary>Names of the motiontype values.</summary>
    public static class MOTION_TYPE
    {
        /// <summary>
        /// Matches case 2 in Update, the fade down to zero.
        /// </summary>
        public const byte FADE_OUT = 2;
    }

    public bool _canvasgroup;
    public bool _image;

    private bool animationend;

    public bool inheritance;
    public GameObject inheritanceObject;

    /// <summary>
    /// Alpha restored by OnEnable; if both flags are set, the Image value is read last and wins.
    /// </summary>
    private float initalpha;
    private int framecount;
    private int delayframecount;

    /// <summary>
    /// Makes sure Config.upDateStop is cleared only on the first frame after the animation ends.
    /// </summary>
    private bool vitainputchangeOnce;
    public bool vitainputNoChange;

    void Awake()
    {
        //シーンが呼ばれ直したので初期化
        vitainputchangeOnce = false;
        framecount = 0;
        delayframecount = 0;
        animationend = false;

        //アルファ値の取得
        image = this.gameObject.GetComponent<Image>();
        canvasgroup = this.gameObject.GetComponent<CanvasGroup>();

        // Both flags are independent, so one object can drive its CanvasGroup and its Image
        // together.
        if (_canvasgroup)
        {
            //アルファの初期値を設定
            initalpha = canvasgroup.alpha;
        }

        if (_image)
        {
            //アルファの初期値を設定
            initalpha = image.color.a;
        }

        //アルファの継承を行う場合何かオブジェクトから継承するのかを取得
        if (inheritance)
        {
            //アルファ値の数値を継承
            if (_canvasgroup)
            {
                canvasgroup.alpha = inheritanceObject.GetComponent<CanvasGroup>().alpha;
            }

            if (_image)
            {
                image.color = inheritanceObject.GetComponent<Image>().color;
            }
            // In Loop mode the step is copied with its current sign, so this object keeps moving
            // in the same direction as the source.
            if ((motiontype == 3) && (inheritanceObject.GetComponent<AlphaMotion>()))
            {
                //加算値の継承
                addalpha = inheritanceObject.GetComponent<AlphaMotion>().GetAddAlpha();
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnDisable()
    {
        //Disable時にAnimationEnd切ってあげないと画面戻った時とかにAnimationがとまる
        animationend = false;
        // Clearing this here keeps a disabled fade from leaving Config.upDateStop set.
        Config.upDateStop = false;
    }

    public void OnEnable()
    {
        //シーンが呼ばれ直したので初期化
        vitainputchangeOnce = false;
        framecount = 0;
        delayframecount = 0;
        animationend = false;


        // Resets to the alpha captured in Awake or by InitAlphaUpdate, so each enable replays the
        // fade from the same start.
        if (_canvasgroup)
        {
            //アルファの初期値を設定
            canvasgroup.alpha = initalpha;
        }

        if (_image)
        {
            //アルファの初期値を設定
            image.color = new Color(image.color.r, image.color.g, image.color.b, initalpha);
        }

        //アルファの継承を行う場合何かオブジェクトから継承するのかを取得
        if (inheritance)
        {
            //アルファ値の数値を継承
            if (_canvasgroup)
            {
                canvasgroup.alpha = inheritanceObject.GetComponent<CanvasGroup>().alpha;
            }

            if (_image)
            {
                image.color = inheritanceObject.GetComponent<Image>().color;
            }
            if ((motiontype == 3) && (inheritanceObject.GetComponent<AlphaMotion>()))
            {
                //加算値の継承
                addalpha = inheritanceObject.GetComponent<AlphaMotion>().GetAddAlpha();
            }
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Disabling does not stop this Update, so it returns here. OnDisable clears the stop flag
        // again.
        if (animationend && endDisable)
        {
            this.enabled = false;
            return;
        }

        // With delay 3, delayframecount is 0, 1, 2 on the first three Updates and 3 on the fourth,
        // which is the first to animate; with delay 0 the framecount check still skips the very
        // first Update.
        if (delay <= delayframecount)
        {
            //初めの１frameはアルファ値の調節を行わせないようにする
            if (framecount != 0)
            {
                if (!animationend)
                {
                    switch (motiontype)
                    {
                        //何もしない
                        case 0:
                            break;
                        //半透明から半白色への移行
                        case 1:
                            Config.upDateStop = true;
                            ShowAction();
                            break;
                        //半白色から半透明への移行
                        case 2:
                            Config.upDateStop = true;
                            HideAction();
                            break;
                        //半白色と半透明の繰り返し
                        case 3:
                            LoopAction();
                            break;
                    }
                }
                else
                {
                    if (!vitainputchangeOnce)
                    {
                        Config.upDateStop = false;
                        vitainputchangeOnce = true;
                    }
                }
            }
        }

        // Both counters grow every frame, even after the animation ends, and only enabling resets
        // them.
        framecount++;
        delayframecount++;
    }

    /// <summary>
    /// Adds addalpha each frame and clamps at alphaMax; reaching it ends the animation.
    /// </summary>
    void ShowAction()
    {
        //半透明から半白色への移行
        if (_canvasgroup)
        {
            canvasgroup.alpha += addalpha;
            if (canvasgroup.alpha >= alphaMax)
            {
                canvasgroup.alpha = alphaMax;
                animationend = true;
            }
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + addalpha);
            if (image.color.a >= alphaMax)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMax);
                animationend = true;
            }
        }
    }

    /// <summary>
    /// The lower bound is 0, not alphaMin, which only Loop uses.
    /// </summary>
    void HideAction()
    {
        //半白色から半透明への移行
        if (_canvasgroup)
        {
            canvasgroup.alpha -= addalpha;
            if (canvasgroup.alpha <= 0.0f)
            {
                canvasgroup.alpha = 0.0f;
                animationend = true;
            }
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - addalpha);
            if (image.color.a <= 0.0f)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
                animationend = true;
            }
        }
    }

    void LoopAction()
    {
        //半白色と半透明の繰り返し
        if (_canvasgroup)
        {
            canvasgroup.alpha += addalpha;

            // Testing the sign of addalpha keeps the alpha from being clamped again on the frame
            // right after a turn, while it still sits on the bound.
            if (canvasgroup.alpha >= alphaMax && addalpha > 0 || canvasgroup.alpha <= alphaMin && addalpha < 0)
            {
                if(canvasgroup.alpha >= alphaMax && addalpha > 0)
                {
                    canvasgroup.alpha = alphaMax;
                }
                else
                {
                    canvasgroup.alpha = alphaMin;
                }
                // Reversing the step turns the fade around; at 0.01 per frame between 0 and 1, one
                // full cycle takes about 200 frames.
                addalpha *= -1.0f;
            }
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + addalpha);
            if (image.color.a >= alphaMax && addalpha > 0)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMax);
                addalpha *= -1.0f;
            }
            else if (image.color.a <= alphaMin && addalpha < 0)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMin);
                addalpha *= -1.0f;
            }
        }
    }

    /// <summary>
    /// Read by other AlphaMotion objects that inherit from this one.
    /// </summary>
    public float GetAddAlpha()
    {
        return addalpha;
    }

    public bool GetAnimationEnd()
    {
        return animationend;
    }

    /// <summary>
    /// Setting true stops Show, Hide and Loop from running. Setting false again lets them continue
    /// from the current alpha.
    /// </summary>
    public void SetAnimationEnd(bool flag)
    {
        animationend = flag;
    }

    /// <summary>
    /// Stores the current alpha as the value the next OnEnable restores.
    /// </summary>
    public void InitAlphaUpdate()
    {
        if (_canvasgroup)
        {
            //アルファの初期値を設定
            initalpha = canvasgroup.alpha;
        }

        if (_image)
        {
            //アルファの初期値を設定
            initalpha = image.color.a;
        }
    }
}
