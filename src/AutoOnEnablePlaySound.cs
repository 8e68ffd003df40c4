/*
 * Each time the object is enabled, restarts a coroutine that plays the sound named audioFileName
 * through AudioManager.Instance. On disable it passes the same 7 that PlaySE received as StopSE's
 * first argument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoOnEnablePlaySound : MonoBehaviour
{
    private AudioManager audiomanager;

    public string audioFileName;

    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }
    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(PlaySE());
    }

    void OnDisable()
    {
        audiomanager.StopSE(7, 0);
    }

    private IEnumerator PlaySE()
    {
        yield return audiomanager.PlaySE(audioFileName, 7);
    }
}
