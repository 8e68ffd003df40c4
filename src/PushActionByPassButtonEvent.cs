/*
 * Implements every pointer, selection, submit and move handler interface, each with an empty body.
 * Unity's event system delivers such an event to the first object up the hierarchy that handles
 * it. These handlers therefore take those events on this object and keep them from reaching
 * handlers on its parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PushActionByPassButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    public Button target;

    // クリックされた時に呼び出される.
    public void OnPointerClick(PointerEventData eventData)
    {

    }

    // Submit(Enter,Space)された時に呼び出される.
    public void OnSubmit(BaseEventData eventData)
    {

    }

    // 非選択状態になった時に呼び出される.
    public void OnDeselect(BaseEventData eventData)
    {

    }

    // 選択中にMove(矢印キー)された時に呼び出される.
    public void OnMove(AxisEventData eventData)
    {

    }

    // クリックされた時に呼び出される.
    public void OnPointerDown(PointerEventData eventData)
    {

    }

    // ポインタが入った時に呼び出される.
    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    // ポインタが出た時に呼び出される.
    public void OnPointerExit(PointerEventData eventData)
    {

    }

    // クリックが終わった時に呼び出される.
    public void OnPointerUp(PointerEventData eventData)
    {

    }

    // 選択された時に呼び出される.
    public void OnSelect(BaseEventData eventData)
    {

    }
}
