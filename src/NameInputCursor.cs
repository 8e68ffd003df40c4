/*
 * Moves a grid cursor with the D-pad buttons, with key repeat, keeps it inside the columns and
 * rows given by moveposx and moveposy, and places the transform at the matching local coordinates.
 * NameInput reads its posx and posy each frame and uses CurStop and CurStart to hand input between
 * this cursor and the window cursor.
 */
using UnityEngine;

public class NameInputCursor : MonoBehaviour
{
    private AudioManager audiomanager;
    /// <summary>
    /// Local x for each column and local y for each row; the array lengths set the size of the
    /// grid.
    /// </summary>
    public int[] moveposx;
    public int[] moveposy;
    private int posx;
    private int posy;
    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";
    private Vector2 move;
    /// <summary>
    /// time counts frames since the last move, downtime counts frames a direction has been held,
    /// and a move needs time to reach wait.
    /// </summary>
    private int time;
    private int downtime;
    private int wait;
    private bool stop;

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
    /// Nothing runs while stopped, and time and downtime are not reset then.
    /// </summary>
    private void Update()
    {
        if (!this.stop)
        {
            // Any arrow key or D button counts as held; after more than 20 held frames the wait
            // drops from 10 to 2 for fast repeat.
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
            // With wait 10, a held button moves the cursor once every 10 frames: time resets to 0
            // on a move and is raised by one at the end of each frame.
            if (this.time >= this.wait)
            {
                // Movement comes only from the D buttons; when opposite buttons are held together,
                // Dright wins over Dleft and Ddown over Dup.
                Vector2 direction = Vector2.zero;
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
                // These checks only set an existing component to -1 or 1; they never start a move
                // on their own.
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
                    // Left stops at column 0; in the top two rows the last column is stepped over.
                    if (direction.x < 0f)
                    {
                        if (this.posx != 0)
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posx += (int) direction.x;
                        }
                        if ((this.posx == (this.moveposx.Length - 1)) && (this.posy < 2))
                        {
                            this.posx--;
                        }
                    }
                    else if (direction.x > 0f)
                    {
                        // Right stops one short of the last column in rows 0 and 1, and at the
                        // last column in lower rows.
                        if (this.posy < 2)
                        {
                            if (this.posx != (this.moveposx.Length - 2))
                            {
                                this.audiomanager.PlaySysSEStart("sysse_select");
                                this.posx += (int) direction.x;
                            }
                        }
                        else if (this.posx != (this.moveposx.Length - 1))
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posx += (int) direction.x;
                        }
                    }
                    // posy grows downward, so down stops at the last row and up stops at row 0.
                    if (direction.y < 0f)
                    {
                        if (this.posy != (this.moveposy.Length - 1))
                        {
                            this.audiomanager.PlaySysSEStart("sysse_select");
                            this.posy += (int) -direction.y;
                        }
                    }
                    else if (direction.y > 0f)
                    {
                        if (this.posy != 0)
                        {
                            // In the last column, up is only taken while posy is above 2, so the
                            // cursor never climbs into rows 0 and 1 of that column.
                            if (this.posx != (this.moveposx.Length - 1))
                            {
                                this.audiomanager.PlaySysSEStart("sysse_select");
                                this.posy += (int) -direction.y;
                            }
                            else if (this.posy > 2)
                            {
                                this.audiomanager.PlaySysSEStart("sysse_select");
                                this.posy += (int) -direction.y;
                            }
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

}
