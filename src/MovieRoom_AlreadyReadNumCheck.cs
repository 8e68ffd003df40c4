/*
 * Writes into this object's Text how many entries of filenames count as seen. An entry is a
 * comma-separated group that counts once if any of its names is seen; "a,b" and "c" with b and c
 * seen gives 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadNumCheck : MonoBehaviour
{
    [SerializeField] string[] filenames;

    void Awake()
    {
        int already = 0;
        int alreadyCountNum = 0;

        Text text = GetComponent<Text>();

        foreach (string files in filenames)
        {
            // カンマ区切りで複数指定できるように。一つでも見ているならそのどちらか
            string[] fileNames = files.Split(',');
            foreach (string file in fileNames)
            {
                ADVManager.AlreadyRead_Movie.TryGetValue(file, out already);
                if (already == 1)
                {
                    alreadyCountNum++;
                    break;
                }
            }
        }

        text.text = string.Empty + alreadyCountNum;
    }
}
