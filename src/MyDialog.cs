/*
 * Shows modal popup dialogs as coroutines that a caller starts and waits on, while UI buttons call
 * the Decide methods to end them. Each Show method activates a dialog object, sets its AlphaMotion
 * motiontype to 1 and fills in its text. It then polls the shared decide flag once per frame. When
 * decide is set, it sets motiontype to 2, waits for GetAnimationEnd, deactivates the object and
 * clears decide and showDialog. The notify dialog is the exception: it waits on no decision and is
 * closed by a separate HideDialogNOTIFY call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyDialog : MonoBehaviour
{
    /// <summary>
    /// LL and SS each pick their own DialogClass set; S, M and L all fall through to the default
    /// set.
    /// </summary>
    public enum POPSIZE
    {
        SS,
        S,
        M,
        L,
		LL,
    }

    /// <summary>
    /// Groups the inspector references for one dialog variant; scrollRect and contentSizeFitter may
    /// stay unassigned, and only the LL branches read them.
    /// </summary>
    [System.Serializable]
    public class DialogClass
    {
        public GameObject obj;
        public Text text;
        public Text titleText;
        public ScrollRect scrollRect;
        public ContentSizeFitter contentSizeFitter;
    }

    [SerializeField]
    private DialogClass yesno;
    [SerializeField]
    private DialogClass yesno_SS;
    [SerializeField]
    private DialogClass yesno_LL;

    [SerializeField]
    private GameObject ok;
    [SerializeField]
    private Text okText;

    [SerializeField]
    private DialogClass close;
    [SerializeField]
    private DialogClass close_SS;
    [SerializeField]
    private DialogClass close_LL;

    [SerializeField]
    private GameObject notify;
	[SerializeField]
	private Text notifyText;
	

	/// <summary>
	/// retFlag keeps the last yes/no answer, decide is raised by the Decide methods and cleared by
	/// the closing coroutine, and showDialog stays true from the start of a Show call until that
	/// dialog is closed.
	/// </summary>
	private bool retFlag;
    private bool decide;
    private bool showDialog;

	void Start()
	{
		
	}

	/// <summary>
	/// Meaningful once a ShowDialogYESNO coroutine has finished; it keeps the previous answer until
	/// the next DecideYESNO call and starts as false.
	/// </summary>
	public bool GetReturnYESNO()
	{
		return retFlag;
	}

    /// <summary>
    /// A caller yields on this coroutine and then reads GetReturnYESNO; the font sizes and line
    /// spacings apply only in this dialog.
    /// </summary>
    public IEnumerator ShowDialogYESNO(string text, string titleText="", MyDialog.POPSIZE popsize = MyDialog.POPSIZE.M, int fontSize = 24, float lineSpacing = 1.0f, int titleFontSize = 36, float titleLineSpacing = 1.0f)
    {
        showDialog = true;

        GameObject popobj = null;
        Text popText = null;
        Text poptitleText = null;
        ScrollRect popscrollRect = null;
        ContentSizeFitter popcontentSizeFitter = null;
        // With popsize M, the else branch uses yesno and leaves the scroll and fitter references
        // null, so the resizing steps below are skipped.
        if (popsize == POPSIZE.LL)
        {
            popobj = yesno_LL.obj;
            popText = yesno_LL.text;
            poptitleText = yesno_LL.titleText;
            popscrollRect = yesno_LL.scrollRect;
            popcontentSizeFitter = yesno.contentSizeFitter;
        }
        else if (popsize == POPSIZE.SS)
        {
            popobj = yesno_SS.obj;
            popText = yesno_SS.text;
            poptitleText = yesno_SS.titleText;
        }
        else
        {
            popobj = yesno.obj;
            popText = yesno.text;
            poptitleText = yesno.titleText;
        }

        popobj.SetActive(true);
        // The dialog object must carry an AlphaMotion component, or the next line throws.
        AlphaMotion popAlphaMotion = popobj.GetComponent<AlphaMotion>();
        popAlphaMotion.motiontype = 1;

		popText.text = text;
		popText.fontSize = fontSize;
		popText.lineSpacing = lineSpacing;
        // Sizes the text rect to its preferred height so the scroll content covers every line,
        // then scrolls to the top, since a normalized position of 1 is the top edge.
        if (popscrollRect != null)
        {
            popText.rectTransform.sizeDelta = new Vector2(popText.rectTransform.sizeDelta.x, popText.preferredHeight );
        }
        if (popscrollRect != null)
        {
            popscrollRect.verticalNormalizedPosition = 1;
        }
        if (popcontentSizeFitter != null)
        {
            popcontentSizeFitter.SetLayoutVertical();
        }
        if (poptitleText != null)
        {
            poptitleText.text = titleText;
            poptitleText.fontSize = titleFontSize;
            poptitleText.lineSpacing = titleLineSpacing;
        }

        // A decide left raised by a Decide call made while no dialog was waiting ends this loop on
        // its first frame.
        while (true)
        {
            if (decide == true)
            {
                // Resets the end flag before switching motiontype, so the next loop waits for the
                // end of this animation.
                popAlphaMotion.SetAnimationEnd(false);
                popAlphaMotion.motiontype = 2;
                break;
            }


            yield return null;
        }
        while (true)
        {
            if (popAlphaMotion.GetAnimationEnd() == true) break;

            yield return null;
        }

        // Clearing decide here lets the next dialog wait for a fresh decision.
        popobj.SetActive(false);
        decide = false;
        showDialog = false;

        yield break;
    }

    /// <summary>
    /// Uses a single fixed object with no size variants and no title.
    /// </summary>
    public IEnumerator ShowDialogOK(string text)
    {
        showDialog = true;

        ok.SetActive(true);
        AlphaMotion popAlphaMotion = ok.GetComponent<AlphaMotion>();
        popAlphaMotion.motiontype = 1;

		okText.text = text;

        while (true)
        {
            if (decide == true)
            {
                popAlphaMotion.SetAnimationEnd(false);
                popAlphaMotion.motiontype = 2;
                break;
            }


            yield return null;
        }
        while (true)
        {
            if (popAlphaMotion.GetAnimationEnd() == true) break;

            yield return null;
        }

		ok.SetActive(false);
		decide = false;
        showDialog = false;

        yield break;
    }

    /// <summary>
    /// Follows the same flow as ShowDialogYESNO without the font parameters, and it records no
    /// answer.
    /// </summary>
    public IEnumerator ShowDialogCLOSE(string text, string titleText = "", POPSIZE popsize = POPSIZE.M)
    {
        showDialog = true;

        Text popTitleText = null;
        ScrollRect popscrollRect = null;
        ContentSizeFitter popcontentSizeFitter = null;
        GameObject popobj = null;
        Text popText = null;
        if (popsize == POPSIZE.LL)
        {
            popobj = close_LL.obj;
            popText = close_LL.text;
            popTitleText = close_LL.titleText;
            popscrollRect = close_LL.scrollRect;
            popcontentSizeFitter = close_LL.contentSizeFitter;
        }
        else if (popsize == POPSIZE.SS)
        {
            popobj = close_SS.obj;
            popText = close_SS.text;
            popTitleText = close_SS.titleText;
        }
        else
        {
            popobj = close.obj;
            popText = close.text;
            popTitleText = close.titleText;
        }

        popobj.SetActive(true);
        AlphaMotion popAlphaMotion = popobj.GetComponent<AlphaMotion>();
        popAlphaMotion.motiontype = 1;

        popText.text = text;
        if (popscrollRect != null)
        {
            popText.rectTransform.sizeDelta = new Vector2(popText.rectTransform.sizeDelta.x, popText.preferredHeight);
        }
        if (popscrollRect != null)
        {
            popscrollRect.verticalNormalizedPosition = 1;
        }
        if (popcontentSizeFitter != null)
        {
            popcontentSizeFitter.SetLayoutVertical();
        }
        if (popTitleText != null)
        {
            popTitleText.text = titleText;
        }

        while (true)
        {
            if (decide == true)
            {
                popAlphaMotion.SetAnimationEnd(false);
                popAlphaMotion.motiontype = 2;
                break;
            }


            yield return null;
        }
        while (true)
        {
            if (popAlphaMotion.GetAnimationEnd() == true) break;

            yield return null;
        }
		popobj.SetActive(false);
		decide = false;
        showDialog = false;

        yield break;
    }

    /// <summary>
    /// Returns as soon as the animation reports its end, leaving the notify dialog visible and
    /// showDialog true until HideDialogNOTIFY runs.
    /// </summary>
    public IEnumerator ShowDialogNOTIFY(string text)
    {
        showDialog = true;

		notify.SetActive(true);
        AlphaMotion popAlphaMotion = notify.GetComponent<AlphaMotion>();
        popAlphaMotion.motiontype = 1;
		
		notifyText.text = text;

        while (true)
        {
            if (popAlphaMotion.GetAnimationEnd() == true) break;

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Neither reads nor clears decide, so it is only the matching close for ShowDialogNOTIFY.
    /// </summary>
    public IEnumerator HideDialogNOTIFY()
    {
        AlphaMotion popAlphaMotion = notify.GetComponent<AlphaMotion>();
        popAlphaMotion.SetAnimationEnd(false);
        popAlphaMotion.motiontype = 2;

        while (true)
        {
            if (popAlphaMotion.GetAnimationEnd() == true) break;

            yield return null;
        }
        notify.SetActive(false);
        showDialog = false;

        yield break;
    }
	
    /// <summary>
    /// Stores the answer before raising decide, so the waiting coroutine sees the answer when it
    /// wakes.
    /// </summary>
    public void DecideYESNO(bool flag)
    {
        retFlag = flag;
        decide = true;
    }

    public void DecideOK()
    {
        decide = true;
    }

    public void DecideCLOSE()
    {
        decide = true;
	}

    /// <summary>
    /// All dialogs share one decide flag, so callers can poll this to avoid opening a second dialog
    /// while one is still showing.
    /// </summary>
    public bool GetShowDialog()
    {
        return showDialog;
    }
}
