/*
 * Shows up to three queued popups in order when the page starts, each driven by a static
 * NBPTMainSystem flag that is cleared before showing so it appears once. The ending greeting and
 * the tips dialog are each awaited before the next check. The heart notice builds its text from
 * insentiveAvailableChecks and passes it through StressCheckRecoveryText's static fields, which
 * that popup copies into its Text fields in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPageManager : MonoBehaviour
{
	public GameObject StressCheckRecoveryPOP;

	// Use this for initialization
	private void Start()
	{
		StartCoroutine(POPUPCheckCoroutine());
	}

	// Update is called once per frame
	private void Update()
	{

	}

	IEnumerator POPUPCheckCoroutine()
	{
		if (NBPTMainSystem.isEndPOPShow)
		{
			NBPTMainSystem.isEndPOPShow = false;
			yield return FileManager.myDialog.ShowDialogCLOSE(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theStoryGreetedTheEnding), string.Empty, MyDialog.POPSIZE.M);
		}

		if (NBPTMainSystem.isShowMentalTips)
		{
			NBPTMainSystem.isShowMentalTips = false;
			yield return FileManager.myDialog.ShowDialogCLOSE(NBPTMainSystem.scenarioFinish.tips.content, string.Empty, MyDialog.POPSIZE.LL);
		}

		if (NBPTMainSystem.isShowInsentiveAvailable)
		{
			NBPTMainSystem.isShowInsentiveAvailable = false;

			string text_str = "進行下一次壓力檢測，就能獲得愛心\n";

			// Each code A, B, C or "all" adds a description line, and every code then adds a line
			// with the code itself; ["A"] gives the header, the A line, then "種類A".
			for (int i = 0; i < NBPTMainSystem.scenarioFinish.insentiveAvailableChecks.Length; i++)
			{
				if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks[i] == "A")
				{
					text_str += "\nA：檢測壓力成因";
				}
				else if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks[i] == "B")
				{
					text_str += "\nB：檢測壓力反應";
				}
				else if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks[i] == "C")
				{
					text_str += "\nC：檢測周圍的支持度狀況";
				}
				else if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks[i] == "all")
				{
					text_str += "\n全部選中";
				}
				text_str += "\n種類" + NBPTMainSystem.scenarioFinish.insentiveAvailableChecks[i];
			}

			// These must be set before SetActive, because the popup reads them in OnEnable.
			StressCheckRecoveryText.title = "獲得愛心";
			StressCheckRecoveryText.main = text_str;

			StressCheckRecoveryPOP.SetActive(true);
		}
	}
}
