/*
 * Holds the inspector-assigned Text and Button references of one item list row, for other code to
 * fill in and wire up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemListObjectScript : MonoBehaviour {

    public Text text_managementID;
    public Text text_type;
    public Text text_name;
    public Text text_effect;

    public Button button_hensyu;
    public Button button_delete;

}
