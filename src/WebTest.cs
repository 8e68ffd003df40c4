/*
 * Holds the shared session state (the user id and name, and the JsonRequestController in jrc) on
 * one persistent object. The first time the active scene is the one named WebTest, it loads the
 * Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WebTest : MonoBehaviour
{
    bool isStarted;
    //ユーザーIDを格納すつ変数
    public static int userId;
    public static string userName = "";

    private static WebTest mInstance;

    public static JsonRequestController jrc;
    

    public static WebTest Instance
    {
        get
        {
            // Created lazily with both components on one object, so jrc is ready as soon as
            // Instance is read.
            if (mInstance == null)
            {
                // WebTest のゲームオブジェクトを作成
                var obj = new GameObject();
                obj.name = "WebTest";

                // インスタンス生成
                mInstance = obj.AddComponent<WebTest>();
                jrc = obj.AddComponent<JsonRequestController>();

                // シーン遷移してもオブジェクトを破棄しないように
                DontDestroyOnLoad(obj);
            }

            Assert.NonNull(mInstance);
            return mInstance;        
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if(mInstance == null)
        {
            mInstance = this.GetComponent<WebTest>();
            DontDestroyOnLoad(this);
        }
        // When this component is placed in a scene instead, the JsonRequestController must sit on
        // the same object or jrc ends up null.
        jrc = GetComponent<JsonRequestController>();
    }

    // Update is called once per frame
    void Update()
    {
        if(isStarted == false)
        {
            if (SceneManager.GetActiveScene().name == "WebTest")
            {
                SceneManager.LoadSceneAsync("Title");
                isStarted = true;
            }
        }
    }
}
