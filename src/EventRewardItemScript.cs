/*
 * Holds one reward row's title, description and icon. The texts are filled directly, and the icon
 * is set by sprite name through SetItemIcon.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// イベントストーリー終了後シナリオメイン画面の報酬を制御するクラス
/// </summary>
public class EventRewardItemScript : MonoBehaviour
{
    /// <summary>タイトルテキスト</summary>
    public Text titleText;

    /// <summary>説明テキスト</summary>
    public Text DescriptionText;

    /// <summary>アイテムアイコン</summary>
    public Image itemIcon;

    /// <summary> 初期化処理 </summary>
    void Start()
    {
    }

    /// <summary> 時間毎に呼ばれる </summary>
    void Update()
    {
    }

    /// <summary>
    /// Looks up the sprite by name in the shared atlas. If the atlas is not loaded, the icon keeps
    /// its current sprite.
    /// </summary>
    public void SetItemIcon(string filename)
    {
        if (SpriteAtlasManager.spriteAtlas != null)
        {
            itemIcon.sprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
        }
    }
}
