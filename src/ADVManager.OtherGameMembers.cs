// Members that came into ADVManager.SelectAndBackLog.cs from another game built on the same engine: they use
// KeyConfigManager, battles, a video player and MessageWindow members this game does not have.
// Game.csproj keeps this file out of the build. This game's own versions are quickSaveFade,
// quickLoadFade, selectJumpCoroutine, KihonSousaCoroutine, AiCatchCoroutine and quickSave (the
// scenario load) in ADVManager.QuickSaveLoad.cs. Wait and PushSelectButton in ADVManager.SelectAndBackLog.cs are not the game's
// own: they were written here to stand in for the other game's ones.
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
    /// 動画再生
    /// </summary>
    IEnumerator PlayMovie()
    {
        // Path.Combine("movies/", movie) gives a Resources-relative path, e.g. "help0007_1.mp4"
        // becomes "movies/help0007_1.mp4"; only the Loop, Consecutive and StopSE kinds load a clip
        // from it.
        string path = Path.Combine("movies/", movie);
        moviePanel.SetActive(true);
        // These three kinds assign the loaded clip and render into renderTexture; every other kind
        // plays whatever source the player already holds.
        if (movieaudio == ADV.Constant.MovieAudioKind.Loop || movieaudio == ADV.Constant.MovieAudioKind.Consecutive || movieaudio == ADV.Constant.MovieAudioKind.StopSE)
        {
            // Movie volume is master × the first voice base volume × BGM volume, so it follows the
            // BGM setting.
            moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume());
            moviePlayer.source = UnityEngine.Video.VideoSource.VideoClip;
            moviePlayer.clip = (UnityEngine.Video.VideoClip)Resources.Load(path);
            moviePlayer.targetTexture = renderTexture;
            moviePlayer.Play();

            // StopSE calls StopSE with an empty name and clears the SE and voice no-loop flags at
            // the start; its own ending resumes SE and clears the flags again.
            if (movieaudio == ADV.Constant.MovieAudioKind.StopSE)
            {
                audiomanager.StopSE(string.Empty);
                SetSENoLoop(false);
                SetBoiceNoLoop(false);
            }
        }
        else
        {
            // movieaudiovolume is read as a percentage: "50" gives 0.5, unparsable text falls back
            // to 100 (1.0), and "150" is clamped to 1.
            if (!string.IsNullOrEmpty(movieaudiovolume))
            {
                float _vol;
                if (!float.TryParse(movieaudiovolume, out _vol))
                {
                    _vol = 100f;
                }
                _vol = Mathf.Clamp(_vol / 100f, 0f, 1f);
                moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume() * _vol);
            }
            else
            {
                moviePlayer.SetDirectAudioVolume(0, audiomanager.GetMasterVolume() * audiomanager.GetVoiceBaseVolume()[0] * audiomanager.GetBGMVolume());
            }
            moviePlayer.Play();
        }

        // time stays -1 unless the Loop or StopSE case computes it.
        float time = -1f;
        switch (movieaudio)
        {
            //キー入力で終了
            case ADV.Constant.MovieAudioKind.Play:

                // Play kind: key state is reset, then the coroutine polls once per frame until a
                // Click action arrives.
                KeyConfigManager.InitKeyPre();
                while (!KeyConfigManager.GetKeyAction(inputDevice, KeyConfigManager.KeyAction.Click))
                {
                    yield return new WaitForEndOfFrame();
                }

                // Shared ending: stop if still playing, clear movie, disable and re-enable the
                // player, hide the panel and clear isLoading, which KihonSousa polls to know the
                // movie has finished.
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

            //ループ再生
            case ADV.Constant.MovieAudioKind.Loop:

                // time = 60 × movienumber + 0.2, e.g. movienumber 1 gives 60.2, and Wait receives
                // (int)(60.2 × 100) = 6020, counted one per frame.
                float tanka = 60f;
                time = tanka * movienumber + 0.2f;

                // With click set, the timed wait can end early on input; if sceneback was set
                // meanwhile the coroutine returns without this case's ending, otherwise a further
                // click is required.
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
                    // Without click, a frameCount of 0 gets a fixed one second wait; otherwise it
                    // waits until the last frame is shown, e.g. frameCount 300 waits for frame
                    // 299.
                    if (moviePlayer.frameCount == 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        while (moviePlayer.frame + 1 < (long)moviePlayer.frameCount)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    // quickread waits only for the player to stop; otherwise voice and SE must
                    // finish too, and while a message is being read, until it is fully displayed.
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

                // Infinity returns only after something else deactivates moviePanel; this case
                // neither stops the player nor changes isLoading.
                while (moviePanel.GetActive())
                {
                    yield return new WaitForEndOfFrame();
                }

                break;

            //連続再生
            case ADV.Constant.MovieAudioKind.Consecutive:

                // Consecutive treats movienumber as seconds directly: 2.5 gives Wait(250); NaN
                // skips the timed wait.
                float waittime = movienumber;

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

                // After the timed wait the movie, voice and SE must all stop before the shared
                // cleanup runs; this ending does not set isLoading.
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

                // tanka is the variable declared in the Loop case, since all switch sections share
                // one scope; the timing is the same 60 × movienumber + 0.2.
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
                    // Unlike Loop, the last-frame wait runs here even after the one-second wait
                    // for frameCount 0.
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
                // SE playback is resumed after the StopSE movie, undoing the StopSE call made when
                // it started.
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
        // framecount rises once per loop pass and each pass yields one frame, so time counts
        // frames; 200 means up to 200 frames.
        int framecount = 0;

        KeyConfigManager.InitKeyPre();
        while (framecount < time)
        {
            framecount++;

            // Keys are read every frame; when input is enabled the key state is then reset so one
            // press is acted on once.
            KeyConfigManager.ReadKeyPre(inputDevice);

            if (!inputDisable)
            {
                KeyConfigManager.InitKeyPre();

                // While another window is open, framecount has already risen, so time still
                // elapses but input is ignored.
                if (OtherWindowIsOpen())
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                // In battle, holding Skip hides the message and ends the wait unless
                // PausePanel/ButtleCommands is active; if the message was hidden and Skip is not
                // held, it is shown again; a Skip action also ends the wait.
                if (isButtle)
                {
                    if (KeyConfigManager.GetKeyPress(inputDevice, KeyConfigManager.KeyAction.Skip)
                        && !canvas.transform.Find("PausePanel").Find("ButtleCommands").GetActive())
                    {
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
                    // Outside battle, a pending click flag or a Click action ends the wait early
                    // and the flag is consumed.
                    click = false;
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        yield break;
    }

    IEnumerator PushSelectButtonCoroutine(int no)
    {
        // One child of _selectobj is destroyed per entry in seltargetList; Destroy takes effect
        // later in the frame, so GetChild(i) still sees every child during the loop.
        for (int i = 0; i < seltargetList.Count; i++)
        {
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
        // The first key later than GetNowDateTime, in the dictionary's enumeration order, picks
        // the character moved to the last sibling slot so it draws on top.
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
            // The chosen entry's voice is played with no + 1 as the last argument, e.g. choice 0
            // passes 1.
            int _no = no;
            string _player = seltargetCharaName[_no];
            StartCoroutine(audiomanager.PlayVoice(seltargetVoice[no], _player, _no + 1));
        }

        // The decide SE must finish before the jump proceeds.
        while (audiomanager.GetIsSEPlaying())
        {
            yield return new WaitForEndOfFrame();
        }

        //タイトル戻り対策    
        if (!isTitle)
        {
            //選択肢開始時の状態を保持(BackLogのため)
            BackLog_SelectSnap selectSnap = new BackLog_SelectSnap();
            // The snapshot keeps the backlog position at the choice; selectadd is the choice count
            // minus one, e.g. 3 choices give 2.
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

            // backlog_addnum: 0 becomes 1; below the choice count it drops by count − 1 (2 with 3
            // choices becomes 0); above it the count is added (5 becomes 8); equal stays as is.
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
                // Skip is first restored from skip_bak; only when not skipping is the backlog
                // reset and scene status saved before the jump.
                InitBackLog();
                SaveSceneStatus(true);
            }

            //セーブ用データ
            LoadData loadData = Save();

            // The label "OTORINIWA_END" returns to the title instead of jumping to the branch.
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

    IEnumerator LoadScene(string _scenario)
    {
        //同ブロック内に戻った時の防止
        if (selJumpFlag != int.MinValue)
        {
            //選択肢で戻っていてもシナリオジャンプ判定にしてしまう
            scenariojump = true;
        }

        // A selJumpFlag other than int.MinValue forces scenariojump before loading, so the load is
        // handled as a scenario jump.
        yield return StartCoroutine(ChangeScenario(_scenario, _loadline, _loadblock));

        //指定位置までデータ読み込み(ブロック切替時に再読み込み防止で隠しブロック切替はスルー)
        while (scenariojump && !isTitle)
        {
            // ReadScenario repeats, one frame apart, until scenariojump is cleared or the title is
            // reached.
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
            // A backlog entry for the landing position is added only if the last logged line
            // differs; every parallel list gets one element so their indices stay aligned.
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
        // scenario has its extension stripped first, e.g. "0001.txt" becomes "0001".
        messagescript.LoadScenario(scenario);

        //背景色があったら解除しておく
        canvas.transform.Find("MainPanel").Find("background").GetComponent<Image>().color = Color.white;

        // sceneback is cleared only after the scenario is reloaded, so the PlayMovie checks that
        // return early on it see it set for the whole reload.
        sceneback = false;

        daytimemanager.SetStatusText();

        BackSceneSetStatus();
    }
    /// <summary>
    /// アセット読み込みのコルーチン
    /// アセットのロード前に実行
    /// </summary>
    IEnumerator LoadAsyncAsset(string path, System.Action<System.Object> callback)
    {
        // asyncload is false for the frame in which Resources.Load runs and true after it.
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
        // The SE and the status change run before saving, so the saved state includes them.
        audiomanager.PlaySysSEStart("sysse_select");
        messagescript.statusChange();

        //MessageText保存
        messagescript.SetNameMes();

        //クイックセーブデータ保存
        SaveSceneStatus(false, true);
        // SaveSceneStatus(false, true) runs first, then the quick slot is written with
        // Save(TargetSaveDataKind.Quick).
        Save(TargetSaveDataKind.Quick);

        //SceneText使用中だったらSceneTextを表示する
        if (textScene.isPlaying)
        {
            // If scene text is showing, after 0.3 seconds its alpha, image and tween speed are
            // restored and each non-empty part is set again.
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

        // The current scenario is kept in scenario_bak before quick data overwrites it;
        // quickloadflag and sceneback are set before loading.
        scenario_bak = scenario;

        quickloadflag = true;
        sceneback = true;

        //データの読み込み
        InitBackLog();
        // The backlog is reset, then scene status is restored from the quick slot; AddDate(0)
        // below adds zero.
        LoadSceneStatus(Load(TargetSaveDataKind.Quick));

        //年月換算
        daytimemanager.AddDate(0);

        // On the title path, inputDisable is left unchanged.
        if (isTitle)
        {
            yield break;
        }

        // Scenario "9993" is loaded at line − 1, read until the jump settles, then loaded at the
        // same place again, with the bust-up cache refreshed after each load.
        yield return StartCoroutine(ChangeScenario("9993", line - 1, block));
        BustUpLoadAfterImageCache();

        while (!isTitle && scenariojump)
        {
            yield return StartCoroutine(ReadScenario());

            yield return null;
        }

        yield return StartCoroutine(ChangeScenario("9993", line - 1, block));
        BustUpLoadAfterImageCache();

        // Input is enabled again only after the second load has finished.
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
                // Skip path: backlog is stored, then it waits in fixed-update steps while
                // SelectJumpIsLock is true.
                yield return new WaitForFixedUpdate();
            }
        }
        //スキップ以外
        else
        {
            //選択肢情報をバックログに格納
            BackLogStock();

            // Other path: it loops while SelectJumpIsLock is false; with no video, select or auto
            // mode active, GetHoge or a Skip action sets breaklock.
            bool breaklock = false;

            // Key state is reset with these arguments before polling starts.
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

                // Breaking out clears selectjump, ending the choice-jump state.
                if (breaklock)
                {
                    //選択肢読み込みをやめる
                    selectjump = false;

                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // A pending antiClick is consumed with one extra frame.
            if (antiClick)
            {
                antiClick = false;
                yield return new WaitForEndOfFrame();
            }
        }

        yield break;
    }

    /// <summary>
    /// キホン操作説明動画再生
    /// </summary>
    IEnumerator KihonSousa()
    {
        // Six movies play in order, i from 0 to 5, each picked by index.
        int i = 0;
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

            // Flags are cleared before PlayMovie starts and again after the 200-frame Wait, so
            // input during that wait is not carried over.
            click = isSkipped = forceExit = false;

            // PlayMovie is started, not awaited; the loop below watches isLoading, which PlayMovie
            // clears when it finishes.
            StartCoroutine(PlayMovie());
            yield return StartCoroutine(Wait(200));
            click = isSkipped = forceExit = false;

            // Input while the movie plays turns the message window on and stops waiting for this
            // movie.
            while (isLoading)
            {
                if (IsInputDown() && (moviePlayer.isPlaying))
                {
                    GDebug(SendOption.Any, PostObj.Debug,
                    "maikaiメッセージパネルオン");
                    SwitchMainPanelMessageWindow(true);
                    break;
                }

                yield return new WaitForFixedUpdate();
                InitFaceInfo();
            }

            // After the last two movies, the panel is darkened, the camera flags are reset, and
            // the current scenario command is read again.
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
    /// サイト上にシナリオやアセットがあるかをチェックして置換えてくれるコルーチン
    /// </summary>
    /// <param name="filename">シナリオorアセット名</param>
    IEnumerator LeaveTheCacheCheck(string filename)
    {
        // The entries under CRIWARE/Data/ are listed: on Android by reading the folder's URL
        // through WWW and splitting its text on newlines, elsewhere with Directory.GetFiles.
        String[] allfiles = null;
        string pathExt = "CRIWARE/Data/";
        if (Application.platform == RuntimePlatform.Android)
        {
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
            name = name.Replace(@"\", "/");
            // Backslashes become slashes and the folder prefix is removed, e.g.
            // "…/CRIWARE/Data/abc" becomes "abc".
            name = name.Replace(Path.Combine(Application.streamingAssetsPath, pathExt), "");

            if (name == filename)
            {
                //置換えチェック用
                bool changewaitend = false;
                // isLearve stays true until LeaveTheCache finishes writing.
                isLearve = true;
                AssetBundleCreateRequest bundle = null;
                yield return bundle = AssetBundle.LoadFromFileAsync(file);
                changewaitend = true;
                var ret = bundle.assetBundle.LoadAllAssets();
                // The bundle's second loaded asset (index 1) is read as a TextAsset and its text
                // is passed to LeaveTheCache.
                yield return StartCoroutine(LeaveTheCache(new StringReader((ret[1] as TextAsset).text), name));
                yield return new WaitUntil(() => changewaitend);
                changewaitend = false;
                // Unload(true) also unloads the loaded assets; break stops after the first
                // matching file.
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
            // The file at writepath is overwritten (append false) as UTF-8, one WriteLine per
            // line, so lines end with Environment.NewLine.
            String line;
            while ((line = tr.ReadLine()) != null)
            {
                file.WriteLine(line);
            }
        }

        // The reader is closed here; afterwards isLearve is cleared.
        tr.Close();
        tr = null;

        isLearve = false;

        yield break;
    }
}
