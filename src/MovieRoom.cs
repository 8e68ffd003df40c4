/*
 * Builds a movie gallery in which each button matches by index the entry in filename with the same
 * index. The seen flag for that movie, looked up by file name without extension, decides what a
 * click does. An unseen movie plays an error sound over the noImage placeholder. A seen movie
 * plays and the UI switches. Clicking a seen movie also stores the button index in the static
 * returnfocus, which Start reads on the next load of this component to reselect that button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class MovieRoom : MonoBehaviour
{
    [SerializeField] private CommonUI commonui_Show;
    [SerializeField] private CommonUI commonui_Hide;
    public SetFocusButton setfocusbutton;
    public Button[] Buttons;
    public Sprite noImage;
    public string[] filename;
    /// <summary>
    /// Static so it outlives this instance between loads; -1 means there is no button to restore.
    /// </summary>
    public static int returnfocus = -1;

    void Awake()
    {
        int already = 0;
        for (int i = 0; i < Buttons.Length; i++)
        {
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(filename[i]), out already);
            // A per-iteration copy of i for the lambdas; without it they would all see the loop
            // variable's final value, Buttons.Length.
            int tmp = i;
            if (already != 1)
            {
                Buttons[i].onClick.AddListener(() => { commonui_Show.PlaySysSE("sysse_error"); });
                Image tmpImage = Buttons[i].gameObject.GetComponent<Image>();
                tmpImage.sprite = noImage;
                tmpImage.SetNativeSize();
            }
            else
            {
                // These listeners run in the order added, so the movie is requested, and the
                // return scene and focus index are recorded, before any click on another button
                // can change them.
                Buttons[i].onClick.AddListener(() => { commonui_Hide.PlayMovie(filename[tmp]); });
                Buttons[i].onClick.AddListener(() => { commonui_Show.PlaySysSE("sysse_ok"); });
                Buttons[i].onClick.AddListener(() => { commonui_Show.SetMovieReturnScene("MovieRoom"); });
                Buttons[i].onClick.AddListener(() => { commonui_Show.ChangeUI(commonui_Hide.gameObject); });
                Buttons[i].onClick.AddListener(() => { SetReturnFocus(tmp); });
                Buttons[i].onClick.AddListener(() => { setfocusbutton.SetfocusValue(Buttons[tmp]); });
                Buttons[i].onClick.AddListener(() => { SetMoviePlayerMode(); });
            }
        }
    }

    void Start()
    {
        // Restores focus after coming back from a movie. setfocusbutton is disabled so it does not
        // override the Select. The index is reset so that only one load restores it.
        if (returnfocus >= 0)
        {
            setfocusbutton.enabled = false;
            Buttons[returnfocus].Select();
            returnfocus = -1;
        }
    }

    public void SetReturnFocus(int focus)
    {
        returnfocus = focus;
    }

    public void SetMoviePlayerMode()
    {
        Movie.moviePlayerMode = true;
    }

    public void CheckTrophy()
    {
        bool tmp = true;
        int already;
        foreach (string f in filename)
        {
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(f), out already);
            if (already != 1)
            {
                tmp = false;
                break;
            }
        }
        if (tmp)
        {
        }
    }
}
