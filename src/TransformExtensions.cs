/*
 * Extension methods that set or add to a Transform's world position, local position, scale or
 * rotation, or a RectTransform's anchored position. The single-component setters read the current
 * vector, replace one component and assign the whole vector back. They work this way because a
 * component of a struct returned by a property cannot be assigned in place.
 */
using UnityEngine;

/// <summary>
/// Transform / RectTransform の座標・拡大率・角度を1成分ずつ設定・加算する拡張メソッド
/// </summary>
public static class TransformExtensions
{
    public static void SetPosition(this Transform transform, float x, float y, float z)
    {
        transform.position = new Vector3(x, y, z);
    }

    public static void AddPosition(this Transform transform, float x, float y, float z)
    {
        transform.position += new Vector3(x, y, z);
    }

    public static void SetLocalPosition(this Transform transform, float x, float y, float z)
    {
        transform.localPosition = new Vector3(x, y, z);
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 v = transform.localPosition;
        transform.localPosition = new Vector3(x, v.y, v.z);
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 v = transform.localPosition;
        transform.localPosition = new Vector3(v.x, y, v.z);
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 v = transform.localPosition;
        transform.localPosition = new Vector3(v.x, v.y, z);
    }

    /// <summary>
    /// z defaults to 0, which lets the X and Y helpers below pass only two values.
    /// </summary>
    public static void AddLocalPosition(this Transform transform, float x, float y, float z = 0f)
    {
        transform.localPosition += new Vector3(x, y, z);
    }

    public static void AddLocalPositionX(this Transform transform, float x)
    {
        // Passes y and z as 0, so AddLocalPositionX(5) moves (1, 2, 3) to (6, 2, 3).
        transform.AddLocalPosition(x, 0f);
    }

    public static void AddLocalPositionY(this Transform transform, float y)
    {
        transform.AddLocalPosition(0f, y);
    }

    public static void SetLocalScale(this Transform transform, float x, float y, float z)
    {
        transform.localScale = new Vector3(x, y, z);
    }

    public static void SetLocalScaleX(this Transform transform, float x)
    {
        Vector3 v = transform.localScale;
        transform.localScale = new Vector3(x, v.y, v.z);
    }

    public static void SetLocalScaleY(this Transform transform, float y)
    {
        Vector3 v = transform.localScale;
        transform.localScale = new Vector3(v.x, y, v.z);
    }

    public static void AddLocalScale(this Transform transform, float x, float y, float z)
    {
        transform.localScale += new Vector3(x, y, z);
    }

    public static void SetEulerAngles(this Transform transform, float x, float y, float z)
    {
        transform.eulerAngles = new Vector3(x, y, z);
    }

    /// <summary>
    /// Adds to the Euler angles Unity reads back from the current rotation, which may differ from
    /// those once set, such as 350 for -10. The sum sets absolute angles; it is not a turn about
    /// the object's current axes.
    /// </summary>
    public static void AddEulerAngles(this Transform transform, float x, float y, float z)
    {
        transform.eulerAngles += new Vector3(x, y, z);
    }

    /// <summary>
    /// The x and y read back from the rotation can be different but equivalent values, and they are
    /// written back with the new z.
    /// </summary>
    public static void SetLocalEulerAnglesZ(this Transform transform, float z)
    {
        Vector3 v = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(v.x, v.y, z);
    }

    public static void SetAnchoredPosition(this RectTransform transform, float x, float y)
    {
        transform.anchoredPosition = new Vector2(x, y);
    }

    public static void SetAnchoredPositionX(this RectTransform transform, float x)
    {
        transform.anchoredPosition = new Vector2(x, transform.anchoredPosition.y);
    }

    public static void SetAnchoredPositionY(this RectTransform transform, float y)
    {
        transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, y);
    }

    public static void AddAnchoredPosition(this RectTransform transform, float x, float y)
    {
        transform.anchoredPosition += new Vector2(x, y);
    }
}
