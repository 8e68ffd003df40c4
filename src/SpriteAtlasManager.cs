/*
 * Caches sprite atlases in static fields and, per component, puts sprites from them on the
 * object's Image and SpriteSwap button states. SpriteAtlasCache_InitialData fills the cache from
 * Resources. Coroutines add the atlases from asset bundles, while processingCount counts the
 * bundles not yet handled. Each component calls SetSprite at Start and on every OnEnable, so an
 * atlas loaded later shows the next time the object is enabled. Lookup order depends on
 * spriteAtlasType, with the built-in InitialData atlas as the last fallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// スプライトアトラスのキャッシュと、付いている Image（と SpriteSwap のボタン）に
/// ファイル名の画像をアトラスから設定するコンポーネント。
/// spriteAtlas_InitialData はアプリ内蔵（Resources/Atlas）、spriteAtlas は UI のアセットバンドル、
/// spriteAtlasDic はすべてのアトラスを名前で引く。
/// </summary>
public class SpriteAtlasManager : MonoBehaviour
{
    public enum Type
    {
        UI,
        ADVBT
    }

    public Type spriteAtlasType;
    public string filename = string.Empty;
    public string highlightedSpriteFileName = string.Empty;
    public string pressedSpriteFileName = string.Empty;
    public string disabledSpriteFileName = string.Empty;

    public static SpriteAtlas spriteAtlas;
    public static SpriteAtlas spriteAtlas_InitialData;
    public static Dictionary<string, SpriteAtlas> spriteAtlasDic = new Dictionary<string, SpriteAtlas>();

    /// <summary>読み込み中のアセットバンドルの数</summary>
    public static int processingCount = 0;
    /// <summary>
    /// True once every bundle counted by LoadSpriteAtlas has been handled, including bundles whose
    /// file was missing or failed to load.
    /// </summary>
    public static bool isDone
    {
        get { return processingCount == 0; }
    }

    private const string initialDataAtlasName = "InitialData_Atlas";

    void Start()
    {
        SetSprite();
    }

    void OnEnable()
    {
        SetSprite();
    }

    /// <summary>
    /// filename の画像を Image に、ボタンが SpriteSwap なら各状態の画像も設定する。見つからない画像はそのまま。
    /// </summary>
    public void SetSprite()
    {
        if (string.IsNullOrEmpty(filename))
        {
            return;
        }
        Image image = GetComponent<Image>();
        Sprite sprite = GetSprite(filename);
        if (image != null && sprite != null)
        {
            image.sprite = sprite;
        }

        Button button = GetComponent<Button>();
        if (button != null && button.transition == Selectable.Transition.SpriteSwap)
        {
            SpriteState state = button.spriteState;
            // A state keeps its current sprite when its file name is empty or not found, because
            // GetSprite then returns null.
            state.highlightedSprite = GetSprite(highlightedSpriteFileName) ?? state.highlightedSprite;
            state.pressedSprite = GetSprite(pressedSpriteFileName) ?? state.pressedSprite;
            state.disabledSprite = GetSprite(disabledSpriteFileName) ?? state.disabledSprite;
            button.spriteState = state;
        }
    }

    private Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Sprite sprite = null;
        // UI components look only in the one UI atlas. ADVBT components search every cached atlas,
        // including the UI and built-in ones, in dictionary order and take the first match.
        if (spriteAtlasType == Type.UI && spriteAtlas != null)
        {
            sprite = spriteAtlas.GetSprite(name);
        }
        if (spriteAtlasType == Type.ADVBT)
        {
            foreach (SpriteAtlas atlas in spriteAtlasDic.Values)
            {
                sprite = atlas.GetSprite(name);
                if (sprite != null)
                {
                    break;
                }
            }
        }
        // This is the fallback for both types: a UI sprite missing from spriteAtlas, or any sprite
        // while no UI bundle is loaded, comes from the built-in atlas.
        if (sprite == null && spriteAtlas_InitialData != null)
        {
            sprite = spriteAtlas_InitialData.GetSprite(name);
        }
        return sprite;
    }

    /// <summary>
    /// アプリ内蔵のアトラス（Resources/Atlas）を読んでキャッシュする。
    /// </summary>
    public static void SpriteAtlasCache_InitialData()
    {
        foreach (SpriteAtlas atlas in Resources.LoadAll<SpriteAtlas>("Atlas"))
        {
            spriteAtlasDic[atlas.name] = atlas;
        }
        spriteAtlasDic.TryGetValue(initialDataAtlasName, out spriteAtlas_InitialData);
    }

    /// <summary>
    /// UI のアセットバンドルのアトラスを読み、最初のものを spriteAtlas にする。
    /// </summary>
    public static IEnumerator SpriteAtlasCache()
    {
        List<SpriteAtlas> atlases = new List<SpriteAtlas>();
        yield return LoadSpriteAtlas(MyAssetBundleManager.bundleName_UI, atlases);
        if (atlases.Count > 0)
        {
            // Only the first atlas read from the UI bundles becomes the UI lookup atlas; any
            // others are reached only through spriteAtlasDic.
            spriteAtlas = atlases[0];
        }
    }

    /// <summary>
    /// ADVBT（立ち絵）のアセットバンドルのアトラスを読む。
    /// </summary>
    public static IEnumerator ADVBTSpriteAtlasCache()
    {
        yield return LoadSpriteAtlas(MyAssetBundleManager.bundleName_ADVBT, new List<SpriteAtlas>());
    }

    /// <summary>
    /// bundleNames のアセットバンドル（暗号化した名前のものも）からアトラスを読んで spriteAtlasDic と loaded に入れる。
    /// </summary>
    private static IEnumerator LoadSpriteAtlas(List<string> bundleNames, List<SpriteAtlas> loaded)
    {
        // The whole count is added before the first yield, so isDone is false at once; each bundle
        // then takes one off, whether it was found or not.
        processingCount += bundleNames.Count;
        for (int i = 0; i < bundleNames.Count; i++)
        {
            string bundleName = bundleNames[i];
            // The plain name is tried first, then the encrypted name; if neither file exists, the
            // bundle is skipped.
            if (!MyAssetBundleManager.fileManager.FileExists(bundleName))
            {
                bundleName = Encrypt_Decrypt.EncryptionString(bundleName);
            }
            if (MyAssetBundleManager.fileManager.FileExists(bundleName))
            {
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(MyAssetBundleManager.fileManager.FilePath(bundleName));
                yield return request;
                if (request.assetBundle != null)
                {
                    foreach (SpriteAtlas atlas in request.assetBundle.LoadAllAssets<SpriteAtlas>())
                    {
                        spriteAtlasDic[atlas.name] = atlas;
                        loaded.Add(atlas);
                    }
                    // Unload(false) releases the bundle but keeps the atlases already loaded, so
                    // the cached references stay usable.
                    request.assetBundle.Unload(false);
                }
            }
            processingCount--;
        }
    }

    /// <summary>
    /// アセットバンドルから読んだアトラスを捨てる（内蔵のものは残す）。
    /// </summary>
    public static void CacheClear()
    {
        spriteAtlas = null;
        spriteAtlasDic.Clear();
        // Clear also removed the built-in atlases from the dictionary, so they are read again from
        // Resources here.
        SpriteAtlasCache_InitialData();
    }
}
