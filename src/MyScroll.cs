/*
 * Snaps a ScrollRect to whole page indices and keeps the navigation buttons in step with the page.
 * The page num runs from 0 to max, the Content child count minus diff. Drags, AddNum, DecNum and
 * SetNum change num, and Loop chooses between wrapping and clamping at the ends. ScrollUpdate
 * turns num back into a scroll position, and ButtonUpdate runs every frame and after each change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyScroll : MonoBehaviour, IDragHandler, IEndDragHandler{
    ScrollRect scrollRect;
    [SerializeField]
    float diff = 0;
    [SerializeField]
    float startnum = 0;
    [SerializeField]
    bool Loop;
    [SerializeField]
    Button leftButton;
    [SerializeField]
    Button rightButton;
    [SerializeField]
    Button topButton;
    [SerializeField]
    Button bottomButton;
    [SerializeField]
    GameObject Content;
    [SerializeField]
    Text text;
    float pos = 0;

    int num = 0;
    /// <summary>
    /// The previous page; ButtonUpdate turns its indicator button off before turning on the one for
    /// num.
    /// </summary>
    int prevnum = 0;

    float max = 8;
    /// <summary>
    /// Indicator buttons indexed by page. ButtonUpdate indexes this list with num and prevnum, so a
    /// non-empty list needs an entry for every page from 0 to max.
    /// </summary>
    public List<Button> buttons = new List<Button>();

    void Awake(){
        scrollRect = GetComponent<ScrollRect> ();
        max = Content.transform.childCount - diff;
        ButtonUpdate ();
    }

	void Start ()
	{}
	
	void Update ()
	{
        ButtonUpdate();
	}

    public void OnDrag(PointerEventData data){
        if (scrollRect.vertical) {
            // Vertical position is 1 at the top, so the page is max - max*pos; with max 8, pos
            // 0.75 gives page 2. The clamp limits overscroll to -1..2 before rounding.
            pos = Mathf.Clamp(GetComponent<ScrollRect>().verticalNormalizedPosition, -1, 2);
            prevnum = num;
            num = Mathf.RoundToInt(max - max * pos);
            // Before the first page this wraps to the last with Loop, or holds at 0 without it;
            // past the last page it wraps to 0 or holds at max.
            if (num < 0) {
                if (Loop) {
                    pos = 1;
                    num = (int)max;
                }
                else{
                    pos = 0;
                    num = 0;
                }
            }
            if (num > max) {
                if (Loop) {
                    pos = 0;
                    num = 0;
                }
                else{
                    pos = 1;
                    num = (int)max;
                }
            }
        }
        else if (scrollRect.horizontal) {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().horizontalNormalizedPosition, -1, 2);
            prevnum = num;
            // Horizontal position grows to the right, so the page is max*pos; with max 8, pos 0.3
            // rounds 2.4 to page 2.
            num = Mathf.RoundToInt(max * pos);
            if (num < 0) {
                if (Loop) {
                    pos = 1;
                    num = (int)max;
                }
                else{
                    pos = 0;
                    num = 0;
                }
            }
            if (num > max) {
                if (Loop) {
                    pos = 0;
                    num = 0;
                }
                else{
                    pos = 1;
                    num = (int)max;
                }
            }
        }
        ButtonUpdate();
    }
    /// <summary>
    /// Repeats the page calculation from OnDrag, then calls ScrollUpdate so the ScrollRect settles
    /// exactly on the chosen page.
    /// </summary>
    public void OnEndDrag(PointerEventData data){
        
        if (scrollRect.vertical) {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().verticalNormalizedPosition, -1, 2);
            prevnum = num;
            num = Mathf.RoundToInt(max - max * pos);
            if (num < 0) {
                if (Loop) {
                    pos = 1;
                    num = (int)max;
                }
                else{
                    pos = 0;
                    num = 0;
                }
            }
            if (num > max) {
                if (Loop) {
                    pos = 0;
                    num = 0;
                }
                else{
                    pos = 1;
                    num = (int)max;
                }
            }
        }
        else if (scrollRect.horizontal) {
            pos = Mathf.Clamp(GetComponent<ScrollRect>().horizontalNormalizedPosition, -1, 2);
            prevnum = num;
            num = Mathf.RoundToInt(max * pos);
            if (num < 0) {
                if (Loop) {
                    pos = 1;
                    num = (int)max;
                }
                else{
                    pos = 0;
                    num = 0;
                }
            }
            if (num > max) {
                if (Loop) {
                    pos = 0;
                    num = 0;
                }
                else{
                    pos = 1;
                    num = (int)max;
                }
            }
        }
        ScrollUpdate();
        ButtonUpdate();
    }

    public int GetNum() {
        return num;
    }

    /// <summary>
    /// No range check is made here, so callers pass 0..max; ButtonUpdate indexes buttons with this
    /// value.
    /// </summary>
    public void SetNum(int no) {
        prevnum = num;
        num = no;

        ScrollUpdate();
        ButtonUpdate();
    }

    public void ScrollUpdate() {
        
        if (scrollRect.vertical) {
            // This is the inverse of the drag formula; with max 8, page 2 gives (8-2)/8 = 0.75,
            // and max being a float keeps the division fractional.
            scrollRect.verticalNormalizedPosition = (max - num) / max;
        }
        else if (scrollRect.horizontal) {
            scrollRect.horizontalNormalizedPosition = num / max;
        }
    }

    /// <summary>
    /// Steps back one page; below 0 it wraps to max with Loop or stays at 0 without it.
    /// </summary>
    public void DecNum() {
        prevnum = num;
        num--;
        if (num < 0) {
            if (Loop) {
                num = (int)max;
            }
            else{
                num = 0;
            }
        }
        ScrollUpdate();
        ButtonUpdate();
    }
    public void AddNum() {
        prevnum = num;
        num++;
        if (num > max) {
            if (Loop) {
                num = 0;
            }
            else{
                num = (int)max;
            }
        }
        ScrollUpdate();
        ButtonUpdate();
    }

    /// <summary>
    /// Rebuilds every indicator's state from scratch, enabling only the button at num, without
    /// depending on prevnum.
    /// </summary>
    public void ButtonInit() {
        for (int i = 0; i < buttons.Count; i++) {
            if (i == num) {
                buttons[i].interactable = true;
            }
            else{
                buttons[i].interactable = false;
            }
        }
    }

    public void ButtonUpdate() {
        if (buttons.Count > 0) {
            // The old indicator is turned off before the new one is turned on, so when prevnum
            // equals num the button ends up enabled.
            if (prevnum >= 0) {
                buttons[prevnum].interactable = false;
            }
            if (num >= 0) {
                buttons[num].interactable = true;
            }
        }

        // Without Loop, the left and top arrows hide on the first page and the right and bottom
        // arrows hide on the last; with Loop all four stay visible.
        if (!Loop) {
            if (leftButton != null) {
                if (num <= 0) {
                    leftButton.gameObject.SetActive(false);
                }
                else{
                    leftButton.gameObject.SetActive(true);
                }
            }
            if (rightButton != null) {
                if (max <= num) {
                    rightButton.gameObject.SetActive(false);
                }
                else{
                    rightButton.gameObject.SetActive(true);
                }
            }
            if (topButton != null) {
                if (num <= 0) {
                    topButton.gameObject.SetActive(false);
                }
                else{
                    topButton.gameObject.SetActive(true);
                }
            }
            if (bottomButton != null) {
                if (max <= num) {
                    bottomButton.gameObject.SetActive(false);
                }
                else{
                    bottomButton.gameObject.SetActive(true);
                }
            }
        }else{
            if (leftButton != null) {
                leftButton.gameObject.SetActive(true);
            }
            if (rightButton != null) {
                rightButton.gameObject.SetActive(true);
            }
            if (topButton != null) {
                topButton.gameObject.SetActive(true);
            }
            if (bottomButton != null) {
                bottomButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Replaces the page count taken from Content in Awake; nothing rescrolls here, and the next
    /// ButtonUpdate judges the arrows against the new value.
    /// </summary>
    public void SetMax(int _max) {
        max = _max;
    }
}
