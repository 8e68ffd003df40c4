/*
 * Holds the UI Text fields and Buttons that one row of a list shows, set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateEventRoot_ListObjectScript : MonoBehaviour
{
    public Text text_managementID;          //管理ID
    public Text text_type;                  //タイプ
    public Text text_name;                  //名前
    public Text text_price;                 //値段
    public Button button_hensyu;
    public Button button_delete;
    public Button button_scenario;
}
