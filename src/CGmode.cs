/*
 * Runs a CG gallery screen. Its pages list entries that unlock once their names are marked 1 in
 * ADVManager.AlreadyRead_CG, and a full-screen viewer crossfades through an entry's images. A
 * replay path hands a scenario and a label to ADVManager. Update routes all input: while CGView is
 * hidden it flips pages, and while CGView is shown it toggles Setumei, steps between read entries
 * or asks to replay. CGShowStart opens the viewer and starts CGShowStartCoroutine, which runs
 * CGShow for each image and CGHide at the end; their shared wait flag keeps Update idle during
 * fades.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CGmode : MonoBehaviour
{
    FileManager filemanager;
    AudioManager audiomanager;
    /// <summary>
    /// Full-screen viewer root; whether it is active decides which branch of Update handles input.
    /// </summary>
    [SerializeField] GameObject CGView;
    [SerializeField] Image Setumei;
    /// <summary>
    /// cgimage shows the current CG; cgimage_prev holds the outgoing sprite underneath it so a new
    /// image fades in over the old one.
    /// </summary>
    [SerializeField] Image cgimage, cgimage_prev;
    /// <summary>
    /// One entry per page, indexed by pageNo; it is hidden while the viewer is open and its first
    /// child Button gets focus on a page change.
    /// </summary>
    [SerializeField] GameObject[] Buttons;
    /// <summary>
    /// Indexed by pageNo. HidePages may be left empty, and every use checks its length first.
    /// </summary>
    [SerializeField] GameObject[] Pages, HidePages;
    /// <summary>
    /// pageNo 0 to 5 selects the P1 to P6 arrays; buttonNo is the index of the entry within that
    /// page.
    /// </summary>
    int pageNo, buttonNo;
    [SerializeField] CommonUI commonui, commonui_hide;
    /// <summary>
    /// Each entry is one or more CG names joined by ';'. For example, "a;b" is one gallery slot
    /// that shows a and then b.
    /// </summary>
    [SerializeField] string[] P1files, P2files, P3files, P4files, P5files, P6files;
    /// <summary>
    /// Parallel to the matching P*files array, so buttonNo indexes both.
    /// </summary>
    [SerializeField] Button[] P1buttons, P2buttons, P3buttons, P4buttons, P5buttons, P6buttons;
    /// <summary>
    /// Parallel to P*files. Each entry is "scenario,label", and an entry whose first field is empty
    /// means there is no replay.
    /// </summary>
    [SerializeField] string[] P1Scenario, P2Scenario, P3Scenario, P4Scenario, P5Scenario, P6Scenario;
    [SerializeField] SetFocusButton[] SetFocusButtons;
    /// <summary>
    /// wait is true while an image is fading, which blocks viewer input in Update; setumei_show
    /// records that Setumei was already forced visible in this viewing session.
    /// </summary>
    bool wait, setumei_show, memoryclear, canupdate;
    /// <summary>
    /// Counts frames since the object woke, so that input stays disabled for the first 30 frames.
    /// </summary>
    int framecount;

    /// <summary>
    /// Scans every name in all six pages and, if all of them read as 1, marks the last P6 entry as
    /// read. In effect, that slot unlocks once the rest of the gallery has been seen.
    /// </summary>
    void Awake()
    {
        filemanager = FileManager.Instance;
        audiomanager = AudioManager.Instance;

        // Starts true and becomes false at the first unread name; the break after each page's loop
        // then skips the remaining scans.
        bool alreadyRead = true;
        int intTemp = 0;
        foreach (string filename in P1files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                // TryGetValue leaves intTemp at 0 for a missing key, so a name not in the
                // dictionary counts as unread.
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        foreach (string filename in P2files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        foreach (string filename in P3files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        foreach (string filename in P4files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        foreach (string filename in P5files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        foreach (string filename in P6files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                // The inner scan stops at the name equal to the last P6 entry, so the slot being
                // unlocked is not required to be read already.
                if (_fname == P6files[P6files.Length - 1]) break;
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    alreadyRead = false;
                    break;
                }
            }
            if (!alreadyRead) break;
        }
        // Uses the whole last P6 entry as the key.
        if (alreadyRead) ADVManager.AlreadyRead_CG[P6files[P6files.Length - 1]] = 1;
    }

    void Start()
    {
    }

    void Update()
    {
        // Input is ignored for the first 30 frames. After that, canupdate is toggled only by the
        // replay code.
        if (framecount == 30)
        {
            canupdate = true;
        }

        if (canupdate)
        {
            if (!CGView.activeSelf)
            {
                // Page browsing. Shoulder buttons or R/T move one page, wrapping at both ends;
                // with 6 pages, going left from page 0 lands on page 5.
                if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
                {
                    // The old page is hidden before pageNo changes, because pageNo is the only
                    // record of which page is visible.
                    Pages[pageNo].SetActive(false);
                    if (HidePages.Length > 0) HidePages[pageNo].SetActive(false);
                    if (pageNo > 0)
                        pageNo--;
                    else
                        pageNo = Pages.Length - 1;
                    // Hands the new page's first child button to its SetFocusButton before the
                    // page is shown.
                    Buttons[pageNo].GetComponent<SetFocusButton>().SetfocusValue(Buttons[pageNo].transform.GetChild(0).GetComponent<Button>());
                    Pages[pageNo].SetActive(true);
                    if (HidePages.Length > 0) HidePages[pageNo].SetActive(true);
                    audiomanager.PlaySysSEStart("sysse_select");
                    // Releases assets no longer referenced by the page that was just hidden.
                    Resources.UnloadUnusedAssets();
                }
                else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
                {
                    Pages[pageNo].SetActive(false);
                    if (HidePages.Length > 0) HidePages[pageNo].SetActive(false);
                    if (pageNo < Pages.Length - 1)
                        pageNo++;
                    else
                        pageNo = 0;
                    Buttons[pageNo].GetComponent<SetFocusButton>().SetfocusValue(Buttons[pageNo].transform.GetChild(0).GetComponent<Button>());
                    Pages[pageNo].SetActive(true);
                    if (HidePages.Length > 0) HidePages[pageNo].SetActive(true);
                    audiomanager.PlaySysSEStart("sysse_select");
                    Resources.UnloadUnusedAssets();
                }
            }
            else if (!wait)
            {
                if (Input.GetButtonDown("Square") || Input.GetKeyDown(KeyCode.S))
                {
                    // Toggles Setumei between fully transparent and fully opaque, keeping its RGB.
                    Color col = Setumei.color;
                    if (col.a > 0) Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 0);
                    else Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 1);
                }
                else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.A))
                {
                    // Input is turned off before the dialog coroutine starts. Only the error
                    // branch below turns it back on at once; otherwise SceneReplay does so when it
                    // finishes.
                    canupdate = false;
                    string[] strArray;
                    switch (pageNo)
                    {
                        case 0:
                            // For example, "s01,L2" splits to ["s01","L2"] and starts a replay,
                            // while "" splits to [""] and plays the error sound.
                            strArray = P1Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                        case 1:
                            strArray = P2Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                        case 2:
                            strArray = P3Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                        case 3:
                            strArray = P4Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                        case 4:
                            strArray = P5Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                        case 5:
                            strArray = P6Scenario[buttonNo].Split(',');
                            if (strArray != null && strArray[0].Length != 0)
                            {
                                StartCoroutine(SceneReplay(strArray));
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_error");
                                canupdate = true;
                            }
                            break;
                    }
                }
                else if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
                {
                    // Steps to the previous slot, wrapping to the last index of the current page's
                    // P*files array.
                    buttonNo--;
                    if (buttonNo < 0) buttonNo = new string[][] { P1files, P2files, P3files, P4files, P5files, P6files }[pageNo].Length - 1;
                    // Stops the running CGShowStartCoroutine so its cleanup does not run, which
                    // leaves CGView open. CGShowStart then reopens the viewer with the new entry,
                    // crossfading from the image still in cgimage.
                    StopAllCoroutines();
                    switch (pageNo)
                    {
                        case 0:
                            // Moves further back past unread slots, so the viewer lands only on an
                            // entry with at least one read name.
                            buttonNo = ShowCGLeftCheck(P1files, buttonNo);
                            CGShowStart(P1files[buttonNo]);
                            // Keeps focus in step with the entry now shown, so that closing the
                            // viewer returns to the matching button.
                            SetFocusButtons[pageNo].SetfocusValue(P1buttons[buttonNo]);
                            break;
                        case 1:
                            buttonNo = ShowCGLeftCheck(P2files, buttonNo);
                            CGShowStart(P2files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P2buttons[buttonNo]);
                            break;
                        case 2:
                            buttonNo = ShowCGLeftCheck(P3files, buttonNo);
                            CGShowStart(P3files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P3buttons[buttonNo]);
                            break;
                        case 3:
                            buttonNo = ShowCGLeftCheck(P4files, buttonNo);
                            CGShowStart(P4files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P4buttons[buttonNo]);
                            break;
                        case 4:
                            buttonNo = ShowCGLeftCheck(P5files, buttonNo);
                            CGShowStart(P5files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P5buttons[buttonNo]);
                            break;
                        case 5:
                            buttonNo = ShowCGLeftCheck(P6files, buttonNo);
                            CGShowStart(P6files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P6buttons[buttonNo]);
                            break;
                    }
                }
                else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
                {
                    // Mirror of the left step: moves forward and wraps to 0 past the last index.
                    buttonNo++;
                    if (buttonNo >= new string[][] { P1files, P2files, P3files, P4files, P5files, P6files }[pageNo].Length) buttonNo = 0;
                    StopAllCoroutines();
                    switch (pageNo)
                    {
                        case 0:
                            // Moves further forward past unread slots.
                            buttonNo = ShowCGRightCheck(P1files, buttonNo);
                            CGShowStart(P1files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P1buttons[buttonNo]);
                            break;
                        case 1:
                            buttonNo = ShowCGRightCheck(P2files, buttonNo);
                            CGShowStart(P2files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P2buttons[buttonNo]);
                            break;
                        case 2:
                            buttonNo = ShowCGRightCheck(P3files, buttonNo);
                            CGShowStart(P3files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P3buttons[buttonNo]);
                            break;
                        case 3:
                            buttonNo = ShowCGRightCheck(P4files, buttonNo);
                            CGShowStart(P4files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P4buttons[buttonNo]);
                            break;
                        case 4:
                            buttonNo = ShowCGRightCheck(P5files, buttonNo);
                            CGShowStart(P5files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P5buttons[buttonNo]);
                            break;
                        case 5:
                            buttonNo = ShowCGRightCheck(P6files, buttonNo);
                            CGShowStart(P6files[buttonNo]);
                            SetFocusButtons[pageNo].SetfocusValue(P6buttons[buttonNo]);
                            break;
                    }
                }
            }
        }
        // framecount keeps rising after 30, so the check above fires only once.
        framecount++; ;
    }

    /// <summary>
    /// Opens the viewer for one slot if any of its ';'-joined names is read. An empty name does
    /// nothing. An entry with no read name only plays the error sound.
    /// </summary>
    public void CGShowStart(string _filename)
    {
        if (_filename != string.Empty)
        {
            string[] filenameArray = _filename.Split(';');
            int isRead = 0;
            // The loop ends at the first read name; otherwise isRead holds the last name's value.
            // For "a;b" with only b read, it ends with 1.
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out isRead);
                if (isRead == 1) break;
            }
            if (isRead != 1)
            {
                audiomanager.PlaySysSEStart("sysse_error");
            }
            else
            {
                audiomanager.PlaySysSEStart("sysse_ok");
                CGView.SetActive(true);
                // Clearing the selection keeps the hidden page's buttons from reacting to the keys
                // used in the viewer.
                EventSystem.current.SetSelectedGameObject(null);
                // commonui is disabled here and re-enabled by CGShowStartCoroutine when the viewer
                // closes.
                commonui.enabled = false;
                Buttons[pageNo].SetActive(false);
                StartCoroutine(CGShowStartCoroutine(_filename));
            }
        }
    }

    /// <summary>
    /// Shows each read name of a slot in order and waits for an advance input after each one.
    /// Cancel (Cross/B) skips the remaining names. At the end it fades out and restores the gallery
    /// UI.
    /// </summary>
    public IEnumerator CGShowStartCoroutine(string _filename)
    {
        string[] filenameArray = _filename.Split(';');
        int isRead = 0;
        int numTemp = 0;
        while (numTemp < filenameArray.Length)
        {
            filenameArray[numTemp].Trim();
            // wait is raised before each image loads and fades, and lowered only once it is fully
            // shown.
            wait = true;
            ADVManager.AlreadyRead_CG.TryGetValue(filenameArray[numTemp], out isRead);
            // Unread names within a slot are skipped silently; only read ones are displayed.
            if (isRead == 1)
            {
                yield return CGShow(filenameArray[numTemp]);
                // Setumei is forced visible only for the first image of a session; later images
                // keep whatever state the toggle in Update set.
                if (!setumei_show)
                {
                    setumei_show = true;
                    Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 1);
                }
                wait = false;
                // Waits until a click, a touch, Circle, Return, Cross or B arrives while the
                // shared dialog is not showing. Presses made while the dialog is up are ignored.
                while (!(Input.GetMouseButtonDown(0) || Input.touchCount > 0 || Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B)) || FileManager.myDialog.GetShowDialog())
                {
                    yield return null;
                }
                // These are checked on the same frame the loop exited, so Cross/B counts as cancel
                // and the other inputs as advance.
                if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
                {
                    audiomanager.PlaySysSEStart("sysse_cancel");
                    break;
                }
            }
            numTemp++;
        }
        // Holding wait during the fade-out keeps Update from stepping or toggling while the viewer
        // closes.
        wait = true;
        Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 0);
        yield return CGHide();
        wait = false;
        setumei_show = false;
        // These undo the UI changes made in CGShowStart, restoring the page buttons and closing
        // the viewer.
        commonui.enabled = true;
        Buttons[pageNo].SetActive(true);
        CGView.SetActive(false);
    }

    /// <summary>
    /// Loads one CG and crossfades it in over the current image. A name found by filemanager is
    /// read from disk; otherwise the sprite is loaded from Resources/cg by its name without
    /// extension. If neither yields an image, nothing on screen changes.
    /// </summary>
    public IEnumerator CGShow(string _filename)
    {
        Texture2D texture = null;
        Sprite sprite = null;
        if (filemanager.FileExists(_filename))
        {
            // The request is polled until done on the calling frame, so the texture is ready
            // before the fade starts.
            using (var www = new WWW(FileManager.URI + filemanager.CGFilePath(_filename))) // to get file
            {
                while (!www.isDone) { }
                texture = www.texture;
            }
        }
        else sprite = Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(_filename));
        if (texture != null || sprite != null)
        {
            // The outgoing sprite and tint are copied to cgimage_prev so the old image stays
            // visible while the new one starts transparent.
            cgimage_prev.enabled = true;
            cgimage_prev.sprite = cgimage.sprite;
            cgimage_prev.color = cgimage.color;
            cgimage.color = new Color(1, 1, 1, 0);
            // The pivot is at the bottom-left, and the rect covers the whole texture.
            if (texture != null) cgimage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
            else if (sprite != null) cgimage.sprite = sprite;
            // Alpha rises by 0.03 per frame, so a fade from 0 takes about 34 frames.
            while (cgimage.color.a < 1f)
            {
                cgimage.color = new Color(1, 1, 1, cgimage.color.a + 0.03f);
                yield return null;
            }
            // Snaps to exactly 1, since the float steps stop slightly above it.
            cgimage.color = new Color(1, 1, 1, 1);
            cgimage_prev.sprite = null;
            cgimage_prev.enabled = false;
        }
        yield break;
    }

    /// <summary>
    /// Fades cgimage out at 0.03 per frame, taking about 34 frames from full opacity, then clears
    /// both image slots.
    /// </summary>
    public IEnumerator CGHide()
    {
        while (cgimage.color.a > 0f)
        {
            cgimage.color = new Color(1, 1, 1, cgimage.color.a - 0.03f);
            yield return null;
        }
        cgimage.sprite = null;
        cgimage_prev.enabled = false;
        // Releases the textures and sprites the view created from files.
        Resources.UnloadUnusedAssets();
        yield break;
    }

    /// <summary>
    /// Sets the index Update uses for this page's files, buttons and scenarios. The Triangle replay
    /// and the shoulder stepping both start from it.
    /// </summary>
    public void SetButtonNo(int no)
    {
        buttonNo = no;
    }

    /// <summary>
    /// Returns no unchanged if any name in filenames[no] reads 1. Otherwise it walks backwards with
    /// wraparound until it finds such a slot. With ["a","b","c"], no = 0 and only b read, it goes
    /// 0, then 2, then 1, and returns 1.
    /// </summary>
    int ShowCGLeftCheck(string[] filenames, int no)
    {
        string[] filenameArray = filenames[no].Split(';');
        int isRead = 0;
        foreach (string _fname in filenameArray)
        {
            ADVManager.AlreadyRead_CG.TryGetValue(_fname, out isRead);
            if (isRead == 1) break;
        }
        // Only 0 counts as unread here, so a stored value other than 0 or 1 stops the walk.
        if (isRead == 0)
        {
            while (isRead == 0)
            {
                no--;
                if (no < 0) no = filenames.Length - 1;
                filenameArray = filenames[no].Split(';');
                foreach (string _fname in filenameArray)
                {
                    ADVManager.AlreadyRead_CG.TryGetValue(_fname, out isRead);
                    if (isRead == 1) break;
                }
            }
        }
        return no;
    }

    /// <summary>
    /// Forward counterpart of ShowCGLeftCheck. With ["a","b","c"], no = 2 and only a read, it goes
    /// from 2 to 0 and returns 0.
    /// </summary>
    int ShowCGRightCheck(string[] filenames, int no)
    {
        string[] filenameArray = filenames[no].Split(';');
        int isRead = 0;
        foreach (string _fname in filenameArray)
        {
            ADVManager.AlreadyRead_CG.TryGetValue(_fname, out isRead);
            if (isRead == 1) break;
        }
        if (isRead == 0)
        {
            while (isRead == 0)
            {
                no++;
                if (no >= filenames.Length) no = 0;
                filenameArray = filenames[no].Split(';');
                foreach (string _fname in filenameArray)
                {
                    ADVManager.AlreadyRead_CG.TryGetValue(_fname, out isRead);
                    if (isRead == 1) break;
                }
            }
        }
        return no;
    }

    void CheckTrophy()
    {
        bool haveTrophy = true;
        bool cleared = true;
        cleared = true;
        int intTemp;
        foreach (string filename in P1files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else {
            haveTrophy = false;
        }
        cleared = true;
        foreach (string filename in P2files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else {
            haveTrophy = false;
        }
        cleared = true;
        foreach (string filename in P3files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else {
            haveTrophy = false;
        }
        cleared = true;
        foreach (string filename in P4files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else
        {
            haveTrophy = false;
        }
        cleared = true;
        foreach (string filename in P5files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else {
            haveTrophy = false;
        }
        cleared = true;
        foreach (string filename in P6files)
        {
            string[] filenameArray = filename.Split(';');
            foreach (string _fname in filenameArray)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(_fname, out intTemp);
                if (intTemp != 1)
                {
                    cleared = false;
                    break;
                }
            }
            if (!cleared) break;
        }
        if (cleared)
        {
        }
        else {
            haveTrophy = false;
        }
        if (haveTrophy)
        {
        }
    }

    /// <summary>
    /// Asks for confirmation. On yes, it hides commonui, activates commonui_hide with nextscene
    /// "Main" and sets ADVManager's static replay fields. Either way it restores the previous
    /// selection and input.
    /// </summary>
    IEnumerator SceneReplay(string[] strArray)
    {
        canupdate = false;
        audiomanager.PlaySysSEStart("sysse_ok");
        // The dialog changes the selection, so the focused object is saved here and restored at
        // the end.
        GameObject tempObject = EventSystem.current.currentSelectedGameObject;
        // Waits until the shared yes/no dialog is closed before reading its answer.
        yield return FileManager.myDialog.ShowDialogYESNO("開始播放插畫場景。\n確定嗎？");
        if (FileManager.myDialog.GetReturnYESNO())
        {
            commonui.gameObject.SetActive(false);
            commonui_hide.gameObject.SetActive(true);
            commonui_hide.nextscene = "Main";
            // The scenario entry must have the form "scenario,label", because both the first and
            // the second field are read.
            ADVManager.scenario = strArray[0];
            ADVManager.replayLabel = strArray[1];
            // Flags that reset the backlog and mark the next run as a still-image replay rather
            // than normal play.
            ADVManager.initbacklog = true;
            ADVManager.isNormalPlay = false;
            ADVManager.isStillRePlay = true;
        }
        EventSystem.current.SetSelectedGameObject(tempObject);
        canupdate = true;
    }
}
