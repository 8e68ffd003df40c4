/*
 * Reopens a chosen UI panel when this object wakes, using static fields that keep their values
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReturnSelectUI : MonoBehaviour
{
    public GameObject[] returnUI;

    public static string returnUIName = string.Empty;
    public static string returnShowType = "Show";


    private void Awake()
    {
        // When a name is set, activates the matching entry and its child named by returnShowType,
        // and deactivates the others. Null entries are skipped; a missing child makes Find return
        // null and throws.
        if (returnUIName != string.Empty)
        {
            foreach (GameObject ui in returnUI)
            {
                if (ui != null)
                {
                    if (ui.name == returnUIName)
                    {
                        ui.SetActive(true);

                        ui.transform.Find(returnShowType).gameObject.SetActive(true);
                    }
                    else
                    {
                        ui.SetActive(false);
                    }
                }
            }
        }
    }

    void Start()
    {
    }

    public void SetReturnUIName(string name)
    {
        returnUIName = name;
    }

    public void SetReturnType(string name)
    {
        returnShowType = name;
    }
}
