/*
 * Keeps a UI Image showing a chin sprite that follows two sibling components: the face index from
 * ChangeFace picks which set of four sprites is loaded, and the mouth range from MoveMouse picks
 * which of those four is shown. Update runs CheckChinType before ChangeMouse, so a new set is in
 * place before a sprite is picked from it. A set comes from Sprite lists filled in the Inspector
 * or, if any name lists exist, from names looked up in a sprite atlas or in the shared
 * FileManager.spriteDic cache backed by Resources under "FaceParts/". The coroutines fill that
 * cache ahead of time without blocking a frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ExecuteInEditMode]

public class ChangeChin : MonoBehaviour
{
    /// <summary>
    /// Each entry is one face's four sprites, indexed by mouth range 0 to 3; read only when
    /// _chinList2 is empty.
    /// </summary>
    public List<ChinList> _chinList = new List<ChinList>();
    /// <summary>
    /// Each entry is one face's four sprite names; when this list has any entries it is used
    /// instead of _chinList, and every entry used needs at least four names.
    /// </summary>
    public List<ChinList2> _chinList2 = new List<ChinList2>();

    /// <summary>
    /// Taken from SpriteAtlasManager in InitFunc; when it is null, names resolve through
    /// FileManager.spriteDic and Resources instead.
    /// </summary>
    private UnityEngine.U2D.SpriteAtlas spriteatlas;

    private ChangeFace _changeface;
    private MoveMouse _movemouse;

	/// <summary>
	/// The current face's set, one sprite per mouth range; SetChinType overwrites all four.
	/// </summary>
	public Sprite ago_00;
	public Sprite ago_01;
	public Sprite ago_02;
	public Sprite ago_03;

    public SpriteRenderer _ago_00;
    public SpriteRenderer _ago_01;
    public SpriteRenderer _ago_02;
    public SpriteRenderer _ago_03;

	/// <summary>
	/// Last applied mouth range and face index, compared each frame so work happens only on a
	/// change.
	/// </summary>
	private int prev_range;
	private int prev_facerange;

    private Image image;
    private ResourceRequest resReq;


    void Awake()
	{
		InitFunc();
	}
    
    void InitFunc()
	{

        // -1 matches no valid index, so the first face check goes through.
        prev_range = -1;

		prev_facerange = -1;


		// Expects ChangeFace on the grandparent and a child named "mouse" with MoveMouse under the
		// parent; if either is missing, these stay null and the per-frame calls throw.
		_changeface = this.transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
		
		_movemouse = this.transform.parent.gameObject.transform.Find("mouse").GetComponent<MoveMouse>();

        if (spriteatlas == null)
        {
            spriteatlas = SpriteAtlasManager.spriteAtlas;
        }
       
	}

    void Start()
	{
        image = GetComponent<Image>();

		// Matches the ago_00 assigned next, so ChangeMouse does nothing until the range moves away
		// from 0.
		prev_range = 0;
		
		image.sprite = ago_00;
		
		image.SetNativeSize();

        // Face first, so the mouth sprite is picked from the right set.
        CheckChinType();

        ChangeMouse();

	}

	void Update ()
	{
        CheckChinType();

		ChangeMouse();

    }

	private void ChangeMouse()
	{
		int rangeNo = _movemouse.GetMouseRange();
		
		// A range outside 0 to 3 hits default and leaves both sprite and prev_range unchanged; for
		// example range 5 with prev_range 2 keeps ago_02 and repeats SetNativeSize every frame.
		if(rangeNo != prev_range)
		{
			switch (rangeNo)
			{
				case 0:
					prev_range = rangeNo;
					image.sprite = ago_00;
					break;
				case 1:
					prev_range = rangeNo;
					image.sprite = ago_01;
					break;
				case 2:
					prev_range = rangeNo;
					image.sprite = ago_02;
					break;
				case 3:
					prev_range = rangeNo;
					image.sprite = ago_03;
					break;
				default:
					break;
				
			}
			
			// Resizes the RectTransform to the new sprite's pixel size, since the four sprites can
			// differ in size.
			image.SetNativeSize();
		}
	}

    /// <summary>
    /// Returns the current set's sprite for a mouth range, or null outside 0 to 3.
    /// </summary>
    public Sprite RetAgo(int no)
    {
        switch(no)
        {
            case 0:
            return ago_00;

            case 1:
            return ago_01;

            case 2:
            return ago_02;

            case 3:
            return ago_03;

            default:
            return null;
        }
    }

	public void CheckChinType()
	{
		// A negative face index is ignored and prev_facerange is left as it was.
		if(_changeface.face_range >=0)
		{
			if(_changeface.face_range != prev_facerange)
			{
                // Both the last and the new index must be below face.Length; with Length 3, moving
                // from 1 to 2 loads set 2, while a new index of 4 loads nothing.
                if(_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range)
				{
					SetChinType(_changeface.face_range);				
				}

                // Recorded even when the guard failed, so the same index is not tried again each
                // frame.
                prev_facerange = _changeface.face_range;
            }
		}
	}
	
	/// <summary>
	/// no indexes the chosen list without a bounds check; the only guard in this class is
	/// CheckChinType's test against face.Length.
	/// </summary>
	public void SetChinType(int no)
	{
        if (_chinList2.Count > 0)
        {
            if (spriteatlas != null)
            {
                // Names are resolved straight from the atlas, with no cache lookup.
                ago_00 = spriteatlas.GetSprite(_chinList2[no].List[0]);
                ago_01 = spriteatlas.GetSprite(_chinList2[no].List[1]);
                ago_02 = spriteatlas.GetSprite(_chinList2[no].List[2]);
                ago_03 = spriteatlas.GetSprite(_chinList2[no].List[3]);
            }
            else
            {
                // For each slot: use the cached sprite, or load it from Resources and cache the
                // result; a null cached value counts as a miss and is loaded again.
                Sprite spr;

                FileManager.spriteDic.TryGetValue(_chinList2[no].List[0], out spr);

                if (spr != null)
                {
                    ago_00 = spr;
                }
                else
                {
                    ago_00 = Resources.Load<Sprite>("FaceParts/" + _chinList2[no].List[0]);
                    FileManager.spriteDic[_chinList2[no].List[0]] = ago_00;
                }

                FileManager.spriteDic.TryGetValue(_chinList2[no].List[1], out spr);

                if (spr != null)
                {
                    ago_01 = spr;
                }
                else
                {
                    ago_01 = Resources.Load<Sprite>("FaceParts/" + _chinList2[no].List[1]);
                    FileManager.spriteDic[_chinList2[no].List[1]] = ago_01;
                }

                FileManager.spriteDic.TryGetValue(_chinList2[no].List[2], out spr);

                if (spr != null)
                {
                    ago_02 = spr;
                }
                else
                {
                    ago_02 = Resources.Load<Sprite>("FaceParts/" + _chinList2[no].List[2]);
                    FileManager.spriteDic[_chinList2[no].List[2]] = ago_02;
                }

                FileManager.spriteDic.TryGetValue(_chinList2[no].List[3], out spr);

                if (spr != null)
                {
                    ago_03 = spr;
                }
                else
                {
                    ago_03 = Resources.Load<Sprite>("FaceParts/" + _chinList2[no].List[3]);
                    FileManager.spriteDic[_chinList2[no].List[3]] = ago_03;
                }
            }
        }
        else
        {
            ago_00 = _chinList[no].List[0];
            ago_01 = _chinList[no].List[1];
            ago_02 = _chinList[no].List[2];
            ago_03 = _chinList[no].List[3];
        }
		
        // Shows the new set's sprite for the current mouth range at once instead of waiting for
        // ChangeMouse, which only reacts to range changes.
        switch (_movemouse.GetMouseRange())
        {
            case 0:
                image.sprite = ago_00;
                break;
            case 1:
                image.sprite = ago_01;
                break;
            case 2:
                image.sprite = ago_02;
                break;
            case 3:
                image.sprite = ago_03;
                break;
        }

        image.SetNativeSize();
    }

    /// <summary>
    /// Coroutine, run through StartCoroutine, that loads face no's four named sprites into the
    /// cache one at a time, yielding each frame until a load is done; it skips the atlas and does
    /// nothing when _chinList2 is empty.
    /// </summary>
    public IEnumerator PreLoadChinType(int no)
    {
        Sprite spr;

        if (_chinList2.Count > 0)
        {
            FileManager.spriteDic.TryGetValue(_chinList2[no].List[0], out spr);

            if (spr == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[no].List[0]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }

                // Null when nothing of type Sprite was found at that path; the null is still
                // stored in the cache.
                spr = resReq.asset as Sprite;

                FileManager.spriteDic[_chinList2[no].List[0]] = spr;
            }

            FileManager.spriteDic.TryGetValue(_chinList2[no].List[1], out spr);

            if (spr == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[no].List[1]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }

                spr = resReq.asset as Sprite;

                FileManager.spriteDic[_chinList2[no].List[1]] = spr;
            }

            FileManager.spriteDic.TryGetValue(_chinList2[no].List[2], out spr);

            if (spr == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[no].List[2]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }

                spr = resReq.asset as Sprite;

                FileManager.spriteDic[_chinList2[no].List[2]] = spr;
            }

            FileManager.spriteDic.TryGetValue(_chinList2[no].List[3], out spr);

            if (spr == null)
            {
                resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[no].List[3]);

                while (!resReq.isDone)
                {
                    yield return 0;
                }

                spr = resReq.asset as Sprite;

                FileManager.spriteDic[_chinList2[no].List[3]] = spr;
            }
        }
    }

    /// <summary>
    /// Same caching as the indexed overload, but over every face except the one ChangeFace
    /// currently shows.
    /// </summary>
    IEnumerator PreLoadChinType()
    {
        Sprite spr;

        if (_chinList2.Count > 0)
        {
            for (int i = 0; i < _chinList2.Count; i++)
            {
                // A non-empty list still has slots 0 to 3 read, so each list needs four names.
                if (_chinList2[i].List.Count > 0 && _changeface.face_range != i)
                {
                    FileManager.spriteDic.TryGetValue(_chinList2[i].List[0], out spr);

                    if (spr == null)
                    {
                        resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[i].List[0]);

                        while (!resReq.isDone)
                        {
                            yield return 0;
                        }

                        spr = resReq.asset as Sprite;

                        FileManager.spriteDic[_chinList2[i].List[0]] = spr;
                    }

                    FileManager.spriteDic.TryGetValue(_chinList2[i].List[1], out spr);

                    if (spr == null)
                    {
                        resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[i].List[1]);

                        while (!resReq.isDone)
                        {
                            yield return 0;
                        }

                        spr = resReq.asset as Sprite;

                        FileManager.spriteDic[_chinList2[i].List[1]] = spr;
                    }

                    FileManager.spriteDic.TryGetValue(_chinList2[i].List[2], out spr);

                    if (spr == null)
                    {
                        resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[i].List[2]);

                        while (!resReq.isDone)
                        {
                            yield return 0;
                        }

                        spr = resReq.asset as Sprite;

                        FileManager.spriteDic[_chinList2[i].List[2]] = spr;
                    }

                    FileManager.spriteDic.TryGetValue(_chinList2[i].List[3], out spr);

                    if (spr == null)
                    {
                        resReq = Resources.LoadAsync<Sprite>("FaceParts/" + _chinList2[i].List[3]);

                        while (!resReq.isDone)
                        {
                            yield return 0;
                        }

                        spr = resReq.asset as Sprite;

                        FileManager.spriteDic[_chinList2[i].List[3]] = spr;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serializable so Unity can show and save the lists in the Inspector; the constructor keeps
    /// the caller's list itself in place of the default empty one.
    /// </summary>
    [System.Serializable]
	public class ChinList

	{
		public List<Sprite> List = new List<Sprite>();
		public ChinList(List<Sprite> list)
		{
			List = list;
		}
	}

	/// <summary>
	/// Same layout as ChinList but with sprite names, resolved later by SetChinType or the preload
	/// coroutines.
	/// </summary>
	[System.Serializable]
	public class ChinList2

	{
		public List<string> List = new List<string>();
		public ChinList2(List<string> list)
		{
			List = list;
		}
	}
}
