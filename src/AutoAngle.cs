/*
 * Turns the object's local Euler angles from a start angle to the end angles in equal per-frame
 * steps, taking the shorter way round on each axis. Awake, OnEnable and StartAutoAngle each reset
 * the frame counter and compute the three steps. Update then calls ChangeAngle every frame until
 * it writes the end angles and sets changeangleend. The turn lasts time frames when
 * calculationFrameRate is set; otherwise time is milliseconds, turned into frames with
 * Application.targetFrameRate. With noStartAngle set, Awake and OnEnable do nothing, so only
 * StartAutoAngle starts a turn.
 */
using UnityEngine;

public class AutoAngle : MonoBehaviour
{
    public bool calculationFrameRate = false;
    public bool noStartAngle=false;
    /// <summary>
    /// Target local angles; the shortest-way test expects them in the 0 to 360 range that
    /// localEulerAngles reports.
    /// </summary>
    public float endanglex,endangley, endanglez;
    private float addanglex,addangley,addanglez;

    public int time = 0;

    /// <summary>
    /// Start rotation captured in Awake; OnEnable puts the object back here before each turn.
    /// </summary>
    private Vector3 initangle;
    /// <summary>
    /// Updates since the last reset; ChangeAngle does nothing while it is 0 and ends the turn once
    /// it passes the step count.
    /// </summary>
    private int framecount;
    /// <summary>
    /// True when no turn is running; starts true so nothing moves until a turn is set up.
    /// </summary>
    private bool changeangleend = true;

