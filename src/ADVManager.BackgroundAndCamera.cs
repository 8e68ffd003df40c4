/*
 * Runs script tags that change the background, clear characters and images, and shake or move the
 * scene, each as a Unity coroutine that advances one frame per yield. BGFunc matches a tag against
 * stage names or a [bg file=...] tag, loads the image through GetTexture2D_Sprite_BG, copies the
 * current background into bgimage_prev and fades the new one in over it. AllImageDelete and
 * CharaImageDelete reset every character's state entry, then on hide or delete fade and destroy
 * the objects while isAllImageDelete is set. EnvAction reads time, xpos, ypos, zpos and accel from
 * the tag, then either jitters _UITransition or moves CameraLayer. Every fade or motion ends at
 * once when enterkey, skip or _config is set, and universal skips the animated frames.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net;                   // ローカルPathへの参照を取得（参照するローカルファイルもしくはWebを指定）
using System.Collections;           // コルーチンを機能させるのに必要
using System.Collections.Generic;   // リストコレクションを扱うのに必要
using System.Text.RegularExpressions; // 正規表現を扱うのに必要
using System.IO;                    // ファイル操作に必要
using LitJson;
using Amazon.S3;                    // S3アクセスに必要（AWSSDK.Coreのdllを必要とする）
using Amazon.S3.Transfer;           // S3アップロードに必要
using Amazon.S3.Model;              // S3アクセスに必要
using Amazon.S3.Util;               // S3アクセスに必要

public partial class ADVManager : MonoBehaviour
{
	/// <summary>
	/// tmp is one script line. A stage matches when "[name " or "[name]" appears in it, and a yield
	/// break on an unchanged background ends the whole coroutine, so the [bg check below is then
	/// never reached.
	/// </summary>
	IEnumerator BGFunc(string tmp)
	{
		string nodestr = string.Empty;
		string[] nodestrLine = null;
		for (int num = 0; num < stage.Count; num++)
		{
			if (tmp.IndexOf("[" + stageList[num] + " ") != -1 || tmp.IndexOf("[" + stageList[num] + "]") != -1)
			{
				nodestr = string.Empty;
				nodestrLine = null;
				// Takes the first time suffix whose " "+key appears in tmp; if none matches,
				// stagetime keeps the value left by an earlier call.
				for (int i = 0; i < stagetimeDic.Count; i++)
				{
					if (tmp.IndexOf(" " + stagetimeList[i]) != -1)
					{
						stagetime = stagetimeDic[stagetimeList[i]];
						break;
					}
				}
				// With a stage file "room.png" and stagetime "_b" this gives "room_b.png", and the
				// second name gives "room.png"; both are passed so the loader can fall back to the
				// plain file.
				string stageBGFileName = Path.GetFileNameWithoutExtension(stage[stageList[num]]) + stagetime + Path.GetExtension(stage[stageList[num]]);
				string stageBGFileNameWithOutStageTime = Path.GetFileNameWithoutExtension(stage[stageList[num]]) + Path.GetExtension(stage[stageList[num]]);
				// The fade is skipped only when both names equal the last ones shown.
				if(prevBGFileName == stageBGFileName && prevBGFileNameWithOutStageTime == stageBGFileNameWithOutStageTime) {
					// 直前の背景と同じなのでトランジションしない
					yield break;
				} else {
					prevBGFileName = stageBGFileName;
					prevBGFileNameWithOutStageTime = stageBGFileNameWithOutStageTime;
					Texture2D _tmptex = null;
					Sprite _tmpsprite = null;
					Debug.Log(stageBGFileName);
					Debug.Log(stageBGFileNameWithOutStageTime);
					var tmptexsprite = GetTexture2D_Sprite_BG(stageBGFileName, stageBGFileNameWithOutStageTime);
					_tmptex = tmptexsprite.texture;
					_tmpsprite = tmptexsprite.sprite;
					// bgimage_prev takes a copy of the current sprite and colour so the old
					// picture stays visible underneath while the new one fades in from alpha 0.
					bgimage_prev.enabled = true;
					bgimage_prev.sprite = bgimage.sprite;
					bgimage_prev.color = bgimage.color;
					if (bgimage_prev.sprite == null) {
						// スプライト自体の指定がない場合、前回のキャンバスサイズを踏襲する
						bgimage_prev.rectTransform.sizeDelta = new Vector2 (bgimage.rectTransform.sizeDelta.x, bgimage.rectTransform.sizeDelta.y);
					} else {
						bgimage_prev.SetNativeSize ();
					}

					// Alpha is zeroed before the sprite is swapped, so the new image never shows
					// for a frame at full opacity.
					bgimage.color = new Color (1f, 1f, 1f, 0f);

					// Texture2DをSpriteに変換
					if (_tmptex != null) {
						// A loaded texture wins over a sprite; the pivot Vector2.zero is the
						// bottom-left corner. If both are null, bgimage keeps its old sprite.
						bgimage.sprite = Sprite.Create(_tmptex, new Rect(0, 0, _tmptex.width, _tmptex.height), Vector2.zero);
					} else if (_tmpsprite != null) {
						bgimage.sprite = _tmpsprite;
					}

					// SetNativeSize sizes the rect to the sprite's pixel size.
					bgimage.SetNativeSize ();

					yield return null;
					if (!universal)
					{
						// Alpha rises 0.03 per frame, so a full fade takes 34 frames (0.03 × 34 =
						// 1.02), about 0.57 s at 60 fps.
						while (bgimage.color.a < 1f)
						{
							if (enterkey || skip || _config)
							{
								bgimage.color = new Color (1f, 1f, 1f, 1f);
								break;
							}
							bgimage.color = new Color (1f, 1f, 1f, bgimage.color.a + 0.03f);
							yield return null;
						}
					}
					// Forced to opaque here as well, which also covers the universal case where no
					// fade frames run.
					bgimage.color = new Color (1f, 1f, 1f, 1f);
					bgimage_prev.sprite = null;
					bgimage_prev.enabled = false;
				}
			}
		}
		if (tmp.IndexOf ("[bg") != -1) {
			// 背景更新があったら以下が実行される
			nodestr = string.Empty;
			nodestrLine = null;

			// The text from " file" to the end of the tag goes to GetNameEqual, and its result is
			// tested below either as a solid colour spec or as a file name.
			if (tmp.IndexOf (" file") != -1) {
				int pos = tmp.IndexOf (" file");
				nodestr = tmp.Substring (pos, tmp.Length - pos); //$file=事務所内+$time+.jpg$ source=BG01.png overwrite=有効


				nodestr = GetNameEqual (nodestr, 0);

				bgimage_prev.enabled = true;
				bgimage_prev.sprite = bgimage.sprite;
				bgimage_prev.color = bgimage.color;
				if (bgimage_prev.sprite == null) {
					// スプライト自体の指定がない場合、前回のキャンバスサイズを踏襲する
					bgimage_prev.rectTransform.sizeDelta = new Vector2 (bgimage.rectTransform.sizeDelta.x, bgimage.rectTransform.sizeDelta.y);
				} else {
					bgimage_prev.SetNativeSize ();
				}

				// A solid background spec is read by comma position: element 1 is the colour,
				// element 3 the width and element 5 the height, so
				// "color,0xFF0000,width,1280,height,720" gives "#FF0000" at 1280×720.
				if (nodestr.IndexOf ("color") != -1 && nodestr.IndexOf ("width") != -1 && nodestr.IndexOf ("height") != -1) {
					// SolidBGのとき
					string htmlcol = nodestr.Split (',')[1];
					// "0x" becomes "#" so ColorUtility.TryParseHtmlString accepts it; a colour
					// that fails to parse falls back to black, and either way alpha starts at 0.
					htmlcol = htmlcol.Replace ("0x", "#");
					Color col;
					if (ColorUtility.TryParseHtmlString (htmlcol, out col)) {
						bgimage.color = col;
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 0f);
					} else {
						bgimage.color = Color.black;
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 0f);
					}
					bgimage.sprite = null;
				
					int w = int.Parse (nodestr.Split (',') [3]);
					int h = int.Parse (nodestr.Split (',') [5]);
					bgimage.rectTransform.sizeDelta =  new Vector2 (w,h);
					// With "#FF0000", 1280 and 720 the cache key becomes "#FF00001280720";
					// prevBGFileNameWithOutStageTime is not changed.
					prevBGFileName = htmlcol + w + h;	// SolidBGのキャッシュ化

				} else {
					// 通常の背景ファイル
					Texture2D _tmptex = null;
					Sprite _tmpsprite = null;
					string stageBGFileName = Path.GetFileNameWithoutExtension(nodestr) + stagetime + Path.GetExtension(nodestr);
					string stageBGFileNameWithOutStageTime = Path.GetFileNameWithoutExtension(nodestr) + Path.GetExtension(nodestr);

					// Same skip rule as the stage branch, using whatever stagetime is current.
					if(prevBGFileName == stageBGFileName && prevBGFileNameWithOutStageTime == stageBGFileNameWithOutStageTime) {
						yield break;
					} else {
						prevBGFileName = stageBGFileName;
						prevBGFileNameWithOutStageTime = stageBGFileNameWithOutStageTime;

						var tmptexsprite = GetTexture2D_Sprite_BG(stageBGFileName, stageBGFileNameWithOutStageTime);
						_tmptex = tmptexsprite.texture;
						_tmpsprite = tmptexsprite.sprite;

						bgimage.color = new Color (1f, 1f, 1f, 0f);
						// Texture2DをSpriteに変換
						if (_tmptex != null) {
							bgimage.sprite = Sprite.Create(_tmptex, new Rect(0, 0, _tmptex.width, _tmptex.height), Vector2.zero);
						} else if (_tmpsprite != null) {
							bgimage.sprite = _tmpsprite;
						}
						bgimage.SetNativeSize ();
					}
				}

				yield return null;
				if (!universal)
				{
					while (bgimage.color.a < 1f)
					{
						if (enterkey || skip || _config)
						{
							bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 1f);
							break;
						}
						// The fade keeps r, g and b, so a solid colour stays tinted while alpha
						// climbs 0.03 per frame.
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, bgimage.color.a + 0.03f);
						yield return null;
					}
				}

				bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 1f);
				bgimage_prev.sprite = null;
				bgimage_prev.enabled = false;
			}
		}
	}

	/// <summary>
	/// CharaObjects, CharaFaceObjects and CharaList are indexed in parallel up to CharaDic.Count.
	/// Every character's state is reset to an empty array even when tmp has neither hide nor
	/// delete; Remove runs first because Add throws on an existing key.
	/// </summary>
	IEnumerator AllImageDelete(string tmp)
	{
		List<GameObject> dellist = new List<GameObject>();

		for(int i = 0;i < CharaDic.Count;i++)
		{
			GameObject obj = CharaObjects[i];
			if(obj != null)
				dellist.Add(obj);
			obj = CharaFaceObjects[i];
			if(obj != null)
				dellist.Add(obj);
			CharaStateDic.Remove(CharaList[i]);
			CharaStateDic.Add(CharaList[i], new string[0]);
		}

		// Fading, destroying and clearing happen only for " hide" or " delete".
		if (tmp.IndexOf (" hide") != -1 || tmp.IndexOf (" delete") != -1) {
			// isAllImageDelete stays true until the images are cleared and the shared material is
			// opaque again.
			isAllImageDelete = true;
			yield return null;
			messagescript.MessageHide ();
			if (!universal) {
				// imageMaterial alpha drops 0.03 per frame, about 34 frames in all.
				while (imageMaterial.color.a > 0f) {
					if (enterkey || skip || _config) {
						imageMaterial.color = new Color (1f, 1f, 1f, 0f);
						break;
					}
					imageMaterial.color = new Color (1f, 1f, 1f, imageMaterial.color.a - 0.03f);
					yield return null;
				}
			}
			imageMaterial.color = new Color (1f, 1f, 1f, 0f);

			// Objects are destroyed only after the fade has finished or been cut short.
			foreach (var obj in dellist) {
				Destroy (obj);
			}

			// bgimage and cgimage take the transparent material colour and lose their sprites; the
			// cached names are emptied so the next BGFunc call never treats its background as
			// unchanged.
			bgimage.color = imageMaterial.color;
			bgimage.sprite = null;
			bgimage_prev.enabled = false;
			prevBGFileName = string.Empty;
			prevBGFileNameWithOutStageTime = string.Empty;
			cgimage.color = imageMaterial.color;
			cgimage.sprite = null;
			cgimage_prev.enabled = false;
			yield return null;
			// The shared material goes back to opaque one frame after the images were cleared.
			imageMaterial.color = new Color (1f, 1f, 1f, 1f);
			isAllImageDelete = false;
			yield return null;
		}
	}

	/// <summary>
	/// Same reset as AllImageDelete, but only the character CanvasGroups fade, over a time given in ms
	/// (default 500). Backgrounds and CGs are left alone.
	/// </summary>
	IEnumerator CharaImageDelete(string tmp)
	{
		List<GameObject> dellist = new List<GameObject>();
		List<CanvasGroup> charadellist = new List<CanvasGroup>();

		for(int i = 0;i < CharaDic.Count;i++)
		{
			GameObject obj = CharaObjects[i];
			if(obj != null)
			{
				// Only body objects are faded through their CanvasGroup; face objects are
				// destroyed without a fade of their own.
				charadellist.Add(obj.GetComponent<CanvasGroup>());
				dellist.Add(obj);
			}
			obj = CharaFaceObjects[i];
			if(obj != null)
				dellist.Add(obj);
			CharaStateDic.Remove(CharaList[i]);
			CharaStateDic.Add(CharaList[i], new string[0]);
		}

		if (tmp.IndexOf (" hide") != -1 || tmp.IndexOf (" delete") != -1) {
			isAllImageDelete = true;
			yield return null;
			// The default is 500 ms; a time= value that fails TryParse becomes 0, which removes
			// the fade.
			int time = 500;
			if (tmp.IndexOf (" time=") != -1) {
				int pos = tmp.IndexOf (" time=");
				string nodestr = tmp.Substring (pos, tmp.Length - pos); 
				nodestr = GetNameEqual (nodestr, 0);
				int timenum = 0;
				int.TryParse(nodestr, out timenum);
				time = timenum;
			}

			if (!universal) {
				int t = 0; //60@fps
				float max_t = 0f;
				if (time == 0) {
					max_t = 0f;
				} else {
					// Milliseconds become frames: 500 ms at 60 fps gives 500 / 16.7 ≈ 29.9 frames,
					// and at 30 fps 500 / 33.4 ≈ 15.
					max_t = time / (16.7f * (60f / Application.targetFrameRate));
				}
				// imageMaterial alpha is not changed in this loop, so it ends when t reaches max_t
				// or on input.
				while (imageMaterial.color.a > 0f) {
					if (t >= max_t) {
						break;
					}
					if (enterkey || skip || _config) {
						break;
					}
					for (int i = 0; i < charadellist.Count; i++) {
						// t is an int but max_t a float, so the division is fractional: at t = 15
						// of 29.9 alpha is about 0.5.
						charadellist [i].alpha = 1f - 1f * (t / max_t);
					}
					t++;
					yield return null;
				}
			}
			for (int i = 0; i < charadellist.Count; i++) {
				charadellist[i].alpha = 0f;
			}

			foreach (var obj in dellist) {
				Destroy (obj);
			}

			yield return null;
			isAllImageDelete = false;
			yield return null;
		}
	}

	IEnumerator EnvAction(string tmp, string action)
	{
		// time counts frames, so the default of targetFrameRate frames lasts one second.
		int time = Application.targetFrameRate;	// the default of 1000 ms in frames
		int x = 0;
		int tmpint = 0;
		int accel = 0;
		float t = 0;
		// 移動対象：移動先
		GameObject pos_obj = _UITransition;
		GameObject canvas_obj = CameraLayer;
		// 移動するオブジェクトの現在位置
		Vector3 pos_obj_now = pos_obj.transform.localPosition;
		Vector3 canvas_obj_now = canvas_obj.transform.localPosition;
		// 移動先の初期位置
		Vector3 pos_obj_new = -pos_obj.transform.localPosition;
		Vector3 canvas_obj_new = -canvas_obj.transform.localPosition;

		//キャメラワーク処理のまとめ

		if (tmp.IndexOf (" time") != -1) {
			//時間は共通なのでここで取得。カメラワーク内でintegerに変換する

			x = tmp.IndexOf (" time");
			// For " time=600 layer=\"0\"]", splitting on '=' gives "600 layer" as element 1,
			// splitting that on spaces gives "600", and at 60 fps this is 60 × 0.6 = 36 frames.
			string nodestr = tmp.Substring (x, tmp.Length - x);
			//[cameraWork action="カメラ移動," time=600 layer="0"]
			string[] linenode = nodestr.Split('=');
			//[time,600 layer,"0"]
			if (nodestr.IndexOf (" ") != -1) {
				nodestr = linenode [1].TrimStart ();
				//[600 layer,"0"]
				linenode = nodestr.Split (' ');
				nodestr = linenode [0];
				//[600]
			}
			nodestr = nodestr.Replace ("]", string.Empty);
			time = (int)(Application.targetFrameRate * (float.Parse (nodestr) / 1000f));
		}

		if (tmp.IndexOf (" xpos") != -1) {
			x = tmp.IndexOf (" xpos");
			string nodestr = tmp.Substring (x, tmp.Length - x);
			//[cameraWork action="カメラ移動" xpos=0 time=700 layer="0"]
			string[] linenode = nodestr.Split('=');
			//[cameraWork action,カメラ移動 xpos,0 time=700 layer,"0"]
			if (nodestr.IndexOf (" ") != -1) {
				nodestr = linenode [1].TrimStart ();
				//[0 time=700 layer,"0"]
				linenode = nodestr.Split (' ');
				nodestr = linenode [0];
				//[0]
			}
			nodestr = nodestr.Replace ("]", string.Empty);
			// 移動先
			pos_obj_new.x = int.Parse (nodestr); // BGは左右が反転してるのでX座標が逆
			canvas_obj_new.x = int.Parse (nodestr); // BGは左右が反転してるのでX座標が逆
		}

		if (tmp.IndexOf (" ypos") != -1) {
			x = tmp.IndexOf (" ypos");
			string nodestr = tmp.Substring (x, tmp.Length - x);
			//[cameraWork action="カメラ移動" ypos=0 time=700 layer="0"]
			string[] linenode = nodestr.Split('=');
			//[cameraWork action,カメラ移動 ypos,0 time=700 layer,"0"]
			if (nodestr.IndexOf (" ") != -1) {
				nodestr = linenode [1].TrimStart ();
				//[0 time=700 layer,"0"]
				linenode = nodestr.Split (' ');
				nodestr = linenode [0];
				//[0]
			}
			nodestr = nodestr.Replace ("]", string.Empty);
			// 移動先
			pos_obj_new.y = int.Parse (nodestr);
			canvas_obj_new.y = int.Parse (nodestr);
		}

		if (tmp.IndexOf (" zpos") != -1) {
			x = tmp.IndexOf (" zpos");
			string nodestr = tmp.Substring (x, tmp.Length - x);
			//[cameraWork action="カメラ移動" zpos=0 time=700 layer="0"]
			string[] linenode = nodestr.Split('=');
			//[cameraWork action,カメラ移動 zpos,0 time=700 layer,"0"]
			if (nodestr.IndexOf (" ") != -1) {
				nodestr = linenode [1].TrimStart ();
				//[0 time=700 layer,"0"]
				linenode = nodestr.Split (' ');
				nodestr = linenode [0];
				//[0]
			}
			nodestr = nodestr.Replace ("]", string.Empty);
			// 移動先
			pos_obj_new.z = int.Parse (nodestr);
			canvas_obj_new.z = int.Parse (nodestr);
		}

		if (tmp.IndexOf (" accel") != -1) {
			x = tmp.IndexOf (" accel");
			string nodestr = tmp.Substring (x, tmp.Length - x);
			//[cameraWork action="カメラ移動" accel=0 time=700 layer="0"]
			string[] linenode = nodestr.Split('=');
			//[cameraWork action,カメラ移動 accel,0 time=700 layer,"0"]
			if (nodestr.IndexOf (" ") != -1) {
				nodestr = linenode [1].TrimStart ();
				//[0 time=700 layer,"0"]
				linenode = nodestr.Split (' ');
				nodestr = linenode [0];
				//[0]
			}
			nodestr = nodestr.Replace ("]", string.Empty);
			// Only accel=-1 selects the eased motion; any other value, or none, moves at constant
			// speed.
			accel = (int)(float.Parse (nodestr));
		}

		switch (action) {

		case "ガクガク":

			// The shake is centred on (0,0,0), not the current position, and ends there;
			// Random.Range on ints leaves out the upper bound, so offsets run from -3 to 2.
			pos_obj_now = new Vector3 (0, 0, 0);
			for(int i=0;i<time;i++)
			{
				if(enterkey || skip || _config)
				{
					pos_obj.transform.localPosition = pos_obj_now;
					break;
				}
				pos_obj.transform.localPosition =
					new Vector3 (pos_obj_now.x + Random.Range (-3, 3), pos_obj_now.y + Random.Range (-3, 3), pos_obj_now.z);
				tmpint++;
				yield return null;
			}
			pos_obj.transform.localPosition = pos_obj_now;
			break;

		case "ガクガク大":

			pos_obj_now = new Vector3 (0, 0, 0);
			for(int i=0;i<time;i++)
			{
				if(enterkey || skip || _config)
				{
					pos_obj.transform.localPosition = pos_obj_now;
					break;
				}
				pos_obj.transform.localPosition =
					new Vector3 (pos_obj_now.x + Random.Range (-5, 5), pos_obj_now.y + Random.Range (-5, 5), pos_obj_now.z);
				tmpint++;
				yield return null;
			}
			pos_obj.transform.localPosition = pos_obj_now;
			break;

		case "カメラガクガク":

			pos_obj_now = new Vector3 (0, 0, 0);
			for(int i=0;i<time;i++)
			{
				if(enterkey || skip || _config)
				{
					pos_obj.transform.localPosition = pos_obj_now;
					break;
				}
				pos_obj.transform.localPosition =
					new Vector3 (pos_obj_now.x + Random.Range (-10, 10), pos_obj_now.y + Random.Range (-10, 10), pos_obj_now.z);
				tmpint++;
				yield return null;
			}
			pos_obj.transform.localPosition = pos_obj_now;
			break;

		case "カメラ移動":

			for(int i=0;i<time;i++)
			{
				if(enterkey || skip || _config)
				{
					// Input jumps straight to the target position.
					canvas_obj.transform.localPosition = -canvas_obj_new;
					break;
				}

				//加速度設定があるのなら「等加速度運動」、そうでないなら「等速度運動」を行う

				if (accel == -1) {
					// 等加速度
					float f;          // f は補正用の値、0.0～1.0に変化
					if (time != 0) {
						// t grows by 1/time each frame; h = 3f² − 2f³ eases in and out, so f =
						// 0.25 gives h ≈ 0.156 and f = 0.5 gives 0.5, and coordinates are
						// truncated to whole units.
						t += 1.0f / time;   // t は 0.0～1.0の値を取る
						f = t;
					} else { //時間0はもう即座に動いてほしい
						t = 1.0f;
						f = t;
					}
					if (f > 1.0f) { f = 1.0f; }      // f を 0.0～1.0までの範囲に制限
					float h = f * f * (3.0f - (2.0f * f)); // 補正計算用の値（エルミート曲線）
					Vector3 hpos = canvas_obj_now * (1.0f - h) + -canvas_obj_new * h;
					canvas_obj.transform.localPosition = new Vector3((int)hpos.x, (int)hpos.y, (int)hpos.z); // 座標を計算している
				} else {
					// 等速度
					canvas_obj.transform.localPosition =
						new Vector3 (canvas_obj_now.x + (int)((-canvas_obj_new.x - canvas_obj_now.x) / time * tmpint), canvas_obj_now.y + (int)((-canvas_obj_new.y - canvas_obj_now.y) / time * tmpint), canvas_obj_now.z + (int)((-canvas_obj_new.z - canvas_obj_now.z) / time * tmpint));
				}

				tmpint++;
				yield return null;
			}
			canvas_obj.transform.localPosition = -canvas_obj_new;
			break;
		}

		// One more frame passes before the coroutine ends.
		yield return null;
	}

}
