/*
 * Keeps one persistent component that checks the device clock against server time and, on a
 * mismatch, shows a dialog and moves to another scene; it also ticks an asset bundle unload timer
 * every frame. Instance creates the object lazily and keeps it alive across scene loads.
 * OnApplicationPause clears isCheckOK on pause and, on resume, calls TimeCheck, which starts
 * TimeCheckCoroutine. The static isProcessing flag is set before the server request and cleared
 * after a passed check or after the dialog in each mismatch branch.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; null until the first access creates it.
    /// </summary>
    private static ApplicationManager mInstance;

    /// <summary>
    /// Becomes true only when a check passes; it is cleared on every pause and resume, so it reads
    /// false while a resumed check is pending.
    /// </summary>
    public static bool isCheckOK;

    /// <summary>
    /// Makes a check started while another runs end at once, without a second request.
    /// </summary>
    public static bool isProcessing;

    /// <summary>
    /// True only while the restart dialog for the startup scene group is shown.
    /// </summary>
    public bool isStop;

    /// <summary> 時間チェック処理のコルーチン </summary>
    public IEnumerator timeCheckCoroutine;

    /// <summary>
    /// インスタンス取得
    /// </summary>
    public static ApplicationManager Instance
    {
        get
        {
            // Without DontDestroyOnLoad the object would be destroyed by the next
            // SceneManager.LoadScene, and the following access would create a new one.
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "ApplicationManager";
                mInstance = obj.AddComponent<ApplicationManager>();

                // シーンを跨いで破棄しない
                DontDestroyOnLoad(obj);
            }

            Assert.NonNull(mInstance);

            return mInstance;
        }
    }

    /// <summary>
    /// Runs once per frame, so unloadTime counts frames; once it reaches 60, each frame asks
    /// CheckUnloadAssetBundle and unloads only if it returns true.
    /// </summary>
    private void Update()
    {
        //ファイルメモリ開放管理
        MyAssetBundleManager.unloadTime += 1;
        if (MyAssetBundleManager.unloadTime >= 60)
        {
            if (MyAssetBundleManager.CheckUnloadAssetBundle())
            {
                MyAssetBundleManager.UnLoadAssetBundle();
            }
        }
    }

    /// <summary>
    /// アプリケーションが一時停止状態になったか
    /// </summary>
    /// <param name="pauseStatus">true（アプリ移動時等）、false（アプリ復帰時）</param>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("pauseStatus : " + pauseStatus);
        if (pauseStatus)
        { ///アプリ移動時の処理
            isCheckOK = false; //時間設定チェックフラグをfalse
        }
        else
        {      ///アプリ復帰時の処理
            string sceneName = SceneManager.GetActiveScene().name;
            isCheckOK = false; //時間設定チェックフラグをfalse
            // Every resume starts a fresh server check.
            TimeCheck();
        }
    }

    /// <summary>
    /// 時間規制チェック
    /// </summary>
    public void TimeCheck()
    {
        timeCheckCoroutine = TimeCheckCoroutine();
        StartCoroutine(timeCheckCoroutine);
    }

    /// <summary>
    /// 時間チェックコルーチン
    /// </summary>
    /// <returns>コルーチン作業</returns>
    public IEnumerator TimeCheckCoroutine()
    {
        string sceneName;
        // An overlapping call leaves isCheckOK untouched.
        if (isProcessing) { yield break; }
        isProcessing = true;
        // The server time is read afterwards from NBPTMainSystem.timeGet, not from this
        // enumerator.
        IEnumerator coroutine = MyWebRequest.Post("time/get", MyWebRequest.ErrorDialogType.NONE_RETRY, null, false);
        //サーバーから時刻取得
        yield return coroutine;
        //時刻取得正常時
        int year = int.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[0].Split('-')[0]);
        int month = int.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[0].Split('-')[1]);
        int date = int.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[0].Split('-')[2]);
        int hour = int.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[1].Split(':')[0]);
        int minute = int.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[1].Split(':')[1]);
        int second = (int)float.Parse(NBPTMainSystem.timeGet.time.date.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);
        DateTime serverTime = new DateTime(year, month, date, hour, minute, second);
        // The device time is converted to UTC; the parsed server time has no zone, and the
        // subtraction compares the raw fields.
        DateTime deviceTime = DateTimeOffset.Now.UtcDateTime;
        TimeSpan spanTime = deviceTime - serverTime;
        // Only a positive difference fails: a device 12 minutes ahead gives 12 and fails, one 12
        // minutes behind gives -12 and passes.
        if (spanTime.TotalMinutes > 10)
        { //時刻差10分以上の時は再設定させる
            sceneName = SceneManager.GetActiveScene().name;
            switch (sceneName)
            {
                // Startup scenes show the restart message, then open the support mailer and load
                // DownloadAssets.
                case "ScriptWorkTitle":
                case "Loading":
                case "DownloadAssets":
                case "StartUp":
                case "Top":
                    isStop = true;
                    //アラート表示
                    yield return StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect( SystemTextManager.systemTextJson.etc.timeSettingErrorPleaseRestartTheApplication)));
                    yield return null;
                    isProcessing = false;
                    // isProcessing is cleared and input re-enabled before the scene load so a
                    // later check can run.
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    //OK時ダウンロードシーンまで戻す
                    isStop = false;
                    MailerRequest.OpenMailer ();
                    SceneManager.LoadScene("DownloadAssets");
                    break;
                case "LanguageSelect":
                    //アラート表示
                    yield return StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect( SystemTextManager.systemTextJson.etc.timeSettingErrorPleaseRestartTheApplication)));
                    yield return null;
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    //OK時初回か否かで画面遷移
                    if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0)
                    {
                        MailerRequest.OpenMailer ();
                        SceneManager.LoadScene("LanguageSelect");
                    }
                    else
                        SceneManager.LoadScene("Top");
                    break;
                // Every other scene gets a different message and returns to Top without the
                // mailer.
                default:         //その他はTop画面まで戻す
                    //アラート表示
                    yield return StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect( SystemTextManager.systemTextJson.etc.timeIsOutOfOrder)));
                    yield return null;

                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    //OK時Top画面まで戻す
                    SceneManager.LoadScene("Top");
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    break;
            }
            // Leaving here keeps isCheckOK false after a mismatch.
            yield break;
        }
        isCheckOK = true;
        isProcessing = false;
    }
}
