/*
 * Shows one of three eyebrow sprites on a UI Image, chosen by two inputs. The first is the eye
 * range from MoveEye, 0 to 2, which picks one of the three sprites. The second is the expression
 * index face_range on a ChangeFace component two levels up, which decides which set of three
 * sprites is loaded. Each frame, CheckEyebrowType reloads the set when the expression index
 * changes, then ChangeEyebrowFunc swaps sprites when the eye range changes. Named sprites come
 * from a sprite atlas, or else from the shared FileManager.spriteDic cache backed by Resources,
 * and coroutines can fill that cache ahead of time with asynchronous loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeEyebrow : MonoBehaviour {

	/// <summary>
	/// Resolved in InitFunc; when non-null, SetEyebrowType reads sprites by name from it and
	/// bypasses the cache.
	/// </summary>
	private UnityEngine.U2D.SpriteAtlas spriteatlas;
	private ChangeFace _changeface;
    public MoveEye _moveeye;

    public Sprite eyebrow_00;
    public Sprite eyebrow_01;
    public Sprite eyebrow_02;

    public SpriteRenderer _eyebrow_00;
    public SpriteRenderer _eyebrow_01;
    public SpriteRenderer _eyebrow_02;

    /// <summary>
    /// Direct sprites per expression index, used only when _eyebrowList2 is empty; each entry needs
    /// at least three sprites.
    /// </summary>
    [SerializeField]
    private List<EyebrowList> _eyebrowList = new List<EyebrowList>();
    /// <summary>
    /// Sprite names per expression index; a non-empty entry must hold at least three names because
    /// indices 0 to 2 are read, and an empty entry means a transparent sprite.
    /// </summary>
    [SerializeField]
    private List<EyebrowList2> _eyebrowList2 = new List<EyebrowList2>();

    /// <summary>
    /// Last applied eye range and expression index; -1 marks nothing applied yet.
    /// </summary>
    private int prev_range;
    private int prev_facerange;

    private Image image;

    /// <summary>
    /// Holds the request the running preload coroutine is currently waiting on.
    /// </summary>
    private ResourceRequest resReq = null;

    [Serializable]
    public class EyebrowList
    {
        public List<Sprite> List = new List<Sprite>();
        public EyebrowList(List<Sprite> list)
        {
            List = list;
        }
    }
    [Serializable]
    public class EyebrowList2
    {
        public List<string> List = new List<string>();
        public EyebrowList2(List<string> list)
        {
            List = list;
        }
    }

    // Use this for initialization
    void Awake () {
        InitFunc();
    }

    void InitFunc()
    {
        // ChangeFace must sit on the grandparent; if GetComponent finds none, reading its type
        // below throws a NullReferenceException.
        _changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
        string str;
        if (_changeface.type == ChangeFace.Type.Render)
        {
            // For the Render type, the name of the ancestor six levels up selects a per-character
            // atlas.
            str = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
            // Only a name with exactly three parts is used, so "a_b_c" loads "Atlas/a_b_c_Atlas",
            // while "a_b" loads nothing.
            if (str.Split('_').Length == 3) spriteatlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("Atlas/" + str.Split('_')[0] + "_" + str.Split('_')[1] + "_" + str.Split('_')[2] + "_Atlas");

        }
        else if (_changeface.type == ChangeFace.Type.BaseChild)
        {
            str = transform.parent.gameObject.transform.parent.gameObject.name;
        }

        // Falls back to the shared atlas, which may also be null, in which case SetEyebrowType
        // uses the cache path.
        if (spriteatlas == null)  spriteatlas = SpriteAtlasManager.spriteAtlas;

        prev_range = -1;
        prev_facerange = -1;
    }

    // Use this for initialization
    void Start () {
        image = GetComponent<Image>();
        // Set to 0 because eyebrow_00 is shown just below, so ChangeEyebrowFunc swaps only once
        // the eye range differs from 0.
        prev_range = 0;
        image.sprite = eyebrow_00;
        image.SetNativeSize();
		CheckEyebrowType ();
        ChangeEyebrowFunc();
    }

    void OnEnable()
    {
    }

    // Update is called once per frame
    void Update () {
		// Runs before the range check so a new expression's sprites are already in place when the
		// range is applied.
		CheckEyebrowType ();
        ChangeEyebrowFunc();
    }

    void ChangeEyebrowFunc()
    {
        int val = _moveeye.GetEyeRange();
        // Values outside 0 to 2 leave the sprite and prev_range unchanged, so SetNativeSize then
        // runs again every frame.
        if(val != prev_range)
        {
            switch (val)
            {
                case 0:
                    prev_range = val;
                    image.sprite = eyebrow_00;
                    break;
                case 1:
                    prev_range = val;
                    image.sprite = eyebrow_01;
                    break;
                case 2:
                    prev_range = val;
                    image.sprite = eyebrow_02;
                    break;
            }
            image.SetNativeSize();
        } 
    }

    /// <summary>
    /// Returns the current sprite for an eye range of 0 to 2, and null for any other value.
    /// </summary>
    public Sprite RetEyebrow(int no)
    {
        switch (no)
        {
            case 0:
                return eyebrow_00;
            case 1:
                return eyebrow_01;
            case 2:
                return eyebrow_02;
        }
        return null;
    }

	//表情の判別
	public void CheckEyebrowType()
	{
        // A negative index means no expression is selected, so nothing is changed.
        if (_changeface.face_range >= 0)
        {
            if (_changeface.face_range != prev_facerange)
            {
                // Both the previous and the new index must be below face.Length; prev_facerange is
                // recorded even when the set is not applied, so that index is not retried until it
                // changes.
                if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range)
                {
                    SetEyebrowType(_changeface.face_range);
                }
                prev_facerange = _changeface.face_range;
            }
        }
	}

	//表情ナンバーセット
	public void SetEyebrowType(int no)
	{
        // The index is not range-checked, so it must be valid in whichever list is used.
        if (_eyebrowList2.Count > 0)
        {
            if (_eyebrowList2[no].List.Count > 0)
            {
                if (spriteatlas != null)
                {
                    eyebrow_00 = spriteatlas.GetSprite( _eyebrowList2[no].List[0] );
                    eyebrow_01 = spriteatlas.GetSprite( _eyebrowList2[no].List[1] );
                    eyebrow_02 = spriteatlas.GetSprite( _eyebrowList2[no].List[2] );
                }
                else
                {
                    Sprite texture = null;
                    // On a cache miss the sprite is loaded from Resources and stored under its
                    // name; a null result is stored too, and a later lookup loads it again.
                    FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[0], out texture);
                    if (texture != null)
                    {
                        eyebrow_00 = texture;
                    }
                    else
                    {
                        texture = Resources.Load<Sprite>("FaceParts/" + _eyebrowList2[no].List[0]);
                        eyebrow_00 = texture;
                        FileManager.spriteDic[_eyebrowList2[no].List[0]] = eyebrow_00;
                    }
                    FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[1], out texture);
                    if (texture != null)
                    {
                        eyebrow_01 = texture;
                    }
                    else
                    {
                        texture = Resources.Load<Sprite>("FaceParts/" + _eyebrowList2[no].List[1]);
                        eyebrow_01 = texture;
                        FileManager.spriteDic[_eyebrowList2[no].List[1]] = eyebrow_01;
                    }
                    FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[2], out texture);
                    if (texture != null)
                    {
                        eyebrow_02 = texture;
                    }
                    else
                    {
                        texture = Resources.Load<Sprite>("FaceParts/" + _eyebrowList2[no].List[2]);
                        eyebrow_02 = texture;
                        FileManager.spriteDic[_eyebrowList2[no].List[2]] = eyebrow_02;
                    }
                }
            }
            else
            {
                // An expression with no names shows the same transparent sprite for all three eye
                // ranges.
                Sprite sp = Resources.Load<Sprite>("alphaOnly");
                eyebrow_00 = sp;
                eyebrow_01 = sp;
                eyebrow_02 = sp;
            }
        }
        else
        {
            eyebrow_00 = _eyebrowList[no].List[0];
            eyebrow_01 = _eyebrowList[no].List[1];
            eyebrow_02 = _eyebrowList[no].List[2];
        }

        //表情のデフォルト値も変更する
        int val = _moveeye.GetEyeRange();
        switch (val)
        {
            case 0:
                image.sprite = eyebrow_00;
                break;
            case 1:
                image.sprite = eyebrow_01;
                break;
            case 2:
                image.sprite = eyebrow_02;
                break;
        }

        image.SetNativeSize();
    }

    /// <summary>
    /// Fills the cache with the three sprites of one expression without blocking a frame; it
    /// expects at least three names and ignores any atlas.
    /// </summary>
    public IEnumerator PreLoadEyebrowType(int no)
    {
        Sprite texture = null;
        if (_eyebrowList2.Count > 0)
        {
            FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[0], out texture);
            if (texture == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[0]);
                // Yields once per frame until Unity finishes the asynchronous load.
                while (!resReq.isDone) { yield return 0; }
                texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                FileManager.spriteDic[_eyebrowList2[no].List[0]] = texture;
            }
            FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[1], out texture);
            if (texture == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[1]);
                while (!resReq.isDone) { yield return 0; }
                texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                FileManager.spriteDic[_eyebrowList2[no].List[1]] = texture;
            }
            FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[2], out texture);
            if (texture == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[2]);
                while (!resReq.isDone) { yield return 0; }
                texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                FileManager.spriteDic[_eyebrowList2[no].List[2]] = texture;
            }
        }
    }

    /// <summary>
    /// Preloads every expression except empty ones and the current face_range, whose sprites
    /// SetEyebrowType has already loaded, waiting on each load before starting the next.
    /// </summary>
    private IEnumerator PreLoadEyebrowType()
    {
        Sprite texture = null;
        if (_eyebrowList2.Count > 0)
        {
            for (int no = 0; no < _eyebrowList2.Count; no++)
            {
                if (_eyebrowList2[no].List.Count == 0 || _changeface.face_range == no) continue;
                FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[0], out texture);
                if (texture == null)
                {
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[0]);
                    while (!resReq.isDone) { yield return 0; }
                    texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                    FileManager.spriteDic[_eyebrowList2[no].List[0]] = texture;
                }
                FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[1], out texture);
                if (texture == null)
                {
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[1]);
                    while (!resReq.isDone) { yield return 0; }
                    texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                    FileManager.spriteDic[_eyebrowList2[no].List[1]] = texture;
                }
                FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[2], out texture);
                if (texture == null)
                {
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _eyebrowList2[no].List[2]);
                    while (!resReq.isDone) { yield return 0; }
                    texture = resReq.asset as Sprite; //ゲットすると返却値はオブジェクト型になるので変換が必要
                    FileManager.spriteDic[_eyebrowList2[no].List[2]] = texture;
                }
            }
        }
    }
}
