using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public partial class ADVManager : MonoBehaviour
{
    /// <summary>
    /// n人目の立ち絵を取得
    /// </summary>
    /// <param name="i">指定人数</param>
    private string GetBustUpFileName(int i)
    {
        string key = String.Empty;
        string tmp = String.Empty;

        int cnt = 0;
        // The key is the character name followed by its first two state strings. Name "A" with
        // states {"x","y","z"} gives "Axy"; one state gives "Ax"; none gives "A". An unknown image
        // key returns null. A character missing from the state dictionary throws
        // KeyNotFoundException.
        foreach (string j in CharaStateDic[CharaList[i]])
        {
            if (cnt >= 2)
            {
                break;
            }
            key += j;
            cnt++;
        }

        CharaImageDic.TryGetValue(CharaList[i] + key, out tmp);

        return tmp;
    }
    /// <summary>
    /// Same key rule as above, but the states are read from the given dictionary instead of
    /// CharaStateDic.
    /// </summary>
    private string GetBustUpFileName(int i, Dictionary<string, string[]> _CharaStateDic)
    {
        string key = String.Empty;
        string tmp = String.Empty;

        int cnt = 0;
        foreach (string j in _CharaStateDic[CharaList[i]])
        {
            if (cnt >= 2)
            {
                break;
            }
            key += j;
            cnt++;
        }

        CharaImageDic.TryGetValue(CharaList[i] + key, out tmp);

        return tmp;
    }
    /// <summary>
    /// Same key rule, looked up in the face image table.
    /// </summary>
    private string GetBustUpFaceFileName(int i)
    {
        string key = String.Empty;
        string tmp = String.Empty;

        int cnt = 0;
        foreach (string j in CharaStateDic[CharaList[i]])
        {
            if (cnt >= 2)
            {
                break;
            }
            key += j;
            cnt++;
        }

        CharaFaceImageDic.TryGetValue(CharaList[i] + key, out tmp);

        return tmp;
    }
    private string GetBustUpFaceFileName(int i, Dictionary<string, string[]> _CharaStateDic)
    {
        string key = String.Empty;
        string tmp = String.Empty;

        int cnt = 0;
        foreach (string j in _CharaStateDic[CharaList[i]])
        {
            if (cnt >= 2)
            {
                break;
            }
            key += j;
            cnt++;
        }

        CharaFaceImageDic.TryGetValue(CharaList[i] + key, out tmp);

        return tmp;
    }

    private GameObject GetAndInstantiateBustUpObject(int i, float startposx, float startposy, GameObject prefab, bool preload, bool ischangediff = false)
    {
        GameObject tmpCharaObj = null;
        //新規か差し替えか
        if (CharaObjects[i] == null)
        {
            //立ち絵プレロードリストに残っていたらそれを使う
            if (!preload && PreLoadCharaObjectList[i].Count > 0 && PreLoadCharaObjectList[i][0] != null)
            {
                // Preloaded objects are taken from the front of the list, one per call, and only
                // when this call is not itself a preload. A null at the front falls through to
                // Instantiate.
                tmpCharaObj = PreLoadCharaObjectList[i][0];
                PreLoadCharaObjectList[i].RemoveAt(0);
            }
            else
            {
                //生成設置
                tmpCharaObj = (GameObject)Instantiate(prefab, new Vector3(), base.transform.rotation);
            }

            //配置先
            if ("chara" + i == windowface)
            {
                // A character whose "chara" + i name equals windowface goes on the window layer;
                // all others go on the normal character layer.
                tmpCharaObj.transform.SetParent(_windowCharaLayer.transform, false);
            }
            else
            {
                tmpCharaObj.transform.SetParent(_CharaLayer.transform, false);
            }
        }
        else
        {
            //立ち絵レイヤー取得
            tmpCharaObj = CharaObjects[i];
            // The index is read before the old object is destroyed. Destroy is deferred to the end
            // of the frame, so the replacement is put at this same sibling index and keeps the old
            // drawing order.
            int tmplayer = tmpCharaObj.transform.GetSiblingIndex();

            //差し替えでない場合にのみ現在の立ち絵を破棄
            if (!ischangediff)
            {
                Destroy(tmpCharaObj);
            }

            //立ち絵プレロードリストに残っていたらそれを使う
            if (!preload && PreLoadCharaObjectList[i].Count > 0 && PreLoadCharaObjectList[i][0] != null)
            {
                tmpCharaObj = PreLoadCharaObjectList[i][0];
                PreLoadCharaObjectList[i].RemoveAt(0);
            }
            else
            {
                //生成設置
                tmpCharaObj = (GameObject)Instantiate(prefab, new Vector3(), base.transform.rotation);
            }

            //配置先
            if ("chara" + i == windowface)
            {
                tmpCharaObj.transform.SetParent(_windowCharaLayer.transform, false);
            }
            else
            {
                tmpCharaObj.transform.SetParent(_CharaLayer.transform, false);
            }

            //立ち絵レイヤー再設定
            SetBustUpLayer(tmpCharaObj, true, tmplayer, false, false);
        }

        // The position is truncated to whole units: 12.7 becomes 12 and -3.9 becomes -3.
        tmpCharaObj.transform.localPosition = new Vector3((int)startposx, (int)startposy, 0);
        // This is the same string that windowface is compared with, so the layer choice on the
        // next swap depends on it.
        tmpCharaObj.name = "chara" + i;

        //キャラ発言中の暗転処理を付与
        tmpCharaObj.AddComponent<TalkCharaColorChange>();

        tmpCharaObj.SetActive(true);

        return tmpCharaObj;
    }
    private GameObject GetAndInstantiateFaceObject(int i, GameObject prefab, bool preload, bool ischangediff = false)
    {
        GameObject tmpFaceObj = null;
        //新規か差し替えか
        if (CharaFaceObjects[i] == null)
        {
            //立ち絵プレロードリストに残っていたらそれを使う
            if (!preload && PreLoadCharaFaceObjectList[i].Count > 0 && PreLoadCharaFaceObjectList[i][0] != null)
            {
                tmpFaceObj = PreLoadCharaFaceObjectList[i][0];
                PreLoadCharaFaceObjectList[i].RemoveAt(0);
            }
            else
            {
                //生成設置
                tmpFaceObj = (GameObject)Instantiate(prefab, new Vector3(), base.transform.rotation);
                // Only new instances are parented here. A face taken from the preload list keeps
                // the parent it was given when it was preloaded.
                tmpFaceObj.transform.SetParent(_CharaRenderer.transform, false);
            }
        }
        else
        {
            //顔差分取得
            tmpFaceObj = CharaFaceObjects[i];

            //差し替えでない場合にのみ現在の立ち絵を破棄
            if (!ischangediff)
            {
                Destroy(tmpFaceObj);
            }

            //顔差分プレロードリストに残っていたらそれを使う
            if (!preload && PreLoadCharaFaceObjectList[i].Count > 0 && PreLoadCharaFaceObjectList[i][0] != null)
            {
                tmpFaceObj = PreLoadCharaFaceObjectList[i][0];
                PreLoadCharaFaceObjectList[i].RemoveAt(0);
            }
            else
            {
                //生成設置
                tmpFaceObj = (GameObject)Instantiate(prefab, new Vector3(), base.transform.rotation);
                tmpFaceObj.transform.SetParent(_CharaRenderer.transform, false);
            }
        }

        tmpFaceObj.name = "chara" + i + "_face";
        tmpFaceObj.SetActive(true);

        return tmpFaceObj;
    }

    /// <summary>
    /// 立ち絵・背景画像のレイヤー設定
    /// </summary>
    private void SetBustUpLayer(GameObject obj, bool islayer, int layer, bool frontlayer, bool backlayer)
    {
        // The steps run in a fixed order and later ones win: front, then back, then the explicit
        // index. With islayer set, the index overrides both flags.
        if (frontlayer)
        {
            obj.transform.SetAsLastSibling();
        }
        if (backlayer)
        {
            obj.transform.SetAsFirstSibling();
        }
        if (islayer)
        {
            obj.transform.SetSiblingIndex(layer);
        }
    }


    /// <summary>
    /// 顔情報初期化
    /// </summary>
    private void InitFaceInfo()
    {
        //顔情報リスト初期化
        faceInfoList.Clear();

        // The list is cleared first because KihonSousa calls this on every polling step; without
        // the clear, entries would pile up.
        TextAsset tf = null;
        string s = null;

        //顔情報オープン
        tf = (TextAsset)Resources.Load("config/face_info");
        s = tf.text;

        //顔情報リスト作成
        using (StringReader reader = new StringReader(s))
        {
            string line;
            string tmp;
            int num;
            while ((line = reader.ReadLine()) != null)
            {
                //空行追加対策
                if (line.TrimStart().Length == 0)
                {
                    continue;
                }

                //コメント回避
                if (line.Substring(0, 1) == ";")
                {
                    continue;
                }

                // Only a line whose very first character is ';' counts as a comment. An indented
                // ';' line is parsed as data. Blank lines were skipped above, so Substring(0, 1)
                // always has a character to read.
                FaceInfo fi = new FaceInfo();
                fi.name = string.Empty;
                // -1 marks a field that is absent from the line. A field that is present but not
                // numeric becomes 0 instead.
                fi.cheek = -1;
                fi.face = -1;
                fi.facestr = string.Empty;

                //赤面チェック
                if (line.IndexOf("\tcheek") != -1)
                {
                    int cheek_start = line.IndexOf("\tcheek");
                    tmp = line.Substring(cheek_start, line.Length - cheek_start);
                    tmp = GetNameEqual(tmp, 0);

                    if (!int.TryParse(tmp, out num))
                    {
                        num = 0;
                    }
                    fi.cheek = num;
                }

                //表情チェック
                if (line.IndexOf("\tface") != -1)
                {
                    // "\tface" also matches the start of "\tfacestr". Whichever of the two comes
                    // first on the line is the one read here.
                    int face_start = line.IndexOf("\tface");
                    tmp = line.Substring(face_start, line.Length - face_start);
                    tmp = GetNameEqual(tmp, 0);

                    if (!int.TryParse(tmp, out num))
                    {
                        num = 0;
                    }
                    fi.face = num;
                }

                //表情文字列取得
                if (line.IndexOf("\tfacestr") != -1)
                {
                    int facestr_start = line.IndexOf("\tfacestr");
                    tmp = line.Substring(facestr_start, line.Length - facestr_start);
                    tmp = GetNameEqual(tmp, 0);
                    fi.facestr = tmp;
                }

                // The name is the first tab-separated field. Every non-comment line adds an entry,
                // even one without any of the three fields.
                fi.name = line.Split('\t')[0];
                faceInfoList.Add(fi);
            }
        }
    }

    /// <summary>
    /// 顔チェック
    /// </summary>
    /// <param name="tmp">一時的な文字列</param>
    /// <returns>顔情報</returns>
    private Face CheckFace(string tmp)
    {
        int face = -1;
        string facename = string.Empty;
        int cheek = -1;

        for (int i = 0; i < faceInfoList.Count; i++)
        {
            // A name matches only as a whole token: a space before it and a space or "]" after it.
            // In "[chara smile]" the entry "smile" matches, but "smiles" does not match "smile".
            // The first match in file order wins.
            if (tmp.IndexOf(" " + faceInfoList[i].name + " ") != -1 || tmp.IndexOf(" " + faceInfoList[i].name + "]") != -1)
            {
                face = faceInfoList[i].face;
                facename = faceInfoList[i].facestr;
                cheek = faceInfoList[i].cheek;
                break;
            }
        }

        // With no match, face and cheek stay -1 and facename stays empty.
        Face f = new Face();
        f.face = face;
        f.facename = facename;
        f.cheek = cheek;

        return f;
    }


    /// <summary>
    /// 動画再生
    /// </summary>
    IEnumerator PlayMovie()
    {
        string path = Path.Combine("movies/", movie);
        moviePanel.SetActive(true);
        // Only Loop, Consecutive and StopSE load a clip from Resources under movies/. The other
        // kinds call Play on whatever the player already holds.
        if (movieaudio == ADV.Constant.MovieAudioKind.Loop || movieaudio == ADV.Constant.MovieAudioKind.Consecutive || movieaudio == ADV.Constant.MovieAudioKind.StopSE)
        {
            // Movie audio is master × voice base [0] × BGM, so the BGM setting also scales the
            // movie.
            moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume());
            moviePlayer.source = UnityEngine.Video.VideoSource.VideoClip;
            moviePlayer.clip = (UnityEngine.Video.VideoClip)Resources.Load(path);
            moviePlayer.targetTexture = renderTexture;
            moviePlayer.Play();

            if (movieaudio == ADV.Constant.MovieAudioKind.StopSE)
            {
                // StopSE silences all SE for the length of the movie; its case below resumes SE
                // when the movie ends.
                audiomanager.StopSE(string.Empty);
                SetSENoLoop(false);
                SetBoiceNoLoop(false);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(movieaudiovolume))
            {
                float _vol;
                if (!float.TryParse(movieaudiovolume, out _vol))
                {
                    _vol = 100f;
                }
                // The volume is given in percent: "50" gives 0.5 and "250" is clamped to 1. Text
                // that does not parse counts as 100.
                _vol = Mathf.Clamp(_vol / 100f, 0f, 1f);
                moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume() * _vol);
            }
            else
            {
                moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume());
            }
            moviePlayer.Play();
        }

        float time = -1f;
        switch (movieaudio)
        {
            //キー入力で終了
            case ADV.Constant.MovieAudioKind.Play:

                KeyConfigManager.InitKeyPre();
                while (!KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Click))
                {
                    yield return new WaitForEndOfFrame();
                }

                if (moviePlayer.isPlaying)
                {
                    moviePlayer.Stop();
                }
                movie = string.Empty;
                moviePlayer.enabled = false;
                moviePlayer.enabled = true;
                moviePanel.SetActive(false);
                // KihonSousa keeps polling while isLoading is true, so clearing it here ends that
                // wait.
                isLoading = false;

                break;

            //ループ再生
            case ADV.Constant.MovieAudioKind.Loop:

                float tanka = 60f;
                // The wait target is in Wait's units. movienumber 2 gives 120.2, which is passed
                // to Wait as 12020.
                time = tanka * movienumber + 0.2f;

                if (click)
                {
                    yield return StartCoroutine(Wait((int)(time * 100)));

                    // sceneback is set while a rewind or quick load is running. The coroutine ends
                    // here without tearing down the movie.
                    if (sceneback)
                    {
                        yield break;
                    }

                    KeyConfigManager.InitKeyPre();
                    while (!KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Click))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    // frameCount is 0 until the clip is prepared, so a fixed one-second wait is
                    // used instead of tracking frames.
                    if (moviePlayer.frameCount == 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // Waits until the last frame, index frameCount - 1, is reached.
                        while (moviePlayer.frame + 1 < (long)moviePlayer.frameCount)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    // Quick reading waits only for the movie. Otherwise voice and SE must also
                    // finish, and for already-read text the full message must be displayed.
                    if (quickread)
                    {
                        while (moviePlayer.isPlaying)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    else
                    {
                        while (moviePlayer.isPlaying || audiomanager.GetIsVoicePlaying() || audiomanager.GetIsSEPlaying())
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        if (messagescript.IsRead)
                        {
                            while (!messagescript.IsAllMessageDisplayed)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }
                    }
                }

                if (moviePlayer.isPlaying)
                {
                    moviePlayer.Stop();
                }
                movie = string.Empty;
                moviePlayer.enabled = false;
                moviePlayer.enabled = true;
                moviePanel.SetActive(false);
                isLoading = false;

                break;

            //永久ループ
            case ADV.Constant.MovieAudioKind.Infinity:

                // The player is never stopped here. This case ends only when other code hides
                // moviePanel.
                while (moviePanel.GetActive())
                {
                    yield return new WaitForEndOfFrame();
                }

                break;

            //連続再生
            case ADV.Constant.MovieAudioKind.Consecutive:

                float waittime = movienumber;

                // A NaN movienumber skips the initial timed wait.
                if (!System.Single.IsNaN(waittime))
                {
                    yield return StartCoroutine(Wait((int)(waittime * 100)));
                    //シーン戻り時に処理を飛ばす
                    //シーン戻したらラベル検索に戻って新たに再生する(市街地のみ)
                    if (sceneback)
                    {
                        yield break;
                    }
                }

                while (moviePlayer.isPlaying || audiomanager.GetIsVoicePlaying() || audiomanager.GetIsSEPlaying())
                {
                    yield return new WaitForEndOfFrame();
                }

                if (moviePlayer.isPlaying)
                {
                    moviePlayer.Stop();
                }
                movie = string.Empty;
                moviePlayer.enabled = false;
                moviePlayer.enabled = true;
                moviePanel.SetActive(false);

                break;
            //SEループ再生
            case ADV.Constant.MovieAudioKind.StopSE:

                tanka = 60f;
                time = tanka * movienumber + 0.2f;

                if (click)
                {
                    yield return StartCoroutine(Wait((int)(time * 100)));

                    if (sceneback)
                    {
                        yield break;
                    }

                    KeyConfigManager.InitKeyPre();
                    while (!KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Click))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    if (moviePlayer.frameCount == 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    while (moviePlayer.frame + 1 < (long)moviePlayer.frameCount)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    if (quickread)
                    {
                        while (moviePlayer.isPlaying)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    else
                    {
                        while (moviePlayer.isPlaying || audiomanager.GetIsVoicePlaying() || audiomanager.GetIsSEPlaying())
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        if (messagescript.IsRead)
                        {
                            while (!messagescript.IsAllMessageDisplayed)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }
                    }
                }

                if (moviePlayer.isPlaying)
                {
                    moviePlayer.Stop();
                }
                movie = string.Empty;
                moviePlayer.enabled = false;
                moviePlayer.enabled = true;
                moviePanel.SetActive(false);
                // Pairs with the StopSE call at the start of PlayMovie.
                audiomanager.ResumeSEPreventStop();
                SetSENoLoop(false);
                SetBoiceNoLoop(false);
                isLoading = false;

                break;
        }

        yield break;
    }

    /// <summary>
    /// 指定秒数のディレイ
    /// </summary>
    /// <param name="time">待ち時間(100 = 1秒)</param>
    IEnumerator Wait(int time)
    {
        // Counts loop steps, one per frame, so the real duration follows the frame rate. It ends
        // early on a click or, in battle, on Skip.
        int framecount = 0;

        KeyConfigManager.InitKeyPre();
        while (framecount < time)
        {
            framecount++;

            KeyConfigManager.ReadKeyPre(inputDevice);

            if (!inputDisable)
            {
                KeyConfigManager.InitKeyPre();

                if (OtherWindowIsOpen())
                {
                    // While another window is open, input is ignored but the count still advances.
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                if (isButtle)
                {
                    if (KeyConfigManager.GetKeyPress(inputDevice, KeyConfigManager.KeyAction.Skip)
                        && !canvas.transform.Find("PausePanel").Find("ButtleCommands").GetActive())
                    {
                        // Holding Skip hides the message window and ends the wait. Both Skip
                        // checks are ignored while ButtleCommands is shown.
                        messagescript.MessageHide();
                        break;
                    }
                    else if (mesHidden)
                    {
                        mesHidden = false;
                        messagescript.MessageShow();
                    }

                    if (KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Skip)
                        && !canvas.transform.Find("PausePanel").Find("ButtleCommands").GetActive())
                    {
                        break;
                    }
                }
                else if (click || KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Click))
                {
                    // The click flag is consumed so the same click does not also advance the next
                    // step.
                    click = false;
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        yield break;
    }

    /// <summary>
    /// 選択肢ボタンの表示設定
    /// </summary>
    private void SetSelectButton()
    {
        //MessageWindow1をデフォルトで見えなくする
        messagescript.MessageHide();
        //表示サイズの決定
        int size = 0;
        if (seltextList.Count > 0)
        {
            // Two choices use _selectprefab[0], three use [1], and so on. An empty list also uses
            // index 0. Each prefab must hold SelectButton0 to SelectButton(n-1), each with a
            // "Text" child.
            size = seltextList.Count - 2;
        }

        //selectパネルの初期化
        GameObject selectObj = (GameObject)Instantiate(_selectprefab[size],
            new Vector3(), base.transform.rotation);
        selectObj.transform.SetParent(_selectobj.transform, false);
        selectObj.name = "Select" + size;
        selectObj.transform.localScale = new Vector3(1, 1, 1);

        for (int i = 0; i < seltextList.Count; i++)
        {
            //ボタンの設定
            GameObject button = selectObj.transform.Find("SelectButton" + i).gameObject;
            button.transform.Find("Text").GetComponent<Text>().text = seltextList[i];
            //選択肢の既読判定
            string key = ScenarioID[Path.GetFileNameWithoutExtension(scenario)]
                + "_" + seltargetList[i];
            int value;
            // A missing key leaves value at 0, which is treated as unread.
            AlreadyRead_Select.TryGetValue(key, out value);
            //選択肢の既読数の取得
            if (value != 1)
            {
                string tmp = "#ffffff";
                Color col;
                if (ColorUtility.TryParseHtmlString(tmp, out col))
                {
                    button.transform.Find("Text").GetComponent<Text>().color = col;
                }
                else
                {
                    button.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }
            else
            {
                string tmp = "#ffffff";
                Color col;
                if (ColorUtility.TryParseHtmlString(tmp, out col))
                {
                    button.transform.Find("Text").GetComponent<Text>().color = col;
                }
                else
                {
                    button.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }

            button.transform.Find("Text").GetComponent<Text>().fontSize = 36;

            // A for-loop variable is shared by every iteration, so capturing i directly would make
            // every button pass seltextList.Count. This copy gives each listener its own number.
            int index = i;
            //ボタンが押されたら選択肢を選択
            button.GetComponent<Button>().onClick.AddListener(delegate
            {
                PushSelectButton(index);
            });

            //ボタンのボタン表示を押された状態にする
            button.GetComponent<Button>().onClick.AddListener(delegate
            {
                button.GetComponent<Image>().sprite = button.GetComponent<Button>().spriteState.pressedSprite;
            });
        }
    }

    /// <summary>
    /// 選んだ選択肢へジャンプ
    /// </summary>
    /// <param name="no">選択肢番号</param>
    public void PushSelectButton(int no)
    {
        StartCoroutine(PushSelectButtonCoroutine(no));
    }
    IEnumerator PushSelectButtonCoroutine(int no)
    {
        for (int i = 0; i < seltargetList.Count; i++)
        {
            // Destroy only takes effect at the end of the frame. The children keep their indices
            // while this loop runs, so GetChild(i) still walks the original order.
            Destroy(_selectobj.transform.GetChild(i).gameObject);
        }

        if (BackLog)
        {
            BackLogStock();
        }
        filejump = false;
        selJumpFlag = no;
        audiomanager.PlaySysSEStart("sysse_decide");

        //選択肢の真下に表示されてるキャラを暗転するために対象キャラを取得する
        GameObject TargetChara = null;
        // Takes the first entry, in the dictionary's enumeration order, whose time is later than
        // its current time.
        foreach (DateTime j in positionCharaDic.Keys)
        {
            if (j > positionCharaDic.GetNowDateTime())
            {
                TargetChara = positionCharaDic[j];
                break;
            }
        }

        int prevLayer = -1;
        if (TargetChara != null)
        {
            //選択肢の押したキャラの真下にいるキャラを最前面に表示させる
            prevLayer = TargetChara.transform.GetSiblingIndex();
            TargetChara.transform.SetAsLastSibling();
        }

        //選択されたキャラクタの声
        if (!string.IsNullOrEmpty(seltargetCharaName[no]))
        {
            int _no = no;
            string _player = seltargetCharaName[_no];
            // The voice slot is the choice number plus one.
            StartCoroutine(audiomanager.PlayVoice(seltargetVoice[no], _player, _no + 1));
        }

        // The jump starts only after the decide SE and any other SE have finished.
        while (audiomanager.GetIsSEPlaying())
        {
            yield return new WaitForEndOfFrame();
        }

        //タイトル戻り対策    
        if (!isTitle)
        {
            //選択肢開始時の状態を保持(BackLogのため)
            BackLog_SelectSnap selectSnap = new BackLog_SelectSnap();
            selectSnap.scenario = backLogScenario;
            selectSnap.line = backLogLine;
            selectSnap.block = backLogBlock;
            selectSnap.selectadd = seltargetList.Count - 1;

            backlog_selectsnaps.Add(selectSnap);

            //次の選択肢のブロック番号を取得
            _selectJumpLabel = GetTmpSelectTargetLabel();
            _selectJumpScenario = GetTmpSelectTargetScenario();

            //選ばれた選択肢のラベルにジャンプ
            direction = false;
            scenariojump = true;

            // backlog_addnum is left alone when it equals the number of choices. Otherwise it is
            // lowered by (count - 1) when smaller and raised by count when larger. With three
            // choices, 2 becomes 0, 5 becomes 8 and 3 stays 3. A value of 0 becomes 1.
            if (backlog_addnum == 0)
            {
                backlog_addnum = 1;
            }
            else
            {
                if (backlog_addnum < seltargetList.Count)
                {
                    backlog_addnum = backlog_addnum - (seltargetList.Count - 1);
                }
                else if (backlog_addnum > seltargetList.Count)
                {
                    backlog_addnum = backlog_addnum + seltargetList.Count;
                }
            }

            //スキップ中に選択肢に入り、選択肢を選ぶと続きからスキップするように
            Skip = skip_bak;
            //選択肢読み込んだ時点で一旦セーブ(スキップ中じゃなければ)
            if (!Skip)
            {
                // Saves only when not skipping, and the backlog is cleared before this save.
                InitBackLog();
                SaveSceneStatus(true);
            }

            //セーブ用データ
            LoadData loadData = Save();

            // The label OTORINIWA_END returns to the title instead of jumping.
            if (selJumpLabel != "OTORINIWA_END")
            {
                //選択肢で入った選択された枝のラベルにジャンプする
                yield return StartCoroutine(ChangeScenario(selJumpScenario, selJumpLabel, backlog_addnum, loadData));
            }
            else
            {
                yield return StartCoroutine(BackTitleCoroutine());
                yield break;
            }
        }

        yield break;
    }

    /// <summary>
    /// バックログを切り替えて更新する
    /// </summary>
    public void BackLogChangeActive()
    {
        // -1 and null make BackLogUpDate take fresh baselines and skip its focus-moving block on
        // this refresh.
        backlogslider_prevvalue = -1f;
        backlog_prevno = -1;
        backlog_prevfocusObj = null;
        EventSystem.current.SetSelectedGameObject(null);

        // activeSelf is read before the toggle below, so the refresh happens only when the log is
        // being opened.
        if (!backlogui.activeSelf)
        {
            BackLogUpDate();
        }

        //スライダーの初期値をmaxにしておく
        backlogslider.value = backlogslider.maxValue;

        //アクティブ切り替え
        backlogui.SetActive(!backlogui.activeSelf);

        //バックログ表示中はメッセージウィンドウを非表示に
        if (backlogui.activeSelf)
        {
            messagescript.MessageHide();
        }
        else if (!select)
        {
            // Closing does not bring the message window back while a choice is on screen.
            messagescript.MessageShow();
        }

        if (backlogui.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(null);
            // Focus goes to the row holding the newest line, which is the bottom panel once there
            // are three or more lines.
            if (backlogText.Count == 1)
            {
                backlogpanel[0].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[0];
            }
            else if (backlogText.Count == 2)
            {
                backlogpanel[1].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[1];
            }
            else
            {
                backlogpanel[2].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[2];
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
    public IEnumerator BackLogChangeActiveCoroutine()
    {
        yield break;
    }

    /// <summary>
    /// バックログの指定位置を変更する
    /// </summary>
    /// <param name="move">バックログを戻す(左or上)or進める(右or下)度合い</param>
    public void ChangeBackLogSliderValue(Vector2 move)
    {
        //戻す
        if (move.y > 0f)
        {
            // Vertical input is checked first, so a diagonal moves by one line only.
            if (backlogslider.value > 0f)
            {
                // maxValue is Count - 3, so one step is one line. With 10 lines the maximum is 7,
                // a step moves 1 and a page moves 3. When maxValue is 0 both guards fail, so the
                // division is never applied. The Slider clamps the result to its range.
                backlogslider.value -= backlogslider.maxValue / (backlogText.Count - 3);
            }
        }

        //進める
        else if (move.y < 0f)
        {
            if (backlogslider.value < backlogslider.maxValue)
            {
                backlogslider.value += backlogslider.maxValue / (backlogText.Count - 3);
            }
        }

        //戻す(ページ)
        else if (move.x > 0f)
        {
            if (backlogslider.value < backlogslider.maxValue)
            {
                backlogslider.value += backlogslider.maxValue / (backlogText.Count - 3) * 3;
            }
        }

        //進める(ページ)
        else if (move.x < 0f)
        {
            if (backlogslider.value > 0f)
            {
                backlogslider.value -= backlogslider.maxValue / (backlogText.Count - 3) * 3;
            }
        }
    }

    /// <summary>
    /// バックログ情報を最新に更新する
    /// </summary>
    public void BackLogUpDate()
    {
        //バックログボタン押下前に値を保持しておく
        if (backlogslider_prevvalue == -1f)
        {
            // Baselines are taken only on the first refresh after opening, when they were reset to
            // -1.
            backlogslider_prevvalue = backlogslider.value;
        }
        if (backlog_prevno == -1)
        {
            backlog_prevno = (int)backlogslider.value;
        }

        // The three panels show lines no, no + 1 and no + 2, so at the maximum the last three
        // lines are shown. With 10 lines the maximum is 7 and shows lines 7 to 9. Fewer than three
        // lines clamp it to 0.
        int bsv = backlogText.Count - 3;
        if (bsv < 0)
        {
            bsv = 0;
        }

        //バックログの最大値の更新
        backlogslider.maxValue = bsv;

        //テキスト用のバックログ要素数を取得
        int no = ((int)backlogslider.value);

        //バックログ3項目分初期化
        for (int i = 0; i < backlogpanel.Length; i++)
        {
            //名前テキスト更新
            Text namebackText = backlogpanel[i].transform.Find("BackName").gameObject.GetComponent<Text>();
            // All panels are blanked first so rows past the end of the log show nothing.
            namebackText.text = string.Empty;

            //文章テキスト更新
            Text textbackText = backlogpanel[i].transform.Find("BackMessage").gameObject.GetComponent<Text>();
            textbackText.gameObject.SetActive(false);
            textbackText.text = string.Empty;
            textbackText.gameObject.SetActive(true);
        }

        //バックログ3項目分データ挿入
        for (int i = 0; i < backlogpanel.Length; i++)
        {
            //名前テキスト更新
            Text namebackText = backlogpanel[i].transform.Find("BackName").gameObject.GetComponent<Text>();
            if (backlogName.Count > no + i)
            {
                namebackText.text = backlogName[no + i];
            }

            //文章テキスト更新
            Text textbackText = backlogpanel[i].transform.Find("BackMessage").gameObject.GetComponent<Text>();
            textbackText.gameObject.SetActive(false);
            if (backlogText.Count > no + i)
            {
                textbackText.text = backlogText[no + i];
            }
            textbackText.gameObject.SetActive(true);

            //前回の登録処理を削除しておく
            backlogpanel[i].GetComponent<Button>().onClick.RemoveAllListeners();

            //バックログ項目のスクリプト情報とシーン情報の保持
            int _i = i;
            // A row is clickable only when backlogVoice has an entry for it.
            if (backlogVoice.Count > no + i)
            {
                backlogpanel[i].GetComponent<Button>().enabled = true;
                backlogpanel[i].GetComponent<Image>().raycastTarget = true;

                //バックログにセット
                backlogpanel[i].GetComponent<BackLogOnMoveAction>().SetBackScene(
                    backlogLine[no + _i],
                    backlogBlock[no + _i],
                    backlogScenario[no + i]);

                //バックログパネルが生成された時に実行
                if (backlogVoice[no + _i][0] != string.Empty)
                {
                    backlogpanel[i].transform.Find("Voice").gameObject.SetActive(true);
                    // no and _i are copies, so the listener plays the voice of the row as it is
                    // filled now.
                    backlogpanel[i].GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(audiomanager.PlayVoice(backlogVoice[no + _i][0], backlogName[no + _i], 0)); });
                }
                else
                {
                    backlogpanel[i].transform.Find("Voice").gameObject.SetActive(false);
                }
            }
            else
            {
                backlogpanel[i].GetComponent<Button>().enabled = false;
                backlogpanel[i].GetComponent<Image>().raycastTarget = false;
            }
        }

        //バックログのスライダーを動かしたら自動選択の配置先を変更
        if (backlog_prevno != no && backlog_prevfocusObj != null)
        {
            // If the slider moved toward older lines, focus goes to the top row. If it moved
            // toward newer lines, focus goes to the lowest enabled row. If it did not move, the
            // middle row is kept.
            if (backlogslider_prevvalue > backlogslider.value)
            {
                if (backlogpanel[0].GetComponent<Button>().enabled)
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else if (backlogslider_prevvalue < backlogslider.value)
            {
                if (backlogpanel[2].GetComponent<Button>().enabled)
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[2].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[2]);
                }
                else if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else
            {
                if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
        }

        if (EventSystem.current.currentSelectedGameObject != null)
        {
            // Remembered so the next refresh can tell which row focus came from.
            backlog_prevfocusObj = EventSystem.current.currentSelectedGameObject;
        }

        //バックログ中の更新値を最新にしておく
        backlog_prevno = no;
        backlogslider_prevvalue = backlogslider.value;
    }
    public void BackLogSliderPushUpDate()
    {
        // Handles presses that leave the integer slider position unchanged, where BackLogUpDate's
        // focus move does not run. The select SE plays only when focus reaches the middle row from
        // another row.
        int no = (int)backlogslider.value;

        //同じNoの場合にフォーカスを指定の場所に設定する
        if (backlog_prevno == no)
        {
            if (backlogslider_prevvalue > backlogslider.value)
            {
                if (backlogpanel[0].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else if (backlogslider_prevvalue < backlogslider.value)
            {
                if (backlogpanel[2].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[2].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[2]);
                }
                else if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else
            {
                if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }

            if (backlog_prevno == no &&
                EventSystem.current.currentSelectedGameObject == (GameObject)backlogpanel[1] &&
                backlog_prevfocusObj != null
                //バックログを開いていない時の操作でSEが鳴ってしまう回避&バックログが開いた時の初期値用(現在のフォーカスオブジェクトから「1」番目に向けた時のみに変更)
                && backlog_prevfocusObj != (GameObject)backlogpanel[1])
            {
                audiomanager.PlaySysSEStart("sysse_select");
            }

            if (EventSystem.current.currentSelectedGameObject != null)
            {
                backlog_prevfocusObj = EventSystem.current.currentSelectedGameObject;
            }
        }
    }

    /// <summary>
    /// バックログのシーンロード
    /// </summary>
    /// <param name="line">ロードしたいシーンまでのバックログ削除位置</param>
    /// <param name="block">ロードしたいシーンのブロック番号</param>
    /// <param name="_scenario">ロードしたいシーンのシナリオ番号</param>
    public void LoadBackScene(int line, int block, string _scenario)
    {
        bool flag = false;

        // 遷移元を保存
        scenario_bak = scenario;

        // Rewind markers are added with block -1, so clicking one of them does nothing here.
        if (block >= 0)
        {
            for (int i = 0; i < this.backlogBlock.Count; i++)
            {
                // Takes the first entry of the same scenario whose block is at least the requested
                // block. The scenario, jump and date state saved with that entry are restored. If
                // nothing matches, no entries are removed and the load line and block already held
                // are used.
                if (block > this.backlogBlock[i] || this.backlogScenario[i] != _scenario)
                {
                    continue;
                }
                else
                {
                    this._loadline = this.backlogLine[i];
                    this._loadblock = this.backlogBlock[i];
                    this.scenario = this.backlogScenario[i];
                    this.selJumpScenario = this.backlogSelectJumpScenario[i];
                    this.selJumpLabel = this.backlogSelectJumpLabel[i];
                    this.selJumpFlag = this.backLogSelectJumpFlag[i];
                    this.selJump_date_month = this.backLogSelectJumpMonth[i];
                    this.selJump_date_day = this.backLogSelectJumpDay[i];
                    this.selJump_date_time = this.backLogSelectJumpTime[i];
                    this.scenarioTitle = this.scenarioTitle_back[i];
                    this.date_month = this.date_month_back[i];
                    this.date_day = this.date_day_back[i];
                    this.date_time = this.date_time_back[i];

                    if (i == 0)
                    {
                        flag = true;
                    }
                    else
                    {
                        // Entries from i onward are dropped. With 5 entries and i = 2, entries 2
                        // to 4 go and the marker added below becomes the third entry.
                        int cnt = this.backlogBlock.Count - i;
                        BackLogRemoveRange(i, cnt);
                    }
                    break;
                }
            }

            // Each append must touch all sixteen parallel lists. BackLogUpDate and
            // BackLogRemoveRange index them together, and one list of a different length misaligns
            // every later row.
            this.backlogText.Add("倒退");
            this.backlogName.Add(string.Empty);
            this.backlogVoice.Add(new string[] { string.Empty });
            this.backlogLine.Add(-1);
            this.backlogBlock.Add(-1);
            this.backlogScenario.Add(this.scenario);
            this.backlogSelectJumpScenario.Add(this.selJumpScenario);
            this.backlogSelectJumpLabel.Add(this.selJumpLabel);
            this.backLogSelectJumpFlag.Add(this.selJumpFlag);
            this.backLogSelectJumpMonth.Add(this.selJump_date_month);
            this.backLogSelectJumpDay.Add(this.selJump_date_day);
            this.backLogSelectJumpTime.Add(this.selJump_date_time);
            this.scenarioTitle_back.Add(this.scenarioTitle);
            this.date_month_back.Add(this.date_month);
            this.date_day_back.Add(this.date_day);
            this.date_time_back.Add(this.date_time);

            // RemoveRange(0, Count - 1) keeps only the last entry, which is the marker just added.
            if (flag)
            {
                this.BackLogRemoveRange(0, this.backlogLine.Count - 1);
            }

            this.quickloadflag = true;
            this.inputDisable = true;
            this.sceneback = true;
            // StopAllCoroutines ends this component's movie, wait and choice coroutines before the
            // rewind starts. sceneback stays set until LoadScene clears it.
            this.StopAllCoroutines();
            this.StartCoroutine(this.LoadScene(_scenario));
        }
    }
    IEnumerator LoadScene(string _scenario)
    {
        //同ブロック内に戻った時の防止
        if (selJumpFlag != int.MinValue)
        {
            //選択肢で戻っていてもシナリオジャンプ判定にしてしまう
            scenariojump = true;
        }

        // After the jump, ReadScenario repeats until scenariojump is cleared, replaying lines up
        // to the target. Reaching the title stops it.
        yield return StartCoroutine(ChangeScenario(_scenario, _loadline, _loadblock));

        //指定位置までデータ読み込み(ブロック切替時に再読み込み防止で隠しブロック切替はスルー)
        while (scenariojump && !isTitle)
        {
            yield return StartCoroutine(ReadScenario());

            if (isTitle)
            {
                break;
            }

            yield return null;
        }

        //戻り後のブロック状態をバックログに入れる
        if (backlogLine.Count > 0)
        {
            // Adds the line landed on, unless the log already ends with that line. The voice slot
            // holds "init" rather than a file name.
            if (backlogLine[backlogLine.Count - 1] != reading_line)
            {
                backlogText.Add(messagescript.Name + "「" + messagescript.Text + "」");
                backlogName.Add(messagescript.Name);
                backlogVoice.Add(new string[] { "init" });
                backlogLine.Add(reading_line);
                backlogBlock.Add(reading_block);
                backlogScenario.Add(reading_scenario);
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
            }
        }

        //背景色があったら解除しておく
        canvas.transform.Find("MainPanel").Find("background").GetComponent<Image>().color = Color.white;

        //戻ったシナリオのデータを読み込む
        scenario = System.IO.Path.GetFileNameWithoutExtension(scenario);
        messagescript.LoadScenario(scenario);

        //背景色があったら解除しておく
        canvas.transform.Find("MainPanel").Find("background").GetComponent<Image>().color = Color.white;

        // Cleared only now, so movie coroutines that check sceneback return early for the whole
        // replay.
        sceneback = false;

        daytimemanager.SetStatusText();

        BackSceneSetStatus();
    }
    private void BackLogRemoveRange(int index, int range)
    {
        // All sixteen lists share one index. Removing from only some of them would pair names,
        // voices and positions with the wrong rows.
        backlogText.RemoveRange(index, range);
        backlogName.RemoveRange(index, range);
        backlogVoice.RemoveRange(index, range);
        backlogLine.RemoveRange(index, range);
        backlogBlock.RemoveRange(index, range);
        backlogScenario.RemoveRange(index, range);
        backlogSelectJumpScenario.RemoveRange(index, range);
        backlogSelectJumpLabel.RemoveRange(index, range);
        backLogSelectJumpFlag.RemoveRange(index, range);
        backLogSelectJumpMonth.RemoveRange(index, range);
        backLogSelectJumpDay.RemoveRange(index, range);
        backLogSelectJumpTime.RemoveRange(index, range);
        scenarioTitle_back.RemoveRange(index, range);
        date_month_back.RemoveRange(index, range);
        date_day_back.RemoveRange(index, range);
        date_time_back.RemoveRange(index, range);
    }
    public List<string> GetBackLogText()
    {
        // Returns the live list, so a caller's changes alter the backlog itself.
        return backlogText;
    }
    public List<string> GetBackLogName()
    {
        return backlogName;
    }
    public List<string[]> GetBackLogVoice()
    {
        return backlogVoice;
    }

    private void BackSceneSetStatus()
    {
    }

    /// <summary>
    /// アセット読み込みのコルーチン
    /// アセットのロード前に実行
    /// </summary>
    IEnumerator LoadAsyncAsset(string path, System.Action<System.Object> callback)
    {
        // asyncload stays false for at least one frame so that code polling it sees a load in
        // progress. Resources.Load itself completes before the frame wait.
        asyncload = false;

        Resources.Load(path);

        yield return new WaitForEndOfFrame();

        asyncload = true;
    }

    /// <summary>
    /// クイックセーブ
    /// </summary>
    IEnumerator QuickSave()
    {
        audiomanager.PlaySysSEStart("sysse_select");
        messagescript.statusChange();

        //MessageText保存
        messagescript.SetNameMes();

        //クイックセーブデータ保存
        SaveSceneStatus(false, true);
        // Runs after SaveSceneStatus so the quick slot is written from the status just captured.
        Save(TargetSaveDataKind.Quick);

        //SceneText使用中だったらSceneTextを表示する
        if (textScene.isPlaying)
        {
            yield return new WaitForSeconds(0.3f);

            textScene.canvasGroup.alpha = 1f;
            textScene.imgGroup.alpha = 1f;
            textScene.uiImage.enabled = true;
            textScene.texestween.timeScale = 1f;

            if (!string.IsNullOrEmpty(textScene.date))
            {
                textScene.setTextParts(textScene.date);
            }
            if (!string.IsNullOrEmpty(textScene.main))
            {
                textScene.setTextParts(textScene.main);
            }
            if (!string.IsNullOrEmpty(textScene.sub))
            {
                textScene.setTextParts(textScene.sub);
            }
        }

        //クリックできなくする
        click = false;

        yield break;
    }

    /// <summary>
    /// クイックロード
    /// </summary>
    IEnumerator QuickLoad()
    {
        audiomanager.PlaySysSEStart("sysse_select");

        scenario_bak = scenario;

        quickloadflag = true;
        sceneback = true;

        //データの読み込み
        InitBackLog();
        // The backlog is cleared before loading, so history does not carry across a quick load.
        LoadSceneStatus(Load(TargetSaveDataKind.Quick));

        //年月換算
        daytimemanager.AddDate(0);

        if (isTitle)
        {
            // When loading lands on the title, the scenario is not replayed and inputDisable is
            // left as it is.
            yield break;
        }

        // Starts one line before the saved line, then ReadScenario replays forward while
        // scenariojump is set.
        yield return StartCoroutine(ChangeScenario("9993", line - 1, block));
        BustUpLoadAfterImageCache();

        while (!isTitle && scenariojump)
        {
            yield return StartCoroutine(ReadScenario());

            yield return null;
        }

        yield return StartCoroutine(ChangeScenario("9993", line - 1, block));
        BustUpLoadAfterImageCache();

        inputDisable = false;

        yield break;
    }

    /// <summary>
    /// 選択肢読み込みコルーチン
    /// </summary>
    IEnumerator SelectJump()
    {
        //選択肢ジャンプ状態にする
        selectjump = true;

        //スキップしていたら(スキップしているものとしてたら)
        if (mode_skip)
        {
            //選択肢情報をバックログに格納
            BackLogStock();

            //選択肢状態のまま待機
            while (SelectJumpIsLock())
            {
                // In skip mode this waits while SelectJumpIsLock is true. The other branch waits
                // while it is false and can be ended early by a key press.
                yield return new WaitForFixedUpdate();
            }
        }
        //スキップ以外
        else
        {
            //選択肢情報をバックログに格納
            BackLogStock();

            bool breaklock = false;

            KeyConfigManager.InitKeyPre(true, false);
            while (!SelectJumpIsLock())
            {
                //一部操作無視
                if (inputDisable)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                //決定ボタンかオート中はスキップ
                if (!isVideoPlay && !select && !mode_auto)
                {
                    KeyConfigManager.ReadKeyPre(inputDevice);

                    //会話スキップ以外
                    if (KeyConfigManager.GetHoge(inputDevice))
                    {
                        breaklock = true;
                    }
                    //既読をスキップ確認
                    else if (KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Skip))
                    {
                        breaklock = true;
                    }
                }

                if (breaklock)
                {
                    //選択肢読み込みをやめる
                    selectjump = false;

                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            if (antiClick)
            {
                antiClick = false;
                yield return new WaitForEndOfFrame();
            }
        }

        yield break;
    }

    /// <summary>
    /// トロフィー開放チェック
    /// </summary>
    private void CheckTrophyBattle()
    {
        List<string> list = new List<string>();
        int value;
        bool flag = true;

        foreach (string battle in list)
        {
            AlreadyRead_Battle.TryGetValue(battle, out value);
            if (value != 1)
            {
                flag = false;
                break;
            }
        }

        //すべてのイベントを達成しているとき
        if (flag)
        {
        }
    }

    /// <summary>
    /// キホン操作説明動画再生
    /// </summary>
    IEnumerator KihonSousa()
    {
        int i = 0;
        // Plays six tutorial clips in order. After the fifth and sixth clips, the scenario command
        // is read.
        while (i < 6)
        {
            InitFaceInfo();
            SwitchMainAdvPanelImageDark(false);

            if (i == 0)
            {
                movie = "help0007_1.mp4";
            }
            else if (i == 1)
            {
                movie = "help0007_2.mp4";
            }
            else if (i == 2)
            {
                movie = "help0007_3.mp4";
            }
            else if (i == 3)
            {
                movie = "help0007_4.mp4";
            }
            else if (i == 4)
            {
                movie = "help_rommy_0001.mp4";
            }
            else if (i == 5)
            {
                movie = "kihon_end_0001.mp4";
            }

            click = isSkipped = forceExit = false;

            StartCoroutine(PlayMovie());
            // PlayMovie runs on its own; this only waits 200 steps before polling isLoading.
            yield return StartCoroutine(Wait(200));
            click = isSkipped = forceExit = false;

            while (isLoading)
            {
                if (IsInputDown() && (moviePlayer.isPlaying))
                {
                    GDebug(SendOption.Any, PostObj.Debug,
                    "maikaiメッセージパネルオン");
                    SwitchMainPanelMessageWindow(true);
                    // A press during playback ends only this polling loop; PlayMovie keeps its own
                    // wait running.
                    break;
                }

                yield return new WaitForFixedUpdate();
                InitFaceInfo();
            }

            if (i == 4 || i == 5)
            {
                SwitchMainAdvPanelImageDark(true);

                cameraflash = false;
                cameradefault = false;

                messagescript.statusChange();
                scenario = Path.GetFileNameWithoutExtension(scenario);
                messagescript.SetStatus(0);
                message = messagescript.GetAllMessageText();

                ReadScenarioCommand();
            }

            i++;
        }

        yield break;
    }

    /// <summary>
    /// リアル相機読み込みチェック
    /// </summary>
    IEnumerator AiCatch()
    {
        yield break;
    }

    /// <summary>
    /// バックログ初期化
    /// </summary>
    private void InitBackLog()
    {
        backlogText.Clear();
        backlogName.Clear();
        backlogVoice.Clear();
        backlogLine.Clear();
        backlogBlock.Clear();
        backlogScenario.Clear();
        backlogSelectJumpScenario.Clear();
        backlogSelectJumpLabel.Clear();
        backLogSelectJumpFlag.Clear();
        backLogSelectJumpMonth.Clear();
        backLogSelectJumpDay.Clear();
        backLogSelectJumpTime.Clear();
        scenarioTitle_back.Clear();
        date_month_back.Clear();
        date_day_back.Clear();
        date_time_back.Clear();
    }

    /// <summary>
    /// サイト上にシナリオやアセットがあるかをチェックして置換えてくれるコルーチン
    /// </summary>
    /// <param name="filename">シナリオorアセット名</param>
    IEnumerator LeaveTheCacheCheck(string filename)
    {
        String[] allfiles = null;
        string pathExt = "CRIWARE/Data/";
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, streamingAssets lies inside the APK, so System.IO cannot list it. The
            // folder URL is read through WWW and its text is split into lines.
            var path = Path.Combine(Application.streamingAssetsPath, pathExt);
            var www = new WWW(path);
            yield return www;

            allfiles = www.text.Split(new string[] { "\n" }, StringSplitOptions.None);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            allfiles = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, pathExt));
        }
        else
        {
            allfiles = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, pathExt));
        }

        foreach (string file in allfiles)
        {
            string name = file;
            // Backslashes are normalized and the folder prefix is removed, so each entry compares
            // against filename as a relative path.
            name = name.Replace(@"\", "/");
            name = name.Replace(Path.Combine(Application.streamingAssetsPath, pathExt), "");

            if (name == filename)
            {
                //置換えチェック用
                bool changewaitend = false;
                isLearve = true;
                AssetBundleCreateRequest bundle = null;
                yield return bundle = AssetBundle.LoadFromFileAsync(file);
                changewaitend = true;
                var ret = bundle.assetBundle.LoadAllAssets();
                // The bundle's second asset must be a TextAsset; its text replaces the cached
                // copy.
                yield return StartCoroutine(LeaveTheCache(new StringReader((ret[1] as TextAsset).text), name));
                yield return new WaitUntil(() => changewaitend);
                changewaitend = false;
                bundle.assetBundle.Unload(true);
                bundle.assetBundle.UnloadAsync(false);
                bundle = null;
                ret = null;
                break;
            }
        }

        yield break;
    }

    /// <summary>
    /// サイト上が優先版になるように置換えるコルーチン
    /// </summary>
    /// <param name="tr">サイト上にあるシナリオorアセット</param>
    /// <param name="filename">シナリオorアセット名</param>
    IEnumerator LeaveTheCache(TextReader tr, string filename)
    {
        //保存先
        string writepath = @"\data\CRIWARE\Data\" + filename;

        //一行ずつ読み込む
        using (StreamWriter file = new StreamWriter(writepath, false, System.Text.Encoding.UTF8))
        {
            String line;
            // The file is overwritten, not appended, and written as UTF-8. WriteLine ends each
            // line with Environment.NewLine whatever the source used.
            while ((line = tr.ReadLine()) != null)
            {
                file.WriteLine(line);
            }
        }

        // The reader is closed here, so callers must not use it afterwards.
        tr.Close();
        tr = null;

        isLearve = false;

        yield break;
    }
}
