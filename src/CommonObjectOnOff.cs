/*
 * Flips the given GameObject's own active flag, for use as a UI event target.
 */
using UnityEngine;

public class CommonObjectOnOff : MonoBehaviour {

    public void ObjectOnOff(GameObject obj)
    {
        obj.SetActive(!obj.activeSelf);
    }
}
