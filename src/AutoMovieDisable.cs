/*
 * Each time this object is enabled, turns off commonui's automovie flag.
 */
using UnityEngine;

public class AutoMovieDisable : MonoBehaviour
{
    public CommonUI commonui;

    void OnEnable()
    {
        if (commonui != null) commonui.automovie = false;
    }
}
