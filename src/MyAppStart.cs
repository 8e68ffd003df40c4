/**
* 自動初期化
* description:アプリケーション起動時に呼ばれます。
*　　　　　　　　このクラスで自動初期化を行います。
*/

using UnityEngine;
using Welletec.Singleton;

public class MyAppStart : MonoBehaviour
{
    public static string uniqueUserId = "demoUserUnity";
    public static string appKey = "APP_KEY_PLACEHOLDER";
    // Use this for initialization
    void Start ()
    {
    }


    /// <summary>
    /// 初期化アプリケーション
    /// </summary>
    public static void Init()
    {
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
