/*
 * Title menu in which each entry is an on/off GameObject pair, so on and off need the same length.
 * After a 15-frame input delay, Update turns vertical input into a wrapping focus index. When
 * focus changes, it resets the old entry's AutoMove, plays a select sound and shows the new
 * entry's on object. On confirm, it stores return info in ReturnSelectUI and loads
 * nextscene[focus] asynchronously.
 */
using UnityEngine;

public class TitleCustomMoveButton : MonoBehaviour
{
    private AudioManager audiomanager;
    public GameObject[] on;
    public GameObject[] off;
    public string[] nextscene;
    public string returnUIName;
    public string returnShowType;
    public GameObject _parent;
    public GameObject _hide;
    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";

    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    public int firstfocus;

    /// <summary>
    /// Static, so the selection is shared by all instances and kept across scene loads; -1 means
    /// none chosen yet.
    /// </summary>
    public static int focus = -1;

    int prev_focus;
    /// <summary>
    /// Counts Update calls since the last accepted input; wait is the number of frames needed
    /// before input is read again.
    /// </summary>
    int time;
    int wait;
    bool changescene;

    private void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    // Use this for initialization
    void Start()
    {
        // firstfocus is used only while focus is still -1, so returning to this scene restores the
        // last selection.
        if (focus < 0) focus = firstfocus;
        prev_focus = focus;
        off[focus].SetActive(false);
        on[focus].SetActive(true);

        time = 0;
        wait = 15;
    }

    // Update is called once per frame
    void Update()
    {
        if (!changescene)
        {
            // time is reset to 0 and then incremented, so a held direction moves focus once every
            // 15 frames.
            if (time >= wait)
            {
                Vector2 thisAxis = Vector2.zero;
                thisAxis.x = Input.GetAxisRaw(m_HorizontalAxis);
                thisAxis.y = Input.GetAxisRaw(m_VerticalAxis);
                // D-pad buttons override the analog values; because Ddown is checked last, it wins
                // over Dup.
                if (Input.GetButton("Dleft")) thisAxis.x = -1;
                if (Input.GetButton("Dup")) thisAxis.y = 1;
                if (Input.GetButton("Dright")) thisAxis.x = 1;
                if (Input.GetButton("Ddown")) thisAxis.y = -1;

                if (Input.GetButtonDown(m_HorizontalAxis))
                {
                    if (thisAxis.x < 0)
                    {
                        thisAxis.x = -1f;
                    }

                    if (thisAxis.x > 0)
                    {
                        thisAxis.x = 1f;
                    }
                }

                // On the press frame, any nonzero reading snaps to ±1; this matters because the
                // int cast below truncates, e.g. 0.8 becomes 0 and causes no move.
                if (Input.GetButtonDown(m_VerticalAxis))
                {
                    if (thisAxis.y < 0)
                    {
                        thisAxis.y = -1f;
                    }

                    if (thisAxis.y > 0)
                    {
                        thisAxis.y = 1f;
                    }
                }
                // Up (y = +1) lowers the index. With four entries, pressing up at 0 wraps to 3,
                // and pressing down at 3 wraps to 0.
                focus -= (int)thisAxis.y;
                if (focus >= on.Length) focus = 0;
                if (focus < 0) focus = on.Length - 1;

                if (focus != prev_focus)
                {
                    // Only indexes 0 to 3 have a fixed AutoMoveDisable argument set; other
                    // previous indexes skip this reset.
                    switch (prev_focus)
                    {
                        case 0:
                            on[prev_focus].GetComponent<AutoMove>().AutoMoveDisable(-223, 202, 200);
                            break;
                        case 1:
                            on[prev_focus].GetComponent<AutoMove>().AutoMoveDisable(-205, 150, 200);
                            break;
                        case 2:
                            on[prev_focus].GetComponent<AutoMove>().AutoMoveDisable(-183, 78, 200);
                            break;
                        case 3:
                            on[prev_focus].GetComponent<AutoMove>().AutoMoveDisable(-123, 0, 200);
                            break;
                    }
                    StartCoroutine(audiomanager.PlaySysSE("sysse_select"));
                    // prev_focus is updated first, so the next line stops coroutines on the newly
                    // focused entry's AutoMove.
                    prev_focus = focus;
                    on[prev_focus].GetComponent<AutoMove>().AutoMoveStopAllCoroutines();
                    off[focus].SetActive(false);
                    on[focus].SetActive(true);
                }
                // Horizontal input never changes focus but still restarts the delay.
                if (thisAxis.x != 0 || thisAxis.y != 0)
                {
                    time = 0;
                }
            }
            time++;

            // Confirm is checked every frame, independent of the navigation delay.
            if (Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return))
            {
                // With an empty nextscene array, confirm does nothing; otherwise it needs an entry
                // at index focus.
                if (nextscene.Length >0)
                {
                    switch (focus)
                    {
                        case 0:
                            StartCoroutine(audiomanager.PlaySysVoice("" ));
                            break;
                        case 1:
                            StartCoroutine(audiomanager.PlaySysVoice(""));
                            break;
                        case 2:
                            StartCoroutine(audiomanager.PlaySysVoice(""));
                            break;
                    }
                    // Setting changescene stops all further input handling here, so confirm cannot
                    // load a scene twice.
                    changescene = true;
                    // Set before loading so the next scene can read where to return.
                    ReturnSelectUI.returnUIName = returnUIName;
                    ReturnSelectUI.returnShowType = returnShowType;
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(nextscene[focus]);
                }
            }
        }
    }


}
