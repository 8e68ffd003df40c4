/*
 * Runs the data-transfer screen, where the player sets a password that is posted to the server and
 * then shown beside a transfer code kept in PlayerPrefs. Whether a password is already cached
 * locally decides which entry button appears: one to create a password, or one to confirm it and
 * view the code again. Creation checks both inputs, posts the password, and on success caches it
 * under nbpt_transfer_password. Confirmation only compares the input with that cached value.
 * Dialogs are awaited as coroutines, with the related canvas hidden or input blocked while they
 * run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;

public class DataTransferManager : MonoBehaviour
{
	/// <summary>
	/// SetText indexes this array from 0 through 7, so at least eight labels must be assigned.
	/// </summary>
	public Text[] transferTexts;
	public Button CreateCodeButton;
	public Button ConfirmCodeButton;
	public GameObject ConfirmCodeCanvas;
	public InputField ConfirmCodeInputField;
	public GameObject CreateCodeCanvas;
	public InputField CreateCodeInputField;
	public InputField CreateCodeInputFieldRetype;
	public GameObject CreatedCodeCanvas;
	public Text CreatedCodeText;
	public Text CreatedCodePassWord;

	void Awake()
	{
		// Labels and the choice between the create and confirm buttons are set before the first
		// frame, from localized text and the stored password.
		SetText();
		ChecktransferCode();
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	
	}

    // 各経路の文言変更
    private void SetText()
    {
		transferTexts[0].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.letsCreateTheNecessaryCodeForDateTakeover);
		transferTexts[1].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.ifYouTakeoverBetweenDifferentOSs);
		transferTexts[1].text += "\n"+SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenTrasrferOfTheAbovePattern);
		transferTexts[1].text += "\n"+SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.afterDownloadingTheGameOnTheDestinationTerminal);
		
		transferTexts[2].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.enterThePassword);
		transferTexts[3].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.passwordSetAtCodeCreation);
		transferTexts[3].text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingHalfWidthEnglishNumbersAndLetters);
		transferTexts[4].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputPassword);
		transferTexts[4].text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.afterInputTheCodeIsCreatedAutomatically);
		transferTexts[5].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.retypePassword);
		transferTexts[6].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingHalfWidthEnglishNumbersAndLetters);
		
		transferTexts[7].text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseSaveCarefullyWithScreenshotsAndMemosEtc);

    }

	// 引き継ぎコード作成画面へ
    public void ShowCreateCodeCanvas()
    {
	
		CreateCodeInputField.text = string.Empty;
		CreateCodeInputFieldRetype.text = string.Empty;
    	CreateCodeCanvas.SetActive(true);
    }
	
	// コード作成確定
    public void DecideCreateCode()
    {
        StartCoroutine(DecideCreateCodeCoroutine());
    }

	private IEnumerator DecideCreateCodeCoroutine()
	{
		// Input stays blocked for the whole check and request, and every exit path below turns it
		// back on.
		NBPTMainSystem.eventSystemObj.SetActive(false);
    	// Mismatch is tested before length, so two different short entries get the mismatch
    	// message.
    	if(CreateCodeInputField.text != CreateCodeInputFieldRetype.text)
    	{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseEnterTheSamePasswordInTheTwoFields));
			yield break;
		}
		else if(CreateCodeInputField.text.Length < 8 || CreateCodeInputField.text.Length > 12){
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingMoreThan8CharactersButLessThan12));
			yield break;
		}
		else
		{
			var form = new WWWForm();
			form.AddField("password", CreateCodeInputField.text);
			// Sends the segment after the first underscore of the configured language string.
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			yield return StartCoroutine(MyWebRequest.Post("transfer/password/save", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null));

			// A response code of 0 is treated as a failed request: nothing is cached and the
			// create canvas stays open.
			if(MyWebRequest.getResponseCode() == 0)
			{
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			else{
				// This local copy is what later confirmations compare against, and what makes
				// ChecktransferCode show the confirm button.
				PlayerPrefs.SetString("nbpt_transfer_password", CreateCodeInputField.text);
				PlayerPrefs.Save();
				
				// Shows whatever transfer code PlayerPrefs holds, or empty text when none is
				// stored.
				CreatedCodeText.text = PlayerPrefs.GetString("nbpt_transfer_code", string.Empty);
				CreatedCodePassWord.text = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
				CreateCodeCanvas.SetActive(false);
				CreatedCodeCanvas.SetActive(true);
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			
			
		}
	}
	
	// コード入力へ
	public void ShowConfirmCodeCanvas()
    {
		ConfirmCodeInputField.text = string.Empty;
		ConfirmCodeCanvas.SetActive(true);
    }
	
	// コード確認
    public void DecideConfirmCode()
    {
        StartCoroutine(DecideConfirmCodeCoroutine());
    }

	private IEnumerator DecideConfirmCodeCoroutine()
	{
    	// The check runs entirely on the device against the cached password, and no server call is
    	// made.
    	string password = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
    	// Length is checked first, so a seven-character wrong password gets the length message
    	// rather than the mismatch message.
    	if(ConfirmCodeInputField.text.Length < 8 || ConfirmCodeInputField.text.Length > 12){
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseInputUsingMoreThan8CharactersButLessThan12));
			yield break;
		}
    	else if(ConfirmCodeInputField.text == password)
    	{
    		CreatedCodeText.text = PlayerPrefs.GetString("nbpt_transfer_code", string.Empty);
			CreatedCodePassWord.text = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
			ConfirmCodeCanvas.SetActive(false);
			CreatedCodeCanvas.SetActive(true);
    	}
    	else
    	{
			// The confirm canvas is hidden while the error dialog is up and reopened afterwards,
			// so the player can retry.
			ConfirmCodeCanvas.SetActive(false);
			yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsADifferentPasswordPleaseEnterTheCorrectPassword));
			ConfirmCodeCanvas.SetActive(true);
    	}
	}
	
	// 作成した引き継ぎコードページを閉じる
    public void HideCreatedCode()
    {
    	// Rechecks the stored password, so after a first successful creation the create button is
    	// replaced by the confirm button.
    	ChecktransferCode();
    	CreatedCodeCanvas.SetActive(false);
    }

	// クリップボードにコピー
	public void CodeCopyClipboard()
	{
		StartCoroutine(CodeCopyClipboardCoroutine());
	}

	private IEnumerator CodeCopyClipboardCoroutine()
	{
		// Only the code is copied, not the password.
		UniClipboard.SetText(CreatedCodeText.text);
		// The canvas is hidden during the dialog and restored once it closes.
		CreatedCodeCanvas.SetActive(false);
		yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.copyCompletedOnClipboard));
		CreatedCodeCanvas.SetActive(true);
	}

	// 保存された引き継ぎコードとパスワードがあるか確認
	private bool ChecktransferCode()
	{
		string password = string.Empty;
		
		password = PlayerPrefs.GetString("nbpt_transfer_password", string.Empty);
		// A non-empty stored password shows only the confirm button and returns true. Otherwise
		// only the create button shows and false is returned.
		if(password != string.Empty)
		{
			ConfirmCodeButton.gameObject.SetActive(true);
			CreateCodeButton.gameObject.SetActive(false);
			return true;
		}
		else{
			ConfirmCodeButton.gameObject.SetActive(false);
			CreateCodeButton.gameObject.SetActive(true);
		}
		
		return false;
	}
}
