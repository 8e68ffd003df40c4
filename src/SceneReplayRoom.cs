/*
 * Builds a replay gallery. In Awake, each resource named in replaylistpath is parsed into one list
 * of comma-separated entries per character page, and the current page is rendered onto a fixed set
 * of buttons, 18 entries per scenario page. Entries whose read-check keys are not all marked 1 in
 * ADVManager.AlreadyRead_Scenario show placeholder text and only play an error sound.
 * SetScenarioPage, AddScenarioPage and AddCharaPage change the shared charaPage and scenarioPage
 * indices, then redraw the buttons and the pageL/pageR arrows from filenameList. Clicking an
 * unlocked entry calls ReplayStart, which writes ADVManager's static replay settings and loads the
 * Stopover scene.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SceneReplayRoom : MonoBehaviour
{
    /// <summary>
    /// Set from AudioManager.Instance in Awake; every sound call in this class goes through it.
    /// </summary>
    AudioManager audiomanager;

    /// <summary>
    /// buttons and buttonTexts are parallel arrays: buttonTexts[i] is the label redrawn for
    /// buttons[i], and the redraw loops index both with the same i.
    /// </summary>
    [SerializeField]
    private Button[]		buttons;
    [SerializeField]
    private Text[]			buttonTexts;
    /// <summary>
    /// One object per character page. Its Length sets where AddCharaPage wraps, and AddCharaPage
    /// switches on only the object for charaPage.
    /// </summary>
    [SerializeField]
    private GameObject[]	charaPageObject;
    /// <summary>
    /// pageL and pageR are shown or hidden after each redraw to signal whether an earlier or later
    /// scenario page exists.
    /// </summary>
    [SerializeField]
    private GameObject		pageL;
    [SerializeField]
    private GameObject		pageR;
    [SerializeField]
    private CommonUI		commonUI_show;
    [SerializeField]
    private CommonUI		commonUI_hide;

    /// <summary>
    /// Resource paths, one per character page; their order fixes which filenameList entry each
    /// charaPage value reads.
    /// </summary>
    public string[]			replaylistpath;

    private int				charaPage = 0;
    private int				scenarioPage = 0;
    /// <summary>
    /// One list per replaylistpath entry, holding the raw lines kept by the Awake parser; each line
    /// is split on commas again at every redraw.
    /// </summary>
    private List<List<string>> filenameList = new List<List<string>>();
    /// <summary>
    /// Recomputed at each redraw as entry count / 18 with integer division; 20 entries give 1, so
    /// pages 0 and 1 exist.
    /// </summary>
    private int				scenarioPageMax;

    /// <summary>
    /// Parses the lists first because the rendering below and all later paging read filenameList.
    /// </summary>
    private void Awake() {

        audiomanager = AudioManager.Instance;

        // シナリオリストをパース

        foreach( string s in replaylistpath) {
            // Each path must name a TextAsset under a Resources folder; otherwise the as-cast
            // gives null and textAsset.text would throw.
            TextAsset textAsset = Resources.Load( (string)s) as TextAsset;
            using( StringReader sr = new StringReader( textAsset.text)) {
                var textReader = sr as TextReader;
                var list = new List<string>();
                while( true) {
                    var textLine = textReader.ReadLine();

                    // ReadLine returns null only at the end of the text, which ends this list.
                    if( textLine == null) break;
                    // Whitespace-only lines are skipped before the Substring below, so
                    // Substring(0, 1) is never called on an empty line.
                    if( textLine.TrimStart().Length == 0) continue;
                    // Lines whose first character is ';' are dropped. A ';' after leading spaces
                    // does not count, since the check uses the untrimmed line.
                    if( textLine.Substring(0, 1) == ";") continue;

                    list.Add( textLine);
                }
                // Added in replaylistpath order, so filenameList[n] belongs to path n.
                filenameList.Add( list);
            }
        }

        // ページに分けて表示

        List<string> filenamelist = filenameList[charaPage];
        // Button i shows entry i + 18 * scenarioPage, so on page 1, button 3 shows entry 21.
        // Buttons past the end of the list are disabled and blanked.
        for( int i = 0; i < buttons.Length; ++i) {
            if( (i + (18 * scenarioPage)) >= filenamelist.Count) {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
            } else {
                // Fields from args[2] onward are read-check keys; args[2] also doubles as the
                // replay label passed to ReplayStart.
                string[] args = filenamelist[i + (18 * scenarioPage)].Split( new[] { ',' }); // フォーマットはファイル名（フォルダ名込み), タイトル名（ボタンに表示される）
                buttons[i].interactable = true;

                // シナリオを既読してなければ再生できない
                bool bcanplay = true;
                // Every key up to the first empty field must map to 1. TryGetValue leaves val at 0
                // for a missing key, so an unknown key locks the entry. An entry with only two
                // fields is always playable, and for 'x,T,a,,b' only 'a' is checked.
                for( int k= 2;k < args.Length;++k) {
                    if( args[k] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue( args[k], out val);
                    if( val != (int)1) {
                        bcanplay = false;
                        break;
                    }
                }

                // Clears the listener added by the previous redraw, so a button never fires both
                // an old and a new entry.
                buttons[i].onClick.RemoveAllListeners();
                if( bcanplay) {
                    // args is declared inside the loop body, so each lambda captures its own row
                    // rather than the last one.
                    buttons[i].onClick.AddListener( () => ReplayStart( args[0], args.Length > 2 ? args[2] : ""));
                    buttonTexts[i].text = args[1];
                } else {
                    buttonTexts[i].text = "？？？？？？？？？？？？？";
                    buttons[i].onClick.AddListener( () => PlaySysSE( "sysse_error"));
                }
            }
        }
        // Integer division: 17 entries give 0, which hides both arrows on the first page.
        scenarioPageMax = filenamelist.Count / 18;
        if( scenarioPage > 0)
            pageL.SetActive( true);
        else
            pageL.SetActive( false);
        if( scenarioPage < scenarioPageMax)
            pageR.SetActive( true);
        else
            pageR.SetActive( false);
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // キーボードやパッドでページ送り
        if( Input.GetButtonDown("Left Shoulder")
        ||  Input.GetKeyDown( KeyCode.R)
        ) {
            // Left shoulder or R steps back one character page. The return keeps a simultaneous
            // right press from also turning the page in the same frame.
            audiomanager.PlaySysSEStart( "sysse_select");
            AddCharaPage( -1);
            return;
        }

        if( Input.GetButtonDown("Right Shoulder")
        || Input.GetKeyDown( KeyCode.T)
        ) {
            audiomanager.PlaySysSEStart( "sysse_select");
            AddCharaPage( 1);
            return;
        }
    }

    /// <summary>
    /// リプレイスタート
    /// </summary>
    /// <param name="filename">シナリオファイル名（フォルダ名込み)</param>
    /// <param name="label">リプレイ終了後に特定のラベルから再生するときは指定</param>
    public void ReplayStart( string filename, string label = "") {
        // ADVManager's static fields are set before LoadScene, so they are in place when the next
        // scene starts. label is empty unless the entry has a third field.
        audiomanager.PlaySysSEStart( "sysse_ok");

        ADVManager.scenario = filename;
        ADVManager.replayLabel = label;
        ADVManager.isNormalPlay = false;
        ADVManager.initbacklog = true;

        // Loads Stopover rather than Main directly, with Stopover.nextScene naming Main as the
        // destination.
        Stopover.nextScene = "Main";
        Stopover.nowloading = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene( "Stopover");
    }

    /// <summary>
    /// Serves as the click handler of locked entries.
    /// </summary>
    public void PlaySysSE( string filename) {
        audiomanager.PlaySysSEStart( filename);
    }

    public int GetScenarioPage() {
        return scenarioPage;
    }

    /// <summary>
    /// Jumps to page no, moves focus, then redraws exactly as AddScenarioPage does; no is used as
    /// given, with no range check.
    /// </summary>
    public void SetScenarioPage( int no) {
        audiomanager.PlaySysSEStart( "sysse_select");
        scenarioPage = no;
        // Reads the name of the selected object, so something must be selected when this runs.
        // Only objects named bt01 to bt18 move focus. For NN 1 to 9, btNN goes to buttons[NN + 8]
        // when no is negative; for NN 10 to 18, it goes to buttons[NN - 10] when no is positive.
        // So bt03 goes to buttons[11] and bt12 to buttons[2].
        switch( UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name){
        case "bt01": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[9].gameObject); break;
        case "bt02": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[10].gameObject); break;
        case "bt03": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[11].gameObject); break;
        case "bt04": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[12].gameObject); break;
        case "bt05": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[13].gameObject); break;
        case "bt06": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[14].gameObject); break;
        case "bt07": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[15].gameObject); break;
        case "bt08": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[16].gameObject); break;
        case "bt09": if( no < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[17].gameObject); break;
        case "bt10": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[0].gameObject); break;
        case "bt11": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[1].gameObject); break;
        case "bt12": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[2].gameObject); break;
        case "bt13": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[3].gameObject); break;
        case "bt14": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[4].gameObject); break;
        case "bt15": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[5].gameObject); break;
        case "bt16": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[6].gameObject); break;
        case "bt17": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[7].gameObject); break;
        case "bt18": if( no > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[8].gameObject); break;
        }

        // Redraws with the new scenarioPage, using the same paging and unlock rules as Awake.
        List<string> filenamelist = filenameList[charaPage];
        for( int i = 0; i < buttons.Length; ++i) {
            if( (i + (18 * scenarioPage)) >= filenamelist.Count) {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
            } else {
                string[] args = filenamelist[i + (18 * scenarioPage)].Split(new[] { ',' }); // フォーマットはファイル名（フォルダ名込み), タイトル名（ボタンに表示される）
                buttons[i].interactable = true;

                // シナリオを既読してなければ再生できない
                bool bcanplay = true;
                for( int k= 2;k < args.Length;++k) {
                    if( args[k] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue( args[k], out val);
                    if( val != (int)1) {
                        bcanplay = false;
                        break;
                    }
                }

                buttons[i].onClick.RemoveAllListeners();
                if( bcanplay) {
                    buttons[i].onClick.AddListener( () => ReplayStart( args[0], args.Length > 2 ? args[2] : ""));
                    buttonTexts[i].text = args[1];
                } else {
                    buttonTexts[i].text = "？？？？？？？？？？？？？";
                    buttons[i].onClick.AddListener( () => PlaySysSE( "sysse_error"));
                }
            }
        }
        scenarioPageMax = filenamelist.Count / 18;
        if( scenarioPage > 0)
            pageL.SetActive( true);
        else
            pageL.SetActive( false);
        if( scenarioPage < scenarioPageMax)
            pageR.SetActive( true);
        else
            pageR.SetActive( false);
    }

    /// <summary>
    /// Moves scenarioPage by add, then remaps focus and redraws. Nothing clamps the result here;
    /// only the pageL/pageR visibility set at the end reflects the valid range.
    /// </summary>
    public void AddScenarioPage( int add) {
        audiomanager.PlaySysSEStart( "sysse_select");
        scenarioPage += add;
        // Same name-based remap as SetScenarioPage, but keyed on the sign of add: going back from
        // bt01 lands on buttons[9], and going forward from bt10 lands on buttons[0].
        switch( UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name){
        case "bt01": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[9].gameObject); break;
        case "bt02": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[10].gameObject); break;
        case "bt03": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[11].gameObject); break;
        case "bt04": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[12].gameObject); break;
        case "bt05": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[13].gameObject); break;
        case "bt06": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[14].gameObject); break;
        case "bt07": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[15].gameObject); break;
        case "bt08": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[16].gameObject); break;
        case "bt09": if( add < 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[17].gameObject); break;
        case "bt10": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[0].gameObject); break;
        case "bt11": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[1].gameObject); break;
        case "bt12": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[2].gameObject); break;
        case "bt13": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[3].gameObject); break;
        case "bt14": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[4].gameObject); break;
        case "bt15": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[5].gameObject); break;
        case "bt16": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[6].gameObject); break;
        case "bt17": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[7].gameObject); break;
        case "bt18": if( add > 0) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( buttons[8].gameObject); break;
        }

        // If scenarioPage now points past the list, every button is disabled and blanked.
        List<string> filenamelist = filenameList[charaPage];
        for( int i = 0; i < buttons.Length; ++i) {
            if( (i + (18 * scenarioPage)) >= filenamelist.Count) {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
            } else {
                string[] args = filenamelist[i + (18 * scenarioPage)].Split(new[] { ',' }); // フォーマットはファイル名（フォルダ名込み), タイトル名（ボタンに表示される）
                buttons[i].interactable = true;

                // シナリオを既読してなければ再生できない
                bool bcanplay = true;
                for( int k= 2;k < args.Length;++k) {
                    if( args[k] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue( args[k], out val);
                    if( val != (int)1) {
                        bcanplay = false;
                        break;
                    }
                }

                buttons[i].onClick.RemoveAllListeners();
                if( bcanplay) {
                    buttons[i].onClick.AddListener( () => ReplayStart( args[0], args.Length > 2 ? args[2] : ""));
                    buttonTexts[i].text = args[1];
                } else {
                    buttonTexts[i].text = "？？？？？？？？？？？？？";
                    buttons[i].onClick.AddListener( () => PlaySysSE( "sysse_error"));
                }
            }
        }
        scenarioPageMax = filenamelist.Count / 18;
        if( scenarioPage > 0)
            pageL.SetActive( true);
        else
            pageL.SetActive( false);
        if( scenarioPage < scenarioPageMax)
            pageR.SetActive( true);
        else
            pageR.SetActive( false);
    }

    /// <summary>
    /// Cycles the character page, resets to its first scenario page, redraws, then swaps which
    /// charaPageObject is active.
    /// </summary>
    public void AddCharaPage( int add ) {
        // prev is kept so the old page object can be hidden after the redraw.
        int prev = charaPage;
        charaPage += add;
        // Wraps both ways: with 3 page objects, -1 becomes 2 and 3 becomes 0. filenameList needs
        // at least charaPageObject.Length lists for the index below.
        if( charaPage < 0)
            charaPage = charaPageObject.Length - 1;
        else
        if( charaPage >= charaPageObject.Length)
            charaPage = 0;

        // Each character page opens on its first scenario page, so pageL is always hidden after
        // this redraw.
        scenarioPage = 0;

        List<string> filenamelist = filenameList[charaPage];
        for( int i=0;i<buttons.Length;++i) {
            if( (i + (18*scenarioPage)) >= filenamelist.Count) {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
            } else {
                string[] args = filenamelist[i + (18*scenarioPage)].Split( new []{','}); // フォーマットはファイル名（フォルダ名込み), タイトル名（ボタンに表示される）
                buttons[i].interactable = true;

                // シナリオを既読してなければ再生できない
                bool bcanplay = true;
                for( int k= 2;k < args.Length;++k) {
                    if( args[k] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue( args[k], out val);
                    if( val != (int)1) {
                        bcanplay = false;
                        break;
                    }
                }

                buttons[i].onClick.RemoveAllListeners();
                if( bcanplay) {
                    buttons[i].onClick.AddListener( () => ReplayStart( args[0], args.Length > 2 ? args[2] : ""));
                    buttonTexts[i].text = args[1];
                } else {
                    buttonTexts[i].text = "？？？？？？？？？？？？？";
                    buttons[i].onClick.AddListener( () => PlaySysSE( "sysse_error"));
                }
            }
        }

        scenarioPageMax = filenamelist.Count / 18;
        if( scenarioPage > 0)
            pageL.SetActive( true);
        else
            pageL.SetActive( false);
        if( scenarioPage < scenarioPageMax)
            pageR.SetActive( true);
        else
            pageR.SetActive( false);

        // Hide comes before show, so when prev equals charaPage, as with a single page object, the
        // object ends up active.
        charaPageObject[prev].SetActive( false);
        charaPageObject[charaPage].SetActive( true);
    }

    /// <summary>
    /// Returns the value from the most recent redraw; it is not recomputed here.
    /// </summary>
    public int GetScenarioPageMax() {
        return scenarioPageMax;
    }

    /// <summary>
    /// Returns the list object itself for the current character page, so changes made through it
    /// alter what later redraws show.
    /// </summary>
    public List<string> GetFileList() {
        return filenameList[charaPage];
    }

    /// <summary>
    /// Makes two passes over the parsed lists, using the same read-check rule as the buttons.
    /// </summary>
    private void CheckTrophy() {
        {
            // トロフィーチェック

            // 全回想
            bool bgetall = true;
            // First pass: bgetall stays true only if every key of every entry in every list is
            // marked 1; the three breaks exit at the first miss.
            for( int k=0;k<filenameList.Count;++k) {
                for( int n=0;n<filenameList[k].Count;++n) {
                    var args = filenameList[k][n].Split(new[] { ',' });
                    for( int i= 2;i < args.Length;++i) {
                        if( args[i] == string.Empty) break;
                        int val;
                        ADVManager.AlreadyRead_Scenario.TryGetValue( args[i], out val);
                        if( val != (int)1) {
                            bgetall = false;
                            break;
                        }
                    }
                    if( !bgetall)
                        break;
                }
                if( !bgetall)
                    break;
            }

            // 特別編
            bgetall = true;
            // Second pass resets bgetall and checks only filenameList[5], so replaylistpath needs
            // at least six paths to reach it.
            for( int i=0;i<filenameList[5].Count;++i) {
                var args = filenameList[5][i].Split(new[] { ',' });
                for( int k= 2;k < args.Length;++k) {
                    if( args[k] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue( args[k], out val);
                    if( val != (int)1) {
                        bgetall = false;
                        break;
                    }
                }
                if( !bgetall)
                    break;
            }
        }
    }
}
