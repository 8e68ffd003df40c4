/*
 * Sends a gacha draw request through the shared request controller and shows the drawn card ids in
 * a UI text, colored by id range. DoGacha starts the request and raises isProcessing. While that
 * flag is up, Update polls each frame and reads the reply only after the controller reports it is
 * no longer connecting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text;

using UnityEngine.SceneManagement;

public class GachapageController : MonoBehaviour
{
	[System.Serializable]
	public class GachaData
	{
		public int chara_card_id;
	}

	[System.Serializable]
	public class GachaResult
	{
		[SerializeField] public GachaData[] output;
	}

	public class SendData
	{
		public int gacha_id;
		public int times;
	}

	/// <summary>
	/// Guards against overlapping draws: set by DoGacha and lowered once Update has rendered a
	/// reply.
	/// </summary>
	private bool isProcessing;

	public Text textGachaResult;

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (!isProcessing) return;

		// When the finished request left no parsed reply, getRecievedJson loads the Error scene,
		// so a failed draw leaves this page.
		if (!WebTest.jrc.isConnecting() && WebTest.jrc.getRecievedJson() != null)
		{
			string text = WebTest.jrc.getRecievedJson();
			isProcessing = false;
			Debug.Log("text : " + text);
			GachaResult jsonResult;

			jsonResult = JsonUtility.FromJson<GachaResult>(text);
			textGachaResult.text = string.Empty;

			//キャラカード番号から文字列を作る
			StringBuilder listText = new StringBuilder();
			foreach(var gachaData in jsonResult.output)
			{
				Debug.Log("card : " + gachaData.chara_card_id);
				//ノーマルの時
				if (gachaData.chara_card_id < 2000)
				{
					listText.Append(gachaData.chara_card_id.ToString() + " ");
				}
				//スーパールーキーの時
				else if (gachaData.chara_card_id < 3000)
				{
					listText.Append("<color=yellow>" + gachaData.chara_card_id.ToString() + "</color> ");
				}
				//SSRの時
				else
				{
					listText.Append("<color=red>" + gachaData.chara_card_id.ToString() + "</color> ");
				}
			}

			textGachaResult.text = listText.ToString();

			isProcessing = false;
		}
	}

	public void DoGacha(int times)
	{
		Debug.Log("Do Gacha");
		if (isProcessing) return;

		isProcessing = true;

		SendData sendData = new SendData();
		sendData.gacha_id = 1;
		sendData.times = times;

		string jsonString = JsonUtility.ToJson(sendData) ?? string.Empty;

		WebTest.jrc.StartConnection("Gacha", jsonString);
	}
}
