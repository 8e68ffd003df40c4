/*
 * Runs the name entry screen. It fills the surname and given-name fields from ADVManager, caps
 * each at five characters, and enables the enter button only when both are filled. Decide posts
 * the names to the server and blocks input through eventSystemObj while the request runs. After a
 * successful save and a completion dialog, it goes to Main through the Stopover scene when
 * ADVManager.advReturn is set, or loads Story during the prologue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class NameInput_InputField : MonoBehaviour
{
    public InputField lastNameInputField;
    public InputField firstNameInputField;
    public Button enterButton;
    public ChangeSceneAsync changeSceneAsync;

    int count = 0;

    void Awake()
    {
        // The button starts disabled, and Update only starts re-checking it from its second frame.
        enterButton.interactable = false;
    }

    void Start()
    {
        if (lastNameInputField != null)
        {
            lastNameInputField.text = ADVManager.playerlastnames;
        }

        if (firstNameInputField != null)
        {
            firstNameInputField.text = ADVManager.playername;
        }
    }

    void Update()
    {
        // The count check skips the first Update, so the button stays disabled for that frame even
        // if Start filled both names.
        if (count > 0)
        {
            if (lastNameInputField.text != string.Empty && firstNameInputField.text != string.Empty)
            {
                enterButton.interactable = true;
            }

            if (lastNameInputField.text == string.Empty || firstNameInputField.text == string.Empty)
            {
                enterButton.interactable = false;
            }
        }

        // Longer text is cut to five characters, so "abcdefg" becomes "abcde".
        if (lastNameInputField.text.Length > 5)
        {
            lastNameInputField.text = lastNameInputField.text.Substring(0, 5);
        }
        if (firstNameInputField.text.Length > 5)
        {
            firstNameInputField.text = firstNameInputField.text.Substring(0, 5);
        }

        count++;
    }

    public void Decide()
    {
        StartCoroutine(DecideCoroutine());
    }

    IEnumerator DecideCoroutine()
    {
        // Deactivating the event system blocks further clicks until the request ends. It also
        // pauses the gem, heart and gauge text updaters.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm nameSaveForm = new WWWForm();
        nameSaveForm.AddField("firstName", firstNameInputField.text);
        nameSaveForm.AddField("lastName", lastNameInputField.text);
        nameSaveForm.AddField("lang", "ja");

        Debug.Log("firstName　：　" + firstNameInputField.text);
        Debug.Log("lastName　：　" + lastNameInputField.text);

        IEnumerator nameChangerequestExe = MyWebRequest.Post("user/name/save", MyWebRequest.ErrorDialogType.YESNO, nameSaveForm);
        yield return StartCoroutine(nameChangerequestExe);

        // The Post coroutine's last yielded value is read as its success flag. On failure, input
        // is restored and the flow stops.
        if (!(bool)nameChangerequestExe.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);

        yield return StartCoroutine(FileManager.myDialog.ShowDialogCLOSE
                                (SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.nameChangeCompleted),
                                    SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.etc.nameChangeCompleted),
                                    MyDialog.POPSIZE.SS));

        NBPTMainSystem.eventSystemObj.SetActive(true);
        if (ADVManager.advReturn)
        {
            Stopover.nextScene = "Main";
            Stopover.nowloading = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
        }
        else
        {
            if (NBPTMainSystem.isPrologue)
            {
                changeSceneAsync.LoadSceneAsync("Story");
            }
        }
    }
}
