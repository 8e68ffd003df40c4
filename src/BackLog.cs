/*
 * Each time the object is enabled, rebuilds a backlog of past lines from ADVManager's text, name
 * and voice lists, with one prefab node per entry. OnEnable only sets a flag; the next FixedUpdate
 * makes the CanvasGroup visible and resets the scrollbar, and OnDisable hides it again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BackLog : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private GameObject root;
    [SerializeField] private Scrollbar scrollbar;

    [SerializeField] private ADVManager advmanager;
    private AudioManager audiomanager;

    private bool scrollbarInit = false;

    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    void OnEnable()
    {
        if (advmanager == null)
        {
            return;
        }
        // Auto and skip modes are stopped whenever the log opens.
        advmanager.StopAuto();
        advmanager.StopSkip();
        List<string> messageList = advmanager.GetBackLogText();
        List<string> nameList = advmanager.GetBackLogName();
        List<string[]> voiceList = advmanager.GetBackLogVoice();
        // Old nodes are destroyed first so that opening the log again does not stack duplicate
        // entries.
        foreach (Transform child in root.transform)
        {
            Destroy(child.gameObject);
        }
        // The three lists are indexed in parallel by i, so the name and voice lists need at least
        // as many entries as messageList.
        for (int i = 0; i < messageList.Count; i++)
        {
            GameObject node = GameObject.Instantiate(prefab);
            node.transform.SetParent(root.transform, false);
            node.name = "Node" + i;
            Text nametext = node.transform.Find("name").GetComponent<Text>();
            nametext.text = nameList[i];
            node.transform.Find("text").GetComponent<Text>().text = messageList[i];
            // The click lambda captures a per-iteration copy; capturing i itself would see its
            // final value.
            int _i = i;
            // Only the first string of each voice array is checked and played. An empty string
            // leaves the button with no listener.
            if (voiceList[_i][0] != string.Empty)
            {
                    node.transform.Find ("voice").GetComponent<Button> ().onClick.AddListener (() => {
                        StartCoroutine (audiomanager.PlayVoice (voiceList [_i] [0], nameList [_i], 0));
                    });
            }
        }
        scrollbarInit = true;
    }

    void OnDisable()
    {
        GetComponent<CanvasGroup>().alpha = 0;
    }

    void FixedUpdate()
    {
        if (scrollbarInit)
        {
            scrollbarInit = false;
            GetComponent<CanvasGroup>().alpha = 1;
            scrollbar.value = 0.0f;
        }
    }
}
