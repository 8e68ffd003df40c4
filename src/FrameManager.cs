/*
 * Keeps one persistent object that, after each scene load other than the "Room" scene, turns on
 * vsync and asks for 60 frames per second, leaving Room to set these itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>FPS管理クラス</summary>
public class FrameManager : MonoBehaviour
{

	//static変数
	private static FrameManager mInstance;

	/// <summary> インスタンス取得プロパティ</summary>
	public static FrameManager Instance{
		// Created on first access and kept across scene changes, so the sceneLoaded hook added in
		// Start stays registered.
		get {
			if (mInstance == null) {
				var obj = new GameObject ();
				obj.name = "FrameManager";
				mInstance = obj.AddComponent<FrameManager>();
				DontDestroyOnLoad (obj);
			}
			Assert.NonNull (mInstance);
			return mInstance;
		}
	}

	/// <summary>各シーンのロード完了時に実行するコールバック</summary>
	/// <param name="scene">ロードしたシーン</param>
	/// <param name="sceneMode">ロードモード</param>
	private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
	{
		if (SceneManager.GetActiveScene ().name != "Room") {	//擬似置換含むシーンはそちらでやる
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;
		}
	}

	void Start ()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void Update ()
	{
	}
}
