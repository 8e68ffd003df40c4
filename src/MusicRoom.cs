/*
 * Runs a music room. Buttons call SetBGMNo and then PlayBGM to start, restart or pause-toggle a
 * heard track. Each frame, Update polls AudioManager to refresh the play-state icon, handle
 * cancel, page flips and mode cycling, and chain the next track when one ends. Heard status means
 * value 1 in ADVManager.AlreadyRead_BGM; unheard tracks are refused. bgmplayedlist tracks one
 * continuous or random cycle. The flags waiting, playing and pause, together with playstateNo,
 * decide which branch Update takes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicRoom : MonoBehaviour
{
    //カレントのAudioManager
    AudioManager audiomanager;
    //再生状態のファイル名
    string playingfilename = string.Empty;
    //再生状態
    [SerializeField] Image playState;   //画像切り替え
    [SerializeField] Sprite[] playStateIcon;
    [SerializeField] CommonUI commonUI;
    /// <summary>
    /// 0 stopped, 1 playing, 2 paused, as set by PlayStateCheck; changed only on a transition, so
    /// the sprite and commonUI are touched once per change.
    /// </summary>
    int playstateNo;

    //リピートモード
    [SerializeField] Image[] modeIcon;
    [SerializeField] Sprite[] modeIcon_On;
    [SerializeField] Sprite[] modeIcon_Off;

    public string[] bgmlist;
    public string[] titlelist;
    /// <summary>
    /// Per track, true means already played in the current cycle or not heard at all; false means
    /// still due in the cycle.
    /// </summary>
    public bool[] bgmplayedlist;
    public Text PlayingTitle;

    /// <summary>
    /// Zero-based index into bgmlist and titlelist; PlayBGM reads it for the title, so it must
    /// point at the track being started.
    /// </summary>
    int bgmNo = 0;

    int page = 0;
    int prev_page = 0;
    //曲ページ
    public GameObject[] pageObjects;
    public GameObject[] pageButtonObjects;


    //ポーズフラグ
    bool pause = false;
    /// <summary>
    /// Set by PlayBGM until the audio manager reports the track playing with a time above 0; while
    /// set, Update skips the page, mode and auto-advance handling.
    /// </summary>
    bool waiting = false;
    /// <summary>
    /// True once playback has actually started; auto-advance and the end-of-track reset act only
    /// while it is set, so a stop by cancel does not start another track.
    /// </summary>
    bool playing = false;
    //プレイモード
    int playmode = 0;


    void Awake()
    {
        audiomanager = AudioManager.Instance;
        PlayingTitle.text = string.Empty;
        // Heard tracks start as false (still to play) and unheard ones as true, so sequence and
        // random play skip them; the same rebuild happens when a cycle ends, on switching to
        // random mode and in SetBGMNo.
        bgmplayedlist = new bool[bgmlist.Length];
        for(int i = 0; i < bgmlist.Length; i++)
        {
            int already = 0;
            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out already);
            if (already == 1) //すでに聴いている
            {
                bgmplayedlist[i] = false;
            }
            else //聴いていないとき
            {
                bgmplayedlist[i] = true;
            }
        }

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //プレイ状態の画像切り替え
        PlayStateCheck();

        if (waiting)
        {
            // Leaves waiting only when playback has begun; a time of 0 means the track has not
            // started yet.
            if (audiomanager.GetBGMisPlaying())
                if (audiomanager.GetBGMTime() > 0)
                {
                    waiting = false;
                    playing = true;

                }
            // While waiting, cancel is accepted only in the paused state; it then stops the track
            // and clears the title, and the inner check always passes because playstateNo is 2
            // here.
            if (playstateNo == 2)
            {
                if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
                {
                    waiting = false;
                    playing = true;
                    if (playstateNo != 0)
                    {
                        audiomanager.PlaySysSEStart("sysse_cancel");
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;
                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                }
            }
        }
        else
        {

            //リピートモード切り替え
            PlayModeChange();

            if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
            {
                // Cancel does nothing when already stopped; otherwise it unpauses before stopping
                // and clears playing so the end-of-track branches below do not start another
                // track.
                if (playstateNo != 0)
                {
                    audiomanager.PlaySysSEStart("sysse_cancel");
                    pause = false;
                    playing = false;
                    playingfilename = string.Empty;
                    PlayingTitle.text = string.Empty;
                    StartCoroutine(audiomanager.PauseBGM(pause));
                    StartCoroutine(audiomanager.StopBGM());
                }
            }
            if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
            {
                //曲ページ
                prev_page = page;
                page--;
                // Wraps around, e.g. with 3 pages, going left from page 0 lands on 2; pageObjects
                // and pageButtonObjects are indexed together, so they need the same length.
                if (page < 0)
                    page = pageObjects.Length - 1;

                pageObjects[prev_page].SetActive(false);
                pageObjects[page].SetActive(true);

                pageButtonObjects[prev_page].SetActive(false);
                pageButtonObjects[page].SetActive(true);

                audiomanager.PlaySysSEStart("sysse_select");
            }
            else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
            {
                //曲ページ
                prev_page = page;
                page++;
                // Wraps around, e.g. with 3 pages, going right from page 2 lands on 0.
                if (page >= pageObjects.Length)
                    page = 0;

                pageObjects[prev_page].SetActive(false);
                pageObjects[page].SetActive(true);

                pageButtonObjects[prev_page].SetActive(false);
                pageButtonObjects[page].SetActive(true);

                audiomanager.PlaySysSEStart("sysse_select");
            }


            // Continuous play: the branch acts only once the current track has ended by itself,
            // that is, nothing is playing, it is not paused, and playing is still set.
            if (playmode == 1)
            {
                //すべての曲を聴いていたら再生終了
                if (!audiomanager.GetBGMisPlaying() && !pause && playing)
                {
                    int already = 0;
                    bool finished = false;
                    //再生状況の確認
                    for (int i = 0; i < bgmplayedlist.Length; i++)
                    {
                        if (!bgmplayedlist[i])    //まだ再生していない曲があったらループを抜ける
                            break;
                        // The loop reaches its last index only when every entry is true; the cycle
                        // is then finished, so the list is rebuilt for the next cycle and playback
                        // stops.
                        if (i == bgmplayedlist.Length - 1)    //最後まで終わった＝すべての曲を再生し終わったらフラグを立てる
                        {
                            finished = true;
                            //全曲を再生し終わっていたらいったん再生状態をリセットする
                            for (int k = 0; k < bgmlist.Length; k++)
                            {
                                already = 0;
                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(k), out already);
                                if (already == 1) //すでに聴いている
                                {
                                    bgmplayedlist[k] = false;
                                }
                                else //聴いていないとき
                                {
                                    bgmplayedlist[k] = true;
                                }
                            }
                            break;
                        }
                    }
                    if (finished)
                    {
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;
                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                    else
                    {
                        // Next in order with wraparound; the inner loop skips unheard tracks
                        // judged by AlreadyRead_BGM, not by bgmplayedlist, e.g. with 4 tracks,
                        // bgmNo 3 and track 0 unheard, it goes 3 → 0 → 1.
                        bgmNo = bgmNo + 1;
                        if (bgmNo >= bgmlist.Length)
                            bgmNo = 0;
                        already = 0;
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out already);
                        while (already == 0)
                        {
                            bgmNo = bgmNo + 1;
                            if (bgmNo >= bgmlist.Length)
                                bgmNo = 0;

                            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out already);
                        }
                        // Marked before the call; PlayBGM marks it again in modes 1 and 3.
                        bgmplayedlist[bgmNo] = true;
                        PlayBGM(bgmlist[bgmNo]);

                    }
                }

            }
            else if (playmode == 2)
            {
                //1曲リピート
                if (!audiomanager.GetBGMisPlaying())
                {
                }
            }
            else if (playmode == 3)
            {
                //すでに全ての曲を聴いたときは聴いてない曲の中でランダム再生
                if (!audiomanager.GetBGMisPlaying() && !pause && playing)
                {
                    int already = 0;
                    bool finished = false;
                    // Random play uses the same end-of-cycle check and rebuild as continuous play.
                    for (int i = 0; i < bgmplayedlist.Length; i++)
                    {
                        if (!bgmplayedlist[i])    //まだ再生していない曲があったらループを抜ける
                            break;
                        if (i == bgmplayedlist.Length - 1)    //最後まで終わった＝すべての曲を再生し終わったらフラグを立てる
                        {
                            finished = true;
                            //全曲を再生し終わっていたらいったん再生状態をリセットする
                            for (int k = 0; k < bgmlist.Length; k++)
                            {
                                already = 0;
                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(k), out already);
                                if (already == 1) //すでに聴いている
                                {
                                    bgmplayedlist[k] = false;
                                }
                                else //聴いていないとき
                                {
                                    bgmplayedlist[k] = true;
                                }
                            }
                            break;
                        }
                    }
                    if (finished)
                    {
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;
                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                    else
                    {
                        // Draws until it lands on a track still due; unheard tracks are true and
                        // so are never drawn, which lets the heard check below pass at once.
                        bgmNo = Random.Range(0, bgmlist.Length);
                        while (bgmplayedlist[bgmNo])
                        {
                            bgmNo = Random.Range(0, bgmlist.Length);
                        }
                        already = 0;
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out already);
                        while (already == 0)
                        {
                            while (bgmplayedlist[bgmNo])
                            {
                                bgmNo = Random.Range(0, bgmlist.Length);
                            }
                            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out already);
                        }
                        bgmplayedlist[bgmNo] = true;
                        PlayBGM(bgmlist[bgmNo]);
                    }
                }

            }
            else
            {
                if (!audiomanager.GetBGMisPlaying())
                {
                    playmode = 0;
                }
            }

            // Single play: when the track ends by itself, the state is cleared and the track
            // stopped so the icon returns to stopped.
            if (!audiomanager.GetBGMisPlaying() && playing && playmode == 0)
            {
                pause = false;
                playing = false;
                playingfilename = string.Empty;
                PlayingTitle.text = string.Empty;

                StartCoroutine(audiomanager.PauseBGM(pause));
                StartCoroutine(audiomanager.StopBGM());
            }
        }
    }

    /// <summary>
    /// Unheard files are refused with an error sound. A different file restarts from the top, with
    /// the title taken from bgmNo, so callers set bgmNo first. The same file toggles pause. waiting
    /// is set in both cases, so Update holds off until playback is reported.
    /// </summary>
    public void PlayBGM(string filename)
    {
        int already = 0;
        // Keys are looked up in uppercase, the same form that GetBGMFileName returns.
        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out already);
        if (already != 1)
        {
            audiomanager.PlaySysSEStart("sysse_error");
            return;
        }
        waiting = true;
        // プレイしていない/違う曲なら頭からプレイ
        if (playingfilename != filename)
        {
            pause = false;
            playingfilename = filename;
            StartCoroutine(audiomanager.StopBGM());
            if (playmode == 2)
            {
                //1曲リピートの場合
                PlayingTitle.text = titlelist[bgmNo];
                // Repeat-one passes true as the last argument where the other modes pass false;
                // looping is also set through SetBGMLooping in PlayModeChange.
                StartCoroutine(audiomanager.PlayBGM(filename, false, true, true));
            }
            else
            {
                if (playmode == 3 || playmode == 1)
                {
                    bgmplayedlist[bgmNo] = true;
                }
                PlayingTitle.text = titlelist[bgmNo];
                StartCoroutine(audiomanager.PlayBGM(filename, false, true, false));
            }
        }
        // プレイ中の曲ならpauseする
        else
        {
            pause = !pause;
            StartCoroutine(audiomanager.PauseBGM(pause));
        }
    }

    /// <summary>
    /// Starts the audio manager's stop only when it reports that nothing is playing.
    /// </summary>
    public void StopBGM()
    {
        if (!audiomanager.GetBGMisPlaying())
        {
            StartCoroutine(audiomanager.StopBGM());
        }
    }

    /// <summary>
    /// Cycles playmode 0 single, 1 continuous, 2 repeat one, 3 random, then back to 0. Each case
    /// lights the new mode's icon and darkens the previous one, so case 0 darkens icon 3.
    /// </summary>
    public void PlayModeChange()
    {
        //リピートモードの切り替え
        if (Input.GetButtonDown("Square") || Input.GetKeyDown(KeyCode.E))
        {
            audiomanager.PlaySysSEStart("sysse_ok");
            playmode = playmode + 1;
            if (playmode > 3)
            {
                playmode = 0;
            }
            switch (playmode)
            {
                case 0:
                    //1曲再生
                    modeIcon[0].sprite = modeIcon_On[0];
                    modeIcon[3].sprite = modeIcon_Off[3];
                    audiomanager.SetBGMLooping(false);
                    break;
                case 1:
                    //連続再生
                    //すでに全ての曲を聴いた状態から切り替えた場合は流しているところだけ消しておく
                    modeIcon[1].sprite = modeIcon_On[1];
                    modeIcon[0].sprite = modeIcon_Off[0];
                    // Marks the current track as played so continuous play does not return to it
                    // before the cycle ends.
                    bgmplayedlist[bgmNo] = true;
                    audiomanager.SetBGMLooping(false);
                    break;
                case 2:
                    //1曲リピート
                    modeIcon[2].sprite = modeIcon_On[2];
                    modeIcon[1].sprite = modeIcon_Off[1];
                    audiomanager.SetBGMLooping(true);
                    break;
                case 3:
                    //ランダム再生
                    modeIcon[3].sprite = modeIcon_On[3];
                    modeIcon[2].sprite = modeIcon_Off[2];
                    // Random mode starts a fresh cycle, with the current track already counted as
                    // played.
                    for (int i = 0; i < bgmlist.Length; i++)
                    {
                        int already = 0;
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out already);
                        if (already == 1) //すでに聴いている
                        {
                            bgmplayedlist[i] = false;
                        }
                        else //聴いていないとき
                        {
                            bgmplayedlist[i] = true;
                        }
                    }
                    bgmplayedlist[bgmNo] = true;
                    audiomanager.SetBGMLooping(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Checks in priority order: paused, then playing, then stopped. The stopped state also needs a
    /// time of 0 and no pending start. commonUI is disabled while playing or paused and enabled
    /// again on stop.
    /// </summary>
    public void PlayStateCheck()
    {
        if (pause && audiomanager.GetBGMTime() != 0 && playstateNo != 2)
        {
            playstateNo = 2;
            playState.sprite = playStateIcon[2];
            commonUI.enabled = false;
        }
        else if (audiomanager.GetBGMisPlaying() && playstateNo != 1)
        {
            playstateNo = 1;
            playState.sprite = playStateIcon[1];
            commonUI.enabled = false;
        }
        else if (!audiomanager.GetBGMisPlaying() && audiomanager.GetBGMTime() == 0 && !waiting && playstateNo != 0)
        {
            playstateNo = 0;
            playState.sprite = playStateIcon[0];
            commonUI.enabled = true;
        }
    }

    /// <summary>
    /// Ignores tracks not yet heard; choosing a different track rebuilds the cycle list, while
    /// reselecting the current one keeps it, and either way the title follows the choice.
    /// </summary>
    public void SetBGMNo(int no)
    {
        //ボタン開けていなかったらはじく
        int could;
        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(no), out could);
        if (could != 1)
        {
            return;
        }

        if (bgmNo != no)
        {
            for (int i = 0; i < bgmlist.Length; i++)
            {
                int already = 0;
                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out already);
                if (already == 1) //すでに聴いている
                {
                    bgmplayedlist[i] = false;
                }
                else //聴いていないとき
                {
                    bgmplayedlist[i] = true;
                }
            }
        }
        bgmNo = no;
        PlayingTitle.text = titlelist[bgmNo];
    }


    //01～のintのbgmを引数で取って、ファイル名に変換して返すためのメソッド
    private string GetBGMFileName(int no)
    {
        // Turns a zero-based index into an uppercased one-based name: 0 gives "BGM_01" and 11
        // gives "BGM_12"; from 99 on the number has three digits, as in "BGM_100".
        no = no + 1;
        string bgmName = string.Empty + no;
        string result = "bgm_" + bgmName.PadLeft(2, '0');
        return result.ToUpper();
    }

    private void CheckTrophy()
    {
        bool tmp = true;
        int already;
        foreach (string b in bgmlist)
        {
            ADVManager.AlreadyRead_BGM.TryGetValue(b.ToUpper(), out already);
            if (already != 1)
            {
                tmp = false;
                break;
            }
        }
        if (tmp)
        {
        }
    }
}
