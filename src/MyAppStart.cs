/**
* 自動初期化
* description:アプリケーション起動時に呼ばれます。
*　　　　　　　　このクラスで自動初期化を行います。
*/

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Welletec.Singleton;

public class MyAppStart : MonoBehaviour
{
    /// <summary>
    /// Init replaces this default with the stored user token.
    /// </summary>
    public static string uniqueUserId = "demoUserUnity";
    public static string appKey = "APP_KEY_PLACEHOLDER";
    private AudioManager audiomanager;
    private TapEffect tapEffect;
    // Use this for initialization
    void Start ()
    {
        // 起動シーン（StartUp）: 各シーンが前提とする共有状態を整えてから最初のシーンへ
        NBPTMainSystem.apiURL = Setting.apiURL;
        // Falls back to an empty string when no token has been saved yet.
        NBPTMainSystem.userToken = PlayerPrefs.GetString(PlayerPrefsKey.userToken, string.Empty);
        NBPTMainSystem.eventSystemObj = EventSystem.current.gameObject;
        NBPTMainSystem.isTopToMyPageFirst = true;   // 起動後最初のホーム画面で全データを同期する
        // Keeps the startup EventSystem across scene loads so other scripts can toggle UI input
        // through NBPTMainSystem.eventSystemObj.
        DontDestroyOnLoad(NBPTMainSystem.eventSystemObj);
        SystemTextManager.InitSystemText();
        Config.LoadConfig();
        // Reading Instance creates these singletons now, before the first scene needs them.
        audiomanager = AudioManager.Instance;
        tapEffect = TapEffect.Instance;
        WebPreViewScript.LoadConfigFile();
        // Runs last, so the next scene sees all the shared state set above.
        SceneManager.LoadScene("LanguageSelect");
    }


    /// <summary>
    /// 初期化アプリケーション
    /// </summary>
    public static void Init()
    {
        // Depends on Start having already read userToken from PlayerPrefs.
        uniqueUserId = NBPTMainSystem.userToken;
        //デバグ出力用
        Debug.Log("MyAppStart Start called");
        Welletec8ADS.Instance.ReadyVideoAdReady();     //動画広告をロード        
    }


    // Update is called once per frame
    void Update ()
    {

    }
    /// <summary>
    /// アプリケーションが一時停止したときに呼ばれます。
    /// </summary>
    void OnApplicationPause (bool isPaused)
    {
        Debug.Log ("OnApplicationPause = " + isPaused);
    }

}
