using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public partial class ADVManager : MonoBehaviour
{
	/// <summary>
	/// シナリオを読み込んで再生する。変更可能フォルダ、Resources の順に探し、どちらにもなければ
	/// エディタのプレビュー文か、サーバーから受け取ったシナリオデータを使う
	/// </summary>
	IEnumerator ReadScript (string name)
	{
		// Set before the lookup so the read-tracking key below uses the requested name; the three
		// server branches later overwrite it with the server's scenario ID.
		ADVManager.scenario = name;
		string scenarioText = null;
		// The writable scenario folder is checked first, so a file present there is used in place
		// of the Resources copy of the same name.
		if (File.Exists (filemanager.ScenarioFilePath (name))) {
			scenarioText = File.ReadAllText (filemanager.ScenarioFilePath (name), System.Text.Encoding.UTF8);
		} else {
			// The Resources key drops any folder and extension, so a name such as "sub/ch01.txt"
			// loads the asset at "scenario/ch01".
			TextAsset textAsset = Resources.Load<TextAsset> ("scenario/" + Path.GetFileNameWithoutExtension (name));
			if (textAsset != null) {
				scenarioText = textAsset.text;
			}
		}
		// Captured before the fallbacks below fill scenarioText, so it records only whether the
		// text came from the folder or from Resources.
		bool fromFile = scenarioText != null;
		if (scenarioText == null) {
			bool preview = false;
			// TryGetValue leaves preview false for a missing key, so a preview source is used only
			// when its key exists and is true; the checks run in a fixed order and the first match
			// wins.
			if (ADVManager.BoolDic.TryGetValue ("StoryManager", out preview) && preview) {
				scenarioText = CreateStoryManager.scenarioText;
			} else if (ADVManager.BoolDic.TryGetValue ("EventRoot_Scenario_Manager", out preview) && preview) {
				scenarioText = CreateEventRoot_Scenario_Manager.scenarioText;
			} else if (NBPTMainSystem.isSideStoryPlay) {
				// Server data is turned into script text, and the scenario name becomes the
				// server's ID so read marks and the ScenarioID entry follow that ID.
				scenarioText = ConvertJsonScenarioText (NBPTMainSystem.sideStoryStart);
				ADVManager.scenario = NBPTMainSystem.sideStoryStart.sideStoryID;
			} else if (NBPTMainSystem.isEventStoryPlay) {
				scenarioText = ConvertJsonScenarioText (NBPTMainSystem.eventScenarioStart);
				ADVManager.scenario = NBPTMainSystem.eventScenarioStart.eventScenarioID;
			} else {
				scenarioText = ConvertJsonScenarioText (NBPTMainSystem.scenarioStart);
				ADVManager.scenario = NBPTMainSystem.scenarioStart.scenarioID;
			}
		}
		//既読はシナリオIDで記録するので、どこから読んだシナリオにも名前ごとに空いているIDを振る（サーバーのシナリオはscenarioIDが名前）
		if (!ADVManager.ScenarioID.ContainsKey (Path.GetFileNameWithoutExtension (ADVManager.scenario))) {
			// Picks the first unused ID at or above the dictionary's count. Example: with entries
			// {a:0, b:2} the count is 2, 2 is taken, so the new name gets 3.
			int id = ADVManager.ScenarioID.Count;
			while (ADVManager.ScenarioID.ContainsValue (id)) id++;
			ADVManager.ScenarioID [Path.GetFileNameWithoutExtension (ADVManager.scenario)] = id;
		}
		//フォルダやResourcesから読んだメインストーリーも、終了時に送る記録を開始したシナリオから作る（サーバーのシナリオは変換時に作る）
		if (fromFile && !NBPTMainSystem.isSideStoryPlay && !NBPTMainSystem.isEventStoryPlay && NBPTMainSystem.scenarioStart != null) {
			NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinish_Post ();
			NBPTMainSystem.scenarioFinish_Post.scenarioID = NBPTMainSystem.scenarioStart.scenarioID;
			NBPTMainSystem.scenarioFinish_Post.route = NBPTMainSystem.scenarioStart.routeChoice;
		}

		//行ジャンプ：指定行までを読み飛ばして状態を作ってから、その行から再生する
		if (ADVManager.skipToPointLineFlag) {
			// First pass: SkipLine with main true rebuilds characters, background and audio up to
			// skipToPointLine without presenting anything.
			yield return MultiReadScript (ReadScriptMode.SkipLine, new StringReader (scenarioText), true);
			// The skip pass sets skipToPoint to true; it is cleared here so the Normal pass
			// presents again. advReturn with advReturnLine then makes that pass discard the lines
			// the skip already applied.
			ADVManager.skipToPoint = false;
			ADVManager.advReturn = true;
			ADVManager.advReturnLine = ADVManager.skipToPointLine;
		}
		// Normal playback; this call also runs the end-of-scenario scene change when the script
		// finishes.
		yield return MultiReadScript (ReadScriptMode.Normal, new StringReader (scenarioText), true);
	}

	/// <summary>
	/// main marks the top-level scenario pass; recursive calls for macro-expanded commands pass
	/// false so they do not advance loadline, record blocks or change scene when they end.
	/// scenariofilename is only used by Convert to name the output file.
	/// </summary>
	public IEnumerator MultiReadScript (ReadScriptMode readScriptMode, StringReader sr, bool main, string scenariofilename = null)
	{
		// The whole text is read once so the reader can be rebuilt from any point later; in Normal
		// it is also kept in skipCheckStr.
		string scenarioStr = sr.ReadToEnd ();
		if (readScriptMode == ReadScriptMode.Normal) {
			skipCheckStr = scenarioStr;
		}
		// ReadToEnd consumed the original reader, so a fresh one over the same text is needed
		// before reading lines.
		sr = new StringReader (scenarioStr);

		//ループ用変数
		bool blockCheck = true;
		// Only the top-level pass leaves the scene at end of script; sub-scripts from macros
		// simply return to their caller.
		bool loadSceneOnEnd = false;
		// Set when a preload has run for the current text block and cleared when a new block is
		// shown, so CharaPreLoad runs at most once per block.
		bool cachewaitOnce = false;
		// Set after a text block is finished; the next text line then increments loadblock, so in
		// Normal loadblock counts completed blocks.
		bool AutoskipAndStart = false;
		if (main) {
			loadSceneOnEnd = true;
		}
		// In the non-Normal modes this empty object is the template cloned into placeholder
		// character objects; it is destroyed at the end of those passes.
		GameObject emptyGameObj = null;

		if (readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.Convert) {
			emptyGameObj = new GameObject ();
		}
		// Names of characters on screen in draw order during skip passes: Add puts a name last and
		// Insert(0) puts it first, and placeholders are later created as children in this order.
		List<string> chara_names = new List<string> ();
		// Tracks, per character, whether a skip pass currently has them shown; cleared by the
		// image-delete commands.
		Dictionary<string, bool> bustUpFlagDic = new Dictionary<string, bool> ();

		// Per-channel looping sound file names recorded during skip and convert passes; the array
		// has 8 slots, so channel values must be 0 to 7 when they index it.
		string[] loadbgmfadeoutTime = new string[8];

		// Counts every line read by the main pass in skip and convert modes, blank or not; the
		// SkipLine stop test compares it with skipToPointLine.
		int emptyCounter = 0;
		// Number of blocks passed during a block-based skip; the pass stops when it reaches
		// skipToPointBlock.
		int blockCounter = 0;

		// Holds one state record of twelve strings while it is built; each finished record is
		// copied into allScenarioList and the list is cleared for the next.
		List<string> StateInitScenarioList = new List<string> ();
		List<List<string>> allScenarioList = new List<List<string>> ();
		// Current BGM name as seen by the Convert pass, stored at index 9 of each record; an empty
		// value means no music.
		string loadbgmConvert = string.Empty;

		// Slide-in and slide-out tags; in Normal a character line carrying one of them waits for
		// the movement to finish.
		string[] moveTags = new string[] { "出右", "出右速", "出右遅", "出左", "出左速", "出左遅", "消右", "消右速", "消右遅", "消左", "消左速", "消左遅" };
		// Tags that show a character; skip passes use them to add the character to chara_names.
		string[] showTags = new string[] { "出", "出右", "出右速", "出右遅", "出左", "出左速", "出左遅", "立ち上がり", "立ち上がり速", "立ち上がり遅", "しゃがみ", "しゃがみ速", "しゃがみ遅", "顔" };
		// Tags that hide a character; skip passes use them to blank the state and drop the name.
		string[] hideTags = new string[] { "消", "消右", "消右速", "消右遅", "消左", "消左速", "消左遅", "立ち上がり消", "立ち上がり消速", "立ち上がり消遅", "しゃがみ消", "しゃがみ消速", "しゃがみ消遅" };
		string readLine = null;

		if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
			// Skip and convert passes uncap the frame rate so per-frame yields pass as quickly as
			// possible; the rebuild at the end restores 60 with vSync.
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 9999;
		}
		if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
			// Camera and transition layers are reset to the origin because skipped camera-move
			// commands set absolute positions from this base.
			_UITransition.transform.SetLocalPosition (0f, 0f, 0f);
			CameraLayer.transform.SetLocalPosition (0f, 0f, 0f);
			// The block to skip to comes from _loadblock, the block number of the quick-save being
			// restored.
			ADVManager.skipToPointBlock = ADVManager._loadblock;
		}

		if (readScriptMode == ReadScriptMode.Normal) {
			//リプレイを開始
			if (!ADVManager.isNormalPlay && ADVManager.replayLabel != null && ADVManager.replayLabel != string.Empty) {
				// Replay with a label: counts lines and blocks up to the label so playback can
				// start from the block that follows it.
				ADVManager.loadblock = 0;
				ADVManager.loadline = 0;

				// Replay walks its own copy of the text so the counting below can reposition the
				// reader freely.
				string scenarioStrReplay = sr.ReadToEnd ();
				sr = new StringReader (scenarioStrReplay);
				ADVManager._loadline = 0;

				blockCheck = true;
				bool replayLabelFlag = false;
				string temp;

				// Blank lines increment loadline and mark the next content line as a block start;
				// comment, label, '#' and '@' lines count as lines but never start a block.
				while ((temp = sr.ReadLine ()) != null) {
					if (temp.TrimStart (new char[0]).Length != 0) {
						ADVManager.loadline++;

						// The label matches only when the trimmed line is exactly the label text,
						// so a longer label that contains it does not match.
						if (temp.IndexOf (ADVManager.replayLabel) != -1 && temp.Trim ().Length == ADVManager.replayLabel.Length) {
							ADVManager.loadline++;
							replayLabelFlag = true;
						}
						if (temp.Substring (0, 1) == ";") {
							continue;
						}
						if (temp.Substring (0, 1) == "*") {
							continue;
						}
						if (temp.Substring (0, 1) == "#") {
							continue;
						}
						if (temp.Substring (0, 1) == "@") {
							continue;
						}
						if (temp.Substring (0, 1) == "[") {
							if (!CheckTextInPlayerName (temp)) {
								continue;
							}
						}
						// At the first block start after the label is found, the reader is rebuilt
						// from that line so it is read again, and _loadblock receives the count of
						// blocks before it.
						if (blockCheck) {
							if (replayLabelFlag) {
								string readLine_Loop = temp + "\n" + sr.ReadToEnd ();
								sr = new StringReader (readLine_Loop);
								ADVManager._loadblock = ADVManager.loadblock;
								ADVManager.loadline--;
								break;
							}

							ADVManager.loadblock++;
							blockCheck = false;
						}
						// Rebuilds the reader and skips ahead by loadline - 1 lines, keeping the
						// reader position tied to the loadline count.
						sr = new StringReader (scenarioStrReplay);
						for (int i = 0; i < ADVManager.loadline - 1; i++) {
							sr.ReadLine ();
						}
					} else {
						ADVManager.loadline++;
						blockCheck = true;
					}
				}
				// Lets the following SkipBlock pass load the converted state for _loadblock
				// directly when a converted asset exists.
				quickloadflag = true;

				ADVManager.replayLabel = string.Empty;

				// Rebuilds the scene state for the target block before playback resumes from the
				// label.
				yield return MultiReadScript (ReadScriptMode.SkipBlock, new StringReader (scenarioStr), true);

				ADVManager.skipToPoint = false;

				// Rebuilds the reader over the remaining text so the preload below and the main
				// loop start at the same point.
				string sr_str = sr.ReadToEnd ();
				sr = new StringReader (sr_str);
				// One preload is started to run on its own over the whole script while a second,
				// over the remaining lines, is awaited before playback continues.
				StartCoroutine (CharaPreLoad (new StringReader (scenarioStr), scenarioStr, true));
				yield return CharaPreLoad (new StringReader (sr_str), scenarioStr, false);
				ADVManager._loadline = 0;
				ADVManager._loadblock = 0;
			}

			// Fresh start of a top-level scenario with no saved line, skip or return pending:
			// input stays blocked until the awaited preload of the script finishes.
			if (main && ADVManager._loadline == 0 && !ADVManager.skipToPoint && !ADVManager.advReturn) {
				inputDisable = true;
				StartCoroutine (CharaPreLoad (new StringReader (scenarioStr), scenarioStr, true));
				if (cachewait) {
					filemanager.preload = true;
					cachewait = false;
					QualitySettings.asyncUploadTimeSlice = 1;
					QualitySettings.asyncUploadTimeSlice = 12;
				}
				yield return CharaPreLoad (new StringReader (scenarioStr), scenarioStr, false);
				inputDisable = false;
			}
		}

		// The top-level pass counts lines and blocks from the start of this script.
		if (main) {
			ADVManager.loadblock = 0;
			ADVManager.loadline = 0;
		}
		if (readScriptMode == ReadScriptMode.Normal) {
			if (main && convert) {
				// In Normal the frame rate is uncapped only while the convert flag is set on the
				// top-level pass.
				Application.targetFrameRate = 9999;
			}
		} else if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 9999;
			// Marks a skip as running for other code; the callers clear it after the skip pass
			// returns.
			ADVManager.skipToPoint = true;
		}

		//QuickLoadで読込んだ時の対応
		if (readScriptMode == ReadScriptMode.Normal && main && (ADVManager._loadline != 0 || ADVManager._loadblock != 0)) {
			// A saved block number makes the following SkipBlock pass try the converted-state
			// shortcut.
			if (ADVManager._loadblock != 0) {
				quickloadflag = true;
			}
			// skipToPointLine takes the saved line so the line-based fallback below can skip that
			// many lines.
			ADVManager.skipToPoint = true;
			ADVManager.skipToPointLine = ADVManager._loadline;
			// Rebuilds the scene state up to the saved point before the reader is moved there.
			yield return MultiReadScript (ReadScriptMode.SkipBlock, new StringReader (scenarioStr), true);

			// loadblock restarts at 0 so the walk below can count blocks up to skipToPointBlock.
			ADVManager.loadblock = 0;
			ADVManager.skipToPointBlock = ADVManager._loadblock;

			// Block-based restore: walks the text counting blocks the same way as the replay walk,
			// then moves the reader to the line just before the target block.
			if (ADVManager._loadblock != 0) {
				string temp = string.Empty;
				blockCheck = true;
				ADVManager.skipToPointLine = 0;
				string sr_str_2 = sr.ReadToEnd ();
				sr = new StringReader (sr_str_2);
				// Example: with lines "A", "", "B" and skipToPointBlock 1, "A" opens block 1, the
				// blank line marks a new block, and at "B" the count 1 is reached; loadline drops
				// from 3 to 2.
				while ((temp = sr.ReadLine ()) != null) {
					if (temp.TrimStart (new char[0]).Length != 0) {
						ADVManager.loadline++;
						if (temp.Substring (0, 1) == ";") {
							continue;
						}
						if (temp.Substring (0, 1) == "*") {
							continue;
						}
						if (temp.Substring (0, 1) == "#") {
							continue;
						}
						if (temp.Substring (0, 1) == "@") {
							continue;
						}
						if (temp.Substring (0, 1) == "[") {
							if (!CheckTextInPlayerName (temp)) {
								continue;
							}
						}
						if (blockCheck) {
							if (ADVManager.loadblock >= ADVManager.skipToPointBlock) {
								string readLine_Loop = temp + "\n" + sr.ReadToEnd ();
								sr = new StringReader (readLine_Loop);
								ADVManager.loadline--;
								break;
							}

							ADVManager.loadblock++;
							blockCheck = false;
						}
					} else {
						ADVManager.loadline++;
						blockCheck = true;
					}
				}

				// Rebuilds the reader and skips loadline - 1 lines, then decrements loadline. In
				// the example above this skips "A", leaves the blank line next, and ends with
				// loadline 1, equal to the lines consumed.
				sr = new StringReader (sr_str_2);
				for (int i = 0; i < ADVManager.loadline - 1; i++) {
					sr.ReadLine ();
				}
				ADVManager.loadline--;
			} else {
				// Line-based restore: skips exactly skipToPointLine lines and counts each one, so
				// loadline matches the reader position.
				for (int i = 0; i < ADVManager.skipToPointLine; i++) {
					sr.ReadLine ();
					ADVManager.loadline++;
				}
			}

			// Skip work is over, so the Normal loop below presents again.
			ADVManager.skipToPoint = false;

			string scenarioStr_2 = sr.ReadToEnd ();
			sr = new StringReader (scenarioStr_2);
			// Same pairing as the replay path: a preload over the whole script runs on its own
			// while one over the remaining text is awaited.
			StartCoroutine (CharaPreLoad (new StringReader (scenarioStr), scenarioStr, true));
			yield return CharaPreLoad (new StringReader (scenarioStr_2), scenarioStr, false);
			// Saved positions are cleared so a later call does not resume here again.
			ADVManager._loadline = 0;
			ADVManager._loadblock = 0;
		}

		if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
			// The converted state for this scenario lives in Resources at
			// "scenarioconvert/<name>_conv"; without it the line-by-line skip is used instead.
			TextAsset textAsset = Resources.Load ("scenarioconvert/" + Path.GetFileNameWithoutExtension (ADVManager.scenario) + "_conv") as TextAsset;
			if (textAsset == null) {
				quickloadflag = false;
			}
			// Shortcut: restores the scene from the stored state record instead of replaying the
			// script lines.
			if (quickloadflag) {
				List<GameObject> lightObjList = new List<GameObject> ();
				quickloadflag = false;

				// The asset is a JSON list of records, each a list of twelve strings in the layout
				// the Convert pass writes: character states, X, Y, faces, cheeks, shown
				// characters, stage time, background, CG, BGM, per-channel loop sounds and the
				// window face.
				List<List<string>> list = JsonMapper.ToObject<List<List<string>>> (textAsset.text);
				// _loadblock selects the record; an index beyond the list makes the indexer throw.
				List<string> scenarioList = list [ADVManager._loadblock];
				ADVManager.skipToPointBlock = ADVManager._loadblock;

				// Entries 0 to 4 are indexed per CharaList position, so each stored list needs at
				// least as many items as CharaList.
				List<string[]> scenarioList_CharaState = JsonMapper.ToObject<List<string[]>> (scenarioList [0]);
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					CharaStateDic [ADVManager.CharaList [i]] = scenarioList_CharaState [i];
				}
				List<int> scenarioList_CharaPosX = JsonMapper.ToObject<List<int>> (scenarioList [1]);
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					CharaPosXDic [ADVManager.CharaList [i]] = scenarioList_CharaPosX [i];
				}
				List<int> scenarioList_CharaPosY = JsonMapper.ToObject<List<int>> (scenarioList [2]);
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					CharaPosYDic [ADVManager.CharaList [i]] = scenarioList_CharaPosY [i];
				}
				List<int> scenarioList_CharaFace = JsonMapper.ToObject<List<int>> (scenarioList [3]);
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					CharaFaceDic [ADVManager.CharaList [i]] = scenarioList_CharaFace [i];
				}
				List<int> scenarioList_CharaCheek = JsonMapper.ToObject<List<int>> (scenarioList [4]);
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					CharaCheekDic [ADVManager.CharaList [i]] = scenarioList_CharaCheek [i];
				}
				// The remaining entries replace the locals and fields the normal skip would have
				// built line by line.
				chara_names = JsonMapper.ToObject<List<string>> (scenarioList [5]);
				stagetime = scenarioList [6];
				loadbg = scenarioList [7];
				loadcg = scenarioList [8];
				quick_bgm_name = scenarioList [9];
				loadbgmfadeoutTime = JsonMapper.ToObject<string[]> (scenarioList [10]);
				windowface = scenarioList [11];

				Texture2D temp_bg_test = null;
				Sprite temp_bg_sprite_test = null;

				for (int i = 0; i < chara_names.Count; i++) {
					// One placeholder per shown character is made in chara_names order so sibling
					// order gives draw order; a placeholder whose name matches a CharaList entry
					// is named "chara<index>".
					GameObject charaPrefab = Instantiate (emptyGameObj, new Vector3 (0, 0, 0), transform.rotation) as GameObject;
					for (int o = 0; o < ADVManager.CharaList.Count; o++) {
						if (ADVManager.CharaList [o] == chara_names [i]) {
							charaPrefab.name = "chara" + o;
							break;
						}
					}
					if (chara_names [i] == windowface) {
						charaPrefab.transform.SetParent (_windowCharaLayer.transform, false);
					} else {
						charaPrefab.transform.SetParent (_CharaLayer.transform, false);
					}
					charaPrefab.transform.localScale = new Vector3 (1, 1, 1);
				}

				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					// GameObject.Find searches the active scene by name, so the placeholders
					// created above are found here and stored in CharaObjects.
					if (GameObject.Find ("chara" + i)) {
						CharaObjects [i] = GameObject.Find ("chara" + i);
					}
				}
				// Builds the real bust-up for every character; GetBustUpFileName returns null for
				// a character with nothing to show, which leaves both object slots null.
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {

					string bustupfilename_2 = string.Empty;
					string bustupfacefilename_2 = string.Empty;
					GameObject prefabobj_test = null;
					GameObject faceobj_test = null;
					bustupfilename_2 = GetBustUpFileName (i);
					bustupfacefilename_2 = GetBustUpFaceFileName (i);

					if (bustupfilename_2 != null) {
						if (bustupfacefilename_2 == null || bustupfacefilename_2 == string.Empty) {
							// Without its own face file a character uses the body name plus
							// "_face", for example "rin.prefab" gives "rin_face.prefab".
							bustupfacefilename_2 = Path.GetFileNameWithoutExtension (bustupfilename_2) + "_face" + Path.GetExtension (bustupfilename_2);
						}

						// Prefab bust-ups build a body and a separate face object; other files are
						// shown as a plain image on charaprefab.
						if (Path.GetExtension (bustupfilename_2).ToUpper () == ".PREFAB") {
							GameObject temp_face_prefab_2 = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bustupfilename_2));
							GameObject temp_face_prefab_2_face = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bustupfacefilename_2));

							if (temp_face_prefab_2 != null) {
								// The face is built before the body; the body goes into
								// lightObjList and stays inactive so all characters appear
								// together once loading is done.
								faceobj_test = GetAndInstantiateFaceObject (i, temp_face_prefab_2_face, false, false);
								ADVManager.FaceObjDic [ADVManager.CharaList [i]] = temp_face_prefab_2_face;

								prefabobj_test = GetAndInstantiateBustUpObject (i, 0, 0, temp_face_prefab_2, false, false);
								ADVManager.BodyObjDic [ADVManager.CharaList [i]] = temp_face_prefab_2;
								lightObjList.Add (prefabobj_test);
								prefabobj_test.SetActive (false);
								if (faceobj_test != null) {
									ChangeFace advMangerChangeFace = faceobj_test.GetComponent<ChangeFace> ();
									ChangeCheek advMangerChangeCheek = null;
									if (faceobj_test.transform.Find ("cheek") != null) {
										advMangerChangeCheek = faceobj_test.transform.Find ("cheek").GetComponent<ChangeCheek> ();
									}

									//エリスなど顔の見えるCharacterを可能に
									if (advMangerChangeFace == null) {
										// Without ChangeFace on the face object, the face is drawn
										// through the body's base/face component and its range is
										// set on the nested path; otherwise the face object is
										// parented under the body's base.
										prefabobj_test.transform.Find ("base/face").GetComponent<charatest> ().SetRawImage (faceobj_test);
										faceobj_test.transform.Find ("Canvas/chara/base/face").GetComponent<ChangeFace> ().face_range = CharaFaceDic [ADVManager.CharaList [i]];
									} else {
										advMangerChangeFace.face_range = CharaFaceDic [ADVManager.CharaList [i]];
										faceobj_test.transform.SetParent (prefabobj_test.transform.Find ("base").transform, false);
									}
									if (advMangerChangeCheek == null) {
										faceobj_test.transform.Find ("Canvas/chara/base/cheek").GetComponent<ChangeCheek> ().cheek_range = CharaCheekDic [ADVManager.CharaList [i]];
									} else {
										advMangerChangeCheek.cheek_range = CharaCheekDic [ADVManager.CharaList [i]];
									}
								}
							}
						} else {

							Texture2D tex_2 = null;
							Sprite sprite_test = null;

							if (bustupfilename_2 != null) {
								if (filemanager.FileExists (bustupfilename_2)) {
									// The request is polled in a loop with no yield, so this frame
									// stalls until the download is done.
									WWW www_test = new WWW (FileManager.URI + filemanager.CharaFilePath (bustupfilename_2));
									using (www_test) {
										while (!www_test.isDone) {
										}
										// The 2x2 size is only a starting size; LoadImage resizes
										// the texture to the decoded image.
										tex_2 = new Texture2D (2, 2, TextureFormat.RGBA32, false);
										tex_2.LoadImage (www_test.bytes);
									}
								} else {
									tex_2 = null;
									sprite_test = Resources.Load<Sprite> ("chara/" + Path.GetFileNameWithoutExtension (bustupfilename_2));
								}
							} else {
								tex_2 = null;
							}

							// Image bust-ups use the shared charaprefab and take a sprite from the
							// file's texture or, when no file exists, from Resources.
							prefabobj_test = GetAndInstantiateBustUpObject (i, 0, 0, charaprefab, false, false);
							Image image_bustup_2 = prefabobj_test.GetComponent<Image> ();

							if (bustupfilename_2 != null) {
								if (tex_2 != null) {
									image_bustup_2.sprite = Sprite.Create (tex_2, new Rect (0, 0, tex_2.width, tex_2.height), Vector2.zero);
								} else {
									image_bustup_2.sprite = sprite_test;
								}
							}
							// SetNativeSize sizes the image to the sprite's pixel size.
							image_bustup_2.SetNativeSize ();
						}

						if (prefabobj_test != null) {
							// Only X is restored from the record on this path.
							prefabobj_test.transform.SetLocalPositionX (CharaPosXDic [ADVManager.CharaList [i]]);

							var canvasgroup_test = prefabobj_test.GetComponent<CanvasGroup> ();
						}
					}
					CharaObjects [i] = prefabobj_test;
					CharaFaceObjects [i] = faceobj_test;
				}

				// One frame is yielded after the characters are built and before the background is
				// loaded.
				yield return null;

				// The stage time is placed before the extension: background "park.png" with stage
				// time "2" looks up "park2.png", with "park.png" as the plain name.
				string bgname_root_test = Path.GetFileNameWithoutExtension (loadbg) + stagetime + Path.GetExtension (loadbg);
				string bgname_read_test = Path.GetFileNameWithoutExtension (loadbg) + Path.GetExtension (loadbg);
				Texture2D_Sprite BGSpriteResult_test = GetTexture2D_Sprite_BG (bgname_root_test, bgname_read_test);
				temp_bg_test = BGSpriteResult_test.texture;
				temp_bg_sprite_test = BGSpriteResult_test.sprite;
				// Starts fully visible with the previous image cleared; if neither a texture nor a
				// sprite is found, alpha drops to 0 so the background is hidden.
				bgimage.color = new Color (1, 1, 1, 1); 
				bgimage_prev.sprite = null;
				bgimage_prev.enabled = false;

				if (temp_bg_test != null) {
					bgimage.sprite = Sprite.Create (temp_bg_test, new Rect (0, 0, temp_bg_test.width, temp_bg_test.height), Vector2.zero);
				} else if (temp_bg_sprite_test != null) {
					bgimage.sprite = temp_bg_sprite_test;
				} 
				bgimage.SetNativeSize ();
				if (temp_bg_test == null && temp_bg_sprite_test == null) {
					bgimage.color = new Color (1, 1, 1, 0); 
				}

				// A null or empty CG name leaves the CG layer untouched.
				if (loadcg != null && loadcg != string.Empty) {
					Texture2D tempCG_test = null;
					Sprite tempCGSp_test = null;

					Texture2D_Sprite CGSpriteResult_test = GetTexture2D_Sprite_CG (loadcg);
					tempCG_test = CGSpriteResult_test.texture;
					tempCGSp_test = CGSpriteResult_test.sprite;

					if (tempCG_test != null) {
						cgimage_prev.sprite = null;
						cgimage_prev.enabled = false;
						cgimage.color = new Color (1, 1, 1, 1); 
						cgimage.sprite = Sprite.Create (tempCG_test, new Rect (0, 0, tempCG_test.width, tempCG_test.height), Vector2.zero);
						cgimage.SetNativeSize ();
					} else if (tempCGSp_test != null) {
						cgimage_prev.sprite = null;
						cgimage_prev.enabled = false;
						cgimage.color = new Color (1, 1, 1, 1); 
						cgimage.sprite = tempCGSp_test;
						cgimage.SetNativeSize ();
					}
				} 

				// An empty stored BGM name means no music is started.
				if (quick_bgm_name != string.Empty) {
					StartCoroutine (audiomanager.PlayBGM (quick_bgm_name, false, true, true));
				} 
				// Each non-empty slot restarts its loop sound on the channel equal to its index.
				for (int j = 0; j < loadbgmfadeoutTime.Length; j++) {
					if (loadbgmfadeoutTime [j] != null && loadbgmfadeoutTime [j] != string.Empty) {
						StartCoroutine (audiomanager.PlayLSE (loadbgmfadeoutTime [j], j));
					}
				}

				// All prefab bodies become active in the same frame so they appear together.
				for (int j = 0; j < lightObjList.Count; j++) {
					lightObjList [j].SetActive (true);
				}

				yield return null;

				lightObjList.Clear ();
				// Restores the normal frame pacing that the skip pass uncapped.
				QualitySettings.vSyncCount = 1;
				Application.targetFrameRate = 60;
				ADVManager.skipToPointLineFlag = false;
				Destroy (emptyGameObj);
				// The shortcut ends the pass here, so the line loop and the rebuild after it never
				// run.
				yield break;
			}
		}

		// Main loop: one script line per iteration, with continue used heavily so each handled
		// line skips the handlers below it.
		while ((readLine = sr.ReadLine ()) != null) {
			// wait is per line; handlers set it and Wait consumes it on the same line.
			wait = 0;

			if (main) {
				if (readScriptMode == ReadScriptMode.Normal) {
					// loadline is the 1-based number of the line just read in the top-level Normal
					// pass; save points, the backlog and read marks are built from it.
					ADVManager.loadline++;

					if (ADVManager.advReturn) {
						if (ADVManager.loadline < ADVManager.advReturnLine) {
							continue;
						}

						// skipCheckStr is reset to the text that remains after the return point.
						skipCheckStr = sr.ReadToEnd ();
						sr = new StringReader (skipCheckStr);

						ADVManager.advReturn = false;
					}
					// fpschanged follows the skip flag so frame settings are written only when
					// skip turns on or off.
					if (!fpschanged && ADVManager.skip) {
						QualitySettings.vSyncCount = 1;
						Application.targetFrameRate = 30;
						fpschanged = true;
					} else if (fpschanged && !ADVManager.skip) {
						QualitySettings.vSyncCount = 1;
						Application.targetFrameRate = 30;
						fpschanged = false;
					}
				}

				if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
					QualitySettings.vSyncCount = 0;
					Application.targetFrameRate = 9999;

					// Counted for every line read by the top-level skip or convert pass.
					emptyCounter++;
				}
			}

			// A blank line ends a block; in skip modes it makes the next content line a block
			// start for the block count. The else branch only sees lines with at least one
			// character, so Substring(0, 1) below cannot fail.
			if (readLine.TrimStart (new char[0]).Length == 0) {
				if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
					blockCheck = true;
				}
			} else {
				Debug.Log ("welletec8ios  tmp  " + readLine);

				//ラベルが指定された場合に続きから再生を行う
				if (target != null) {
					// In skip and convert passes the first pending target restarts reading from
					// the top so the label search covers the whole script.
					if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
						if (!targetcheck) {
							targetcheck = true;
							sr = new StringReader (scenarioStr);
							continue;
						}
					}
					// A target beginning with '*' is matched against the part of a line before
					// '|', for example "*end" matches the line "*end|Finale".
					if (target.Substring (0, 1) == "*") {
						if (target == readLine.Split (new char[] { '|' }) [0]) {
							target = null;
							if (readScriptMode == ReadScriptMode.Normal) {
								string sr_target = sr.ReadToEnd ();
								sr = new StringReader (sr_target);
								yield return CharaPreLoad (new StringReader (sr_target), scenarioStr, false);
							}
						} else {
							// In Normal a missed label restarts from the top once, with loadline
							// reset, so a jump back to an earlier label is found; lines are
							// skipped until it matches.
							if (readScriptMode == ReadScriptMode.Normal && !targetcheck) {
								ADVManager.loadline = 0;
								targetcheck = true;
								sr = new StringReader (scenarioStr);
							}
							continue;
						}
					} else {
						// A target without '*' is dropped and the line is processed normally.
						target = null;
					}
					// Reached only after a match or a dropped target, ready for the next jump.
					targetcheck = false;
				}

				// //と#から始まる場合は実行しない
				if (readLine.Substring (0, 1) == ";") {
					continue;
				}
				if (readLine.Substring (0, 1) == "*") {
					continue;
				}
				if (readLine.Substring (0, 1) == "#") {
					continue;
				}
				//文章が＠から始まる場合は命令文として実行する
				if (readLine.Substring (0, 1) == "@") {
					// '@' lines set variables and flags; name and text are cleared first, and the
					// final continue keeps them out of the bracket and text handlers.
					charaname.text = string.Empty;
					maintext.gameObject.SetActive (false);
					maintext.text = string.Empty;
					maintext.gameObject.SetActive (true);

					// Each '@' parameter is found by its " name" position, and GetNameEqual reads
					// its value from the text from there to the end of the line.
					if (readLine.IndexOf ("@varadd ") != -1) {
						int pos = readLine.IndexOf (" value");
						string temp01 = readLine.Substring (pos, readLine.Length - pos);
						temp01 = GetNameEqual (temp01, 0);

						int result = 0;
						int.TryParse (temp01, out result);

					}

					//タイトルを表示するため、シナリオにつける名前
					if (readLine.IndexOf ("@scenariotitle ") != -1) {
						// The title is stored on every matching line and is copied into each
						// backlog entry.
						int pos = readLine.IndexOf (" label");
						string temp01 = readLine.Substring (pos, readLine.Length - pos);
						temp01 = GetNameEqual (temp01, 0);
						ADVManager.scenarioTitle = temp01;
					}
					// Marks the given label as read in AlreadyRead_Scenario with the value 1.
					if (readLine.IndexOf ("@replayflag ") != -1) {
						int pos = readLine.IndexOf (" label");
						string temp01 = readLine.Substring (pos, readLine.Length - pos);
						temp01 = GetNameEqual (temp01, 0);
						ADVManager.AlreadyRead_Scenario [temp01] = 1;
					}
					if (readLine.IndexOf ("@battleflag ") != -1) {
						int pos = readLine.IndexOf (" label");
						string temp01 = readLine.Substring (pos, readLine.Length - pos);
						temp01 = GetNameEqual (temp01, 0);
						ADVManager.AlreadyRead_Battle [temp01] = 1;
					}
					// flag is optional, but scenario, label, month, day and times must be present:
					// a missing one gives position -1 and Substring throws.
					if (readLine.IndexOf ("@seljumpregister ") != -1) {

						// The values are held in static fields and copied into the backlog with
						// each text block.
						int pos = 0;
						if (readLine.IndexOf (" flag") != -1) {
							pos = readLine.IndexOf (" flag");
							string temp01 = readLine.Substring (pos, readLine.Length - pos);
							temp01 = GetNameEqual (temp01, 0);
							ADVManager.selJumpFlag = temp01;
						}

						pos = readLine.IndexOf (" scenario");
						string temp02 = readLine.Substring (pos, readLine.Length - pos);
						temp02 = GetNameEqual (temp02, 0);
						ADVManager.selJumpScenario = temp02;

						pos = readLine.IndexOf (" label");
						string temp03 = readLine.Substring (pos, readLine.Length - pos);
						temp03 = GetNameEqual (temp03, 0);
						ADVManager.selJumpLabel = temp03;

						// int.TryParse sets its out value to 0 on failure, so a value such as
						// "month=abc" stores 0, not the -1 set just before.
						pos = readLine.IndexOf (" month");
						string temp04 = readLine.Substring (pos, readLine.Length - pos);
						temp04 = GetNameEqual (temp04, 0);
						int result = -1;
						int.TryParse (temp04, out result);
						ADVManager.selJump_date_month = result;

						pos = readLine.IndexOf (" day");
						string temp05 = readLine.Substring (pos, readLine.Length - pos);
						temp05 = GetNameEqual (temp05, 0);
						result = -1;
						int.TryParse (temp05, out result);
						ADVManager.selJump_date_day = result;

						pos = readLine.IndexOf (" times");
						string temp06 = readLine.Substring (pos, readLine.Length - pos);
						temp06 = GetNameEqual (temp06, 0);
						result = -1;
						int.TryParse (temp06, out result);
						ADVManager.selJump_date_time = result;

					}
					// Marks the given var as set in AlreadyRead_SelectJump.
					if (readLine.IndexOf ("@seljumpflag ") != -1) {

						int pos = readLine.IndexOf (" var");
						string temp00 = readLine.Substring (pos, readLine.Length - pos);
						temp00 = GetNameEqual (temp00, 0);
						ADVManager.AlreadyRead_SelectJump [temp00] = 1;

					}
					if (readLine.IndexOf ("@awordtrophy ") != -1) {

						int pos = readLine.IndexOf (" value");
						string temp00 = readLine.Substring (pos, readLine.Length - pos);
						temp00 = GetNameEqual (temp00, 0);
						int result = -1;
						int.TryParse (temp00, out result);

					} 
					// '@' lines never reach the later handlers.
					continue;
				}
				//文章が[から始まる場合は【】以外Messageの命令に使う
				if (readLine.Substring (0, 1) == "[" && !CheckTextInPlayerName (readLine)) {

					// Bracket commands: lines starting with '[' that CheckTextInPlayerName does
					// not accept. Name and text are cleared before the command runs.
					charaname.text = string.Empty;
					maintext.gameObject.SetActive (false);
					maintext.text = string.Empty;
					maintext.gameObject.SetActive (true);

					// Holds the movie file name parsed from " file" or " storage".
					string replayEndJump = string.Empty;

					if (readScriptMode == ReadScriptMode.Normal) {
						// Replay modes end at their end tag: [replayend] in scene replay,
						// [stillreplayend] in still replay. Both clear audio and images and go to
						// the menu through the Stopover scene.
						if (!ADVManager.isNormalPlay) {

							if (!ADVManager.isStillRePlay) {
								if (readLine.IndexOf ("[replayend]") != -1) {
									audiomanager.StopAllAudio ();
									yield return AllImageDelete ("[allimage delete]");
									Stopover.nextScene = "SceneReplayRoom";
									Stopover.nowloading = true;
									SceneManager.LoadScene ("Stopover");
									yield break;
								}
							} else {
								if (readLine.IndexOf ("[stillreplayend]") != -1) {
									audiomanager.StopAllAudio ();
									yield return AllImageDelete ("[allimage delete]");
									ADVManager.isStillRePlay = false;
									Stopover.nextScene = "CGmode";
									Stopover.nowloading = true;
									SceneManager.LoadScene ("Stopover");
									yield break;
								}
							}
						}

						// A movie marks itself seen and sets advReturn to the next line, then the
						// Movie scene loads with "Main" as its next scene and this coroutine ends.
						// " file" is checked before " storage".
						if (readLine.IndexOf ("[movie ") != -1) {
							if (readLine.IndexOf (" file") != -1) {
								int pos = readLine.IndexOf (" file");
								replayEndJump = readLine.Substring (pos, readLine.Length - pos);
								replayEndJump = GetNameEqual (replayEndJump, 0);
								ADVManager.AlreadyRead_Movie [Path.GetFileNameWithoutExtension (replayEndJump)] = 1;
								ADVManager.advReturn = true;
								ADVManager.advReturnLine = ADVManager.loadline + 1;
								Movie.nextscene = "Main";
								SceneManager.LoadSceneAsync ("Movie");

								yield break;
							} else if (readLine.IndexOf (" storage") != -1) {
								int pos = readLine.IndexOf (" storage");
								replayEndJump = readLine.Substring (pos, readLine.Length - pos);
								replayEndJump = GetNameEqual (replayEndJump, 0);
								ADVManager.AlreadyRead_Movie [Path.GetFileNameWithoutExtension (replayEndJump)] = 1;
								ADVManager.advReturn = true;
								ADVManager.advReturnLine = ADVManager.loadline + 1;
								Movie.nextscene = "Main";
								SceneManager.LoadSceneAsync ("Movie");

								yield break;
							}
						}

						// Name entry ends this coroutine and resumes at the next line on return,
						// unless isSkipNameEdit is set.
						if (!isSkipNameEdit) {
							if (readLine.IndexOf ("[name_edit]") != -1) {
								audiomanager.StopAllAudio ();
								ADVManager.advReturn = true;
								ADVManager.advReturnLine = ADVManager.loadline + 1;
								Stopover.nextScene = "ChangeName";
								Stopover.nowloading = true;
								SceneManager.LoadScene ("Stopover");
								yield break;
							}
						}

						// The catch effect is awaited before the line continues to the handlers
						// below.
						if (readLine.IndexOf ("[aicatch]") != -1) {
							yield return AiCatchCoroutine ();
						}
						// messageoff and messageon are separate checks, so a line that holds both
						// hides and then shows the message window.
						if (readLine.IndexOf ("[messageoff]") != -1) {
							messagescript.MessageHide ();
						} if (readLine.IndexOf ("[messageon]") != -1) {
							messagescript.MessageShow ();
						}
						// Forced auto turns on and ends any skip or forced skip.
						if (readLine.IndexOf ("[autoon]") != -1) {
							StartCoroutine (autoskipscript.AutoSkipShow ());
							ADVManager.forceauto = true;
							ADVManager.skip = false;
							skipend = true;
							ADVManager.forceskip = false;
						}
						if (readLine.IndexOf ("[autooff]") != -1) {
							StartCoroutine (autoskipscript.AutoSkipHide ());
							ADVManager.forceauto = false;
						}
						// enterbreak is cleared again when each new text block starts.
						if (readLine.IndexOf ("[enterlock]") != -1) {
							enterbreak = true;
						}
						if (readLine.IndexOf ("[enterunlock]") != -1) {
							enterbreak = false;
						}

						// Ends skip and auto, optionally runs an EV command from evfile, then
						// plays the voice and waits for it to end before all images are cleared.
						if (readLine.IndexOf ("[clearvoice ") != -1) {
							ADVManager.skip = false;
							skipend = true;
							ADVManager.auto = false;
							autoend = true;
							if (readLine.IndexOf (" evfile=") != -1) {
								int pos = readLine.IndexOf (" evfile");
								string evfile = readLine.Substring (pos, readLine.Length - pos);
								evfile = GetNameEqual (evfile, 0);
								yield return EVFunc ("[" + evfile + "]");
							}
							// Image clearing happens only when a voice is given.
							if (readLine.IndexOf (" voice=") != -1) {
								int pos = readLine.IndexOf (" voice");
								string filename = readLine.Substring (pos, readLine.Length - pos);
								filename = GetNameEqual (filename, 0);

								string filename_test = string.Empty;
								// A voice name without an extension gets ".wav", for example
								// "v001" becomes "v001.wav".
								if (Path.GetExtension (filename) == string.Empty) {
									filename_test = filename + ".wav";
								} else {
									filename_test = filename;
								}

								string character_test = string.Empty;
								if (readLine.IndexOf (" chara=") != -1) {
									pos = readLine.IndexOf (" chara");
									string character = readLine.Substring (pos, readLine.Length - pos);
									character = GetNameEqual (character, 0);
									character_test = character;
								}
								if (character_test != string.Empty) {
									yield return audiomanager.PlayVoice (filename_test, character_test, 0);
								} else {
									yield return audiomanager.PlayVoice (filename_test, string.Empty, 0);
								}
								// Waits until the voice is not playing and its time is back to 0.
								while (audiomanager.GetVoiceisPlay (0) || audiomanager.GetVoiceTime (0) != 0f) {
									yield return null;
								}
								yield return AllImageDelete ("[allimage delete]");
							}
						}
						// month, day and times are required; each is parsed into the static date
						// fields, and a value that does not parse stores 0.
						if (readLine.IndexOf ("[datecutin ") != -1) {

							int pos = readLine.IndexOf (" month");
							string month = readLine.Substring (pos, readLine.Length - pos);
							month = GetNameEqual (month, 0);
							int.TryParse (month, out ADVManager.date_month);

							pos = readLine.IndexOf (" day");
							string day = readLine.Substring (pos, readLine.Length - pos);
							day = GetNameEqual (day, 0);
							int.TryParse (day, out ADVManager.date_day);

							pos = readLine.IndexOf (" times");
							string times = readLine.Substring (pos, readLine.Length - pos);
							times = GetNameEqual (times, 0);
							int.TryParse (times, out ADVManager.date_time);

							// The date cut-in stays up for at most 305 frames, or until a
							// single-touch begin, Return, the "Circle" button or a left click.
							DateCutIn.SetActive (true);
							for (int i = 0; i < 305; i++) {
								if ((Input.touchCount == 1 && Input.touches [0].phase == TouchPhase.Began)
								    || Input.GetKeyDown (KeyCode.Return)
								    || Input.GetButtonDown ("Circle")
								    || Input.GetMouseButtonDown (0)) {
									break;
								} else {
									yield return null;
								}
							}
							DateCutIn.SetActive (false);
						}
					}

					// Normal runs the CacheClear coroutine; the other modes collect garbage and
					// unload unused assets directly.
					if (readLine.IndexOf ("[cacheclear]") != -1) {
						if (readScriptMode == ReadScriptMode.Normal) {
							yield return CacheClear ();
						}
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							System.GC.Collect ();
							Resources.UnloadUnusedAssets ();
						}
					}

					// In Normal the current screen is captured first; while begintrans is true,
					// visual commands are queued in coroutineList instead of running.
					if (readLine.IndexOf ("[begintrans") != -1) {
						if (readScriptMode == ReadScriptMode.Normal) {
							transition.gameObject.SetActive (true);									
							yield return transition.SetPrevRenderTexture ();
							transition.gameObject.SetActive (false);
						}
						begintrans = true;
					}
					// Ends a transition: queued coroutines all start together and the queue is
					// cleared.
					if (readLine.IndexOf ("[endtrans") != -1) {
						begintrans = false;
						int charablack_time = 0;
						if (readScriptMode == ReadScriptMode.Normal) {
							for (int i = 0; i < coroutineList.Count; i++) {
								StartCoroutine (coroutineList [i]);
							}
							coroutineList.Clear ();

							// universal needs " rule"; with an integer " time" the rule transition
							// is run and awaited between the transition and alpha layers.
							if (readLine.IndexOf (" universal") != -1) {
								ADVManager.universal = true;
								int pos = readLine.IndexOf (" rule");
								string rule = readLine.Substring (pos, readLine.Length - pos);
								rule = GetNameEqual (rule, 0);
								string rule_re = rule;

								if (readLine.IndexOf (" time") != -1) {
									pos = readLine.IndexOf (" time");
									string time = readLine.Substring (pos, readLine.Length - pos);
									time = GetNameEqual (time, 0);

									int timeValue = 0;
									bool result = int.TryParse (time, out timeValue);
									if (result) {
										transition.gameObject.SetActive (true);
										alphaTransition.SetActive (true);

										yield return transition.StartTransition (rule_re, new Color (0, 0, 0, 0), timeValue);

										transition.gameObject.SetActive (false);
										alphaTransition.SetActive (false);
									}
								}
								ADVManager.universal = false;
							}
						}

						// time and wait are added together: " time=500" with " wait=300" gives
						// wait 800. Without " wait" the line's wait value stays 0.
						if (readLine.IndexOf (" time") != -1) {
							int pos = readLine.IndexOf (" time");
							string time = readLine.Substring (pos, readLine.Length - pos);
							time = GetNameEqual (time, 0);

							int timeValue = 0;
							bool result = int.TryParse (time, out timeValue);
							if (result) {
								charablack_time = timeValue;
							}
						}

						if (readLine.IndexOf (" wait") != -1) {
							int pos = readLine.IndexOf (" wait");
							string waitStr = readLine.Substring (pos, readLine.Length - pos);
							waitStr = GetNameEqual (waitStr, 0);

							int waitValue = 0;
							bool result = int.TryParse (waitStr, out waitValue);
							if (result) {
								wait = waitValue;
							}

							wait = charablack_time + wait;
						}

					}

					// Takes the command name: text after the first '[', before the first space and
					// before ']'. Example "[bg file=a.png]" gives "bg".
					string tempLine = readLine.TrimStart (new char[0]);
					string[] tempData = tempLine.Split (new char[] { '[' });
					tempLine = tempData [1];
					tempData = tempLine.Split (new char[] { ' ' });
					tempLine = tempData [0];
					tempData = tempLine.Split (new char[] { ']' });
					tempLine = tempData [0];

					// ParseMacro maps the command name to replacement script text, or to an empty
					// string when there is none.
					tempLine = ParseMacro (tempLine);

					//変換した場合はMultiReadScriptで再度回す。
					if (tempLine != string.Empty) {
						// The expanded text runs as a non-main sub-script in the same mode, except
						// SkipLine, which becomes SkipBlock; the original line then still goes
						// through the handlers below.
						StringReader sr_backup = new StringReader (tempLine);

						if (readScriptMode == ReadScriptMode.Normal) {
							yield return MultiReadScript (ReadScriptMode.Normal, sr_backup, false);
						} 
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
							yield return MultiReadScript (ReadScriptMode.SkipBlock, sr_backup, false);
						}
						if (readScriptMode == ReadScriptMode.Convert) {
							yield return MultiReadScript (ReadScriptMode.Convert, sr_backup, false, scenariofilename);
						}
					}

					// Choices and jumps are handled only in Normal and only while convert is off.
					if (readScriptMode == ReadScriptMode.Normal) {
						if (!convert) {
							// Each [seladd] adds one option to four parallel lists so their
							// indices line up: text, target (null if none), trust value (0 if
							// none) and trust target (trustTarget if none).
							if (readLine.IndexOf ("[seladd") != -1) {
								// Remembers the line of the first option; a save taken while the
								// choice is shown uses selline - 1, so loading shows the options
								// again.
								if (selline == 0) {
									selline = ADVManager.loadline;
								}
								string selectText = string.Empty;
								string[] selectData = null;

								if (readLine.IndexOf (" text=") != -1) {
									int pos = readLine.IndexOf (" text=");
									selectText = readLine.Substring (pos, readLine.Length - pos);
									selectText = GetNameEqual (selectText, 1);
									seltextList.Add (selectText);
								} else {
									seltextList.Add (string.Empty);
								}

								if (readLine.IndexOf (" target=") != -1) {
									int pos = readLine.IndexOf (" target=");
									selectText = readLine.Substring (pos, readLine.Length - pos);
									selectText = GetNameEqual (selectText, 0);
									seltargetList.Add (selectText);
								} else {
									seltargetList.Add (null);
								}

								if (readLine.IndexOf (" trustadd=") != -1) {
									int pos = readLine.IndexOf (" trustadd=");
									selectText = readLine.Substring (pos, readLine.Length - pos);
									selectText = GetNameEqual (selectText, 0);
									int result = 0;
									int.TryParse (selectText, out result);
									seltrustList.Add (result);
								} else {
									seltrustList.Add (0);
								}

								if (readLine.IndexOf (" trustno=") != -1) {
									int pos = readLine.IndexOf (" trustno=");
									selectText = readLine.Substring (pos, readLine.Length - pos);
									selectText = GetNameEqual (selectText, 0);
									int result = 0;
									int.TryParse (selectText, out result);
									seltrustTargetList.Add (result);
								} else {
									seltrustTargetList.Add (trustTarget);
								}

								continue;
							} else if (readLine.IndexOf ("[select") != -1) {
								ADVManager.select = true;
								SetSelectButton ();
								ADVManager.saveloadline = selline - 1;
								while (ADVManager.select) {
									if (sceneback) {
										sceneback = false;
										inputDisable = false;
									}
									if (skipend_afterfuncFlag) {
										SkipEndAfterFunction ();
									}
									yield return null;
								}

								selline = 0;
								seltextList.Clear ();
								seltargetList.Clear ();
								seltrustList.Clear ();
								seltrustTargetList.Clear ();
								continue;
							}
						}

						if (!convert) {
							// [next] with file or storage starts the named scenario as a new
							// ReadScript coroutine and ends this one; with eval it falls through
							// without jumping.
							if (readLine.IndexOf ("[next") != -1) {
								string nextScript = string.Empty;
								string[] nextData = null;

								if (readLine.IndexOf (" file") != -1) {
									if (readLine.IndexOf ("eval=") != -1) {
										int ne = readLine.IndexOf (" eval");
										nextScript = readLine.Substring (ne, readLine.Length - ne);
										nextScript = GetNameEqual (nextScript, 0);
									} else {
										int ne = readLine.IndexOf (" file");
										nextScript = readLine.Substring (ne, readLine.Length - ne);
										nextScript = GetNameEqual (nextScript, 0);
										// During Reminiscence the coroutine ends without starting
										// the next scenario.
										if (!ADVManager.Reminiscence) {
											StartCoroutine (ReadScript (nextScript));
										}
										yield break; 
									}
								} else if (readLine.IndexOf (" storage") != -1) {
									if (readLine.IndexOf ("eval=") != -1) {
										int ne = readLine.IndexOf (" eval");
										nextScript = readLine.Substring (ne, readLine.Length - ne);
										nextScript = GetNameEqual (nextScript, 0);
									} else {
										int ne = readLine.IndexOf (" storage");
										nextScript = readLine.Substring (ne, readLine.Length - ne);
										nextScript = GetNameEqual (nextScript, 0);
										if (!ADVManager.Reminiscence) {
											StartCoroutine (ReadScript (nextScript));
										}
										yield break;
									}
								} else if (readLine.IndexOf (" target") != -1) {

									// This form jumps only when the player's name differs from
									// playerdefaultname.
									if (readLine.IndexOf ("!(f.isDefaultName)") != -1) {
										if (ADVManager.playername != playerdefaultname) {
											int ne = readLine.IndexOf (" target");
											nextScript = readLine.Substring (ne, readLine.Length - ne);
											nextScript = GetNameEqual (nextScript, 0);
											target = nextScript;
											continue;
										}

									} else if (readLine.IndexOf ("eval=") != -1) {
										// The eval value is looked up in BoolDic; a missing key
										// counts as false, so no jump happens.
										int ne = readLine.IndexOf (" eval");
										nextScript = readLine.Substring (ne, readLine.Length - ne);
										nextScript = GetNameEqual (nextScript, 0);

										bool tempFlag = false;
										ADVManager.BoolDic.TryGetValue (nextScript, out tempFlag);
										if (tempFlag) {
											ne = readLine.IndexOf (" target");
											nextScript = readLine.Substring (ne, readLine.Length - ne);
											nextScript = GetNameEqual (nextScript, 0);
											target = nextScript;
											continue;
										}
									} else {
										// A plain target jump sets target and continues, so the
										// label search starts from the next line.
										int ne = readLine.IndexOf (" target");
										nextScript = readLine.Substring (ne, readLine.Length - ne);

										nextScript = GetNameEqual (nextScript, 0);
										target = nextScript;
										continue;
									}

								}  
							}
						}
					}

					// Convert records the current state at each choice as well as at text blocks,
					// and each record counts as a block.
					if (readScriptMode == ReadScriptMode.Convert && readLine.IndexOf ("[select") != -1 && main) {
						List<string[]> tempStateInitScenarioList = new List<string[]> ();
						for (int i = 0; i < ADVManager.CharaList.Count; i++) {
							tempStateInitScenarioList.Add (CharaStateDic [ADVManager.CharaList [i]]);
						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempStateInitScenarioList));

						List<int> tempPosXInitScenarioList = new List<int> ();
						for (int i = 0; i < ADVManager.CharaList.Count; i++) {
							tempPosXInitScenarioList.Add (CharaPosXDic [ADVManager.CharaList [i]]);
						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempPosXInitScenarioList));

						List<int> tempPosYInitScenarioList = new List<int> ();
						for (int i = 0; i < ADVManager.CharaList.Count; i++) {
							tempPosYInitScenarioList.Add (CharaPosYDic [ADVManager.CharaList [i]]);
						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempPosYInitScenarioList));

						List<int> tempFaceInitScenarioList = new List<int> ();
						for (int i = 0; i < ADVManager.CharaList.Count; i++) {
							tempFaceInitScenarioList.Add (CharaFaceDic [ADVManager.CharaList [i]]);
						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempFaceInitScenarioList));

						List<int> tempCheekInitScenarioList = new List<int> ();
						for (int i = 0; i < ADVManager.CharaList.Count; i++) {
							tempCheekInitScenarioList.Add (CharaCheekDic [ADVManager.CharaList [i]]);
						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempCheekInitScenarioList));

						// Shown characters are stored as "chara<index>" names in the record.
						List<string> tempBustUpInitScenarioList = new List<string> (chara_names);
						for (int i = 0; i < tempBustUpInitScenarioList.Count; i++) {
							for (int o = 0; o < ADVManager.CharaList.Count; o++) {
								if (tempBustUpInitScenarioList [i] == ADVManager.CharaList [o]) {
									tempBustUpInitScenarioList [i] = "chara" + o;
								}
							}

						}
						StateInitScenarioList.Add (JsonMapper.ToJson (tempBustUpInitScenarioList));

						// Indices 6 to 11 of the record: stage time, background, CG, BGM,
						// loop-sound slots as JSON, and the window face.
						StateInitScenarioList.Add (stagetime);
						StateInitScenarioList.Add (loadbg);
						StateInitScenarioList.Add (loadcg);
						StateInitScenarioList.Add (loadbgmConvert);
						StateInitScenarioList.Add (JsonMapper.ToJson (loadbgmfadeoutTime));
						StateInitScenarioList.Add (windowface);

						// A copy is added so clearing the work list does not empty the stored
						// record.
						allScenarioList.Add (new List<string> (StateInitScenarioList));
						StateInitScenarioList.Clear ();

						ADVManager.loadblock++;
					}

					// [env] effects: Normal starts EnvAction for each effect tag found, without
					// waiting; the other modes only apply the final camera position.
					if (readLine.IndexOf ("[env ") != -1) {
						if (readScriptMode == ReadScriptMode.Normal) {
							if (readLine.IndexOf (" ガクガク ") != -1 || readLine.IndexOf (" ガクガク]") != -1) {
								StartCoroutine (EnvAction (readLine, "ガクガク"));
							}
							if (readLine.IndexOf (" ガクガク大 ") != -1 || readLine.IndexOf (" ガクガク大]") != -1) {
								StartCoroutine (EnvAction (readLine, "ガクガク大"));
							}
							if (readLine.IndexOf (" カメラガクガク ") != -1 || readLine.IndexOf (" カメラガクガク]") != -1) {
								StartCoroutine (EnvAction (readLine, "カメラガクガク"));
							}
							if (readLine.IndexOf (" カメラ移動") != -1 || readLine.IndexOf (" カメラ移動]") != -1) {
								StartCoroutine (EnvAction (readLine, "カメラ移動"));
							}
						}
						// xpos, ypos and zpos are stored negated: xpos=120 moves the camera layer
						// to x -120. int.Parse throws if a value is not an integer.
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							if (readLine.IndexOf (" カメラ移動") != -1) {
								if (readLine.IndexOf (" xpos") != -1) {
									int pos = readLine.IndexOf (" xpos");
									string posStr = readLine.Substring (pos, readLine.Length - pos);
									posStr = posStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
									posStr = posStr.Split (new char[] { ' ' }) [0];
									posStr = posStr.Split (new char[] { ']' }) [0];
									float xpos = int.Parse (posStr);
									CameraLayer.transform.SetLocalPositionX (-(int)xpos);
								}
								if (readLine.IndexOf (" ypos") != -1) {
									int pos = readLine.IndexOf (" ypos");
									string posStr = readLine.Substring (pos, readLine.Length - pos);
									posStr = posStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
									posStr = posStr.Split (new char[] { ' ' }) [0];
									posStr = posStr.Split (new char[] { ']' }) [0];
									float ypos = int.Parse (posStr);
									CameraLayer.transform.SetLocalPositionY (-(int)ypos);
								}
								if (readLine.IndexOf (" zpos") != -1) {
									int pos = readLine.IndexOf (" zpos");
									string posStr = readLine.Substring (pos, readLine.Length - pos);
									posStr = posStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
									posStr = posStr.Split (new char[] { ' ' }) [0];
									posStr = posStr.Split (new char[] { ']' }) [0];
									float zpos = int.Parse (posStr);
									CameraLayer.transform.SetLocalPositionZ (-(int)zpos);
								}
							}
						}
						// [env] lines never reach the later handlers.
						continue;
					}

					// [allimage]: Normal runs AllImageDelete now, or queues it during a
					// transition.
					if (readLine.IndexOf ("[allimage") != -1) {
						if (readScriptMode == ReadScriptMode.Normal) {
							if (!begintrans) {
								yield return AllImageDelete (readLine);
							} else {
								coroutineList.Add (AllImageDelete (readLine));
							}
						}
						// With hide or delete, skip passes destroy every character body and face,
						// blank all character states, and clear background, CG and the shown
						// lists.
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							List<GameObject> deleteObjList = new List<GameObject> ();
							if (readLine.IndexOf (" hide") != -1 || readLine.IndexOf (" delete") != -1) {
								// The loop bound is CharaDic.Count while it indexes CharaObjects
								// and CharaList, so all of these are expected to line up by index.
								for (int o = 0; o < CharaDic.Count; o++) {
									GameObject deleteObj = CharaObjects [o];
									if (deleteObj != null) {
										deleteObjList.Add (deleteObj);
									}
									deleteObj = CharaFaceObjects [o];
									if (deleteObj != null) {
										deleteObjList.Add (deleteObj);
									}
									CharaStateDic.Remove (ADVManager.CharaList [o]);
									CharaStateDic.Add (ADVManager.CharaList [o], new string[0]);
								}
								// Objects are collected first and then destroyed in reverse order.
								for (int o = deleteObjList.Count - 1; o >= 0; o--) {
									Destroy (deleteObjList [o]);
								}
								loadbg = string.Empty;
								loadcg = string.Empty;
								chara_names.Clear ();
								bustUpFlagDic.Clear ();
							}
						}
					}

					// [charaimage] works like [allimage] but leaves background and CG alone.
					if (readLine.IndexOf ("[charaimage") != -1) {
						if (readScriptMode == ReadScriptMode.Normal) {
							if (!begintrans) {
								yield return CharaImageDelete (readLine);
							} else {
								coroutineList.Add (CharaImageDelete (readLine));
							}
						}
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							List<GameObject> deleteObjList = new List<GameObject> ();
							if (readLine.IndexOf (" hide") != -1 || readLine.IndexOf (" delete") != -1) {
								for (int o = 0; o < CharaDic.Count; o++) {
									GameObject deleteObj = CharaObjects [o];
									if (deleteObj != null) {
										deleteObjList.Add (deleteObj);
									}
									deleteObj = CharaFaceObjects [o];
									if (deleteObj != null) {
										deleteObjList.Add (deleteObj);
									}
									CharaStateDic.Remove (ADVManager.CharaList [o]);
									CharaStateDic.Add (ADVManager.CharaList [o], new string[0]);
								}
								for (int o = deleteObjList.Count - 1; o >= 0; o--) {
									Destroy (deleteObjList [o]);
								}
								chara_names.Clear ();
								bustUpFlagDic.Clear ();
							}
						}
					}

					// Sound-effect commands. While skipping, any [se line without "stop" is
					// dropped.
					if (readLine.IndexOf ("[se") != -1) {
						if (ADVManager.skip && readLine.IndexOf ("stop") == -1) {
							continue;
						}
						// Channel defaults to 0 when it is missing or not an integer.
						int channel = 0;
						if (readLine.IndexOf (" channel") != -1) {
							int pos = readLine.IndexOf (" channel");
							string channelStr = readLine.Substring (pos, readLine.Length - pos);
							channelStr = GetNameEqual (channelStr, 0);
							int channelValue = 0;
							if (int.TryParse (channelStr, out channelValue)) {
								channel = channelValue;
							}
						}
						// Effects are played only in Normal; skip passes keep no state for
						// one-shot sounds.
						if (readLine.IndexOf (" file") != -1) {
							if (readScriptMode == ReadScriptMode.Normal) {
								int pos = readLine.IndexOf (" file");
								string seFile = readLine.Substring (pos, readLine.Length - pos);
								seFile = GetNameEqual (seFile, 0);
								// ".wav" is appended unless the extension is already .wav in any
								// case: "door" gives "door.wav", "door.WAV" stays, and "door.mp3"
								// gives "door.mp3.wav".
								if (Path.GetExtension (seFile).ToUpper () != ".WAV") {
									seFile += ".wav";
								}
								StartCoroutine (audiomanager.PlaySE (seFile, channel));
							}
							continue;
						}
						if (readLine.IndexOf (" storage") != -1) {
							if (readScriptMode == ReadScriptMode.Normal) {
								int pos = readLine.IndexOf (" storage");
								string seFile = readLine.Substring (pos, readLine.Length - pos);
								seFile = GetNameEqual (seFile, 0);
								if (Path.GetExtension (seFile).ToUpper () != ".WAV") {
									seFile += ".wav";
								}
								StartCoroutine (audiomanager.PlaySE (seFile, channel));
							}
							continue;
						}
						// stop fades over " time", default 0: with a channel it stops that
						// channel, without one it stops all effects.
						if (readLine.IndexOf (" stop ") != -1 || readLine.IndexOf (" stop]") != -1) {
							if (readScriptMode == ReadScriptMode.Normal) {
								int fadeTime = 0;
								if (readLine.IndexOf (" time") != -1) {
									int pos = readLine.IndexOf (" time");
									string time = readLine.Substring (pos, readLine.Length - pos);
									time = GetNameEqual (time, 0);
									int timeValue = 0;
									if (int.TryParse (time, out timeValue)) {
										fadeTime = timeValue;
									}
								}
								if (readLine.IndexOf (" channel") != -1) {
									StartCoroutine (audiomanager.StopSE (channel, fadeTime));
								} else {
									StartCoroutine (audiomanager.StopSEAll (fadeTime));
								}
							}
							// In skip modes a stop without a channel also empties every recorded
							// loop-sound slot.
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								if (readLine.IndexOf (" channel") == -1) {
									loadbgmfadeoutTime = new string[8];
								}
							}
							continue;
						}
					}

					// Loop sounds are recorded per channel in skip modes so the rebuilt scene can
					// restart them; a channel above 7 would fall outside the array.
					if (readLine.IndexOf ("[lse") != -1) {
						if (ADVManager.skip && readLine.IndexOf ("stop") == -1) {
							continue;
						}
						int channel = 0;
						if (readLine.IndexOf (" channel") != -1) {
							int pos = readLine.IndexOf (" channel");
							string channelStr = readLine.Substring (pos, readLine.Length - pos);
							channelStr = GetNameEqual (channelStr, 0);
							int channelValue = 0;
							if (int.TryParse (channelStr, out channelValue)) {
								channel = channelValue;
							}
						}
						if (readLine.IndexOf (" file") != -1) {
							int pos = readLine.IndexOf (" file");
							string lseFile = readLine.Substring (pos, readLine.Length - pos);
							lseFile = GetNameEqual (lseFile, 0);
							if (Path.GetExtension (lseFile).ToUpper () != ".WAV") {
								lseFile += ".wav";
							}
							if (readScriptMode == ReadScriptMode.Normal) {
								StartCoroutine (audiomanager.PlayLSE (lseFile, channel));
							}
							// Only the last file per channel is kept, which matches what would
							// still be playing.
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								loadbgmfadeoutTime [channel] = lseFile;
							}
							continue;
						}
						if (readLine.IndexOf (" storage") != -1) {
							int pos = readLine.IndexOf (" storage");
							string lseFile = readLine.Substring (pos, readLine.Length - pos);
							lseFile = GetNameEqual (lseFile, 0);
							if (Path.GetExtension (lseFile).ToUpper () != ".WAV") {
								lseFile += ".wav";
							}
							if (readScriptMode == ReadScriptMode.Normal) {
								StartCoroutine (audiomanager.PlayLSE (lseFile, channel));
							}
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								loadbgmfadeoutTime [channel] = lseFile;
							}
							continue;
						}
						// Without a channel the stop applies to channel 0, both for playback and
						// for the recorded slot.
						if (readLine.IndexOf (" stop ") != -1 || readLine.IndexOf (" stop]") != -1) {
							if (readScriptMode == ReadScriptMode.Normal) {
								int fadeTime = 0;
								if (readLine.IndexOf (" time") != -1) {
									int pos = readLine.IndexOf (" time");
									string time = readLine.Substring (pos, readLine.Length - pos);
									time = GetNameEqual (time, 0);
									int timeValue = 0;
									if (int.TryParse (time, out timeValue)) {
										fadeTime = timeValue;
									}
								}
								if (readLine.IndexOf (" channel") != -1) {
									StartCoroutine (audiomanager.StopLSE (channel, fadeTime));
								} else {
									StartCoroutine (audiomanager.StopLSE (0, fadeTime));
								}
							}
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								if (readLine.IndexOf (" channel") != -1) {
									loadbgmfadeoutTime [channel] = string.Empty;
								} else {
									loadbgmfadeoutTime [0] = string.Empty;
								}
							}
							continue;
						}
					}

					// BGM commands: " file" or " storage" name the track, " stop" fades it out,
					// and any other [bgm... line uses its first word as the track name.
					if (readLine.IndexOf ("[bgm") != -1) {
						string bgmName = string.Empty;
						// " file" is checked before " storage", so it wins when both are present.
						if (readLine.IndexOf (" file") != -1) {
							int pos = readLine.IndexOf (" file");
							bgmName = readLine.Substring (pos, readLine.Length - pos);
							bgmName = GetNameEqual (bgmName, 0);
							if (readScriptMode == ReadScriptMode.Normal) {
								// waitloading makes Normal await PlayBGM; otherwise it starts
								// alongside and the script continues.
								if (readLine.IndexOf (" waitloading ") != -1 || readLine.IndexOf (" waitloading]") != -1) {
									yield return audiomanager.PlayBGM (bgmName, false, true, true);
								} else {
									StartCoroutine (audiomanager.PlayBGM (bgmName, false, true, true));
								}
							}
							// Skip modes only store the PlayBGM coroutine without starting it; the
							// last one is started after the rebuild, and Convert also records the
							// name.
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								loadbgm = audiomanager.PlayBGM (bgmName, false, true, true);
								if (readScriptMode == ReadScriptMode.Convert) {
									loadbgmConvert = bgmName;
								}
							}
							continue;
						}
						if (readLine.IndexOf (" storage") != -1) {
							int pos = readLine.IndexOf (" storage");
							bgmName = readLine.Substring (pos, readLine.Length - pos);
							bgmName = GetNameEqual (bgmName, 0);
							if (readScriptMode == ReadScriptMode.Normal) {
								if (readLine.IndexOf (" waitloading ") != -1 || readLine.IndexOf (" waitloading]") != -1) {
									yield return audiomanager.PlayBGM (bgmName, false, true, true);
								} else {
									StartCoroutine (audiomanager.PlayBGM (bgmName, false, true, true));
								}
							}
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								loadbgm = audiomanager.PlayBGM (bgmName, false, true, true);
								if (readScriptMode == ReadScriptMode.Convert) {
									loadbgmConvert = bgmName;
								}
							}
							continue;
						}
						if (readLine.IndexOf (" stop ") != -1 || readLine.IndexOf (" stop]") != -1) {
							// Fade time defaults to 1000 when " time" is missing or not an
							// integer.
							int fadeTime = 1000;
							if (readLine.IndexOf (" time") != -1) {
								int pos = readLine.IndexOf (" time");
								string time = readLine.Substring (pos, readLine.Length - pos);
								time = GetNameEqual (time, 0);
								int timeValue = 0;
								if (int.TryParse (time, out timeValue)) {
									fadeTime = timeValue;
								}
							}
							if (readScriptMode == ReadScriptMode.Normal) {
								StartCoroutine (audiomanager.StopBGM (fadeTime));
							}
							if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
								loadbgm = audiomanager.StopBGM (fadeTime);
								if (readScriptMode == ReadScriptMode.Convert) {
									loadbgmConvert = string.Empty;
								}
							}
							continue;
						}
						// Fallback name: the text after '[' up to ']' and the first space, for
						// example "[bgm_town loop]" plays "bgm_town".
						string[] bgmData = readLine.Split (new char[] { '[' });
						bgmData = bgmData [1].Split (new char[] { ']' });
						bgmData = bgmData [0].Split (new char[] { ' ' });
						bgmName = bgmData [0];
						if (readScriptMode == ReadScriptMode.Normal) {
							if (readLine.IndexOf (" waitloading ") != -1 || readLine.IndexOf (" waitloading]") != -1) {
								yield return audiomanager.PlayBGM (bgmName, false, true, true);
							} else {
								StartCoroutine (audiomanager.PlayBGM (bgmName, false, true, true));
							}
						}
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							loadbgm = audiomanager.PlayBGM (bgmName, false, true, true);
							if (readScriptMode == ReadScriptMode.Convert) {
								loadbgmConvert = bgmName;
							}
						}
						continue;
					}

					// voice and nextvoice only store the file for the next text block, with ".wav"
					// appended unless the extension is already .wav.
					if (readScriptMode == ReadScriptMode.Normal) {
						if (readLine.IndexOf (" voice") != -1) {
							int pos = readLine.IndexOf (" voice");
							string voiceFile = readLine.Substring (pos, readLine.Length - pos);
							voiceFile = GetNameEqual (voiceFile, 0);
							if (Path.GetExtension (voiceFile).ToUpper () != ".WAV") {
								voiceFile += ".wav";
							}
							voicedata = voiceFile;
							continue;
						}
						if (readLine.IndexOf (" nextvoice") != -1) {
							int pos = readLine.IndexOf (" nextvoice");
							string voiceFile = readLine.Substring (pos, readLine.Length - pos);
							voiceFile = GetNameEqual (voiceFile, 0);
							if (Path.GetExtension (voiceFile).ToUpper () != ".WAV") {
								voiceFile += ".wav";
							}
							voicedata = voiceFile;
							continue;
						}
					}

					// Every remaining bracket line goes to EVFunc in Normal, awaited or queued
					// during a transition.
					if (readScriptMode == ReadScriptMode.Normal) {
						if (!begintrans) {
							yield return EVFunc (readLine);
						} else {
							coroutineList.Add (EVFunc (readLine));
						}
					}
					// Skip modes track the CG from [ev lines but not from [evf or [eval lines; the
					// name comes from " file", " storage" or the first word.
					if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
						if (readLine.IndexOf ("[ev") != -1 && readLine.IndexOf ("[evf") == -1 && readLine.IndexOf ("[eval") == -1) {
							string evName = string.Empty;
							if (readLine.IndexOf (" file") != -1) {
								int pos = readLine.IndexOf (" file");
								evName = readLine.Substring (pos, readLine.Length - pos);
								evName = GetNameEqual (evName, 0);
							} else if (readLine.IndexOf (" storage") != -1) {
								int pos = readLine.IndexOf (" storage");
								evName = readLine.Substring (pos, readLine.Length - pos);
								evName = GetNameEqual (evName, 0);
							} else {
								string[] evData = readLine.Split (new char[] { '[' });
								evData = evData [1].Split (new char[] { ']' });
								evData = evData [0].Split (new char[] { ' ' });
								evName = evData [0];
							}
							// The bare word "ev" clears the CG; any other name becomes the CG to
							// restore.
							if (evName != "ev") {
								loadcg = evName;
							} else {
								loadcg = string.Empty;
							}
							// The name without extension is marked as seen in AlreadyRead_CG.
							ADVManager.AlreadyRead_CG [Path.GetFileNameWithoutExtension (evName)] = 1;
							continue;
						}
					}

					// EFFunc is started without waiting, while BGFunc below is awaited.
					if (readScriptMode == ReadScriptMode.Normal) {
						if (!begintrans) {
							StartCoroutine (EFFunc (readLine));
						} else {
							coroutineList.Add (EFFunc (readLine));
						}
					}

					if (readScriptMode == ReadScriptMode.Normal) {
						if (!begintrans) {
							yield return BGFunc (readLine);
						} else {
							coroutineList.Add (BGFunc (readLine));
						}
					}
					// Skip modes track the background from stage tags and [bg file=...].
					if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
						// A stage tag matches as "[name " or "[name]"; loadbg comes from the stage
						// dictionary.
						for (int o = 0; o < stage.Count; o++) {
							if (readLine.IndexOf ("[" + stageList [o] + " ") != -1 || readLine.IndexOf ("[" + stageList [o] + "]") != -1) {
								// The first stage-time keyword found on the line sets stagetime;
								// without one the previous value stays.
								for (int p = 0; p < stagetimeDic.Count; p++) {
									if (readLine.IndexOf (" " + stagetimeList [p]) != -1) {
										stagetime = stagetimeDic [stagetimeList [p]];
										break;
									}
								}
								loadbg = stage [stageList [o]];
							}
						}
						if (readLine.IndexOf ("[bg ") != -1) {
							if (readLine.IndexOf (" file") != -1) {
								int pos = readLine.IndexOf (" file");
								string bgFile = readLine.Substring (pos, readLine.Length - pos);
								bgFile = GetNameEqual (bgFile, 0);
								loadbg = bgFile;
							}
						}
					}

					// [wait] takes " time" in the units Wait accepts and waits only outside a
					// transition. A missing " time" gives position -1 and Substring throws.
					if (readScriptMode == ReadScriptMode.Normal && readLine.IndexOf ("[wait ") != -1) {
						int pos = readLine.IndexOf (" time");
						string time = readLine.Substring (pos, readLine.Length - pos);
						time = GetNameEqual (time, 0);
						int waitTime = 0;
						bool catchTime = int.TryParse (time, out waitTime);
						if (catchTime) {
							wait = waitTime;
						}
						// One extra frame is yielded even when the wait is 0.
						if (!begintrans) {
							if (wait > 0) {
								yield return Wait (wait);
							}
							wait = 0;
							yield return null;
						}
					}

					// Character commands: each character whose name directly follows a '[' on the
					// line is handled in turn.
					for (int index = 0; index < CharaDic.Count; index++) {
						Debug.Log ("welletec8ios enter char " + ADVManager.CharaList [index]);
						if (readLine.IndexOf ("[" + ADVManager.CharaList [index]) == -1) {
							continue;
						}
						Debug.Log ("welletec8ios enter char " + ADVManager.CharaList [index] + " " + readScriptMode);
						// Lines with no show or hide tag are treated as a show: " 出 " is added
						// after every occurrence of the name, so "[A smile]" becomes "[A 出
						// smile]".
						if (!CheckBustUpShowAndHide (readLine)) {
							readLine = readLine.Replace (ADVManager.CharaList [index], ADVManager.CharaList [index] + " 出 ");
						}

						// Normal starts CharaFunc, or queues it during a transition, then waits
						// for the movement and for any " wait" value.
						if (readScriptMode == ReadScriptMode.Normal) {
							if (!begintrans) {
								StartCoroutine (CharaFunc (readLine));
							} else {
								coroutineList.Add (CharaFunc (readLine));
							}
							// Slide tags wait 800 if the line contains 慢, 200 if it contains 快,
							// and 500 otherwise.
							if (System.Array.Exists (moveTags, t => readLine.IndexOf (" " + t + " ") != -1 || readLine.IndexOf (" " + t + "]") != -1)) {
								if (readLine.IndexOf ("慢") != -1) {
									wait = 800;
								} else if (readLine.IndexOf ("快") != -1) {
									wait = 200;
								} else {
									wait = 500;
								}
							}
							if (!begintrans) {
								if (wait > 0) {
									yield return Wait (wait);
								}
								wait = 0;
								yield return null;
							}

							// An explicit " wait" is applied after the movement wait.
							if (readLine.IndexOf (" wait") != -1) {
								int pos = readLine.IndexOf (" wait");
								string waitStr = readLine.Substring (pos, readLine.Length - pos);
								waitStr = GetNameEqual (waitStr, 0);
								int waitValue = 0;
								if (int.TryParse (waitStr, out waitValue)) {
									wait = waitValue;
								}
							}
							if (!begintrans) {
								if (wait > 0) {
									yield return Wait (wait);
								}
								wait = 0;
								yield return null;
							}
						}

						// Skip modes update the stored character state instead of drawing
						// anything.
						if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert) {
							string charaName = ADVManager.CharaList [index];
							// A tag matches only as a whole word, followed by a space or ']'.
							bool isShowLine = System.Array.Exists (showTags, t => readLine.IndexOf (" " + t + " ") != -1 || readLine.IndexOf (" " + t + "]") != -1);
							bool isHideLine = System.Array.Exists (hideTags, t => readLine.IndexOf (" " + t + " ") != -1 || readLine.IndexOf (" " + t + "]") != -1);
							int faceNo = -1;
							int absoluteIndex = 0;
							bool isBack = false;
							bool isFront = false;
							bool isAbsolute = false;
							int posX = 0;
							int posY = 0;
							List<List<string>> charaData = CharaDic [charaName];
							List<string> dressList = charaData [0];
							List<string> dirList = charaData [1];
							string dress = string.Empty;
							string dir = string.Empty;
							string faceName = string.Empty;
							// Face and cheek numbers below 0 mean "not given" and leave the stored
							// values alone.
							Face face = CheckFace (readLine);
							faceNo = face.face;
							faceName = face.facename;
							int cheekNo = face.cheek;
							if (faceNo >= 0) {
								CharaFaceDic [charaName] = faceNo;
							}
							if (cheekNo >= 0) {
								CharaCheekDic [charaName] = cheekNo;
							}
							// absolute requests a draw-order index; int.Parse throws if the value
							// is not an integer.
							if (readLine.IndexOf (" absolute") != -1) {
								int pos = readLine.IndexOf (" absolute");
								string absoluteStr = readLine.Substring (pos, readLine.Length - pos);
								absoluteStr = absoluteStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
								absoluteStr = absoluteStr.Split (new char[] { ' ' }) [0];
								absoluteStr = absoluteStr.Split (new char[] { ']' }) [0];
								absoluteIndex = int.Parse (absoluteStr);
								isAbsolute = true;
							}
							if (readLine.IndexOf (" back ") != -1 || readLine.IndexOf (" back]") != -1) {
								isBack = true;
							}
							if (readLine.IndexOf (" front ") != -1 || readLine.IndexOf (" front]") != -1) {
								isFront = true;
							}

							// State is {dress, direction, face name}; an empty array means hidden,
							// so it is first replaced by three empty strings.
							string[] state;
							CharaStateDic.TryGetValue (charaName, out state);
							if (state.Length == 0) {
								CharaStateDic.Remove (charaName);
								CharaStateDic.Add (charaName, new string[] { dress, dir, faceName });
							}
							// A dress or direction not on the line keeps the stored one, and an
							// empty face name keeps the stored face.
							dress = GetCharaStateDress (readLine, dressList);
							if (dress == string.Empty) {
								dress = CharaStateDic [charaName] [0];
							}
							dir = GetCharaStateDir (readLine, dirList);
							if (dir == string.Empty) {
								dir = CharaStateDic [charaName] [1];
							}
							if (faceName == string.Empty) {
								faceName = CharaStateDic [charaName] [2];
							}
							if (faceName != CharaStateDic [charaName] [2]) {
								CharaStateDic [charaName] [2] = faceName;
							}
							// A changed dress or direction replaces the state array. If the
							// character is shown and this is not a show line, a given absolute
							// index moves the name to that position, clamped to the list end.
							if (dress != CharaStateDic [charaName] [0] || dir != CharaStateDic [charaName] [1]) {
								CharaStateDic.Remove (charaName);
								CharaStateDic.Add (charaName, new string[] { dress, dir, faceName });
								bool isShown = false;
								bustUpFlagDic.TryGetValue (charaName, out isShown);
								if (isShown && !isShowLine) {
									if (!isAbsolute) {
										isAbsolute = true;
										for (int o = 0; o < chara_names.Count; o++) {
											if (chara_names [o] == charaName) {
												absoluteIndex = o;
											}
										}
									} else {
										if (chara_names.Count <= absoluteIndex) {
											absoluteIndex = chara_names.Count;
										}
										chara_names.Insert (absoluteIndex, charaName);
										for (int o = 0; o < chara_names.Count; o++) {
											if (o == absoluteIndex) {
												continue;
											}
											if (chara_names [o] == charaName) {
												chara_names.RemoveAt (o);
												break;
											}
										}
									}
								}
							}

							// A position on the line is stored in CharaPosXDic; posX takes it only
							// when the character has no object yet.
							if (readLine.IndexOf (" xpos") != -1) {
								int pos = readLine.IndexOf (" xpos");
								string posStr = readLine.Substring (pos, readLine.Length - pos);
								posStr = posStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
								posStr = posStr.Split (new char[] { ' ' }) [0];
								posStr = posStr.Split (new char[] { ']' }) [0];
								float xpos = int.Parse (posStr);
								if (CharaObjects [index] != null) {
									CharaPosXDic [charaName] = (int)xpos;
								} else {
									posX = (int)xpos;
									CharaPosXDic [charaName] = (int)xpos;
								}
							}
							if (readLine.IndexOf (" ypos") != -1) {
								int pos = readLine.IndexOf (" ypos");
								string posStr = readLine.Substring (pos, readLine.Length - pos);
								posStr = posStr.Split (new char[] { '=' }) [1].TrimStart (new char[0]);
								posStr = posStr.Split (new char[] { ' ' }) [0];
								posStr = posStr.Split (new char[] { ']' }) [0];
								float ypos = int.Parse (posStr);
								if (CharaObjects [index] != null) {
									CharaPosYDic [charaName] = (int)ypos;
								} else {
									posY = (int)ypos;
									CharaPosYDic [charaName] = (int)ypos;
								}
							}
							// CheckAndGetBustPosition returns 9999 for an axis that is not given.
							Vector2 bustPos = CheckAndGetBustPosition (readLine);
							if ((int)bustPos.x != 9999) {
								posX = (int)bustPos.x;
								CharaPosXDic [charaName] = posX;
							}
							if ((int)bustPos.y != 9999) {
								posY = (int)bustPos.y;
								CharaPosYDic [charaName] = posY;
							}

							// Show line: marks the character shown and moves its name to the end
							// of chara_names, then front, back or absolute can place it elsewhere.
							if (isShowLine) {
								// A 顔 tag sets the window face to this character's "chara<index>"
								// name.
								if (readLine.IndexOf (" 顔 ") != -1 || readLine.IndexOf (" 顔]") != -1) {
									windowface = "chara" + index;
								}
								bool isShownFlag = false;
								bustUpFlagDic.TryGetValue (charaName, out isShownFlag);
								if (!isShownFlag) {
									bustUpFlagDic [charaName] = true;
								}
								// Adding first and then removing the first earlier copy moves the
								// name to the end: [A,B,C] with B shown gives [A,C,B].
								chara_names.Add (charaName);
								for (int o = 0; o < chara_names.Count; o++) {
									if (o == chara_names.Count - 1) {
										continue;
									}
									if (chara_names [o] == charaName) {
										chara_names.RemoveAt (o);
										break;
									}
								}
								// front repeats the move to the end.
								if (isFront) {
									chara_names.Add (charaName);
									for (int o = 0; o < chara_names.Count; o++) {
										if (o == chara_names.Count - 1) {
											continue;
										}
										if (chara_names [o] == charaName) {
											chara_names.RemoveAt (o);
											break;
										}
									}
								}
								// back inserts at 0 and removes the later copy, so [A,C,B] with B
								// sent back gives [B,A,C].
								if (isBack) {
									chara_names.Insert (0, charaName);
									for (int o = 0; o < chara_names.Count; o++) {
										if (o == 0) {
											continue;
										}
										if (chara_names [o] == charaName) {
											chara_names.RemoveAt (o);
											break;
										}
									}
								}
								// absolute is clamped to the list end: [A,B,C] with C at 5 inserts
								// at index 3, then the earlier C is removed, leaving [A,B,C].
								if (isAbsolute) {
									if (chara_names.Count <= absoluteIndex) {
										absoluteIndex = chara_names.Count;
									}
									chara_names.Insert (absoluteIndex, charaName);
									for (int o = 0; o < chara_names.Count; o++) {
										if (o == absoluteIndex) {
											continue;
										}
										if (chara_names [o] == charaName) {
											chara_names.RemoveAt (o);
											break;
										}
									}
								}
								// Stores posX and posY, which stay 0 unless set by this line under
								// the conditions above.
								CharaPosXDic [charaName] = posX;
								CharaPosYDic [charaName] = posY;
								// Any other character that CheckSamePositionChara reports at posX
								// is dropped from chara_names and its state blanked.
								for (int o = 0; o < ADVManager.CharaList.Count; o++) {
									if (o == index) {
										continue;
									}
									if (CheckSamePositionChara (o, posX)) {
										for (int p = 0; p < chara_names.Count; p++) {
											if (chara_names [p] == ADVManager.CharaList [o]) {
												chara_names.RemoveAt (p);
												CharaStateDic.Remove (ADVManager.CharaList [o]);
												CharaStateDic.Add (ADVManager.CharaList [o], new string[0]);
											}
										}
									}
								}
							}

							// Hide line: blanks the state, clears the shown flag and removes the
							// name.
							if (isHideLine) {
								CharaStateDic.Remove (charaName);
								CharaStateDic.Add (charaName, new string[0]);
								bustUpFlagDic [charaName] = false;
								for (int o = 0; o < chara_names.Count; o++) {
									if (chara_names [o] == charaName) {
										chara_names.RemoveAt (o);
										break;
									}
								}
							}
						}
					}
					// Bracket lines never reach the text handler below.
					continue;
				}

				// Speaker and text lines; only Normal presents them.
				if (readScriptMode == ReadScriptMode.Normal) {
					// The first text line after a finished block counts one more block.
					if (AutoskipAndStart && main) {
						AutoskipAndStart = false;
						ADVManager.loadblock++;
					}

					// Without a speaker the save point is this line, loadline - 1 as a 0-based
					// index.
					if (!showname) {
						ADVManager.saveloadline = ADVManager.loadline - 1;
					}
					// Speaker line "【name】": when a voice is pending, the save point moves back
					// two lines so loading also re-reads the voice line.
					if (readLine.Substring (0, 1) == "【") {
						if (voicedata != string.Empty) {
							ADVManager.saveloadline = ADVManager.loadline - 2;
						} else {
							ADVManager.saveloadline = ADVManager.loadline - 1;
						}
						ADVManager.backlogLine.Add (ADVManager.saveloadline);
						charanameStr = string.Empty;
						showcharaname = string.Empty;
						showname = true;
						// Player placeholders are replaced, with only the first applicable form
						// used: player_firstname, player_lastname or player.
						string[] to = readLine.Split (new char[] { '【' });
						to = to [1].Split (new char[] { '】' });
						if (to [0].IndexOf ("player_firstname") != -1) {
							to [0] = to [0].Replace ("player_firstname", ADVManager.playername);
						} else if (to [0].IndexOf ("player_lastname") != -1) {
							to [0] = to [0].Replace ("player_lastname", ADVManager.playerlastnames);
						} else {
							to [0] = to [0].Replace ("player", ADVManager.playerlastnames + ADVManager.playername);
						}
						// "【A/B】" keeps A for voice lookup and shows B. The "/" test runs on the
						// whole line, so a second segment is required when it appears.
						if (readLine.IndexOf ("/") != -1) {
							to = to [0].Split (new char[] { '/' });
							charanameStr = to [0];
							showcharaname = to [1];
						} else {
							charanameStr = to [0];
							showcharaname = to [0];
						}

						if (ADVManager.skip) {
							audiomanager.StopVoice (0);
						} else {
							// The talk object is "chara<index>" for the last character whose name
							// follows "【"; with no match it is cleared.
							bool boos = false;
							for (int i = 0; i < CharaDic.Count; i++) {
								if (readLine.IndexOf ("【" + ADVManager.CharaList [i]) != -1) {
									boos = true;
									ADVManager.talkobjname = "chara" + i;
								}
							}
							if (!boos) {
								ADVManager.talkobjname = string.Empty;
							}
						}

					} else {
						// Text lines. One starting with a full-width "（" turns lip sync off.
						caninput = true;
						if (readLine.Substring (0, 1) == "（") {
							ADVManager.lipSync = false;
						} else {
							ADVManager.lipSync = true;
						}
						// A stored voice plays only with a known speaker; in auto modes PlayVoice
						// is awaited, otherwise it starts alongside.
						if (ADVManager.skip) {
							audiomanager.StopVoice (0);
						} else if (voicedata != string.Empty && charanameStr != string.Empty) {
							//ボイスが止まったら次に行く
							if (ADVManager.auto || ADVManager.forceauto) {
								yield return audiomanager.PlayVoice (voicedata, charanameStr, 0);
							} else {
								StartCoroutine (audiomanager.PlayVoice (voicedata, charanameStr, 0));
							}
						}

						if (!showname) {
							charaname.text = string.Empty;
						} else {
							charaname.text = showcharaname;
						}
						maintext.gameObject.SetActive (false);
						maintext.text = string.Empty;
						maintext.gameObject.SetActive (true);
						string line = readLine;

						// A block without a speaker adds its backlog line here; the speaker line
						// already added one.
						if (!showname) {
							ADVManager.backlogLine.Add (ADVManager.loadline - 1);
						}
						ADVManager.backlogBlock.Add (ADVManager.loadblock);

						// Following lines are joined until a zero-length line; a line of only
						// spaces is appended to the text and does not end it.
						while ((readLine = sr.ReadLine ()) != null) {
							if (main) {
								ADVManager.loadline++;
							}
							if (readLine.Length == 0)
								break;
							line += ("\n" + readLine);
						}

						//進んだ先をAlreadyReadに入れておく
						string fileManagerTest2 = ADVManager.ScenarioID [Path.GetFileNameWithoutExtension (ADVManager.scenario)] + "_" + ADVManager.loadline;

						int num02;
						ADVManager.AlreadyRead.TryGetValue (fileManagerTest2, out num02);
						// Unread text stops skipping unless forced skip is on, then is marked
						// read.
						if (num02 != 1) {
							if (!ADVManager.forceskip) {
								skipend = true;
							}
							ADVManager.AlreadyRead.Add (fileManagerTest2, 1);
						}

						// Name placeholders in the text become the player's first name, last name,
						// or last and first name separated by a space.
						if (line.IndexOf ("[主人公]") != -1) {
							line = line.Replace ("[主人公]", ADVManager.playername);
						}
						if (line.IndexOf ("[主人公苗字]") != -1) {
							line = line.Replace ("[主人公苗字]", ADVManager.playerlastnames);
						}
						if (line.IndexOf ("[主人公氏名]") != -1) {
							line = line.Replace ("[主人公氏名]", ADVManager.playerlastnames + " " + ADVManager.playername);
						}

						// A new block allows another preload and clears the enter-lock state.
						cachewaitOnce = false;
						enterbreak = false;
						checkenterbreak = false;
						// The backlog lists are appended together so one index addresses the same
						// block in all of them.
						ADVManager.backlogName.Add (charaname.text);
						ADVManager.backlogText.Add (line);
						ADVManager.backlogVoice.Add (new string[]{ voicedata });
						ADVManager.backlogScenario.Add (ADVManager.scenario);
						ADVManager.backlogSelectJumpScenario.Add (ADVManager.selJumpScenario);
						ADVManager.backlogSelectJumpLabel.Add (ADVManager.selJumpLabel);
						ADVManager.backLogSelectJumpFlag.Add (ADVManager.selJumpFlag);
						ADVManager.backLogSelectJumpMonth.Add (ADVManager.selJump_date_month);
						ADVManager.backLogSelectJumpDay.Add (ADVManager.selJump_date_day);
						ADVManager.backLogSelectJumpTime.Add (ADVManager.selJump_date_time);
						ADVManager.scenarioTitle_back.Add (ADVManager.scenarioTitle);
						ADVManager.date_month_back.Add (ADVManager.date_month);
						ADVManager.date_day_back.Add (ADVManager.date_day);
						ADVManager.date_time_back.Add (ADVManager.date_time);
						// The nameplate is shown only when this block had a speaker line.
						messagescript.MessageShow ();
						if (showname) {
							nameplate.SetActive (true);
						} else {
							nameplate.SetActive (false);
						}

						string charaname_temp = string.Empty;
						if (skipend_afterfuncFlag) {
							SkipEndAfterFunction ();
						}

						if (sceneback) {
							sceneback = false;
							inputDisable = false;
						}
						// Typewriter loop: a "[...]" run is added at once, and each step waits 0.2
						// - 0.2 * messageSpeed seconds, so speed 0.5 gives 0.1 s per step.
						for (int i = 0; i < line.Length; i++) {
							if (skipend) {
								ADVManager.skip = false;
								skipend = false;
								StartCoroutine (autoskipscript.AutoSkipHide ());
							}

							if (autoend) {
								ADVManager.auto = false;
								autoend = false;
								StartCoroutine (autoskipscript.AutoSkipHide ());
							}

							// Enter, skip, the config screen or speed 1 or more shows the whole
							// text at once and ends the loop.
							if (ADVManager.enterkey || ADVManager.skip || ADVManager._config || ADVManager.messageSpeed >= 1f) {
								maintext.gameObject.SetActive (false);
								maintext.text = line;
								maintext.gameObject.SetActive (true);
								checkenterbreak = true;
								ADVManager.enterkey = false;
								break;
							}

							// A "[" with no closing "]" adds the rest of the text and leaves i
							// unchanged.
							if (line.Substring (i, 1) == "[") {
								for (int o = i; o < line.Length; o++) {
									charaname_temp += line.Substring (o, 1);
									if (line.Substring (o, 1) == "]") {
										i = o;
										break;
									}
								}
							} else {
								charaname_temp += line.Substring (i, 1);
							}
							maintext.gameObject.SetActive (false);
							maintext.text = charaname_temp;
							maintext.gameObject.SetActive (true);
							yield return new WaitForSeconds (0.2f - 0.2f * ADVManager.messageSpeed);
						}
						// One frame passes after the text so the enter key that completed it does
						// not also advance.
						if (!ADVManager.skip) {
							yield return null;
						}

						// Preloading is allowed only while waiting for input.
						filemanager.preload = true;
						messagewait.SetActive (true);
						// Waits for enter or skip. In auto, autowait counts frames and advances
						// once it reaches 600 - 600 * autoSpeed and the voice has ended: autoSpeed
						// 0.75 gives 150 frames.
						while (!(ADVManager.enterkey || ADVManager.skip)) {
							if (ADVManager.auto || ADVManager.forceauto) {
								//「」が読み終わったらAutoに移行
								if (autowait >= 600f - 600f * ADVManager.autoSpeed && !audiomanager.GetVoiceisPlay (0) && audiomanager.GetVoiceTime (0) == 0) {
									ADVManager.enterkey = true;
									break;
								}

								autowait++;
							}

							if (autoend) {
								autoend = false;
								ADVManager.auto = false;
								StartCoroutine (autoskipscript.AutoSkipHide ());
							}

							yield return null;
						}

						// Skipping waits 1 - skipSpeed seconds per block.
						if (ADVManager.skip) {
							yield return new WaitForSeconds (1.0f - ADVManager.skipSpeed);
						}

						// caninput stays set while skipping.
						if (!ADVManager.skip) {
							caninput = false;
						}

						// At 1000 entries the oldest is removed from every backlog list together,
						// keeping them aligned.
						if (ADVManager.backlogText.Count >= 1000) {
							ADVManager.backlogText.RemoveAt(0);
							ADVManager.backlogName.RemoveAt(0);
							ADVManager.backlogVoice.RemoveAt(0);
							ADVManager.backlogLine.RemoveAt(0);
							ADVManager.backlogBlock.RemoveAt(0);
							ADVManager.backlogScenario.RemoveAt(0);
							ADVManager.backlogSelectJumpScenario.RemoveAt(0);
							ADVManager.backlogSelectJumpLabel.RemoveAt(0);
							ADVManager.backLogSelectJumpFlag.RemoveAt(0);
							ADVManager.backLogSelectJumpMonth.RemoveAt(0);
							ADVManager.backLogSelectJumpDay.RemoveAt(0);
							ADVManager.backLogSelectJumpTime.RemoveAt(0);
							ADVManager.scenarioTitle_back.RemoveAt(0);
							ADVManager.date_month_back.RemoveAt(0);
							ADVManager.date_day_back.RemoveAt(0);
							ADVManager.date_time_back.RemoveAt(0);
						}

						// State for the next block is reset: auto counter, voice, speaker flag,
						// and block counting.
						autowait = 0;
						messagewait.SetActive (false);
						filemanager.preload = false;
						audiomanager.StopVoice (0);
						voicedata = string.Empty;
						showname = false;
						AutoskipAndStart = true;

						yield return null;
					}

					// The enter press is used up by this line.
					ADVManager.enterkey = false;
					// Once per block when not skipping, the rest of the script is preloaded from
					// the current position and the reader is rebuilt to the same point.
					if (!ADVManager.skip && !cachewaitOnce) {
						string sr_preload = sr.ReadToEnd ();
						sr = new StringReader (sr_preload);
						yield return CharaPreLoad (new StringReader (sr_preload), scenarioStr, false);
						cachewaitOnce = true;
					}
					yield return null;
				}

				// Block-based skip: at the first text line after a blank line the block count is
				// checked. With skipToPointBlock 2, it stops on the third block's first text line,
				// after the commands before it were applied.
				if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
					if (main && blockCheck && !ADVManager.skipToPointLineFlag) {
						if (blockCounter >= ADVManager.skipToPointBlock) {
							break;
						}
						blockCounter++;
						blockCheck = false;
					}
				}

				//scenarioConvertを再びListに変換して戻すため、Listを指定して配列にして[][]
				if (readScriptMode == ReadScriptMode.Convert && main) {
					// Convert: each text line, seen by the top-level pass, produces a record with
					// the same twelve-entry layout as the choice record.
					List<string[]> tempStateInitScenarioList = new List<string[]> ();
					for (int i = 0; i < ADVManager.CharaList.Count; i++) {
						tempStateInitScenarioList.Add (CharaStateDic [ADVManager.CharaList [i]]);
					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempStateInitScenarioList));

					List<int> tempPosXInitScenarioList = new List<int> ();
					for (int i = 0; i < ADVManager.CharaList.Count; i++) {
						tempPosXInitScenarioList.Add (CharaPosXDic [ADVManager.CharaList [i]]);
					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempPosXInitScenarioList));

					List<int> tempPosYInitScenarioList = new List<int> ();
					for (int i = 0; i < ADVManager.CharaList.Count; i++) {
						tempPosYInitScenarioList.Add (CharaPosYDic [ADVManager.CharaList [i]]);
					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempPosYInitScenarioList));

					List<int> tempFaceInitScenarioList = new List<int> ();
					for (int i = 0; i < ADVManager.CharaList.Count; i++) {
						tempFaceInitScenarioList.Add (CharaFaceDic [ADVManager.CharaList [i]]);
					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempFaceInitScenarioList));

					List<int> tempCheekInitScenarioList = new List<int> ();
					for (int i = 0; i < ADVManager.CharaList.Count; i++) {
						tempCheekInitScenarioList.Add (CharaCheekDic [ADVManager.CharaList [i]]);
					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempCheekInitScenarioList));

					List<string> tempBustUpInitScenarioList = new List<string> (chara_names);
					for (int i = 0; i < tempBustUpInitScenarioList.Count; i++) {
						for (int o = 0; o < ADVManager.CharaList.Count; o++) {
							if (tempBustUpInitScenarioList [i] == ADVManager.CharaList [o]) {
								tempBustUpInitScenarioList [i] = "chara" + o;
							}
						}

					}
					StateInitScenarioList.Add (JsonMapper.ToJson (tempBustUpInitScenarioList));

					StateInitScenarioList.Add (stagetime);
					StateInitScenarioList.Add (loadbg);
					StateInitScenarioList.Add (loadcg);
					StateInitScenarioList.Add (loadbgmConvert);
					StateInitScenarioList.Add (JsonMapper.ToJson (loadbgmfadeoutTime));
					StateInitScenarioList.Add (windowface);

					allScenarioList.Add (new List<string> (StateInitScenarioList));
					StateInitScenarioList.Clear ();

					// One record per block: the reader skips the rest of the block up to the next
					// blank or whitespace-only line.
					ADVManager.loadblock++;

					while ((readLine = sr.ReadLine ()) != null) {
						wait = 0;
						if (main) {
							QualitySettings.vSyncCount = 0;
							Application.targetFrameRate = 9999;
							emptyCounter++;
						}
						if (readLine.TrimStart (new char[0]).Length == 0) {
							break;
						}
					}
				}
			}

			// Line-based skip stops once emptyCounter exceeds skipToPointLine - 1. The test runs
			// only on lines that reach the end of the loop body: blank and text lines, not lines
			// that continue.
			if ((readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)) {
				if (ADVManager.skipToPointLineFlag && ADVManager.skipToPointLine - 1 < emptyCounter) {
					break;
				}
			}
		}

		// End of a top-level Normal script: the next scene depends on the play mode and on the
		// first true preview flag.
		if (readScriptMode == ReadScriptMode.Normal && loadSceneOnEnd) {
			if (ADVManager.isNormalPlay) {
				bool endFlag = false;
				// Preview and script-work runs return to their tool scenes and keep the backlog.
				if (ADVManager.BoolDic.TryGetValue ("ScriptWork", out endFlag) && endFlag) {
					audiomanager.StopAllAudio ();
					SceneManager.LoadScene ("ScriptWorkTitle");
				} else if (ADVManager.BoolDic.TryGetValue ("StoryManager", out endFlag) && endFlag) {
					SceneManager.LoadScene ("StoryManager");
				} else if (ADVManager.BoolDic.TryGetValue ("EventRoot_Scenario_Manager", out endFlag) && endFlag) {
					SceneManager.LoadScene ("EventRoute_Scenario_Manager");
				} else {
					filemanager.InitSpriteDic ();
					FileManager.objlist.Clear ();
					InitBackLog ();
					audiomanager.StopAllAudio ();
					// Normal play clears sprite caches, the object list, the backlog and audio,
					// then goes through Stopover to returnScene once, or to "Story".
					if (ADVManager.returnScene != string.Empty) {
						string nextScene = ADVManager.returnScene;
						ADVManager.returnScene = string.Empty;
						Stopover.nextScene = nextScene;
					} else {
						Stopover.nextScene = "Story";
					}
					Stopover.nowloading = true;
					ReturnSelectUI.returnUIName = "Title1";
					ReturnSelectUI.returnShowType = "Show";
					SceneManager.LoadScene ("Stopover");
				}
			} else if (ADVManager.isStillRePlay) {
				// Still replay returns to CG mode and clears its flag.
				ADVManager.isStillRePlay = false;
				filemanager.InitSpriteDic ();
				FileManager.objlist.Clear ();
				InitBackLog ();
				Stopover.nextScene = "CGmode";
				Stopover.nowloading = true;
				SceneManager.LoadScene ("Stopover");
			} else {
				// Scene replay returns to the replay room.
				filemanager.InitSpriteDic ();
				FileManager.objlist.Clear ();
				InitBackLog ();
				Stopover.nextScene = "SceneReplayRoom";
				Stopover.nowloading = true;
				SceneManager.LoadScene ("Stopover");
				SceneManager.LoadScene ("SceneReplayRoom");
			}
		}

		// End of a skip pass: builds the scene from the tracked state, then clears the skip flag
		// and the template object.
		if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) {
			if (main) {
				// Bodies go in bodyObjList so they can be made visible together at the end.
				List<GameObject> bodyObjList = new List<GameObject> ();
				List<GameObject> faceObjList = new List<GameObject> ();
				List<GameObject> chara_BustUpList = new List<GameObject> ();
				// Placeholders are made in chara_names order so each real bust-up can take its
				// placeholder's sibling index and keep the draw order.
				for (int i = 0; i < chara_names.Count; i++) {
					GameObject charaPrefab = Instantiate (emptyGameObj, new Vector3 (0, 0, 0), transform.rotation) as GameObject;

					for (int o = 0; o < ADVManager.CharaList.Count; o++) {
						if (ADVManager.CharaList [o] == chara_names [i]) {
							charaPrefab.name = "chara" + o;
							break;
						}
					}

					if (charaPrefab.name == windowface) {
						charaPrefab.transform.SetParent (_windowCharaLayer.transform, false);
					} else {
						charaPrefab.transform.SetParent (_CharaLayer.transform, false);
					}

					charaPrefab.transform.localScale = new Vector3 (1, 1, 1);
					chara_BustUpList.Add (charaPrefab);

				}

				// Bust-ups are built here only for prefab files; CharaPrefabTypeList decides
				// whether a separate face prefab is loaded.
				for (int i = 0; i < ADVManager.CharaList.Count; i++) {
					string bustupfilename = string.Empty;
					string bustupfacefilename = string.Empty;
					GameObject prefabobj = null;
					GameObject faceobj = null;

					bustupfilename = GetBustUpFileName (i);
					bustupfacefilename = GetBustUpFaceFileName (i);
					if (bustupfilename != null) {
						if (bustupfacefilename == null || bustupfacefilename == string.Empty) {
							bustupfacefilename = Path.GetFileNameWithoutExtension (bustupfilename) + "_face" + Path.GetExtension (bustupfilename);
						}

						if (Path.GetExtension (bustupfilename).ToUpper () == ".PREFAB") {
							GameObject temp_face_prefab = null;
							GameObject temp_face_prefab_face = null;

							// Designated characters load the body and a face prefab; CommonTypeA
							// and CommonTypeB load only the body.
							switch (CharaPrefabTypeList [i]) {
							case CharaPrefabType.Designated:
								temp_face_prefab = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bustupfilename));
								temp_face_prefab_face = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bustupfacefilename));
								break;
							case CharaPrefabType.CommonTypeA:
							case CharaPrefabType.CommonTypeB:
								temp_face_prefab = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (bustupfilename));
								break;
							}

							GameObject[] bustUpObjects;
							switch (CharaPrefabTypeList [i]) {
							case CharaPrefabType.Designated:
								bustUpObjects = BustUpShowCreateObjectFunc (i, 0, 0, CharaFaceDic [ADVManager.CharaList [i]], CharaCheekDic [ADVManager.CharaList [i]], false, 0, false, false, temp_face_prefab, temp_face_prefab_face, false);
								prefabobj = bustUpObjects [0];
								faceobj = bustUpObjects [1];
								// A face with ChangeFace is parented under the body's base.
								if (faceobj.GetComponent<ChangeFace> () != null) {
									faceobj.transform.SetParent (prefabobj.transform.Find ("base").transform, false);
								}
								break;
							case CharaPrefabType.CommonTypeA:
							case CharaPrefabType.CommonTypeB:
								bustUpObjects = BustUpShowCreateObjectFunc (i, 0, 0, CharaFaceDic [ADVManager.CharaList [i]], CharaCheekDic [ADVManager.CharaList [i]], false, 0, false, false, temp_face_prefab, null, false);
								prefabobj = bustUpObjects [0];
								break;
							}
							bodyObjList.Add (prefabobj);
							faceObjList.Add (faceobj);
							// One frame per built prefab character.
							yield return null;
						}

						// X and Y come from the tracked positions.
						if (prefabobj != null) {
							prefabobj.transform.SetLocalPositionX (CharaPosXDic [ADVManager.CharaList [i]]);
							prefabobj.transform.SetLocalPositionY (CharaPosYDic [ADVManager.CharaList [i]]);
						}
					}
					// A built object whose name matches a placeholder takes its sibling index, and
					// the placeholder is destroyed.
					if (prefabobj != null) {
						for (int o = 0; o < chara_BustUpList.Count; o++) {
							if (prefabobj.name == chara_BustUpList [o].name) {
								int siblingIndex = chara_BustUpList [o].transform.GetSiblingIndex ();
								Destroy (chara_BustUpList [o]);
								chara_BustUpList.RemoveAt (o);
								prefabobj.transform.SetSiblingIndex (siblingIndex);
								break;
							}
						}
					}
					CharaObjects [i] = prefabobj;
					CharaFaceObjects [i] = faceobj;
				}

				Texture2D temp_bg = null;
				Sprite temp_bg_sprite = null;

				// Same background lookup as the shortcut path: the stage time goes before the
				// extension, with the plain name as the second choice.
				string bgname_root = Path.GetFileNameWithoutExtension (loadbg) + stagetime + Path.GetExtension (loadbg);
				string bgname_read = Path.GetFileNameWithoutExtension (loadbg) + Path.GetExtension (loadbg);
				Texture2D_Sprite BGSpriteResult = GetTexture2D_Sprite_BG (bgname_root, bgname_read);
				temp_bg = BGSpriteResult.texture;
				temp_bg_sprite = BGSpriteResult.sprite;
				bgimage.color = new Color (1, 1, 1, 1); 
				bgimage_prev.sprite = null;
				bgimage_prev.enabled = false;

				if (temp_bg != null) {
					bgimage.sprite = Sprite.Create (temp_bg, new Rect (0, 0, temp_bg.width, temp_bg.height), Vector2.zero);
				} else if (temp_bg_sprite != null) {
					bgimage.sprite = temp_bg_sprite;
				} 
				bgimage.SetNativeSize ();
				if (temp_bg == null && temp_bg_sprite == null) {
					bgimage.color = new Color (1, 1, 1, 0); 
				}

				// Starts the last BGM coroutine recorded during the skip, which plays or stops
				// music to match the skipped point.
				if (loadbgm != null) {
					StartCoroutine (loadbgm);
				}

				// A null or empty CG name leaves the CG layer untouched.
				if (loadcg != null && loadcg != string.Empty) {
					Texture2D tempCG = null;
					Sprite tempCGSp = null;

					Texture2D_Sprite CGSpriteResult = GetTexture2D_Sprite_CG (loadcg);
					tempCG = CGSpriteResult.texture;
					tempCGSp = CGSpriteResult.sprite;

					if (tempCG != null) {
						cgimage_prev.sprite = null;
						cgimage_prev.enabled = false;
						cgimage.color = new Color (1, 1, 1, 1); 
						cgimage.sprite = Sprite.Create (tempCG, new Rect (0, 0, tempCG.width, tempCG.height), Vector2.zero);
						cgimage.SetNativeSize ();
					} else if (tempCGSp != null) {
						cgimage_prev.sprite = null;
						cgimage_prev.enabled = false;
						cgimage.color = new Color (1, 1, 1, 1); 
						cgimage.sprite = tempCGSp;
						cgimage.SetNativeSize ();
					}
				} 

				// Restarts each recorded loop sound on the channel equal to its slot index.
				for (int i = 0; i < loadbgmfadeoutTime.Length; i++) {
					if (loadbgmfadeoutTime [i] != null && loadbgmfadeoutTime [i] != string.Empty) {
						StartCoroutine (audiomanager.PlayLSE (loadbgmfadeoutTime [i], i));
					}
				}

				// Normal frame pacing returns before the characters are shown.
				QualitySettings.vSyncCount = 1;
				Application.targetFrameRate = 60;
				// Bodies appear together by setting their CanvasGroup alpha to 1.
				for (int i = 0; i < bodyObjList.Count; i++) {
					bodyObjList [i].GetComponent<CanvasGroup> ().alpha = 1f;
				}

				// One frame passes before the lists are cleared.
				yield return null;

				bodyObjList.Clear ();
				faceObjList.Clear ();
			}

			// Only the top-level pass ends the line-skip request.
			if (main) {
				ADVManager.skipToPointLineFlag = false;
			}
			// The template object is no longer needed once all placeholders exist.
			Destroy (emptyGameObj);
		}

		// Convert ends by writing every record as JSON.
		if (readScriptMode == ReadScriptMode.Convert) {
			string convertJson = JsonMapper.ToJson (allScenarioList);
			// The file "<scenariofilename>_conv.txt" at ScenarioConvertFilePath is overwritten,
			// not appended, using the system default encoding.
			StreamWriter writer = new StreamWriter (filemanager.ScenarioConvertFilePath (scenariofilename + "_conv.txt"), false, System.Text.Encoding.Default);

			writer.Write (convertJson);
			writer.Flush ();
			writer.Close ();

			Destroy (emptyGameObj);
		}
	}
}
