/*
 * Rebuilds a scrollable list of gacha rewards from NBPTMainSystem.gachaPlay.present each time the
 * object is enabled. While it clears old rows and creates new ones, the canvas is hidden and input
 * is off, and layout settles over two frames. Each row plays a confirm sound on click. When an
 * item of its present has a side story ID, the click also posts a start request, and on success
 * flags side story play and loads Main with Gacha as the scene to return to.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Collections;

public class GachaDrawItemListManager : MonoBehaviour 
{
	/// <summary>
	/// Row template, cloned and activated once per present, so the template itself can stay
	/// inactive.
	/// </summary>
	public GameObject enableGachaItem;
	public GameObject canvas;
	public ScrollRect gachaScrollRect;
	public GameObject gachaContent;
	public ChangeSceneAsync changeSceneAsync;

	private void Start()
	{
	}
	private void OnEnable()
	{
		// Runs on every enable, so the list reflects the current draw result each time the panel
		// is shown.
		SetDrawItemList();
	}
	private void Update()
	{

	}

	private void SetDrawItemList()
	{
		StartCoroutine(SetDrawItemListCoroutine());
	}
	IEnumerator SetDrawItemListCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		// Destroy takes effect at the end of the frame, so old rows are gone before the layout
		// pass after the first yield.
		List<GameObject> gachaItemObj = GetAllChildren.GetAll(gachaContent);
		foreach (GameObject obj in gachaItemObj)
		{
			Destroy(obj);
		}

		CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;

		for (int i=0; i< NBPTMainSystem.gachaPlay.present.Length; i++)
		{
			GameObject gachaItem = null;
			NBPTMainSystem.GachaPresent present = NBPTMainSystem.gachaPlay.present[i];

			gachaItem = (GameObject) Instantiate(enableGachaItem, new Vector3(0,0,0), this.transform.rotation);
			// worldPositionStays false lets the row take its position from the content layout
			// instead of keeping world coordinates.
			gachaItem.transform.SetParent(gachaContent.transform, false);

			gachaItem.SetActive(true);
        
			GachaItemScript gachaItemScript = gachaItem.GetComponent<GachaItemScript>();
			// The image is named by file name alone, e.g. "img/p01.png" gives "p01".
			gachaItemScript.SetItemImage(Path.GetFileNameWithoutExtension(present.presentImagePath));
			gachaItemScript.SetTitleText(present.presentTitle);
			gachaItemScript.SetSubText(present.presentDescription);

			gachaItemScript.button.interactable = true;
			gachaItemScript.button.onClick.AddListener(delegate
			{
					AudioManager.Instance.PlaySysSEStart("sysse_ok");
			});

			// Only the first item with a non-null side story ID gets a listener; item is declared
			// inside the loop, so the listener keeps its own ID.
			for (int j=0; j<present.items.Length; j++)
			{
				NBPTMainSystem.GachaPresentItem item = present.items[j];
				if(item.itemSideStoryID != null) 
				{
					gachaItemScript.button.onClick.AddListener(delegate
					{
						StartCoroutine(SideStoryScenarioStart(item.itemSideStoryID));
					});
					break;
				}
			}
        }
        
		gachaContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();

		yield return null;

		gachaScrollRect.SetLayoutVertical();

		yield return null;

		gachaScrollRect.verticalNormalizedPosition = 1;        
		canvasGroup.alpha = 1;

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	/// <summary>
	/// The lang field is the text after the first underscore of the language setting, e.g. "ja_JP"
	/// gives "JP"; a setting with no underscore throws at Split('_')[1].
	/// </summary>
	IEnumerator SideStoryScenarioStart(string sideStoryID)
	{
		IEnumerator e_start;

		NBPTMainSystem.eventSystemObj.SetActive(false);

		WWWForm form = new WWWForm();
		form.AddField("sideStoryID", sideStoryID);
		form.AddField("lang", Config.GetLanguage().Split('_')[1]);

		e_start = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form);
		yield return StartCoroutine(e_start);

		// Current holds the request's last yielded value, read as success; on failure input
		// returns and the scene stays, on success input stays off while Main loads.
		if(!(bool)e_start.Current) {
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		} 
		else {
			NBPTMainSystem.isSideStoryPlay = true;
			ADVManager.returnScene = "Gacha";
			changeSceneAsync.LoadSceneAsync("Main");
		}
	}
}
