/*
 * Fills a profile panel with the user's name, ID and birthday, then writes one story and trust
 * text per character. Each character text first gets a default with an empty story and a trust of
 * 0. Each story-status entry is then matched against the user's per-character records. Wherever a
 * record's character and story match, SetText overwrites that character's text with the record's
 * values.
 */
using UnityEngine;
using UnityEngine.UI;


public class MyDataManager : MonoBehaviour {

	public Text userNameText;
	public Text idText;
	public Text birthDayText;
	public Text[] charaTexts;

	void Awake () {

		userNameText.text = NBPTMainSystem.userStatus.lastName + " " + NBPTMainSystem.userStatus.firstName;
		idText.text = NBPTMainSystem.userStatus.userID.Value.ToString();
		if(NBPTMainSystem.userStatus.birthday != null){
			birthDayText.text = NBPTMainSystem.userStatus.birthday;
		}else{
			// Fixed text shown when no birthday is set.
			birthDayText.text = "未登錄";
		}

		for (int i = 0; i < charaTexts.Length; i++)
		{
			string str = string.Empty;

			// Default shown for any character that has no matching record.
			str += "劇情　　　："; ;
			str += "\n信賴度：0";

			charaTexts[i].text = str;
		}


		for (int j = 0; j < NBPTMainSystem.storyStatus.scenarioData.Length; j++)
		{
			NBPTMainSystem.StoryStatusScenarioData storyStatusScenarioData = NBPTMainSystem.storyStatus.scenarioData[j];
			NBPTMainSystem.MyData _mydata = null;

			for (int i = 0; i < NBPTMainSystem.mydata.Length; i++)
			{
				// Logs every record while the matching runs.
				Debug.Log("NBPTMainSystem.mydata[j].charaID : " + NBPTMainSystem.mydata[i].charaID);
				for (int k = 0; k < NBPTMainSystem.characterGet.characters.Length; k++)
				{
					if (NBPTMainSystem.mydata[i].charaID == NBPTMainSystem.characterGet.characters[k].characterID)
					{
						_mydata = NBPTMainSystem.mydata[i];
						if (storyStatusScenarioData.storyID == _mydata.storyID)
						{
							// Texts are indexed one below the character's position in the
							// character list, so charaTexts[0] belongs to characters[1].
							SetText(charaTexts[k - 1], storyStatusScenarioData, _mydata);
							// Stops scanning characters for this record once it has written a
							// text.
							break;
						}
					}
				}
			}

		}
	}

	private void SetText(Text targetText,NBPTMainSystem.StoryStatusScenarioData scenarioData,NBPTMainSystem.MyData mydata){

		string str = string.Empty;
		int cnt = 0;
		int cntMax = 0;
		for (int k = 0; k < scenarioData.stages.Length; k++)
		{
			for (int l = 0; l < scenarioData.stages[k].scenarios.Length; l++)
			{
				if (scenarioData.stages[k].scenarios[l].read)
				{
					cnt++;
				}
				cntMax++;
			}
		}
		float per = cnt / (float)cntMax * 100f;
		// The text uses the record's scenario and affection fields directly.
		str += "劇情　　　：" + mydata.scenario;
		str += "\n信賴度：" + mydata.affection;
		targetText.text = str;
		}

	void Start () {
	
	}
	
	void Update () {
	
	}
}
