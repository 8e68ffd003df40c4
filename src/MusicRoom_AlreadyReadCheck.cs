/*
 * Sets this object's Text to showtext when the BGM named by filename, uppercased, is marked heard
 * with value 1, and to hidetext otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicRoom_AlreadyReadCheck : MonoBehaviour
{
    public string showtext;
    public string hidetext;
    public string filename;

    void Awake()
    {
        int already = 0;
        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out already);
        if (already == 1)
        {
            Text text = GetComponent<Text>();
            text.text = showtext;
        }
        else
        {
            Text text = GetComponent<Text>();
            text.text = hidetext;
        }
    }
}
