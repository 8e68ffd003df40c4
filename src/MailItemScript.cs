/*
 * References to one mail row's title, description, icon and receive button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailItemScript : MonoBehaviour
{
    public Text titleText;
    public Text DescriptionText;
    public GameObject itemIconObject;
    public Button recieveButton;
}
