/*
 * Shows the non-prologue scenarios of the joined event for one character tab, with the progress of
 * the selected one, and saves the chosen route before moving to the event scene. Start shows only
 * the tabs for characters that appear in eventStatus, sets the banner, and builds the list with -1
 * so the first listed character is picked. Update rebuilds the list when the tab changes and
 * refreshes the progress text when the scroll index changes, comparing both against stored
 * previous values. DecideRoute stores the selected story ID in PlayerPrefs and loads EventMain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

public class EventRouteManager : MonoBehaviour {
  public Image banner;
  public ChangeSceneAsync changeSceneAsync;

  public GameObject progress;

  public UnityEngine.UI.Text progressText;
  public UnityEngine.UI.Button decideButton;
  public GameObject eventRouteThumnailObject;
  public GameObject eventRouteHeaderFooterObject;
  public MyScroll eventRouteThumnailMyScroll;
  public UnityEngine.UI.ScrollRect eventRouteScrollRect;
  public GameObject eventRouteContent;
  public TabManager tabManager;

  /// <summary>
  /// Scenarios shown for the current tab, index-aligned with the thumbnails, so the scroll index
  /// selects from this list.
  /// </summary>
  private List<NBPTMainSystem.EventStatusScenarioStatus> scenarioStatusList = new List<NBPTMainSystem.EventStatusScenarioStatus>();
  private List<NBPTMainSystem.EventSelectableStory> selectableStoriesList = new List<NBPTMainSystem.EventSelectableStory>();
  private int prevMyScrollNum = 0;
  /// <summary>
  /// Stays -1 until Start records the tab in use after the first build.
  /// </summary>
  private int prevTabNO = -1;
  // Use this for initialization
  void Start() {

    NBPTMainSystem.isEventStoryPlay = false;
    InitCharaTab();
    InitBanner();
    SetEventRouteList(-1);
    // Recorded after the build, so Update treats whatever tab is current at this point as already
    // shown and does not rebuild it.
    prevTabNO = tabManager.tabNo;
  }

  void InitCharaTab() {
    // Starts at 1 because tab i-1 belongs to character i, and character 0 has no tab. Each tab is
    // hidden, then shown again if any scenario lists that character.
    for (int i = 1; i < NBPTMainSystem.characterGet.characters.Length; i++) {
      tabManager.tabList[i - 1].root.SetActive(false);
      for (var j = 0; j < NBPTMainSystem.eventStatus.scenarioStatus.Length; j++) {
        var scenarioStatus = NBPTMainSystem.eventStatus.scenarioStatus[j];
        for (var k = 0; k < scenarioStatus.characterIDs.Length; k++) {
          if (scenarioStatus.characterIDs[k] == NBPTMainSystem.characterGet.characters[i].characterID) {
            tabManager.tabList[i - 1].root.SetActive(true);
            break;
          }
        }
      }
    }
  }



  void InitBanner() {
    banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
  }

  /// <summary>
  /// charaNo indexes characterGet.characters. -1 means take the character of the first scenario ID
  /// found among the characters and switch the tab to match (character k is tab k-1).
  /// </summary>
  public void SetEventRouteList(int charaNo) {
    this.scenarioStatusList.Clear();
    this.selectableStoriesList.Clear();

    List<GameObject> children = GetAllChildren.GetAll(this.eventRouteContent);
    foreach (GameObject child in children) {
      Destroy(child);
    }



    {
      GameObject target = null;

      target = Instantiate(this.eventRouteHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
      target.transform.SetParent(this.eventRouteContent.transform, false);
      target.name = "header";
      target.SetActive(true);


      for (var i = 0; i < NBPTMainSystem.eventStatus.scenarioStatus.Length; i++) {
        bool isThisGameObject = false;
        NBPTMainSystem.EventStatusScenarioStatus samp = NBPTMainSystem.eventStatus.scenarioStatus[i];

        for (var j = 0; j < samp.characterIDs.Length; j++) {
          if (charaNo == -1) {
            for (var k = 0; k < NBPTMainSystem.characterGet.characters.Length; k++) {
              if (samp.characterIDs[j] == NBPTMainSystem.characterGet.characters[k].characterID) {
                charaNo = k;
                tabManager.ChangeTab(charaNo - 1);
                break;
              }
            }
          }
          if (charaNo != -1 && samp.characterIDs[j] == NBPTMainSystem.characterGet.characters[charaNo].characterID) {
            // Prologue stories, whose ID contains "prologue", are not listed.
            if (NBPTMainSystem.eventStatus.scenarioStatus[i].eventStoryID.IndexOf("prologue") == -1) {
              isThisGameObject = true;
              this.scenarioStatusList.Add(NBPTMainSystem.eventStatus.scenarioStatus[i]);
            }
          }
        }

        if (!isThisGameObject) {
          continue;
        }

        target = null;

        target = Instantiate(this.eventRouteThumnailObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
        target.transform.SetParent(this.eventRouteContent.transform, false);
        target.SetActive(true);

        ThumnailScript thumnailScript = target.GetComponent<ThumnailScript>();
        thumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(NBPTMainSystem.eventStatus.scenarioStatus[i].imagePath));
      }

      target = null;

      target = Instantiate(this.eventRouteHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation) as GameObject;
      target.transform.SetParent(this.eventRouteContent.transform, false);
      target.name = "footer";
      target.SetActive(true);
    }
    {

      // The decide button is disabled when there is nothing to select.
      if (this.selectableStoriesList.Count == 0 && this.scenarioStatusList.Count == 0) {
        this.decideButton.interactable = false;
      } else {
        this.decideButton.interactable = true;
      }

      // Selection returns to the first thumbnail on every rebuild, and prevMyScrollNum follows it
      // so Update does not refresh a second time.
      this.eventRouteThumnailMyScroll.SetNum(0);
      this.prevMyScrollNum = 0;
      // selectableStoriesList is never filled here, so the scenario list sets the maximum when it
      // is empty.
      if (NBPTMainSystem.eventStart != null) {
        this.eventRouteThumnailMyScroll.SetMax((this.selectableStoriesList.Count != 0 ? this.selectableStoriesList.Count : this.scenarioStatusList.Count) - 1);
      } else {
        this.eventRouteThumnailMyScroll.SetMax(this.scenarioStatusList.Count - 1);
      }
      this.eventRouteContent.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutHorizontal();
      this.eventRouteScrollRect.horizontalNormalizedPosition = 0.0f;
      SetScoreText(0);
    }
  }

  // Update is called once per frame
  void Update() {

    if (this.prevTabNO != tabManager.tabNo) {
      // Tab n shows character n+1.
      SetEventRouteList(tabManager.tabNo + 1);
      this.prevTabNO = tabManager.tabNo;
    }

    if (this.prevMyScrollNum != this.eventRouteThumnailMyScroll.GetNum()) {
      this.prevMyScrollNum = this.eventRouteThumnailMyScroll.GetNum();
      Debug.Log("prevMyScrollNum : " + this.prevMyScrollNum);
      SetScoreText(this.prevMyScrollNum);
    }
  }


  void SetScoreText(int no) {
    this.progress.SetActive(true);
    if (this.scenarioStatusList.Count != 0) {
      if (this.scenarioStatusList[no].story != null) {
        // Truncated percentage of stories read in the current stage, e.g. 3 of 8 gives 37.5, which
        // is shown as 37%.
        int precentage = (int)((float)this.scenarioStatusList[no].story.Value / (float)this.scenarioStatusList[no].currentStageStoryCount.Value * 100.0f);
        this.progressText.text = this.scenarioStatusList[no].currentStageTitle + " " + precentage.ToString() + "%";
      } else {
        this.progressText.text = "0%";
      }
    } else {
      // The progress display is hidden when the tab has no scenarios.
      this.progress.SetActive(false);
    }
  }
  /// <summary>
  /// Selectable stories take priority over scenarios; with neither, the method returns without
  /// doing anything.
  /// </summary>
  public void DecideRoute() {
    string id;
    if (this.selectableStoriesList.Count != 0) {
      id = this.selectableStoriesList[this.eventRouteThumnailMyScroll.GetNum()].eventStoryID;
    } else if (this.scenarioStatusList.Count != 0) {
      Debug.Log(this.eventRouteThumnailMyScroll.GetNum());
      id = this.scenarioStatusList[this.eventRouteThumnailMyScroll.GetNum()].eventStoryID;
    } else {
      return;
    }
    // The chosen story ID is saved under nbpt_event_route_id, the key that JoinEventCoroutine
    // clears when a new event starts, and the end-after flag is removed.
    PlayerPrefs.SetString("nbpt_event_route_id", id);
    PlayerPrefs.DeleteKey("nbpt_event_end_after_flag");
    PlayerPrefs.Save();
    NBPTMainSystem.eventSystemObj.SetActive(true);
    this.changeSceneAsync.LoadSceneAsync("EventMain");
  }
}
