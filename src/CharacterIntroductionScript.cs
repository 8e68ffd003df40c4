/*
 * Runs a character introduction screen. It reopens the tab the player left from, confirms a route
 * choice through a yes/no dialog, and starts a side story by posting to the server and then
 * loading the Main scene. The static retTab1No carries the tab across that round trip.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Concurrent;

public class CharacterIntroductionScript : MonoBehaviour
{

	// タブコントロール
	public TabManager TAB1;
	/// <summary>
	/// This field is static, so it survives scene loads. It is set just before leaving for a side
	/// story.
	/// </summary>
	public static int retTab1No = 0;

	public ChangeSceneAsync changeSceneAsync;

	private void Awake()
	{
		// The value is applied once and then reset to 0, so any other entry opens on the first
		// tab.
		TAB1.ChangeTab(retTab1No);
		retTab1No = 0;
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{

	}

	/// <summary>
	/// 詳細画面 - ストーリー開始処理
	/// </summary>
	public void StoryStart(int id)
	{
		StartCoroutine(StoryStartCoroutine(id));
	}

	public IEnumerator StoryStartCoroutine(int id)
	{
		string message = NBPTMainSystem.characterGet.characters[id].lastName + " " + NBPTMainSystem.characterGet.characters[id].firstName +  "確定嗎？";
		message += "\n※如果有已在行進中的劇情，就算變更路線，信賴度和點數也不會清零";
		string title = "選擇路線";
		yield return FileManager.myDialog.ShowDialogYESNO(message, title, MyDialog.POPSIZE.SS, 24, 1f, 36, 1f);

		// Only a YES stores the choice, both in the static field and in PlayerPrefs, so it lasts
		// across launches.
		if(FileManager.myDialog.GetReturnYESNO()){
			NBPTMainSystem.selectCharaNumber = id;
			PlayerPrefs.SetInt("nbpt_select_chara_number", id);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// 短編シナリオを読むボタン押下
	/// </summary>
	public void ReadArasuzi(string id)
	{
		StartCoroutine(SideStoryScenarioStart(id));
	}

	/// <summary>
	/// 短編シナリオ読む
	/// </summary>
	private IEnumerator SideStoryScenarioStart(string id)
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);
		WWWForm form = new WWWForm();
		form.AddField("sideStoryID", id);
		form.AddField("lang", Config.GetLanguage().Split('_')[1]);
		yield return StartCoroutine(MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form, false, null, null));

		if(MyWebRequest.getResponseCode() == 0)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}
	
		NBPTMainSystem.isSideStoryPlay = true;
		retTab1No = TAB1.tabNo;
		changeSceneAsync.LoadSceneAsync("Main");
		ADVManager.returnScene = "CharacterIntroduction";
	}

	public void PlayVoice(string file)
	{
		AudioManager.Instance.PlayVoiceStart(file, string.Empty, 0);
	}
}
