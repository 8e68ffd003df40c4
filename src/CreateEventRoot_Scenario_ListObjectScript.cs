/*
 * Holds the text labels and the edit and delete buttons of one scenario list row.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateEventRoot_Scenario_ListObjectScript : MonoBehaviour
{
	public Text text_managementID;
	public Text text_title;
	public Text text_targetChara;
	public Text text_stage;
	public Text text_storyNo;
	public Button button_hensyu;
	public Button button_delete;
}
