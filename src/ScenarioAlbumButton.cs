/*
 * Sets this side story button's read flag and whether it can be pressed from the saved side story
 * data at Start, then each frame shows the NEW icon only while isReaded is false.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シナリオアルバムのサイドストーリー1話分のボタン。既読なら NEW アイコンを消し、持っていなければ押せない。
/// </summary>
public class ScenarioAlbumButton : MonoBehaviour
{
    public string sideStoryID;
    public bool isReaded;
    public GameObject newIcon;

    void Start()
    {
        NBPTMainSystem.SideStoryData data = NBPTMainSystem.GetSideStoryData(sideStoryID);
        // Without saved data, isReaded and interactable keep their scene values.
        if (data != null)
        {
            isReaded = data.read;
            GetComponent<Button>().interactable = data.have;
        }
    }

    void Update()
    {
        if (newIcon != null)
        {
            newIcon.SetActive(!isReaded);
        }
    }
}
