/*
 * Hides a UI group at alpha zero from Awake, reusing or adding a CanvasGroup, then shows it once,
 * on the first frame no ChangeImageLanguageType load is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasGroupAutoLoadSceneAlpha : MonoBehaviour {
    private CanvasGroup canvasgroup;
    private bool updated = false;

	void Awake () {
	    if (gameObject.GetComponent<CanvasGroup>() != null) {
	    	canvasgroup = gameObject.GetComponent<CanvasGroup>();
	    }
	    else{
	    	canvasgroup = gameObject.AddComponent<CanvasGroup>();
	    }
	    canvasgroup.alpha = 0;
	}

    void Start () {
    }
    
    void Update () {
    	if (!updated && !ChangeImageLanguageType.isProcessing) {
    		updated = true;
	        canvasgroup.alpha = 1;
    	}
    }
}
