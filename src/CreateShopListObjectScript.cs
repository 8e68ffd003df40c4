/*
 * Holds the inspector-assigned labels and buttons for one row of a shop list: four texts and two
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CreateShopListObjectScript : MonoBehaviour
{
	public Text text_managementID;

	public Text text_type;

	public Text text_name;

	public Text text_price;

	public Button button_hensyu;

	public Button button_delete;
}
