/*
 * Drives the title screen: it turns input on at start, opens and fills the data-transfer panel,
 * sends an entered transfer ID and password to the server, and leaves for the my-page flow or the
 * contact mailer. The transfer path runs from ShowTransferCanvas, which clears the fields, through
 * DecideTransfer to its coroutine. After a successful post, the coroutine reads the shared
 * NBPTMainSystem.apiError to tell a waiting period from a finished transfer. Each ending branch of
 * that coroutine turns the shared event system back on.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class TopManager : MonoBehaviour 
{
    public GameObject DataTransferCanvas;
    public InputField inputField_id;
    public InputField inputField_password;
    public Text notes;
    public Text ReadText;


	// Use this for initialization
	void Start ()
    {
		Welletec8CoreModel.Welletec8All();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
	
	// Update is called once per frame
	void Update ()
    {

	}


	//データ移行ボタンを押した時.
	public void ShowTransferCanvas()
	{
        // The notice is built from four localized strings separated by blank lines, and it is
        // rebuilt each time the panel opens.
        notes.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.notes);
        ReadText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.ifYouTakeoverBetweenDifferentOSs);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenTrasrferOfTheAbovePattern);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.enterYourDataTransferIDAndPassword);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.currentPlayDataWillBeDeleted);

        // Both fields are cleared on every opening, so an earlier attempt's ID or password is not
        // shown again.
        inputField_id.text = string.Empty;
        inputField_password.text = string.Empty;
        DataTransferCanvas.SetActive(true);
    }


    //進捗データの移行を行う.
    public void DecideTransfer()
    {
        StartCoroutine(DecideTransferCoroutine());
    }


    private IEnumerator DecideTransferCoroutine()
    {
        IEnumerator iEnumerator;
        WWWForm wWWForm = new WWWForm();

        string platform;

        wWWForm = new WWWForm();

        // If the entered ID equals the transfer code stored on this device, the dialog asks for it
        // to be used on another terminal and no request is sent.
        if (inputField_id.text == PlayerPrefs.GetString("nbpt_transfer_code"))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseUseThisCodeOnADifferentTerminal));
        }
        else
        {
            platform = string.Empty;


            platform = "android";


            wWWForm.AddField("transferCode", inputField_id.text);
            wWWForm.AddField("password", inputField_password.text);
            wWWForm.AddField("platform", platform);
            // The value sent is the part after the first underscore of the configured language, so
            // that value must contain an underscore or indexing [1] throws.
            wWWForm.AddField("lang", Config.GetLanguage().Split('_')[1]);


            Debug.Log("transferCode = " + inputField_id.text);
            Debug.Log("platform = " + platform);
            Debug.Log("lang = " + Config.GetLanguage().Split('_')[1]);


            // The last argument is the message shown when the ID or password is rejected. After
            // the coroutine finishes, its Current value is read as a success flag.
            iEnumerator = MyWebRequest.Post(
                "transfer/do",
                MyWebRequest.ErrorDialogType.OK,
                wWWForm,
                true,
                SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.iDAndPASSAreWrong));

            yield return StartCoroutine(iEnumerator);

            if (!(bool)iEnumerator.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
            else
            {
                // A successful post can still carry an hour count in apiError. When it does, the
                // count replaces [num] in the waiting-period dialog, so 24 gives the message with
                // 24 in it.
                if (NBPTMainSystem.apiError != null && NBPTMainSystem.apiError.hour != null)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    Debug.Log("NBPTMainSystem.transferDoError.hour.Value ; " + NBPTMainSystem.apiError.hour.Value);
                    //ダイアログを出す.
                    DataTransferCanvas.SetActive(false);
                    yield return FileManager.myDialog.ShowDialogOK(
                        SystemTextManager.TextReplace(
                            SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanTakeOverAgainAfterHoursSinceTheLastTakeover),
                            "[num]",
                            new string[] { NBPTMainSystem.apiError.hour.Value.ToString() })
                        );
                }
                else
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);


					string titleText = "繼承結束";
					string errorText = "數據繼承順利完成。"
						+ "\n雖然對劇情的進度沒有影響，不過選擇中的路線無法繼承，請在再次選擇路線中進行選擇。";



					// This completion dialog uses fixed text rather than a localized string. The
					// panel is hidden only after the player closes the dialog.
					yield return FileManager.myDialog.ShowDialogCLOSE( errorText, titleText, MyDialog.POPSIZE.SS );

                    DataTransferCanvas.SetActive(false);
                }
            }
        }
    }


	//タップでマイページへ（Stopover でマイページの同期を行う）.
	public void TapToMyPage()
	{
		// The flag is raised and MyPage is set as Stopover's next scene before Stopover is loaded.
		NBPTMainSystem.isTopToMyPageFirst = true;
		Stopover.nextScene = "MyPage";
		UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
	}


	//お問い合わせメールを送信.
	public void ContactButton()
	{
		MailerRequest.OpenMailer();
	}
}
