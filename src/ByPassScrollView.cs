/*
 * Mirrors one scroll view onto a target scroll view. While the target is set, each Update copies
 * this object's RectTransform, its parent layer's RectTransform, scrollbar value and size, and
 * ContentSizeFitter fit modes onto the target. LateUpdate copies the content's local position, so
 * the target's items scroll in step. Awake resolves every reference once, so the target scroll
 * view and a child named Content on both views must exist by then. Start passes the buttons list
 * to a MyScroll component on the same object, if there is one. With ExecuteInEditMode, the copying
 * also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ByPassScrollView : MonoBehaviour
{
    /// <summary>
    /// SElction a parent layer to be affected from "ByPassScrollView".
    /// </summary>
    [SerializeField]
    private GameObject thisParentLayer;
    [SerializeField]
    private GameObject targetParentLayer;
    private GameObject targetContentObj;
    private GameObject thisContentObj;
    private RectTransform targetParentLayerRT;
    private RectTransform thisParentLayerRT;

    /// <summary>
    /// SElction an affected ScrollView object.
    /// </summary>
    [SerializeField]
    private GameObject targetScrollViewObj;
    private RectTransform targetRT;
    private RectTransform thisRT;
    private ScrollRect targetScrollRect;
    private ScrollRect thisScrollRect;
    /// <summary>
    /// After Awake at most one of these two is set: the single child named Scrollbar goes into
    /// whichever field matches its direction.
    /// </summary>
    private Scrollbar targetVerticalScrollbar;
    private Scrollbar targetHorizontalScrollbar;
    private ContentSizeFitter targetContentSizeFitter;
    private ContentSizeFitter thisContentSizeFitter;

    [SerializeField]
    private CommonUI commonui_show = null;
    [SerializeField]
    private CommonUI commonui_hide = null;
    [SerializeField]
    private ReturnButtonScript returnbutton = null;

    /// <summary>
    /// button information list.
    /// </summary>
    public List<Button> buttons = new List<Button>();

    void Awake()
    {
        // Parent layers are optional. When either is missing, its RectTransform stays null and
        // TargetUpdate skips the parent copy.
        if (thisParentLayer != null)
        {
            thisParentLayerRT = thisParentLayer.GetComponent<RectTransform>();
        }
        if (targetParentLayer != null)
        {
            targetParentLayerRT = targetParentLayer.GetComponent<RectTransform>();                
        }

        // Find looks only at direct children and returns null when no child is named Content;
        // .gameObject then throws and the rest of Awake does not run.
        thisContentObj = this.transform.Find("Content").gameObject;
        targetContentObj = targetScrollViewObj.transform.Find("Content").gameObject;
        targetRT = targetScrollViewObj.GetComponent<RectTransform>();
        thisRT = this.GetComponent<RectTransform>();
        targetScrollRect = targetScrollViewObj.GetComponent<ScrollRect>();
        thisScrollRect = this.GetComponent<ScrollRect>();

        // The child named Scrollbar is assigned to the vertical or the horizontal field according
        // to its direction.
        if (targetScrollViewObj.transform.Find("Scrollbar") != null)
        {
            targetVerticalScrollbar = targetScrollViewObj.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        }
        if (targetVerticalScrollbar != null && (targetVerticalScrollbar.direction == Scrollbar.Direction.LeftToRight || targetVerticalScrollbar.direction == Scrollbar.Direction.RightToLeft))
        {
            targetHorizontalScrollbar = targetVerticalScrollbar;
            targetVerticalScrollbar = null;
        }
        // The fitters are read from each ScrollRect's content reference, not from the Content
        // child found above. Either may be null, and TargetUpdate copies fit modes only when both
        // exist.
        targetContentSizeFitter = targetScrollRect.content.GetComponent<ContentSizeFitter>();
        thisContentSizeFitter = thisScrollRect.content.GetComponent<ContentSizeFitter>();

        // Entries serialized in the Inspector are dropped here. MyScroll receives whatever has
        // been added to the list by the time Start runs.
        buttons.Clear();
    }

    // Use this for initialization
    void Start()
    {
        List<Transform> thisContentChildren = new List<Transform>();
        List<Transform> targetContentChildren = new List<Transform>();

        foreach (Transform child in thisContentObj.transform)
        {
            thisContentChildren.Add(child);
        }
        foreach (Transform child in targetContentObj.transform)
        {
            targetContentChildren.Add(child);
        }

        int spneme = 0;
        bool isByPass = false;
        
        if(this.GetComponent<MyScroll>() != null)
        {
            isByPass = true;
        }

        // The same List object is assigned, not a copy, so later additions are visible to
        // MyScroll. ButtonUpdate is called here once.
        if (isByPass)
        {
            this.GetComponent<MyScroll>().buttons = this.buttons;
            this.GetComponent<MyScroll>().ButtonUpdate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.targetRT != null)
        {
            TargetUpdate();
        }
    }

    void FixedUpdate()
    {

    }

    void LateUpdate()
    {
        // Copied every frame apart from TargetUpdate, so the target content's offset follows this
        // content even when no RectTransform values differ.
        targetContentObj.transform.localPosition = thisContentObj.transform.localPosition;
    }

    /// <summary>
    /// Targets the update.
    /// </summary>
    private void TargetUpdate()
    {
        // Each property is copied one to one, so the target ends with the same size, pivot,
        // rotation and scale. For example, a sizeDelta of (400, 300) here gives the target (400,
        // 300).
        if (thisParentLayerRT != null && targetParentLayerRT != null)
        {
            targetParentLayerRT.localPosition    = thisParentLayerRT.localPosition;
            targetParentLayerRT.sizeDelta        = thisParentLayerRT.sizeDelta;
            targetParentLayerRT.anchoredPosition = thisParentLayerRT.anchoredPosition;
            targetParentLayerRT.pivot            = thisParentLayerRT.pivot;
            targetParentLayerRT.localRotation    = thisParentLayerRT.localRotation;
            targetParentLayerRT.localScale       = thisParentLayerRT.localScale;                
        }

        targetRT.localPosition    = thisRT.localPosition;
        targetRT.sizeDelta        = thisRT.sizeDelta;
        targetRT.anchoredPosition = thisRT.anchoredPosition;
        targetRT.pivot            = thisRT.pivot;
        targetRT.localRotation    = thisRT.localRotation;
        targetRT.localScale       = thisRT.localScale;

        // Vertical values come from this ScrollRect's vertical scrollbar. Horizontal values are
        // copied only when this ScrollRect also has a horizontal scrollbar.
        if(targetVerticalScrollbar != null && thisScrollRect != null)
        {
            targetVerticalScrollbar.value = thisScrollRect.verticalScrollbar.value;
            targetVerticalScrollbar.size = thisScrollRect.verticalScrollbar.size;
        }
        if(targetHorizontalScrollbar != null && thisScrollRect != null && thisScrollRect.horizontalScrollbar != null)
        {
            targetHorizontalScrollbar.value = thisScrollRect.horizontalScrollbar.value;
            targetHorizontalScrollbar.size = thisScrollRect.horizontalScrollbar.size;
        }
        // Matching fit modes keep both contents sizing themselves the same way, so their sizes and
        // scroll ranges agree.
        if(targetContentSizeFitter != null && thisContentSizeFitter != null)
        {
            targetContentSizeFitter.horizontalFit = thisContentSizeFitter.horizontalFit;
            targetContentSizeFitter.verticalFit = thisContentSizeFitter.verticalFit;
        }
    }

}
