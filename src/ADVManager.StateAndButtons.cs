/*
 * Holds the engine's shared static state and the button handlers that act on it. The state covers
 * settings, the date, the quick-save copy, read and unlock dictionaries, the backlog lists and the
 * character object dictionaries. Most handlers first stop skip and auto, then act. While skip is
 * running, a handler instead stores a call name in skipend_afterfunction and sets
 * skipend_afterfuncFlag, and SkipEndAfterFunction later matches that name and runs the deferred
 * action. Helpers parse scenario command text for character position, show/hide and
 * dress/direction tokens. They also load background and CG images through a fallback chain chosen
 * by WebPreViewScript.preViewMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using LitJson;

public partial class ADVManager:MonoBehaviour {

	//ADVManagerから読み込まれる変数
	public static bool isNormalPlay = true;
	public static bool isStillRePlay = false;
	/// <summary>
	/// SkipAPP reads this once: a non-empty value becomes Stopover.nextScene and is reset to empty,
	/// so it redirects only a single scene change, otherwise "Story" is used.
	/// </summary>
	public static string returnScene = string.Empty;
	/// <summary>
	/// 信頼値
	/// </summary>
	public static int[] trustPoint = new int[99];
	public static string scenario = "1章_en";

	/// <summary>
	/// 月
	/// </summary>
	public static int date_month = 7;
	/// <summary>
	/// 日
	/// </summary>
	public static int date_day = 12;
	/// <summary>
	/// 時刻（0：昼、１：夕方、２：夜）
	/// </summary>
	public static int date_time = 1;

	/// <summary>
	/// プレイヤーの名前
	/// </summary>
	public static string playername = string.Empty;
	/// <summary>
	/// プレイヤーの苗字
	/// </summary>
	public static string playerlastnames = string.Empty;
	[System.Serializable]
	public class Face{
		public int face;
		public string facename;
		public int cheek;
	}	
	public static bool Reminiscence = false;
	[System.Serializable]
	public class FaceInfo{
		public string name;
		public int face;
		public int cheek;
		public string facestr;//顔パーツのフォルダ名（顔を分割してない場合使用
	}

	/// <summary>
	/// メッセージの表示速度
	/// </summary>
	public static float messageSpeed = 0.8f;
	/// <summary>
	/// メッセージウィンドウの透明度
	/// </summary>
	public static float messageTransparent = 1.0f;
	/// <summary>
	/// メッセージウィンドウの文字色の透明度
	/// </summary>
	public static float messageTextTransparent = 1.0f;
	/// <summary>
	/// オートの速度
	/// </summary>
	public static float autoSpeed = 0.8f;
	/// <summary>
	/// スキップの速度
	/// </summary>
	public static float skipSpeed = 1.0f;
	public static bool skipToPointLineFlag = false;
	public static int skipToPointLine = 0;
	public static int skipToPointBlock = 0;

	/// <summary>
	/// 表示してるキャラクター達の名前の文字列が入ったリストです
	/// </summary>
	public static List<string> CharaList = new List<string>();
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static string selJumpScenario = string.Empty;
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static string selJumpLabel = string.Empty;
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static string selJumpFlag = string.Empty;
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static int selJump_date_month = 1;
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static int selJump_date_day = 1;
	/// <summary>
	/// リトライ用に使う
	/// </summary>
	public static int selJump_date_time = 0;

	/// <summary>
	/// AB用かどうかのフラグです
	/// </summary>
	public static bool universal = false;
	/// <summary>
	/// シーンチェンジの時のディゾルブエフェクト用のフラグです
	/// </summary>
	public static bool isAllImageDelete = false;

	/// <summary>
	/// シナリオ分岐用
	/// </summary>
	public static int scenarioRoot = 0;
	/// <summary>
	/// シナリオタイトル用
	/// </summary>
	public static string scenarioTitle = string.Empty;
	/// <summary>
	/// セーブ復帰位置
	/// </summary>
	public static int loadblock = 0;
	/// <summary>
	/// セーブ復帰位置（仮ゲットしてから本入れていく）
	/// </summary>
	public static int _loadblock = 0;
	/// <summary>
	/// クイックセーブのシナリオ分岐用
	/// </summary>
	public static int quick_scenarioRoot = 0;
	/// <summary>
	/// クイックセーブのシナリオタイトル
	/// </summary>
	public static string quick_scenarioTitle = string.Empty;
	/// <summary>
	/// クイックセーブの月
	/// </summary>
	public static int quick_date_month = 7;
	/// <summary>
	/// クイックセーブの日
	/// </summary>
	public static int quick_date_day = 12;
	/// <summary>
	/// クイックセーブの時間
	/// </summary>
	public static int quick_date_time = 1;


	/// <summary>
	/// クイックセーブとクイックロード用の立ち絵の本体のゲームオブジェクトが入ってるやつ
	/// </summary>
	public static Dictionary<string,GameObject> Quick_BodyObjDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// クイックセーブとクイックロード用の立ち絵の表情のゲームオブジェクトが入ってるやつ
	/// </summary>
	public static Dictionary<string,GameObject> Quick_FaceObjDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// テキストステータスみたいなもの　既読してると１、既読じゃないと０が入る
	/// </summary>
	public static Dictionary<string, int> AlreadyRead = new Dictionary<string, int>();
	/// <summary>
	/// 選択肢を選んだかどうか 見分け方（シナリオ名 ＋ _LineNo ＋ [ＳＥＬ: + _LineNo + _Block）
	/// </summary>
	public static Dictionary<string, bool> SelectedChoice = new Dictionary<string, bool>();
	/// <summary>
	/// ＩＤを振っとる 素の状態でＩＤを振る予定はないので今後も使うかは不明
	/// </summary>
	public static Dictionary<string, int> ScenarioID = new Dictionary<string, int>();
	/// <summary>
	/// リトライで使っているやつ（選んだ選択肢で選んだジャンプ）
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_SelectJump = new Dictionary<string, int>();
	/// <summary>
	/// Ｈシーンの選択肢などのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_Select = new Dictionary<string, int>();
	/// <summary>
	///  CG鑑賞モードでCGを取得してるかどうかのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_CG = new Dictionary<string, int>();
	/// <summary>
	/// BGM鑑賞モードで取得してるかどうかのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_BGM = new Dictionary<string, int>();
	/// <summary>
	/// 動画鑑賞モードで取得してるかどうかのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_Movie = new Dictionary<string, int>();
	/// <summary>
	/// シナリオ鑑賞モードで取得してるかどうかのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_Scenario = new Dictionary<string, int>();
	/// <summary>
	/// バトル鑑賞モードで取得してるかどうかのやつ
	/// </summary>
	public static Dictionary<string, int> AlreadyRead_Battle = new Dictionary<string, int>();
	/// <summary>
	/// 回想を起動したときに既読してたらそのシナリオを最初から再生させるやつ（ＴＩＰＳを開くと出るやつ）
	/// </summary>
	public static string replayLabel = string.Empty;
	/// <summary>
	/// ムービー再生しとるかどうかのフラグ
	/// </summary>
	private static bool ismovie = false;


	/// <summary>
	/// 立ち絵の本体のゲームオブジェクトが入ってるやつ
	/// </summary>
	public static Dictionary<string, GameObject> BodyObjDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// 立ち絵の顔（口パク無いやつ）のゲームオブジェクトが入ってるやつ
	/// </summary>
	public static Dictionary<string, GameObject> FaceObjDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// 立ち絵の顔（口パクあるやつ）のゲームオブジェクトが入ってるやつ
	/// </summary>
	public static Dictionary<string, GameObject> FaceEXObjDic = new Dictionary<string, GameObject>();

	/// <summary>
	/// 表示名の記録場所　バックログとか立ち絵表示の時某キャラの名前を追加するみたいなのに使うやつ
	/// </summary>
	public static bool initbacklog = false;
	/// <summary>
	/// Private backlog storage, one list per field (text, speaker, voice files, line, block,
	/// scenario, retry jump target and date); SkipAPP calls InitBackLog before leaving the scene.
	/// </summary>
	private static List<string> backlogText = new List<string>();
	private static List<string> backlogName = new List<string>();
	private static List<string[]> backlogVoice = new List<string[]>();
	private static List<int> backlogLine = new List<int>();
	private static List<int> backlogBlock = new List<int>();
	private static List<string> backlogScenario = new List<string>();
	private static List<string> backlogSelectJumpScenario = new List<string>();
	private static List<string> backlogSelectJumpLabel = new List<string>();
	private static List<string> backLogSelectJumpFlag = new List<string>();
	private static List<int> backLogSelectJumpMonth = new List<int>();
	private static List<int> backLogSelectJumpDay = new List<int>();
	private static List<int> backLogSelectJumpTime = new List<int>();
	public static List<string> scenarioTitle_back = new List<string>();
	public static List<int> date_month_back = new List<int>();
	public static List<int> date_day_back = new List<int>();
	public static List<int> date_time_back = new List<int>();		
	
	public static bool _config = false;
	/// <summary>
	/// その他用boolDic
	/// </summary>
	public static Dictionary<string, bool> BoolDic = new Dictionary<string, bool>();

	/// <summary>
	/// Serializable so Unity's serializer can read and write it; StageList wraps a list of these
	/// entries.
	/// </summary>
	[System.Serializable]
	public class StageData{
		public string stageName;
		public string fileName;
	}
	[System.Serializable]
	public partial class StageList{
		public List<StageData> stagedata;
	}	
	
	/// <summary>
	/// SystemMenuをゲームオブジェクトとして表示させる
	/// </summary>
	private void SystemMenuShow(){
		// GameObject.Find returns null when no active object named SystemMenu exists, and the
		// SetParent line would then throw.
		audiomanager.PlaySysSEStart("sysse_ok");
		systemmenuobj = Instantiate(systemmenuPrefab) as GameObject;
		// worldPositionStays is false so the prefab keeps its own local layout under the menu
		// parent.
		systemmenuobj.transform.SetParent(GameObject.Find("SystemMenu").transform,false);
		// Instantiate names copies with a "(Clone)" suffix; renaming gives the panel a fixed name.
		systemmenuobj.name = "SystemMenuPanel";
		systemmenuobj.GetComponent<SystemMenu>().SystemMenuShow();//SystemMenuShow()メソッドの中に書いてあるのでリンク
		// During a choice the choice UI is left as it is and only the message window is hidden
		// otherwise.
		if(select==false){
			messagescript.MessageHide();
		}
	}
	/// <summary>
	/// メッセージウィンドウを表示・非表示させる
	/// </summary>
	private void MessageWindowShowHide(){
		// While a choice is on screen the button toggles the choice panel instead of the message
		// window.
		if(select){
			_selectobj.SetActive(!_selectobj.activeSelf);
			if(_selectobj.activeSelf==false){
				// Clearing the EventSystem selection stops keyboard or pad navigation from staying
				// on a button that is now hidden.
				EventSystem.current.SetSelectedGameObject(null);
			}
		}
		else{
			// MessageWindow.show is the static visibility flag, so one call flips the window to
			// the opposite state.
			if(MessageWindow.show){
				messagescript.MessageHide();
			}
			else{
				messagescript.MessageShow();
			}
		}		
	}	
	/// <summary>
	/// バックログの表示・非表示
	/// </summary>
	public void Button_BackLogChangeActive(){//html
		// Passes when there is no choice, or when the choice panel was hidden with
		// MessageWindowShowHide; a visible choice blocks the backlog.
		if(!select||!_selectobj.activeSelf){
			// inputed blocks repeat presses; it is set here and not reset in this method.
			if(inputed==false){
				inputed = true;
				// While skipping, the backlog is not opened now: the name string is queued and
				// must match a case label in SkipEndAfterFunction exactly.
				if(skip==true){
					skipend_afterfuncFlag=true;
					audiomanager.PlaySysSEStart("sysse_ok");
					skipend_afterfunction = "BackLogChangeActive()";
				}
				else{
					// Stops both modes by clearing skip and auto and raising their end flags
					// before the backlog opens.
					skip = false;
					skipend = true;
					auto = false;
					autoend = true;
					talkobjname = string.Empty;
					audiomanager.PlaySysSEStart("sysse_ok");
					BackLogChangeActive();
				}	
			}
		}
	}
	/// <summary>
	/// スキップやオート中に処理を実行するのをやめてやるスキップ・オートを強制ストップした後に処理を行う
	/// </summary>
	private void SkipEndAfterFunction(){
		// The flag is cleared before dispatch, so each queued request runs at most once.
		skipend_afterfuncFlag = false;
		// The strings are only keys: "StartCoroutine(QuickSave())" starts quickSaveFade,
		// "StartCoroutine(SelectJump())" starts selectJumpCoroutine, and so on. An unknown string
		// falls to default and does nothing, but it is still cleared afterwards.
		switch(skipend_afterfunction){
		case "StartCoroutine(QuickSave())":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			StartCoroutine(quickSaveFade());
			break;
		case "StartCoroutine(QuickLoad())":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			StartCoroutine(quickLoadFade());
			break;
		case "BackLogChangeActive()":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			talkobjname = string.Empty;
			BackLogChangeActive();
			break;
		case "StartCoroutine(SelectJump())":
			// Only the select jump path also resets axisX before its coroutine starts.
			axisX = false;
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			StartCoroutine(selectJumpCoroutine());
			break;
		case "StartCoroutine(KihonSousa())":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			StartCoroutine(KihonSousaCoroutine());
			break;
		case "SystemMenuShow()":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			SystemMenuShow();
			break;
		case "MessageWindowShowHide()":
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			MessageWindowShowHide();
			break;
		default:
			break;
		}
		// Reset after every dispatch so a stale name cannot run again on the next request.
		skipend_afterfunction = string.Empty;
	}	
	/// <summary>
	/// ボタンを押さないと表示されないSystemMenuを表示する
	/// </summary>
	public void Button_SystemMenuShow(){//html
		// Unlike the backlog button, there is no choice or inputed guard here. inputed is set
		// unconditionally, and in skip mode no sound plays until SystemMenuShow runs later.
		inputed = true;
		if(skip==true){
			skipend_afterfuncFlag=true;
			skipend_afterfunction = "SystemMenuShow()";
		}
		else{
			skip = false;
			skipend = true;
			auto = false;
			autoend = true;
			SystemMenuShow();
		}
	}	
	/// <summary>
	/// メモリを解放する
	/// </summary>
	IEnumerator CacheClear(){
		// Images are released and audio stopped first so their assets are no longer referenced
		// when UnloadUnusedAssets runs. GC.Collect follows after one short wait.
		filemanager.UnloadImage();
		audiomanager.StopAllAudio();		
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.01f);
		System.GC.Collect();
	}	
	/// <summary>
	/// シーンチェンジの為のオーバーライド
	/// </summary>
	public void SkipAPP(){
		// Skipping is refused while the scenario has a choice: a dialog shows the localized
		// message and nothing else changes.
		if(isSelectExist==true){
			StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.skippingIsPossibleAfterTheNextTime)));
			return;
		}
		// Sprite cache, object list, backlog and audio are reset before any scene change that
		// follows.
		filemanager.InitSpriteDic();
		FileManager.objlist.Clear();		
		InitBackLog();
		audiomanager.StopAllAudio();
		// Scans skipCheckStr line by line; count is the 1-based number of the line just read.
		TextReader tr = new StringReader(skipCheckStr);
		string line = string.Empty;
		int count = 0;
		while((line = tr.ReadLine()) != null ){
			count++;	
			// Whitespace-only lines are ignored. When isSkipNameEdit is true the scan never
			// matches, so the name-entry detour is skipped entirely.
			if(line.TrimStart().Length!=0&&isSkipNameEdit==false){
				if(line.IndexOf("[name_edit]")!=-1){
					advReturn = true;
					advReturnLine = count+1;
					Stopover.nextScene = "ChangeName";
					Stopover.nowloading = true;
					SceneManager.LoadScene("Stopover");
					return;
				}	
			}
		}	
		// TryGetValue leaves boolcheck false for a missing key. The flags are checked in a fixed
		// priority, ScriptWork then StoryManager then EventRoot_Scenario_Manager, and the first
		// true one picks the scene.
		bool boolcheck = false;
		BoolDic.TryGetValue("ScriptWork",out boolcheck);
		if(boolcheck==true){
			SceneManager.LoadScene("ScriptWorkTitle");
		}
		else if(BoolDic.TryGetValue("StoryManager",out boolcheck)&&boolcheck==true){
			SceneManager.LoadScene("StoryManager");
		}
		else if(BoolDic.TryGetValue("EventRoot_Scenario_Manager",out boolcheck)&&boolcheck==true){
			SceneManager.LoadScene("EventRoute_Scenario_Manager");
		}
		else{
			// A pending returnScene is consumed here; when none is set, the default destination is
			// "Story".
			if(returnScene!=string.Empty){
				var tmp = returnScene;
				returnScene = string.Empty;
				Stopover.nextScene = tmp;
			}
			else{
				Stopover.nextScene = "Story";
			}
			Stopover.nowloading = true;
			// The return UI is set to show Title1 when the Stopover path is taken.
			ReturnSelectUI.returnUIName = "Title1";
			ReturnSelectUI.returnShowType = "Show";
			SceneManager.LoadScene("Stopover");
		}
	}
	/// <summary>
	/// ボタンでオーディオマネージャー直でやる（内部的にオーディオマネージャーにアタッチされてる。）
	/// </summary>
	public void MutoOnOff(){//html
		// Toggles mute by exact comparison with -80 dB. If GetFloat cannot find MasterVolume, val
		// stays 0 and the press mutes. A value such as -79.9 counts as unmuted, so it also mutes.
		// The Clamp calls return their first argument unchanged, 0 and -80.
		float val = 0.0f;
		AudioManager.Mixer.GetFloat("MasterVolume", out val);
		if(val == -80.0f){
			AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(0.0f, -80f, 0));
		}else{
			AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(-80f, -80f, 0));
		}
	}
	/// <summary>
	/// ボタンかCTRLスキップで音声を再生させてる
	/// </summary>
	public void PlayVoice(){//html
		// Plays only when both the voice file and the speaker name are non-empty; otherwise the
		// press does nothing.
		if(voicedata!=string.Empty&&charanameStr!=string.Empty){
			StartCoroutine(audiomanager.PlayVoice(voicedata,charanameStr, 0));
		}		
	}
	/// <summary>
	/// テキストに主人公名のタグが含まれているかどうか
	/// </summary>
	private bool CheckTextInPlayerName(string text){
		// Returns true on the first tag found; text without any of the three tags returns false.
		if(text.IndexOf("[主人公]")!=-1){
			return true;
		}
		if(text.IndexOf("[主人公氏名]")!=-1){
			return true;
		}
		if(text.IndexOf("[主人公苗字]")!=-1){
			return true;
		}
		return false;
	}
	/// <summary>
	/// 同じ位置に表示されている他のキャラの立ち絵を消す
	/// 立ち絵が表示される時に使われるメソッド（複数回も行われます）
	/// </summary>
	private void DestroySamePositionChara(int charaNo,int checkPosX){
		// The whole method does nothing unless samePositionCharaDeleteMode is on.
		if(samePositionCharaDeleteMode==false)return;
		//純粋に立ち絵が出てるキャラを出してる立ち絵を削除するだけ
		for(int i = 0 ; i < CharaList.Count;i++){
			// The character being placed is skipped so it never removes itself.
			if(i == charaNo) continue;
			if(CheckSamePositionChara(i,checkPosX)){
				GameObject obj;
				// Only characters whose "chara"+index object is found (Find sees active objects
				// only) are removed, together with their face object.
				if((obj = GameObject.Find("chara"+i ))!=null){
					Destroy(obj);
					Destroy(CharaFaceObjects[i]);
					// Remove then Add leaves the key mapped to an empty state array. Add alone
					// would throw if the key already exists, and Remove on a missing key just
					// returns false.
					CharaStateDic.Remove(CharaList[i]);
					CharaStateDic.Add(CharaList[i],new string[]{});
				}
			}
			
		}
	}
	/// <summary>
	/// 指定したキャラが指定した位置Xにいるかどうか
	/// </summary>
	/// <param name="charaNo">Chara no.</param>
	/// <param name="checkPosX">Check position x.</param>
	private bool CheckSamePositionChara(int charaNo,int checkPosX){
		if(samePositionCharaDeleteMode==false){
			return false;
		}
		// Out-of-range indexes return false. A name missing from CharaPosXDic still throws
		// KeyNotFoundException on the next line.
		if(charaNo>=CharaList.Count){
			return false;
		}
		if(CharaPosXDic[CharaList[charaNo]]==checkPosX)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// ファイル名から立ち絵をプレハブ名を取得するやつ
	/// </summary>
	/// <param name="index">立ち絵のナンバー</param>
	/// <param name="imagefile">立ち絵の名前が入った文字列</param>
	private void CheckAndSetCharaPrefabTypeList(int index,string imagefile){
		// The extension and folders are dropped, so "x/common_typeA.png" matches common_typeA. The
		// match is case-sensitive, and any other name maps to Designated.
		string tmp = Path.GetFileNameWithoutExtension(imagefile);
		switch(tmp){
		case "common_typeA": //プレハブ名
			CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeA; //プレハブ名
			return;
		case "common_typeB" : //プレハブ名
			CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeB; //プレハブ名
			return;
		case "common_typeC" : //プレハブ名
			CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeC; //プレハブ名
			return;
		case "common_typeD" : //プレハブ名
			CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeD; //プレハブ名
			return;
		case "common_typeE": //プレハブ名
			CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeE; //プレハブ名
			return;
		default:
			CharaPrefabTypeList[index] = CharaPrefabType.Designated;
			return;
		}
	}	
	/// <summary>
	/// テキストから立ち絵の表示位置を取得する
	/// </summary>
	private Vector2 CheckAndGetBustPosition(string tmp){
		// 9999 marks "no position token found"; y is never changed here and always returns 9999.
		float bu_posx = 9999;
		float bu_posy = 9999;
		// Each token must follow a space and end with a space or "]". Every check runs, so a later
		// match overwrites an earlier one: text holding both " 左 " and " 右 " ends at the right
		// position. The half width is truncated to int first.
		if(tmp.IndexOf(" 左外７ ")!=-1||tmp.IndexOf(" 左外７]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*2.8125f);
		}
		if(tmp.IndexOf(" 左外６ ")!=-1||tmp.IndexOf(" 左外６]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*2.5625f);
		}
		if(tmp.IndexOf(" 左外５ ")!=-1||tmp.IndexOf(" 左外５]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*2.2708f);
		}
		if(tmp.IndexOf(" 左外４ ")!=-1||tmp.IndexOf(" 左外４]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*1.875f);
		}
		if(tmp.IndexOf(" 左外３ ")!=-1||tmp.IndexOf(" 左外３]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*1.625f);
		}
		if(tmp.IndexOf(" 左外２ ")!=-1||tmp.IndexOf(" 左外２]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*1.3333f);
		}
		if(tmp.IndexOf(" 左外 ")!=-1||tmp.IndexOf(" 左外]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*0.9375f);
		}
		if(tmp.IndexOf(" 左奥 ")!=-1||tmp.IndexOf(" 左奥]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*0.6875f);
		}
		if(tmp.IndexOf(" 左 ")!=-1||tmp.IndexOf(" 左]")!=-1){
			// Example with a reference width of 1920: the half width is 960, and 960*0.39583 =
			// 379.9968, which truncates to give -379.
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*0.39583f);
		}
		if(tmp.IndexOf(" 左中 ")!=-1||tmp.IndexOf(" 左中]")!=-1){
			bu_posx = -(int)(((int)canvasReferenceResolution.x/2)*0.15625f);
		}
		if(tmp.IndexOf(" 中 ")!=-1||tmp.IndexOf(" 中]")!=-1){
			bu_posx = 0;
		}
		if(tmp.IndexOf(" 右中 ")!=-1||tmp.IndexOf(" 右中]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*0.15625f);
		}
		if(tmp.IndexOf(" 右 ")!=-1||tmp.IndexOf(" 右]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*0.39583f);
		}
		if(tmp.IndexOf(" 右奥 ")!=-1||tmp.IndexOf(" 右奥]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*0.6875f);
		}
		if(tmp.IndexOf(" 右外 ")!=-1||tmp.IndexOf(" 右外]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*0.9375f);
		}
		if(tmp.IndexOf(" 右外２ ")!=-1||tmp.IndexOf(" 右外２]")!=-1){
			// Same width: 960*1.3333 = 1279.968 gives 1279. " 右外 " does not match inside " 右外２ "
			// because it needs a space or "]" right after 外.
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*1.3333f);
		}
		if(tmp.IndexOf(" 右外３ ")!=-1||tmp.IndexOf(" 右外３]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*1.625f);
		}
		if(tmp.IndexOf(" 右外４ ")!=-1||tmp.IndexOf(" 右外４]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*1.875f);
		}
		if(tmp.IndexOf(" 右外５ ")!=-1||tmp.IndexOf(" 右外５]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*2.2708f);
		}
		if(tmp.IndexOf(" 右外６ ")!=-1||tmp.IndexOf(" 右外６]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*2.5625f);
		}
		if(tmp.IndexOf(" 右外７ ")!=-1||tmp.IndexOf(" 右外７]")!=-1){
			bu_posx = (int)(((int)canvasReferenceResolution.x/2)*2.8125f);
		}
		return new Vector2(bu_posx,bu_posy);
	}
	/// <summary>
	/// 背景情報を返す 中にテクスチャと呼んだ画像とスプライトと呼んだ画像が入ってるよ
	/// </summary>
	/// <returns>背景情報</returns>
	/// <param name="filename">背景名(ファイル名)</param>
	/// <param name="filename_whithout_stagetime">背景名(ファイル名)(日にち拡張子外した状態)</param>
	private Texture2D_Sprite GetTexture2D_Sprite_BG(string filename,string filename_whithout_stagetime){
		// Tries the full file name first, then the name without its stage-time suffix, at each
		// source: preview server, local file, asset bundle, then Resources "bg/". In AllServer
		// mode only the server is tried. In any mode not listed, only the bundle and Resources are
		// tried.
		Texture2D taTexture = null;
		Sprite taSprite = null;
		if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.AllServer){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename);
			if(taTexture==null){
				taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename_whithout_stagetime);
			}
		}
		else if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename);
			if(taTexture==null){
				taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename_whithout_stagetime);			
			}
			
			if(taTexture==null){
				taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.BGFilePath(filename));
				if(taTexture==null){
					taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.BGFilePath(filename_whithout_stagetime));
				}
			}
			if(taTexture==null){
				// Asset bundle and Resources lookups use the name without extension; the sprite
				// path runs only when no texture was found.
				taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
				if(taSprite==null){
					taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
					if(taSprite==null){
						taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename));
						if(taSprite==null){
							taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
						}
					}
				}
			}
		}
		else if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.LocalAndBuildIn){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.BGFilePath(filename));
			if(taTexture==null){
				taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.BGFilePath(filename_whithout_stagetime));
			}
			if(taTexture==null){
				taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
				if(taSprite==null){
					taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
					if(taSprite==null){
						taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename));
						if(taSprite==null){
							taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
						}
					}
				}
			}
		}
		else{
			taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
			if(taSprite==null){
				taSprite = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
				if(taSprite==null){
					taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename));
					if(taSprite==null){
						taSprite = Resources.Load<Sprite>("bg/"+Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
					}
				}
			}
		}		
		// At most one of texture or sprite is set, and both stay null when every source fails, so
		// callers must check both.
		Texture2D_Sprite taTexture2D_Sprite = new Texture2D_Sprite();
		taTexture2D_Sprite.texture = taTexture;
		taTexture2D_Sprite.sprite = taSprite;
		return taTexture2D_Sprite;		
	}
	/// <summary>
	/// Same source order as the background loader, but with no stage-time fallback name; Resources
	/// are read from "cg/".
	/// </summary>
	private Texture2D_Sprite GetTexture2D_Sprite_CG(string filename){
		Texture2D taTexture = null;
		Sprite taSprite = null;
		if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.AllServer){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CG + filename);
		}
		else if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CG + filename);
			if(taTexture==null){
				taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.CGFilePath(filename));
			}
			if(taTexture==null){
				taSprite = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
				if(taSprite==null){
					taSprite = Resources.Load<Sprite>("cg/"+Path.GetFileNameWithoutExtension(filename));
				}
			}
		}
		else if(WebPreViewScript.preViewMode==WebPreViewScript.PreViewMode.LocalAndBuildIn){
			taTexture = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + filemanager.CGFilePath(filename));
			if(taTexture==null){
				taSprite = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
				if(taSprite==null){
					taSprite = Resources.Load<Sprite>("cg/"+Path.GetFileNameWithoutExtension(filename));
				}
			}
		}		
		else{
			taSprite = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
			if(taSprite==null){
				taSprite = Resources.Load<Sprite>("cg/"+Path.GetFileNameWithoutExtension(filename));
			}
		}
		Texture2D_Sprite taTexture2D_Sprite = new Texture2D_Sprite();
		taTexture2D_Sprite.texture = taTexture;
		taTexture2D_Sprite.sprite = taSprite;
		return taTexture2D_Sprite;
	}
	private bool CheckBustUpShowAndHide(string tmp){
		// True when any show, hide, motion or face token appears as a whole space-led word ending
		// in a space or "]". It does not tell which token matched.
		if(tmp.IndexOf(" 出 ")!=-1||tmp.IndexOf(" 出]")!=-1||
			tmp.IndexOf(" 出右 ")!=-1||tmp.IndexOf(" 出右]")!=-1||tmp.IndexOf(" 出右速 ")!=-1||tmp.IndexOf(" 出右速]")!=-1||tmp.IndexOf(" 出右遅 ")!=-1||tmp.IndexOf(" 出右遅]")!=-1||
			tmp.IndexOf(" 出左 ")!=-1||tmp.IndexOf(" 出左]")!=-1||tmp.IndexOf(" 出左速 ")!=-1||tmp.IndexOf(" 出左速]")!=-1||tmp.IndexOf(" 出左遅 ")!=-1||tmp.IndexOf(" 出左遅]")!=-1||
			tmp.IndexOf(" 立ち上がり ")!=-1||tmp.IndexOf(" 立ち上がり]")!=-1||tmp.IndexOf(" 立ち上がり速 ")!=-1||tmp.IndexOf(" 立ち上がり速]")!=-1||tmp.IndexOf(" 立ち上がり遅 ")!=-1||tmp.IndexOf(" 立ち上がり遅]")!=-1||
			tmp.IndexOf(" しゃがみ ")!=-1||tmp.IndexOf(" しゃがみ]")!=-1||tmp.IndexOf(" しゃがみ速 ")!=-1||tmp.IndexOf(" しゃがみ速]")!=-1||tmp.IndexOf(" しゃがみ遅 ")!=-1||tmp.IndexOf(" しゃがみ遅]")!=-1||
			tmp.IndexOf(" 消 ")!=-1||tmp.IndexOf(" 消]")!=-1||
			tmp.IndexOf(" 消右 ")!=-1||tmp.IndexOf(" 消右]")!=-1||tmp.IndexOf(" 消右速 ")!=-1||tmp.IndexOf(" 消右速]")!=-1||tmp.IndexOf(" 消右遅 ")!=-1||tmp.IndexOf(" 消右遅]")!=-1||
			tmp.IndexOf(" 消左 ")!=-1||tmp.IndexOf(" 消左]")!=-1||tmp.IndexOf(" 消左速 ")!=-1||tmp.IndexOf(" 消左速]")!=-1||tmp.IndexOf(" 消左遅 ")!=-1||tmp.IndexOf(" 消左遅]")!=-1||
			tmp.IndexOf(" 立ち上がり消 ")!=-1||tmp.IndexOf(" 立ち上がり消]")!=-1||tmp.IndexOf(" 立ち上がり消速 ")!=-1||tmp.IndexOf(" 立ち上がり消速]")!=-1||tmp.IndexOf(" 立ち上がり消遅 ")!=-1||tmp.IndexOf(" 立ち上がり消遅]")!=-1||
			tmp.IndexOf(" しゃがみ消 ")!=-1||tmp.IndexOf(" しゃがみ消]")!=-1||tmp.IndexOf(" しゃがみ消速 ")!=-1||tmp.IndexOf(" しゃがみ消速]")!=-1||tmp.IndexOf(" しゃがみ消遅 ")!=-1||tmp.IndexOf(" しゃがみ消遅]")!=-1||
			tmp.IndexOf(" 顔 ")!=-1||tmp.IndexOf(" 顔]")!=-1
		){
			return true;
		}
		else{
			return false;
		}		
	}	
	/// <summary>
	/// 立ち絵に使われると思われる
	/// </summary>
	private string GetCharaStateDress(string str,List<string> dresslist){
		// Candidates are tried in list order, and the first match wins; an empty list returns an
		// empty string.
		foreach(var dress in dresslist){
			if(str.IndexOf(" "+dress)!=-1){
				int index = str.IndexOf(" "+dress);
				// The first occurrence of " "+dress is cut out, "]" is removed, and element 1 of
				// the space split is the whole word there. So dress "A" is rejected when the text
				// has " AB". Only that first occurrence is examined, so a later exact " A" is
				// missed.
				string chack = str.Substring(index, str.Length- index).Replace( "]",string.Empty).Split(' ')[1];
				if(dress==chack){
					return dress;
				}
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// 立ち絵に使われると思われる
	/// </summary>
	private string GetCharaStateDir(string str,List<string> dirlist){
		// Same whole-word check as GetCharaStateDress, applied to direction names; no match
		// returns an empty string.
		foreach(var dir in dirlist){
			if(str.IndexOf(" "+dir)!=-1){
				int index = str.IndexOf(" "+dir);
				string chack = str.Substring(index, str.Length- index).Replace( "]",string.Empty).Split(' ')[1];
				if(dir==chack){
					return dir;
				}
			}
		}
		return string.Empty;
	}

}//クラスここまで
