/*
 * Wraps legacy Input button queries for configurable decide and cancel button names; the Down
 * variants report only the frame a press begins.
 */
using UnityEngine;

public class InputFunction : MonoBehaviour
{
    public string decide = "Circle";
    public string cancel = "Cross";

    public bool GetDecideButton()
    {
        return Input.GetButton(decide);
    }

    public bool GetDecideButtonDown()
    {
        return Input.GetButtonDown(decide);
    }

    public bool GetCancelButton()
    {
        return Input.GetButton(cancel);
    }

    public bool GetCancelButtonDown()
    {
        return Input.GetButtonDown(cancel);
    }
}
