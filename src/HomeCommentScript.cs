/*
 * Shows a character picture, a random comment and its voice line on the home screen. It starts
 * from the selected character and steps through the character list until it finds one that has
 * voice entries. InitVoiceDataList filters the voice table by the current character's ID and picks
 * one random entry, which drives the text, the image and the audio. CharacterChange steps in
 * either direction, wraps at both ends of the list, and gives up after 31 characters with no
 * voices.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeCommentScript : MonoBehaviour
{
	private AudioManager audioManager;

	public Image characterImage;
	public Text commentText;

	private int characterNo;
	/// <summary>
	/// Index into voiceDataList shared by the image, the text and the voice, so all three show the
	/// same entry.
	/// </summary>
	private int random;

	List<NBPTMainSystem.HomeVoiceData> voiceDataList = new List<NBPTMainSystem.HomeVoiceData>();

	void Start()
	{
		audioManager = AudioManager.Instance;

		characterNo = NBPTMainSystem.selectCharaNumber;

		InitVoiceDataList();

        int safe = 0;

        // If the selected character has no voices, the search restarts at index 0 and moves
        // forward.
        if (voiceDataList.Count == 0)
        {
            characterNo = 0;
        }

        while (true)
		{
			if (characterNo < 0)
			{
				characterNo = NBPTMainSystem.characterGet.characters.Length - 1;

			}
			else if (characterNo >= NBPTMainSystem.characterGet.characters.Length)
			{
				characterNo = 0;
			}

			InitVoiceDataList();

			if(voiceDataList.Count != 0)
			{
				break;
			}

			characterNo++;
			safe++;

			// Stops after 31 misses, so a voice table with no matching character cannot loop
			// forever.
			if(safe > 30)
			{
				break;
			}
		}
	}
	
	void Update()
	{
	
	}

	void InitVoiceDataList()
	{
		voiceDataList.Clear();

		// Cleared first, so a character with no voices shows no text left over from the previous
		// one.
		commentText.text = string.Empty;

		for (int i = 0; i < NBPTMainSystem.homeVoiceGet.voices.Length; i++)
		{
			NBPTMainSystem.HomeVoiceData voiceData = NBPTMainSystem.homeVoiceGet.voices[i];

			if (voiceData.charaID == NBPTMainSystem.characterGet.characters[characterNo].characterID)
			{
				voiceDataList.Add(voiceData);
			}
		}

		if (voiceDataList.Count == 0)
		{
			return;
		}

		// Random.Range with int arguments excludes the upper bound, so the result is always a
		// valid index.
		random = Random.Range(0, voiceDataList.Count);

		CharacterImageSet();

		commentText.text = voiceDataList[random].comment;

		PlayVoice();
	}

	public void CharacterChange(int add)
	{
		int safe = 0;

		while (true)
		{
			// Stepping by add, for example -1 from index 0, wraps to the last character.
			characterNo += add;
			if (characterNo < 0)
			{
				characterNo = NBPTMainSystem.characterGet.characters.Length - 1;

			}
			else if (characterNo >= NBPTMainSystem.characterGet.characters.Length)
			{
				characterNo = 0;
			}

			InitVoiceDataList();

			if (voiceDataList.Count != 0)
			{
				break;
			}

			safe++;

			if (safe > 30)
			{
				break;
			}
		}
	}

	public void CharacterImageSet()
	{
		characterImage.sprite = MyAssetBundleManager.GetAssetBundleUI(Path.GetFileNameWithoutExtension(voiceDataList[random].commentImage));
		// A missing sprite hides the Image instead of drawing it with no sprite.
		if (characterImage.sprite == null)
		{
			characterImage.enabled = false;
		}
		else
		{            
			characterImage.SetNativeSize();
			characterImage.enabled = true;
		}
	}

	public void PlayVoice()
	{
		if (voiceDataList.Count == 0)
		{
			return;
		}

		StartCoroutine(audioManager.PlayVoice(Path.GetFileNameWithoutExtension(voiceDataList[random].voiceFile)));
	}
}
