/*
 * Looks ahead through scenario script lines to find which character bust-ups will be shown next
 * and loads them early. It also provides two coroutines that shake or slide a shown bust-up over a
 * number of frames. CharaPreLoad keeps a running dress, direction and face state per character in
 * PreLoadCharaStateDic, seeded from CharaStateDic. For each character tag that needs a new image,
 * it resolves file names through GetBustUpFileName and GetBustUpFaceFileName. With cache set it
 * only asks filemanager to preload those files; otherwise it follows jumps and macros, builds
 * hidden copies under _CharaLayer_PreLoad and collects them in PreLoadCharaObjectList and
 * PreLoadCharaFaceObjectList. BustUpAction and BustUpMove read time and accel options from the tag
 * text and stop early when enterkey, skip or _config is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System.Collections;

public partial class ADVManager : MonoBehaviour
{
    /// <summary>
    /// Coroutine that reads sr line by line. _sr is the full text sr came from and is used to
    /// restart the scan from the top when a jump target is searched. With cache set, jumps, macros
    /// and stop lines are not handled at all, and every non-blank line is checked for character
    /// tags.
    /// </summary>
    IEnumerator CharaPreLoad(TextReader sr, string _sr, bool cache)
    {
        // Assigning the field here means every call, nested macro calls included, starts again
        // from CharaStateDic's current entries.
        PreLoadCharaStateDic = new Dictionary<string, string[]>(CharaStateDic);

        // Records body file names already handed to filemanager in cache mode, so each is
        // preloaded once per call; a nested call gets its own empty dictionary.
        Dictionary<string, bool> loadedDic = new Dictionary<string, bool>();

        // Set for a character whose only change is the face; the body is then not reloaded, and
        // the face object made for it is destroyed one frame later.
        bool macro_change = false;

        string tmp;
        string backup;
        while ((tmp = sr.ReadLine()) != null)
        {
            backup = string.Empty;
            string[] splitlines;

            if (tmp.TrimStart() == string.Empty)
            {
                continue;
            }

            // Jump, macro and stop handling happens only outside cache mode.
            if (!cache)
            {
                // target and targetcheck are fields shared with the rest of ADVManager. A [next
                // target=...] line sets target; the next pass through here sets targetcheck and
                // swaps sr for a fresh reader over _sr, so the scan restarts from the top.
                if (target != null)
                {
                    if (targetcheck == false)
                    {
                        targetcheck = true;
                        sr = new StringReader(_sr);
                        continue;
                    }
                    // A target not starting with '*' is dropped, and scanning goes on from the
                    // current line. Example: target "*a" matches the line "*a|title" by the part
                    // before '|', and scanning resumes there; every line before the match is
                    // skipped.
                    if (target.Substring(0, 1) != "*")
                    {
                        target = null;
                    }
                    else if (target == tmp.Split('|')[0])
                    {
                        target = null;
                    }
                    else
                    {
                        continue;
                    }
                    // Cleared so a later jump restarts the scan again.
                    targetcheck = false;
                }
                // The line type is taken from the first character before trimming; comment (;),
                // label (*), # and @ lines are skipped.
                if (tmp.Substring(0, 1) == ";")
                {
                    continue;
                }
                else if (tmp.Substring(0, 1) == "*")
                {
                    continue;
                }
                else if (tmp.Substring(0, 1) == "#")
                {
                    continue;
                }
                else if (tmp.Substring(0, 1) == "@")
                {
                    continue;
                }
                else if (tmp.Substring(0, 1) == "[")
                {
                    // Extracts the tag name as the text after the first '[', cut at the first
                    // space and at the first ']'. Example: "[foo x=1]" gives "foo". ParseMacro
                    // turns that name into macro text; a non-empty result is scanned by a nested
                    // pass that this coroutine waits for.
                    backup = tmp.TrimStart();
                    splitlines = backup.Split('[');
                    backup = splitlines[1];
                    splitlines = backup.Split(' ');
                    backup = splitlines[0];
                    splitlines = backup.Split(']');
                    backup = splitlines[0];
                    backup = ParseMacro(backup);
                    if (backup != string.Empty)
                    {
                        TextReader reader = new StringReader(backup);

                        yield return CharaPreLoad(reader, backup, false);
                    }
                }
                else
                {
                    // Any other line, such as a line of message text, ends the look-ahead.
                    break;
                }

                // A [next] with a target either sets the jump and skips the rest of this line, or
                // falls through to the checks below when its condition fails.
                if (tmp.IndexOf("[next") != -1)
                {
                    backup = string.Empty;
                    splitlines = null;

                    if (tmp.IndexOf(" target") != -1)
                    {
                        // This conditional jump is taken only when playername differs from
                        // playerdefaultname.
                        if (tmp.IndexOf("!(f.isDefaultName)") != -1)
                        {
                            if (playername != playerdefaultname)
                            {
                                int i = tmp.IndexOf(" target");
                                backup = tmp.Substring(i, tmp.Length - i);
                                backup = GetNameEqual(backup, 0);
                                target = backup;
                                continue;
                            }
                        }
                        else if (tmp.IndexOf("eval=") != -1)
                        {
                            // The name GetNameEqual takes from the eval option is looked up in
                            // BoolDic; a missing key leaves b false, so the jump is not taken.
                            int i = tmp.IndexOf(" eval");
                            backup = tmp.Substring(i, tmp.Length - i);
                            backup = GetNameEqual(backup, 0);
                            bool b = false;
                            BoolDic.TryGetValue(backup, out b);
                            if (b)
                            {
                                i = tmp.IndexOf(" target");
                                backup = tmp.Substring(i, tmp.Length - i);
                                backup = GetNameEqual(backup, 0);
                                target = backup;
                                continue;
                            }
                        }
                        else
                        {
                            // A target without a condition always jumps.
                            int i = tmp.IndexOf(" target");
                            backup = tmp.Substring(i, tmp.Length - i);
                            backup = GetNameEqual(backup, 0);
                            target = backup;
                            continue;
                        }
                    }
                }

                // [allimage and [charaimage reset every character's tracked state to an empty
                // array, so the next tag for that character is handled as a fresh appearance. Here
                // and below, CharaList is indexed in step with CharaDic.Count.
                if (tmp.IndexOf("[allimage") != -1)
                {
                    for (int i = 0; i < CharaDic.Count; i++)
                    {
                        PreLoadCharaStateDic.Remove(CharaList[i]);
                        PreLoadCharaStateDic.Add(CharaList[i], new string[] { });
                    }
                }

                if (tmp.IndexOf("[charaimage") != -1)
                {
                    for (int i = 0; i < CharaDic.Count; i++)
                    {
                        PreLoadCharaStateDic.Remove(CharaList[i]);
                        PreLoadCharaStateDic.Add(CharaList[i], new string[] { });
                    }
                }

                // A [select] line ends the look-ahead.
                if (tmp.IndexOf("[select]") != -1)
                {
                    break;
                }
            }

            // Every character whose "[name" tag appears in the line is handled, so several
            // characters on one line are each processed.
            for (int i = 0; i < CharaDic.Count; i++)
            {
                if (tmp.IndexOf("[" + CharaList[i]) == -1)
                {
                    continue;
                }
                backup = string.Empty;
                splitlines = null;
                macro_change = false;

                // Any vanish option, written with a trailing space or a closing bracket, clears
                // the character's state, so the tag is handled as a new appearance.
                if (tmp.IndexOf(" 消 ") != -1
                       || tmp.IndexOf(" 消]") != -1
                       || tmp.IndexOf(" 消右 ") != -1
                       || tmp.IndexOf(" 消右]") != -1
                       || tmp.IndexOf(" 消右速 ") != -1
                       || tmp.IndexOf(" 消右速]") != -1
                       || tmp.IndexOf(" 消右遅 ") != -1
                       || tmp.IndexOf(" 消右遅]") != -1
                       || tmp.IndexOf(" 消左 ") != -1
                       || tmp.IndexOf(" 消左]") != -1
                       || tmp.IndexOf(" 消左速 ") != -1
                       || tmp.IndexOf(" 消左速]") != -1
                       || tmp.IndexOf(" 消左遅 ") != -1
                       || tmp.IndexOf(" 消左遅]") != -1
                       || tmp.IndexOf(" 立ち上がり消 ") != -1
                       || tmp.IndexOf(" 立ち上がり消]") != -1
                       || tmp.IndexOf(" 立ち上がり消速 ") != -1
                       || tmp.IndexOf(" 立ち上がり消速]") != -1
                       || tmp.IndexOf(" 立ち上がり消遅 ") != -1
                       || tmp.IndexOf(" 立ち上がり消遅]") != -1
                       || tmp.IndexOf(" しゃがみ消 ") != -1
                       || tmp.IndexOf(" しゃがみ消]") != -1
                       || tmp.IndexOf(" しゃがみ消速 ") != -1
                       || tmp.IndexOf(" しゃがみ消速]") != -1
                       || tmp.IndexOf(" しゃがみ消遅 ") != -1
                       || tmp.IndexOf(" しゃがみ消遅]") != -1
                       )
                {
                    PreLoadCharaStateDic.Remove(CharaList[i]);
                    PreLoadCharaStateDic.Add(CharaList[i], new string[] { });

                }

                string col = CharaList[i];

                // Per character, index 0 lists the known dress names and index 1 the direction
                // names, which GetCharaStateDress and GetCharaStateDir match against the tag text.
                List<List<string>> chara = CharaDic[col];
                List<string> dress = chara[0];
                List<string> dir = chara[1];

                string dressstate = string.Empty;
                string dirstate = string.Empty;

                ADVManager.Face facestate = CheckFace(tmp);
                string facestate2 = facestate.facename;

                // A cleared, empty entry is replaced by two empty strings and the face name before
                // the fallbacks below read it; indices 0, 1 and 2 hold dress, direction and face.
                PreLoadCharaStateDic.TryGetValue(CharaList[i], out splitlines);//なければ作る
                if (splitlines.Length == 0)
                {
                    PreLoadCharaStateDic.Remove(CharaList[i]);
                    PreLoadCharaStateDic.Add(CharaList[i], new string[] { dressstate, dirstate, facestate2 });
                }
                dressstate = GetCharaStateDress(tmp, dress);

                //服の状態のみ。照合した配列に値がないものは基礎値を入れる。
                if (dressstate == string.Empty)
                {
                    dressstate = PreLoadCharaStateDic[CharaList[i]][0];//上記で作れば空には成らない状態になる
                }
                dirstate = GetCharaStateDir(tmp, dir);

                //立ち絵状態のみ。照合した配列に値がないものは基礎値を入れる。
                if (dirstate == string.Empty)
                {
                    dirstate = PreLoadCharaStateDic[CharaList[i]][1];//上記で作れば空には成らない状態になる
                }

                //顔の状態のみ。照合した配列に値がないものは基礎値を入れる。
                if (facestate2 == string.Empty)
                {
                    facestate2 = PreLoadCharaStateDic[CharaList[i]][2];//上記で作れば空には成らない状態になる
                }

                PreLoadCharaStateDic.TryGetValue(CharaList[i], out splitlines);

                // Three outcomes follow. A dress or direction change stores the new state and
                // loads body and face. A face-only change edits index 2 in place and loads only
                // the face. No change loads something only outside cache mode, and only when the
                // body or Designated face object is missing.
                if (dressstate != PreLoadCharaStateDic[CharaList[i]][0] || dirstate != PreLoadCharaStateDic[CharaList[i]][1])
                {
                    PreLoadCharaStateDic.Remove(CharaList[i]);
                    PreLoadCharaStateDic.Add(CharaList[i], new string[] { dressstate, dirstate, facestate2 });
                }
                else if (facestate2 != PreLoadCharaStateDic[CharaList[i]][2])
                {
                    PreLoadCharaStateDic[CharaList[i]][2] = facestate2;
                    macro_change = true;
                }
                else if (!cache)
                {
                    GameObject loadedobj;
                    BodyObjDic.TryGetValue(CharaList[i], out loadedobj);
                    if (loadedobj != null)
                    {
                        // A continue inside this switch moves on to the next character. Designated
                        // skips only when both body and face objects exist; CommonTypeA and
                        // CommonTypeB skip once the body exists; other types are reloaded.
                        switch (CharaPrefabTypeList[i])
                        {
                            case CharaPrefabType.Designated:
                                FaceObjDic.TryGetValue(CharaList[i], out loadedobj);
                                if (loadedobj != null)
                                {
                                    continue;
                                }
                                break;
                            case CharaPrefabType.CommonTypeA:
                            case CharaPrefabType.CommonTypeB:
                                continue;
                        }
                    }
                    // An empty direction falls back to the character's first listed direction
                    // before the state is stored.
                    if (dirstate == string.Empty)
                    {
                        dirstate = dir[0];
                    }
                    PreLoadCharaStateDic.Remove(CharaList[i]);
                    PreLoadCharaStateDic.Add(CharaList[i], new string[] { dressstate, dirstate, facestate2 });
                }
                else
                {
                    // With cache set and nothing changed, there is nothing new to preload.
                    continue;
                }

                // File names come from the state just stored; a null body name means no image is
                // registered for that combination.
                backup = GetBustUpFileName(i, PreLoadCharaStateDic);
                string faceback = GetBustUpFaceFileName(i, PreLoadCharaStateDic);
                Debug.Log("welletec8ios getbustup " + faceback);
                //登録された差分がなければ
                if (backup == null)
                {
                    continue;
                }

                // Without a separate face file, the name is derived from the body file. Example:
                // "a01.prefab" gives "a01_face.prefab".
                if (faceback == null || faceback == string.Empty)
                {
                    faceback = Path.GetFileNameWithoutExtension(backup) + "_face" + Path.GetExtension(backup);
                }

                // Prefab bust-ups load their own body and face prefabs; anything else uses the
                // shared common prefabs with a sprite. The extension test ignores case.
                if (Path.GetExtension(backup).ToUpper() == ".PREFAB")
                {
                    // Cache mode only warms filemanager with the body and face names, extensions
                    // dropped, and creates no objects. loadedDic is keyed on the body name, so a
                    // repeated body does not preload its face again either.
                    if (cache)
                    {
                        bool loadedflg = false;
                        loadedDic.TryGetValue(backup, out loadedflg);
                        if (loadedflg == false)
                        {
                            loadedDic[backup] = true;
                            yield return filemanager.PreLoadData("chara/" + Path.GetFileNameWithoutExtension(backup));
                            yield return filemanager.PreLoadData("chara/" + Path.GetFileNameWithoutExtension(faceback));
                        }
                        continue;
                    }
                    // Called before CharaPrefabTypeList[i] is read below to decide on the face
                    // object.
                    CheckAndSetCharaPrefabTypeList(i, backup);

                    GameObject obj = null;

                    if (!macro_change)
                    {
                        // LoadAsync is polled once per frame until done; the prefab is kept in
                        // BodyObjDic, which the no-change check above consults on later lines.
                        ResourceRequest request = Resources.LoadAsync<GameObject>("chara/" + Path.GetFileNameWithoutExtension(backup));
                        while (!request.isDone)
                        {
                            yield return 0;
                        }
                        BodyObjDic[CharaList[i]] = request.asset as GameObject;

                        yield return null;

                        // The copy is placed under _CharaLayer_PreLoad with its local layout kept
                        // (SetParent with false). It is fully transparent and inactive, and is
                        // collected by character index in PreLoadCharaObjectList.
                        obj = GetAndInstantiateBustUpObject(i, 0, 0, BodyObjDic[CharaList[i]], true, true);
                        obj.name = "chara" + i + "_preload";
                        obj.transform.SetParent(_CharaLayer_PreLoad.transform, false);
                        obj.GetComponent<CanvasGroup>().alpha = 0.0f;
                        obj.SetActive(false);
                        PreLoadCharaObjectList[i].Add(obj);
                    }

                    if (CharaPrefabTypeList[i] == CharaPrefabType.Designated)
                    {
                        ResourceRequest request2 = Resources.LoadAsync<GameObject>("chara/" + Path.GetFileNameWithoutExtension(faceback));

                        while (!request2.isDone)
                        {
                            yield return 0;
                        }
                        FaceObjDic[CharaList[i]] = request2.asset as GameObject;

                        GameObject obj2 = GetAndInstantiateFaceObject(i, FaceObjDic[CharaList[i]], true, true);
                        obj2.name = "chara" + i + "_face_preload";
                        var changeobj = obj2.GetComponent<ChangeFace>();
                        // Two face prefab layouts are handled. When the root has no ChangeFace,
                        // the face and cheek components sit under Canvas/chara/base. Otherwise the
                        // root holds ChangeFace, the cheek is a direct child, and the face is
                        // nested under the body's base when a body was created in this step.
                        if (changeobj == null)
                        {
                            obj2.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = facestate.face;
                            obj2.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = facestate.cheek;
                        }
                        else
                        {
                            changeobj.face_range = facestate.face;
                            obj2.transform.Find("cheek").GetComponent<ChangeCheek>().cheek_range = facestate.cheek;

                            if (obj != null)
                            {
                                obj2.transform.SetParent(obj.transform.Find("base").transform, false);
                            }
                        }
                        obj2.SetActive(false);
                        PreLoadCharaFaceObjectList[i].Add(obj2);

                        // For a face-only change, the instance is kept for one frame, then
                        // destroyed, and the flag is cleared before the next character.
                        if (macro_change)
                        {
                            yield return null;
                            Destroy(obj2);
                            macro_change = false;
                        }
                    }
                }
                else
                {
                    // Same cache-only path as for prefabs, keyed on the body name.
                    if (cache)
                    {
                        bool loadedflg = false;
                        loadedDic.TryGetValue(backup, out loadedflg);
                        if (loadedflg == false)
                        {
                            loadedDic[backup] = true;
                            yield return filemanager.PreLoadData("chara/" + Path.GetFileNameWithoutExtension(backup));
                            yield return filemanager.PreLoadData("chara/" + Path.GetFileNameWithoutExtension(faceback));
                        }
                        continue;
                    }

                    if (!macro_change)
                    {
                        // Sprite bodies share the chara/common prefab. The sprite from base/<name>
                        // is set on the loaded prefab's base Image and sized natively before
                        // instantiating, so the instance copies that sprite.
                        ResourceRequest request = Resources.LoadAsync<GameObject>("chara/common");
                        while (!request.isDone)
                        {
                            yield return 0;
                        }
                        BodyObjDic[CharaList[i]] = request.asset as GameObject;
                        {
                            request = Resources.LoadAsync<Sprite>("base/" + Path.GetFileNameWithoutExtension(backup));
                            while (!request.isDone)
                            {
                                yield return 0;
                            }
                            Image image = BodyObjDic[CharaList[i]].transform.Find("base").GetComponent<Image>();
                            image.sprite = request.asset as Sprite;
                            image.SetNativeSize();

                            GameObject t = GetAndInstantiateBustUpObject(i, 0, 0, BodyObjDic[CharaList[i]], true, true);
                            t.name = "chara" + i + "_preload";
                            t.transform.SetParent(_CharaLayer_PreLoad.transform, false);
                            t.GetComponent<CanvasGroup>().alpha = 0.0f;
                            t.SetActive(false);
                            PreLoadCharaObjectList[i].Add(t);
                        }
                    }
                    // The shared face prefab is loaded on every non-prefab step, face-only changes
                    // included. Its CanvasGroup alpha is set to 0 on the loaded asset, so the
                    // instance starts transparent.
                    ResourceRequest request2 = Resources.LoadAsync<GameObject>("chara/common_face");
                    while (!request2.isDone)
                    {
                        yield return 0;
                    }
                    FaceObjDic[CharaList[i]] = request2.asset as GameObject;

                    GameObject obj = null;

                    FaceObjDic[CharaList[i]].GetComponent<CanvasGroup>().alpha = 0.0f;
                    obj = GetAndInstantiateFaceObject(i, FaceObjDic[CharaList[i]], true, true);
                    obj.name = "chara" + i + "_face_preload";

                    // face_range and cheek_range come from CheckFace on the current line.
                    obj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = facestate.face;
                    obj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = facestate.cheek;

                    obj.SetActive(false);
                    PreLoadCharaFaceObjectList[i].Add(obj);

                    if (macro_change)
                    {
                        yield return null;
                        Destroy(obj);
                        macro_change = false;
                    }
                }
            }
        }
        // Runs on every exit, nested macro calls included. BustUpAction and BustUpMove stop early
        // while enterkey is set.
        ADVManager.enterkey = false;
    }

    // ガタガタ震える
    IEnumerator BustUpAction(string tmp, GameObject obj, string action)
    {
        // time counts frames; without a time option the shake lasts 1000 frames unless stopped.
        int time = 1000;
        int count = 0;
        int index = 0;
        string name = obj.name;

        // The substring always starts with " time", so the value is the text after '=', cut at the
        // next space, with ']' removed. Example: " time=500]" gives "500"; at a targetFrameRate of
        // 60 that is 30 frames, and a targetFrameRate of 0 or less gives no frames.
        if (tmp.IndexOf(" time") != -1)
        {
            index = tmp.IndexOf(" time");
            string the = tmp.Substring(index, tmp.Length - index);
            string[] splitlines =the.Split('=');
            if(the.IndexOf(" ")!=-1){
                the=splitlines[1].TrimStart();
                splitlines =the.Split(' ');
               the=splitlines[0];
            }
            the=the.Replace("]",string.Empty);
            time = (int)(Application.targetFrameRate * (float.Parse(the) / 1000));
        }

        switch (action)
        {
            // Jitters the "base" child around its start position every frame. The int Random.Range
            // excludes its maximum, so offsets run from -3 to 2 on each axis.
            case "ガクガク":
                GameObject objb = obj.transform.Find("base").gameObject;
                Vector3 vec = objb.transform.localPosition;
                while (count < time)
                {
                    // If the base object was destroyed, it is looked up again through the root's
                    // name; GameObject.Find only finds active objects.
                    if (objb == null)
                    {
                        objb = GameObject.Find(name).transform.Find("base").gameObject;
                        vec = objb.transform.localPosition;
                    }
                    // Any of these flags stops the shake at once and puts base back at its start
                    // position.
                    if (ADVManager.enterkey || ADVManager.skip || ADVManager._config)
                    {
                        objb.transform.localPosition = vec;
                        break;
                    }
                    else
                    {
                        objb.transform.localPosition = new Vector3(vec.x + UnityEngine.Random.Range(-3, 3), vec.y + UnityEngine.Random.Range(-3, 3), vec.z);
                    }
                    count++;
                    yield return null;
                }
                objb.transform.localPosition = vec;
                break;
            // The same shake with offsets from -5 to 4 on each axis, without looking up a
            // destroyed object again.
            case "ガクガク大":
                GameObject objc = obj.transform.Find("base").gameObject;
                Vector3 vec2 = objc.transform.localPosition;
                while (count < time)
                {
                    if (ADVManager.enterkey || ADVManager.skip || ADVManager._config)
                    {
                        objc.transform.localPosition = vec2;
                        break;
                    }
                    else
                    {
                        objc.transform.localPosition = new Vector3(vec2.x + UnityEngine.Random.Range(-5, 5), vec2.y + UnityEngine.Random.Range(-5, 5), vec2.z);
                    }
                    count++;
                    yield return null;
                }
                objc.transform.localPosition = vec2;
                break;
        }

        // Every action ends with one more frame wait; an unrecognised action value does only this.
        yield return null;
    }

    // 移動
    IEnumerator BustUpMove(string tmp, GameObject obj, float _posx, float _posy)
    {
        // time stays 0 without a time option; accel stays 0, which selects the linear step below.
        int time = 0;
        int accel = 0;
        int index = 0;
        Vector3 newpos = obj.transform.localPosition;
        string name = obj.name;
        Debug.Log("welletec8ios  " + tmp+"  "+_posx + "  " + _posy);
        float vartime=0;
        Vector3 posnow=obj.transform.localPosition;
        Vector3 posnew=new Vector3(_posx,_posy,obj.transform.localPosition.z);

        if (tmp.IndexOf(" time") != -1)
        {
            index = tmp.IndexOf(" time");
            string the = tmp.Substring(index, tmp.Length - index);
            string[] splitlines =the.Split('=');
            if(the.IndexOf(" ")!=-1){
                the=splitlines[1].TrimStart();
                splitlines =the.Split(' ');
               the=splitlines[0];
            }
            the=the.Replace("]",string.Empty);
            // Same milliseconds-to-frames rule as in BustUpAction. With no time option, time stays 0,
            // the loop never runs and the object jumps straight to the target.
            time = (int)(Application.targetFrameRate * (float.Parse(the) / 1000));
        }
        // Parsed the same way as time. Only -1 changes the behaviour, selecting eased movement;
        // any other value keeps the linear step.
        if (tmp.IndexOf(" accel") != -1)
        {
            index = tmp.IndexOf(" accel");
            string the = tmp.Substring(index, tmp.Length - index);
            string[] splitlines =the.Split('=');
            if(the.IndexOf(" ")!=-1){
                the=splitlines[1].TrimStart();
                splitlines =the.Split(' ');
               the=splitlines[0];
            }
            the=the.Replace("]",string.Empty);
            accel = (int)float.Parse(the);
        }

        int count2 = 0;
        // 移動量を設定
        float move_x = 0;
        float move_y = 0;
        // Both branches give target minus current position, the signed distance on each axis.
        // Example: x going from 200 to 50 gives -150.
        if (obj.transform.localPosition.x > _posx)
            move_x = -(obj.transform.localPosition.x - _posx);
        else
            move_x = _posx - obj.transform.localPosition.x;
        if (obj.transform.localPosition.y > _posy)
            move_y = -(obj.transform.localPosition.y - _posy);
        else
            move_y = _posy - obj.transform.localPosition.y;
        // Runs for time frames; a destroyed object is looked up again by its name.
        while (count2 < time)
        {
            if(obj==null){
                obj=GameObject.Find(name);
            }
            // Stopping early snaps to the target in whole units, with z set to 0.
            if (ADVManager.enterkey || ADVManager.skip || ADVManager._config)
            {
                obj.transform.localPosition = new Vector3((int)_posx, (int)_posy ,0);
                break;
            }
            else
            {
                // Eased path: t grows by 1/time per frame, is clamped at 1, and k = t*t*(3-2t)
                // blends start and target. Example with time 4: k is 0.15625, 0.5, 0.84375 and 1.
                if(accel==-1){
                    float t = 0;
                    if(time!=0){
                        vartime+=(1.0f/time);
                        t=vartime;
                    }else{
                        vartime=1.0f;
                        t=vartime;
                    }
                    if(t>1){
                        t=1;
                    }
                    float k = t*t*(3-2*t);
                    Vector3 pp = posnow*(1-k)+posnew*k;
                    obj.transform.localPosition = new Vector3((int)pp.x,(int)pp.y,(int)pp.z);
                }else{
                    // Linear path: newpos accumulates the unrounded position by move/time per
                    // frame, and only the shown position is truncated. Example: 0 to 100 in 3
                    // frames gives 33.33, 66.67 and 100, shown as 33, 66 and 100.
                    if(obj!=null){
                        newpos = new Vector3(newpos.x + move_x / (time), newpos.y + move_y / (time), 0);
                        obj.transform.localPosition = new Vector3((int)newpos.x, (int)newpos.y, (int)newpos.z);

                    }
                }

            }
            count2++;
            yield return null;
        }

        // The final snap to the target in whole units with z 0 also covers a time of 0, where the
        // loop never runs.
        if(obj==null){
            obj=GameObject.Find(name);
        }
        obj.transform.localPosition = new Vector3((int)_posx, (int)_posy,0);
    }
}
