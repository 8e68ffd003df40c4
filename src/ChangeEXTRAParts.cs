/*
 * Keeps an Image's sprite in step with face_range of a ChangeFace component on this object's
 * grandparent. Awake resolves a sprite atlas, from SpriteAtlasManager's cache or else from
 * Resources, named either by spriteAtlasFileName or by the first three underscore-separated pieces
 * of an ancestor's name. Start and every Update call CheckEXTRAPartsType, which acts only when
 * face_range changes. With a non-empty parts array it picks the sprite directly; otherwise it
 * resolves the name in parts2 through the sources chosen by WebPreViewScript.preViewMode and
 * caches what it loads in FileManager.spriteDic. ExecuteInEditMode makes it run in the editor as
 * well.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeEXTRAParts : MonoBehaviour
{
    private SpriteAtlas spriteatlas;
    public string CSVFileName = string.Empty;
    public string spriteAtlasFileName = string.Empty;
    private ChangeFace _changeface;
    public GameObject parentObj;
    /// <summary>
    /// Used when non-empty: indexed by face_range, so it is expected to be at least as long as
    /// ChangeFace.face; a null entry shows NoneSprite.
    /// </summary>
    public Sprite[] parts;
    /// <summary>
    /// Used only when parts is empty: sprite names indexed by face_range, where an empty string
    /// shows NoneSprite.
    /// </summary>
    public string[] parts2;
    public Sprite NoneSprite;
    int prev_range;
    /// <summary>
    /// Last face_range handled; starting at -1 makes the first non-negative index count as a
    /// change.
    /// </summary>
    int prev_facerange;
    Image image;

    FileManager filemanager;

    private void Awake() {
        filemanager = FileManager.Instance;
        InitFunc();
    }

    private void InitFunc() {
        string gameObjectName;

        if (parentObj == null) {
            // With no parentObj set, the name comes from the ancestor six levels above this
            // object, so the hierarchy must be at least that deep.
            gameObjectName = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.name; //offset spriteの入ったGameObjectを取得
        }
        else {
            gameObjectName = parentObj.name; //offset spriteの入ったGameObjectを取得
        }

        //キャッシュから探索
        if (spriteAtlasFileName == string.Empty) {
            try {
                // The key is the first three '_'-separated pieces plus "_Atlas", e.g. "a_b_c_d"
                // gives "a_b_c_Atlas"; a name with fewer than three pieces throws
                // IndexOutOfRangeException, which the catch turns into a null atlas.
                if (SpriteAtlasManager.spriteAtlasDic.TryGetValue(gameObjectName.Split('_')[0] + "_" + gameObjectName.Split('_')[1] + "_" + gameObjectName.Split('_')[2] + "_Atlas", out spriteatlas) == false) {
                    spriteatlas = null;
                }
            }
            catch {
                spriteatlas = null;
            }
        }
        else {
            // An explicit spriteAtlasFileName is used as the cache key unchanged; a miss leaves
            // spriteatlas null and falls through to the load below.
            SpriteAtlasManager.spriteAtlasDic.TryGetValue(spriteAtlasFileName, out spriteatlas);
        }

        //キャッシュがない場合は探索
        if (spriteatlas == null) {
            // On a cache miss the atlas is loaded from Resources/Atlas under the same name; if
            // none is found it stays null and later lookups skip the atlas step.
            if (spriteAtlasFileName == string.Empty) {
                try {
                    spriteatlas = Resources.Load<SpriteAtlas>("Atlas/" + gameObjectName.Split('_')[0] + "_" + gameObjectName.Split('_')[1] + "_" + gameObjectName.Split('_')[2] + "_Atlas");
                }
                catch {
                    spriteatlas = null;
                }
            }
            else {
                spriteatlas = Resources.Load<SpriteAtlas>("Atlas/" + spriteAtlasFileName);
            }
        }

        prev_range = -1;
        prev_facerange = -1;
        // CheckEXTRAPartsType reads face_range and the face array of this ChangeFace every frame,
        // so it must exist on the grandparent.
        _changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
    }

    void Start()
    {
        // image is fetched here, after Awake, and must be set before the first CheckEXTRAPartsType
        // call; the Update in the same frame then finds face_range unchanged and does nothing.
        image = GetComponent<Image>();
        CheckEXTRAPartsType();
    }

    void Update()
    {
        CheckEXTRAPartsType();
    }

    public void CheckEXTRAPartsType()
    {
        if (parts.Length > 0)
        {
            // 値が0以上&&前と値が違ったとき
            if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange)
            {
                // Both the new and the previous index must be below ChangeFace.face's length, e.g.
                // with length 5 and previous 2, index 4 applies but 5 is skipped. prev_facerange
                // is still updated afterwards, so a skipped index is not retried until face_range
                // changes again.
                if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) // 前回より数が大きくなっているというおかしなことが起きるので
                {
                    if (parts[_changeface.face_range] == null)
                    {
                        image.sprite = NoneSprite;
                    }
                    else
                    {
                        image.sprite = parts[_changeface.face_range];
                    }
                    // Resizes the RectTransform to the chosen sprite's pixel size, so parts may
                    // differ in size.
                    image.SetNativeSize();
                    Debug.Log("welletec8ios  imageset1 " + image.sprite + "  " + image.flexibleWidth + " " + image.flexibleHeight);
                }
                prev_facerange = _changeface.face_range;
            }
        }
        else
        {
            if (_changeface.face_range >= 0 && _changeface.face_range != prev_facerange)
            {
                if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) // 前回より数が大きくなっているというおかしなことが起きるので
                {
                    if (parts2[_changeface.face_range] == string.Empty)
                    {
                        image.sprite = NoneSprite;
                    }
                    else
                    {
                        Texture2D texture = null;
                        Sprite sprite = null;
                        // Lookup order follows preViewMode: AllServer uses only the preview
                        // server, ServerAndLocalAndBuildIn tries server, then local file, then
                        // built-in sources, LocalAndBuildIn starts at the local file, and BuildIn
                        // falls to the default case with built-in sources only.
                        switch (WebPreViewScript.preViewMode)
                        {
                            case WebPreViewScript.PreViewMode.AllServer:
                                // The URL is preViewFileURL plus preViewFileDir_CharaImage plus
                                // the part name; the request waits in a loop, so this call holds
                                // the frame until it finishes or fails.
                                sprite = GetTexture2DorSprite.SpriteFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + parts2[_changeface.face_range]);
                                break;
                            case WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn:
                                sprite = GetTexture2DorSprite.SpriteFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + parts2[_changeface.face_range]);
                                if (sprite == null)
                                {
                                    // Local fallback: FileManager.URI joined with the path that
                                    // FileManager.CharaFilePath gives for the part name.
                                    sprite = GetTexture2DorSprite.SpriteFromWebRequest(FileManager.URI + filemanager.CharaFilePath(parts2[_changeface.face_range]));
                                    if (sprite == null)
                                    {
                                        // Built-in chain: the atlas sprite by name, then
                                        // FileManager.spriteDic, then Resources/FaceParts; without
                                        // an atlas the first step is skipped.
                                        if (spriteatlas != null)
                                        {
                                            if (spriteatlas.GetSprite(parts2[_changeface.face_range]) != null)
                                            {
                                                sprite = spriteatlas.GetSprite(parts2[_changeface.face_range]);
                                            }
                                            else
                                            {
                                                FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                                if (sprite == null)
                                                {
                                                    sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                            if (sprite == null)
                                            {
                                                sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                            }
                                        }
                                    }
                                }
                                break;
                            case WebPreViewScript.PreViewMode.LocalAndBuildIn:
                                sprite = GetTexture2DorSprite.SpriteFromWebRequest(FileManager.URI + filemanager.CharaFilePath(parts2[_changeface.face_range]));
                                if (sprite == null)
                                {
                                    if (spriteatlas != null)
                                    {
                                        if (spriteatlas.GetSprite(parts2[_changeface.face_range]) != null)
                                        {
                                            sprite = spriteatlas.GetSprite(parts2[_changeface.face_range]);
                                        }
                                        else
                                        {
                                            FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                            if (sprite == null)
                                            {
                                                sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                        if (sprite == null)
                                        {
                                            sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                        }
                                    }
                                }
                                break;
                            default:
                                // The same built-in chain as above, used on its own when no server
                                // or local source applies.
                                if (spriteatlas != null)
                                {
                                    if (spriteatlas.GetSprite(parts2[_changeface.face_range]) != null)
                                    {
                                        sprite = spriteatlas.GetSprite(parts2[_changeface.face_range]);
                                    }
                                    else
                                    {
                                        FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                        if (sprite == null)
                                        {
                                            sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                        }
                                    }
                                }
                                else
                                {
                                    FileManager.spriteDic.TryGetValue(parts2[_changeface.face_range], out sprite);
                                    if (sprite == null)
                                    {
                                        sprite = Resources.Load<Sprite>("FaceParts/" + parts2[_changeface.face_range]);
                                    }
                                }
                                break;
                        }

                        // If every source returned null, the Image keeps its previous sprite
                        // rather than switching to NoneSprite.
                        if (sprite != null)
                        {
                            image.sprite = sprite; // image objectのpartsを置き換える
                            // Every resolved sprite, including downloaded ones, is stored in
                            // spriteDic under its part name, so later built-in lookups of that
                            // name hit the cache.
                            FileManager.spriteDic[parts2[_changeface.face_range]] = sprite;
                        }
                    }
                    image.SetNativeSize();
                    Debug.Log("welletec8ios  imageset2 " + image.sprite + "  " + image.flexibleWidth + " " + image.flexibleHeight);
                }
                prev_facerange = _changeface.face_range;
            }
        }
    }
}
