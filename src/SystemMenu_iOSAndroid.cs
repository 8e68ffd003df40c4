using UnityEngine;

#if UNITY_ANDROID||UNITY_IPHONE	



using Amazon;
using Amazon.Runtime;
using Amazon.Util;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Util;
using Amazon.S3.Model;
#endif
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SystemMenu_iOSAndroid : MonoBehaviour
{
	[SerializeField] private GameObject SystemMenu;
	[SerializeField] private GameObject TextBOX_ON;
	[SerializeField] private GameObject TextBOX_OFF;
	// Use this for initialization
	void Start ()
	{
    
	}
		
	// Update is called once per frame
	void Update ()
	{
		if (TextBOX_ON == null || TextBOX_OFF == null) {
			return;
		}
			
		if (MessageWindow.show && TextBOX_ON.activeSelf) {
			TextBOX_OFF.SetActive (true);
			TextBOX_ON.SetActive (false);
		} else if (!MessageWindow.show && TextBOX_OFF.activeSelf) {
			TextBOX_OFF.SetActive (false);
			TextBOX_ON.SetActive (true);
		}
	}

	public void OpenSystemMenu(){
		this.SystemMenu.SetActive (!this.SystemMenu.activeSelf);
	}
}
