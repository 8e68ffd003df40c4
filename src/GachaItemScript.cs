/*
 * Fills one entry of a gacha or exchange list. Title and description texts are set directly, and
 * the image is looked up in the sprite atlas first and in the UI asset bundle second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ・交換のアイテム一覧の1件（画像・タイトル・説明・ボタン）を制御するクラス
/// </summary>
public class GachaItemScript : MonoBehaviour
{
    /// <summary>アイテム画像</summary>
    public Image itemImage;

    /// <summary>タイトルテキスト</summary>
    public Text titleText;

    /// <summary>説明テキスト</summary>
    public Text subText;

    /// <summary>サイドストーリーを読むボタン</summary>
    public Button button;

    /// <summary>
    /// 画像はスプライトアトラスから、無ければ UI のアセットバンドルから取る。どちらにも無ければ今の画像のまま。
    /// </summary>
    public void SetItemImage(string filename)
    {
        Sprite sprite = null;
        if (SpriteAtlasManager.spriteAtlas != null)
        {
            sprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
        }
        if (sprite == null)
        {
            sprite = MyAssetBundleManager.GetAssetBundleUI(filename);
        }
        // A failed lookup keeps whatever sprite the Image already had rather than clearing it.
        if (sprite != null)
        {
            itemImage.sprite = sprite;
        }
    }

    public void SetTitleText(string text)
    {
        titleText.text = text;
    }

    public void SetSubText(string text)
    {
        subText.text = text;
    }
}
