/*
 * Mirrors this component's enabled state onto every GameObject in obj: enabling activates them
 * all, and disabling deactivates them all.
 */
using UnityEngine;
/// <summary>
/// 有効にしたら複数のオブジェクトも一緒に有効にするやつ
/// </summary>
public class InterlockEnableAndDisable : MonoBehaviour 
{
    public GameObject[] obj;

    void OnEnable()
    {
        foreach (var o in obj)
        {
            o.SetActive(true);
        }
    }

    void OnDisable()
    {
        foreach (var o in obj)
        {
            o.SetActive(false);
        }
    }
}
