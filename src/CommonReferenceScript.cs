using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to a list item's parts so other scripts can reach them through a single
/// component.
/// </summary>
public class CommonReferenceScript : MonoBehaviour {
	public Text text;
	public Button button;
	public Image icon;
	public Image markIcon;
}
