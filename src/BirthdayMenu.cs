/*
 * Drives a birthday entry screen with three dropdowns (year, month, day), each keeping a
 * placeholder entry at index 0. Start fills the year and month lists and shows an intro dialog.
 * Update enables the decide button only once all three have a non-placeholder choice.
 * DropDownDayUpdate rebuilds the day list for the chosen year and month. Regist posts the date as
 * "yyyy-MM-dd", refetches the user status, and then moves on through the Stopover scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class BirthdayMenu : MonoBehaviour {
    private Dropdown dropDownYear;
    private Dropdown dropDownMonth;
    private Dropdown dropDownDay;

    /// <summary>
    /// Parallel to the dropdown options: index i of each list holds the number shown at option i,
    /// so a dropdown's value can be used directly as the index.
    /// </summary>
    private List<int> yearList = new List<int>();
    private List<int> monthList = new List<int>();
    private List<int> dayList = new List<int>();

    public Button DecideButton;

    // Use this for initialization
    void Start()
    {
        // ドロップダウンリストのオブジェクトを取得
        dropDownYear = GameObject.Find("DropdownYear").GetComponent<Dropdown>();
        // GameObject.Find matches by exact name, so renaming these scene objects leaves the fields
        // unassigned.
        dropDownMonth = GameObject.Find("DropdownMonth").GetComponent<Dropdown>();
        dropDownDay = GameObject.Find("DropdownDay").GetComponent<Dropdown>();

        DropDownInit();

        string body = "請在接下來的畫面中登錄生日。";
        body += "\n在生日當天打開游戲，就能聽到游戲里的人為你慶賀生日的語音。";
        body += "\n生日一旦確定，就無法變更，請一定要註意。";
        StartCoroutine(FileManager.myDialog.ShowDialogCLOSE( body, string.Empty, MyDialog.POPSIZE.SS));
    }

    void Update()
    {
        // Index 0 is the placeholder in every dropdown, so value 0 means nothing has been chosen
        // yet.
        if(dropDownYear.value == 0 || dropDownMonth.value == 0 || dropDownDay.value == 0)
        {
            DecideButton.interactable = false;
        }
        else
        {
            DecideButton.interactable = true;
        }
    }

    public void DropDownInit()
    {
        if (dropDownYear)
        {
            dropDownYear.ClearOptions();
            List<string> items = new List<string>();
            int endYear = DateTimeOffset.Now.Year;
            // The loop stops before the current year. If the current year is 2025, the options run
            // from 1919 to 2024. Entry 1919 is shown as the bare placeholder, so the first
            // selectable year is 1920.
            for (int i = 1919; i < endYear; i++)
            {
                if (i == 1919)
                {
                    items.Add("年");
                }
                else
                {
                    items.Add(i.ToString() + "年");
                }
                yearList.Add(i);
            }
            dropDownYear.AddOptions(items);
            dropDownYear.value = 0;
        }
        if (dropDownMonth)
        {
            dropDownMonth.ClearOptions();
            List<string> items = new List<string>();
            // Adds 13 entries: the placeholder at 0 and then months 1 to 12, so the option index
            // equals the month number.
            for (int i = 0; i <= 12; i++)
            {
                if (i == 0)
                {
                    items.Add("月");
                }
                else
                {
                    items.Add(i.ToString() + "月");
                }
                monthList.Add(i);
            }
            dropDownMonth.AddOptions(items);
            dropDownMonth.value = 0;
        }
        if (dropDownDay)
        {
            dropDownDay.ClearOptions();
            List<string> items = new List<string>();
            // The day list starts with only its placeholder until a year and a month are both
            // chosen.
            items.Add("日");
            dropDownDay.AddOptions(items);
            dropDownDay.value = 0;
        }
    }

    public void DropDownDayUpdate()
    {
        // If either the year or the month goes back to the placeholder, the day list shrinks to
        // its placeholder, so a stale day can't stay selected.
        if (dropDownYear.value == 0 || dropDownMonth.value == 0)
        {
            dropDownDay.ClearOptions();
            List<string> items = new List<string>();
            items.Add("日");
            dropDownDay.AddOptions(items);
            dropDownDay.value = 0;
        }
        else if (dropDownDay)
        {
            dropDownDay.ClearOptions();
            List<string> items = new List<string>();

            int year = yearList[dropDownYear.value];
            int month = monthList[dropDownMonth.value];

            int endDay = 31;
            // The case 0 branch can't be reached here, because month 0 is filtered out above.
            switch (month)
            {
                case 0:
                    endDay = 0;
                    break;
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    endDay = 31;
                    break;
                case 2:
                    endDay = 28; // 閏年も考慮する必要がある
                    Debug.Log( "year % 4 = " + year % 4);
                    Debug.Log("year % 100 = " + year % 100);
                    Debug.Log("year % 400 = " + year % 400);
                    // Gregorian rule: 2024 gives 29 (divisible by 4, not by 100), 2000 gives 29
                    // through the divisible-by-400 check, and 2023 stays at 28.
                    if (year % 4 == 0) {
                        if (year % 100 == 0) {
                            endDay = 28;
                        } else {
                            endDay = 29;
                        }
                    }
                    if (year % 400 == 0) {
                        endDay = 29;
                    }
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    endDay = 30;
                    break;
            }

            dayList.Clear();
            // Adds endDay + 1 entries. For April that is the placeholder plus 1 to 30, with
            // dayList holding 0 to 30 so the index equals the day.
            for (int i = 0; i <= endDay; i++)
            {
                if (i == 0)
                {
                    items.Add("日");
                }
                else
                {
                    items.Add(i.ToString() + "日");
                }
                dayList.Add(i);
            }
            dropDownDay.AddOptions(items);
            // Resetting to the placeholder means a year or month change always requires the day to
            // be picked again.
            dropDownDay.value = 0;
        }
    }

    public void Regist()
    {
        // Repeats the Update guard, so calling this directly with an incomplete date does nothing.
        if (dropDownYear.value == 0 || dropDownMonth.value == 0 || dropDownDay.value == 0)
        {
            return;
        }
        StartCoroutine(RegistCoroutine());
    }

    IEnumerator RegistCoroutine()
    {
        // Input is disabled while the requests run. It is re-enabled only on failure; on success
        // it stays off while the next scene loads.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm wwwForm = new WWWForm();
        string year = yearList[dropDownYear.value].ToString();
        string month = monthList[dropDownMonth.value].ToString();
        string day = dayList[dropDownDay.value].ToString();

        // Zero-pads the parts, so 1990, 3 and 7 become "1990-03-07".
        year = int.Parse(year).ToString("0000");
        month = int.Parse(month).ToString("00");
        day = int.Parse(day).ToString("00");

        // birthdayの登錄
        wwwForm = new WWWForm();
        wwwForm.AddField("birthday", year + "-" + month + "-" + day);
        wwwForm.AddField("lang", "ja");
        Debug.Log("birthday　：　" + year + "-" + month + "-" + day);

        IEnumerator request = MyWebRequest.Post("user/birthday/save", MyWebRequest.ErrorDialogType.YESNO, wwwForm);
        yield return StartCoroutine(request);
        // The last value the request enumerator yielded is read as its success flag.
        bool birthdayRegistOK = (bool)request.Current;
        if (!birthdayRegistOK)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // statusの再取得
        request = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.YESNO);
        yield return StartCoroutine(request);
        bool statusOK = (bool)request.Current;
        if (!statusOK)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The target scene is assigned before the Stopover scene starts loading.
        Stopover.nextScene = "Story";
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Stopover");
    }
}
