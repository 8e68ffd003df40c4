/*
 * Keeps a button selected in the current EventSystem. Start selects startfocus and, if
 * delay_second is nonzero, selects it again after that delay; OnEnable resets focus to startfocus
 * and flags a reselection that FixedUpdate performs, as it also does whenever nothing is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SetFocusButton : MonoBehaviour
{
    public Button startfocus;
    public float delay_second;

    private Button focus;
    private bool changefocus;

    void Start ()
    {
        focus = startfocus;
        focus.Select();

        if (delay_second != 0)
        {
            StartCoroutine(DelayFocus());
        }
    }

    void OnEnable()
    {
        focus = startfocus;
        changefocus = true;
    }

    void OnDisable()
    {
    }

    void FixedUpdate()
    {
        if(EventSystem.current.currentSelectedGameObject == null)
        {
            changefocus = true;
        }

        if (changefocus)
        {
            AudioManager.prev_selectobjectname = String.Empty;
            focus.Select();
            changefocus = false;
        }
    }

    public void Setfocus(Button bt)
    {
        bt.Select();
    }
    /// <summary>
    /// Changes only startfocus, which becomes the focus at the next OnEnable; Setfocus above
    /// selects a button now without changing it.
    /// </summary>
    public void SetfocusValue(Button bt)
    {
        startfocus = bt;
    }

    IEnumerator DelayFocus()
    {
        yield return new WaitForSeconds(delay_second);
        EventSystem.current.SetSelectedGameObject(null);
        AudioManager.prev_selectobjectname = String.Empty;
        focus.Select();
        changefocus = false;
    }
}
