/*
 * Handles character portraits and face overlays, the face-info table, the choice panel, and the
 * backlog view with its rewind. Portrait and face file names come from the character name joined
 * to its first two state strings, and the GetAndInstantiate methods either take a preloaded object
 * or instantiate a prefab, then parent it under the right layer. The choice panel is built from
 * seltextList and seltargetList, and a press records the target and clears select for the scenario
 * loop. The backlog is sixteen parallel static lists kept index-aligned: BackLogUpDate maps the
 * slider value onto the three panels, and LoadBackScene cuts the lists at a chosen entry, appends
 * a marker row and restarts playback through quickSave.
 */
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
        // The key joins the first two state strings with no separator and skips any further ones;
        // for character "A" with states {"01","smile","x"} the lookup key is "A01smile". If the
        // character has no entry in CharaStateDic the indexer throws KeyNotFoundException, and if
        // the image key is missing TryGetValue leaves tmp null, so null is returned.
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

        CharaImageDic.TryGetValue(CharaList[i] + key, out tmp);

        return tmp;
    }
    /// <summary>
    /// Same key rule as the overload above, but it reads the states from the dictionary passed in
    /// instead of the current CharaStateDic, so a name can be resolved against another set of
    /// states.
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
    /// Same two-state key as GetBustUpFileName, looked up in CharaFaceImageDic for the face
    /// overlay; an unknown key returns null.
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
    /// <summary>
    /// Face-overlay lookup using the passed-in state dictionary instead of CharaStateDic.
    /// </summary>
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

    /// <summary>
    /// With preload true the method never takes from the preload list, so objects made for
    /// preloading are not consumed again. With preload false the oldest preloaded object (index 0)
    /// is used first, in first-in first-out order. The returned object is positioned, named, given
    /// TalkCharaColorChange and activated, but it is not stored in CharaObjects here.
    /// </summary>
    private GameObject GetAndInstantiateBustUpObject(int i, float startposx, float startposy, GameObject prefab, bool preload, bool ischangediff = false)
    {
        GameObject tmpCharaObj = null;
        //新規か差し替えか
        if (CharaObjects[i] == null)
        {
            //立ち絵プレロードリストに残っていたらそれを使う
            if (!preload && PreLoadCharaObjectList[i].Count > 0 && PreLoadCharaObjectList[i][0] != null)
            {
                // Taking index 0 and removing it makes the preload list a queue, so objects are
                // used in the order they were preloaded.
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
                // A character whose "chara" + i name equals windowface is drawn in the
                // message-window character layer instead of the normal character layer.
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
            // The old portrait's draw order is read before it is replaced, so the new object can
            // be put back at the same sibling index.
            int tmplayer = tmpCharaObj.transform.GetSiblingIndex();

            //差し替えでない場合にのみ現在の立ち絵を破棄
            if (!ischangediff)
            {
                // When ischangediff is true the current object is not destroyed here and only the
                // local reference moves to the new object, so the old one stays in the hierarchy.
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

        // Casting to int drops the fraction, so 120.7 becomes 120 and -3.5 becomes -3.
        tmpCharaObj.transform.localPosition = new Vector3((int)startposx, (int)startposy, 0);
        // This name follows the same "chara" + i format that is compared with windowface when
        // choosing the parent layer.
        tmpCharaObj.name = "chara" + i;

        //キャラ発言中の暗転処理を付与
        tmpCharaObj.AddComponent<TalkCharaColorChange>();

        tmpCharaObj.SetActive(true);

        return tmpCharaObj;
    }
    /// <summary>
    /// Face overlays follow the same preload-or-instantiate rule as portraits. Only newly
    /// instantiated faces are parented under _CharaRenderer; a preloaded face keeps whatever parent
    /// it already has. No sibling index is restored.
    /// </summary>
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
                // As with portraits, ischangediff true keeps the current face object alive and
                // only swaps the reference.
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

        // Faces are named "chara" + i + "_face", for example "chara0_face", next to the "chara0"
        // portrait.
        tmpFaceObj.name = "chara" + i + "_face";
        tmpFaceObj.SetActive(true);

        return tmpFaceObj;
    }

    /// <summary>
    /// 立ち絵・背景画像のレイヤー設定
    /// </summary>
    private void SetBustUpLayer(GameObject obj, bool islayer, int layer, bool frontlayer, bool backlayer)
    {
        // The three steps run in order and each later one overrides the earlier ones: with
        // frontlayer true and islayer true with layer 2, the object first moves to the end and
        // then ends up at index 2.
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

        // Resources.Load returns null when config/face_info is missing, and reading .text then
        // throws.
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
            // Each usable line is tab-separated: the name comes first, and optional cheek, face
            // and facestr fields follow after tabs.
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

                // Defaults are -1 for cheek and face and empty for facestr; CheckFace returns the
                // same values when nothing matches.
                FaceInfo fi = new FaceInfo();
                fi.name = string.Empty;
                fi.cheek = -1;
                fi.face = -1;
                fi.facestr = string.Empty;

                //赤面チェック
                if (line.IndexOf("\tcheek") != -1)
                {
                    int cheek_start = line.IndexOf("\tcheek");
                    tmp = line.Substring(cheek_start, line.Length - cheek_start);
                    tmp = GetNameEqual(tmp, 0);

                    // A value that does not parse becomes 0, not the -1 default, so a present but
                    // bad field still counts as set.
                    if (!int.TryParse(tmp, out num))
                    {
                        num = 0;
                    }
                    fi.cheek = num;
                }

                //表情チェック
                if (line.IndexOf("\tface") != -1)
                {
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

                // The name is the text before the first tab; a line with no tab uses the whole
                // line as the name.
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

        // Entries are checked in file order and the first match wins. A name must appear with a
        // space before it and either a space or ']' after it, so for "[chara smile]" an entry
        // named "smile" matches through " smile]".
        for (int i = 0; i < faceInfoList.Count; i++)
        {
            if (tmp.IndexOf(" " + faceInfoList[i].name + " ") != -1 || tmp.IndexOf(" " + faceInfoList[i].name + "]") != -1)
            {
                face = faceInfoList[i].face;
                facename = faceInfoList[i].facestr;
                cheek = faceInfoList[i].cheek;
                break;
            }
        }

        // When no entry matches, the result is face -1, an empty facename and cheek -1.
        Face f = new Face();
        f.face = face;
        f.facename = facename;
        f.cheek = cheek;

        return f;
    }

    /// <summary>
    /// 指定時間のディレイ
    /// </summary>
    /// <param name="time">待ち時間(ミリ秒)</param>
    IEnumerator Wait(int time)
    {
        // Game time (Time.time) is used, so the wait does not depend on the frame rate. Enter, skip or the
        // config screen end it at once, the same as the image and portrait fades.
        float endtime = Time.time + time / 1000f;
        // The argument is in milliseconds, so 1500 waits 1.5 seconds; zero or a negative time ends
        // without yielding.
        while (Time.time < endtime)
        {
            if (enterkey || skip || _config)
            {
                break;
            }
            yield return null;
        }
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
        // The prefab index is the choice count minus two, so two choices use _selectprefab[0] and
        // four use _selectprefab[2]; with no choices the index stays 0.
        if (seltextList.Count > 0)
        {
            size = seltextList.Count - 2;
        }

        //selectパネルの初期化
        GameObject selectObj = (GameObject)Instantiate(_selectprefab[size],
            new Vector3(), base.transform.rotation);
        selectObj.transform.SetParent(_selectobj.transform, false);
        // PushSelectButton finds the panel again by this "Select" + size name to destroy it, so
        // seltextList must keep the same count until a choice is made.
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
            // A key that has never been recorded leaves value at 0, which counts as unread.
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

            // A for-loop variable is shared by every closure made in the loop, so each button
            // captures its own copy; without it every button would report the final count.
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
        // Each button has its own listener, so only the first press while the choice is open
        // counts.
        if (!select)
        {
            return;
        }
        // The confirm sound plays before the panel is removed and the choice is recorded.
        audiomanager.PlaySysSEStart("sysse_ok");

        //選択肢パネルを破棄
        if (_selectobj.transform.Find("Select" + (seltextList.Count - 2)) != null)
        {
            Destroy(_selectobj.transform.Find("Select" + (seltextList.Count - 2)).gameObject);
        }

        //選択肢の既読を記録
        AlreadyRead_Select[ScenarioID[Path.GetFileNameWithoutExtension(scenario)] + "_" + seltargetList[no]] = 1;

        // The finish request sends the choice number counted from 1, in the record of the story
        // being played. A side story has no choice field.
        if (NBPTMainSystem.isEventStoryPlay && NBPTMainSystem.eventScenarioEnd_Post != null)
        {
            NBPTMainSystem.eventScenarioEnd_Post.choice = no + 1;
        }
        else if (!NBPTMainSystem.isSideStoryPlay && NBPTMainSystem.scenarioFinish_Post != null)
        {
            NBPTMainSystem.scenarioFinish_Post.choice = no + 1;
        }

        // The [select] loop in MultiReadScript waits for select to clear, then searches for the
        // target label, as a [next target=...] tag does.
        target = seltargetList[no];
        // target is set before select is cleared, so the waiting loop sees the chosen label as
        // soon as it resumes.
        select = false;
    }

    /// <summary>
    /// バックログを切り替えて更新する
    /// </summary>
    public void BackLogChangeActive()
    {
        // Resetting these markers to -1 and null makes the next BackLogUpDate record the current
        // slider state afresh and skip its focus-moving step, so opening the log plays no select
        // sound.
        backlogslider_prevvalue = -1f;
        backlog_prevno = -1;
        backlog_prevfocusObj = null;
        EventSystem.current.SetSelectedGameObject(null);

        // The panels are refreshed only when the log is about to open; closing leaves them as they
        // are.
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
            // On closing, the message window returns only if no choice is waiting, because the
            // choice panel keeps it hidden.
            messagescript.MessageHide();
        }
        else if (!select)
        {
            messagescript.MessageShow();
        }

        if (backlogui.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(null);
            // Initial focus goes to the newest entry: panel 0 with one entry, panel 1 with two,
            // and the bottom panel 2 with three or more.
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
    /// <summary>
    /// Ends on its first step without doing anything.
    /// </summary>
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
            if (backlogslider.value > 0f)
            {
                // With maxValue equal to count minus three, one step is exactly one entry; for 10
                // entries maxValue is 7 and each step moves by 1. The Slider clamps the result to
                // its range.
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
                // A page is three steps, the number of panels, so with 10 entries a positive x
                // raises the value by 3.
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
            backlogslider_prevvalue = backlogslider.value;
        }
        if (backlog_prevno == -1)
        {
            backlog_prevno = (int)backlogslider.value;
        }

        // The slider value is the index of the top panel and panels show entries value, value+1
        // and value+2; with 8 entries maxValue is 5 and the top position shows entries 5, 6 and 7.
        // Fewer than three entries clamps it to 0.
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
            // Name and text are filled only where an entry exists at no + i.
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
            // The panel becomes clickable and a raycast target only when backlogVoice has an entry
            // at this index; otherwise both are turned off, which also blocks the mouse.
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

        // Whatever ends up focused, set here or by the player, is remembered for the next
        // comparison.
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            backlog_prevfocusObj = EventSystem.current.currentSelectedGameObject;
        }

        //バックログ中の更新値を最新にしておく
        backlog_prevno = no;
        backlogslider_prevvalue = backlogslider.value;
    }
    /// <summary>
    /// Covers the case BackLogUpDate leaves out: the slider moved but the top index stayed the
    /// same. The same direction rule picks the focused panel; neither marker is updated here, so
    /// they keep the values from the last BackLogUpDate.
    /// </summary>
    public void BackLogSliderPushUpDate()
    {
        // Truncated the same way as in BackLogUpDate, so both methods agree on the top index.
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

        // A negative block does nothing beyond saving scenario_bak, so no rewind starts.
        if (block >= 0)
        {
            // The search takes the first entry from the same scenario whose block is at least the
            // requested one; asking for block 5 over blocks 2, 4, 5, 7 of that scenario picks
            // index 2.
            for (int i = 0; i < ADVManager.backlogBlock.Count; i++)
            {
                if (block > ADVManager.backlogBlock[i] || ADVManager.backlogScenario[i] != _scenario)
                {
                    continue;
                }
                else
                {
                    // The load position, choice-jump state, scenario title and date are all
                    // restored from the matched entry, so playback resumes with the state recorded
                    // there.
                    ADVManager._loadline = ADVManager.backlogLine[i];
                    ADVManager._loadblock = ADVManager.backlogBlock[i];
                    ADVManager.scenario = ADVManager.backlogScenario[i];
                    ADVManager.selJumpScenario = ADVManager.backlogSelectJumpScenario[i];
                    ADVManager.selJumpLabel = ADVManager.backlogSelectJumpLabel[i];
                    ADVManager.selJumpFlag = ADVManager.backLogSelectJumpFlag[i];
                    ADVManager.selJump_date_month = ADVManager.backLogSelectJumpMonth[i];
                    ADVManager.selJump_date_day = ADVManager.backLogSelectJumpDay[i];
                    ADVManager.selJump_date_time = ADVManager.backLogSelectJumpTime[i];
                    ADVManager.scenarioTitle = ADVManager.scenarioTitle_back[i];
                    ADVManager.date_month = ADVManager.date_month_back[i];
                    ADVManager.date_day = ADVManager.date_day_back[i];
                    ADVManager.date_time = ADVManager.date_time_back[i];

                    // A match at index 0 would empty the whole log, so that clearing waits until
                    // the marker row is appended; a later match removes that entry and everything
                    // after it, so a rewind to index 2 of 5 removes 3 entries.
                    if (i == 0)
                    {
                        flag = true;
                    }
                    else
                    {
                        int cnt = ADVManager.backlogBlock.Count - i;
                        BackLogRemoveRange(i, cnt);
                    }
                    break;
                }
            }

            // A marker row with a fixed text is appended. Its empty voice means no Voice icon, and
            // its block of -1 is lower than any block this search accepts, so it is never picked
            // as a rewind point. If no entry matched, nothing was restored or removed, but the
            // marker is still added.
            ADVManager.backlogText.Add("倒退");
            ADVManager.backlogName.Add(string.Empty);
            ADVManager.backlogVoice.Add(new string[] { string.Empty });
            ADVManager.backlogLine.Add(-1);
            ADVManager.backlogBlock.Add(-1);
            ADVManager.backlogScenario.Add(ADVManager.scenario);
            ADVManager.backlogSelectJumpScenario.Add(ADVManager.selJumpScenario);
            ADVManager.backlogSelectJumpLabel.Add(ADVManager.selJumpLabel);
            ADVManager.backLogSelectJumpFlag.Add(ADVManager.selJumpFlag);
            ADVManager.backLogSelectJumpMonth.Add(ADVManager.selJump_date_month);
            ADVManager.backLogSelectJumpDay.Add(ADVManager.selJump_date_day);
            ADVManager.backLogSelectJumpTime.Add(ADVManager.selJump_date_time);
            ADVManager.scenarioTitle_back.Add(ADVManager.scenarioTitle);
            ADVManager.date_month_back.Add(ADVManager.date_month);
            ADVManager.date_day_back.Add(ADVManager.date_day);
            ADVManager.date_time_back.Add(ADVManager.date_time);

            if (flag)
            {
                // Removing all but the last entry leaves only the marker just added.
                this.BackLogRemoveRange(0, ADVManager.backlogLine.Count - 1);
            }

            // These flags are set before the coroutines are stopped and quickSave starts, so the
            // reload begins with input blocked and the rewind state in place.
            this.quickloadflag = true;
            this.inputDisable = true;
            this.sceneback = true;
            // StopAllCoroutines ends the running scenario and its wait and choice coroutines
            // before the rewind starts. sceneback stays set until playback reaches the next text
            // or choice.
            this.StopAllCoroutines();
            // Started after StopAllCoroutines, since starting it earlier would stop it as well.
            this.StartCoroutine(this.quickSave());
        }
    }
    /// <summary>
    /// Removes the same range from all sixteen backlog lists so they stay index-aligned; a range
    /// past the end throws ArgumentException.
    /// </summary>
    private void BackLogRemoveRange(int index, int range)
    {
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
    /// <summary>
    /// Returns the list object itself, not a copy, so changes made by a caller change the backlog.
    /// </summary>
    public List<string> GetBackLogText()
    {
        return backlogText;
    }
    /// <summary>
    /// Returns the live name list, in the same order as the text list.
    /// </summary>
    public List<string> GetBackLogName()
    {
        return backlogName;
    }
    /// <summary>
    /// Returns the live voice list; element 0 of each array is the voice that BackLogUpDate plays.
    /// </summary>
    public List<string[]> GetBackLogVoice()
    {
        return backlogVoice;
    }

    private void BackSceneSetStatus()
    {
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
        // Clears the same sixteen lists that BackLogRemoveRange trims, so they start empty and
        // aligned.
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
}
