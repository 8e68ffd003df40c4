using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneChangeTab : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Loads the named scene in place of the current one, for use from tab buttons.
    /// </summary>
    public void ChangeScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
