/**
 * インタースティシャル広告ビデオ機能
 * description:インタースティシャル広告クラス
 *　　　　　　　　このクラスでインタースティシャル広告ビデオを表示する。
 */
using UnityEngine;
using Welletec.Singleton;

public class ShowInterstitialScript : MonoBehaviour
{
    /// <summary>
    /// Created on first access to Instance, not from a scene object.
    /// </summary>
    private static ShowInterstitialScript mInstance;    //シングルトンインスタンス生成用
    /// <summary>
    /// Set elsewhere to request an ad; Update clears it and shows the ad only in the Story or
    /// StorySelectEnd scene.
    /// </summary>
    public bool isShowInterstitial;

    //シングルトンデータ生成用
    public static ShowInterstitialScript Instance
    {
        get
        {
            // The first access builds a GameObject with this component and keeps it across scene
            // loads; later calls return the same instance.
            if (mInstance == null)
            {
                GameObject g = new GameObject();
                g.name = "ShowInterstitialScript";
                mInstance = g.AddComponent<ShowInterstitialScript>() as ShowInterstitialScript;
                DontDestroyOnLoad(g);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
    }

    // Update is called once per frame
    void Update()
    {
        var s = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        if (s.name == "Story" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StorySelectEnd")
        {
            if( isShowInterstitial == true )
            {
                // Cleared before the call, so each request shows one ad only.
                isShowInterstitial = false;
                showInterstitial();
            }
        }
    }

    public void LoadInterstitial()
    {
        return;
    }

    public void showInterstitial()
    {
        return;
    }
}
