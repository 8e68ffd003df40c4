/*
 * Builds and runs a news screen from the shared NBPTMainSystem.infoGet.info list, using
 * PlayerPrefs integer flags keyed by item id to record which update and bug items were read and
 * which forced notices the user opted out of. On the first Start of a run, ShowForceInfo shows
 * each enabled forceView item in turn in the popup canvas and waits until ForceNewsViewClose
 * clears isShow, then runs ShowEventEnd; later Starts go straight to ShowEventEnd. ShowInfo fills
 * the list for the remembered category through SetInfomation, whose banner buttons open
 * ShowInfoViewCoroutine. SetPOPUPInfoText marks an item read, and closing rebuilds the list and
 * the marks. Each transition disables the shared event system object to block input until it
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoManager : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value when this component is created again; the forced notice walk
	/// therefore runs only on the first Start of a run.
	/// </summary>
	public static bool forceViewChecked = false;

	public GameObject newsCanvas;
	public UnityEngine.UI.ScrollRect newsScrollRect;
	public GameObject newsContent;

	public GameObject banner_news_M_prefab;
	public GameObject banner_news_S_prefab;
	public GameObject infoSurprisedmark;
	public GameObject upDateSurprisedmark;
	public GameObject bugSurprisedmark;

	public GameObject newsViewCanvas;
	public UnityEngine.UI.ScrollRect newsViewScrollRect;
	public UnityEngine.UI.Text popUpTitleText;
	public UnityEngine.UI.Text popUpText;
	public GameObject popUpImageObj;

	public UnityEngine.UI.Toggle dontDisplay;
	public UnityEngine.UI.Text dontDisplayText;

	/// <summary>
	/// True while a forced notice is on screen; ShowForceInfo polls it each frame and the close
	/// coroutine clears it to move to the next item.
	/// </summary>
	private bool isShow = false;
	/// <summary>
	/// While true, closing leaves the popup canvas active, because ShowForceInfo reuses it for the
	/// next item and hides it itself at the end.
	/// </summary>
	private bool isforceViewing = false;

	/// <summary>
	/// Set once any item is opened from the list; after that, closing the popup rebuilds the list
	/// through ShowInfoCoroutine.
	/// </summary>
	private bool isNewsCanvasOn = false;

	/// <summary>
	/// Id of the forced notice now shown, -1 until one is; the close handler uses it as the suffix
	/// of the opt-out key.
	/// </summary>
	private int nowInfoID = -1;

	/// <summary>
	/// Category last chosen by a tab button; while empty, ShowInfoCoroutine falls back to "update".
	/// </summary>
	private string prevCategory = string.Empty;

	private void Awake()
	{
		// Hidden here, before Start can open it for a forced notice.
		newsViewCanvas.SetActive(false);
	}

	// Use this for initialization
	private void Start()
	{
		CheckSurprisedmark();

		if (!forceViewChecked)
		{
			forceViewChecked = true;
			StartCoroutine(ShowForceInfo());
		}
		else
		{
			StartCoroutine(ShowEventEnd());
		}
	}


	/// <summary>
	/// Lights the global mark if any enabled item has neither read key set, stopping at the first
	/// such item; for example, an enabled item whose id has no stored key turns the mark on.
	/// </summary>
	public void CheckSurprisedmark()
	{
		infoSurprisedmark.SetActive(false);
		for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
		{
			if (NBPTMainSystem.infoGet.info[i].enable != 1 || PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 1 || PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 1)
			{
				Debug.Log("NBPTMainSystem.infoGet.info[i].id : " + NBPTMainSystem.infoGet.info[i].id);
			}
			else
			{
				Debug.Log("break");
				Debug.Log("NBPTMainSystem.infoGet.info[i].id : " + NBPTMainSystem.infoGet.info[i].id);
				infoSurprisedmark.SetActive(true);
				break;
			}
		}
	}

	public void ShowInfo()
	{
		StartCoroutine(ShowInfoCoroutine());
	}

	IEnumerator ShowInfoCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		// Each tab mark lights if at least one enabled, unread item of that category exists.
		upDateSurprisedmark.SetActive(false);
		bugSurprisedmark.SetActive(false);
		for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
		{
			if (NBPTMainSystem.infoGet.info[i].enable == 1 && NBPTMainSystem.infoGet.info[i].category == "update" && PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 0)
			{
				upDateSurprisedmark.SetActive(true);
			}
			if (NBPTMainSystem.infoGet.info[i].enable == 1 && NBPTMainSystem.infoGet.info[i].category == "bug" && PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i].id, 0) == 0)
			{
				bugSurprisedmark.SetActive(true);
			}
		}

		if (prevCategory == null || prevCategory == string.Empty)
		{
			SetInfomation("update");
		}
		else
		{
			SetInfomation(prevCategory);
		}
		// Elastic movement and zero alpha hide the list for one frame while the layout settles
		// after the yield; it is then clamped and shown scrolled to the top.
		newsScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;

		newsCanvas.SetActive(true);

		CanvasGroup cgroup = newsCanvas.GetComponent<CanvasGroup>();
		cgroup.alpha = 0;

		yield return null;

		//なんかこのタイミングだと上手く反応しない//
		//一応下にも同じことしてるけど、上だと下の段差のカスタムスクロールバーとかの動きがおかしくなる//
		//あと下には下の段差のカスタムスクロールバーが自動で下にも下がってしまう//
		newsContent.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
		// In a ScrollRect, 1 is the top of the content.
		newsScrollRect.verticalNormalizedPosition = 1f;

		cgroup.alpha = 1;
		newsScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	public void ChangeCategoryUpdate()
	{
		prevCategory = "update";
		SetInfomation("update");
	}
	public void ChangeCategoryBug()
	{
		prevCategory = "bug";
		SetInfomation("bug");
	}

	/// <summary>
	/// Destroys the current banners and adds one per enabled item of the given category, using the
	/// M prefab when a banner URL is set and the S prefab otherwise.
	/// </summary>
	void SetInfomation(string category)
	{
		List<GameObject> allChildren = GetAllChildren.GetAll(newsContent);

		foreach (GameObject childObj in allChildren)
		{
			// Unity applies Destroy at the end of the frame, so the old children still exist for
			// the rest of this call.
			Destroy(childObj);
		}

		GameObject newObj = null;
		UnityEngine.UI.Button obj_buttonC = null;

		// The promotional entry appears only on the update tab; it is built from a local Info with
		// empty dates and its mark hidden.
		if (NBPTMainSystem.isStressCheckPromotion && category == "update")
		{
			newObj = null;
			newObj = Instantiate(banner_news_S_prefab, new Vector3(0, 0, 0), this.transform.rotation);
			newObj.transform.SetParent(newsContent.transform, false);

			newObj.transform.Find("MainText").GetComponent<UnityEngine.UI.Text>().text = "要進行壓力檢測嗎？";
			newObj.transform.Find("icon_ surprisedmark").gameObject.SetActive(false);

			NBPTMainSystem.Info info = new NBPTMainSystem.Info();
			info.infoTitle = "要進行壓力檢測嗎？";
			info.infoData = "在菜單>壓力檢測中，只要回答問題，就能確認自己的壓力狀況。";
			info.infoData += "\n另外，還有可能看到心理專家HIKARI Lab給的建議。";
			info.infoData += "\n進行壓力檢測，就能獲得可用來交換劇情等的「愛心」，請一定要試試。";
			info.infoOpenDate = string.Empty;
			info.infoCloseDate = string.Empty;

			obj_buttonC = newObj.GetComponent<UnityEngine.UI.Button>();
			obj_buttonC.onClick.AddListener(() =>
			{
				StartCoroutine(ShowInfoViewCoroutine(info));
			});
		}

		for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
		{
			// Copied per iteration so each click listener captures its own index rather than the
			// loop variable.
			int i_tmp = i;

			if (NBPTMainSystem.infoGet.info[i_tmp].enable == 1 && NBPTMainSystem.infoGet.info[i_tmp].category == category)
			{
				newObj = null;
				obj_buttonC = null;

				if (NBPTMainSystem.infoGet.info[i_tmp].banner_image_url != null && NBPTMainSystem.infoGet.info[i_tmp].banner_image_url != string.Empty)
				{
					newObj = Instantiate(banner_news_M_prefab, new Vector3(0, 0, 0), this.transform.rotation);
				}
				else
				{
					newObj = Instantiate(banner_news_S_prefab, new Vector3(0, 0, 0), this.transform.rotation);
				}
				newObj.transform.SetParent(newsContent.transform, false);

				newObj.transform.Find("MainText").GetComponent<UnityEngine.UI.Text>().text = NBPTMainSystem.infoGet.info[i_tmp].infoTitle;
				// The open date goes on a second line under the title.
				newObj.transform.Find("MainText").GetComponent<UnityEngine.UI.Text>().text += "\n" + NBPTMainSystem.infoGet.info[i_tmp].infoOpenDate;

				// Only prefabs that contain a "banner" child get a sprite, looked up by the URL's
				// file name without extension, e.g. ".../abc.png" gives "abc".
				if (newObj.transform.Find("banner") != null)
				{
					newObj.transform.Find("banner").GetComponent<UnityEngine.UI.Image>().sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.infoGet.info[i_tmp].banner_image_url));
				}

				if (category == "bug")
				{
					// A missing key reads as 0, so an item counts as unread until SetPOPUPInfoText
					// stores 1.
					if (PlayerPrefs.GetInt("nbpt_readed_bug_info_id_" + NBPTMainSystem.infoGet.info[i_tmp].id, 0) == 0)
					{
						newObj.transform.Find("icon_ surprisedmark").gameObject.SetActive(true);
					}
					else
					{
						newObj.transform.Find("icon_ surprisedmark").gameObject.SetActive(false);
					}
				}

				if (category == "update")
				{
					if (PlayerPrefs.GetInt("nbpt_readed_update_info_id_" + NBPTMainSystem.infoGet.info[i_tmp].id, 0) == 0)
					{
						newObj.transform.Find("icon_ surprisedmark").gameObject.SetActive(true);
					}
					else
					{
						newObj.transform.Find("icon_ surprisedmark").gameObject.SetActive(false);
					}
				}

				obj_buttonC = newObj.GetComponent<UnityEngine.UI.Button>();
				obj_buttonC.onClick.AddListener(() =>
				{
					StartCoroutine(ShowInfoViewCoroutine(NBPTMainSystem.infoGet.info[i_tmp]));
				});
			}
		}

		// Forces the new content size now, so the scroll position set next applies to the new
		// list.
		newsContent.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
		newsScrollRect.verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Opens the popup for one item over the list, marks it read and hides the opt-out toggle.
	/// After one frame it lays out the text and hides the list.
	/// </summary>
	IEnumerator ShowInfoViewCoroutine(NBPTMainSystem.Info info)
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		SetPOPUPInfoText(info);
		isNewsCanvasOn = true;

		dontDisplay.gameObject.SetActive(false);

		newsViewScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;

		newsViewCanvas.SetActive(true);

		CanvasGroup cgroup = newsViewCanvas.GetComponent<CanvasGroup>();
		cgroup.alpha = 0;

		yield return null;

		//なんかこのタイミングだと上手く反応しない//
		//一応下にも同じことしてるけど、上だと下の段差のカスタムスクロールバーとかの動きがおかしくなる//
		//あと下には下の段差のカスタムスクロールバーが自動で下にも下がってしまう//
		newsViewScrollRect.transform.Find("Content").GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
		newsViewScrollRect.verticalNormalizedPosition = 1f;

		// The list is hidden only after the popup is laid out.
		newsCanvas.SetActive(false);

		cgroup.alpha = 1;
		newsViewScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	/// <summary>
	/// Shows each enabled forceView item that has no opt-out key, with the toggle reset to off, and
	/// waits for each close before going on.
	/// </summary>
	IEnumerator ShowForceInfo()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		isforceViewing = true;

		for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
		{
			NBPTMainSystem.eventSystemObj.SetActive(false);

			//強制表示使用
			if (NBPTMainSystem.infoGet.info[i].enable == 1 && NBPTMainSystem.infoGet.info[i].forceView == 1)
			{
				nowInfoID = NBPTMainSystem.infoGet.info[i].id;

				int isNowShow = 0;
				isNowShow = PlayerPrefs.GetInt("nbpt_info_id_" + nowInfoID, 0);

				if (isNowShow == 1)
				{
					// Skipping also passes the wait loop, since isShow is still false.
					continue;
				}

				SetPOPUPInfoText(NBPTMainSystem.infoGet.info[i]);
				dontDisplay.isOn = false;
				dontDisplayText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.dontDisplay);
				dontDisplay.gameObject.SetActive(true);
				newsViewScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;

				newsViewCanvas.SetActive(true);

				yield return null;

				//なんかこのタイミングだと上手く反応しない//
				//一応下にも同じことしてるけど、上だと下の段差のカスタムスクロールバーとかの動きがおかしくなる//
				//あと下には下の段差のカスタムスクロールバーが自動で下にも下がってしまう//
				newsViewScrollRect.transform.Find("Content").GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
				newsViewScrollRect.verticalNormalizedPosition = 1f;

				newsViewScrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;

				isShow = true;

				NBPTMainSystem.eventSystemObj.SetActive(true);
			}

			// Holds the loop until the close handler clears isShow; for items not shown, this loop
			// exits at once.
			while (isShow)
			{
				yield return null;
			}
		}

		yield return null;

		isforceViewing = false;
		newsViewCanvas.SetActive(false);
		NBPTMainSystem.eventSystemObj.SetActive(true);

		// The event-end notice waits until the forced sequence has finished.
		yield return ShowEventEnd();
	}

	public void ForceNewsViewClose()
	{
		StartCoroutine(ForceNewsViewCloseCoroutine());
	}

	/// <summary>
	/// Close handler for the popup in both modes. Clearing isShow releases ShowForceInfo, and a
	/// checked toggle stores the opt-out key for nowInfoID.
	/// </summary>
	public IEnumerator ForceNewsViewCloseCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		isShow = false;

		if (dontDisplay.isOn)
		{
			PlayerPrefs.SetInt("nbpt_info_id_" + nowInfoID, 1);
			PlayerPrefs.Save();
		}

		// Rebuilding the list refreshes the banner marks for the item just read.
		if (isNewsCanvasOn)
		{
			yield return ShowInfoCoroutine();
		}

		//更新表示を行う
		CheckSurprisedmark();

		NBPTMainSystem.eventSystemObj.SetActive(true);

		if (!isforceViewing)
		{
			newsViewCanvas.SetActive(false);
		}
	}

	/// <summary>
	/// Only the update and bug categories get a read key. The body height is set to its preferred
	/// height so the scroll content fits the text.
	/// </summary>
	public void SetPOPUPInfoText(NBPTMainSystem.Info info)
	{
		if (info.banner_image_url != null && info.banner_image_url != string.Empty)
		{
			popUpImageObj.SetActive(true);
		}
		else
		{
			popUpImageObj.SetActive(false);
		}

		if (info.category == "update")
		{
			PlayerPrefs.SetInt("nbpt_readed_update_info_id_" + info.id, 1);
			PlayerPrefs.Save();
		}
		if (info.category == "bug")
		{
			PlayerPrefs.SetInt("nbpt_readed_bug_info_id_" + info.id, 1);
			PlayerPrefs.Save();
		}

		popUpTitleText.text = info.infoTitle;
		popUpText.text = info.infoData;

		// Only the height changes; the width is kept.
		popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
	}

	IEnumerator ShowEventEnd()
	{
		string ev_end = PlayerPrefs.GetString("nbpt_event_limit_over", string.Empty);

		if (ev_end != string.Empty)
		{
			// The key is deleted before the dialog, so each stored event name is announced only
			// once.
			PlayerPrefs.DeleteKey("nbpt_event_limit_over");
			PlayerPrefs.Save();

			yield return FileManager.myDialog.ShowDialogCLOSE("「" + ev_end + "」的時間已經結束了。", "活動時間結束的通知", MyDialog.POPSIZE.SS);
		}
	}

}
