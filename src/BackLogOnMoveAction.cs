/*
 * Handles focus movement and the jump-back key for one entry of the backlog list. OnMove turns the
 * input axes and D-pad buttons into a direction of -1, 0 or 1 per axis. It passes edge-row
 * vertical moves and any horizontal move to ADVManager.ChangeBackLogSliderValue, then re-selects
 * this button. SetBackScene stores the scenario position this entry leads to. While the entry is
 * selected, Update starts BackScene on F12 or Triangle, which asks a yes/no question before
 * calling ADVManager.LoadBackScene, and the loadbackscene flag, cleared in OnEnable, blocks
 * further jumps once one is confirmed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackLogOnMoveAction : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{

    public bool top;
    public bool bottom;
    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    private AudioManager audiomanager;

    /// <summary>
    /// Position stored by SetBackScene; Update treats a loadline of -1, or a null or empty
    /// scenario, as nowhere to go and plays the error sound instead.
    /// </summary>
    private int loadline;
    private int loadblock;
    private string scenario;
    /// <summary>
    /// Set once a jump is confirmed so Update ignores later presses; OnEnable clears it each time
    /// the component is enabled.
    /// </summary>
    private bool loadbackscene;
    public ADVManager advmanager;


    private void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    void OnEnable()
    {
        loadbackscene = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
    public void OnSubmit(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnMove(AxisEventData eventData)
    {
        Vector2 vec = new Vector2();
        vec.x = Input.GetAxisRaw(m_HorizontalAxis);
        vec.y = Input.GetAxisRaw(m_VerticalAxis);

        // デジタル対応↑　ボタンの上下左右を最上層のみ無効化させたいため
        if (Input.GetButton("Dleft"))
        {
            // A held D-pad button forces a full -1 or 1; with opposite buttons both held the later
            // check wins, so right beats left and down beats up.
            vec.x = -1f;
        }
        if (Input.GetButton("Dup"))
        {
            vec.y = 1f;
        }
        if (Input.GetButton("Dright"))
        {
            vec.x = 1f;
        }
        if (Input.GetButton("Ddown"))
        {
            vec.y = -1f;
        }

        // アナログ対応
        if (Input.GetButtonDown(m_HorizontalAxis))
        {
            // Only on the frame an axis button goes down is a partial reading snapped to full,
            // e.g. 0.3 becomes 1; on other frames the raw value is kept.
            if (vec.x < 0f)
            {
                vec.x = -1f;
            }
            if (vec.x > 0f)
            {
                vec.x = 1f;
            }
        }
        if (Input.GetButtonDown(m_VerticalAxis))
        {
            if (vec.y < 0f)
            {
                vec.y = -1f;
            }
            if (vec.y > 0f)
            {
                vec.y = 1f;
            }
        }

        // 最上層と最下層の処理は場所でできるけど、それ以外は不可能だから違う処理。
        if (top && vec.y > 0)
        {
            // Top row moving up scrolls the slider; this needs a BypassButtonEvent and a Button on
            // the same GameObject, whose target and button are then selected again.
            advmanager.ChangeBackLogSliderValue(vec);
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
            return;
        }
        else if (bottom && vec.y < 0)
        {
            advmanager.ChangeBackLogSliderValue(vec);
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
            return;
        }
        else if (vec.x != 0)
        {
            // Any nonzero horizontal value, even a raw fraction, is forwarded from every row, not
            // only from the edges.
            advmanager.ChangeBackLogSliderValue(vec);
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
            return;
        }
        else if (vec.y != 0)
        {
            // A vertical move on a middle row, or an edge row moving inward, is left unhandled
            // here.
            return;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
    public void OnSelect(BaseEventData eventData)
    {
    }

    void Update()
    {
        // 追加　シナリオ選択後の分岐処理
        if (!loadbackscene && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            // Reached only while this object is the current selection and no jump is pending, so
            // only the focused entry reacts to F12 or Triangle.
            if (Input.GetKeyDown(KeyCode.F12) || Input.GetButtonDown("Triangle"))
            {
                if (scenario != null && scenario != string.Empty && loadline != -1)
                {
                    audiomanager.PlaySysSEStart("sysse_ok");
                    StartCoroutine(BackScene());
                }
                else {
                    audiomanager.PlaySysSEStart("sysse_error");
                }
            }
        }
    }
    public void SetBackScene(int line, int block, string _scenario)
    {
        loadline = line;
        loadblock = block;
        scenario = _scenario;
    }

    private IEnumerator BackScene()
    {
        // The selection is saved before the dialog and restored afterwards, whether the player
        // chose yes or no.
        GameObject selectgameobject = EventSystem.current.currentSelectedGameObject;
        // 本当に移動するか確認ダイアログ
        yield return FileManager.myDialog.ShowDialogYESNO("退回選中的場景。\n確定嗎？", string.Empty, MyDialog.POPSIZE.M, 24, 1f, 36, 1f);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            loadbackscene = true;
            advmanager.LoadBackScene(loadline, loadblock, scenario);
        }

        EventSystem.current.SetSelectedGameObject(selectgameobject);
    }
}
