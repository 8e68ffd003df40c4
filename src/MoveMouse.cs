/*
 * Drives a mouth image on a UI Image by choosing one of four sprites (mouse_00 to mouse_03) from
 * the current value of mouse_range. The set of four is picked by ChangeFace.face_range and comes
 * from a sprite atlas, from the shared FileManager.spriteDic cache, from Resources under
 * "FaceParts/", or from the serialized sprite lists. Each frame Update may start lip sync, then
 * calls CheckMouseType to swap sets and ChangeMouse to show the selected shape. prev_range and
 * prev_facerange hold the last applied values, so the image is only touched when something
 * changes. Lip sync reads a comma-separated volume table and sets mouse_range from the playback
 * time of voice channel 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Networking;

/// <summary>
/// With ExecuteInEditMode, Awake, Start and Update also run in the editor, so the hierarchy lookups
/// in InitFunc and Start must succeed outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class MoveMouse : MonoBehaviour {
    /// <summary>
    /// When set, SetMouseType takes sprites from this atlas by name and bypasses
    /// FileManager.spriteDic and Resources entirely.
    /// </summary>
    private SpriteAtlas spriteatlas;

    /// <summary>
    /// Direct sprite sets, one per face index; SetMouseType reads them only when _mouseList2 is
    /// empty, and each inner list needs at least four sprites.
    /// </summary>
    [SerializeField]
    private List<MouseList> _mouseList = new List<MouseList> ();
    /// <summary>
    /// Sprite names, one set per face index; each inner list needs at least four names, used as
    /// atlas names, cache keys and "FaceParts/" resource paths.
    /// </summary>
    [SerializeField]
    private List<MouseList2> _mouseList2 = new List<MouseList2> ();
    /// <summary>
    /// Taken from the grandparent object; its type chooses how far up the hierarchy names are read,
    /// and its face_range chooses the sprite set.
    /// </summary>
    private ChangeFace _changeface;
    public Sprite mouse_00; // 口の画像
    public Sprite mouse_01; // 口の画像
    public Sprite mouse_02; // 口の画像
    public Sprite mouse_03; // 口の画像
    public SpriteRenderer _mouse_00; // 口の画像
    public SpriteRenderer _mouse_01; // 口の画像
    public SpriteRenderer _mouse_02; // 口の画像
    public SpriteRenderer _mouse_03; // 口の画像
    /// <summary>
    /// Index of the shape to show: 0 to 2 come from lip sync or AutoMoveMouse, and 3 is the value
    /// InitFunc, SyncFileLoadFailed and AutoMoveMouse set when they reset the mouth; values outside
    /// 0 to 3 match no case in ChangeMouse.
    /// </summary>
    [Range (0f, 3f)]
    public int mouse_range;
    /// <summary>
    /// Starts at -1, so the first ChangeMouse call always sees a change and applies a sprite.
    /// </summary>
    private int prev_range;
    /// <summary>
    /// Starts at -1, so the first CheckMouseType call with face_range 0 or more loads a set.
    /// </summary>
    private int prev_facerange;

    /// <summary>
    /// Cleared by AutoMoveMouse once its sequence ends.
    /// </summary>
    private bool ismove;
    private Image image;
    private ADVManager advmanager;
    private AudioManager audiomanager;
    private FileManager filemanager;
    /// <summary>
    /// Guards Update so only one lip sync coroutine runs; the coroutine that ends the sync clears
    /// it.
    /// </summary>
    private bool islipsync;
    /// <summary>
    /// Holds the first '_' segment of the character object's name; Update compares it with
    /// ADVManager.talkobjname to tell whether this character is the one speaking.
    /// </summary>
    private string parentname;

    private GUIStyle style;
    private GUIStyleState stylestate;
    [System.Serializable]
    public class MouseList {
        public List<Sprite> List = new List<Sprite> ();
        public MouseList (List<Sprite> list) {
            this.List = list;
        }
    }
    [System.Serializable]
    public class MouseList2 {
        public List<string> List = new List<string> ();
        public MouseList2(List<string> list){
            this.List = list;
        }
    }

    /// <summary>
    /// One field is shared by both preload coroutines, so each overwrites it before polling its own
    /// request.
    /// </summary>
    private ResourceRequest resReq;

    private void Awake () {
        InitFunc ();
    }

    private void InitFunc () {
        // For Render this walks two levels up, then six levels up for the atlas name; for
        // BaseChild the name comes from two levels up.
        _changeface = this.transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
        string objname;
        if(_changeface.type == ChangeFace.Type.Render){
            objname = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
        // Only a name with exactly three parts gives an atlas path; for example "chara_01_a" loads
        // "Atlas/chara_01_a_Atlas", while other names keep spriteatlas null here.
        if(objname.Split('_').Length == 3){
            spriteatlas = Resources.Load<SpriteAtlas>("Atlas/" +objname.Split('_')[0] + "_" + objname.Split('_')[1] + "_" + objname.Split('_')[2] + "_Atlas");
        }
        }else if (_changeface.type == ChangeFace.Type.BaseChild){
            objname = this.transform.parent.gameObject.transform.parent.gameObject.name;
        }
        // When no named atlas was found, the atlas held by SpriteAtlasManager is used instead; if
        // that is also null, SetMouseType falls back to the cache and Resources.
        if(spriteatlas == null){
            spriteatlas = SpriteAtlasManager.spriteAtlas;
        }
        
        mouse_range = 3;
        prev_range = -1;
        prev_facerange = -1;
    }
    // Use this for initialization
    private void Start () {
        style = new GUIStyle();
        style.fontSize = 30;
        stylestate = new GUIStyleState();
        stylestate.textColor = Color.blue;
        style.normal = stylestate;

        audiomanager = AudioManager.Instance;
        filemanager = FileManager.Instance;
        image = GetComponent<Image> ();
        // Shows shape 3 at once, before CheckMouseType has picked a face set.
        image.sprite = mouse_03;
        image.SetNativeSize ();

        advmanager = GameObject.Find ("ADVManager").GetComponent<ADVManager> ();
        if (_changeface.type == ChangeFace.Type.Render) {
            parentname = this.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;

        }
        else if(_changeface.type == ChangeFace.Type.BaseChild) {
            parentname = this.transform.parent.gameObject.transform.parent.gameObject.name;
        }
        // Keeps only the first segment; for example "chara_01_a" becomes "chara".
        parentname = parentname.Split ('_') [0];
        // Loads the set for the current face, then shows the sprite for mouse_range, which
        // InitFunc set to 3.
        CheckMouseType ();
        ChangeMouse ();
    }
    private void OnEnable () {
        // Unity stops a component's coroutines when its GameObject is deactivated, so a lip sync
        // stopped that way would leave the flag true and block every later start.
        islipsync = false;
    }

    // Update is called once per frame
    private void Update () {
        if (!islipsync) {
            // Lip sync starts only when this character's name matches the speaker and voice
            // channel 0 is playing.
            if (parentname == ADVManager.talkobjname && audiomanager.GetVoiceisPlay (0)) {
                // The flag is set before the coroutine starts so Update does not launch a second
                // one while the first is still loading the track, and a coroutine that ends at
                // once can clear it.
                islipsync = true;
                StartCoroutine (LipSyncStart (AudioManager.voicename));
            }
        }
        // Both run every frame, but each returns early unless face_range or mouse_range changed.
        CheckMouseType ();
        ChangeMouse ();
    }

    /// <summary>
    /// Preloads every face set except the one on screen and empty ones, loading each missing sprite
    /// asynchronously and waiting a frame between checks. A loaded asset that is not a Sprite is
    /// stored as null, so a later lookup loads it again.
    /// </summary>
    private IEnumerator PreLoadMouseType () {
        for (int i = 0; i < _mouseList2.Count; i++) {
            if (_mouseList2[i].List.Count == 0 || _changeface.face_range == i) {
                continue;
            }
                Sprite sprite;
                FileManager.spriteDic.TryGetValue (_mouseList2[i].List[0], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[i].List[0]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[i].List[0]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[i].List[1], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[i].List[1]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[i].List[1]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[i].List[2], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[i].List[2]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[i].List[2]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[i].List[3], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[i].List[3]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[i].List[3]] = sprite;
                }
        }
    }

    /// <summary>
    /// Asynchronously caches the four sprites of set no in FileManager.spriteDic, so a later
    /// SetMouseType finds them there instead of loading synchronously. no must be a valid index
    /// into _mouseList2.
    /// </summary>
    public IEnumerator PreLoadMouseType (int no) {
        if (_mouseList2.Count > 0) {

                Sprite sprite;
                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[0], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[no].List[0]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[no].List[0]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[1], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[no].List[1]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[no].List[1]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[2], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[no].List[2]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[no].List[2]] = sprite;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[3], out sprite);
                if (sprite == null) {
                    resReq = null;
                    resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _mouseList2[no].List[3]);
                    while (!resReq.isDone) {
                        yield return 0;
                    }
                    sprite = resReq.asset as Sprite;
                    FileManager.spriteDic[_mouseList2[no].List[3]] = sprite;
                }
        }
    }
    #region リップシンク

    /// <summary>
    /// A volume table on disk, found through FileManager, is preferred; otherwise the one under
    /// Resources is used, whose path has no ".csv" because Resources.Load takes names without their
    /// extension. With neither, the mouth waits out the voice and then resets.
    /// </summary>
    private IEnumerator LipSyncStart (string dataname) {
        if (filemanager.FileExists (dataname + ".vol.csv")) {
            var www = new WWW ("file:///" + filemanager.FilePath (dataname + ".vol.csv"));
            yield return www;

            if (www != null) {
                StringReader sr = new StringReader (www.text);
                StartCoroutine (LipSync (sr));
            } else {
                StartCoroutine (SyncFileLoadFailed ());
            }
        } else {
            TextAsset oldvolcsv = Resources.Load ("voicecsv/" + dataname + ".vol") as TextAsset;
            if (oldvolcsv != null) {
                StringReader sr = new StringReader (oldvolcsv.text);
                StartCoroutine (LipSync (sr));
            } else {
                StartCoroutine (SyncFileLoadFailed ());
            }
        }
    }

    /// <summary>
    /// Keeps islipsync true until the voice stops, so Update does not retry the missing file on
    /// every frame of the same line.
    /// </summary>
    private IEnumerator SyncFileLoadFailed () {
        while (audiomanager.GetVoiceisPlay (0)) {
            yield return null;
        }
        mouse_range = 3;
        islipsync = false;
        yield return null;
    }

    /// <summary>
    /// The table holds one value per sixtieth of the voice time: a time of 1.5 gives index 90. When
    /// the index runs past the end or the cell does not parse, the exception is swallowed and the
    /// previous shape stays. Lip sync also ends early when ADVManager.lipSync goes false.
    /// </summary>
    private IEnumerator LipSync (StringReader sr) {
        var data = sr.ReadToEnd ();
        var array = data.Split (new [] { ',' });
        while (audiomanager.GetVoiceisPlay (0) && ADVManager.lipSync) {
            try {
                mouse_range = int.Parse (array[((int) (audiomanager.GetVoiceTime (0) * 60))]);
            } catch {}
            yield return null;
        }
        // Leaves shape 0 after the voice ends, unlike the failure path, which leaves 3.
        mouse_range = 0;
        islipsync = false;
        yield return null;
    }

    #endregion

    /// <summary>
    /// Plays shapes 0, 1, 2, 1, 0 with 0.05 seconds between each, then returns to 3.
    /// </summary>
    private IEnumerator AutoMoveMouse () {
        mouse_range = 0;
        yield return new WaitForSeconds (0.05f);
        mouse_range = 1;
        yield return new WaitForSeconds (0.05f);
        mouse_range = 2;
        yield return new WaitForSeconds (0.05f);
        mouse_range = 1;
        yield return new WaitForSeconds (0.05f);
        mouse_range = 0;
        yield return new WaitForSeconds (0.05f);
        mouse_range = 3;
        ismove = false;
    }

    public int GetMouseRange () {
        return this.mouse_range;
    }
    /// <summary>
    /// Maps a shape index to its sprite; any index outside 0 to 3 gives null.
    /// </summary>
    public Sprite RetMouse (int no) {
        switch (no) {
            case 0:
                return mouse_00;
            case 1:
                return mouse_01;
            case 2:
                return mouse_02;
            case 3:
                return mouse_03;
            default:
                return null;
        }
    }
    /// <summary>
    /// Reloads sets only when face_range changes to a valid index; for example prev -1, face_range
    /// 2 and face.Length 5 calls SetMouseType(2) and records 2, so later frames skip until
    /// face_range changes.
    /// </summary>
    public void CheckMouseType () {
        if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange) {
            // A face_range at or past face.Length is still recorded, so it is not checked again
            // until face_range changes.
            if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
                SetMouseType (_changeface.face_range);
            }
            prev_facerange = _changeface.face_range;
        }
    }
    /// <summary>
    /// Fills the four sprites for set no, from the atlas, the cache or Resources in that order, or
    /// from _mouseList when no names are given. Each sprite loaded from Resources is stored in the
    /// cache, including null.
    /// </summary>
    public void SetMouseType (int no) {
        if (_mouseList2.Count > 0) {
            if (spriteatlas != null) {
                mouse_00 = spriteatlas.GetSprite (_mouseList2[no].List[0]);
                mouse_01 = spriteatlas.GetSprite (_mouseList2[no].List[1]);
                mouse_02 = spriteatlas.GetSprite (_mouseList2[no].List[2]);
                mouse_03 = spriteatlas.GetSprite (_mouseList2[no].List[3]);
            } else {
                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[0], out Sprite sprite);
                if (sprite != null) {
                    mouse_00 = sprite;
                } else {
                    sprite = Resources.Load<Sprite> ("FaceParts/" + _mouseList2[no].List[0]);
                    mouse_00 = sprite;
                    FileManager.spriteDic[_mouseList2[no].List[0]] = mouse_00;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[1], out sprite);
                if (sprite != null) {
                    mouse_01 = sprite;
                } else {
                    sprite = Resources.Load<Sprite> ("FaceParts/" + _mouseList2[no].List[1]);
                    mouse_01 = sprite;
                    FileManager.spriteDic[_mouseList2[no].List[1]] = mouse_01;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[2], out sprite);
                if (sprite != null) {
                    mouse_02 = sprite;
                } else {
                    sprite = Resources.Load<Sprite> ("FaceParts/" + _mouseList2[no].List[2]);
                    mouse_02 = sprite;
                    FileManager.spriteDic[_mouseList2[no].List[2]] = mouse_02;
                }

                FileManager.spriteDic.TryGetValue (_mouseList2[no].List[3], out sprite);
                if (sprite != null) {
                    mouse_03 = sprite;
                } else {
                    sprite = Resources.Load<Sprite> ("FaceParts/" + _mouseList2[no].List[3]);
                    mouse_03 = sprite;
                    FileManager.spriteDic[_mouseList2[no].List[3]] = mouse_03;
                }
            }
        } else {
            mouse_00 = _mouseList[no].List[0];
            mouse_01 = _mouseList[no].List[1];
            mouse_02 = _mouseList[no].List[2];
            mouse_03 = _mouseList[no].List[3];
        }
        // ChangeMouse only reacts when mouse_range changes, so the new set must be applied here or
        // the old set's sprite would stay until the next shape change.
        switch (mouse_range) {
            case 0:
                image.sprite = mouse_00;
                break;
            case 1:
                image.sprite = mouse_01;
                break;
            case 2:
                image.sprite = mouse_02;
                break;
            case 3:
                image.sprite = mouse_03;
                break;
        }
        image.SetNativeSize ();
    }
    /// <summary>
    /// prev_range is updated only inside a case, so an out-of-range mouse_range runs SetNativeSize
    /// every frame without changing the sprite.
    /// </summary>
    private void ChangeMouse () {
        if (mouse_range != prev_range) {
            switch (mouse_range) {
                case 0:
                    prev_range = mouse_range;
                    image.sprite = mouse_00; // 口の画像
                    break;
                case 1:
                    prev_range = mouse_range;
                    image.sprite = mouse_01; // 口の画像
                    break;
                case 2:
                    prev_range = mouse_range;
                    image.sprite = mouse_02; // 口の画像
                    break;
                case 3:
                    prev_range = mouse_range;
                    image.sprite = mouse_03; // 口の画像
                    break;
            }
            image.SetNativeSize ();
        }
    }
}
