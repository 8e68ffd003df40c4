/*
 * Shows the mission points needed for the next event scenario beside the player's current points,
 * and swaps between an unlock button and a gem-refill button. Texts and buttons are recomputed
 * every frame from shared NBPTMainSystem state, so a refill finished elsewhere appears without any
 * callback. ReplenishEnd only raises a flag, which Update consumes to close the refill panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// EventMission / EventEndMission 画面。次のシナリオに必要なミッションポイントと今のポイントを出し、
/// 足りていれば解放、足りなければジェムでの補充を出す（EventAffection のミッションポイント版）。
/// </summary>
public class EventMission : MonoBehaviour
{
	public Text requiredValueText;
	public Text currentValueText;
	public Image banner;
	public Button replenishWithGemsButton;
	public Button clearButton;
	public GameObject PurchaseGemsCanvas;
	public GameObject ReplenishCanvas;
	public ChangeSceneAsync changeSceneAsync;

	private bool isReplenishEnd = false;

	private void Start() {
		InitBanner();
		TextUpdate();
		ButtonUpdate();
	}
	
	private void Update()
	{
		// ReplenishEnd only raises a flag; the refill panel is closed here on the next frame, after
		// the refill coroutine that called it has finished.
		if (isReplenishEnd)
		{
			ReplenishCanvas.SetActive(false);
			isReplenishEnd = false;
		}

		TextUpdate();
		ButtonUpdate();
	}

	private void InitBanner() {
		banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
	}

	//　ミッションポイントの数値で補充OR解放ボタンの切り替え
	public void ButtonUpdate()
	{
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
		for (var i = 0; nextScenarios != null && i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
			{
				// Unlocking needs a known requirement at or below the current points: with 30
				// required and 45 held, the clear button shows. A null requirement always offers
				// the refill. If no next scenario matches nextScenarioID, both buttons keep their
				// previous state.
				if (nextScenarios[i].route1RequiredMissionPoint != null && nextScenarios[i].route1RequiredMissionPoint <= NBPTMainSystem.GetEventCurrentMissionPoint())
				{
					replenishWithGemsButton.gameObject.SetActive(false);
					clearButton.gameObject.SetActive(true);
				}
				else
				{
					replenishWithGemsButton.gameObject.SetActive(true);
					clearButton.gameObject.SetActive(false);
				}

				break;
			}
		}
	}
	
	public void TextUpdate()
	{
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
		for (var i = 0; nextScenarios != null && i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
			{
				requiredValueText.text = nextScenarios[i].route1RequiredMissionPoint.ToString();
				break;
			}
		}

		currentValueText.text = NBPTMainSystem.GetEventCurrentMissionPoint().ToString();
	}

	public void ReplenishOrPurchase()
	{
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
		for (var i = 0; nextScenarios != null && i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID && nextScenarios[i].route1RequiredMissionPoint != null)
			{
				// Hands the requirement to the refill screen before it opens. When no scenario
				// matches or its requirement is null, the previously stored limit stays.
				ReplenishManager.limitEventMission = nextScenarios[i].route1RequiredMissionPoint.Value;
				break;
			}
		}
		
		//　ジュエルが無い場合
		if (NBPTMainSystem.userStatus.coin != null && NBPTMainSystem.userStatus.coin <= 0)
		{
			//ジュエル購入画面へ
			PurchaseGemsCanvas.SetActive(true);
		}
		else
		{
			// A null coin count also lands here, so only a known balance of zero or less sends the
			// player to the gem purchase screen.
			ReplenishManager.type = ReplenishManager.Type.EventMission;
			ReplenishCanvas.SetActive(true);
		}
	}

	/// <summary>
	/// 補充が終わったとき ReplenishManager から呼ばれる。補充画面は次のフレームで閉じる。
	/// </summary>
	public void ReplenishEnd()
	{
		isReplenishEnd = true;
	}

	public void NextStory()
	{
		// The event-story flag is set before the scene load is started.
		NBPTMainSystem.isEventStoryPlay = true;
		changeSceneAsync.LoadSceneAsync("Main");
		ADVManager.returnScene = "EventMain";
	}
}
