/*
 * Snapshots and restores the adventure player's position and visible state in memory, jumps ahead
 * to the next choice, and shows two overlays that block input. After a yes/no dialog,
 * quickSaveFade copies the current scenario, line, block, dates, character dictionaries, layer
 * names, sprite names and audio names into quick_* fields. quickLoadFade copies the position
 * fields back, while selectJumpCoroutine scans the scenario text for a label to find a new line
 * and block. Both of those then stop every coroutine on the component and start quickSave, which
 * clears messages, audio, choices and images before restarting ReadScript on the chosen scenario.
 * The dialog routines capture the selected UI object first and give focus back to it when play
 * resumes without a reload.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using LitJson;

using Amazon.S3;
using Amazon.S3.Util;


public partial class ADVManager : MonoBehaviour
{
    /// <summary>
    /// Resets the scene for a reload rather than writing anything. It closes the backlog if open,
    /// hides the message, waits a frame, stops audio and clears the voice and name display, then
    /// removes the current choice buttons and all images before starting ReadScript. quickLoadFade
    /// and selectJumpCoroutine call it after setting scenario and the load position fields.
    /// </summary>
    IEnumerator quickSave()
    {
        if(backlogui.activeSelf)
        {
            BackLogChangeActive();
        }
        messagescript.MessageHide();

        yield return null;

        audiomanager.StopAllAudio();
        voicedata = string.Empty;
        showname = false;

        // The child name depends on seltextList.Count, so this has to run before the list is
        // cleared below; with three entries in the list it looks for "Select1".
        if(_selectobj.transform.Find("Select" + (seltextList.Count - 2)) != null)
        {
            GameObject newobj = _selectobj.transform.Find("Select" + (seltextList.Count - 2)).gameObject;
            Destroy(newobj);
        }

        yield return null;

        // The choice container is re-enabled and its lists and counters reset, whether or not a
        // choice was showing.
        _selectobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
        _selectobj.SetActive(true);

        selline = 0;
        seltextList.Clear();
        seltargetList.Clear();
        seltrustList.Clear();
        seltrustTargetList.Clear();
        select = false;

        yield return AllImageDelete("[allimage delete]");

        yield return null;

        // The cache is cleared only when the target scenario differs from scenario_bak; reloading
        // the same scenario keeps it.
        if(scenario_bak != scenario)//違うシナリオをロードするだけ
        {
            yield return CacheClear();
        }

        // ReadScript is started as a separate coroutine rather than yielded, so quickSave ends
        // here while ReadScript keeps running on this component.
        StartCoroutine(ReadScript(scenario));
    }

    //コールバック関数付きのリソースローダー
    IEnumerator LoadAssetAsync(string path, Action<object> callback)
    {
        // Polls once per frame until the request finishes. The callback then receives
        // request.asset, which is null when nothing exists at path; with a null callback the load
        // runs and its result is dropped.
        ResourceRequest request = Resources.LoadAsync(path);
        while (!request.isDone)
        {
            yield return 0;
        }
        if (callback != null)
        {
            callback(request.asset);
        }
    }

    IEnumerator quickSaveFade()
    {
        bool selectflag = false;
        // Quick save is refused outside normal play: only the error sound plays and no quick_*
        // field changes.
        if(!isNormalPlay)
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        // While a choice is open, the choice panel is hidden. Otherwise a visible message window
        // is hidden, and selectflag remembers to show it again afterwards.
        if(select)
        {
            _selectobj.SetActive(false);
            if(!_selectobj.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else
        {
            if(MessageWindow.show)
            {
                selectflag = true;
                messagescript.MessageHide();
            }
        }
        // Focus is captured before the dialog takes it, and given back at the end of the method.
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        // Waits until the dialog closes; GetReturnYESNO then reports the answer.
        yield return FileManager.myDialog.ShowDialogYESNO("要快速保存嗎？", String.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);

        if(FileManager.myDialog.GetReturnYESNO())
        {
            //クイックセーブ用情報まとめる
            quickloadline = saveloadline;
            quickloadname = playername;
            quickloadscenario = scenario;
            quick_scenarioRoot = scenarioRoot;
            quick_scenarioTitle = scenarioTitle;
            quick_date_month = date_month;
            quick_date_day = date_day;
            quick_date_time = date_time;
            // The copy constructors give the snapshot its own dictionaries, so later adds or
            // removes on the live ones don't change it. The GameObject and string[] values are
            // still the same references.
            Quick_BodyObjDic = new Dictionary<string, GameObject>(BodyObjDic);
            Quick_FaceObjDic = new Dictionary<string, GameObject>(FaceObjDic);
            Quick_CharaStateDic = new Dictionary<string, string[]>(CharaStateDic);
            Quick_CharaPosXDic = new Dictionary<string, int>(CharaPosXDic);
            Quick_CharaPosYDic = new Dictionary<string, int>(CharaPosYDic);
            Quick_CharaFaceDic = new Dictionary<string, int>(CharaFaceDic);
            Quick_CharaCheekDic = new Dictionary<string, int>(CharaCheekDic);
            // Face and cheek values in the copied dictionaries are overwritten from the live
            // ChangeFace and ChangeCheek components, found by position in CharaList. For index 0
            // the first path tried is "CharaRenderer/chara0_face", then the one under
            // UITransition. A character found at neither path keeps the copied value.
            for(int i = 0; i < CharaList.Count; i++)
            {
                if(GameObject.Find("CharaRenderer/chara" + i + "_face") != null)
                {
                    GameObject ImageObj = GameObject.Find("CharaRenderer/chara" + i + "_face");
                    Quick_CharaFaceDic[CharaList[i]] = ImageObj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range;
                    Quick_CharaCheekDic[CharaList[i]] = ImageObj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range;
                }
                else if(GameObject.Find("UITransition/Chara/chara" + i + "/base/chara" + i + "_face") != null)
                {
                    GameObject ImageObj = GameObject.Find("UITransition/Chara/chara" + i + "/base/chara" + i + "_face");
                    Quick_CharaFaceDic[CharaList[i]] = ImageObj.GetComponent<ChangeFace>().face_range;
                    Quick_CharaCheekDic[CharaList[i]] = ImageObj.transform.Find("cheek").GetComponent<ChangeCheek>().cheek_range;
                }
            }
            Quick_CharaImageDic = new Dictionary<string, string>(CharaImageDic);
            Quick_CharaFaceImageDic = new Dictionary<string, string>(CharaFaceImageDic);

            quick_windowface = windowface;

            // Rebuilt on each save: names from _CharaLayer come first, then _windowCharaLayer, in
            // child order, leaving out children named 抄本.
            quick_layerlist.Clear();
            foreach (Transform obj2 in _CharaLayer.transform)
            {
                if(obj2.name == "抄本"){continue;}
                quick_layerlist.Add(obj2.name);
            }
            foreach (Transform obj2 in _windowCharaLayer.transform)
            {
                if(obj2.name == "抄本"){continue;}
                quick_layerlist.Add(obj2.name);
            }
            // Each name is written only when a sprite or clip is present, so with none the
            // previous save's name stays in place.
            if(bgimage.sprite != null){ quick_bgsprite_name = bgimage.sprite.name; }
            if(cgimage.sprite != null){ quick_cgsprite_name = cgimage.sprite.name; }
            if(audiomanager.bgm.clip != null){ quick_bgm_name = audiomanager.bgm.clip.name; }
            AudioSource[] playsource = audiomanager.GetPlaySE();
            playsource = audiomanager.GetPlayLSE();
            // Indices 0 to 7 are read from the GetPlayLSE array, which must have at least eight
            // entries. Slots whose source is null or not playing keep the name from an earlier
            // save.
            for(int i = 0;i < 8;i++)
            {
                if(playsource[i] != null && playsource[i].isPlaying)
                {
                    quick_lse_name[i] = playsource[i].clip.name;
                }
            }
            quick_loadblock = loadblock;
            _loadblock = quick_loadblock;
        }

        // Undoes the hiding done before the dialog, whether or not the save was confirmed.
        if(select)
        {
            _selectobj.SetActive(true);
            if(!_selectobj.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else
        {
            if(selectflag)
            {
                messagescript.MessageShow();
            }
        }

        EventSystem.current.SetSelectedGameObject(obj);
    }

    IEnumerator quickLoadFade()
    {
        bool selectflag = false;
        // Quick load needs an earlier quick save (quickloadscenario set) and normal play;
        // otherwise only the error sound plays.
        if(quickloadscenario == null || !isNormalPlay)
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        if(select)
        {
            _selectobj.SetActive(false);
            if(!_selectobj.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else
        {
            if(MessageWindow.show)
            {
                selectflag = true;
                messagescript.MessageHide();
            }
        }
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        yield return FileManager.myDialog.ShowDialogYESNO("要快速讀取嗎？\n（沒有保存的數據將會丟失）", String.Empty, MyDialog.POPSIZE.M, 24, 1f, 36, 1.0f);

        if(FileManager.myDialog.GetReturnYESNO())
        {
            // Only the scenario, position, player name, titles and dates are copied back in this
            // method; the character dictionaries and layer list captured by quickSaveFade are not
            // touched here.
            playername = quickloadname;
            scenario = quickloadscenario;
            _loadline = quickloadline;
            _loadblock = quick_loadblock;
            scenarioRoot = quick_scenarioRoot;
            scenarioTitle = quick_scenarioTitle;
            date_month = quick_date_month;
            date_day = quick_date_day;
            date_time = quick_date_time;

            quickloadflag = true;
            inputDisable = true;
            sceneback = true;
            InitBackLog();

            // StopAllCoroutines halts every coroutine on this component, including any ReadScript
            // that quickSave started. This coroutine ends at its next yield, and quickSave is
            // started afterwards, so it keeps running.
            StopAllCoroutines();
            StartCoroutine(quickSave());
        }
        else
        {
            // When declined, the choice panel or message window and the previous focus are
            // restored, and nothing is reloaded.
            if (select)
            {
                _selectobj.SetActive(true);
                if(!_selectobj.activeSelf)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
            else
            {
                if (selectflag)
                {
                    messagescript.MessageShow();
                }
            }

            EventSystem.current.SetSelectedGameObject(obj);
        }
    }

    IEnumerator selectJumpCoroutine()
    {
        if( selJumpScenario == null || selJumpScenario == String.Empty || !isNormalPlay )
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        // selJumpFlag is a comma-separated list of keys that must all equal 1 in
        // AlreadyRead_SelectJump. A missing key leaves num at 0 and refuses the jump; for "a,b"
        // with a = 1 and b absent, the error sound plays.
        if(selJumpFlag != null && selJumpFlag != String.Empty)
        {
            int num = 0;
            //フラグ条件を満たしているかのチェック
            string[] flags = selJumpFlag.Split(',');
            foreach(string flag in flags)
            {
                AlreadyRead_SelectJump.TryGetValue(flag, out num);
                if(num != 1)
                {
                    yield return audiomanager.PlaySysSE("sysse_error");
                    yield break;
                }
            }
        }

        bool selectflag = false;
        // Unlike the save and load dialogs, only the message window is hidden here; the choice
        // panel is not touched.
        if(MessageWindow.show)
        {
            selectflag = true;
            messagescript.MessageHide();
        }
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        yield return FileManager.myDialog.ShowDialogYESNO("要直接跳到下一個選項嗎？", String.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);

        if(FileManager.myDialog.GetReturnYESNO())
        {
            // loadblock restarts at 0 and is counted up while scanning toward the label.
            loadblock = 0;
            scenario = selJumpScenario;
            selJumpScenario = String.Empty;//ジャンプ用の番地を空に
            TextReader reader = null;
            if(filemanager.FileExists(scenario))
            {
                //変更可能フォルダにあるならそちらから読み込む
                FileInfo fileInfo = new FileInfo(filemanager.ScenarioFilePath(scenario));
                // FileShare.ReadWrite lets the file open even while another handle has it open for
                // writing.
                using (StreamReader stream = new StreamReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
                {
                    reader = stream;

                    //ラベルまでループして飛ばす
                    string line = null;
                    int linecnt = 0;
                    // Blank lines are skipped. A label not starting with * is dropped, after which
                    // the scan changes nothing. A line whose text before the first | equals the
                    // label sets _loadline to its 1-based number, and ReadToEnd consumes the rest
                    // so the loop ends. Any other line that is not a ;, *, #, @ or [ line starts a
                    // block that is counted. For label *L2 and lines "*L1", "a", "b", "", "*L2|x":
                    // "a" makes loadblock 1, quick_loadblock 2 and _loadblock 1, then "*L2|x" sets
                    // _loadline to 5.
                    while ((line = reader.ReadLine()) != null)
                    {
                        linecnt++;
                        // Skipping blank lines guarantees that line has a first character for the
                        // Substring checks. A line with leading spaces is not blank, but its first
                        // character is a space, so it counts as a block.
                        if (line.TrimStart().Length == 0) { continue; }
                        if (selJumpLabel != null && selJumpLabel != String.Empty)
                        {
                            if (selJumpLabel.Substring(0, 1) != "*")
                            {
                                selJumpLabel = String.Empty;
                            }
                            else if (selJumpLabel == line.Split('|')[0])
                            {
                                selJumpLabel = String.Empty;
                                _loadline = linecnt;
                                string str = reader.ReadToEnd();
                            }
                            else
                            {
                                if (line.Substring(0, 1) == ";") { continue; }
                                if (line.Substring(0, 1) == "*") { continue; }
                                if (line.Substring(0, 1) == "#") { continue; }
                                if (line.Substring(0, 1) == "@") { continue; }
                                if (line.Substring(0, 1) == "[") { continue; }
                                loadblock++;
                                quick_loadblock = (loadblock + 1);
                                _loadblock = quick_loadblock - 1;
                                // The rest of the block is consumed up to and including the next
                                // blank line. Each of those lines still increments linecnt, so
                                // _loadline stays a true line number.
                                while ((line = reader.ReadLine()) != null)
                                {
                                    linecnt++;
                                    if (line.TrimStart().Length == 0)
                                    {
                                        break;
                                    }
                                }
                                continue;
                            }
                        }
                    }//while(line = reader.ReadLine())
                }
            }
            else
            {
                //なければResourceの中にあるか探す
                TextAsset scenariotext = Resources.Load("scenario/" + Path.GetFileNameWithoutExtension(scenario)) as TextAsset;
                // The scenario must exist as a TextAsset under Resources/scenario, named without
                // its extension, for its text to be read here; the scan below matches the file
                // branch.
                using (StringReader stream = new StringReader(scenariotext.text))
                {
                    reader = stream;
                    string line = null;
                    int linecnt = 0;
                    while ((line = reader.ReadLine()) != null)
                    {
                        linecnt++;
                        if (line.TrimStart().Length == 0) { continue; }
                        if (selJumpLabel != null && selJumpLabel != String.Empty)
                        {
                            if (selJumpLabel.Substring(0, 1) != "*")
                            {
                                selJumpLabel = String.Empty;
                            }
                            else if (selJumpLabel == line.Split('|')[0])
                            {
                                selJumpLabel = String.Empty;
                                _loadline = linecnt;
                                string str = reader.ReadToEnd();
                            }
                            else
                            {
                                if (line.Substring(0, 1) == ";") { continue; }
                                if (line.Substring(0, 1) == "*") { continue; }
                                if (line.Substring(0, 1) == "#") { continue; }
                                if (line.Substring(0, 1) == "@") { continue; }
                                if (line.Substring(0, 1) == "[") { continue; }
                                loadblock++;
                                quick_loadblock = (loadblock + 1);
                                _loadblock = quick_loadblock - 1;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    linecnt++;
                                    if (line.TrimStart().Length == 0)
                                    {
                                        break;
                                    }
                                }
                                continue;
                            }
                        }
                    }//while(line = reader.ReadLine())
                }
            }
            // The dates come from the selJump_* values, not from the scanned text.
            date_month = selJump_date_month;
            date_day = selJump_date_day;
            date_time = selJump_date_time;

            // One entry is appended to each backlog list, with -1 for line and block, which keeps
            // their counts equal if they were equal before.
            backlogText.Add("選項SKIP");
            backlogName.Add(String.Empty);
            backlogVoice.Add(new string[]{String.Empty});
            backlogLine.Add(-1);
            backlogBlock.Add(-1);
            backlogScenario.Add(selJumpScenario);
            backlogSelectJumpScenario.Add(selJumpScenario);
            backlogSelectJumpLabel.Add(selJumpLabel);
            backLogSelectJumpFlag.Add(selJumpFlag);
            backLogSelectJumpMonth.Add(selJump_date_month);
            backLogSelectJumpDay.Add(selJump_date_day);
            backLogSelectJumpTime.Add(selJump_date_time);
            scenarioTitle_back.Add(scenarioTitle);
            date_month_back.Add(date_month);
            date_day_back.Add(date_day);
            date_time_back.Add(date_time);

            // Restarts play at the found position the same way quickLoadFade does.
            quickloadflag = true;
            inputDisable = true;
            sceneback = true;

            StopAllCoroutines();
            StartCoroutine(quickSave());
        }
        else
        {
            if(selectflag)
            {
                messagescript.MessageShow();
            }

            EventSystem.current.SetSelectedGameObject(obj);
        }
    }

    IEnumerator KihonSousaCoroutine()
    {
        inputDisable = true;

        yield return audiomanager.PlaySysSE("sysse_ok");

        // The prefab is loaded asynchronously and polled once per frame; it must exist, since its
        // asset is cast and instantiated directly.
        ResourceRequest _kihonSousa = Resources.LoadAsync<GameObject>("Prefab/KihonSousa");
        while(!_kihonSousa.isDone)
        {
            yield return 0;
        }
        GameObject ksView = Instantiate(_kihonSousa.asset as GameObject, new Vector3(0, 0, 0), transform.rotation);
        ksView.name = "KihonSousaView";
        // With worldPositionStays false, the prefab keeps its local layout under the scene object
        // named KihonSousa, which must exist.
        ksView.transform.SetParent(GameObject.Find("KihonSousa").transform,false);
        CanvasGroup cg = ksView.GetComponent<CanvasGroup>();
        //だんだん表示
        cg.alpha = 0;
        // Alpha rises by 0.1 each frame and reaches 1 after about ten frames; the fade-out below
        // mirrors it.
        while(cg.alpha < 1.0f)
        {
            cg.alpha += 0.1f;
            yield return null;
        }

        //キー入力で閉じる
        while( true )
        {
            // Only B or the Cross button closes the view, and the cancel sound finishes before the
            // fade-out begins.
            if (Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Cross")) //Cancel
            {
                yield return audiomanager.PlaySysSE("sysse_cancel");
                break;
            }
            yield return null;
        }
        //だんだん非表示
        while(cg.alpha > 0.0f)
        {
            cg.alpha -= 0.1f;
            yield return null;
        }
        Destroy(ksView);
        ksView = null;

        inputDisable = false;
    }

    IEnumerator AiCatchCoroutine()
    {
        inputDisable = true;

        // The sound is played with 7 as the second argument and finishes before the panel appears.
        yield return audiomanager.PlaySE("KBO_SE_No_74", 7);

        GameObject aicatchpanel = Instantiate(aiCatchObj, new Vector3(0, 0, 0), transform.rotation);
        aicatchpanel.name = "AiCatch";
        aicatchpanel.transform.SetParent(GameObject.Find("UITransition/Effect").transform, false);

        // Unity's overloaded null check becomes true once the instance is destroyed, so this waits
        // until the panel is removed; if nothing destroys it, input stays disabled.
        while(aicatchpanel != null)
        {
            yield return null;
        }

        inputDisable = false;
    }
}
