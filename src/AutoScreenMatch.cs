/*
 * Scales the listed objects' x and y in Start and again every Update, by width / height *
 * referenceY / referenceX. Width and height are the canvas RectTransform's sizeDelta truncated to
 * ints, and the reference is the CanvasScaler's reference resolution. For example, 2400x1080
 * against a 1920x1080 reference gives 2400 / 1920 = 1.25, and a canvas matching the reference
 * gives 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScreenMatch : MonoBehaviour
{
    [SerializeField]
    GameObject[] targetObjects;

    void Awake()
    {

    }

    void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        CanvasScaler canvasscaler = GetComponent<CanvasScaler>();
        var displaywidth = (int)GetComponent<RectTransform>().sizeDelta.x;
        var displayheight = (int)GetComponent<RectTransform>().sizeDelta.y;
        var scalefactor_y = (float)displaywidth / (float)displayheight * canvasscaler.referenceResolution.y;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            targetObjects[i].transform.SetLocalScaleX(scalefactor_y / canvasscaler.referenceResolution.x);
            targetObjects[i].transform.SetLocalScaleY(scalefactor_y / canvasscaler.referenceResolution.x);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Canvas canvas = GetComponent<Canvas>();

        CanvasScaler canvasscaler = GetComponent<CanvasScaler>();

        var displaywidth = (int)GetComponent<RectTransform>().sizeDelta.x;
        var displayheight = (int)GetComponent<RectTransform>().sizeDelta.y;
        var scalefactor_y = (float)displaywidth / (float)displayheight * canvasscaler.referenceResolution.y;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            targetObjects[i].transform.SetLocalScaleX(scalefactor_y / canvasscaler.referenceResolution.x);
            targetObjects[i].transform.SetLocalScaleY(scalefactor_y / canvasscaler.referenceResolution.x);
        }
    }
}
