/*
 * Builds Texture2D and Sprite objects from a file path, a byte array or a URL. Each Sprite helper
 * first gets a texture from the matching Texture2D helper, then wraps the whole texture in a
 * sprite pivoted at its lower-left corner, and returns null when no texture came back. Textures
 * start as 2x2 RGBA32 without mipmaps, and LoadImage then replaces their size and pixels with the
 * decoded image. Web requests run synchronously: they spin until done or until an HTTP or network
 * error.
 */
using UnityEngine;
using UnityEngine.Events;
using System.IO;
using UnityEngine.Networking;

public class GetTexture2DorSprite
{
    public static Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite result = null;
        if (texture)
        {
            // The rect spans the full texture, e.g. a 256x128 texture gives a 256x128 sprite, and
            // Vector2.zero sets the pivot to the lower-left corner.
            result = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
        }
        return result;
    }
    public static Sprite SpriteFromFile(string path)
    {
        Sprite result = null;
        Texture2D tex = Texture2DFromFile(path);
        if (tex)
        {
            result = SpriteFromTexture2D(tex);
        }
        tex = null;
        return result;
    }

    public static Sprite SpriteFromBinary(byte[] binary)
    {
        Sprite result = null;
        Texture2D tex = Texture2DFromBinary(binary);
        if (tex)
        {
            result = SpriteFromTexture2D(tex);
        }
        tex = null;
        return result;
    }

    // URLから直接スプライトを作るときに使用
    public static Sprite SpriteFromWebRequest(string url)
    {
        Sprite result = null;
        Texture2D tex = null;

        tex = Texture2DFromWebRequest(url);
        if (tex)
        {
            result = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
        }

        return result;
    }
    public static Sprite SpriteFromWebRequestAutoExtention(string url)
    {
        Sprite result = null;
        Texture2D tex = null;

        tex = Texture2DFromWebRequestAutoExtention(url);
        if (tex)
        {
            result = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
        }

        return result;
    }

    public static Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex = null;

        if (File.Exists(path))
        {
            // A path that does not exist returns null; otherwise the whole file is read into
            // memory at once.
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(stream);
            byte[] binary = reader.ReadBytes((int)reader.BaseStream.Length);
            reader.Close();
            stream.Dispose();
            stream = null;

            if (binary != null)
            {
                // The texture is returned whatever LoadImage reports, so any bytes read yield a
                // non-null texture.
                tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(binary); // パスの画像をロードする
            }
            binary = null;
        }

        return tex;
    }

    public static Texture2D Texture2DFromBinary(byte[] binary)
    {
        Texture2D tex = null;

        if (binary != null)
        {
            tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            tex.LoadImage(binary);
        }

        return tex;
    }

    public static Texture2D Texture2DFromWebRequestAutoExtention(string url)
    {
        Texture2D tex = null;

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.Send();
            while (!www.isDone)
            {
                if (www.isHttpError || www.isNetworkError)
                {
                    break;
                }
            }
            if (!www.isHttpError && !www.isNetworkError)
            {
                tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(www.downloadHandler.data);
            }
        }
        // With no extension in the URL, .png, .jpg and .jpeg are tried in that order, and the
        // first non-null texture replaces the bare-URL result.
        if (Path.GetExtension(url) == null || Path.GetExtension(url) == string.Empty)
        {
            tex = Texture2DFromWebRequest(url + ".png");
            if (tex == null)
            {
                tex = Texture2DFromWebRequest(url + ".jpg");
                if (tex == null)
                {
                    tex = Texture2DFromWebRequest(url + ".jpeg");
                }
            }
        }

        return tex;
    }

    public static Texture2D Texture2DFromWebRequest(string url)
    {
        Texture2D tex = null;

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.Send();
            while (!www.isDone)
            {
                if (www.isHttpError || www.isNetworkError)
                {
                    break;
                }
            }
            // Only a request with neither an HTTP nor a network error yields a texture; any
            // failure returns null.
            if (!www.isHttpError && !www.isNetworkError)
            {
                tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(www.downloadHandler.data);
            }
        }

        return tex;
    }
}
