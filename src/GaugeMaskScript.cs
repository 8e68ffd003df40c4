/*
 * Draws a horizontal gauge by setting a mask's width, every frame, to a fraction of the width it
 * had at start.
 */
using UnityEngine;

/// <summary>
/// ゲージ。value（0～1）に合わせてマスクの幅を変え、中の画像の見える量を決める。
/// </summary>
public class GaugeMaskScript : MonoBehaviour
{
    /// <summary>ゲージの量（0～1）</summary>
    public float value;

    /// <summary>幅を変えるマスク。未設定ならこのオブジェクト。</summary>
    public RectTransform mask;

    private float maxWidth;

    void Awake()
    {
        if (mask == null)
        {
            mask = GetComponent<RectTransform>();
        }
        if (mask != null)
        {
            maxWidth = mask.sizeDelta.x;
        }
    }

    void Update()
    {
        if (mask != null)
        {
            // The full width is captured once in Awake. With 400 there and a value of 0.25, the
            // mask becomes 100 wide. Values outside 0 to 1 are clamped first.
            mask.sizeDelta = new Vector2(maxWidth * Mathf.Clamp01(value), mask.sizeDelta.y);
        }
    }
}
