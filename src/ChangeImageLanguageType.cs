/*
 * Loads the current-language variant of baseFileName into the attached Image, preferring an
 * encrypted copy and falling back to the plain file. Each instance adds itself to the static count
 * while loading and removes itself when done or destroyed. isProcessing marks that a load is still
 * running, and CanvasGroupAutoLoadSceneAlpha waits for it to be false before showing its UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;

public class ChangeImageLanguageType : MonoBehaviour {
	FileManager filemanager;
	public static bool isProcessing = false;
	public static int count = 0;
	Image image;
	[SerializeField]
	string baseFileName = string.Empty;
	/// <summary>
	/// Lets OnDestroy decrement count only for a load this instance started and has not finished.
	/// </summary>
	bool isLoading = false;

	void Awake(){
		// The shared count is reset in Awake, before any Start, only while no loader is running,
		// so the counter starts at zero for the scene.
		if (!isProcessing) {
			count = 0;
		}
    	filemanager = FileManager.Instance;
		image = GetComponent<Image> ();
	}

	void Start () {
		StartCoroutine (ProcessCoroutine());
	}

	/// <summary>
	/// Destroying the object stops its coroutines, so the decrement in ProcessCoroutine never runs;
	/// it is done here instead, and isProcessing is cleared if this was the last loader.
	/// </summary>
	void OnDestroy(){
		if (isLoading) {
			isLoading = false;
			count--;
			if (count == 0) {
				isProcessing = false;
			}
		}
	}

	void Process(){
		isProcessing = true;
		Debug.Log (Path.GetFileNameWithoutExtension (baseFileName) + Config.GetLanguage () + Path.GetExtension (baseFileName));
		var uri = UnityWebRequestTexture.GetTexture(FileManager.URI +
													filemanager.FilePath (
													Path.GetFileNameWithoutExtension (baseFileName) + Config.GetLanguage () + Path.GetExtension (baseFileName)
												), true);
		uri.Send ();
		while(uri.downloadProgress < 1){
			Debug.Log (uri.downloadProgress);
		}
		Debug.Log (uri.downloadProgress);
		image.sprite = SpriteFromTexture2D (DownloadHandlerTexture.GetContent (uri));
		image.SetNativeSize();
		isProcessing = false;
	}

	IEnumerator ProcessCoroutine(){
		count++;
		isLoading = true;
		// Example: baseFileName "title.png" with language "en" gives "titleen.png", which is then
		// passed through EncryptionString to name the encrypted copy.
		string tmpfilename = Encrypt_Decrypt.EncryptionString (
								Path.GetFileNameWithoutExtension(baseFileName) 
								+ Config.GetLanguage () 
								+ Path.GetExtension (baseFileName)
							);
		
		bool isEncrypt = false;

		if (filemanager.FileExists(tmpfilename)) {
			// 暗号化ファイルが存在する場合
			isEncrypt = true;
		} else {
			tmpfilename = Path.GetFileNameWithoutExtension (baseFileName)
							+ Config.GetLanguage () + Path.GetExtension (baseFileName);
		}

		if (filemanager.FileExists (tmpfilename)) {
			// ファイルが存在する場合
			isProcessing = true;
			var uri = UnityWebRequestTexture.GetTexture(FileManager.URI + filemanager.FilePath (tmpfilename), true);

			// Sets isProcessing every frame during the download, so another instance finishing and
			// clearing the flag cannot leave it false while this one still loads.
			var processcheck = ProcessingCheck ();
			StartCoroutine (processcheck);

			yield return uri.Send ();

			if (isEncrypt) {
				byte[] data = Encrypt_Decrypt.Decryption (uri.downloadHandler.data);
				image.sprite =  GetTexture2DorSprite.SpriteFromBinary (data);
			} else {
				image.sprite = SpriteFromTexture2D (DownloadHandlerTexture.GetContent (uri));
			}
			image.SetNativeSize();

			StopCoroutine (processcheck);
			isLoading = false;
			count--;
			if (count == 0) {
				isProcessing = false; 
			}
			yield break;
		}else{
			// ファイルが存在しない場合
			isLoading = false;
			count--;
			yield break;
		}
	}

	IEnumerator ProcessingCheck(){
		while (true) {
			isProcessing = true; 
			yield return null;
		}
	}
    
    /// <summary>
    /// Returns null for a missing texture; otherwise the sprite covers the whole texture with its
    /// pivot at the bottom-left corner.
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture){
        Sprite sprite = null;
        if (texture) {
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sprite;
    }
}
