/*
 * Swaps the sprite of one target Image between sprite_ON and sprite_OFF on UI events. Click,
 * submit, pointer down and select show sprite_ON, and only deselect restores sprite_OFF, so the on
 * sprite stays after the pointer is released or leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class TargetImageSprigeChangeButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    //タップした時に変更するターゲットの Image を指定します.
    [SerializeField]
    private Image targetImage;

    [SerializeField]
    private Sprite sprite_ON;

    [SerializeField]
    private Sprite sprite_OFF;

    // クリックされた時に呼び出される.
    public void OnPointerClick(PointerEventData eventData)
	{
        // SetNativeSize resizes the Image's RectTransform to the sprite's native size, so ON and
        // OFF sprites of different sizes change the layout. targetImage and both sprites must be
        // assigned.
        this.targetImage.sprite = this.sprite_ON;
        this.targetImage.SetNativeSize();
    }

    // Submit(Enter,Space)された時に呼び出される.
    public void OnSubmit(BaseEventData eventData)
    {
        this.targetImage.sprite = this.sprite_ON;
        this.targetImage.SetNativeSize();
    }

    // 非選択状態になった時に呼び出される.
    public void OnDeselect(BaseEventData eventData)
    {
        this.targetImage.sprite = this.sprite_OFF;
        this.targetImage.SetNativeSize();
    }

    // 選択中にMove(矢印キー)された時に呼び出される.
    public void OnMove(AxisEventData eventData)
    {

    }

    // クリックされた時に呼び出される.
    public void OnPointerDown(PointerEventData eventData)
    {
        this.targetImage.sprite = this.sprite_ON;
        this.targetImage.SetNativeSize();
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
        this.targetImage.sprite = this.sprite_ON;
        this.targetImage.SetNativeSize();
    }
}
