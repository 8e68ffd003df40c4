/*
 * Shows one of two cheek sprites on a UI Image, in edit mode as well as play mode. An instance
 * flagged _base picks the sprite from cheek_range in Update and applies it whenever the value
 * changes. An instance flagged _copy finds the base's ChangeCheek and Image in Start, then copies
 * that Image's sprite and native size in every LateUpdate. Unity runs all Update calls before any
 * LateUpdate, so the copy shows the sprite the base chose in the same frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeCheek : MonoBehaviour
{
    public bool _base = false;
    public bool _copy = false;

    public ChangeCheek _BaseChangeCheek;
    Image image;
    public Image baseimage;

    public Sprite cheek_00;
    public Sprite cheek_01;

    public SpriteRenderer _cheek_00;
    public SpriteRenderer _cheek_01;

    [Range(0, 1)]
    public int cheek_range;

    int prev_range;


    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        if (_copy)
        {
            // The base is a child named "cheek" of this object's great-grandparent; a missing
            // parent or a missing child makes these lookups throw.
            _BaseChangeCheek = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.Find("cheek").GetComponent<ChangeCheek>();
            baseimage = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.Find("cheek").GetComponent<Image>();
        }

        image = GetComponent<Image>();
        // -1 matches no valid range, so the first ChangeCheekFunc call applies a sprite whenever
        // cheek_range is 0 or 1.
        prev_range = -1;

        if (_copy)
        {
            image.sprite = baseimage.sprite;
            image.SetNativeSize();
        }

        if (_base)
        {
            ChangeCheekFunc();
        }
    }

    void OnEnable()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_base)
        {
            ChangeCheekFunc();
        }
    }

    private void LateUpdate()
    {
        if (_copy)
        {
            cheek_range = _BaseChangeCheek.GetCheekRange();
            if (cheek_range != prev_range)
            {
                prev_range = cheek_range;
                image.sprite = baseimage.sprite;
                image.SetNativeSize();
            }

            image.sprite = baseimage.sprite;
            image.SetNativeSize();
        }
    }

    void ChangeCheekFunc()
    {
        // A value outside 0..1 matches no case. The sprite stays as it is and prev_range is not
        // updated, so this check runs again every frame.
        if (cheek_range != prev_range)
        {
            switch (cheek_range)
            {
                case 0: prev_range = cheek_range; image.sprite = cheek_00; break;
                case 1: prev_range = cheek_range; image.sprite = cheek_01; break;
            }
            image.SetNativeSize();
        }
    }

    public int GetCheekRange()
    {
        return cheek_range;
    }

    /// <summary>
    /// Maps 0 and 1 to the two cheek sprites; any other number gives null.
    /// </summary>
    public Sprite RetCheek(int no)
    {
        switch (no)
        {
            case 0: return cheek_00;
            case 1: return cheek_01;
            default: return null;
        }
    }

}
