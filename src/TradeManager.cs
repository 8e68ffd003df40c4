/*
 * Runs the shop trade screen: one tab per character, a horizontally scrolling row of item
 * thumbnails for that character, and trades paid with points. Awake picks the starting tab from a
 * banner jump and Start builds the list. Update then polls the tab manager and the scroll index,
 * either rebuilding the list or refreshing the price text and buttons. itemDataList is filled in
 * the same order as the thumbnails created between the header and footer objects, so the scroll
 * index is used directly as a list index. A trade posts to the server, reloads shop data, then
 * opens a popup that can start a side story.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/*
 * TradeManager.cs
 * 
 * ショップ＞交換画面
 */
public class TradeManager : MonoBehaviour 
{
	public ChangeSceneAsync changeSceneAsync;
	public CommonPlayAudio commonPlayAudio;

	//決定ボタン
	public Button tradeButton;
	public Button checkButton;

	public Text needPointText;
	public Text currentText;
	public Text limitText;

	//交換アイテム情報
	private List<NBPTMainSystem.ShopItemData> itemDataList = new List<NBPTMainSystem.ShopItemData>();

	//アイテムのサムネイル
	public GameObject thumnailObject;

	public GameObject headerFooterObject;

	public MyScroll thumnailMyScroll;
	public ScrollRect scrollRect;
	public GameObject content;

	//タブ管理
	public TabManager tabManager;
	public ScrollRect tabScrollRect;
	public ContentSizeFitter tabContentSizeFitter;

	/// <summary>
	/// This is the tab the list was last built for. Update compares it with tabManager.tabNo to
	/// detect a tab change.
	/// </summary>
	public int tabNo;

	public MailManager mailManager;

	/// <summary>
	/// This is the last scroll index Update acted on, so the text and buttons refresh only when the
	/// index changes.
	/// </summary>
	private int prevMyScrollNum;

	public GameObject POPUPObject;
	public GachaItemScript gachaItemScript;
	public Text commingSoonText;

