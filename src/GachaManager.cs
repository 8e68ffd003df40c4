/*
 * Shows the gacha screen for one character: it lists each gacha whose character IDs include that
 * character as a scrolling row of thumbnails, and shows the owned and total item counts and the
 * draw prices for the thumbnail in view. Awake picks the character from a banner jump and builds
 * the list, and Start clears the jump IDs after that build has used them. Update polls the scroll
 * index and refreshes the counts and buttons when it changes. Drawing posts play, get and one
 * present use per prize, then rebuilds the list in place so the current scroll index still points
 * at the same gacha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaManager : MonoBehaviour
{
	public Button oneDrawButton;
	public Text oneDrawButtonText;
	public Button allDrawButton;
	public Text allDrawButtonText;

	public Text scoreLeftText;
	public Text scoreRightText;

	public GameObject GachaThumnailObject;
	public GameObject GachaHeaderFooterObject;

	public MyScroll gachaThumnailMyScroll;
	public ScrollRect gachaScrollRect;

	public GameObject gachaContent;

	public GameObject ItemListPOPUP;
	public GameObject DrawItemListPOPUP;

	public TabManager tabManager;
	public ScrollRect tabScrollRect;
	public ContentSizeFitter tabContentSizeFitter;

	public GameObject purchaseGemsPOP;
	public Text commingSoonText;

	/// <summary>
	/// Last scroll index seen by Update; the draw coroutine also uses it to choose which gacha to
	/// play.
	/// </summary>
	private int prevMyScrollNum;

	/// <summary>
	/// Gachas for the selected character, in the same order as the thumbnails between header and
	/// footer, so a scroll index is also an index into this list.
	/// </summary>
	List<NBPTMainSystem.GachaData> gachaDataList = new List<NBPTMainSystem.GachaData>();

	private void Awake()
	{
		// Tab index is the character index minus one: a match at character 3 gives tab 2 and
		// builds the list for character 3. With no jump ID, or no match, tab 0 and character 1 are
		// used.
		int charaNo = 0;
		if (NBPTMainSystem.bannerJumpCharaID != null && NBPTMainSystem.bannerJumpCharaID != string.Empty)
		{
			for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
			{
				if (NBPTMainSystem.bannerJumpCharaID == NBPTMainSystem.characterGet.characters[i].characterID)
				{
					charaNo = i - 1;
					break;
				}
			}
		}
		
		tabManager.tabNo = charaNo;
		SetGachaList(charaNo + 1);
	}

	void Start()
	{
		// Cleared here because SetGachaList, run from Awake, has already read bannerJumpID to
		// choose the centred gacha.
		NBPTMainSystem.bannerJumpCharaID = null;
		NBPTMainSystem.bannerJumpID = null;

		// Scrolls the tab bar to the selected tab, e.g. 5 tabs with tabNo 2 gives 0.5.
		tabScrollRect.horizontalNormalizedPosition = (1f / (tabManager.tabList.Count - 1)) * tabManager.tabNo;
	}

	void Update()
	{
		if (prevMyScrollNum != gachaThumnailMyScroll.GetNum())
		{
			prevMyScrollNum = gachaThumnailMyScroll.GetNum();
			Debug.Log("prevMyScrollNum : " + prevMyScrollNum);

			SetScoreText(prevMyScrollNum);
			SetDrawButton(prevMyScrollNum);
		}
	}

	public void SetGachaList(int charaNo)
	{
		gachaDataList.Clear();

		// Old thumbnails, header and footer are destroyed; Unity removes them at the end of the
		// frame.
		List<GameObject> ret = GetAllChildren.GetAll(gachaContent);

		foreach (GameObject child in ret)
		{
			Destroy(child);
		}

		GameObject thumnailObj = null;

		thumnailObj = Instantiate(GachaHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
		thumnailObj.transform.SetParent(gachaContent.transform, false);
		thumnailObj.name = "header";
		thumnailObj.SetActive(true);

		for (int j = 0; j < NBPTMainSystem.gachaGet.gachas.Length; j++)
		{
			bool isShow = false;

			for (int i = 0; i < NBPTMainSystem.gachaGet.gachas[j].characterIDs.Length; i++)
			{
				if (NBPTMainSystem.gachaGet.gachas[j].characterIDs[i] == NBPTMainSystem.characterGet.characters[charaNo].characterID)
				{
					gachaDataList.Add(NBPTMainSystem.gachaGet.gachas[j]);
					isShow = true;
					break;
				}
			}

			if (isShow == false) continue;

			thumnailObj = null;
			thumnailObj = Instantiate(GachaThumnailObject, new Vector3(0, 0, 0), transform.rotation);
			thumnailObj.transform.SetParent(gachaContent.transform, false);
			thumnailObj.SetActive(true);
			ThumnailScript ss = thumnailObj.GetComponent<ThumnailScript>();
			ss.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.gachaGet.gachas[j].imagePath));
		}

		thumnailObj = null;
		thumnailObj = Instantiate(GachaHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
		thumnailObj.transform.SetParent(gachaContent.transform, false);
		thumnailObj.name = "footer";
		thumnailObj.SetActive(true);

		// Stays 0 unless a listed gacha matches the jump ID; if several match, the last one wins.
		int centerNo = 0;

		for (int i = 0; i < gachaDataList.Count; i++)
		{
			if (gachaDataList[i].gachaID == NBPTMainSystem.bannerJumpID) centerNo = i;
		}

		SetScoreText(centerNo);

		SetDrawButton(centerNo);

		if (gachaDataList.Count == 0)
		{
			commingSoonText.gameObject.SetActive(true);
			commingSoonText.text = "請等待配信開始";
		}
		else
		{
			commingSoonText.gameObject.SetActive(false);
		}

		ContentSizeFitter sizeFitter = gachaContent.GetComponent<ContentSizeFitter>();

		sizeFitter.SetLayoutHorizontal();
		gachaScrollRect.horizontalNormalizedPosition = 0f;
		// With an empty list this sets the maximum to -1.
		gachaThumnailMyScroll.SetMax(gachaDataList.Count - 1);

		StartCoroutine(DelaySetScroll(centerNo));
	}

	IEnumerator DelaySetScroll(int no)
	{
		// Waits one frame so the destroyed children are gone and the new content is laid out
		// before the scroll index is set.
		yield return null;

		gachaThumnailMyScroll.SetNum(no);
		prevMyScrollNum = no;
	}

	public void SetScoreText(int no)
	{
		if (gachaDataList.Count == 0)
		{
			scoreLeftText.text = "0";
			scoreRightText.text = "0";
		}
		else
		{
			// Left shows how many items of this gacha the player owns, right shows how many it has
			// in all.
			scoreLeftText.text = gachaDataList[no].haveItemCount.Value.ToString();
			scoreRightText.text = gachaDataList[no].itemCount.Value.ToString();
		}
	}

	public void SetDrawButton(int no)
	{
		// Both buttons are disabled when nothing is listed or every item is already owned.
		if (gachaDataList.Count == 0 || gachaDataList[no].haveItemCount.Value == gachaDataList[no].itemCount.Value)
		{
			oneDrawButtonText.text = 0 + "個";
			allDrawButtonText.text = 0 + "個";

			oneDrawButton.interactable = false;
			allDrawButton.interactable = false;
		}
		else
		{
			oneDrawButtonText.text = gachaDataList[no].usePaidPoint.Value.ToString() + "個";
			// Draw-all price is remaining items times per-draw cost: 10 items, 4 owned, cost 30
			// gives 180.
			allDrawButtonText.text = ((gachaDataList[no].itemCount.Value - gachaDataList[no].haveItemCount.Value) * gachaDataList[no].usePaidPoint.Value).ToString() + "個";

			oneDrawButton.interactable = true;
			allDrawButton.interactable = true;
		}
	}

	public void ShowItemList()
	{
		// Turning off the event system blocks input until the request ends, on both the failure
		// and success paths.
		NBPTMainSystem.eventSystemObj.SetActive(false);
		StartCoroutine(ShowItemListCoroutine());
	}

	IEnumerator ShowItemListCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);

		WWWForm wForm = new WWWForm();
		wForm.AddField("gachaID", gachaDataList[gachaThumnailMyScroll.GetNum()].gachaID);
		// Sends only the part of the language setting after its first underscore.
		wForm.AddField("lang", Config.GetLanguage().Split('_')[1]);

		yield return StartCoroutine(MyWebRequest.Post("user/gacha/detail", MyWebRequest.ErrorDialogType.YESNO, wForm));

		// MyWebRequest.Post leaves its success flag in WebRequestManager.ret.
		if (!(bool)WebRequestManager.ret)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}

		yield return null;

		ItemListPOPUP.SetActive(true);

		NBPTMainSystem.eventSystemObj.SetActive(true);
	}

	public void GachaOneDraw()
	{
		StartCoroutine(GachaDrawCoroutine(false));
	}

	public void GachaAllDraw()
	{
		StartCoroutine(GachaDrawCoroutine(true));
	}

	IEnumerator GachaDrawCoroutine(bool all = false)
	{
		if (all)
		{
			// The full price is checked only when the coin balance is not null; if it is too low,
			// the gem purchase popup opens and nothing is sent.
			if (NBPTMainSystem.userStatus.coin != null && (gachaDataList[gachaThumnailMyScroll.GetNum()].itemCount.Value - gachaDataList[gachaThumnailMyScroll.GetNum()].haveItemCount.Value) * gachaDataList[gachaThumnailMyScroll.GetNum()].usePaidPoint.Value > NBPTMainSystem.userStatus.coin)
			{
				PurchaseManager.type = PurchaseManager.Type.Gacha;
				purchaseGemsPOP.SetActive(true);
				yield break;
			}	
		}
		else
		{
			if (NBPTMainSystem.userStatus.coin != null && gachaDataList[gachaThumnailMyScroll.GetNum()].usePaidPoint.Value > NBPTMainSystem.userStatus.coin)
			{
				PurchaseManager.type = PurchaseManager.Type.Gacha;
				purchaseGemsPOP.SetActive(true);
				yield break;
			}	
		}

		NBPTMainSystem.eventSystemObj.SetActive(false);

		WWWForm wForm;

		wForm = new WWWForm();
		wForm = new WWWForm();
		// The request uses prevMyScrollNum, while the price check above used the live scroll
		// index.
		wForm.AddField("gachaID", gachaDataList[prevMyScrollNum].gachaID);
		Debug.Log("gachaID : " + gachaDataList[prevMyScrollNum].gachaID);

		if (all)
		{
			wForm.AddField("all", "true");
		}
		else
		{
			wForm.AddField("all", "false");
		}

		wForm.AddField("lang", Config.GetLanguage().Split('_')[1]);

		yield return StartCoroutine(MyWebRequest.Post("user/gacha/play", MyWebRequest.ErrorDialogType.YESNO, wForm));

		if (!(bool)WebRequestManager.ret)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}

		// After a play succeeds, the gacha data is fetched again, which refreshes gachaGet.gachas
		// read below.
		yield return StartCoroutine(MyWebRequest.Post("user/gacha/get", MyWebRequest.ErrorDialogType.YESNO));

		if (!(bool)WebRequestManager.ret)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield break;
		}

		NBPTMainSystem.GachaPresent presentData;

		// Each prize arrives as a present that is used one by one; the first failure stops the
		// loop and gives input back.
		for (int i = 0; i < NBPTMainSystem.gachaPlay.present.Length; i++)
		{
			presentData = NBPTMainSystem.gachaPlay.present[i];
			wForm = new WWWForm();
			wForm.AddField("presentID", presentData.presentID.ToString());
			wForm.AddField("lang", Config.GetLanguage().Split('_')[1]);
			yield return StartCoroutine(MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, wForm));

			if (!(bool)WebRequestManager.ret)
			{
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
		}

		// Same tab-to-character mapping as in Awake: tab index plus one.
		int charaNo = tabManager.tabNo+1;

		// Rebuilt with the same filter and order as SetGachaList but without new thumbnails, so
		// the refreshed counts line up with the ones on screen.
		gachaDataList.Clear();

		for (int j = 0; j < NBPTMainSystem.gachaGet.gachas.Length; j++)
		{
			for (int i = 0; i < NBPTMainSystem.gachaGet.gachas[j].characterIDs.Length; i++)
			{
				if (NBPTMainSystem.gachaGet.gachas[j].characterIDs[i] == NBPTMainSystem.characterGet.characters[charaNo].characterID)
				{
					gachaDataList.Add(NBPTMainSystem.gachaGet.gachas[j]);
					break;
				}
			}
		}

		SetScoreText(prevMyScrollNum);
		SetDrawButton(prevMyScrollNum);

		yield return null;

		NBPTMainSystem.eventSystemObj.SetActive(true);
		// The result popup opens only after every request has succeeded.
		DrawItemListPOPUP.SetActive(true);
	}

	public void GachaInfo()
	{
		string title = "關於扭蛋";
		string text = "觀看特定主題的迷你劇情。";
		text += "\n可以用鑽石來抽，抽中的劇情是隨機的，不會重覆。";
		text += "\n獲得的劇情會保存在劇情相冊中，隨時可以回看。";

		// Shows a fixed help text in a closable medium dialog.
		StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(text, title, MyDialog.POPSIZE.M));
	}
}
