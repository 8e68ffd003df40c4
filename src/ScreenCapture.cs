/*
 * Saves one PNG of the full screen to Filename shortly after the component wakes. Update calls
 * OnPostRender each frame, which starts Take once 0.2 seconds have passed. Take waits for the end
 * of the frame, reads the screen into a texture and writes the file. It then invokes ResultHandler
 * and destroys the component.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenCapture : MonoBehaviour {

    /// <summary>
    /// File.WriteAllBytes resolves a relative name against the working directory and overwrites any
    /// existing file.
    /// </summary>
    public string Filename = "a.png";

    // 起動してから写真を撮るまでの時間
    private float awake_time;
    private const float wakeUpTime = 0.2f;

    private bool saved_screen_capture;

    public System.Action ResultHandler;

    void Awake() {
        awake_time = Time.time;
        saved_screen_capture = false;
    }


	void Update () {
        OnPostRender();
    }

    void OnPostRender()
    {
        if (Time.time - awake_time > wakeUpTime && !saved_screen_capture)
        {
            StartCoroutine(this.Take());
        }
    }

	protected IEnumerator Take () {
        Debug.Log("CAP");
        var size = new Vector2(Screen.width, Screen.height);
        var tex = new Texture2D((int)size.x, (int)size.y, TextureFormat.ARGB32, false);
		yield return new WaitForEndOfFrame ();
		tex.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		tex.Apply ();

		var jpg = tex.EncodeToPNG ();
		Destroy(tex);

		File.WriteAllBytes(Filename, jpg);

        saved_screen_capture = true;
        // The caller is told once the file is saved.
        if(this.ResultHandler != null)
        {
            this.ResultHandler();
        }
        Destroy(this);
    }
}