    void Awake()
    {
        if (!noStartAngle)
        {
            changeangleend = false;
            initangle = this.transform.localEulerAngles;

            framecount = 0;
            // Works out the signed difference the short way round. Example: start 350, end 10
            // gives 340, which is over 180, so the difference becomes 10 + 360 - 350 = +20,
            // turning up through 360 instead of down by 340.
            if (this.transform.localEulerAngles.x > endanglex)
            {
                addanglex = initangle.x - endanglex;
                if (addanglex > 180)
                {
                    addanglex = endanglex + 360 - initangle.x;
                } else
                {
                    addanglex = -addanglex;
                }
            }
            else
            {
                // Example: start 10, end 350 gives 340, which is over 180, so the difference
                // becomes -(10 + 360 - 350) = -20, turning down through 0.
                addanglex = endanglex - initangle.x;
                if (addanglex > 180)
                {
                    addanglex = -(initangle.x + 360 - endanglex);
                }
            }
            if (calculationFrameRate)
            {
                addanglex = addanglex / time;
            }
            else
            {
                // Spreads the difference over the frame count. Example: time 500 at a target of 60
                // fps gives 30 frames, so a +20 difference steps about 0.667 degrees a frame.
                // Length is counted in frames, so at a lower real frame rate the turn takes
                // longer.
                addanglex = addanglex / (time / 1000f * Application.targetFrameRate);
            }

            if (this.transform.localEulerAngles.y > endangley)
            {
                addangley = initangle.y - endangley;
                if (addangley > 180)
                {
                    addangley = endangley + 360 - initangle.y;
                } else
                {
                    addangley = -addangley;
                }
            }
            else
            {
                addangley = endangley - initangle.y;
                if (addangley > 180)
                {
                    addangley = -(initangle.y + 360 - endangley);
                }
            }
            if (calculationFrameRate)
            {
                addangley = addangley / time;
            }
            else
            {
                addangley = addangley / (time / 1000f * Application.targetFrameRate);
            }

            if (this.transform.localEulerAngles.z > endanglez)
            {
                addanglez = initangle.z - endanglez;
                if (addanglez > 180)
                {
                    addanglez = endanglez + 360 - initangle.z;
                }
                else
                {
                    addanglez = -addanglez;
                }
            }
            else
            {
                addanglez = endanglez - initangle.z;
                if (addanglez > 180)
                {
                    addanglez = -(initangle.z + 360 - endanglez);
                }
            }
            if (calculationFrameRate)
            {
                addanglez = addanglez / time;
            }
            else
            {
                addanglez = addanglez / (time / 1000f * Application.targetFrameRate);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }
    void OnDisable()
    {
        if (!noStartAngle)
        {
            changeangleend = false;
        }
    }

    /// <summary>
    /// Restarts the turn from the Awake start angle on each enable, so a reused object turns again
    /// from the same place rather than from where it stopped.
    /// </summary>
    void OnEnable()
    {
        if (!noStartAngle)
        {
            changeangleend = false;
            // Restore first, because the comparisons below read localEulerAngles, not initangle.
            this.transform.localEulerAngles = initangle;
            framecount = 0;
            if (this.transform.localEulerAngles.x > endanglex)
            {
                addanglex = initangle.x - endanglex;
                if (addanglex > 180)
                {
                    addanglex = endanglex + 360 - initangle.x;
                }
                else
                {
                    addanglex = -addanglex;
                }
            }
            else
            {
                addanglex = endanglex - initangle.x;
                if (addanglex > 180)
                {
                    addanglex = -(initangle.x + 360 - endanglex);
                }
            }
            if (calculationFrameRate)
            {
                addanglex = addanglex / time;
            }
            else
            {
                addanglex = addanglex / (time / 1000f * Application.targetFrameRate);
            }

            if (this.transform.localEulerAngles.y > endangley)
            {
                addangley = initangle.y - endangley;
                if (addangley > 180)
                {
                    addangley = endangley + 360 - initangle.y;
                }
                else
                {
                    addangley = -addangley;
                }
            }
            else
            {
                addangley = endangley - initangle.y;
                if (addangley > 180)
                {
                    addangley = -(initangle.y + 360 - endangley);
                }
            }
            if (calculationFrameRate)
            {
                addangley = addangley / time;
            }
            else
            {
                addangley = addangley / (time / 1000f * Application.targetFrameRate);
            }

            if (this.transform.localEulerAngles.z > endanglez)
            {
                addanglez = initangle.z - endanglez;
                if (addanglez > 180)
                {
                    addanglez = endanglez + 360 - initangle.z;
                }
                else
                {
                    addanglez = -addanglez;
                }
            }
            else
            {
                addanglez = endanglez - initangle.z;
                if (addanglez > 180)
                {
                    addanglez = -(initangle.z + 360 - endanglez);
                }
            }
            if (calculationFrameRate)
            {
                addanglez = addanglez / time;
            }
            else
            {
                addanglez = addanglez / (time / 1000f * Application.targetFrameRate);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!changeangleend)
        {
            ChangeAngle();
        }
        // framecount keeps counting after the turn ends; only OnEnable, Awake or StartAutoAngle
        // reset it.
        framecount++;
    }
    /// <summary>
    /// The first Update after a reset only counts. Each later frame adds one step, and once
    /// framecount passes the step count the end angles are written exactly, replacing the last
    /// extra step and any float drift. Example: with 30 steps, counts 1 to 31 each add a step and
    /// count 31 then snaps.
    /// </summary>
    private void ChangeAngle()
    {
        if (framecount != 0)
        {
            transform.AddEulerAngles(addanglex, addangley, addanglez);
            if (calculationFrameRate)
            {
                if (framecount > time)
                {
                    transform.SetEulerAngles(endanglex, endangley, endanglez);
                    changeangleend = true;
                }
            }
            else
            {
                if (framecount > time / 1000f * Application.targetFrameRate)
                {
                    transform.SetEulerAngles(endanglex, endangley, endanglez);
                    changeangleend = true;
                }
            }
        }
    }
    /// <summary>
    /// The turn runs from Update, not from a coroutine, so this call does not halt it.
    /// </summary>
    public void AutoAngleStopAllCoroutines()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Starts a turn from vec at once, whatever noStartAngle is. The start is kept in a local, so a
    /// later OnEnable still returns to the angle captured in Awake.
    /// </summary>
    public void StartAutoAngle(Vector3 vec)
    {
        changeangleend = false;
        // Sets the rotation to vec, and the steps below are computed from it, as Awake does from
        // the rotation it captures.
        this.transform.localEulerAngles = vec;
        // Reading back gives the angles in 0 to 360 as the transform reports them, so a vec x of
        // -10 is compared as 350.
        Vector3 initangle = this.transform.localEulerAngles;
        framecount = 0;
        if (this.transform.localEulerAngles.x > endanglex)
        {
            addanglex = initangle.x - endanglex;
            if (addanglex > 180)
            {
                addanglex = endanglex + 360 - initangle.x;
            }
            else
            {
                addanglex = -addanglex;
            }
        }
        else
        {
            addanglex = endanglex - initangle.x;
            if (addanglex > 180)
            {
                addanglex = -(initangle.x + 360 - endanglex);
            }
        }
        if (calculationFrameRate)
        {
            addanglex = addanglex / time;
        }
        else
        {
            addanglex = addanglex / (time / 1000f * Application.targetFrameRate);
        }

        if (this.transform.localEulerAngles.y > endangley)
        {
            addangley = initangle.y - endangley;
            if (addangley > 180)
            {
                addangley = endangley + 360 - initangle.y;
            }
            else
            {
                addangley = -addangley;
            }
        }
        else
        {
            addangley = endangley - initangle.y;
            if (addangley > 180)
            {
                addangley = -(initangle.y + 360 - endangley);
            }
        }
        if (calculationFrameRate)
        {
            addangley = addangley / time;
        }
        else
        {
            addangley = addangley / (time / 1000f * Application.targetFrameRate);
        }

        if (this.transform.localEulerAngles.z > endanglez)
        {
            addanglez = initangle.z - endanglez;
            if (addanglez > 180)
            {
                addanglez = endanglez + 360 - initangle.z;
            }
            else
            {
                addanglez = -addanglez;
            }
        }
        else
        {
            addanglez = endanglez - initangle.z;
            if (addanglez > 180)
            {
                addanglez = -(initangle.z + 360 - endanglez);
            }
        }
        if (calculationFrameRate)
        {
            addanglez = addanglez / time;
        }
        else
        {
            addanglez = addanglez / (time / 1000f * Application.targetFrameRate);
        }
    }
}
