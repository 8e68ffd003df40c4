/*
 * Shows one of three eye sprites (eye_00 to eye_02) on a UI Image, chosen by eye_range. Update
 * sometimes starts a blink coroutine that steps eye_range 0→1→2→1→0. Each frame, CheckEyeType
 * reloads the three-sprite set when ChangeFace's face_range changes, and ChangeEye applies the
 * current frame. Sprite sets come directly from _eyeList, or by name from _eyeList2 through a
 * SpriteAtlas, the FileManager.spriteDic cache or Resources "FaceParts/". InitFunc in Awake must
 * set _changeface before Start and Update read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;

[ExecuteInEditMode]
public class MoveEye : MonoBehaviour {
	/// <summary>
	/// Resolves the names in _eyeList2; InitFunc sets it from a per-character atlas or from
	/// SpriteAtlasManager.spriteAtlas.
	/// </summary>
	private UnityEngine.U2D.SpriteAtlas spriteatlas;

	private ChangeFace _changeface;
	public	Sprite eye_00;
	public	Sprite eye_01;
	public	Sprite eye_02;

	public	SpriteRenderer _eye_00;
	public	SpriteRenderer _eye_01;
	public	SpriteRenderer _eye_02;

	/// <summary>
	/// Current eye frame, 0 to 2; any other value matches no case in ChangeEye, so the sprite stays
	/// as it is.
	/// </summary>
	[Range(0, 2)]
	public	int	eye_range;
	/// <summary>
	/// Last frame that ChangeEye applied; -1 forces the first call to apply.
	/// </summary>
	private int	prev_range;
	/// <summary>
	/// Last face_range that CheckEyeType handled; -1 lets the first non-negative value through.
	/// </summary>
	private int	prev_facerange;
	/// <summary>
	/// True while a blink runs, so Update never starts a second, overlapping blink.
	/// </summary>
	bool ismove;

	private	Image	image;
	/// <summary>
	/// Shared by every async load in PreLoadEyeType; each load overwrites it.
	/// </summary>
	ResourceRequest resReq = null;

	[System.Serializable]
	public class EyeList {
		public List<Sprite> List = new List<Sprite>();

		public  EyeList (List<Sprite> list) {
			List = list;
		}

	};

	[System.Serializable]
	public class EyeList2 {
		public List<string> List = new List<string>();

		public  EyeList2 (List<string> list) {
			List = list;
		}

	};
	[SerializeField]
	private List<EyeList> _eyeList = new List<EyeList>();
	[SerializeField]
	private List<EyeList2> _eyeList2 = new List<EyeList2>();

	// Use this for initialization
	void Awake () {
		InitFunc ();
	}

	void InitFunc() {
		string spriteatlasName = null;
		// Needs a ChangeFace on the grandparent object; CheckEyeType reads it every frame.
		_changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
		if (_changeface.type == ChangeFace.Type.Render) {
			spriteatlasName = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
			// Only a name with exactly two underscores loads an atlas, for example "a_b_c" loads
			// "Atlas/a_b_c_Atlas"; other names fall back to the shared atlas below.
			if (spriteatlasName.Split('_').Length == 3) {
				spriteatlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("Atlas/" + spriteatlasName.Split('_')[0] +  "_" + spriteatlasName.Split('_')[1] + "_" + spriteatlasName.Split('_')[2] + "_Atlas");
			}
		} else if (_changeface.type == ChangeFace.Type.BaseChild) {
			spriteatlasName = transform.parent.gameObject.transform.parent.gameObject.name;
		}
		if (spriteatlas == null) {
			spriteatlas = SpriteAtlasManager.spriteAtlas;
		}
		prev_range = -1;
		prev_facerange = -1;
		// Reset so the first ChangeEye shows eye_00.
		eye_range = 0;
	}

	// Use this for initialization
	void Start () {
		image = GetComponent<Image>();
		image.sprite = eye_00;
		image.SetNativeSize ();
		// Runs CheckEyeType before ChangeEye so the first frame already shows the current face's
		// set.
		CheckEyeType ();
		ChangeEye ();
	}

	void OnEnable() {
		// Disabling the object stops its coroutines, so a blink cut short would leave ismove true
		// and block all later blinks; this reset prevents that.
		ismove = false;
		StopAllCoroutines ();
	}

	// Update is called once per frame
	void Update () {
		// Chance per frame is 0.005, so at 60 fps about 0.3 blinks start per second, roughly one
		// every 3.3 seconds.
		if (Random.value < 0.005 && ismove == false) {
			StartCoroutine (AutoMoveEye ());
			ismove = true;
		}
		CheckEyeType ();
		ChangeEye ();
	}

	/// <summary>
	/// 目の状態に合わせて画像を切り替え
	/// </summary>
	void ChangeEye()
	{
		// Applies only on a change, so SetNativeSize is not called every frame.
		if (eye_range != prev_range) {
			switch (eye_range) {
			case 0:
				prev_range = eye_range;
				image.sprite = eye_00;
				break;
			case 1:
				prev_range = eye_range;
				image.sprite = eye_01;
				break;
			case 2:
				prev_range = eye_range;
				image.sprite = eye_02;
				break;
			}
			// Resizes the RectTransform to the new sprite's native pixel size.
			image.SetNativeSize ();
		}
	}

	/// <summary>
	/// Five waits of 0.05 s make a blink of about 0.25 s; it only writes eye_range, and ChangeEye
	/// shows each step in Update.
	/// </summary>
	IEnumerator AutoMoveEye()
	{
		eye_range = 0;
		yield return new WaitForSeconds(0.05F);
		eye_range = 1;
		yield return new WaitForSeconds(0.05F);
		eye_range = 2;
		yield return new WaitForSeconds(0.05F);
		eye_range = 1;
		yield return new WaitForSeconds(0.05F);
		eye_range = 0;
		yield return new WaitForSeconds(0.05F);

		ismove = false;
	}

	public int GetEyeRange()
	{
		return eye_range;
	}

	public Sprite RetEye(int no)
	{
		switch (no) {
		case 0:
			return eye_00;
		case 1:
			return eye_01;
		case 2:
			return eye_02;
		default:
			return null;
		}
	}

	public void CheckEyeType()
	{
		// prev_facerange is updated even when the bounds check fails, so the same index is not
		// retried until face_range changes again.
		if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange) {
			if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
					SetEyeType (_changeface.face_range);
			}
			prev_facerange = _changeface.face_range;
		}
	}

	/// <summary>
	/// 目の画像を切り替え
	/// </summary>
	/// <param name="no">表情番号.</param>
	public void SetEyeType(int no)
	{
		// A non-empty _eyeList2 takes priority over _eyeList; each entry must hold at least three
		// names.
		if (_eyeList2.Count > 0) {	//随時バンドルから取得
			if (spriteatlas != null) {
				eye_00 = spriteatlas.GetSprite (_eyeList2 [no].List[0]);
				eye_01 = spriteatlas.GetSprite (_eyeList2 [no].List[1]);
				eye_02 = spriteatlas.GetSprite (_eyeList2 [no].List[2]);
			} else {
				Sprite _sprite = null;
				// Checks the shared cache first; on a miss it loads synchronously from Resources
				// and stores the result, even a null, under that name.
				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[0], out _sprite);
				if (_sprite != null) {
					eye_00 = _sprite;
				} else {
					_sprite = Resources.Load<Sprite>("FaceParts/" + _eyeList2 [no].List[0]);
					eye_00 = _sprite;
					FileManager.spriteDic[_eyeList2 [no].List[0]] = eye_00;
				}

				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[1], out _sprite);
				if (_sprite != null) {
					eye_01 = _sprite;
				} else {
					_sprite = Resources.Load<Sprite>("FaceParts/" + _eyeList2 [no].List[1]);
					eye_01 = _sprite;
					FileManager.spriteDic[_eyeList2 [no].List[1]] = eye_01;
				}

				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[2], out _sprite);
				if (_sprite != null) {
					eye_02 = _sprite;
				} else {
					_sprite = Resources.Load<Sprite>("FaceParts/" + _eyeList2 [no].List[2]);
					eye_02 = _sprite;
					FileManager.spriteDic[_eyeList2 [no].List[2]] = eye_02;
				}
			}
		} else {
			// _eyeList must have an entry at index no with at least three sprites.
			eye_00 = _eyeList [no].List [0];
			eye_01 = _eyeList [no].List [1];
			eye_02 = _eyeList [no].List [2];
		}

		// Applies the new set at once for the current frame instead of waiting for ChangeEye,
		// which skips when eye_range has not changed.
		switch (eye_range) {
		case 0:
			image.sprite = eye_00;
			break;
		case 1:
			image.sprite = eye_01;
			break;
		case 2:
			image.sprite = eye_02;
			break;
		}
		image.SetNativeSize ();
	}

	/// <summary>
	/// Coroutine that fills FileManager.spriteDic with the three sprites of face no, so
	/// SetEyeType's non-atlas path finds them without a synchronous load.
	/// </summary>
	public IEnumerator PreLoadEyeType (int no)
	{
		if (_eyeList2.Count > 0) {	//随時バンドルから取得
				Sprite sprite1;
				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[0], out sprite1);
				if (sprite1 == null) {
					resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[0]);
					// Yields one frame at a time until the async load finishes.
					while (!resReq.isDone) {
						yield return 0;
					}
					sprite1 = resReq.asset as Sprite;
					FileManager.spriteDic[_eyeList2 [no].List[0]] = sprite1;
				}

				Sprite sprite2;
				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[1], out sprite2);
				if (sprite2 == null) {
					resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[1]);
					while (!resReq.isDone) {
						yield return 0;
					}
					sprite2 = resReq.asset as Sprite;
					FileManager.spriteDic[_eyeList2 [no].List[1]] = sprite2;
				}

				Sprite sprite3;
				FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[2], out sprite3);
				if (sprite3 == null) {
					resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[2]);
					while (!resReq.isDone) {
						yield return 0;
					}
					sprite3 = resReq.asset as Sprite;
					FileManager.spriteDic[_eyeList2 [no].List[2]] = sprite3;
				}
		}
	}

	/// <summary>
	/// Preloads every face except the one shown now, one sprite at a time.
	/// </summary>
	private IEnumerator PreLoadEyeType ()
	{
		if (_eyeList2.Count > 0) {
			for (int no = 0; no < _eyeList2.Count; no++) {
					// Skips empty name lists and the current face_range, which SetEyeType already
					// loaded.
					if (_eyeList2 [no].List.Count > 0 && _changeface.face_range != no) {
				
						Sprite sprite1;
						FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[0], out sprite1);
						if (sprite1 == null) {
							resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[0]);
							while (!resReq.isDone) {
								yield return 0;
							}
							sprite1 = resReq.asset as Sprite;
							FileManager.spriteDic[_eyeList2 [no].List[0]] = sprite1;
						}

						Sprite sprite2;
						FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[1], out sprite2);
						if (sprite2 == null) {
							resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[1]);
							while (!resReq.isDone) {
								yield return 0;
							}
							sprite2 = resReq.asset as Sprite;
							FileManager.spriteDic[_eyeList2 [no].List[1]] = sprite2;
						}

						Sprite sprite3;
						FileManager.spriteDic.TryGetValue(_eyeList2 [no].List[2], out sprite3);
						if (sprite3 == null) {
							resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyeList2 [no].List[2]);
							while (!resReq.isDone) {
								yield return 0;
							}
							sprite3 = resReq.asset as Sprite;
							FileManager.spriteDic[_eyeList2 [no].List[2]] = sprite3;
						}
				}
			}
		}
	}
}
