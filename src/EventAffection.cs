/*
 * Shows the story points the current event scenario requires next to the player's current points,
 * and offers either a clear button or a gem replenish button. Each frame, Update re-reads the
 * next-scenario list from NBPTMainSystem and searches it for nextScenarioID, so the display
 * follows changes made elsewhere. If no entry matches, the required text and the buttons keep
 * their previous state.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class EventAffection : MonoBehaviour
{
	public Text requiredValueText;
	public Text currentValueText;
	public Image banner;
	public Button replenishWithGemsButton;
	public Button clearButton;
	public GameObject PurchaseGemsCanvas;
	public GameObject ReplenishCanvas;
	public GameObject IncreasedEventAffection;
	public ChangeSceneAsync changeSceneAsync;

	private void Start() {
		InitBanner();
		TextUpdate();
		ButtonUpdate();
	}
	
	private void Update()
	{
		TextUpdate();
		ButtonUpdate();
	}

	private void InitBanner() {
		banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
	}

	
	//　好感度の数値で補充OR解放ボタンの切り替え
	public void ButtonUpdate()
	{
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
		for (var i = 0; i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
			{
				// Clear appears only when a requirement exists and is met, for example 100
				// required with 120 held. A null requirement, or 80 held, shows the replenish
				// button.
				if (nextScenarios[i].route1RequiredStoryPoint != null && nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.GetEventCurrentStoryPoint())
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
		for (var i = 0; i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
			{
				// A null required point shows as empty text.
				requiredValueText.text = nextScenarios[i].route1RequiredStoryPoint.ToString();
				break;
			}
		}

		currentValueText.text = NBPTMainSystem.GetEventCurrentStoryPoint().ToString();
	}

	public void ReplenishOrPurchase()
	{
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
		for (var i = 0; i < nextScenarios.Length; i++)
		{
			if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
			{
				// Passes the requirement to the replenish screen as its limit; with a null
				// requirement the previous limit is left unchanged.
				if (nextScenarios[i].route1RequiredStoryPoint != null)
					ReplenishManager.limitEventAffection = nextScenarios[i].route1RequiredStoryPoint.Value;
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
			// This branch is also reached when the coin count is null; only a known balance of
			// zero or less opens the purchase screen.
			ReplenishManager.type = ReplenishManager.Type.EventAffrction;
			ReplenishCanvas.SetActive(true);

		}
	}

	public void NextStory()
	{
		NBPTMainSystem.isEventStoryPlay = true;
		changeSceneAsync.LoadSceneAsync("Main");
		ADVManager.returnScene = "EventMain";
	}
}