	private void Awake()
	{
		// Tab numbers are offset by one from character indices: tab n shows characters[n + 1]. A
		// banner character found at index 3 selects tab 2. With no banner or no match, tab 0 is
		// used.
		int tabSelectNo = 0;
		if (NBPTMainSystem.bannerJumpCharaID != null && NBPTMainSystem.bannerJumpCharaID != string.Empty)
		{
			for(int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
			{
				if(NBPTMainSystem.bannerJumpCharaID == NBPTMainSystem.characterGet.characters[i].characterID)
				{
					tabSelectNo = i - 1;
					break;
				}
			}
		}

		//タブを押し下げる.
		tabManager.tabNo = tabSelectNo;
		tabNo = tabSelectNo;
	}


    // Use this for initialization
    void Start ()
	{
		//交換リストの作成.
		InitTradeItemList();

		// The banner IDs are cleared only after the first build, so the jump to a banner item
		// happens once. Later rebuilds from tab changes start at item 0.
		NBPTMainSystem.bannerJumpCharaID = null;
		NBPTMainSystem.bannerJumpID = null;


		//タブを移動する.
		tabScrollRect.horizontalNormalizedPosition = ((1f) / (tabManager.tabList.Count -1)) * tabManager.tabNo;
	}


	// Update is called once per frame
	void Update ()
	{
		// A tab change reported by the tab manager triggers a full rebuild of the list.
		if(tabNo != tabManager.tabNo)
		{
			tabNo = tabManager.tabNo;
			InitTradeItemList();
		}

		//スクロールの描画番号が変更されていたら...
		if (prevMyScrollNum != thumnailMyScroll.GetNum())
		{
			//描画番号を更新する.
			prevMyScrollNum = thumnailMyScroll.GetNum();
			Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
			//交換に必要なアイテム数を表示する.
			SetScoreText(prevMyScrollNum);
			//ボタンの表示を切り替える.
			ButtonUpdate();
		}
	}


	//交換アイテムリストの作成.
	private void InitTradeItemList()
	{
		// Input is blocked while the children are replaced and is turned back on at the end of
		// this method.
		NBPTMainSystem.eventSystemObj.SetActive(false);

		//リストを初期化.
		itemDataList.Clear();

		//スクロール内部の子要素を削除
		List<GameObject> allChild;
		allChild = GetAllChildren.GetAll(content);
		foreach (GameObject _child in allChild)
		{
			// Destroy takes effect at the end of the frame, so the old thumbnails still exist
			// while the new ones are added.
			Destroy(_child);
		}


		GameObject controlObj = null;

		controlObj = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
		controlObj.transform.SetParent(content.transform, false);
		controlObj.name = "header";
		controlObj.SetActive(true);



		// For chara_05 a locally built extra item is put first. Its limit and purchased count are
		// both 1, so ButtonUpdate shows the check button instead of the trade button for it.
		if(NBPTMainSystem.characterGet.characters[tabManager.tabNo + 1].characterID == "chara_05")
			{
				//独自にお得藍子セットを追加する.
				NBPTMainSystem.ShopItemData item = new NBPTMainSystem.ShopItemData();
				item.shopItemID = string.Empty;
				item.shopType = 0;
				item.shopItemName = string.Empty;
				item.shopItemDescription = string.Empty;
				item.imagePath = "trade001_main.png;story.png";
				item.enable = 1;
				item.paidPrice = 0;
				item.pointPrice = 0;
				item.targetPlatform = string.Empty;
				item.targetCountry = string.Empty;
				item.purchaseLimit = 1;
				item.purchasedCount = 1;
				item.characterIDs = new string[] { "chara_05" };
				item.isExtraItem = true;
				itemDataList.Add(item);

				controlObj = null;
				controlObj = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
				controlObj.transform.SetParent(content.transform, false);
				controlObj.SetActive(true);
				var tempScript = controlObj.GetComponent<ThumnailScript>();
				// The thumbnail uses the first ';'-separated part of imagePath without its
				// extension, so trade001_main.png;story.png gives trade001_main.
				tempScript.SetThumnailImage(Path.GetFileNameWithoutExtension(item.imagePath.Split(';')[0]));
			}

			for (int i = 0; i < NBPTMainSystem.shopItemGet.shopitems.Length; i++)
			{
				//要素がnullでないかチェック.キャラIDによる制限がかかっていないかチェック.
				var item = NBPTMainSystem.shopItemGet.shopitems[i];
				if (item != null && item.characterIDs != null)
				{
					// An item is added once for each matching entry in its characterIDs.
					for (int j = 0; j < item.characterIDs.Length; j++)
					{
						if (item.characterIDs[j] == NBPTMainSystem.characterGet.characters[tabManager.tabNo + 1].characterID)
						{
							itemDataList.Add(item);

							controlObj = null;
							controlObj = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
							controlObj.transform.SetParent(content.transform, false);
							controlObj.SetActive(true);
							var tempScript = controlObj.GetComponent<ThumnailScript>();
							tempScript.SetThumnailImage(Path.GetFileNameWithoutExtension(item.imagePath.Split(';')[0]));
						}
					}
				}
			}


		controlObj = null;

		controlObj = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
		controlObj.transform.SetParent(content.transform, false);
		controlObj.name = "footer";
		controlObj.SetActive(true);






		//遷移してきた直後だけ、配信ごとに最後に読んだお話を開くために作成.
		//バナージャンプ先のアイテムの数字を探す.

		int tempSetNo = 0;
		// This finds the first item whose shopItemID appears in the comma-separated bannerJumpID.
		// With IDs b,c and items a,b,c the result is 1. With no banner ID or no match, the result
		// is 0.
		for (int i = 0; i < itemDataList.Count; i++)
		{
			bool breakFlag = false;
			if (NBPTMainSystem.bannerJumpID == null)
			{
				break;
			}

			string[] bannerJumpIDList = NBPTMainSystem.bannerJumpID.Split(',');
			for (int j = 0; j < bannerJumpIDList.Length; j++)
			{
				if (itemDataList[i].shopItemID == bannerJumpIDList[j])
				{
					tempSetNo = i;
					breakFlag = true;
					break;
				}
			}
			if (breakFlag)
			{
				break;
			}
		}

		SetScoreText(tempSetNo);


        //アイテムデータがない場合に待機テキストを表示する.
        if (itemDataList.Count == 0)
        {
            commingSoonText.gameObject.SetActive(true);

			//お得セットは常に用意しているので、ここでは弾いておく.
			if (NBPTMainSystem.characterGet.characters[tabManager.tabNo + 1].characterID == "chara_05")
			{
				// For chara_05 the waiting message stays hidden.
				commingSoonText.gameObject.SetActive(false);
			}
			else
			{
				commingSoonText.text = "請等待配信開始";
			}
		}
		else
        {
            commingSoonText.gameObject.SetActive(false);
        }


		//リスト内部要素のサイズを適用させる.
		content.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();


		//ScrollRect位置の初期化.
		scrollRect.horizontalNormalizedPosition = 0f;


		//スクロールを有効化.
		thumnailMyScroll.SetMax(itemDataList.Count - 1);


		// The scroll moves a frame later, so ButtonUpdate is given the target index directly
		// instead of reading the scroll.
		StartCoroutine(DelaySetScroll(tempSetNo));

		//ボタンの表示を切り替える.
		ButtonUpdate(tempSetNo);


		NBPTMainSystem.eventSystemObj.SetActive(true);
	}


	/// <summary>
	/// This waits one frame before moving the scroll. It then stores the index so Update does not
	/// treat the move as a new selection.
	/// </summary>
	private IEnumerator DelaySetScroll(int no)
	{
		yield return null;

		//スクロールを初期場所へ設定.
		thumnailMyScroll.SetNum(no);
		prevMyScrollNum = no;
	}


	//交換に必要なアイテム数を表示.
	public void SetScoreText(int no)
	{
		// An empty list shows zero counts and clears the limit text. Otherwise no is used as a
		// list index and limitText is left unchanged.
		if(itemDataList.Count == 0)
        {
			needPointText.text = "0個";
			currentText.text = "0個";
			limitText.text = string.Empty;
		}
		else
        {
			// Both the item's pointPrice and the user's point must have values here, because
			// .Value is read on each.
			needPointText.text = itemDataList[no].pointPrice.Value.ToString() + "個";
			currentText.text = NBPTMainSystem.userStatus.point.Value.ToString() + "個";
		}
	}


	//ボタンの表示を切り替える.
	public void ButtonUpdate(int forceNo = -1)
	{
		// With no items, the trade button stays visible but disabled and the check button is
		// hidden.
		if(itemDataList.Count == 0)
        {
			//全ボタンを無効化.
			checkButton.gameObject.SetActive(false);
			tradeButton.gameObject.SetActive(true);
			tradeButton.interactable = false;
		}
		else
        {
			int thumnailNo = thumnailMyScroll.GetNum();
			// When forceNo is not -1, it replaces the scroll index; this is for builds where the
			// scroll has not yet moved to the target.
			if(forceNo != -1)
            {
				thumnailNo = forceNo;
            }

			//まずは決定ボタンを表示.
			checkButton.gameObject.SetActive(false);
			tradeButton.gameObject.SetActive(true);

			//交換上限で決定ボタンの有効無効を切り替える.
			if(
				itemDataList[thumnailNo].purchaseLimit != null && itemDataList[thumnailNo].purchasedCount != null &&
				itemDataList[thumnailNo].purchaseLimit <= itemDataList[thumnailNo].purchasedCount
			)
			{
				// Once the purchase limit is reached, the check button replaces the trade button;
				// a limit of 1 with 1 purchased shows check.
				checkButton.gameObject.SetActive(true);
				tradeButton.gameObject.SetActive(false);
				checkButton.interactable = true;
			}
			else
			{
				checkButton.gameObject.SetActive(false);
				tradeButton.gameObject.SetActive(true);
				tradeButton.interactable = true;
			}


			//ポイントが必要ポイント以上かどうかで、決定ボタンの有効無効を切り替える.
			if(
				itemDataList[thumnailNo].pointPrice != null && NBPTMainSystem.userStatus.point != null &&
				itemDataList[thumnailNo].pointPrice > NBPTMainSystem.userStatus.point
			)
			{
				// This runs after the limit check, so points alone decide whether trade is
				// interactable. A price of 30 with 20 points disables it. If either value is null,
				// trade is enabled.
				tradeButton.interactable = false;
			}
			else
			{
				tradeButton.interactable = true;
			}
		}
	}


	//アイテムを交換する.
	public void TradeItem()
	{
		StartCoroutine(TradeItemCoroutine());
	}


	private IEnumerator TradeItemCoroutine()
	{
		IEnumerator iEnumerator;
		WWWForm wWWForm = new WWWForm();

		// The trade goes ahead only after a yes answer, and the current scroll index picks the
		// item.
		yield return FileManager.myDialog.ShowDialogYESNO(itemDataList[thumnailMyScroll.GetNum()].shopItemName + " 要交易嗎？", "確認", MyDialog.POPSIZE.M, 36, 0.6f, 36);

		if (FileManager.myDialog.GetReturnYESNO())
		{
			NBPTMainSystem.eventSystemObj.SetActive(false);


			iEnumerator = null;
			wWWForm = new WWWForm();

			//パラメータ.
			wWWForm = new WWWForm();
			wWWForm.AddField("shopItemID", itemDataList[thumnailMyScroll.GetNum()].shopItemID);
			wWWForm.AddField("purchaseType", "point");
			wWWForm.AddField("amount", 1);
			wWWForm.AddField("lang", Config.GetLanguage().Split('_')[1]);

			// The item is bought with points, one at a time. The finished request's Current value
			// is read as a success flag.
			iEnumerator = MyWebRequest.Post(	"shopitem/buy",
													MyWebRequest.ErrorDialogType.YESNO,
													wWWForm,
													true);

			yield return StartCoroutine(iEnumerator);

			if (!(bool)iEnumerator.Current)
			{
				NBPTMainSystem.eventSystemObj.SetActive(true);
			}
			else
			{
				// After a successful buy, shop data is fetched again before the local count
				// changes and the popup opens.
				iEnumerator = MyWebRequest.Post(	"shopitem/get",
														MyWebRequest.ErrorDialogType.OK_RETRY);

				yield return StartCoroutine(iEnumerator);

				if (!(bool)iEnumerator.Current)
				{
					NBPTMainSystem.eventSystemObj.SetActive(true);
				}
				else
				{
					NBPTMainSystem.ShopItemData itemData = itemDataList[thumnailMyScroll.GetNum()];

					// The count is also raised locally so ButtonUpdate below sees it. A limit of 1
					// going from 0 to 1 switches to the check button.
					itemData.purchasedCount = itemData.purchasedCount + 1;



					// The popup button is wired to the first bundled item that has a sideStoryID.
					// When the items scanned have none, the button is hidden; an empty items array
					// leaves it as it was.
					for (int i = 0; i < itemData.items.Length; i++)
					{
						if (itemData.items[i].sideStoryID != null)
						{

							gachaItemScript.button.onClick.RemoveAllListeners();
							gachaItemScript.button.onClick.AddListener(() => { StartCoroutine(SideStoryScenarioStart(itemData.items[i].sideStoryID)); });


							gachaItemScript.button.gameObject.SetActive(true);
							break;
						}
						else
						{
							gachaItemScript.button.gameObject.SetActive(false);
						}
					}

					// The popup image is the second ';'-separated part of imagePath, so this
					// item's imagePath needs at least two parts.
					gachaItemScript.SetItemImage(Path.GetFileNameWithoutExtension(itemData.imagePath.Split(';')[1]));
					gachaItemScript.SetTitleText(itemData.shopItemName);
					gachaItemScript.SetSubText(itemData.shopItemDescription);
					POPUPObject.SetActive(true);

					//交換に必要なアイテム数を表示する.
					SetScoreText(thumnailMyScroll.GetNum());
					//ボタンの表示を切り替える.
					ButtonUpdate();


					NBPTMainSystem.eventSystemObj.SetActive(true);
				}
			}
		}
	}

	//シナリオアルバムに遷移する.
	public void GoScenarioAlbum()
	{
		//先に案内を見ていない場合はお誘いを表示する.
		if (itemDataList[thumnailMyScroll.GetNum()].isExtraItem)
		{
			// For the extra item, the first present whose first item is trade_004 decides. If its
			// status is 0, the album opens; otherwise the mail list is shown and the album does
			// not open. Presents without items are skipped, and with no matching present the album
			// opens.
			for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++)
			{
				//もらったギフトその物にItemが存在しなかったら無視.
				if (NBPTMainSystem.presentGet.presents[i].items == null || NBPTMainSystem.presentGet.presents[i].items.Length < 1)
				{
					continue;
				}

				//ギフトのID取得.
				if (NBPTMainSystem.presentGet.presents[i].items[0].itemMID == "trade_004")
				{
					//内容が既読ならば以降の処理は無視.
					if (NBPTMainSystem.presentGet.presents[i].status == 0 && NBPTMainSystem.presentGet.presents[i].status != null)
					{
						break;
					}

					//ギフトを開かせるためにメールを表示する.
					mailManager.ShowMail();
					
					return;
				}
			}
		}


		// The album is told to return to tab 3 and to this screen's character tab.
		ScenarioAlbunManager.retTab1No = 3;
		ScenarioAlbunManager.retTab2No = tabManager.tabNo;
		changeSceneAsync.LoadSceneAsync("ScenarioAlbum");
	}


