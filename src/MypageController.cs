using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MypageController : MonoBehaviour
{
    [SerializeField] Text textUserId;
    [SerializeField] Text textUserName;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame so changes to the static user fields show without a separate
        // refresh.
        textUserId.text = "User ID : " + WebTest.userId.ToString();
        textUserName.text = "User Name : " + WebTest.userName;
    }

    public void OnClickGachaSceneButton()
    {
        // The scene name must match a scene included in the build.
        SceneManager.LoadSceneAsync("Gacha");
    }
}
