/*
 * Holds one list row's text fields and its edit and delete buttons, which CreateStoryList fills in
 * and wires up after instantiating the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateStoryListObjectScript : MonoBehaviour
{
    [SerializeField]
    public Text text_managementID;

    [SerializeField]
    public Text text_title;

    [SerializeField]
    public Text text_targetChara;

    [SerializeField]
    public Text text_stage;

    [SerializeField]
    public Text text_storyNo;

    [SerializeField]
    public Button button_hensyu;

    [SerializeField]
    public Button button_delete;
}
