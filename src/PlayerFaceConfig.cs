/*
 * Each frame, copies the static faceON flag onto the CanvasGroup alpha. It switches only from
 * exactly 0 or 1, so alphas in between are left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerFaceConfig : MonoBehaviour {

	public static bool faceON=true;

	private CanvasGroup canvasgroup;

	void Awake(){
		canvasgroup = GetComponent<CanvasGroup> ();
	}

	// Use this for initialization
	void Start () {
	
	}

	void Update(){
		if (faceON && canvasgroup.alpha == 0) {
			canvasgroup.alpha = 1;
		}

		if (!faceON && canvasgroup.alpha == 1) {
			canvasgroup.alpha = 0;
		}
	}

		
}
