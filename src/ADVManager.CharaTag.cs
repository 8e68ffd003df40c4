/*
 * Drives the on-screen characters from one bracketed script tag, running as a Unity coroutine so
 * that fades and moves can span several frames. The tag string is searched for the first known
 * character name, and then for keywords such as dress, direction, face, cheek, layer, position,
 * shake, show and hide. Keywords are handled in a fixed order: the stored state is updated and, if
 * needed, the character's objects are rebuilt with a crossfade. After that come face and cheek
 * values, positions and moves, then show effects for a character not on screen, and last the hide
 * effects. The method shares per-character records with its helpers: CharaStateDic holds dress,
 * direction and face name, and CharaObjects and CharaFaceObjects hold the live body and face
 * objects. CharaPosXDic and CharaPosYDic hold positions, and windowface names the character drawn
 * on the window layer.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public partial class ADVManager : MonoBehaviour {

      /// <summary>
      /// Coroutine that applies one tag to at most one character. Keywords count only as whole
      /// words, so most of them must be followed by a space or ']'. The method yields while a swap,
      /// show or hide animates, and starts shake and move effects as separate coroutines that it
      /// does not wait for.
      /// </summary>
      IEnumerator CharaFunc (string tmp) {
      // チャクターの表示
      string str = string.Empty;
      string[] strs = null;
      // Face and cheek values below zero mean that the tag gave none, so the current expression is
      // kept; CheckFace overwrites this value before it is read.
      int face = -1;
      // Stacking position used by SetBustUpLayer and the show and hide helpers; it counts only
      // when absolute is true.
      int layerIndex = 0;
      bool back = false;
      bool front = false;
      // Set when a new position is given for a character that is already on screen, so the change
      // is animated through BustUpMove instead of being applied at once.
      bool moveFlag = false;
      // Becomes true when the tag gives an explicit layer, and also when a swap copies the old
      // object's sibling index; from then on every later show or hide call in this method receives
      // it.
      bool absolute = false;
      int i = 0;
      // The loop bound is the size of CharaDic, but the names come from CharaList, so CharaList
      // must hold at least that many entries in the same order that CharaObjects and the other
      // per-index lists use.
      while (i < CharaDic.Count) {
         // Matching is a plain substring test on "[" followed by the name. The first name in
         // CharaList order that occurs anywhere in the tag wins, and the break at the end of this
         // block ensures that only one character is handled per tag.
         if (!(tmp.IndexOf ("[" + ADVManager.CharaList [i]) == -1)) {
            str = string.Empty;
            strs = null;
            // Stored positions are the starting point. In default-position mode only these local
            // copies are zeroed, and the stored dictionary values are left as they were.
            int posX = CharaPosXDic [ADVManager.CharaList [i]];
            int posY = CharaPosYDic [ADVManager.CharaList [i]];
            if (initDefaultPositionMode) {
               posX = 0;
               posY = 0;
            }
            // The first two entries of the character's data are the fallback dress and direction
            // handed to the state parsers.
            var charaData = CharaDic [ADVManager.CharaList [i]];
            var defaultDress = charaData [0];
            var defaultDir = charaData [1];
            string dress = string.Empty;
            string dir = string.Empty;
            string faceName = string.Empty;
            // One parse of the tag gives the face index, the face name and the cheek index; an
            // empty face name means the stored one is kept.
            var faceInfo = CheckFace (tmp);
            face = faceInfo.face;
            faceName = faceInfo.facename;
            int cheek = faceInfo.cheek;
            int index;
            // Reads the number after " absolute=". For " absolute=3]", the text from the keyword
            // is split on '=', giving "3]". Leading blanks are trimmed, then the text is cut at
            // the first space and then at ']', leaving "3". int.Parse throws if what remains is
            // not an integer.
            if (tmp.IndexOf (" absolute") != -1) {
               index = tmp.IndexOf (" absolute");
               str = tmp.Substring (index, tmp.Length - index);
               strs = str.Split (new Char[] { '=' });
               str = strs [1].TrimStart (new Char[0]);
               strs = str.Split (new Char[] { ' ' });
               str = strs [0];
               strs = str.Split (new Char[] { ']' });
               str = strs [0];
               layerIndex = int.Parse (str);
               absolute = true;
            }
            // Front and back only raise flags here; the layer helpers read them later together
            // with absolute and layerIndex.
            if (tmp.IndexOf (" back ") != -1 || tmp.IndexOf (" back]") != -1) {
               back = true;
            }
            if (tmp.IndexOf (" front ") != -1 || tmp.IndexOf (" front]") != -1) {
               front = true;
            }
            // An empty state array marks a character with no current record, as left by the hide
            // branches below. It is replaced with empty dress and direction plus the parsed face
            // name, so the dress and direction checks that follow always see a difference.
            string[] state;
            CharaStateDic.TryGetValue (ADVManager.CharaList [i], out state);
            if (state.Length == 0) {
               CharaStateDic.Remove (ADVManager.CharaList [i]);
               CharaStateDic.Add (ADVManager.CharaList [i], new [] { dress, dir, faceName });
            }
            // An empty result means the tag gave no dress, so the stored dress stays in effect;
            // direction is handled the same way.
            dress = GetCharaStateDress (tmp, defaultDress);
            if (dress == string.Empty) {
               dress = CharaStateDic [ADVManager.CharaList [i]] [0];
            }
            dir = GetCharaStateDir (tmp, defaultDir);
            if (dir == string.Empty) {
               dir = CharaStateDic [ADVManager.CharaList [i]] [1];
            }
            if (faceName == string.Empty) {
               faceName = CharaStateDic [ADVManager.CharaList [i]] [2];
            }
            // The face name is written into the existing array in place, so a face change alone
            // never triggers the object swap below.
            if (faceName != CharaStateDic [ADVManager.CharaList [i]] [2]) {
               CharaStateDic [ADVManager.CharaList [i]] [2] = faceName;
            }
            CharaStateDic.TryGetValue (ADVManager.CharaList [i], out state);
            // A new dress or direction replaces the whole state record. If the character is
            // currently shown, new objects are built and crossfaded in over the old ones, which
            // keeps the character's position, rotation and stacking.
            if (dress != CharaStateDic [ADVManager.CharaList [i]] [0] || dir != CharaStateDic [ADVManager.CharaList [i]] [1]) {
               CharaStateDic.Remove (ADVManager.CharaList [i]);
               CharaStateDic.Add (ADVManager.CharaList [i], new [] { dress, dir, faceName });
               if (CharaObjects [i] != null) {
                  GameObject newChara = null;
                  GameObject newFace = null;
                  GameObject oldChara = CharaObjects [i];
                  GameObject oldFace = CharaFaceObjects [i];
                  Debug.Log ("welletec8ios trace " + ADVManager.skip);
                  // In skip mode a prefab body is loaded fresh from Resources; any other body
                  // file, and every file outside skip mode, uses the objects preloaded in
                  // BodyObjDic and FaceObjDic under the character's name.
                  if (ADVManager.skip) {
                     // スキップの場合は
                     string bodyFile = GetBustUpFileName (i);
                     string faceFile = GetBustUpFaceFileName (i);
                     if (bodyFile != null && Path.GetExtension (bodyFile).ToUpper () == ".PREFAB") {
                        if (faceFile == null || faceFile == string.Empty) {
                           // With no face file, the name is built from the body file. A body
                           // "a.prefab" gives "a_face.prefab", and only its name without extension
                           // is used for loading.
                           faceFile = Path.GetFileNameWithoutExtension (bodyFile) + "_face" + Path.GetExtension (bodyFile);
                        }
                        // Only prefab files reach this branch; any other extension uses the
                        // preloaded objects in the else branch below.
                        if (Path.GetExtension (bodyFile).ToUpper () == ".PREFAB") {
                           GameObject bodyPrefab = null;
                           GameObject facePrefab = null;
                           Debug.Log ("welletec8ios trace2 " + CharaPrefabTypeList [i] + "  " + bodyFile + " @ " + faceFile);
                           // Designated characters need both a body and a separate face prefab,
                           // while CommonTypeA and CommonTypeB load only the body and get no face
                           // object.
                           switch (CharaPrefabTypeList [i]) {
                           case CharaPrefabType.Designated:
                              bodyPrefab = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bodyFile));
                              facePrefab = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (faceFile));
                              break;
                           case CharaPrefabType.CommonTypeA:
                           case CharaPrefabType.CommonTypeB:
                              bodyPrefab = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bodyFile));
                              break;
                           }
                           Debug.Log ("welletec8ios look for " + bodyPrefab + "  " + facePrefab);
                           GameObject[] objs;
                           switch (CharaPrefabTypeList [i]) {
                           case CharaPrefabType.Designated:
                              // The creator returns an array whose first entry is the body and,
                              // for Designated characters, whose second entry is the face. The
                              // zero position passed here is replaced below by the old object's
                              // position.
                              objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, bodyPrefab, facePrefab, true);
                              newChara = objs [0];
                              newFace = objs [1];
                              break;
                           case CharaPrefabType.CommonTypeA:
                           case CharaPrefabType.CommonTypeB:
                              objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, bodyPrefab, null, true);
                              newChara = objs [0];
                              break;
                           }
                        }
                     } else {
                        GameObject[] objs;
                        switch (CharaPrefabTypeList [i]) {
                        case CharaPrefabType.Designated:
                           // Same creation as the prefab path, but fed with the preloaded body and
                           // face objects for this character.
                           objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, (GameObject)ADVManager.BodyObjDic [ADVManager.CharaList [i]], (GameObject)ADVManager.FaceObjDic [ADVManager.CharaList [i]], true);
                           newChara = objs [0];
                           newFace = objs [1];
                           break;
                        case CharaPrefabType.CommonTypeA:
                        case CharaPrefabType.CommonTypeB:
                           objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, (GameObject)ADVManager.BodyObjDic [ADVManager.CharaList [i]], null, true);
                           newChara = objs [0];
                           break;
                        }
                     }
                  } else {
                     // 通常
                     GameObject[] objs;
                     switch (CharaPrefabTypeList [i]) {
                     case CharaPrefabType.Designated:
                        objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, (GameObject)ADVManager.BodyObjDic [ADVManager.CharaList [i]], (GameObject)ADVManager.FaceObjDic [ADVManager.CharaList [i]], true);
                        newChara = objs [0];
                        newFace = objs [1];
                        break;
                     case CharaPrefabType.CommonTypeA:
                     case CharaPrefabType.CommonTypeB:
                        objs = (GameObject[])BustUpShowCreateObjectFunc (i, 0, 0, face, cheek, absolute, layerIndex, front, back, (GameObject)ADVManager.BodyObjDic [ADVManager.CharaList [i]], null, true);
                        newChara = objs [0];
                        break;
                     }
                  }
                  // The character named in windowface goes on the window character layer so that
                  // it does not overlap other characters; all others go on the normal character
                  // layer.
                  if (("chara" + i) == windowface) {
                     // 左右かぶり防止レイヤー配置
                     newChara.transform.SetParent (_windowCharaLayer.transform, false);
                  } else {
                     newChara.transform.SetParent (_CharaLayer.transform, false);
                  }
                  // The "chara" + index name is the form that windowface is compared against.
                  newChara.name = "chara" + i;
                  // face layer set
                  if (newFace != null) {
                     // Two face layouts are handled. Either ChangeFace sits on the face object
                     // itself, or, for the simple character, it sits at "Canvas/chara/base/face",
                     // with the cheek at a matching "cheek" path. Each lookup falls back from the
                     // direct form to the nested path.
                     ChangeFace newFaceComp = newFace.GetComponent<ChangeFace> ();
                     ChangeFace oldFaceComp = oldFace.GetComponent<ChangeFace> ();
                     ChangeCheek newCheek = null;
                     ChangeCheek oldCheek = null;
                     // 頬赤
                     if (newFace.transform.Find ("cheek") != null) {
                        newCheek = newFace.transform.Find ("cheek").GetComponent <ChangeCheek> ();
                     }
                     if (oldFace.transform.Find ("cheek") != null) {
                        oldCheek = oldFace.transform.Find ("cheek").GetComponent <ChangeCheek> ();
                     }
                     // A nested-layout face is parented under the shared renderer, while a direct
                     // face is parented under the new body's "base" child.
                     if (newFaceComp == null) {
                        // 簡易キャラの場合
                        newFace.transform.SetParent (_CharaRenderer.transform, false);
                        newFaceComp = newFace.transform.Find ("Canvas/chara/base/face").GetComponent <ChangeFace> ();
                     } else {
                        newFace.transform.SetParent (newChara.transform.Find ("base").transform, false);
                     }
                     if (oldFaceComp == null) {
                        oldFaceComp = oldFace.transform.Find ("Canvas/chara/base/face").GetComponent <ChangeFace> ();
                     }
                     if (newCheek == null) {
                        newCheek = newFace.transform.Find ("Canvas/chara/base/cheek").GetComponent <ChangeCheek> ();
                     }
                     if (oldCheek == null) {
                        oldCheek = oldFace.transform.Find ("Canvas/chara/base/cheek").GetComponent <ChangeCheek> ();
                     }
                     newFace.name = "chara" + i + "_face";
                     // The new face first inherits the old face and cheek indexes, so a dress
                     // change keeps the expression. Explicit values then override: with an old
                     // face of 2, a tag with face 5 ends at 5, and a tag with no face stays at 2.
                     if (oldFace != null) {
                        newFaceComp.face_range = oldFaceComp.face_range;
                        newCheek.cheek_range = oldCheek.cheek_range;
                        if (face >= 0) {
                           newFaceComp.face_range = face;
                        }
                        if (cheek >= 0) {
                           newCheek.cheek_range = cheek;
                        }
                     }
                     // For a type 0 face, the body's "base/face" charatest component receives the
                     // face object through SetRawImage.
                     if (newFaceComp.type == 0) {
                        newChara.transform.Find ("base/face").GetComponent<charatest> ().SetRawImage (newFace);
                     }
                  }
                  newChara.transform.localPosition = oldChara.transform.localPosition;
                  newChara.transform.localRotation = oldChara.transform.localRotation;
                  // Without an explicit layer, the old object's sibling index is reused, so the
                  // new body takes the same stacking place; this also leaves absolute set for the
                  // rest of the method.
                  if (!absolute) {
                     absolute = true;
                     layerIndex = oldChara.transform.GetSiblingIndex ();
                  }
                  SetBustUpLayer (newChara, absolute, layerIndex, front, back);
                  CanvasGroup oldGroup = oldChara.GetComponent<CanvasGroup> ();
                  CanvasGroup newGroup = newChara.GetComponent<CanvasGroup> ();
                  // The new body starts fully transparent and one frame is yielded before the fade
                  // begins.
                  newGroup.alpha = 0.0f;
                  yield return null;
                  // Swap fade time is in milliseconds and defaults to 166. A " time=" value that
                  // fails to parse leaves 0 through TryParse, which makes the swap instant.
                  int fadeTime = 166;
                  if (tmp.IndexOf (" time=") != -1) {
                     index = tmp.IndexOf (" time=");
                     str = tmp.Substring (index, tmp.Length - index);
                     str = GetNameEqual (str);
                     int.TryParse (str, out fadeTime);
                  }
                  if (oldGroup != null) {
                     int frame = 0;
                     float fadeFrames;
                     if (fadeTime == 0) {
                        fadeFrames = 0f;
                     } else {
                        // Converts milliseconds into frames, taking 16.7 ms as one frame at 60
                        // fps. At a target of 60 fps, 166 ms gives about 9.94 frames; at 30 fps
                        // each frame counts as 33.4 ms, giving about 4.97 frames.
                        fadeFrames = fadeTime / (16.7f * (60f / Application.targetFrameRate));
                     }
                     // Runs one step per frame until the old body is invisible. Reaching the frame
                     // count, the enter key, skip mode or the config screen all snap the fade to
                     // its end. The position and rotation are copied each frame so that the new
                     // body follows the old one if it moves while fading.
                     while (oldGroup.alpha > 0f) {
                        if (frame >= fadeFrames) {
                           newGroup.alpha = 1f;
                           oldGroup.alpha = 0f;
                           newChara.transform.localPosition = oldChara.transform.localPosition;
                           newChara.transform.localRotation = oldChara.transform.localRotation;
                           break;
                        }
                        if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
                           newGroup.alpha = 1f;
                           oldGroup.alpha = 0f;
                           newChara.transform.localPosition = oldChara.transform.localPosition;
                           newChara.transform.localRotation = oldChara.transform.localRotation;
                           break;
                        }
                        // Linear crossfade: at frame 5 of 9.94, the new alpha is about 0.503 and
                        // the old alpha is about 0.497.
                        newGroup.alpha = 1f * (frame / fadeFrames);
                        oldGroup.alpha = 1f - 1f * (frame / fadeFrames);
                        newChara.transform.localPosition = oldChara.transform.localPosition;
                        newChara.transform.localRotation = oldChara.transform.localRotation;
                        frame++;
                        yield return null;
                     }
                  }
                  // The old objects are destroyed one frame after the fade, and only then are the
                  // new ones stored in the per-index lists.
                  yield return null;
                  Destroy (oldChara);
                  Destroy (oldFace);
                  CharaObjects [i] = newChara;
                  CharaFaceObjects [i] = newFace;
               }
            }
            // Applies explicit face and cheek values to the current face object, whether it was
            // just created or kept, using the same direct-or-nested lookup as the swap.
            if (CharaFaceObjects [i] != null) {
               ChangeFace faceComp = CharaFaceObjects [i].GetComponent <ChangeFace> ();
               ChangeCheek cheekComp = null;
               // 頬赤
               if (CharaFaceObjects [i].transform.Find ("cheek") != null) {
                  cheekComp = CharaFaceObjects [i].transform.Find ("cheek").GetComponent <ChangeCheek> ();
               }
               if (faceComp == null) {
                  faceComp = CharaFaceObjects [i].transform.Find ("Canvas/chara/base/face").GetComponent <ChangeFace> ();
               }
               if (cheekComp == null) {
                  cheekComp = CharaFaceObjects [i].transform.Find ("Canvas/chara/base/cheek").GetComponent <ChangeCheek> ();
               }
               if (face >= 0) {
                  faceComp.face_range = face;
               }
               if (cheek >= 0) {
                  cheekComp.cheek_range = cheek;
               }
            }
            // " xpos=" is parsed in the same way as the layer number and always stored. A
            // character on screen is moved later through BustUpMove, while a hidden one uses the
            // value as its show position. Int32.Parse throws on text that is not an integer.
            if (tmp.IndexOf (" xpos") != -1) {
               index = tmp.IndexOf (" xpos");
               str = tmp.Substring (index, tmp.Length - index);
               strs = str.Split (new Char[] { '=' });
               str = strs [1].TrimStart (new Char[0]);
               strs = str.Split (new Char[] { ' ' });
               str = strs [0];
               strs = str.Split (new Char[] { ']' });
               str = strs [0];
               CharaPosXDic [ADVManager.CharaList [i]] = Int32.Parse (str);
               if (CharaObjects [i] != null) {
                  moveFlag = true;
               } else {
                  posX = Int32.Parse (str);
               }
            }
            if (tmp.IndexOf (" ypos") != -1) {
               index = tmp.IndexOf (" ypos");
               str = tmp.Substring (index, tmp.Length - index);
               strs = str.Split (new Char[] { '=' });
               str = strs [1].TrimStart (new Char[0]);
               strs = str.Split (new Char[] { ' ' });
               str = strs [0];
               strs = str.Split (new Char[] { ']' });
               str = strs [0];
               CharaPosYDic [ADVManager.CharaList [i]] = Int32.Parse (str);
               if (CharaObjects [i] != null) {
                  moveFlag = true;
               } else {
                  posY = Int32.Parse (str);
               }
            }
            // anim setting
            if (tmp.IndexOf (" ガクガク ") != -1 || tmp.IndexOf (" ガクガク]") != -1) {
               if (CharaObjects [i] != null) {
                  StartCoroutine (BustUpAction (tmp, CharaObjects [i], "ガクガク"));
               }
            }
            if (tmp.IndexOf (" ガクガク大 ") != -1 || tmp.IndexOf (" ガクガク大]") != -1) {
               if (CharaObjects [i] != null) {
                  StartCoroutine (BustUpAction (tmp, CharaObjects [i], "ガクガク大"));
               }
            }
            // A coordinate of 9999 on either axis means that the tag gave no bust position on that
            // axis; any other value updates both the local and the stored position.
            var bustPos = CheckAndGetBustPosition (tmp);
            if ((int)bustPos.x != 9999) {
               posX = (int)bustPos.x;
               CharaPosXDic [ADVManager.CharaList [i]] = posX;
               if (CharaObjects [i] != null) {
                  moveFlag = true;
               }
            }
            if ((int)bustPos.y != 9999) {
               posY = (int)bustPos.y;
               CharaPosYDic [ADVManager.CharaList [i]] = posY;
               if (CharaObjects [i] != null) {
                  moveFlag = true;
               }
            }
            // One move coroutine is started with the stored target, so an xpos, ypos and bust
            // position given together make a single move.
            if (moveFlag) {
               StartCoroutine (BustUpMove (tmp, CharaObjects [i], CharaPosXDic [ADVManager.CharaList [i]], CharaPosYDic [ADVManager.CharaList [i]]));
            }
            // 表示表現設定
            if (CharaObjects [i] == null) {
               float alphaStep;
               // The face keyword also makes this character the window-layer character. It fades
               // in over half a second, so at 60 fps alphaStep is 1/30 per frame.
               if (tmp.IndexOf (" 顔 ") != -1 || tmp.IndexOf (" 顔]") != -1) {
                  // 前回のウィンドウの顔レイヤーを変更するため上限をもう設ける
                  windowface = "chara" + i;
                  alphaStep = 1.0f / (Application.targetFrameRate * 0.5f);
                  // The four branches differ only in passing face and cheek through or replacing a
                  // negative value with -1; start and end X and Y are equal with zero step.
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  }
               }
               // 出っていう設定があったら
               if (tmp.IndexOf (" 出 ") != -1 || tmp.IndexOf (" 出]") != -1) {
                  // Show time is in milliseconds and defaults to 500. At 60 fps that gives 30
                  // frames and an alpha step of 1/30; a time of 0, or a value that fails to parse,
                  // gives one frame, which is an instant show.
                  float showTime = 500.0f;
                  if (tmp.IndexOf (" time=") != -1) {
                     index = tmp.IndexOf (" time=");
                     str = tmp.Substring (index, tmp.Length - index);
                     str = GetNameEqual (str);
                     float.TryParse (str, out showTime);
                  }
                  float showFrames;
                  if (showTime == 0) {
                     showFrames = 1f;
                  } else {
                     showFrames = Application.targetFrameRate * (showTime / 1000.0f);
                  }
                  alphaStep = (float)1 / showFrames;
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  }
                  // 出右っていう設定があったら
               }
               // Right entrance: the character starts 15 units left of its position and steps
               // right to it. Speed comes from the time value, with a default of 500 ms, so at 60
               // fps the character moves 0.5 units per frame. The fast and slow variants override
               // time with 0.2 s or 0.8 s, because they are checked afterwards.
               if (tmp.IndexOf (" 出右 ") != -1 || tmp.IndexOf (" 出右]") != -1 || tmp.IndexOf (" 出右速 ") != -1 || tmp.IndexOf (" 出右速]") != -1 || tmp.IndexOf (" 出右遅 ") != -1 || tmp.IndexOf (" 出右遅]") != -1) {
                  float showTime = 500.0f;
                  if (tmp.IndexOf (" time=") != -1) {
                     index = tmp.IndexOf (" time=");
                     str = tmp.Substring (index, tmp.Length - index);
                     str = GetNameEqual (str);
                     float.TryParse (str, out showTime);
                  }
                  float showFrames;
                  if (showTime == 0) {
                     showFrames = 1f;
                  } else {
                     showFrames = Application.targetFrameRate * (showTime / 1000.0f);
                  }
                  Debug.Log (showFrames);
                  alphaStep = (float)1 / showFrames;
                  float moveStep = 15.0f / showFrames;
                  // Whole-word matching keeps " 出右 " from matching the fast or slow variants, so
                  // only the keyword actually written takes effect.
                  if (tmp.IndexOf (" 出右速 ") != -1 || tmp.IndexOf (" 出右速]") != -1) {
                     // 1fで0.2秒かけて移動する
                     alphaStep = (float)1 / (Application.targetFrameRate * 0.2f);
                     moveStep = 15.0f / (Application.targetFrameRate * 0.2f);
                  }
                  if (tmp.IndexOf (" 出右遅 ") != -1 || tmp.IndexOf (" 出右遅]") != -1) {
                     // 1fで0.8秒かけて移動する
                     alphaStep = (float)1 / (Application.targetFrameRate * 0.8f);
                     moveStep = 15.0f / (Application.targetFrameRate * 0.8f);
                  }
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX - 15, posX, moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX - 15, posX, moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX - 15, posX, moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX - 15, posX, moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  }
                  yield return null;
                  // 出左っていう設定があったら
               }
               // Left entrance mirrors the right one: the character starts 15 units to the right
               // of its position and the step is negated, so it moves left into place.
               if (tmp.IndexOf (" 出左 ") != -1 || tmp.IndexOf (" 出左]") != -1 || tmp.IndexOf (" 出左速 ") != -1 || tmp.IndexOf (" 出左速]") != -1 || tmp.IndexOf (" 出左遅 ") != -1 || tmp.IndexOf (" 出左遅]") != -1) {
                  float showTime = 500.0f;
                  if (tmp.IndexOf (" time=") != -1) {
                     index = tmp.IndexOf (" time=");
                     str = tmp.Substring (index, tmp.Length - index);
                     str = GetNameEqual (str);
                     float.TryParse (str, out showTime);
                  }
                  float showFrames;
                  if (showTime == 0) {
                     showFrames = 1f;
                  } else {
                     showFrames = Application.targetFrameRate * (showTime / 1000.0f);
                  }
                  alphaStep = (float)1 / showFrames;
                  float moveStep = 15.0f / showFrames;
                  if (tmp.IndexOf (" 出左速 ") != -1 || tmp.IndexOf (" 出左速]") != -1) {
                     // 1fで0.2秒かけて移動する
                     alphaStep = (float)1 / (Application.targetFrameRate * 0.2f);
                     moveStep = 15.0f / (Application.targetFrameRate * 0.2f);
                  }
                  if (tmp.IndexOf (" 出左遅 ") != -1 || tmp.IndexOf (" 出左遅]") != -1) {
                     // 1fで0.8秒かけて移動する
                     alphaStep = (float)1 / (Application.targetFrameRate * 0.8f);
                     moveStep = 15.0f / (Application.targetFrameRate * 0.8f);
                  }
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX + 15, posX, -moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX + 15, posX, -moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX + 15, posX, -moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, cheek, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     } else {
                        yield return BustUpShow (i, posX + 15, posX, -moveStep, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, -1, BustUpShowHideMoveType.Normal, default(float[]), default(float[]));
                     }
                  }
                  yield return null;
               }
               // 立ち上がり っていう設定があったら
               if (tmp.IndexOf (" 立ち上がり ") != -1 || tmp.IndexOf (" 立ち上がり]") != -1 || tmp.IndexOf (" 立ち上がり速 ") != -1 || tmp.IndexOf (" 立ち上がり速]") != -1 || tmp.IndexOf (" 立ち上がり遅 ") != -1 || tmp.IndexOf (" 立ち上がり遅]") != -1 || tmp.IndexOf (" しゃがみ ") != -1 || tmp.IndexOf (" しゃがみ]") != -1 || tmp.IndexOf (" しゃがみ速 ") != -1 || tmp.IndexOf (" しゃがみ速]") != -1 || tmp.IndexOf (" しゃがみ遅 ") != -1 || tmp.IndexOf (" しゃがみ遅]") != -1) {
                  float[] speeds = new Single[3];
                  float[] frames = new Single[3];
                  BustUpShowHideMoveType moveType = BustUpShowHideMoveType.Rising;
                  float baseY = posY;
                  float[] targets = new Single[3];
                  // The test has no trailing delimiter, so the plain, fast and slow rise variants
                  // all enter here. Targets are 100 below the position, then 5 above it, then the
                  // position itself. Keyframe 0 has zero frames, so the character starts at once
                  // from the low point. At 60 fps with a Y of 0, the targets are -100, 5 and 0,
                  // and the plain variant's frames are 0, 30 and 12.
                  if (tmp.IndexOf (" 立ち上がり") != -1) {
                     moveType = BustUpShowHideMoveType.Rising;
                     targets [0] = baseY - 100f;
                     targets [1] = baseY + 5f;
                     targets [2] = baseY;
                     frames [0] = Application.targetFrameRate * 0f;
                     if (frames [0] > 0f) {
                        speeds [0] = targets [0] / frames [0];
                     } else {
                        speeds [0] = targets [0];
                     }
                     // 0.5秒かけて移動する
                     if (tmp.IndexOf (" 立ち上がり ") != -1 || tmp.IndexOf (" 立ち上がり]") != -1) {
                        frames [1] = Application.targetFrameRate * 0.5f;
                        frames [2] = Application.targetFrameRate * 0.2f;
                     }
                     if (tmp.IndexOf (" 立ち上がり速 ") != -1 || tmp.IndexOf (" 立ち上がり速]") != -1) {
                        frames [1] = Application.targetFrameRate * 0.3f;
                        frames [2] = Application.targetFrameRate * 0.1f;
                     }
                     if (tmp.IndexOf (" 立ち上がり遅 ") != -1 || tmp.IndexOf (" 立ち上がり遅]") != -1) {
                        frames [1] = Application.targetFrameRate * 1f;
                        frames [2] = Application.targetFrameRate * 0.3f;
                     }
                     if (targets [0] > targets [1]) {
                        float diff = -(targets [0] - targets [1]);
                        speeds [1] = diff / frames [1];
                     } else {
                        float diff = targets [1] - targets [0];
                        speeds [1] = diff / frames [1];
                     }
                     if (targets [1] > targets [2]) {
                        float diff = -(targets [1] - targets [2]);
                        speeds [2] = diff / frames [2];
                     } else {
                        float diff = targets [2] - targets [1];
                        speeds [2] = diff / frames [2];
                     }
                  }
                  // Squat mirrors the rise: the character starts 100 above, dips 5 below, then
                  // settles. Plain takes 1 s and 0.5 s, fast 0.5 s and 0.5 s, slow 1.5 s and 0.5
                  // s. If a tag holds both a rise and a squat keyword, the squat values are
                  // written last and win.
                  if (tmp.IndexOf (" しゃがみ") != -1) {
                     moveType = BustUpShowHideMoveType.SquatDown;
                     targets [0] = baseY + 100f;
                     targets [1] = baseY - 5f;
                     targets [2] = baseY;
                     frames [0] = Application.targetFrameRate * 0f;
                     if (frames [0] > 0f) {
                        speeds [0] = targets [0] / frames [0];
                     } else {
                        speeds [0] = targets [0];
                     }
                     // 1秒かけて移動する
                     if (tmp.IndexOf (" しゃがみ ") != -1 || tmp.IndexOf (" しゃがみ]") != -1) {
                        frames [1] = Application.targetFrameRate * 1f;
                        frames [2] = Application.targetFrameRate * 0.5f;
                     }
                     if (tmp.IndexOf (" しゃがみ速 ") != -1 || tmp.IndexOf (" しゃがみ速]") != -1) {
                        frames [1] = Application.targetFrameRate * 0.5f;
                        frames [2] = Application.targetFrameRate * 0.5f;
                     }
                     if (tmp.IndexOf (" しゃがみ遅 ") != -1 || tmp.IndexOf (" しゃがみ遅]") != -1) {
                        frames [1] = Application.targetFrameRate * 1.5f;
                        frames [2] = Application.targetFrameRate * 0.5f;
                     }
                     if (targets [0] > targets [1]) {
                        float diff = -(targets [0] - targets [1]);
                        speeds [1] = diff / frames [1];
                     } else {
                        float diff = targets [1] - targets [0];
                        speeds [1] = diff / frames [1];
                     }
                     if (targets [1] > targets [2]) {
                        float diff = -(targets [1] - targets [2]);
                        speeds [2] = diff / frames [2];
                     } else {
                        float diff = targets [2] - targets [1];
                        speeds [2] = diff / frames [2];
                     }
                  }
                  alphaStep = 1.0f / (Application.targetFrameRate * 0.3f);
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, cheek, moveType, targets, frames);
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, face, -1, moveType, targets, frames);
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, cheek, moveType, targets, frames);
                     } else {
                        yield return BustUpShow (i, posX, posX, 0f, posY, posY, 0f, alphaStep, absolute, layerIndex, front, back, -1, -1, moveType, targets, frames);
                     }
                  }
                  yield return null;
               }
            }
            // Plain hide only fades, because the step is 0. Right-hide variants step by -15 units
            // and left-hide variants by +15 units, spread over 0.5, 0.2 or 0.8 s with a matching
            // fade. At 60 fps the plain right hide moves -0.5 units and loses 1/30 alpha per
            // frame.
            if (tmp.IndexOf (" 消 ") != -1 || tmp.IndexOf (" 消]") != -1 || tmp.IndexOf (" 消右 ") != -1 || tmp.IndexOf (" 消右]") != -1 || tmp.IndexOf (" 消右速 ") != -1 || tmp.IndexOf (" 消右速]") != -1 || tmp.IndexOf (" 消右遅 ") != -1 || tmp.IndexOf (" 消右遅]") != -1 || tmp.IndexOf (" 消左 ") != -1 || tmp.IndexOf (" 消左]") != -1 || tmp.IndexOf (" 消左速 ") != -1 || tmp.IndexOf (" 消左速]") != -1 || tmp.IndexOf (" 消左遅 ") != -1 || tmp.IndexOf (" 消左遅]") != -1) {
               // 0.5秒かけて移動する
               float hideAlphaStep = 1f / (Application.targetFrameRate * 0.5f);
               float hideMoveStep = 0f / (Application.targetFrameRate * 0.5f);
               if (tmp.IndexOf (" 消右 ") != -1 || tmp.IndexOf (" 消右]") != -1) {
                  // 0.5秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.5f);
                  hideMoveStep = -15f / (Application.targetFrameRate * 0.5f);
               }
               if (tmp.IndexOf (" 消右速 ") != -1 || tmp.IndexOf (" 消右速]") != -1) {
                  // 1fで0.2秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.2f);
                  hideMoveStep = -15f / (Application.targetFrameRate * 0.2f);
               }
               if (tmp.IndexOf (" 消右遅 ") != -1 || tmp.IndexOf (" 消右遅]") != -1) {
                  // 1fで0.8秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.8f);
                  hideMoveStep = -15f / (Application.targetFrameRate * 0.8f);
               }
               if (tmp.IndexOf (" 消左 ") != -1 || tmp.IndexOf (" 消左]") != -1) {
                  // 0.5秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.5f);
                  hideMoveStep = 15f / (Application.targetFrameRate * 0.5f);
               }
               if (tmp.IndexOf (" 消左速 ") != -1 || tmp.IndexOf (" 消左速]") != -1) {
                  // 1fで0.2秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.2f);
                  hideMoveStep = 15f / (Application.targetFrameRate * 0.2f);
               }
               if (tmp.IndexOf (" 消左遅 ") != -1 || tmp.IndexOf (" 消左遅]") != -1) {
                  // 1fで0.8秒かけて移動する
                  hideAlphaStep = 1f / (Application.targetFrameRate * 0.8f);
                  hideMoveStep = 15f / (Application.targetFrameRate * 0.8f);
               }
               // Hiding needs a body on screen. The current posX and posY are passed as the start
               // point, so any xpos, ypos or bust position given in the same tag also affects
               // where the hide starts.
               GameObject hideChara = CharaObjects [i];
               if (hideChara != null) {
                  if (face >= 0) {
                     if (cheek >= 0) {
                        yield return BustUpHide (hideChara, posX, hideMoveStep, posY, 0f, hideAlphaStep, absolute, layerIndex, front, back, face, cheek);
                     } else {
                        yield return BustUpHide (hideChara, posX, hideMoveStep, posY, 0f, hideAlphaStep, absolute, layerIndex, front, back, face, -1);
                     }
                  } else {
                     if (cheek >= 0) {
                        yield return BustUpHide (hideChara, posX, hideMoveStep, posY, 0f, hideAlphaStep, absolute, layerIndex, front, back, -1, cheek);
                     } else {
                        yield return BustUpHide (hideChara, posX, hideMoveStep, posY, 0f, hideAlphaStep, absolute, layerIndex, front, back, -1, -1);
                     }
                  }
                  // After the hide, the record is set to an empty array, which the state check
                  // near the top of this method treats as a character with no current dress or
                  // direction.
                  if (("chara" + i) == windowface) {
                     CharaStateDic.Remove (ADVManager.CharaList [i]);
                     CharaStateDic.Add (ADVManager.CharaList [i], new String[0]);
                  } else {
                     CharaStateDic.Remove (ADVManager.CharaList [i]);
                     CharaStateDic.Add (ADVManager.CharaList [i], new String[0]);
                  }
                  yield return null;
               }
               // 出左右立ち上がりしゃがみ消っていう設定があったら
            }
            // Rise and squat exits animate the body through three Y keyframes while it fades by a
            // fixed step every frame. The keyframes are absolute, because the base Y is 0 rather
            // than the character's position.
            if (tmp.IndexOf (" 立ち上がり消 ") != -1 || tmp.IndexOf (" 立ち上がり消]") != -1 || tmp.IndexOf (" 立ち上がり消速 ") != -1 || tmp.IndexOf (" 立ち上がり消速]") != -1 || tmp.IndexOf (" 立ち上がり消遅 ") != -1 || tmp.IndexOf (" 立ち上がり消遅]") != -1 || tmp.IndexOf (" しゃがみ消 ") != -1 || tmp.IndexOf (" しゃがみ消]") != -1 || tmp.IndexOf (" しゃがみ消速 ") != -1 || tmp.IndexOf (" しゃがみ消速]") != -1 || tmp.IndexOf (" しゃがみ消遅 ") != -1 || tmp.IndexOf (" しゃがみ消遅]") != -1) {
               float[] hideSpeeds = new Single[3];
               float[] hideFrames = new Single[3];
               float hideBaseY = 0f;
               float[] hideTargets = new Single[3];
               float[] waitFrames = new Single[3];
               float fadeStep = 1f;
               // Rise exit: the character dips to -5, rises to 50, then jumps to 0 in a zero-frame
               // third phase. A pause of waitFrames[0] follows phase 0. Plain uses 0.3 s, 0.3 s
               // and 1 s and fades over 1.6 s; fast uses 0.15 s, 0.1 s and 0.35 s over 0.6 s; slow
               // uses 0.3 s, 0.3 s and 1.5 s over 2.1 s.
               if (tmp.IndexOf (" 立ち上がり消") != -1) {
                  hideTargets [0] = hideBaseY - 5f;
                  hideTargets [1] = hideBaseY + 50f;
                  hideTargets [2] = hideBaseY;
                  if (tmp.IndexOf (" 立ち上がり消 ") != -1 || tmp.IndexOf (" 立ち上がり消]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 1.6f);
                     waitFrames [0] = Application.targetFrameRate * 0.3f;
                     hideFrames [0] = Application.targetFrameRate * 0.3f;
                     hideFrames [1] = Application.targetFrameRate * 1f;
                  }
                  if (tmp.IndexOf (" 立ち上がり消速 ") != -1 || tmp.IndexOf (" 立ち上がり消速]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 0.6f);
                     waitFrames [0] = Application.targetFrameRate * 0.15f;
                     hideFrames [0] = Application.targetFrameRate * 0.1f;
                     hideFrames [1] = Application.targetFrameRate * 0.35f;
                  }
                  if (tmp.IndexOf (" 立ち上がり消遅 ") != -1 || tmp.IndexOf (" 立ち上がり消遅]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 2.1f);
                     waitFrames [0] = Application.targetFrameRate * 0.3f;
                     hideFrames [0] = Application.targetFrameRate * 0.3f;
                     hideFrames [1] = Application.targetFrameRate * 1.5f;
                  }
                  hideFrames [2] = Application.targetFrameRate * 0f;
                  if (hideFrames [2] > 0f) {
                     hideSpeeds [2] = hideTargets [2] / hideFrames [2];
                  } else {
                     hideSpeeds [2] = hideTargets [2];
                  }
                  if (hideTargets [0] > hideTargets [1]) {
                     float diff = -(hideTargets [0] - hideTargets [1]);
                     hideSpeeds [1] = diff / hideFrames [1];
                  } else {
                     float diff = hideTargets [1] - hideTargets [0];
                     hideSpeeds [1] = diff / hideFrames [1];
                  }
                  if (hideTargets [1] > hideTargets [2]) {
                     float diff = -(hideTargets [1] - hideTargets [2]);
                     hideSpeeds [2] = diff / hideFrames [2];
                  } else {
                     float diff = hideTargets [2] - hideTargets [1];
                     hideSpeeds [2] = diff / hideFrames [2];
                  }
               }
               // Squat exit: phase 0 slides down to -100 over 1 s, 0.3 s or 1.5 s, with the fade
               // lasting exactly as long. The two later phases have zero frames and snap to 0.
               if (tmp.IndexOf (" しゃがみ消") != -1) {
                  hideTargets [0] = hideBaseY - 100f;
                  hideTargets [1] = hideBaseY;
                  hideTargets [2] = hideBaseY;
                  hideFrames [0] = (Application.targetFrameRate * 0f);
                  if (hideFrames [0] > 0) {
                     hideSpeeds [0] = hideTargets [0] / hideFrames [0];
                  } else {
                     hideSpeeds [0] = hideTargets [0];
                  }
                  if (tmp.IndexOf (" しゃがみ消 ") != -1 || tmp.IndexOf (" しゃがみ消]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 1f);
                     hideFrames [0] = Application.targetFrameRate * 1f;
                     hideFrames [1] = Application.targetFrameRate * 0f;
                  }
                  if (tmp.IndexOf (" しゃがみ消速 ") != -1 || tmp.IndexOf (" しゃがみ消速]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 0.3f);
                     hideFrames [0] = Application.targetFrameRate * 0.3f;
                     hideFrames [1] = Application.targetFrameRate * 0f;
                  }
                  if (tmp.IndexOf (" しゃがみ消遅 ") != -1 || tmp.IndexOf (" しゃがみ消遅]") != -1) {
                     fadeStep = 1f / (Application.targetFrameRate * 1.5f);
                     hideFrames [0] = Application.targetFrameRate * 1.5f;
                     hideFrames [1] = Application.targetFrameRate * 0f;
                  }
                  hideFrames [2] = Application.targetFrameRate * 0f;
                  if (hideFrames [2] > 0f) {
                     hideSpeeds [2] = hideTargets [2] / hideFrames [2];
                  } else {
                     hideSpeeds [2] = hideTargets [2];
                  }
                  if (hideTargets [0] > hideTargets [1]) {
                     float diff = -(hideTargets [0] - hideTargets [1]);
                     hideSpeeds [1] = diff / hideFrames [1];
                  } else {
                     float diff = hideTargets [1] - hideTargets [0];
                     hideSpeeds [1] = diff / hideFrames [1];
                  }
                  if (hideTargets [1] > hideTargets [2]) {
                     float diff = -(hideTargets [1] - hideTargets [2]);
                     hideSpeeds [2] = diff / hideFrames [2];
                  } else {
                     float diff = hideTargets [2] - hideTargets [1];
                     hideSpeeds [2] = diff / hideFrames [2];
                  }
               }
               // Face and cheek values are applied only through the nested "Canvas/chara/base"
               // paths of the face object before the exit runs.
               GameObject hideObj = CharaObjects [i];
               GameObject hideFace = CharaFaceObjects [i];
               if (hideObj != null) {
                  if (face >= 0 && hideFace != null) {
                     hideFace.transform.Find ("Canvas/chara/base/face").GetComponent<ChangeFace> ().face_range = face;
                  }
                  if (cheek >= 0 && hideFace != null) {
                     hideFace.transform.Find ("Canvas/chara/base/cheek").GetComponent<ChangeCheek> ().cheek_range = cheek;
                  }
                  // Layer flags are applied before any movement, so the exiting character is
                  // restacked first.
                  SetBustUpLayer (hideObj, absolute, layerIndex, front, back);
                  CanvasGroup hideGroup = hideObj.GetComponent<CanvasGroup> ();
                  int phase = 0;
                  // Each phase eases Y from the current position to that phase's target, keeping X
                  // and Z. Positions are truncated to whole units. A phase with N frames runs N +
                  // 1 steps, one per frame.
                  while (phase < 3) {
                     float progress = 0f;
                     int step = 0;
                     Vector3 fromPos = hideObj.transform.localPosition;
                     Vector3 toPos = new Vector3 (hideObj.transform.localPosition.x, hideTargets [phase], hideObj.transform.localPosition.z);
                     while (step <= hideFrames [phase]) {
                        // The body may be destroyed elsewhere during the animation; in that case
                        // the coroutine stops at once, without touching the state record or
                        // destroying the face.
                        if (hideObj == null) {
                           yield break;
                        }
                        float rate = 0f;
                        // Progress grows by 1/N per step and is capped at 1; a zero-frame phase
                        // jumps straight to 1.
                        if (hideFrames [phase] != 0f) {
                           progress += 1f / hideFrames [phase];
                           rate = progress;
                        } else {
                           progress = 1f;
                           rate = progress;
                        }
                        if (rate > 1f) {
                           rate = 1f;
                        }
                        // Smoothstep easing: a rate of 0.25 gives 0.15625 and a rate of 0.5 gives
                        // 0.5, so the motion is slow at both ends.
                        float smooth = rate * rate * (3f - 2f * rate);
                        // The enter key, skip mode or the config screen end the exit at once. The
                        // body is placed at posX with a Y of 0, alpha is set to 0, and phase is
                        // set to 3; the outer increment then takes it past 3, so no further phase
                        // runs.
                        if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
                           hideObj.transform.localPosition = new Vector3 (posX, (Int32)hideBaseY, 0f);
                           hideGroup.alpha = 0f;
                           phase = 3;
                           break;
                        }
                        if (hideFrames [phase] == 0f) {
                           // A zero-frame phase places the body directly at posX and the target Y,
                           // not at the current X.
                           hideObj.transform.localPosition = new Vector3 (posX, (Int32)hideTargets [phase], 0);
                        } else {
                           Vector3 addpos = (1f - smooth) * fromPos + toPos * smooth; 
                           hideObj.transform.localPosition = new Vector3 ((Int32)addpos.x, (Int32)addpos.y, (Int32)addpos.z);
                        }
                        // The fade is independent of the phases. Alpha drops by fadeStep every
                        // step and is clamped at 0, so with the plain rise exit at 60 fps it falls
                        // by 1/96 per frame.
                        if (hideGroup.alpha > 0f) {
                           hideGroup.alpha = hideGroup.alpha - fadeStep;
                        }
                        if (hideGroup.alpha < 0f) {
                           hideGroup.alpha = 0f;
                        }
                        step++;
                        // After a phase's last step, if that phase has a pause, the body holds
                        // still for waitFrames + 1 frames while the fade continues; skip input
                        // during the pause ends the exit as above. Only phase 0 of the rise exit
                        // sets a pause.
                        if (waitFrames [phase] != 0f && step > hideFrames [phase]) {
                           for (Int32 waitCount = 0; waitCount <= waitFrames[phase]; waitCount++) {
                              if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
                                 hideObj.transform.localPosition = new Vector3 (posX, (Int32)hideBaseY, 0);
                                 hideGroup.alpha = 0f;
                                 phase = 3;
                                 break;
                              }
                              if (hideGroup.alpha > 0.0f) {
                                 hideGroup.alpha = hideGroup.alpha - fadeStep;
                              }
                              if (hideGroup.alpha < 0.0f) {
                                 hideGroup.alpha = 0f;
                              }
                              yield return null;
                           }
                           if (phase >= 3) {
                              break;
                           }
                        }
                        // Phase 2 runs a single step and leaves without yielding, so its snap and
                        // the destruction below happen in the same frame.
                        if (phase == 2) {
                           break;
                        }
                        yield return null;
                     }
                     phase++;
                  }
                  // The record is emptied before the objects are destroyed; the face object is
                  // destroyed together with the body.
                  if (("chara" + i) == windowface) {
                     CharaStateDic.Remove (ADVManager.CharaList [i]);
                     CharaStateDic.Add (ADVManager.CharaList [i], new String[0]);
                  } else {
                     CharaStateDic.Remove (ADVManager.CharaList [i]);
                     CharaStateDic.Add (ADVManager.CharaList [i], new String[0]);
                  }
                  Destroy (hideObj);
                  Destroy (hideFace);
                  yield return null;
               }
               // Runs whether or not the character was on screen, so this branch ends with the
               // record holding the dress, direction and face name read from this tag.
               CharaStateDic.Remove (ADVManager.CharaList [i]);
               CharaStateDic.Add (ADVManager.CharaList [i], new [] { dress, dir, faceName });
            }
            // Only the first matching character is handled, even if the tag names more than one.
            break;
         }

         i++;
      }
      // One last frame is yielded after the search, including when no character matched.
      yield return null;
   }
}
