/*
 * Lazily creates a RenderTexture and makes this object's camera draw into it, so the camera's
 * picture can be shown elsewhere.
 */
using UnityEngine;

/// <summary>
/// キャラクターを映すカメラに付け、その映像を RenderTexture に描く。
/// </summary>
public class CharacterRenderer : MonoBehaviour
{
    public int width = 512;
    public int height = 1024;

    private RenderTexture renderTexture;

    /// <summary>
    /// このカメラの描画先。初めて呼ばれたときに作ってカメラに設定する。
    /// </summary>
    public RenderTexture GetRenderTexture()
    {
        if (renderTexture == null)
        {
            // Width and height are read only on this first call, so later changes have no effect.
            // 24 is the depth-buffer bit count.
            renderTexture = new RenderTexture(width, height, 24);
            Camera camera = GetComponent<Camera>();
            if (camera != null)
            {
                camera.targetTexture = renderTexture;
            }
        }
        return renderTexture;
    }

}
