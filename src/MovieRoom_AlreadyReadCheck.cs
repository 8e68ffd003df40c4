/*
 * Greys out one movie button when none of the movies named in filename, split on commas, has been
 * seen. A click then plays an error sound, and this object's own Image shows noImage at native
 * size. Seen entries add no listener here.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadCheck : MonoBehaviour
{
    [SerializeField] private CommonUI commonui_Show;
    [SerializeField] private CommonUI commonui_Hide;
    [SerializeField] private MovieRoom movieroom;
    [SerializeField] private SetFocusButton setfocusbutton;
    public Sprite noImage;
    public string filename;
    public Button button;
    public CommonUI commonui;

    void Awake()
    {
        int already = 0;

        // カンマ区切りで複数指定できるように。一つでも見ているならOK
        string[] fileNames = this.filename.Split(',');
        foreach (string file in fileNames)
        {
            ADVManager.AlreadyRead_Movie.TryGetValue(file, out already);
            // 見ているならループを抜ける
            if (already == 1)
            {
                // already keeps the last looked-up value, so after the loop it is 1 exactly when
                // some name matched.
                break;
            }
        }

        if (already != 1)
        {
            button.onClick.AddListener(() => { commonui.PlaySysSE("sysse_error"); });
            Image tmpImage = GetComponent<Image>();
            tmpImage.sprite = noImage;
            tmpImage.SetNativeSize();
        }
    }
}
