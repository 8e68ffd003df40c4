using UnityEngine;
using UnityEngine.UI;

public class WebPage : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{

	}

	public void StartWebView()
	{
		// Opens in the platform's external browser; the app keeps running.
		Application.OpenURL("http://support.example/inquiry/");
	}
}
