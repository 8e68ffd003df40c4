/*
 * SetReturnFocus stores a button index in a static field, and the next EXTRA to start selects that
 * button once, then resets it to -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class EXTRA : MonoBehaviour
{
    public static int returnfocus = -1;

    public Button[] returnFocusButtons;

    void Start()
    {
        if (returnfocus >= 0)
        {
            returnFocusButtons[returnfocus].Select();
            returnfocus = -1;
        }
    }

    public void SetReturnFocus(int focus)
    {
        returnfocus = focus;
    }
}
