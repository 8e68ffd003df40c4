/*
 * Caches the CanvasGroup on the same object at Start and keeps a serialized material reference for
 * the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupFade : MonoBehaviour {

	[SerializeField]
	//透過したい画像を持たせておく
	private Material imageMaterial;

	private CanvasGroup canvasgroup;

	void Start(){
		//CanvasGropuで直下のオブジェクトは同時にフェードインするので何かにアタッチしておく
		canvasgroup = GetComponent<CanvasGroup>();
	}
}
