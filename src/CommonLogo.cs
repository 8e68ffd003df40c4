using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Hands the next scene and the skip setting to the Movie scene through static fields, then loads
/// it at once.
/// </summary>
public class CommonLogo : MonoBehaviour {

	/// <summary>
	/// The movie field is not passed on to Movie here.
	/// </summary>
	public string movie;
	public string nextscene;
	public bool canskip = true;
	// Use this for initialization
	void Start () {
		Movie.nextscene = nextscene;
		Movie.canskip = canskip;
		SceneManager.LoadScene("Movie");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
