/*
 * Runs a name-entry screen in which the player picks characters from a five-row grid and then from
 * a scrolling window of candidates. The grid is moved by a NameInputCursor. Confirming a cell
 * builds a candidate list from Shift_JIS code ranges, and a NameInputCursor2 then picks one
 * character from that list. Chosen characters are added to the static name, up to four, and shown
 * in per-letter Text slots with an underbar marking the next free slot. LateUpdate runs Main while
 * isMain is set; a confirmed name or a return to title clears it, fades the screen out and loads
 * the Stopover scene.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NameInput : MonoBehaviour
{
    /// <summary>
    /// Static, so the entered name outlives this component and is shared by every instance; Awake
    /// copies it into name_BAK so a return to title can restore it.
    /// </summary>
    public static string name = "らんたん";
    private AudioManager audiomanager;
    public Text[] hiragana;
    private string name_BAK;
    public string initname;
    public Text[] text;
    public GameObject[] underbar;
    public NameInputCursor nameinputcursor;
    public GameObject selectname;
    public NameInputCursor2 nameinputcursor2;
    public Text selectnametext;
    private int curindex;
    private int prev_namelength;
    /// <summary>
    /// Tables come in pairs indexed [row, column] like strArray: a cell of a charArray table holds
    /// the first code of an inclusive range, the same cell of the matching charArray2 table holds
    /// the last, and -1 marks a cell with no range.
    /// </summary>
    private int[,] charArray;
    private int[,] charArray2;
    private int[,] charArray_hira;
    private int[,] charArray2_hira;
    private int[,] charArray_kata;
    private int[,] charArray2_kata;
    private int[,] charArray_extra;
    private int[,] charArray2_extra;
    /// <summary>
    /// Five rows by eleven columns; Main reads it with the grid cursor's posY as row and posX as
    /// column.
    /// </summary>
    private string[,] strArray;
    /// <summary>
    /// True while the candidate window is open and NameInputCursor2, not NameInputCursor, takes the
    /// arrow input.
    /// </summary>
    private bool onNameWindow;
    /// <summary>
    /// Candidates are laid out 13 to a line with a newline after each full line, so every full line
    /// takes 14 characters of this string; Main's index arithmetic relies on that stride.
    /// </summary>
    private string _text;
    private bool isMain;
    private bool isHide;
    private bool isBackToTitle;
    private AsyncOperation async;
    public AlphaMotion nameinputalphamotion;
    private bool showDialog;

    private void Awake()
    {
        this.audiomanager = AudioManager.Instance;
        this.isMain = true;
        this.name_BAK = name;
        this.strArray = new string[,] { { "あ", "い", "う", "え", "お", "は", "ひ", "ふ", "へ", "ほ", string.Empty }, { "か", "き", "く", "け", "こ", "ま", "み", "む", "め", "も", string.Empty }, { "さ", "し", "す", "せ", "そ", "や", "　", "ゆ", "　", "よ", "英" }, { "た", "ち", "つ", "て", "と", "ら", "り", "る", "れ", "ろ", "数" }, { "な", "に", "ぬ", "ね", "の", "わ", "　", "を", "　", "ん", "記" } };
    }

    private void OnDestroy()
    {
        Destroy(base.gameObject);
        Resources.UnloadUnusedAssets();
    }

    private void Start()
    {
        ADVManager.isNormalPlay = true;
        // Codes are written in decimal; Main formats each one as four hex digits and splits it
        // into two bytes for Shift_JIS decoding.
        this.charArray = new int[,] { 
            { 
                34975, 35016, 35141, 35168, 35223, 37986, 38105, 38259, 38328, 38363, -1
            }, { 
                35258, 35561, 35811, 35924, 36033, 38528, 38561, 38577, 38587, 38604, -1
            }, { 36273, 36452, 36985, 37026, 37208, 38631, -1, 38649, -1, 38748, 33376 }, { 37308, 37484, 37571, 37600, 37733, 38789, 38808, 38874, 38879, 38979, 33359 }, { 37854, 37873, 37959, 37960, 37972, 39008, -1, 1, -1, 1, 33096 }
         };
        this.charArray2 = new int[,] { 
            { 
                35015, 35140, 35167, 35222, 35257, 38104, 38258, 38327, 38362, 38526, -1
            }, { 
                35560, 35810, 35923, 36032, 36272, 38560, 38576, 38586, 38603, 38630, -1
            }, { 36451, 36984, 37025, 37207, 37307, 38648, -1, 38747, -1, 38788, 33434 }, { 37483, 37570, 37599, 37732, 37853, 38807, 38873, 38878, 38978, 39007, 33368 }, 
            { 
                37872, 37958, 37959, 37971, 37985, 39026, -1, -1, -1, -1, 33276
            }
         };
        this.charArray_hira = new int[,] { 
            { 
                33439, 33441, 33443, 33445, 33447, 33485, 33488, 33491, 33494, 33497, -1
            }, { 
                33449, 33451, 33453, 33455, 33457, 33500, 33501, 33502, 33503, 33504, -1
            }, { 
                33459, 33461, 33463, 33465, 33467, 33505, -1, 33507, -1, 33509, -1
            }, { 
                33469, 33471, 33473, 33476, 33478, 33511, 33512, 33513, 33514, 33515, -1
            }, { 
                33480, 33481, 33482, 33483, 33484, 33516, -1, 33520, -1, 33521, 
                -1
            }
         };
        this.charArray2_hira = new int[,] { 
            { 
                33440, 33442, 33444, 33446, 33448, 33487, 33490, 33493, 33496, 33499, -1
            }, { 
                33450, 33452, 33454, 33456, 33458, 33500, 33501, 33502, 33503, 33504, -1
            }, { 
                33460, 33462, 33464, 33466, 33468, 33506, -1, 33508, -1, 33510, -1
            }, { 
                33470, 33472, 33475, 33477, 33479, 33511, 33512, 33513, 33514, 33515, -1
            }, { 
                33480, 33481, 33482, 33483, 33484, 33519, -1, 33520, -1, 33521, 
                -1
            }
         };
        this.charArray_kata = new int[,] { 
            { 
                33600, 33602, 33604, 33606, 33608, 33646, 33649, 33652, 33655, 33658, -1
            }, { 
                33610, 33612, 33614, 33616, 33618, 33661, 33662, 33663, 33664, 33665, -1
            }, { 
                33620, 33622, 33624, 33626, 33628, 33667, -1, 33669, -1, 33671, -1
            }, { 
                33630, 33632, 33634, 33637, 33639, 33673, 33674, 33675, 33676, 33677, -1
            }, { 
                33641, 33642, 33643, 33644, 33645, 33678, -1, 33682, -1, 33683, 
                -1
            }
         };
        this.charArray2_kata = new int[,] { 
            { 
                33601, 33603, 33605, 33607, 33609, 33648, 33651, 33654, 33657, 33660, -1
            }, { 
                33611, 33613, 33615, 33617, 33619, 33661, 33662, 33663, 33664, 33665, -1
            }, { 
                33621, 33623, 33625, 33627, 33629, 33668, -1, 33670, -1, 33672, -1
            }, { 
                33631, 33633, 33636, 33638, 33640, 33673, 33674, 33675, 33676, 33677, -1
            }, { 
                33641, 33642, 33643, 33644, 33645, 33681, -1, 33682, -1, 33683, 
                -1
            }
         };
        this.charArray_extra = new int[,] { 
            { 
                -1, -1, 33684, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                33685, -1, -1, 33686, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 
                -1
            }
         };
        this.charArray2_extra = new int[,] { 
            { 
                -1, -1, 33684, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                33685, -1, -1, 33686, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
            }, { 
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 
                -1
            }
         };
        // All slots are blanked first so that slots past a short name show nothing.
        for (int i = 0; i < this.text.Length; i++)
        {
            this.text[i].text = string.Empty;
        }
        // The name is cut to four characters, so text needs at least four slots.
        if (name.Length > 4)
        {
            name = name.Substring(0, 4);
        }
        for (int j = 0; j < name.Length; j++)
        {
            this.text[j].text = name.Substring(j, 1);
        }
        for (int k = 0; k < this.underbar.Length; k++)
        {
            this.underbar[k].SetActive(false);
        }
        // The underbar marks the slot the next character will fill: with a two-letter name only
        // underbar[2] is shown.
        if (name.Length < this.underbar.Length)
        {
            this.underbar[name.Length].SetActive(true);
        }
        this.prev_namelength = name.Length;
    }

    /// <summary>
    /// Runs after every Update, so both cursors have already moved this frame when Main reads their
    /// positions.
    /// </summary>
    private void LateUpdate()
    {
        if (this.isMain)
        {
            if (!this.showDialog)
            {
                this.Main();
            }
        }
        else if (this.isBackToTitle)
        {
            // The fade is started once, because isHide blocks a restart, and the scene only
            // changes after the fade-out reports its end.
            if (!this.isHide)
            {
                this.NameInputHide();
            }
            else if (this.nameinputalphamotion.GetAnimationEnd())
            {
                Stopover.nextScene = "Title";
                Stopover.nowloading = true;
                SceneManager.LoadScene("Stopover");
            }
        }
        else if (!this.audiomanager.GetSysVoiceisPlaying())
        {
            // Reached after DecideDialog clears isMain; nothing happens until the confirmation
            // voice has stopped, then the screen fades and RouteSelect is loaded through Stopover.
            if (!this.isHide)
            {
                this.NameInputHide();
            }
            else if (this.nameinputalphamotion.GetAnimationEnd())
            {
                Stopover.nextScene = "RouteSelect";
                Stopover.nowloading = true;
                SceneManager.LoadScene("Stopover");
            }
        }
    }

    /// <summary>
    /// Each frame: redraw the highlight, then handle at most one of confirm, cancel, reset or
    /// decide, in that order of priority, then redraw the candidate lines if the window cursor has
    /// scrolled.
    /// </summary>
    private void Main()
    {
        if (!this.onNameWindow)
        {
            // Picks the grid label under the cursor: posX 0 to 4 gives posY, posX 5 to 9 gives 5 +
            // posY, and posX 10 with posY 2, 3 or 4 gives 12, 13 or 14, the 英, 数 and 記 labels.
            int index = 5 * (this.nameinputcursor.GetPosX() / 5) + this.nameinputcursor.GetPosY();
            // Every label is rewritten each frame, so last frame's highlight tag is gone before
            // the current cell is tagged.
            this.hiragana[0].text = "あいうえお";
            this.hiragana[1].text = "かきくけこ";
            this.hiragana[2].text = "さしすせそ";
            this.hiragana[3].text = "たちつてと";
            this.hiragana[4].text = "なにぬねの";
            this.hiragana[5].text = "はひふへほ";
            this.hiragana[6].text = "まみむめも";
            this.hiragana[7].text = "や　ゆ　よ";
            this.hiragana[8].text = "らりるれろ";
            this.hiragana[9].text = "わ　を　ん";
            this.hiragana[12].text = "英";
            this.hiragana[13].text = "数";
            this.hiragana[14].text = "記";
            // The column expression reduces to posX itself, for example 7 gives 5 * 1 + 2.
            string selectedChar = this.strArray[this.nameinputcursor.GetPosY(), (5 * (this.nameinputcursor.GetPosX() / 5)) + (this.nameinputcursor.GetPosX() % 5)];
            this.hiragana[index].text = this.hiragana[index].text.Replace(selectedChar, "<color=#000000>" + selectedChar + "</color>");
        }
        else
        {
            // In window mode the white tags from the last frame are stripped before the character
            // under the window cursor is tagged again.
            this.selectnametext.text = this.selectnametext.text.Replace("<color=#FFFFFF>", string.Empty);
            this.selectnametext.text = this.selectnametext.text.Replace("</color>", string.Empty);
            // Row stride is 14: 13 characters plus a newline. With posX 3, posY 1 and a scroll
            // index of 2 this gives 3 + 3 * 14 = 45.
            int charIndex = this.nameinputcursor2.GetPosX() + ((this.nameinputcursor2.GetPosY() + this.nameinputcursor2.GetCurIndexY()) * 14);
            // Positions past the end of the text and the full-width padding spaces are never
            // highlighted or chosen.
            if ((charIndex < this._text.Length) && (this._text.Substring(charIndex, 1) != "　"))
            {
                this.selectnametext.text = this.selectnametext.text.Replace(this._text.Substring(charIndex, 1), "<color=#FFFFFF>" + this._text.Substring(charIndex, 1) + "</color>");
            }
        }
        if (Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return))
        {
            // With four characters already entered, confirm only plays an error sound, in the grid
            // and in the window alike.
            if (name.Length == 4)
            {
                this.audiomanager.PlaySysSEStart("sysse_error");
            }
            else if (!this.onNameWindow)
            {
                this.audiomanager.PlaySysSEStart("sysse_ok");
                int posx = this.nameinputcursor.GetPosX();
                int posy = this.nameinputcursor.GetPosY();
                // Candidates are gathered from the hiragana table, then the katakana table, then
                // the extra table, then the main table, all sharing one column and line count so
                // each range follows the previous on the same line.
                int startCode = this.charArray_hira[posy, posx];
                int endCode = this.charArray2_hira[posy, posx];
                this._text = string.Empty;
                int column = 0;
                int lineCount = 0;
                if (startCode != -1)
                {
                    // Each code becomes four hex digits and then two bytes, for example 0xABCD
                    // gives "abcd" and the bytes 0xAB and 0xCD, which are decoded as Shift_JIS. A
                    // result that is exactly "?" is skipped and does not advance the column.
                    for (int code = startCode; code <= endCode; code++)
                    {
                        string hex = code.ToString("x4");
                        string[] hexBytes = new string[] { hex.Substring(0, 2), hex.Substring(2, 2) };
                        byte[] bytes = new byte[hexBytes.Length];
                        for (int i = 0; i < hexBytes.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(hexBytes[i], 0x10);
                        }
                        string decoded = System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                        if (decoded != "?")
                        {
                            this._text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            column++;
                        }
                        // After the 13th character a newline is added and the next line starts at
                        // column 0.
                        if (column == 13)
                        {
                            this._text = this._text + '\n';
                            column = 0;
                            lineCount++;
                        }
                    }
                }
                // Continues on the current line and column left by the hiragana range.
                startCode = this.charArray_kata[posy, posx];
                endCode = this.charArray2_kata[posy, posx];
                if (startCode != -1)
                {
                    for (int code = startCode; code <= endCode; code++)
                    {
                        string hex = code.ToString("x4");
                        string[] hexBytes = new string[] { hex.Substring(0, 2), hex.Substring(2, 2) };
                        byte[] bytes = new byte[hexBytes.Length];
                        for (int i = 0; i < hexBytes.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(hexBytes[i], 0x10);
                        }
                        string decoded = System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                        if (decoded != "?")
                        {
                            this._text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            column++;
                        }
                        if (column == 13)
                        {
                            this._text = this._text + '\n';
                            column = 0;
                            lineCount++;
                        }
                    }
                }
                // Only a few cells of the extra table have a range; the rest are -1 and add
                // nothing.
                startCode = this.charArray_extra[posy, posx];
                endCode = this.charArray2_extra[posy, posx];
                if (startCode != -1)
                {
                    for (int code = startCode; code <= endCode; code++)
                    {
                        string hex = code.ToString("x4");
                        string[] hexBytes = new string[] { hex.Substring(0, 2), hex.Substring(2, 2) };
                        byte[] bytes = new byte[hexBytes.Length];
                        for (int i = 0; i < hexBytes.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(hexBytes[i], 0x10);
                        }
                        string decoded = System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                        if (decoded != "?")
                        {
                            this._text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            column++;
                        }
                        if (column == 13)
                        {
                            this._text = this._text + '\n';
                            column = 0;
                            lineCount++;
                        }
                    }
                }
                startCode = this.charArray[posy, posx];
                endCode = this.charArray2[posy, posx];
                // For the two cells whose main range starts at 33376 or 33096, the line count is
                // lowered by one, which lowers the scroll maximum set below by one.
                if ((startCode == 33376) || (startCode == 33096))
                {
                    lineCount--;
                }
                // A cell with no main range never opens the window, even when the earlier tables
                // added text; confirming it only plays the sound.
                if (startCode != -1)
                {
                    // The current partial line is padded with full-width spaces to 13 columns
                    // before its newline, so the main range starts a new line and the 14-character
                    // stride still holds.
                    if (this._text.Length != 0)
                    {
                        for (int pad = column; pad < 13; pad++)
                        {
                            this._text = this._text + '　';
                        }
                        this._text = this._text + '\n';
                    }
                    column = 0;
                    lineCount++;
                    for (int code = startCode; code <= endCode; code++)
                    {
                        string hex = code.ToString("x4");
                        string[] hexBytes = new string[] { hex.Substring(0, 2), hex.Substring(2, 2) };
                        byte[] bytes = new byte[hexBytes.Length];
                        for (int i = 0; i < hexBytes.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(hexBytes[i], 0x10);
                        }
                        string decoded = System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                        if (decoded != "?")
                        {
                            this._text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            column++;
                        }
                        if (column == 13)
                        {
                            this._text = this._text + '\n';
                            column = 0;
                            lineCount++;
                        }
                    }
                    // Scroll maximum is the line count less four, for example 10 lines allow
                    // scroll indexes 0 to 6; fewer than four lines give 0.
                    int maxIndex = lineCount - 4;
                    if (maxIndex >= 0)
                    {
                        this.nameinputcursor2.SetCurMaxIndexY(maxIndex);
                    }
                    else
                    {
                        this.nameinputcursor2.SetCurMaxIndexY(0);
                    }
                    // SetText draws the lines from the current scroll index, then input passes
                    // from the grid cursor to the window cursor.
                    this.SetText();
                    this.nameinputcursor.CurStop();
                    this.nameinputcursor2.CurStart();
                    this.selectname.SetActive(true);
                    this.onNameWindow = true;
                }
            }
            else
            {
                // Same index as the highlight above, so the chosen character is the one shown in
                // white.
                int charIndex = this.nameinputcursor2.GetPosX() + ((this.nameinputcursor2.GetPosY() + this.nameinputcursor2.GetCurIndexY()) * 14);
                if ((charIndex < this._text.Length) && (this._text.Substring(charIndex, 1) != "　"))
                {
                    this.audiomanager.PlaySysSEStart("sysse_ok");
                    // NameUpDate also cuts the name back to four characters as a fallback.
                    name += this._text.Substring(charIndex, 1);
                    this.NameUpDate();
                    this.nameinputcursor.CurStart();
                    this.nameinputcursor2.CurStop();
                    // Alpha is set to zero before the window is hidden, so it starts invisible the
                    // next time it is shown.
                    this.selectname.GetComponent<CanvasGroup>().alpha = 0f;
                    this.selectname.SetActive(false);
                    this.onNameWindow = false;
                }
            }
        }
        else if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.Escape))
        {
            if (!this.onNameWindow)
            {
                // In the grid, cancel deletes the last character; on an empty name it asks whether
                // to go back to title instead.
                if (name.Length != 0)
                {
                    this.audiomanager.PlaySysSEStart("sysse_cancel");
                    name = name.Substring(0, name.Length - 1);
                    this.NameUpDate();
                }
                else
                {
                    base.StartCoroutine(this.BackDialog());
                }
            }
            else
            {
                // In the window, cancel only closes it and returns input to the grid; the name is
                // unchanged.
                this.audiomanager.PlaySysSEStart("sysse_cancel");
                this.nameinputcursor.CurStart();
                this.nameinputcursor2.CurStop();
                this.selectname.GetComponent<CanvasGroup>().alpha = 0f;
                this.selectname.SetActive(false);
                this.onNameWindow = false;
            }
        }
        else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.F1))
        {
            this.audiomanager.PlaySysSEStart("sysse_ok");
            // Reset to initname works in both modes and leaves the candidate window as it is.
            name = this.initname;
            this.NameUpDate();
        }
        else if ((Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.End)) && !this.onNameWindow)
        {
            this.audiomanager.PlaySysSEStart("sysse_ok");
            // An empty name is filled with initname instead of being confirmed, so the decision
            // dialog never shows an empty name.
            if (name == string.Empty)
            {
                name = this.initname;
                this.NameUpDate();
            }
            else
            {
                base.StartCoroutine(this.DecideDialog());
            }
        }
        // curindex holds the scroll index used by the last SetText; a change means
        // NameInputCursor2 scrolled and the visible lines must be rebuilt.
        if (this.curindex != this.nameinputcursor2.GetCurIndexY())
        {
            this.SetText();
        }
    }

    /// <summary>
    /// Sets isHide first so LateUpdate calls this only once, and sets the motion type to fade-out
    /// before OnEnable is called by hand to start it.
    /// </summary>
    private void NameInputHide()
    {
        this.isHide = true;
        this.nameinputalphamotion.InitAlphaUpdate();
        this.nameinputalphamotion.motiontype = AlphaMotion.MOTION_TYPE.FADE_OUT;
        this.nameinputalphamotion.OnEnable();
    }

    /// <summary>
    /// Same display steps as Start, run after every change to the name.
    /// </summary>
    private void NameUpDate()
    {
        if (name.Length > 4)
        {
            name = name.Substring(0, 4);
        }
        for (int i = 0; i < name.Length; i++)
        {
            this.text[i].text = name.Substring(i, 1);
        }
        for (int k = name.Length; k < this.text.Length; k++)
        {
            // Every slot after the name is cleared, also after a reset to a shorter initname.
            this.text[k].text = string.Empty;
        }
        for (int j = 0; j < this.underbar.Length; j++)
        {
            this.underbar[j].SetActive(false);
        }
        // If the name fills every underbar slot, none is shown.
        if (name.Length < this.underbar.Length)
        {
            this.underbar[name.Length].SetActive(true);
        }
        this.prev_namelength = name.Length;
    }

    private void SetText()
    {
        StringReader reader = new StringReader(this._text);
        int line = 0;
        this.curindex = this.nameinputcursor2.GetCurIndexY();
        string lineText;
        string result = string.Empty;
        while ((lineText = reader.ReadLine()) != null)
        {
            if (this.curindex > line)
            {
                line++;
            }
            else
            {
                if (this.curindex + 4 < line)
                {
                    break;
                }
                result = result + lineText + '\n';
                line++;
            }
        }
        this.selectnametext.text = result;
    }

    /// <summary>
    /// showDialog keeps LateUpdate from calling Main, and both cursors are stopped so neither moves
    /// under the dialog. On yes, isMain is cleared so LateUpdate fades back to title and the name
    /// reverts to name_BAK; on no, both cursors start again.
    /// </summary>
    private IEnumerator BackDialog()
    {
        this.showDialog = true;
        this.nameinputcursor.CurStop();
        this.nameinputcursor2.CurStop();
        yield return FileManager.myDialog.ShowDialogYESNO("返回標題畫面。\n確定嗎？", string.Empty, MyDialog.POPSIZE.M, 0x18, 1f, 0x24, 1f);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            this.isBackToTitle = true;
            this.isMain = false;
            name = this.name_BAK;
        }
        else
        {
            this.nameinputcursor.CurStart();
            this.nameinputcursor2.CurStart();
        }
        this.showDialog = false;
        // The UI selection is cleared once the dialog is over.
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// The first voice is played and awaited before the dialog shows. On yes the name is copied to
    /// ADVManager.playername and a second voice starts; clearing isMain makes LateUpdate wait for
    /// that voice to end before fading to RouteSelect.
    /// </summary>
    private IEnumerator DecideDialog()
    {
        this.showDialog = true;
        this.nameinputcursor.CurStop();
        this.nameinputcursor2.CurStop();
        yield return this.audiomanager.PlaySysVoice("system_countdown_11");
        yield return FileManager.myDialog.ShowDialogYESNO("名字是『" + name + "』可以嗎？", string.Empty, MyDialog.POPSIZE.M, 0x18, 1f, 0x24, 1f);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            ADVManager.playername = name;
            yield return this.audiomanager.PlaySysVoice("system_countdown_12");
            this.isMain = false;
        }
        else
        {
            this.nameinputcursor.CurStart();
            this.nameinputcursor2.CurStart();
        }
        this.showDialog = false;
        EventSystem.current.SetSelectedGameObject(null);
    }
}
