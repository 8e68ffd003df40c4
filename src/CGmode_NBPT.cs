/*
 * Builds a still gallery from NBPTMainSystem data and plays its full images. Start sorts every
 * still into per-character lists of StillData and lays out list 0; SetStillLine rebuilds the
 * scrollable Content for one list in rows of retsuNum thumbnail buttons. Each enabled button calls
 * CGShowStart, whose coroutine steps through the ';'-separated image names, crossfading each in
 * with CGShow and waiting for input, and ends with CGHide. CGShow and CGHide share createdSprite
 * and createdTexture so that only images built at runtime get destroyed. Read flags come from
 * ADVManager.AlreadyRead_CG, where 1 marks a read image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CGmode_NBPT : MonoBehaviour
{
    private FileManager filemanager;
    private AudioManager audiomanager;

    /// <summary>
    /// Buttons per row: SetStillLineCoroutine starts a new line object after every retsuNum placed
    /// buttons and picks the slot as j % retsuNum, so the line prefab needs at least this many
    /// buttons.
    /// </summary>
    public int retsuNum = 2;
    
    [SerializeField] private GameObject CGView; //明るさでやる場合にいる
    [SerializeField] private UnityEngine.UI.Image Setumei;
    [SerializeField] private UnityEngine.UI.Image cgimage;
    [SerializeField] private UnityEngine.UI.Image cgimage_prev;

    [SerializeField] private GameObject Content;
    [SerializeField] private UnityEngine.UI.ScrollRect scrollRect;
    
    [SerializeField] private GameObject[] Buttons;
    [SerializeField] private GameObject[] Pages;
    [SerializeField] private GameObject[] HidePages;

    private int pageNo;     //表示してるページ
    private int buttonNo;   //前に見てたSTILLナンバー
    [SerializeField] private CommonUI commonui;
    [SerializeField] private CommonUI commonui_hide;

    [SerializeField] private string[] P1files;
    [SerializeField] private string[] P2files;
    [SerializeField] private string[] P3files;
    [SerializeField] private string[] P4files;
    [SerializeField] private string[] P5files;
    [SerializeField] private string[] P6files;
    [SerializeField] private Button[] P1buttons;
    [SerializeField] private Button[] P2buttons;
    [SerializeField] private Button[] P3buttons;
    [SerializeField] private Button[] P4buttons;
    [SerializeField] private Button[] P5buttons;
    [SerializeField] private Button[] P6buttons;
    [SerializeField] private string[] P1Scenario;
    [SerializeField] private string[] P2Scenario;
    [SerializeField] private string[] P3Scenario;
    [SerializeField] private string[] P4Scenario;
    [SerializeField] private string[] P5Scenario;
    [SerializeField] private string[] P6Scenario;

    [SerializeField] private SetFocusButton[] SetFocusButtons;

    /// <summary>
    /// True while an image is fading in or out, false while CGShowStartCoroutine waits for input.
    /// </summary>
    private bool wait;
    private bool setumei_show;  //説明表示中か

    private bool memoryclear;   //雑なやり方
    private bool canupdate;     //Update内の処理できるかどうか

    private int framecount;     //sethalfalpha用
    private bool isProcessing;

    /// <summary>
    /// The sprite and texture built from a file loaded by CGShow; bundle and Resources sprites are
    /// never stored here, so ReleaseCreatedImage destroys only runtime-made objects.
    /// </summary>
    private Sprite createdSprite;
    private Texture2D createdTexture;

    [Serializable]
    public class StillDataList
    {
        /// <summary>
        /// Stills in one gallery tab; Start fills indices 0 to 5, and SetStillLine(no) shows
        /// stillDataList[no].
        /// </summary>
        public List<StillData> stilldatas = new List<StillData>();
    }

    /// <summary>
    /// Start replaces each element with a fresh list, so anything serialized into it is discarded.
    /// </summary>
    [SerializeField] private StillDataList[] stillDataList = new StillDataList[20];

    [Serializable]
    public class StillData
    {
        public string fileName;
        public bool enable;
        public string stillID;
    }

    [SerializeField] private GameObject ScrollViewObj_C;
    [SerializeField] private GameObject ScrollViewObj_RC;
    [SerializeField] private GameObject ContentLineObjectPrefab;
    [SerializeField] private GameObject Button_Canvas;
    List<GameObject> objList = new List<GameObject>();

    /// <summary>
    /// Caches the singletons so Start and the later coroutines can use them.
    /// </summary>
    void Awake()
    {
        filemanager = FileManager.Instance;
        audiomanager = AudioManager.Instance;
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < stillDataList.Length; ++i)
        {
            stillDataList[i] = new StillDataList();
        }

        string str = string.Empty;

        // For each still, each listed character ID is matched against the character table, and the
        // match's index decides the tab: index 0 puts the still into all six tabs, index k into
        // tab k - 1, e.g. index 3 into stillDataList[2].
        for (int stillno = 0; stillno < NBPTMainSystem.stillGet.stills.Length; ++stillno)
        {
            // One StillData object per still is shared by every tab it lands in, so the Contains
            // check in AddStillData, which compares references, keeps a still with several
            // matching characters from appearing twice in one tab.
            var data = new StillData()
            ;
            for (int idNum = 0; idNum < NBPTMainSystem.stillGet.stills[stillno].characterIDs.Length; ++idNum)
            {
                for (int chNum = 0; chNum < NBPTMainSystem.characterGet.characters.Length; ++chNum)
                {
                    //このシーンの登場人物と合致したらリストに入れる
                    if (NBPTMainSystem.stillGet.stills[stillno].characterIDs[idNum] ==
                        NBPTMainSystem.characterGet.characters[chNum].characterID)
                    {
                        if (chNum == 0)
                        {
                            data.fileName = NBPTMainSystem.stillGet.stills[stillno].imagePath;
                            data.enable = NBPTMainSystem.stillGet.stills[stillno].enable;
                            data.stillID = NBPTMainSystem.stillGet.stills[stillno].stillID;
                            AddStillData(0, data);
                            AddStillData(1, data);
                            AddStillData(2, data);
                            AddStillData(3, data);
                            AddStillData(4, data);
                            AddStillData(5, data);
                        }
                        else
                        {
                            data.fileName = NBPTMainSystem.stillGet.stills[stillno].imagePath;
                            data.enable = NBPTMainSystem.stillGet.stills[stillno].enable;
                            data.stillID = NBPTMainSystem.stillGet.stills[stillno].stillID;
                            AddStillData(chNum - 1, data);
                        }
                    }
                }
            }
        }

        SetStillLine(0);
    }

    /// <summary>
    /// Appends data to the given tab unless that same object is already there.
    /// </summary>
    private void AddStillData(int listNo, StillData data)
    {
        if (!stillDataList[listNo].stilldatas.Contains(data))
        {
            stillDataList[listNo].stilldatas.Add(data);
        }
    }

    /// <summary>
    /// The coroutine contains no waiting yield, so the whole rebuild finishes within this call
    /// unless the isProcessing guard rejects it.
    /// </summary>
    public void SetStillLine(int no)
    {
        StartCoroutine(SetStillLineCoroutine(no));
    }

    //スチルギャラリーのボタン群配置
    public IEnumerator SetStillLineCoroutine(int no)
    {
        //連打防止処理
        if (isProcessing)
        {
            yield break;
        }
        // Set before the rebuild and cleared at its end, so a repeated call during a rebuild is
        // dropped.
        isProcessing = true;

        //削除確認
        List<GameObject> objlist = new List<GameObject>();
        // Destroy takes effect at the end of the frame, so the old line objects are still children
        // of Content while the new lines are added.
        objlist = GetAllChildren.GetAll(Content);
        foreach (GameObject go in objlist)
        {
            Destroy(go);
        }

        // max is the number of stills in the chosen tab; an empty tab leaves Content with no
        // lines.
        int max = stillDataList[no].stilldatas.Count;

        int i = 0;
        int j = 0;
        bool isNewline = true;
        List<GameObject> glist = new List<GameObject>();

        for (; i < max; ++i)
        {
            if (isNewline)
            {
                glist.Clear();
                GameObject LineObject = (GameObject) Instantiate(
                ContentLineObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
                LineObject.name = "CGmodeScrollViewContentLineObject" + j / retsuNum;
                LineObject.transform.SetParent(Content.transform, false);
                LineObject.GetComponent<CanvasGroup>().alpha = 1;
                LineObject.SetActive(true);
                
                objList.Add(LineObject);

                List<GameObject> list = new List<GameObject>();
                list = GetAllChildren.GetAll(LineObject);

                // Only children carrying a Button become slots, in the order GetAllChildren
                // returns them.
                for (int num = 0; num < list.Count; ++num)
                {
                    if (list[num].GetComponent<Button>() != null)
                    {
                        glist.Add(list[num]);
                    }
                }

                //一旦全て非表示
                for (int num = 0; num < glist.Count; ++num)
                {
                    glist[num].SetActive(false);
                }

                isNewline = false;
            }

            Debug.Log(i);

            // Both enabled and disabled stills take a slot; only enabled ones get a thumbnail and
            // a click handler.
            if (glist[j % retsuNum].GetComponent<Button>() != null)
            {
                //このままやるとLDL getの値（bool）が入ってしまうみたいです・・・GC問題とかで・・・・・・
                int val = i;
                // An entry may hold several ';'-separated paths; fname keeps each one's name
                // without directory and extension.
                string[] fnameTMP = stillDataList[no].stilldatas[val].fileName.Split(';');
                string[] fname = new string[fnameTMP.Length];
                for (int cnt = 0; cnt < fname.Length; cnt++)
                {
                    fname[cnt] = Path.GetFileNameWithoutExtension(fnameTMP[cnt]);
                }

                int already_read_CG = 0;
	            if( stillDataList[no].stilldatas[val].enable ) {
                    // The thumbnail name replaces the first character of the first path with "th",
                    // e.g. "c01.png" becomes "th01.png"; the search tries the asset bundle, then
                    // Resources/cg, then both again with the extension-free form "th01".
                    string cg_name = "th" + fnameTMP[0].Substring(1, fnameTMP[0].Length - 1);   //サムネは最初のやつ
                    Debug.Log(cg_name);
                    Sprite sp2 = MyAssetBundleManager.GetAssetBundleCG(cg_name);
                    if (sp2 == null)
                    {
                        sp2 = Resources.Load<Sprite>("cg/" + cg_name);
                    }
                    cg_name = "th" + fname[0].Substring(1, fname[0].Length - 1);
                    Debug.Log(cg_name);
                    if (sp2 == null)
                    {
                        sp2 = MyAssetBundleManager.GetAssetBundleCG(cg_name);
                    }
                    if (sp2 == null)
                    {
                        sp2 = Resources.Load<Sprite>("cg/" + cg_name);
                    }

			        // The no-image label is hidden for every enabled still, whether or not a
			        // thumbnail was found.
			        glist[j % retsuNum].transform.Find("text_noimage").gameObject.SetActive(false);
                    
                    if (sp2 != null)
                    {
                        // The slot's SpriteAtlasManager filename is cleared only when a thumbnail
                        // sprite was found.
                        glist[j % retsuNum].GetComponent<SpriteAtlasManager>().filename = string.Empty;
                    }
                    
                    glist[j % retsuNum].transform.GetComponent<Image>().sprite = sp2;
			    	// val, not i, is captured: a for-loop variable is one variable shared by all
			    	// iterations, so a lambda over i would read max after the loop. The handler
			    	// passes this still's full ';' list to CGShowStart.
			    	glist[j % retsuNum].GetComponent<Button>().onClick.AddListener(() => CGShowStart(stillDataList[no].stilldatas[val].fileName));

                }
                // The slot is shown and j advances; when j reaches a multiple of retsuNum, the
                // next still opens a new line.
                glist[j % retsuNum].SetActive(true);
                j++;
                if(j % retsuNum == 0)
                {
                    isNewline = true;
                }
            }
        }

        //ContentSizeFitterのレイアウトを一旦リセット
        Content.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
        //ScrollRectを一番上にセット
        scrollRect.verticalNormalizedPosition = 1;

        isProcessing = false;
    }
    
    void Update()
    {
    }

    /// <summary>
    /// Opens the viewer for one gallery entry; an empty string does nothing.
    /// </summary>
    public void CGShowStart(string _filename)       //スチルギャラリーに入る
    {
        if (_filename != string.Empty)
        {
            //ファイルリストを「;」で分解する
            string[] filenames = _filename.Split(';');
            //複数のファイルに対応　一つでも表示できれば・・・
            int already_read_CG = 0;
            // Stops at the first part flagged 1; a missing key sets the flag to 0.
            foreach (string fname in filenames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG == 1)
                {
                    break;
                }
            }

            already_read_CG = 1;	// UNLOCK
			if (already_read_CG != 1) {
                audiomanager.PlaySysSEStart("sysse_error");
			} else {
                // On the OK path the viewer object is shown and the UI selection is cleared before
                // the playback coroutine starts.
                audiomanager.PlaySysSEStart("sysse_ok");
                CGView.SetActive(true);	//明るさでやる場合はいる
                EventSystem.current.SetSelectedGameObject(null);    //選択してるやつ消す
                StartCoroutine(CGShowStartCoroutine(_filename));
            }
        }
    }

    /// <summary>
    /// Shows each ';'-separated image in turn and waits for input between them.
    /// </summary>
    public IEnumerator CGShowStartCoroutine(string _filename)       //スチルギャラリーに入る
    {
        // The EventSystem object is switched off for the whole playback and back on at the end, so
        // the gallery UI gets no clicks or navigation meanwhile.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        string[] filenames = _filename.Split(';');
        int already_read_CG = 0;
        int i = 0;
        while (i < filenames.Length)
        {
            // Trimming lets lists written as "a; b" resolve to names without spaces.
            filenames[i] = filenames[i].Trim(); 
            wait = true;
            ADVManager.AlreadyRead_CG.TryGetValue(filenames[i], out already_read_CG);
            already_read_CG = 1;
            if (already_read_CG == 1)
            {
                // Waits until the new image has fully faded in, then clears wait before polling
                // input.
                yield return CGShow(filenames[i]);
                wait = false;
                //入力待ち
                while ((!Input.GetMouseButtonDown(0) && Input.touchCount == 0 && !Input.GetButtonDown("Circle") &&
                        !Input.GetKeyDown(KeyCode.Return) && !Input.GetButtonDown("Cross") && !Input.GetKeyDown(KeyCode.B))
                       || FileManager.myDialog.GetShowDialog())
                {
                    yield return null;
                }
                // Any listed input moves to the next image, but Cross or B also plays the cancel
                // sound and leaves the loop, skipping the remaining images.
                if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
                {
                    audiomanager.PlaySysSEStart("sysse_cancel");
                    break;
                }
            }
            i++;
        }
        // After the last image or a cancel, the current image fades out before the viewer is
        // hidden and the EventSystem comes back.
        wait = true;
        yield return CGHide();

        wait = false;
        CGView.SetActive(false);
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }


    /// <summary>
    /// Loads one image and crossfades it over the one on screen. A name that FileManager reports as
    /// existing is read through WWW from FileManager.URI plus CGFilePath; otherwise the
    /// extension-free name is tried in the asset bundle and then in Resources/cg. If nothing loads,
    /// the displayed image stays as it is.
    /// </summary>
    public IEnumerator CGShow(string _filename)
    {
        Texture2D texture = null;
        Sprite sprite = null;
        //ファイルの有無をチェック
        if (filemanager.FileExists(_filename))
        {
            // The request is polled in an empty loop until done, so the texture is read within
            // this frame, and the WWW is disposed when the using block ends.
            using (WWW www = new WWW(FileManager.URI + filemanager.CGFilePath(_filename)))
            {
                while (!www.isDone) ;
                texture = www.texture;
            }
        }
        else
        {
            sprite = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(_filename));
            if (sprite == null)
            {
                sprite = Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(_filename));
            }
        }

        if (texture != null || sprite != null)
        {

            //最初に今表示してる絵を退避
            Sprite oldSprite = createdSprite;
            // The previous runtime-made sprite and texture are held back and destroyed only after
            // the fade, because cgimage_prev still shows them during it.
            Texture2D oldTexture = createdTexture;
            createdSprite = null;
            createdTexture = null;
            cgimage_prev.enabled = true;
            cgimage_prev.sprite = cgimage.sprite;
            cgimage_prev.color = cgimage.color;
            // cgimage_prev takes over the old picture at its current colour while the new one
            // starts fully transparent on top.
            cgimage.color = new Color(1f, 1f, 1f, 0f);
            //次に表示する画像を設定
            if (texture != null)
            {
                // A sprite is built over the whole texture with its pivot at the bottom-left
                // corner, and is recorded for later release.
                cgimage.sprite = Sprite.Create(
                    texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero
                );
                createdSprite = cgimage.sprite;
                createdTexture = texture;
            }
            else if (sprite != null)
            {
                cgimage.sprite = sprite;
            }
            cgimage_prev.SetNativeSize();
            cgimage.SetNativeSize();
        
            //フェードインを開始
            while (cgimage.color.a < 1)
            {
		        // Alpha rises by 0.03 per frame at 60 fps, scaled by deltaTime: 1 / 0.03 gives 34
		        // frames, about 0.57 s, at any frame rate.
		        cgimage.color = new Color(1f, 1f, 1f, cgimage.color.a + (0.03f * Time.deltaTime * 60));
                yield return null;
            }
            // Alpha is set to exactly 1, then the old picture is dropped and its runtime objects
            // destroyed.
            cgimage.color = new Color(1f, 1f, 1f, 1f);
            cgimage_prev.sprite = null;
            cgimage_prev.enabled = false;
            ReleaseCreatedImage(oldSprite, oldTexture);
        }
    }

    /// <summary>
    /// Fades cgimage out at the same rate as the fade-in, clears both images and destroys the
    /// runtime-made sprite and texture, leaving nothing for the next CGShow to release.
    /// </summary>
    public IEnumerator CGHide()
    {
        while (cgimage.color.a > 0)
        {
            cgimage.color = new Color(1f, 1f, 1f, cgimage.color.a - (0.03f * Time.deltaTime * 60));
            yield return null;
        }
        cgimage.sprite = null;
        cgimage_prev.enabled = false;
        ReleaseCreatedImage(createdSprite, createdTexture);
        createdSprite = null;
        createdTexture = null;
    }

    /// <summary>
    /// Destroys whichever of the two objects is not null; callers pass only runtime-made ones.
    /// </summary>
    private void ReleaseCreatedImage(Sprite s, Texture2D t)
    {
        if (s != null) Destroy(s);
        if (t != null) Destroy(t);
    }

    public void SetButtonNo(int no)
    {
        buttonNo = no; 
    }

    //見れないCGを探して表示CGを左に変更
    private int ShowCGLeftCheck(string[] filenames, int no)
    {
        // Returns no if entry no has a part flagged 1; otherwise steps left, wrapping from 0 to
        // the last index, until such an entry is found. With three entries, no = 0 unread and
        // entry 2 read, it returns 2.
        string[] fname = filenames[no].Split(';');
        int already_read_CG = 0;
        //複数のファイルに対応　一つでも表示できれば・・・
        foreach (string fname2 in fname)
        {
            ADVManager.AlreadyRead_CG.TryGetValue(fname2, out already_read_CG);
            if (already_read_CG == 1)
            {
                break;
            }
        }
        if (already_read_CG == 0)
        {
            while (already_read_CG == 0)
            {
                no -= 1;
                if (no < 0)
                {
                    no = filenames.Length-1;
                }

                fname = filenames[no].Split(';');
                foreach (string fname2 in fname)
                {
                    ADVManager.AlreadyRead_CG.TryGetValue(fname2, out already_read_CG);
                    if (already_read_CG == 1)
                    {
                        break;
                    }
                }
            }
        }
        return no;
    }
    
    /// <summary>
    /// Mirror of ShowCGLeftCheck that steps right and wraps from the last index to 0; with three
    /// entries, no = 2 unread and entry 0 read, it returns 0.
    /// </summary>
    private int ShowCGRightCheck( string[] filenames, int no )
    {
        string[] fname = filenames[no].Split(';');
        int already_read_CG = 0;
        //複数のファイルに対応　一つでも表示できれば・・・
        foreach (string fname2 in fname)
        {
            ADVManager.AlreadyRead_CG.TryGetValue(fname2, out already_read_CG);
            if (already_read_CG == 1)
            {
                break;
            }
        }
        if (already_read_CG == 0)
        {
            while (already_read_CG == 0)
            {
                no += 1;
                if (no >= filenames.Length)
                {
                    no = 0;
                }
                fname = filenames[no].Split(';');
                foreach (string fname2 in fname)
                {
                    ADVManager.AlreadyRead_CG.TryGetValue(fname2, out already_read_CG);
                    if (already_read_CG == 1)
                    {
                        break;
                    }
                }
            }
        }
        return no;
    }

    /// <summary>
    /// trophy stays true only if every part of every entry in P1files to P6files is flagged 1; each
    /// page's scan stops at its first part that is not 1.
    /// </summary>
    private void CheckTrophy()
    {
        bool trophy = true;

        int already_read_CG = 0;
        bool check = true;

        check = true;
        foreach( string fnamesAll in P1files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        check = true;
        foreach( string fnamesAll in P2files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        check = true;
        foreach( string fnamesAll in P3files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        check = true;
        foreach( string fnamesAll in P4files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        check = true;
        foreach( string fnamesAll in P5files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        check = true;
        foreach( string fnamesAll in P6files )
        {
            string[] fnames = fnamesAll.Split(';');
            //差分が全部解放されていれば解放ということにする
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out already_read_CG);
                if (already_read_CG != 1)
                {
                    check = false;
                    //差分の1個でも未開放なら差分は未開放すなわち戻る！
                    break;
                }
            }
            if (!check)
            {
                //差分の1個でも未開放なら差分は未開放すなわち戻る！
                break;
            }
        }
        if (!check)
            trophy = false;

        if (trophy)
        {
        }
    }

    // 使われてない気がするが
    private IEnumerator SceneReplay(string[] strArray)
    {
        // canupdate is cleared while the confirmation dialog is open and set again after it.
        canupdate = false;
        
        //選択オブジェクト記憶
        audiomanager.PlaySysSEStart("sysse_ok");
        GameObject SelectObject = EventSystem.current.currentSelectedGameObject;
        // Plays the OK sound, then waits for the YES/NO dialog to close.
        yield return FileManager.myDialog.ShowDialogYESNO("開始播放插畫場景。\n確定嗎？", string.Empty, MyDialog.POPSIZE.M, 24, 1f,
            36, 1f);
        // On YES, the visible CommonUI is hidden and the hidden one is switched on with next scene
        // "Main"; ADVManager takes the scenario from strArray[0] and the replay label from
        // strArray[1], and its flags mark a still replay instead of normal play, with initbacklog
        // set.
        if (FileManager.myDialog.GetReturnYESNO())
        {
            commonui.gameObject.SetActive(false);
            commonui_hide.gameObject.SetActive(true);
            commonui_hide.nextscene = "Main";
            ADVManager.scenario = strArray[0];
            ADVManager.replayLabel = strArray[1];
            ADVManager.initbacklog = true;
            ADVManager.isNormalPlay = false;
            ADVManager.isStillRePlay = true;
        }
        // The selection saved before the dialog is restored on either answer.
        EventSystem.current.SetSelectedGameObject(SelectObject);
        canupdate = true;
    }
}
