/*
 * Moves a cursor over the candidate window using the same D-pad repeat as NameInputCursor. Pushing
 * past the bottom or top visible row scrolls curIndexY between 0 and curMaxIndexY instead of
 * moving. It starts stopped; NameInput sets the scroll limit, starts it when the window opens and
 * reads GetCurIndexY each frame to redraw the text.
 */
using UnityEngine;

public class NameInputCursor2 : MonoBehaviour
{
    private AudioManager audiomanager;
    public int[] moveposx;
    public int[] moveposy;
    private int posx;
    private int posy;
    private int curIndexX;
    private int curMaxIndexX;
    /// <summary>
    /// Number of lines scrolled; NameInput adds it to posy to find the text row.
    /// </summary>
    private int curIndexY;
    private int curMaxIndexY;
    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";
    /// <summary>
    /// Starts true so the cursor ignores input until NameInput calls CurStart.
    /// </summary>
    private bool stop = true;
    private Vector2 move;
    private int time;
    private int downtime;
    private int wait;

    private void Awake()
    {
        this.audiomanager = AudioManager.Instance;
    }

    private void Start()
    {
        this.move = new Vector2();
        this.wait = 10;
    }

    /// <summary>
    /// Each time the component is enabled, the position and scroll are reset to the first cell and
    /// the transform is moved there.
    /// </summary>
    private void OnEnable()
    {
        this.curIndexY = 0;
        this.curIndexX = 0;
        this.posx = 0;
        this.posy = 0;
        base.transform.SetLocalPositionX(this.moveposx[this.posx]);
        base.transform.SetLocalPositionY(this.moveposy[this.posy]);
    }

    private void Update()
    {
        if (!this.stop)
        {
            // Any arrow key or D button counts as held; after more than 20 held frames the wait
            // drops from 10 to 2.
            if ((Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) || (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow)))
            {
                this.downtime++;
            }
            else if ((Input.GetButton("Dleft") || Input.GetButton("Dup")) || (Input.GetButton("Dright") || Input.GetButton("Ddown")))
            {
                this.downtime++;
            }
            else
            {
                this.downtime = 0;
            }
            if (this.downtime > 20)
            {
                this.wait = 2;
            }
            else
            {
                this.wait = 10;
            }
            // With wait 10 a held button moves once every 10 frames, since time resets on a move
            // and is raised by one each frame.
            if (this.time >= this.wait)
            {
                Vector2 direction = Vector2.zero;
                // When opposite buttons are held together, Dright wins over Dleft and Ddown over
                // Dup.
                if (Input.GetButton("Dleft"))
                {
                    direction.x = -1f;
                }
                if (Input.GetButton("Dup"))
                {
                    direction.y = 1f;
                }
                if (Input.GetButton("Dright"))
                {
                    direction.x = 1f;
                }
                if (Input.GetButton("Ddown"))
                {
                    direction.y = -1f;
                }
                // These checks only set an existing component to -1 or 1; they never start a move.
                if (Input.GetButtonDown(this.m_HorizontalAxis))
                {
                    if (direction.x < 0f)
                    {
                        direction.x = -1f;
                    }
                    if (direction.x > 0f)
                    {
                        direction.x = 1f;
                    }
                }
                if (Input.GetButtonDown(this.m_VerticalAxis))
                {
                    if (direction.y < 0f)
                    {
                        direction.y = -1f;
                    }
                    if (direction.y > 0f)
                    {
                        direction.y = 1f;
                    }
                }
                if ((direction.x != 0f) || (direction.y != 0f))
                {
                    if (direction.x < 0f)
                    {
                        if (this.posx != 0)
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posx += (int) direction.x;
                        }
                        // Stepping left into the last column moves one more step back, but never
                        // past the first column.
                        if ((this.posx > 0) && (this.posx == (this.moveposx.Length - 1)))
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posx--;
                        }
                    }
                    else if (direction.x > 0f)
                    {
                        // Unlike the grid cursor, right can reach the last column.
                        if (this.posx != (this.moveposx.Length - 1))
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posx += (int) direction.x;
                        }
                    }
                    if (direction.y < 0f)
                    {
                        // On the last visible row, down scrolls instead of moving. The sound plays
                        // only when the scroll really changed: with curMaxIndexY 2 and curIndexY
                        // 2, down makes 3, which is set back to 2 with no sound.
                        if (this.posy == (this.moveposy.Length - 1))
                        {
                            this.curIndexY++;
                            if (this.curIndexY > this.curMaxIndexY)
                            {
                                this.curIndexY = this.curMaxIndexY;
                            }
                            else
                            {
                                this.audiomanager.PlaySysSEStart("sysse_select");
                            }
                        }
                        else
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posy += (int) -direction.y;
                        }
                    }
                    else if (direction.y > 0f)
                    {
                        // On the top row, up scrolls back toward 0, and the sound plays only when
                        // the index really dropped.
                        if (this.posy == 0)
                        {
                            this.curIndexY--;
                            if (this.curIndexY < 0)
                            {
                                this.curIndexY = 0;
                            }
                            else
                            {
                                this.audiomanager.PlaySysSEStart("sysse_select");
                            }
                        }
                        else
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posy += (int) -direction.y;
                        }
                    }
                    // The transform is moved and time reset only on a frame that had a direction.
                    base.transform.SetLocalPositionX(this.moveposx[this.posx]);
                    base.transform.SetLocalPositionY(this.moveposy[this.posy]);
                    this.time = 0;
                }
            }
            // Counts every frame the cursor is not stopped, so the next move comes once time
            // reaches wait.
            this.time++;
        }
    }

    public void CurStop()
    {
        this.stop = true;
    }

    public void CurStart()
    {
        this.stop = false;
    }

    public int GetPosX()
    {
        return this.posx;
    }

    public int GetPosY()
    {
        return this.posy;
    }

    /// <summary>
    /// Only stores the limit; curIndexY is checked against it the next time the cursor scrolls
    /// down.
    /// </summary>
    public void SetCurMaxIndexY(int max)
    {
        this.curMaxIndexY = max;
    }

    /// <summary>
    /// NameInput compares this with its own copy each frame to tell when to redraw the visible
    /// lines.
    /// </summary>
    public int GetCurIndexY()
    {
        return this.curIndexY;
    }
}
