/*
 * Lets the player pick a story character and sends them on to the next scene. Start shows an
 * informational popup once, guarded by a PlayerPrefs flag. SetSelectCharacter runs a coroutine
 * that asks a yes/no question naming the character from NBPTMainSystem.characterGet. On yes the
 * index is stored in both NBPTMainSystem and PlayerPrefs, and the player goes via the Stopover
 * scene to MyPage during the prologue, or to Story otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectCharacter : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;

    void Start()
    {
        // The flag is written and saved before the popup opens, so the popup appears only while no
        // value is stored.
        if (PlayerPrefs.GetInt("nbpt_prologue_pop2", 0) == 0){
            PlayerPrefs.SetInt("nbpt_prologue_pop2", 1);
            PlayerPrefs.Save();
            ShowProloguePOP();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void ShowProloguePOP()
    {
        string text = "請在接下來的畫面中選擇想推進劇情的角色。";
        text += "\n之後可以隨時變更。";
        text += "\n另外，同時可以推進多條劇情。";
        StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(text, string.Empty, MyDialog.POPSIZE.SS));
    }

    public void SetSelectCharacter(int no)
    {
        StartCoroutine(SetSelectCharacterCoroutine(no));
    }

    IEnumerator SetSelectCharacterCoroutine(int no)
    {
        // no indexes the character list directly and is not range-checked here.
        string text = NBPTMainSystem.characterGet.characters[no].lastName + " " + NBPTMainSystem.characterGet.characters[no].firstName + "確定嗎？";
        text += "\n※如果有已在行進中的劇情，就算變更路線，信賴度和點數也不會清零";
        string title = "選擇路線";
        // Yielding waits for the dialog to close, so GetReturnYESNO below reads this answer;
        // answering no changes nothing.
        yield return FileManager.myDialog.ShowDialogYESNO(text, title, MyDialog.POPSIZE.SS, 24, 1, 36, 1);

        if (FileManager.myDialog.GetReturnYESNO())
        {
            NBPTMainSystem.selectCharaNumber = no;
            PlayerPrefs.SetInt("nbpt_select_chara_number", no);
            PlayerPrefs.Save();

            // isPrologue is cleared before leaving, so later selections take the Story branch;
            // Stopover.nextScene is set before Stopover loads.
            if (NBPTMainSystem.isPrologue)
            {
                //エピローグ後はマイページ表紙に
                NBPTMainSystem.isPrologue = false;
                Stopover.nextScene = "MyPage";
                SceneManager.LoadScene("Stopover");
            }
            else
            {
                changeSceneAsync.SetReturnScene();
                changeSceneAsync.LoadSceneAsync("Story");
            }
        }
    }
}
