/*
 * Keeps the sibling CanvasScaler's reference resolution equal to the current screen size, setting
 * it in Awake and refreshing it every frame so resolution changes are followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasResolution : MonoBehaviour {
	int width = 0;
	int height = 0;
	CanvasScaler canvasscaler;
	void Awake () {
		width = Screen.width;
		height = Screen.height;
		canvasscaler = GetComponent<CanvasScaler>();
		canvasscaler.referenceResolution = new Vector2 (width, height);
	}
	
	void Start () {
		
	}
	
	void Update () {
		width = Screen.width;
		height = Screen.height;
		canvasscaler.referenceResolution = new Vector2 (width, height);
	}
}
