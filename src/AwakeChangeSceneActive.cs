/*
 * In Start, makes the scene called name, found by name among the loaded scenes, the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AwakeChangeSceneActive : MonoBehaviour
{
    public string name;
	void Start()
	{
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
	}
}
