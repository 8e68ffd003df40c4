/*
 * Offsets a RectTransform from its anchor by half its width and height toward the inside of the
 * anchor's side, then adds addX and addY. The anchor type is detected once in Awake from anchorMin
 * and anchorMax. LateUpdate recomputes the position whenever the integer width or height of
 * sizeDelta changes.
 */
using UnityEngine;

public class CommonRectTransformAdjust : MonoBehaviour {

	public enum Type{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
	/// <summary>
	/// Its default is TopLeft, so any anchor matching none of the nine single-point cases, such as
	/// a stretched one, is handled as TopLeft.
	/// </summary>
	private Type type;

	public int addX;
	public int addY;

	private RectTransform RT;
	
	private int width;
	private int height;
	// Use this for initialization
	void Awake () {
		RT = this.GetComponent<RectTransform>();
		// The size is stored truncated to int, so sub-pixel changes are not seen as a resize.
		width = (int)RT.sizeDelta.x;
		height = (int)RT.sizeDelta.y;
		SetAnchorType();
		ChangeAnchoredPosition();
	}
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(CheckWidthAndHeghtChange()){
			width = (int)RT.sizeDelta.x;
			height = (int)RT.sizeDelta.y;
			ChangeAnchoredPosition();
		}
	}

	private void ChangeAnchoredPosition(){
		int posX = 0;
		int posY = 0;

		switch(type){
		// MiddleCenter lands here with (0, 0), so only addX and addY apply.
		default :
			break;
		case Type.TopLeft :
			// A 200 x 100 rect anchored top-left gets (100, -50); with odd sizes integer division
			// truncates, so a height of 101 gives -50.
			posX = width/2;
			posY = -height/2;
			break;
		case Type.TopCenter :
			posX = 0;
			posY = -height/2;
			break;
		case Type.TopRight :
			posX = -width/2;
			posY = -height/2;
			break;
		case Type.MiddleLeft :
			posX = width/2;
			posY = 0;
			break;
		case Type.MiddleRight :
			posX = -width/2;
			posY = 0;
			break;
		case Type.BottomLeft :
			posX = width/2;
			posY = height/2;
			break;
		case Type.BottomCenter :
			posX = 0;
			posY = height/2;
			break;
		case Type.BottomRight :
			posX = -width/2;
			posY = height/2;
			break;
		}
		RT.SetAnchoredPosition(posX + addX , posY + addY);
	}

	private void SetAnchorType(){
		// The comparisons are exact, so an anchor of, say, 0.49 matches no case.
		if(RT.anchorMax.x == 0 && RT.anchorMax.y == 1 && RT.anchorMin.x == 0 && RT.anchorMin.y == 1){
			type = Type.TopLeft;
		}
		else if(RT.anchorMax.x == 0.5f && RT.anchorMax.y == 1 && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 1){
			type = Type.TopCenter;
		}
		else if(RT.anchorMax.x == 1 && RT.anchorMax.y == 1 && RT.anchorMin.x == 1 && RT.anchorMin.y == 1){
			type = Type.TopRight;
		}
		else if(RT.anchorMax.x == 0 && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 0 && RT.anchorMin.y == 0.5f){
			type = Type.MiddleLeft;
		}
		else if(RT.anchorMax.x == 0.5f && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 0.5f){
			type = Type.MiddleCenter;
		}
		else if(RT.anchorMax.x == 1 && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 1 && RT.anchorMin.y == 0.5f){
			type = Type.MiddleRight;
		}
		else if(RT.anchorMax.x == 0 && RT.anchorMax.y == 0 && RT.anchorMin.x == 0 && RT.anchorMin.y == 0){
			type = Type.BottomLeft;
		}
		else if(RT.anchorMax.x == 0.5f && RT.anchorMax.y == 0 && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 0){
			type = Type.BottomCenter;
		}
		else if(RT.anchorMax.x == 1 && RT.anchorMax.y == 0 && RT.anchorMin.x == 1 && RT.anchorMin.y == 0){
			type = Type.BottomRight;
		}
	}

	private bool CheckWidthAndHeghtChange(){
		if(width != (int)RT.sizeDelta.x || height != (int)RT.sizeDelta.y){
			return true;
		}else{
			return false;
		}
	}
}
