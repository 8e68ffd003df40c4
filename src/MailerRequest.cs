/*
 * Builds a support email whose subject and body follow the language from Config, adds user id,
 * device, OS, version and system language, and passes it to the platform as a mailto URL. The
 * static OpenMailer serves both the instance wrapper and ApplicationManager's clock-error flow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MailerRequest : MonoBehaviour
{
	const string MAIL_ADRESS = "support@mail.example";
	const string NEW_LINE_STRING = "\n";

	/// <summary>
	/// Instance wrapper for callers that need a method on a component.
	/// </summary>
	public void OpenMailerFunc ()
	{
		OpenMailer ();
	}

	public static void OpenMailer ()
	{
		string mailTitle = string.Empty;
		// Any code other than _en, _fr or _de falls back to the Japanese text.
		switch (Config.GetLanguage ()) {
		case "_en":
			mailTitle = SystemTextManager.systemTextJson.etc.mailerRequestTitle.en.text;
			break;
		case "_fr":
			mailTitle = SystemTextManager.systemTextJson.etc.mailerRequestTitle.fr.text;
			break;
		case "_de":
			mailTitle = SystemTextManager.systemTextJson.etc.mailerRequestTitle.de.text;
			break;
		default:
			mailTitle = SystemTextManager.systemTextJson.etc.mailerRequestTitle.ja.text;
			break;
		}


		//装置名
		string device = string.Empty;
		device = SystemInfo.deviceModel;

		//本文作成
		string bodyStr = string.Empty;

		switch (Config.GetLanguage ()) {
		case "_en":
			bodyStr += "\n\n" + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.en.text + "\n";
			bodyStr += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.en.text + "\n";
			break;
		case "_fr":
			bodyStr += "\n\n" + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.fr.text + "\n";
			bodyStr += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.fr.text + "\n";
			break;
		case "_de":
			bodyStr += "\n\n" + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.de.text + "\n";
			bodyStr += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.de.text + "\n";
			break;
		default:
			bodyStr += "\n\n" + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.ja.text + "\n";
			bodyStr += "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.ja.text + "\n";
			break;
		}

		// -1 is returned when the key is missing and is written as an empty UserID field.
		int userId = PlayerPrefs.GetInt ("nbpt_user_id", -1);
		if (userId == -1)
			bodyStr += "UserID   : \n";
		else
			bodyStr += "UserID   : " + userId + "\n";

		bodyStr += "Device   : " + device + "\n";
		bodyStr += "OS       : " + SystemInfo.operatingSystem + "\n";
		bodyStr += "Ver      : " + "1.0.8" + "\n";        //バージョン出力
		bodyStr += "Language : " + Application.systemLanguage.ToString () + "\n";
		// Escaping turns spaces, colons and newlines into percent sequences, a newline becoming
		// %0A, so the text fits in the mailto query.
		bodyStr = Uri.EscapeDataString (bodyStr);
		mailTitle = Uri.EscapeDataString (mailTitle);

		Application.OpenURL ("mailto:" + MAIL_ADRESS + "?subject=" + mailTitle + "&body=" + bodyStr);
	}
}
