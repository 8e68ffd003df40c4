/*
 * Plays the sysse_select system sound when a move event reaches this object while the
 * EventSystem's selection is already on another object, such as after navigation has moved it
 * away.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OnMovePlaySysSEButtonEvent : MonoBehaviour, IMoveHandler
{
    private AudioManager audiomanager = null;    //!< cache the AudioManager instance.

    void Awake()
    {
        this.audiomanager = AudioManager.Instance;
    }

    // 選択中にMove(矢印キー)された時に呼び出される.
    public void OnMove(AxisEventData eventData)
    {
        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            this.audiomanager.PlaySysSEStart("sysse_select");
        }
    }
}
