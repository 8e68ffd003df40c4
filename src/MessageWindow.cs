/*
 * Slides and fades a message window toward a show or hide end position, counting frames rather
 * than seconds. MessageShow and MessageHide reset the frame counter, work out a per-frame step
 * toward the target and set flags. Update reads those flags and advances one step per frame
 * through ShowMovePos or HideMovePos. The move ends when the frame target is reached or when
 * ADVManager's skip flags cut it short. Positions use anchoredPosition when rectTransformMode is
 * set and localPosition otherwise. The static show and active flags are shared by every instance:
 * show holds the last requested state, and active turns true only when a show completes.
 */
using UnityEngine;
using UnityEngine.UI;


public class MessageWindow : MonoBehaviour
{
    /// <summary>
    /// Read in Awake to choose the position source; setting it to true later leaves rectTransform
    /// unassigned.
    /// </summary>
    public bool rectTransformMode = false;

    bool showmovepos = false;
    public int showendposx;
    public int showendposy;
    /// <summary>
    /// Durations are in milliseconds and become a frame count as time / 1000 *
    /// Application.targetFrameRate. For example, 500 ms at 60 fps gives 30 frames.
    /// </summary>
    public int showtime;

    bool hidemovepos = false;
    public int hideendposx;
    public int hideendposy;
    public int hidetime;

    /// <summary>
    /// Set when a move reaches its end, and Update stops stepping until MessageShow or MessageHide
    /// clears it again.
    /// </summary>
    bool moveposend;
    Vector3 initpos;
    float addposx, addposy;
    int framecount;

    public Button[] enableButtons;
    public static bool active;
    public static bool show;

    CanvasGroup canvasgroup;
    RectTransform rectTransform;

    void Awake()
    {
        canvasgroup = GetComponent<CanvasGroup>();
        if (rectTransformMode)
        {
            rectTransform = GetComponent<RectTransform>();
            initpos = rectTransform.anchoredPosition;
        }
        else
        {
            initpos = transform.localPosition;
        }
        // Awake and then OnEnable both call InitShow, so on first activation the window is placed
        // at initpos twice.
        InitShow();
    }

    void Start()
    {
    }

    void OnEnable()
    {
        InitShow();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        if (!moveposend)
        {
            // framecount is raised only after the step, so the first step sees 0 and the show's
            // alpha starts at 0.
            if (showmovepos)
            {
                ShowMovePos();
                framecount++;
            }
            else if (hidemovepos)
            {
                HideMovePos();
                framecount++;
            }
        }
    }

    public void MessageShow()
    {
        // Ignored while a show is already requested, so repeated calls do not restart the slide;
        // MessageHide clears the flag.
        if (!showmovepos)
        {
            InitShow();
            showmovepos = true;
            hidemovepos = false;
            moveposend = false;
            active = false;
            show = true;
        }
    }

    public void MessageHide()
    {
        if (!hidemovepos)
        {
            InitHide();
            showmovepos = false;
            hidemovepos = true;
            moveposend = false;
            active = false;
            show = false;
        }
    }

    void ShowMovePos()
    {
        if (rectTransformMode)
        {
            rectTransform.AddAnchoredPosition(addposx, addposy);
        }
        else
        {
            transform.AddLocalPosition(addposx, addposy, 0f);
        }
        // Alpha rises in a straight line with frames: with 30 frames, frame 15 gives 15 / 30 =
        // 0.5.
        canvasgroup.alpha = framecount / (showtime / 1000.0f * Application.targetFrameRate);
        // If showtime is 0, or targetFrameRate is zero or below, the frame target is not positive,
        // so the first step meets it and the window snaps to its end.
        if (framecount >= showtime / 1000.0f * Application.targetFrameRate || (ADVManager.skip || ADVManager.skipToPoint))
        {
            if (rectTransformMode)
            {
                rectTransform.SetAnchoredPositionX(showendposx);
                rectTransform.SetAnchoredPositionY(showendposy);
            }
            else
            {
                transform.SetLocalPositionX(showendposx);
                transform.SetLocalPositionY(showendposy);
            }
            canvasgroup.alpha = 1;
            moveposend = true;
            active = true;
            for (int i = 0; i < enableButtons.Length; i++)
            {
                enableButtons[i].interactable = true;
            }
        }
    }

