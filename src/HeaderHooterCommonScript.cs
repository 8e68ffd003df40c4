/*
 * Decides whether the shared header or footer shows for a scene, from the scene name, a
 * first-startup preference and ADVManager.advReturn.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeaderHooterCommonScript : MonoBehaviour
{
	public enum Type
	{
		Header,
		Footer,
	}

	/// <summary>
	/// Listed scenes hide the bar; the header list also hides it on the Event scenes, which keep
	/// the footer. Other scenes show it unless advReturn is true.
	/// </summary>
	public static bool CheckHeaderFooter (Scene scene, Type type)
	{
		switch (type)
		{
			case Type.Header:
				switch (scene.name)
				{
					case "Main":
					case "Stopover":
					case "Top":
					case "Loading":
					case "DownloadAssets":
					case "PrivacyPolicy":
					case "LoginBonus":
					case "HowToPlay":
					case "ScriptWorkTitle":
					case "PrologueEnd":
					case "EventEndMission":
					case "EventRoute":
					case "EventMain":
					case "EventMission":
					case "EventData":
					case "EventEndingAfter":
					case "BirthDayRegist":
						return false;
					
					case "LanguageSelect":
						// A stored 0, or a missing key that falls back to the default 0, hides the
						// bar; otherwise the advReturn rule applies.
						if (PlayerPrefs.GetInt ("nbpt_first_startup", 0) == 0)
						{
							return false;
						}
						else
						{
							if (ADVManager.advReturn == true)
							{
								return false;
							}
							else
							{
								return true;
							}
						}

					default:
						if (ADVManager.advReturn == true)
						{
							return false;
						}
						else
						{
							return true;
						}
				}
			
			case Type.Footer:
				switch (scene.name)
				{
					case "Main":
					case "Stopover":
					case "Top":
					case "Loading":
					case "DownloadAssets":
					case "PrivacyPolicy":
					case "LoginBonus":
					case "HowToPlay":
					case "ScriptWorkTitle":
					case "PrologueEnd":
					case "BirthDayRegist":
						return false;
					
					case "LanguageSelect":
						if (PlayerPrefs.GetInt ("nbpt_first_startup", 0) == 0)
						{
							return false;
						}
						else
						{
							if (ADVManager.advReturn == true)
							{
								return false;
							}
							else
							{
								return true;
							}
						}
					
					
					default:
						if (ADVManager.advReturn == true)
						{
							return false;
						}
						else
						{
							return true;
						}
				}
		}

		// Reached only when type holds a value outside both named members, as a cast integer can;
		// such a value hides the bar.
		return false;
	}
}
