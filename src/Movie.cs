/*
 * Stops all sound and plays an opening movie with Handheld.PlayFullScreenMovie, then loads the
 * scene named in the static nextscene. Update counts its own calls and loads that scene once more
 * than 60 have passed. It loads it earlier on the Cross button while canskip is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class Movie : MonoBehaviour
{
    public static string nextscene = "Title";
    public static bool canskip = true;

    public static bool moviePlayerMode = false;
    FileManager filemanager;
    AudioManager audiomanager;

    // Use this for initialization
    void Awake()
    {
        this.filemanager = FileManager.Instance;
        this.audiomanager = AudioManager.Instance;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(this.audiomanager.StopSEAll(0));
        StartCoroutine(this.audiomanager.StopBGM(0));
        this.audiomanager.StopVoice(0);

        QualitySettings.vSyncCount = 1;
        string path = "_kbo_op.mp4";
        Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.CancelOnInput);
    }

    void OnDestroy()
    {
        QualitySettings.vSyncCount = 1;
        moviePlayerMode = false;
    }

    void Update()
    {
        if (canskip)
        {
            if (Input.GetButtonDown("Cross"))
            {
                SceneManager.LoadScene(nextscene);
            }
        }

        // time starts at 0 and goes up after this check, so the scene loads on the 62nd Update.
        if(time > 60)
        {
            canskip = true;
            SceneManager.LoadScene(nextscene);
        }

        time++;
    }

    void OnGUI()
    {
    }

    int time;

    public bool MovieisPlaying()
    {
        return false;
    }
}
