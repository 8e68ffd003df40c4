/*
 * Shows a badge for the current auto, skip or force-skip mode, which it reads each frame from
 * static flags on ADVManager. In Update, CheckAutoSkipMode first swaps the sprite and resets the
 * blink when the mode changes, and then AutoSkipAlphaMotion steps the image alpha. AutoSkipShow
 * and AutoSkipHide are coroutines that fade the whole group through its CanvasGroup while stepping
 * its x position. The show and hide flags let a later call stop one that is still running, and a
 * hide that is not refused clears the cached mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AutoSkip : MonoBehaviour
{
    [SerializeField] Sprite auto_spr = null;
    [SerializeField] Sprite skip_spr = null;
    [SerializeField] Sprite forceskip_spr = null;

    bool auto = false;
    bool skip = false;
    bool forceskip = false;

    Image image = null;
    CanvasGroup canvasgroup = null;

    float alpha = 0;
    int frame = 0;

    bool show = false;
    bool hide = false;

    float initposx = 0f;

    /// <summary>
    /// Needs an Image and a CanvasGroup on the same object; initposx is the resting x that a
    /// finished hide snaps back to.
    /// </summary>
    void Start()
    {
        image = GetComponent<Image>();
        canvasgroup = GetComponent<CanvasGroup>();
        initposx = transform.localPosition.x;
    }

    void Update()
    {
        CheckAutoSkipMode();
        AutoSkipAlphaMotion();
    }

    public IEnumerator AutoSkipShow()
    {
        show = true;
        hide = false;
        yield return null;

        // Stops early if AutoSkipHide clears show. At 0.05 per frame a fade from 0 takes about 20
        // frames, passing -4.4 to AddLocalPositionX each time, about -88 in all.
        while (canvasgroup.alpha < 1.0f && show == true)
        {
            canvasgroup.alpha += 0.05f;
            transform.AddLocalPositionX(-4.4f);
            yield return null;
        }

        show = false;
    }

    public IEnumerator AutoSkipHide()
    {
        // Leaves the badge up while either mode is still active in ADVManager.
        if (ADVManager.skip || ADVManager.auto)
        {
            yield break;
        }

        hide = true;
        show = false;
        yield return null;

        while (canvasgroup.alpha > 0.0f && hide == true)
        {
            canvasgroup.alpha -= 0.05f;
            transform.AddLocalPositionX(4.4f);
            yield return null;
        }

        // Only a hide that AutoSkipShow did not cut short snaps x back, which removes drift from
        // the per-frame steps.
        if (hide)
        {
            transform.SetLocalPositionX(initposx);
        }

        hide = false;

        // Clearing the cached modes makes CheckAutoSkipMode treat the next active mode as new, so
        // it applies that mode's sprite and blink again.
        skip = false;
        forceskip = false;
        auto = false;

        image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
    }

    void AutoSkipAlphaMotion()
    {
        if (frame == -1)
        {
            frame = 0;
        }

        // Skip blink runs a 35-frame cycle (frames 0 to 34) and steps alpha by 0.2 only in the
        // first 5 frames. One cycle fades the image fully in and the next fades it out, with a
        // 30-frame hold in between.
        if (forceskip || skip)
        {
            float a = 0f;

            if (frame > 34)
            {
                frame = 0;
            }

            if (frame < 5)
            {
                a = image.color.a + alpha;

                if (a >= 1f)
                {
                    a = 1f;
                    alpha = -alpha;
                }

                // The check for E catches tiny leftovers that print in exponent notation, so a
                // fade-out that stops just above zero still snaps to 0 and reverses.
                if (a <= 0f || a.ToString().IndexOf("E") != -1)
                {
                    a = 0f;
                    alpha = -alpha;
                }

                image.color = new Color(image.color.r, image.color.g, image.color.b, a);
            }
            frame++;
        }
        else if (auto)
        {
            // Auto blink uses the same steps at 0.1 over the first 10 of 90 frames, which gives a
            // slower pulse.
            float a = 0f;

            if (frame > 89)
            {
                frame = 0;
            }

            if (frame < 10)
            {
                a = image.color.a + alpha;

                if (a >= 1f)
                {
                    a = 1f;
                    alpha = -alpha;
                }

                if (a <= 0f || a.ToString().IndexOf("E") != -1)
                {
                    a = 0f;
                    alpha = -alpha;
                }

                image.color = new Color(image.color.r, image.color.g, image.color.b, a);
            }
            frame++;
        }
    }


    void CheckAutoSkipMode()
    {
        // Force skip wins over skip, and skip wins over auto. Each branch runs only when its mode
        // is entered, and no branch clears the state when every flag is off.
        if (ADVManager.forceskip && ADVManager.skip)
        {
            if (forceskip == false)
            {
                image.sprite = forceskip_spr;

                image.SetNativeSize();
                alpha = 0.2f;
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
                // -1 marks a fresh start; AutoSkipAlphaMotion turns it into 0 on the same frame
                // because Update calls this method first.
                frame = -1;

                forceskip = true;
                skip = false;
                auto = false;
            }
        }
        else if (ADVManager.skip)
        {
            if (skip == false)
            {
                image.sprite = skip_spr;

                image.SetNativeSize();
                alpha = 0.2f;
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
                frame = -1;

                skip = true;
                forceskip = false;
                auto = false;
            }
        }
        else if (ADVManager.auto)
        {
            if (auto == false)
            {
                image.sprite = auto_spr;

                image.SetNativeSize();
                alpha = 0.1f;
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
                frame = -1;

                auto = true;
                forceskip = false;
                skip = false;
            }
        }
    }
}
