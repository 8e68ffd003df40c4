using UnityEngine;
using UnityEngine.SceneManagement;

public class Testtest : MonoBehaviour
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
    /// Loads the scene named Main in single mode, replacing the loaded scenes.
    /// </summary>
    public void testaaaaaaaaaa()
    {
        SceneManager.LoadScene("Main");
    }
}
