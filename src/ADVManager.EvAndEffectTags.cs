/*
 * Runs the script tags that show, cross-fade and hide a full-screen event CG image (tags
 * containing "[ev") and an effect image (tags containing "[ef "), plus a small texture/sprite
 * holder and an async prefab load. EVFunc and EFFunc are coroutines that read a tag string, work
 * out the file or colour and a duration in frames, then step an Image's alpha once per frame. Both
 * share the static flags enterkey, skip and _config, which cut a fade short, and universal, which
 * skips fading entirely. While a new image fades in, the old one is copied into the matching _prev
 * Image so it stays visible underneath until the fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class ADVManager : MonoBehaviour {

  public partial class StageList {
    public StageList() {
      // Starts stagedata as an empty list so callers can add to it without a null check.
      stagedata = new List<ADVManager.StageData>();
    }
  }

  /// <summary>
  /// Holds the result of GetTexture2D_Sprite_CG. EVFunc prefers texture over sprite when both are
  /// set.
  /// </summary>
  [Serializable]
  public class Texture2D_Sprite {
    public Texture2D texture;
    public Sprite sprite;
  }

  /// <summary>
  /// Keeps the request in resReq so other code can read the loaded asset once isDone is true.
  /// </summary>
  IEnumerator UnllockResourceAsync() {
    this.resReq = Resources.LoadAsync<GameObject>("PrefabManager");
    yield return this.resReq;
    while (!this.resReq.isDone) {
      yield return 0;
    }
  }

  private IEnumerator EVFunc(string tmp) {
    string filename = string.Empty;
    string[] array = null;
    int frames = 30;
    int count = 0;
    // The check for "[evf" and "[eval" is needed because IndexOf("[ev") also matches those longer
    // tags.
    if (tmp.IndexOf("[ev") == -1 || tmp.IndexOf("[evf") != -1 || tmp.IndexOf("[eval") != -1) {
      yield break;
    }
    filename = string.Empty;
    array = null;
    if (tmp.IndexOf(" file") != -1) {
      int num = tmp.IndexOf(" file");
      filename = tmp.Substring(num, tmp.Length - num);
      filename = this.GetNameEqual(filename, 0);
    } else if (tmp.IndexOf(" storage") != -1) {
      int num2 = tmp.IndexOf(" storage");
      filename = tmp.Substring(num2, tmp.Length - num2);
      filename = this.GetNameEqual(filename, 0);
    } else {
      filename = tmp;
      array = filename.Split(new char[] {'['});
      array = array[1].Split(new char[] {']'});
      array = array[0].Split(new char[] {' '});
      filename = array[0];
    }
    // Converts milliseconds to frames. For " time=500]" at a targetFrameRate of 60, the value
    // "500" gives 60 * 0.5 = 30 frames. If frames comes out at zero or less, the fade loops never
    // run and the alpha jumps straight to its final value.
    if (tmp.IndexOf(" time") != -1) {
      int num3 = tmp.IndexOf(" time");
      string time = tmp.Substring(num3, tmp.Length - num3);
      array = time.Split(new char[] {'='});
      if (time.IndexOf(" ") != -1) {
        time = array[1].TrimStart(new char[0]);
        array = time.Split(new char[] {' '});
        time = array[0];
      }
      time = time.Replace("]", string.Empty);
      frames = (int)(Application.targetFrameRate * (float.Parse(time) / 1000f));
    }
    string path = filename;
    // Marks this CG as seen, keyed by the file name without its extension.
    ADVManager.AlreadyRead_CG[Path.GetFileNameWithoutExtension(path)] = 1;
    Texture2D texture = null;
    Sprite sprite = null;
    Texture2D_Sprite texture2D_Sprite = this.GetTexture2D_Sprite_CG(path);
    texture = texture2D_Sprite.texture;
    sprite = texture2D_Sprite.sprite;
    // Hide or delete fades the current CG out by 1/frames per frame. Any of the three skip flags
    // snaps it to transparent. The image is then cleared and imageMaterial is reset to opaque
    // white.
    if (tmp.IndexOf(" hide") != -1 || tmp.IndexOf(" delete") != -1) {
      yield return null;
      if (!ADVManager.universal) {
        while (count < frames) {
          if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
            this.cgimage.color = new Color(1f, 1f, 1f, 0f);
            break;
          }
          this.cgimage.color = new Color(1f, 1f, 1f, this.cgimage.color.a - 1f / frames);
          count++;
          yield return null;
        }
      }
      this.cgimage.color = new Color(1f, 1f, 1f, 0f);
      this.cgimage.sprite = null;
      this.cgimage_prev.enabled = false;
      this.imageMaterial.color = new Color(1f, 1f, 1f, 1f);
      yield break;
    }
    // If nothing was loaded, the current image is left as it is.
    if (texture == null && sprite == null) {
      yield break;
    }
    // The old sprite and colour are moved to cgimage_prev so the new image can fade in on top of
    // it from alpha 0.
    this.cgimage_prev.enabled = true;
    this.cgimage_prev.sprite = this.cgimage.sprite;
    this.cgimage_prev.color = this.cgimage.color;
    this.cgimage_prev.SetNativeSize();
    this.cgimage.color = new Color(1f, 1f, 1f, 0f);
    if (texture != null) {
      // Wraps the whole texture in a new sprite with its pivot at the bottom-left corner.
      this.cgimage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
    } else if (sprite != null) {
      this.cgimage.sprite = sprite;
    }
    this.cgimage.SetNativeSize();
    yield return null;
    if (!ADVManager.universal) {
      while (count < frames) {
        if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
          this.cgimage.color = new Color(1f, 1f, 1f, 1f);
          break;
        }
        this.cgimage.color = new Color(1f, 1f, 1f, this.cgimage.color.a + 1f / frames);
        count++;
        yield return null;
      }
    }
    // Forcing alpha to 1 removes rounding drift from the 1/frames steps, then the underlay is
    // hidden.
    this.cgimage.color = new Color(1f, 1f, 1f, 1f);
    this.cgimage_prev.sprite = null;
    this.cgimage_prev.enabled = false;
  }

  /// <summary>
  /// Only tags containing "[ef " with a trailing space are handled. Without a file or storage
  /// attribute, filename stays empty and no colour block is set up.
  /// </summary>
  private IEnumerator EFFunc(string tmp) {
    string filename = string.Empty;
    string[] array = null;
    int frames = 30;
    int count = 0;
    if (tmp.IndexOf("[ef ") == -1) {
      yield break;
    }
    filename = string.Empty;
    array = null;
    if (tmp.IndexOf(" file") != -1) {
      int num = tmp.IndexOf(" file");
      filename = tmp.Substring(num, tmp.Length - num);
      filename = this.GetNameEqual(filename, 0);
    } else if (tmp.IndexOf(" storage") != -1) {
      int num2 = tmp.IndexOf(" storage");
      filename = tmp.Substring(num2, tmp.Length - num2);
      filename = this.GetNameEqual(filename, 0);
    }
    if (tmp.IndexOf(" time") != -1) {
      int num3 = tmp.IndexOf(" time");
      string time = tmp.Substring(num3, tmp.Length - num3);
      array = time.Split(new char[] {'='});
      if (time.IndexOf(" ") != -1) {
        time = array[1].TrimStart(new char[0]);
        array = time.Split(new char[] {' '});
        time = array[0];
      }
      time = time.Replace("]", string.Empty);
      frames = (int)(Application.targetFrameRate * (float.Parse(time) / 1000f));
    }
    // Comma-separated field 1 is read as the colour, field 3 as the width and field 5 as the
    // height. "0x336699" becomes "#336699" so TryParseHtmlString accepts it, and a failed parse
    // falls back to black. Alpha starts at 0 so the block can fade in.
    if (filename.IndexOf("color") != -1 && filename.IndexOf("width") != -1 && filename.IndexOf("height") != -1) {
      string colorcode = filename.Split(new char[] {','})[1];
      colorcode = colorcode.Replace("0x", "#");
      Color color = default(Color);
      if (ColorUtility.TryParseHtmlString(colorcode, out color)) {
        this.efimage.color = color;
        this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 0f);
      } else {
        this.efimage.color = Color.black;
        this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 0f);
      }
      // With no sprite, the Image draws a solid rectangle of the parsed size in the chosen colour.
      this.efimage.sprite = null;
      int width = int.Parse(filename.Split(new char[] {','})[3]);
      int height = int.Parse(filename.Split(new char[] {','})[5]);
      this.efimage.rectTransform.sizeDelta = new Vector2(width, height);
    }
    // Same fade-out as the CG path, but the colour's RGB values are kept and only alpha changes.
    if (tmp.IndexOf(" hide") != -1 || tmp.IndexOf(" delete") != -1) {
      if (!ADVManager.universal) {
        while (count < frames) {
          if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
            this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 0f);
            break;
          }
          this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, this.efimage.color.a - 1f / frames);
          count++;
          yield return null;
        }
      }
      this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 0f);
      this.efimage.sprite = null;
      this.efimage_prev.enabled = false;
      yield break;
    }
    // The current effect is copied into efimage_prev, and efimage fades in from alpha 0 while
    // keeping its RGB values.
    this.efimage_prev.enabled = true;
    this.efimage_prev.sprite = this.efimage.sprite;
    this.efimage_prev.color = this.efimage.color;
    this.efimage_prev.SetNativeSize();
    this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 0f);
    this.efimage.SetNativeSize();
    if (!ADVManager.universal) {
      while (count < frames) {
        if (ADVManager.enterkey || ADVManager.skip || ADVManager._config) {
          this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 1f);
          break;
        }
        this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, this.efimage.color.a + 1f / frames);
        count++;
        yield return null;
      }
    }
    // Alpha is pinned to 1 after the loop or a skip, then the underlay is cleared.
    this.efimage.color = new Color(this.efimage.color.r, this.efimage.color.g, this.efimage.color.b, 1f);
    this.efimage_prev.sprite = null;
    this.efimage_prev.enabled = false;
  }
}
