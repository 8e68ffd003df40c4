/*
 * Rebuilds a scrollable list of gacha prizes from NBPTMainSystem.gachaDetail.gachas.items each
 * time the object is enabled. While it does so, input is off and the canvas is hidden, and layout
 * settles over two frames. Owned prizes use the enabled template and a clickable button; unowned
 * ones use the disabled template with the button turned off. A clickable row plays a confirm
 * sound. When an item of the prize has a side story ID, the click also asks the server to start
 * that story and, on success, loads Main with Gacha as the return scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Collections;

public class GachaItemListManager : MonoBehaviour 
{
	public GameObject disableGachaItem;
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
		// Runs on every enable, so ownership changes show the next time the panel opens.
		SetItemList();
	}
	private void Update()
	{

	}

	private void SetItemList()
	{
		StartCoroutine(SetItemListCoroutine());
	}
	IEnumerator SetItemListCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		List<GameObject> gachaItemObj = GetAllChildren.GetAll(gachaContent);
		foreach (GameObject obj in gachaItemObj)
		{
			Destroy(obj);
		}

		CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;

		for (int i=0; i< NBPTMainSystem.gachaDetail.gachas.items.Length; i++)
		{
			GameObject gachaItem = null;
			NBPTMainSystem.GachaDetailItem item = NBPTMainSystem.gachaDetail.gachas.items[i];

			// The template depends on ownership; both templates must carry a GachaItemScript with
			// a button, since the code below uses them unchecked.
			if(!item.have) {
				gachaItem = (GameObject) Instantiate(disableGachaItem, new Vector3(0,0,0), this.transform.rotation);
			}
			else {
				gachaItem = (GameObject) Instantiate(enableGachaItem, new Vector3(0,0,0), this.transform.rotation);
			}
			gachaItem.transform.SetParent(gachaContent.transform, false);
			gachaItem.SetActive(true);
        
			GachaItemScript gachaItemScript = gachaItem.GetComponent<GachaItemScript>();
			gachaItemScript.SetItemImage(Path.GetFileNameWithoutExtension(item.imagePath));
			gachaItemScript.SetTitleText(item.presentTitle);
			gachaItemScript.SetSubText(item.presentDescription);
			// Listeners are added to unowned rows too, but a non-interactable button never fires
			// them.
			gachaItemScript.button.interactable = item.have;
			gachaItemScript.button.onClick.AddListener(delegate
			{
				AudioManager.Instance.PlaySysSEStart("sysse_ok");
			});

			// Stops at the first item detail with a side story ID, so a prize starts at most one
			// story; itemDetail is declared per iteration, so each listener keeps its own ID.
			for (int j=0; j<item.items.Length; j++)
			{
				NBPTMainSystem.GachaDetailItemDetail itemDetail = item.items[j];
				if(itemDetail.itemSideStoryID != null) 
				{
					gachaItemScript.button.onClick.AddListener(delegate
						{
							StartCoroutine(SideStoryScenarioStart(itemDetail.itemSideStoryID));
						});
					break;
				}
			}
        }
        
		gachaContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();

		yield return null;

		gachaScrollRect.SetLayoutVertical();

		// A second frame lets the scroll rect pick up the new content height before the position
		// is reset to the top.
		yield return null;

		gachaScrollRect.verticalNormalizedPosition = 1;        
		canvasGroup.alpha = 1;

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	IEnumerator SideStoryScenarioStart(string sideStoryID)
	{
		IEnumerator e_start;

		NBPTMainSystem.eventSystemObj.SetActive(false);

		WWWForm form = new WWWForm();
		form.AddField("sideStoryID", sideStoryID);
		// Takes the part after the first underscore, e.g. "en_US" gives "US"; a language without
		// an underscore throws here.
		form.AddField("lang", Config.GetLanguage().Split('_')[1]);

		e_start = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form);
		yield return StartCoroutine(e_start);

		// On a false result, input is turned back on and the list stays; on success, input stays
		// off while Main loads.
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
