/*
 * Displays a character bust-up by loading a body prefab and a face prefab from Resources under
 * "chara/", parenting them under two containers and linking the face to the body. The entry shown
 * is an index into fileList, taken from NBPTMainSystem.selectCharaNumber in Start. ChangeBustUp
 * changes it with clamping, and ChangeBustUpAddNum changes it with wrapping. Each display destroys
 * the objects created by the previous one first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CommonCharacterBustUpShow : MonoBehaviour {


	public GameObject CharaCreateParent;
	public GameObject FaceCreateParent;

	//表示するファイル名
	private GameObject obj;
	private GameObject faceobj;
	private int fileNo;

	/// <summary>
	/// An empty FaceFileName derives the face name from FileName; firstFaceNo is handed to the
	/// face's ChangeFace as face_range.
	/// </summary>
	public List<File> fileList = new List<File>();
	[System.Serializable]
	public class File	{
		public string FileName;
		public string FaceFileName;
		public int firstFaceNo;
	}

	// Use this for initialization
	void Start () {
		fileNo = NBPTMainSystem.selectCharaNumber; //ロード前にロードするキャラを決めておく
		BustUpShow();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ChangeBustUp(int no){
		fileNo = no;
		if (fileNo < 0) fileNo = 0;
		if (fileNo >= fileList.Count) fileNo = fileList.Count -1;
		BustUpShow();
	}

	public void ChangeBustUpAddNum(int num){
		fileNo = fileNo + num;
		// With 3 entries, stepping -1 from index 0 wraps to 2, so the clamp in ChangeBustUp then
		// leaves it unchanged.
		if (fileNo < 0) fileNo = fileList.Count - 1;
		if (fileNo >= fileList.Count) fileNo = 0;
		ChangeBustUp(fileNo);
	}

	//キャラクター立ち絵表示
	private void BustUpShow(){
		if (obj != null) Destroy(obj);
		if (faceobj != null) Destroy(faceobj);
		string cfileName = fileList[fileNo].FileName;
		string fileName = fileList[fileNo].FaceFileName;
		int face_range = fileList[fileNo].firstFaceNo;
		if (cfileName != null) {
			if ((fileName == null) || (fileName == string.Empty)) {
				// For example, "a.prefab" gives "a_face.prefab".
				fileName = Path.GetFileNameWithoutExtension(cfileName) + "_face" + Path.GetExtension(cfileName);
			}
			// Only names ending in .prefab (any case) or with no extension are loaded; otherwise
			// nothing is shown once the old objects are gone.
			if ((Path.GetExtension(cfileName).ToUpper() == ".PREFAB") || (Path.GetExtension(cfileName) == string.Empty)) {
				GameObject temp = null;
				GameObject facetemp = null;
				faceobj = null;
				obj = null;
				// The face is created first so the body can be linked to it below.
				facetemp = (GameObject)Resources.Load("chara/" + System.IO.Path.GetFileNameWithoutExtension(fileName));
				if (facetemp != null){
					//キャラクターのベースプレハブ生成
					faceobj = (GameObject)Instantiate(facetemp, new Vector3(0, 0, 0), transform.rotation);
					faceobj.transform.SetParent (FaceCreateParent.transform,false);
					faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace> ().face_range = face_range;
				}

				temp = (GameObject)Resources.Load("chara/" + System.IO.Path.GetFileNameWithoutExtension(cfileName));
				if(temp != null){

					//キャラクターのベースプレハブ生成
					obj = (GameObject)Instantiate(temp, new Vector3(0, 0, 0), transform.rotation);
					obj.transform.SetParent (CharaCreateParent.transform,false);

					// The body prefab must contain base/face carrying a charatest component.
					if (faceobj != null) obj.transform.Find ("base/face").GetComponent<charatest> ().SetRawImage(faceobj);
				}
			}
		}
	}
}
