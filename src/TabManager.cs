/*
 * Switches between tabs by toggling each tab's ON/OFF objects and its matching background. It then
 * tells any assigned CG, gacha or event manager which tab is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TabManager : MonoBehaviour {

	[Serializable]
	public class Tab {
		public GameObject root;
		public GameObject ON;
		public GameObject OFF;
		public GameObject Icon;
	}

	public int tabNo = 0;
	public int prevNo = -1;
	public CGmode_NBPT cgmode;
	public GachaManager gachaManager;
	public EventManager eventManager;
	public List<Tab> tabList = new List<Tab>();
	public List<GameObject> bgList = new List<GameObject>();

	private void Awake() {
		ChangeTab(tabNo);
	}
	
	void Start () {

	}
	
	void Update () {
	
	}

	public void ChangeTab(int no) {
		// prevNo starts at -1, so the first call always applies, while selecting the current tab
		// again does nothing.
		if(prevNo != no)
		{
			tabNo = no;
			prevNo = no;
			
			for (int i = 0; i < tabList.Count; i++)
			{
				if(i == tabNo)
				{
					tabList[i].ON.SetActive(true);
					tabList[i].OFF.SetActive(false);
				}
				else
				{
					tabList[i].ON.SetActive(false);
					tabList[i].OFF.SetActive(true);
				}
			}
			if (bgList.Count > 0)
			{
				for (int i = 0; i < bgList.Count; i++)
				{
					if(i == tabNo)
					{
						bgList[i].SetActive(true);
					}
					else
					{
						bgList[i].SetActive(false);
					}
				}
			}
			if(cgmode != null)
			{
				cgmode.SetStillLine(tabNo);
			}
			
			if(gachaManager != null)
			{
				// These managers take 1-based numbers: tab 0 requests list 1.
				gachaManager.SetGachaList(tabNo + 1);
			}
			
			if(eventManager != null)
			{
				eventManager.SetEventList(tabNo + 1);
			}
		}
	}
	
	public void AddNumChangeTab(int add) 
	{
		int adNo = tabNo + add;

		// The index wraps once around the ends: with three tabs, 0 - 1 becomes 2 and 2 + 1 becomes
		// 0.
		if (adNo < 0) 
		{
			adNo = tabList.Count - 1;
		}
		if (adNo >= tabList.Count) 
		{
			adNo = 0;
		}
		
		ChangeTab(adNo);
	}
}
