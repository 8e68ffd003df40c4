/*
 * Counts how many entries in filenames have at least one ';'-separated part flagged 1 in
 * ADVManager.AlreadyRead_CG, and writes that count into this object's Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 差分モードで既読チェックを行う
/// </summary>
public class CGmode_AlreadyReadNumCheck : MonoBehaviour {
    [SerializeField]
    private string[] filenames;	//ファイルのパス

    void Awake()
    {
        int read = 0;
        int cnt = 0;
        Text textdata;
        textdata = GetComponent<Text>();
        //全ファイルについてチェック
        foreach( string fnamesAll in filenames )
        {
            //ファイルリストを「;」で分解する
            string[] fnames = fnamesAll.Split(';');
            //複数のファイルに対応　一つでも表示できれば・・・
            foreach (string fname in fnames)
            {
                ADVManager.AlreadyRead_CG.TryGetValue(fname, out read);
                if (read == 1)
                {
                        // An entry counts once however many of its parts are read; for {"a;b","c"}
                        // with only b read, the text becomes 1.
                        cnt++;
                        //差分の1個で開放されていれば差分は開放したことになる
                        break;
                }
            }
        }
        textdata.text = string.Empty + cnt;
    }
}
