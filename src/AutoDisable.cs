/*
 * Deactivates the GameObject after time milliseconds, counted as frames at
 * Application.targetFrameRate, starting on enable when noStartDisable is set or when StartDisable
 * is called.
 */
using UnityEngine;

public class AutoDisable : MonoBehaviour
{
    public bool noStartDisable = false;
    public int time = 0;

    private int framecount;
    private bool countstart;

    void Awake()
    {
        if (noStartDisable)
        {
            countstart = true;
            framecount = 0;
        }
    }

    void OnEnable()
    {
        if (noStartDisable)
        {
            countstart = true;
            framecount = 0;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Example: time 1000 at 60 fps disables once 60 frames have been counted.
        if (framecount >= time / 1000f * Application.targetFrameRate)
        {
            gameObject.SetActive(false);
            countstart = false;
            framecount = 0;
        }
        if (countstart)
        {
            framecount++;
        }
    }

    /// <summary>
    /// Ignored while already counting, so repeat calls don't restart the delay.
    /// </summary>
    public void StartDisable()
    {
        if (!countstart)
        {
            framecount = 0;
            countstart = true;
        }

    }
}
