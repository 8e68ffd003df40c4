/*
 * Changes the local scale's x and y toward endscalex and endscaley by a fixed step added once per
 * Update. The change lasts time frames, or time milliseconds converted through
 * Application.targetFrameRate. Awake records the starting scale, and OnEnable restores it and
 * recomputes the steps. Update calls ChangeScale until changescaleend is set, and it advances
 * framecount every call. ChangeScale snaps x and y to their targets once the count passes the
 * duration. StartAutoScale restarts the change from a given scale.
 */
using UnityEngine;

public class AutoScale : MonoBehaviour
{
    public bool calculationFrameRate;
    public bool noStartScale;

    public float endscalex;
    public float endscaley;
    public float endscalez;
    public int time;
    private Vector3 initscale;
    private float addscalex;
    private float addscaley;
    private float addscalez;
    /// <summary>
    /// Starts true, so nothing scales until Awake, OnEnable or StartAutoScale clears it;
    /// ChangeScale sets it once the duration has passed.
    /// </summary>
    private bool changescaleend = true;
    private int framecount;

    void Awake()
    {
        // With noStartScale set, none of this runs, and scaling waits for StartAutoScale.
        if (!noStartScale)
        {
            changescaleend = false;
            initscale = this.transform.localScale;

            framecount = 0;

            // Both branches give target minus current over the length in frames, e.g. x 1 to 2
            // over 20 frames gives 0.05 per step.
            if (transform.localScale.x > endscalex)
            {
                addscalex = -(this.transform.localScale.x - endscalex);
            }
            else
            {
                addscalex = endscalex - this.transform.localScale.x;
            }
            if (calculationFrameRate)
            {
                addscalex = addscalex / time;
            }
            else
            {
                addscalex = addscalex / (time / 1000f * Application.targetFrameRate);
            }

            if (transform.localScale.y > endscaley)
            {
                addscaley = -(this.transform.localScale.y - endscaley);
            }
            else
            {
                addscaley = endscaley - this.transform.localScale.y;
            }
            if (calculationFrameRate)
            {
                addscaley = addscaley / time;
            }
            else
            {
                addscaley = addscaley / (time / 1000f * Application.targetFrameRate);
            }

            if (transform.localScale.z > endscalez)
            {
                addscalez = -(this.transform.localScale.z - endscalez);
            }
            else
            {
                addscalez = endscalez - this.transform.localScale.z;
            }
            if (calculationFrameRate)
            {
                addscalez = addscalez / time;
            }
            else
            {
                addscalez = addscalez / (time / 1000f * Application.targetFrameRate);
            }
        }
    }

    void Start()
    {

    }
    void OnDisable()
    {
        // Clearing this on disable lets scaling run again on the next enable; with
        // noStartScale it is kept, so only scaling begun by StartAutoScale carries on.
        if (!noStartScale)
        {
            changescaleend = false;
        }
    }

    /// <summary>
    /// Runs after Awake on first activation and on every re-enable. It puts back the scale Awake
    /// recorded and recomputes the steps from it, so each enable replays the change.
    /// </summary>
    void OnEnable()
    {
        if (!noStartScale)
        {
            changescaleend = false;
            this.transform.localScale = initscale;
            framecount = 0;

            if (transform.localScale.x > endscalex)
            {
                addscalex = -(this.transform.localScale.x - endscalex);
            }
            else
            {
                addscalex = endscalex - this.transform.localScale.x;
            }
            if (calculationFrameRate)
            {
                addscalex = addscalex / time;
            }
            else
            {
                addscalex = addscalex / (time / 1000f * Application.targetFrameRate);
            }

            if (transform.localScale.y > endscaley)
            {
                addscaley = -(this.transform.localScale.y - endscaley);
            }
            else
            {
                addscaley = endscaley - this.transform.localScale.y;
            }
            if (calculationFrameRate)
            {
                addscaley = addscaley / time;
            }
            else
            {
                addscaley = addscaley / (time / 1000f * Application.targetFrameRate);
            }

            if (transform.localScale.z > endscalez)
            {
                addscalez = -(this.transform.localScale.z - endscalez);
            }
            else
            {
                addscalez = endscalez - this.transform.localScale.z;
            }
            if (calculationFrameRate)
            {
                addscalez = addscalez / time;
            }
            else
            {
                addscalez = addscalez / (time / 1000f * Application.targetFrameRate);
            }
        }
    }

    void Update()
    {
        if (!changescaleend)
        {
            ChangeScale();
        }
        framecount++;
    }

    private void ChangeScale()
    {
        // Frame 0 adds nothing. With time 20, steps are added on frames 1 to 21, which makes 21
        // steps, and the snap on frame 21 then sets x and y to their exact targets.
        if (framecount != 0)
        {
            this.transform.AddLocalScale(addscalex, addscaley, 0);
            if (calculationFrameRate)
            {
                if (framecount > time)
                {
                    this.transform.SetLocalScaleX(endscalex);
                    this.transform.SetLocalScaleY(endscaley);
                    changescaleend = true;
                }
            }
            else
            {
                // This compares against the float length, e.g. 500 ms at 60 is 30 frames, so
                // scaling ends on frame 31.
                if (framecount > (time / 1000f) * Application.targetFrameRate)
                {
                    this.transform.SetLocalScaleX(endscalex);
                    this.transform.SetLocalScaleY(endscaley);
                    changescaleend = true;
                }
            }
        }
    }
    public void AutoScaleStopAllCoroutines()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// vec becomes the current scale, but initscale is left alone, so a later enable still restores
    /// the scale that Awake recorded.
    /// </summary>
    public void StartAutoScale(Vector3 vec)
    {
        changescaleend = false;
        this.transform.localScale = vec;
        framecount = 0;
        if (transform.localScale.x > endscalex)
        {
            addscalex = -(this.transform.localScale.x - endscalex);
        }
        else
        {
            addscalex = endscalex - this.transform.localScale.x;
        }
        if (calculationFrameRate)
        {
            addscalex = addscalex / time;
        }
        else
        {
            addscalex = addscalex / (time / 1000f * Application.targetFrameRate);
        }

        if (transform.localScale.y > endscaley)
        {
            addscaley = -(this.transform.localScale.y - endscaley);
        }
        else
        {
            addscaley = endscaley - this.transform.localScale.y;
        }
        if (calculationFrameRate)
        {
            addscaley = addscaley / time;
        }
        else
        {
            addscaley = addscaley / (time / 1000f * Application.targetFrameRate);
        }

        if (transform.localScale.z > endscalez)
        {
            addscalez = -(this.transform.localScale.z - endscalez);
        }
        else
        {
            addscalez = endscalez - this.transform.localScale.z;
        }
        if (calculationFrameRate)
        {
            addscalez = addscalez / time;
        }
        else
        {
            addscalez = addscalez / (time / 1000f * Application.targetFrameRate);
        }
    }
}
