/*
 * Shows a character's render texture in this object's RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class charatest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    void LateUpdate()
    {
    }

    /// <summary>
    /// Expects obj to have a child named "Camera" that carries a CharacterRenderer. The RawImage is
    /// then sized to that texture's pixel size.
    /// </summary>
    public void SetRawImage(GameObject obj)
    {
        GameObject tmp = obj.transform.Find("Camera").gameObject;
        RawImage img = GetComponent<RawImage>();
        img.texture = tmp.GetComponent<CharacterRenderer>().GetRenderTexture(); //renderedimage

        Debug.Log("rendertexture  " + img.texture.width + "  " + img.texture.height);
        img.SetNativeSize();
    }
}