    void HideMovePos()
    {
        if (rectTransformMode)
        {
            rectTransform.AddAnchoredPosition(addposx, addposy);
        }
        else
        {
            transform.AddLocalPosition(addposx, addposy, 0f);
        }
        // Alpha is 1 - 2 * fraction, so in a 30-frame hide it reaches 0 at frame 15. It then goes
        // negative while the slide continues.
        canvasgroup.alpha = 1 - (framecount / (hidetime / 1000.0f * Application.targetFrameRate)) * 2;
        if (framecount >= hidetime / 1000.0f * Application.targetFrameRate || (ADVManager.skip || ADVManager.skipToPoint))
        {
            if (rectTransformMode)
            {
                rectTransform.SetAnchoredPositionX(hideendposx);
                rectTransform.SetAnchoredPositionY(hideendposy);
            }
            else
            {
                transform.SetLocalPositionX(hideendposx);
                transform.SetLocalPositionY(hideendposy);
            }
            canvasgroup.alpha = 0;
            moveposend = true;
            active = false;
        }
        else if (ADVManager.universal)
        {
            if (rectTransformMode)
            {
                rectTransform.SetAnchoredPositionX(hideendposx);
                rectTransform.SetAnchoredPositionY(hideendposy);
            }
            else
            {
                transform.SetLocalPositionX(hideendposx);
                transform.SetLocalPositionY(hideendposy);
            }
            moveposend = true;
            active = false;
        }
    }

    void InitShow()
    {
        moveposend = false;
        framecount = 0;

        if (rectTransformMode)
        {
            rectTransform.anchoredPosition = initpos;
        }
        else
        {
            transform.localPosition = initpos;
        }

        //計算
        if (rectTransformMode)
        {
            // Both branches give end minus current position. For example, going from x 200 to
            // showendposx 50 gives -150, which over 30 frames is -5 per frame.
            if (rectTransform.anchoredPosition.x > showendposx)
            {
                addposx = -(rectTransform.anchoredPosition.x - showendposx);
            }
            else
            {
                addposx = showendposx - rectTransform.anchoredPosition.x;
            }
            addposx = addposx / (showtime / 1000.0f * Application.targetFrameRate);

            if (rectTransform.anchoredPosition.y > showendposy)
            {
                addposy = -(rectTransform.anchoredPosition.y - showendposy);
            }
            else
            {
                addposy = showendposy - rectTransform.anchoredPosition.y;
            }
            addposy = addposy / (showtime / 1000.0f * Application.targetFrameRate);
        }
        else
        {
            if (transform.localPosition.x > showendposx)
            {
                addposx = -(transform.localPosition.x - showendposx);
            }
            else
            {
                addposx = showendposx - transform.localPosition.x;
            }
            addposx = addposx / (showtime / 1000.0f * Application.targetFrameRate);

            if (transform.localPosition.y > showendposy)
            {
                addposy = -(transform.localPosition.y - showendposy);
            }
            else
            {
                addposy = showendposy - transform.localPosition.y;
            }
            addposy = addposy / (showtime / 1000.0f * Application.targetFrameRate);
        }
    }

    void InitHide()
    {
        // Buttons stop responding as soon as hiding starts; only a completed show turns them back
        // on.
        for (int i = 0; i < enableButtons.Length; i++)
        {
            enableButtons[i].interactable = false;
        }
        // Unlike InitShow, this starts from the current position, so hiding during an unfinished
        // show carries on from that point.
        moveposend = false;
        framecount = 0;

        //計算
        if (rectTransformMode)
        {
            if (rectTransform.anchoredPosition.x > hideendposx)
            {
                addposx = -(rectTransform.anchoredPosition.x - hideendposx);
            }
            else
            {
                addposx = hideendposx - rectTransform.anchoredPosition.x;
            }
            addposx = addposx / (hidetime / 1000.0f * Application.targetFrameRate);

            if (rectTransform.anchoredPosition.y > hideendposy)
            {
                addposy = -(rectTransform.anchoredPosition.y - hideendposy);
            }
            else
            {
                addposy = hideendposy - rectTransform.anchoredPosition.y;
            }
            addposy = addposy / (hidetime / 1000.0f * Application.targetFrameRate);
        }
        else
        {
            if (transform.localPosition.x > hideendposx)
            {
                addposx = -(transform.localPosition.x - hideendposx);
            }
            else
            {
                addposx = hideendposx - transform.localPosition.x;
            }
            addposx = addposx / (hidetime / 1000.0f * Application.targetFrameRate);

            if (transform.localPosition.y > hideendposy)
            {
                addposy = -(transform.localPosition.y - hideendposy);
            }
            else
            {
                addposy = hideendposy - transform.localPosition.y;
            }
            addposy = addposy / (hidetime / 1000.0f * Application.targetFrameRate);
        }
    }

    public void MessageWindowOnOff()
    {
        // Toggles on the static show flag, so with several windows the choice follows the one last
        // shown or hidden.
        if (show)
        {
            MessageHide();
        }
        else
        {
            MessageShow();
        }
    }
}
