/*
 * Holds the Inspector-assigned labels and buttons of one event list row for other scripts to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateEventListObjectScript : MonoBehaviour
{
    public Text text_managementID;
    public Text text_type;
    public Text text_name;
    public Text text_price;
    public Button button_hensyu;
    public Button button_delete;
    public Button button_route;
}
