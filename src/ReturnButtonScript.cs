/*
 * Hands a return scene from one scene to the next through the static retScene. SetReturnScene
 * records the current scene. In the next scene, Start copies the value into tmpRetScene, clears
 * the static, and hides the button when nothing was recorded. ReturnScene then points a CommonUI
 * at the captured scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReturnButtonScript : MonoBehaviour
{
    private string tmpRetScene = string.Empty;
    public static string retScene = string.Empty;

    // Use this for initialization
    void Start()
    {
        if (ReturnButtonScript.retScene == null || ReturnButtonScript.retScene == string.Empty)
        {
            this.gameObject.SetActive(false);
        }

        this.tmpRetScene = ReturnButtonScript.retScene;
        // Clearing the static here lets a recorded scene be taken by one Start only.
        ReturnButtonScript.retScene = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ReturnScene(CommonUI commonUI)
    {
        commonUI.nextscene = this.tmpRetScene;
        ReturnButtonScript.retScene = string.Empty;
    }

    public void SetReturnScene()
    {
        ReturnButtonScript.retScene = SceneManager.GetActiveScene().name;
        this.tmpRetScene = ReturnButtonScript.retScene;
    }
}
