/*
 * Fills one thumbnail UI entry by loading a banner sprite by filename, revealing a clear icon, and
 * setting its label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumnailScript : MonoBehaviour
{
    public Image thumnail;
    public Image clearIcon;
    public Text text;

    public void SetThumnailImage(string filename)
    {
		UnityEngine.Sprite sprite = MyAssetBundleManager.GetAssetBundleBANNER(filename);
        // If no sprite comes back, the image keeps whatever sprite it already had.
        if (sprite != null)
        {
            thumnail.sprite = sprite;
            thumnail.preserveAspect = true;
        }
	}

	public void SetClearIcon()
	{
		clearIcon.gameObject.SetActive(true);
	}

    public void SetText(string _text)
    {
        text.text = _text;
    }
}
