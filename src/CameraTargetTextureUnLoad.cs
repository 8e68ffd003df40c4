/*
 * Clears the sibling Camera's render texture target when this object is destroyed.
 */
using UnityEngine;

public class CameraTargetTextureUnLoad : MonoBehaviour
{
    void OnDestroy () {
    	gameObject.GetComponent<Camera>().targetTexture = null; 
    }

}
