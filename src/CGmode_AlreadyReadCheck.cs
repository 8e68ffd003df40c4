/*
 * Swaps this object's Image for the noImage sprite, at native size, unless at least one
 * ';'-separated name in filename has the read flag 1 in ADVManager.AlreadyRead_CG.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 差分モードで既読チェックを行う
/// </summary>
public class CGmode_AlreadyReadCheck : MonoBehaviour {
    public Sprite noImage;
    public string filename;

    void Awake()
    {
        int read = 0;
        //ファイルリストを「;」で分解する
        string[] filenames = filename.Split(';');
        //複数のファイルに対応　一つでも表示できれば・・・
        foreach (string fname in filenames)
        {
            // A missing key resets read to 0, so only a stored 1 ends the search early.
            ADVManager.AlreadyRead_CG.TryGetValue(fname, out read);
            if (read == 1)
            {
                break;
            }
        }

        if (read != 1)
        {
            Image tmp;
            tmp = GetComponent<Image>();
            tmp.sprite = noImage;
            tmp.SetNativeSize();
        }
    }
}
