/*
 * Shows a highlight by toggling GameObjects in response to UI events. The on state activates ON
 * and every entry of ONs and deactivates OFF and every entry of OFFs; the off state does the
 * reverse. Click, submit, pointer down, pointer enter and select switch to on. Deselect, pointer
 * up, pointer exit and disabling switch to off. Each handler has its own public flag, so single
 * events can be turned off in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MyImageSpriteChangeButtonEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    public GameObject ON, OFF;
    /// <summary>
    /// Both arrays must be non-null, since every handler reads their Length, and so must their
    /// entries; an empty array just skips its loop.
    /// </summary>
    public GameObject[] ONs, OFFs;

    public bool noOnDisable = false;

    public bool onPointerClick = true;
	// クリックされた時に呼び出される.
	public void OnPointerClick(PointerEventData eventData)
	{
	    // On release the input module sends pointer up before click, so a full click ends in the
	    // on state: down turns it on, up turns it off, and click turns it on again.
	    if (!onPointerClick) return;
	    if (ON != null) ON.SetActive(true);
	    if (OFF != null) OFF.SetActive(false);
	    if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(true); }
	    if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(false); }
    }

    public bool onSubmit = true;
    // Submit(Enter,Space)された時に呼び出される.
    public void OnSubmit(BaseEventData eventData)
    {
        if (!onSubmit) return;
        if (ON != null) ON.SetActive(true);
        if (OFF != null) OFF.SetActive(false);
        if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(true); }
        if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(false); }
    }

    public bool onDeselect = true;
    // 非選択状態になった時に呼び出される.
    public void OnDeselect(BaseEventData eventData)
    {
        if (!onDeselect) return;
        if (ON != null) ON.SetActive(false);
        if (OFF != null) OFF.SetActive(true);
        if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(false); }
        if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(true); }
    }

    // 選択中にMove(矢印キー)された時に呼び出される.
    public void OnMove(AxisEventData eventData)
    {

    }
    
    public bool onPointerDown = true;
    // クリックされた時に呼び出される.
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!onPointerDown) return;
        if (ON != null) ON.SetActive(true);
	    if (OFF != null) OFF.SetActive(false);
	    if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(true); }
	    if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(false); }
    }

    public bool onPointerEnter = true;
    // ポインタが入った時に呼び出される.
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!onPointerEnter) return;
        if (ON != null) ON.SetActive(true);
        if (OFF != null) OFF.SetActive(false);
        if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(true); }
        if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(false); }
    }

    public bool onPointerExit = true;
    // ポインタが出た時に呼び出される.
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!onPointerExit) return;
        // A pointer leaving while this object is still the selected one keeps the on state, so a
        // selected button stays highlighted after the pointer moves away.
        if (EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            if (ON != null) ON.SetActive(false);
            if (OFF != null) OFF.SetActive(true);
            if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(false); }
            if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(true); }
        }
    }

    public bool onPointerUp = true;
    // クリックが終わった時に呼び出される.
    public void OnPointerUp(PointerEventData eventData)
    {
        // With onPointerUp true and onPointerClick false, a press shows the on state only while it
        // is held.
        if (!onPointerUp) return;
        if (ON != null) ON.SetActive(false);
        if (OFF != null) OFF.SetActive(true);
        if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(false); }
        if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(true); }
    }

    public bool onSelect = true;
    // 選択された時に呼び出される.
    public void OnSelect(BaseEventData eventData)
    {
        if (!onSelect) return;
        if (ON != null) ON.SetActive(true);
        if (OFF != null) OFF.SetActive(false);
        if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(true); }
        if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(false); }
    }

    void OnDisable()
    {
        // Resetting to off means the object is unhighlighted when it is enabled again; set
        // noOnDisable to keep the last state instead.
        if (!noOnDisable)
        {
            if (ON != null) ON.SetActive(false);
            if (OFF != null) OFF.SetActive(true);
            if (ONs.Length > 0) { for (int i = 0; i < ONs.Length; i++) ONs[i].SetActive(false); }
            if (OFFs.Length > 0) { for (int i = 0; i < OFFs.Length; i++) OFFs[i].SetActive(true); }
        }
    }
}