	private IEnumerator SideStoryScenarioStart(string sideStoryID)
	{
		IEnumerator iEnumerator;
		WWWForm wWWForm = new WWWForm();

		// Input stays blocked after a successful start because the scene changes; only a failed
		// start turns it back on.
		NBPTMainSystem.eventSystemObj.SetActive(false);


		iEnumerator = null;
		wWWForm = new WWWForm();

		//パラメータ.
		wWWForm = new WWWForm();
		wWWForm.AddField("sideStoryID", sideStoryID);
		wWWForm.AddField("lang", Config.GetLanguage().Split('_')[1]);

		iEnumerator = MyWebRequest.Post(	"user/sidestory/start",
												MyWebRequest.ErrorDialogType.YESNO,
												wWWForm,
												true);

		yield return StartCoroutine(iEnumerator);

		if (!(bool)iEnumerator.Current)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
		}
		else
		{
			// These values are set before Main loads, and ADVManager.returnScene names
			// ScenarioAlbum as the scene to continue into.
			NBPTMainSystem.isSideStoryPlay = true;
			//シナリオアルバムの続きから開始.
			ScenarioAlbunManager.retTab1No = 3;
			ScenarioAlbunManager.retTab2No = tabManager.tabNo;

			//コンティニュー時のシーン名.
			ADVManager.returnScene = "ScenarioAlbum";

			changeSceneAsync.LoadSceneAsync("Main");
		}
	}
}
