/*
 * Relays the pointer, submit and selection events that reach this object on to another Button by
 * calling the matching Button handler. This lets one control also drive a second button's pressed,
 * highlighted and click behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// このボタンが受けたイベントを target のボタンにも渡す。onPointerEnter が true のときはポインタの出入りも渡す。
/// </summary>
public class BypassButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// When left empty, every handler does nothing, so events stay with this object alone.
    /// </summary>
    public Button target;
    /// <summary>
    /// Gates only enter and exit forwarding. Clicks, presses, submit and selection are passed on
    /// regardless of this flag.
    /// </summary>
    public bool onPointerEnter;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (target != null) target.OnPointerClick(eventData);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (target != null) target.OnSubmit(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (target != null) target.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (target != null) target.OnPointerUp(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (target != null && onPointerEnter) target.OnPointerEnter(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (target != null && onPointerEnter) target.OnPointerExit(eventData);
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (target != null) target.OnSelect(eventData);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (target != null) target.OnDeselect(eventData);
    }
}
