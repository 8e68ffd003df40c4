/*
 * Extension that lists every descendant of a GameObject, excluding the object itself, depth first:
 * each child is added, then its own subtree, before the next sibling.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GetAllChildren
{
    public static List<GameObject> GetAll(this GameObject obj)
    {
        List<GameObject> allChildren = new List<GameObject>();
        GetChildren(obj, ref allChildren);
        return allChildren;
    }

    /// <summary>
    /// Recurses over each child and appends to one shared list; a leaf returns at once.
    /// </summary>
    public static void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        Transform children = obj.transform;
        if (children.childCount == 0)
        {
            return;
        }
        foreach (Transform child in children)
        {
            allChildren.Add(child.gameObject);
            GetChildren(child.gameObject, ref allChildren);
        }
    }
}
