/*
 * Builds the ADV scene's character data, macro text and on-screen portraits. InitCharaInfo reads
 * the chara_info table into the per-character dictionaries and sizes the per-slot arrays. The
 * portrait code later indexes those arrays by a character's position in CharaList. ParseMacro
 * pulls the body of one named macro out of macro.txt, preferring the scenario folder copy over the
 * built-in one. BustUpShow calls BustUpShowCreateObjectFunc to build a body and face and to swap
 * in sprites and part lists from the source chosen by the preview mode, then fades and moves the
 * result in; BustUpHide fades it out and clears the same slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public partial class ADVManager : MonoBehaviour
{
	#region charainit
	/// <summary>
	/// Parses the tab-separated chara_info table by groups: a charaname line starts a group, and
	/// the dress lines after it belong to that name until the next charaname line or the end of the
	/// text. A group is written out only when the next group starts or after the loop, so the flush
	/// code appears twice and both copies must change together. Dictionary.Add throws on an
	/// existing key, so a name in two groups, or two dress lines with the same pose and face, stops
	/// the load.
	/// </summary>
	private void InitCharaInfo()
	{
		// The table must exist as Resources/chara/chara_info; no fallback is tried if the load
		// returns null.
		TextAsset textAsset = Resources.Load<TextAsset>("chara/chara_info");
		string textString = textAsset.text;
		
		using (StringReader reader = new StringReader(textString))
		{
			string line;
			// charaname is the group being collected; imageInfoList, poseList and faceList gather
			// its dress lines and are cleared at each flush.
			string charaname = string.Empty;
			List<string[]> imageInfoList = new List<string[]>();
			List<string> poseList = new List<string>();
			List<string> faceList = new List<string>();
			
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length == 0)
					continue;

				// Lines starting with ';' are comments. Lines whose first field is neither
				// charaname nor dress fail both checks below and are ignored.
				if (line.Substring(0, 1) == ";")
					continue;
				else
				{
					string[] split = line.Split('\t');
					if (split[0] == "charaname")
					{
						Debug.Log(split[0]);
						// A charaname line followed directly by another leaves nothing to flush,
						// so that name reaches CharaList but gets no CharaDic entry or default
						// state.
						if (imageInfoList.Count != 0)
						{
							// info holds two lists: index 0 has the distinct poses and index 1 the
							// distinct faces, in first-seen order. They are copies, so clearing
							// poseList and faceList afterwards does not empty the stored lists.
							List<List<string>> info = new List<List<string>>();
							List<string> pose = new List<string>();
							List<string> face = new List<string>();

							foreach (string pose_value in poseList)
							{
								pose.Add(pose_value);
							}

							foreach (string face_value in faceList)
							{
								face.Add(face_value);
							}

							info.Add(pose);
							info.Add(face);

							CharaDic.Add(charaname, info);
							// Each character starts with an empty state array, face and cheek 0,
							// and position 0,0.
							CharaStateDic.Add(charaname, new string[0]);	// デフォルトの設定
							CharaFaceDic.Add(charaname, 0);
							CharaCheekDic.Add(charaname, 0);
							CharaPosXDic.Add(charaname, 0);
							CharaPosYDic.Add(charaname, 0);

							foreach (string[] def in imageInfoList)
							{
								// Image keys join name, pose and face with no separator: name A,
								// pose p1 and face f2 give "Ap1f2". The optional fourth value goes
								// to CharaFaceImageDic under the same key.
								CharaImageDic.Add(charaname + def[0] + def[1], def[2]);
								if (def.Length > 3)
									CharaFaceImageDic.Add(charaname + def[0] + def[1], def[3]);
							}

							imageInfoList.Clear();
							poseList.Clear();
							faceList.Clear();
						}
						charaname = split[1];

						// Adds the name only if it is not yet listed. The loop breaks on a match
						// and appends when it reaches the last index without one. For ["A","B"]
						// and "C", i=0 and i=1 miss and 1 is the last index, so "C" is appended;
						// the next pass finds it and breaks.
						if (CharaList.Count == 0)
						{
							CharaList.Add(charaname);
						}
						else
						{
							for (int i = 0; i < CharaList.Count; i++)
							{
								if (CharaList[i] == charaname)
									break;
								if (i == CharaList.Count - 1)
									CharaList.Add(charaname);
							}
						}
					}

					// Both checks run on every line, so a dress line can directly follow the
					// charaname line that opens its group.
					if (split[0] == "dress")
					{
						// Fields 1 and 2 are the pose and face. Field 3, and field 4 when present,
						// hold an assignment whose quoted value is kept: x="body" yields body, by
						// taking the text after '=' and then the piece between the first two
						// quotes. Fields past index 4 are ignored.
						if (split.Length <= 4)
							imageInfoList.Add(new string[] { split[1], split[2], split[3].Split('=')[1].Split('"')[1] });
						else
							imageInfoList.Add(new string[] { split[1], split[2], split[3].Split('=')[1].Split('"')[1], split[4].Split('=')[1].Split('"')[1] });

						// poseList and faceList keep distinct values in first-seen order, using
						// the same match-or-append loop as CharaList.
						if (poseList.Count == 0)
						{
							poseList.Add(split[1]);
						}
						else
						{
							for (int i = 0; i < poseList.Count; i++)
							{
								if (poseList[i] == split[1])
									break;
								if (i == poseList.Count - 1)
									poseList.Add(split[1]);
							}
						}

						if (faceList.Count == 0)
						{
							faceList.Add(split[2]);
						}
						else
						{
							for (int i = 0; i < faceList.Count; i++)
							{
								if (faceList[i] == split[2])
									break;
								if (i == faceList.Count - 1)
									faceList.Add(split[2]);
							}
						}
					}
				}
			}

			// Flushes the last group, which has no following charaname line to trigger it.
			if (imageInfoList.Count != 0)
			{
				List<List<string>> info = new List<List<string>>();
				List<string> pose = new List<string>();
				List<string> face = new List<string>();

				foreach (string pose_value in poseList)
				{
					pose.Add(pose_value);
				}

				foreach (string face_value in faceList)
				{
					face.Add(face_value);
				}

				info.Add(pose);
				info.Add(face);

				CharaDic.Add(charaname, info);
				CharaStateDic.Add(charaname, new string[0]);	// デフォルトの設定
				CharaFaceDic.Add(charaname, 0);
				CharaCheekDic.Add(charaname, 0);
				CharaPosXDic.Add(charaname, 0);
				CharaPosYDic.Add(charaname, 0);

				foreach (string[] def in imageInfoList)
				{
					CharaImageDic.Add(charaname + def[0] + def[1], def[2]);
					if (def.Length > 3)
						CharaFaceImageDic.Add(charaname + def[0] + def[1], def[3]);
				}

				imageInfoList.Clear();
				poseList.Clear();
				faceList.Clear();
			}

			// The per-slot arrays are sized by the number of flushed groups, while callers index
			// them by position in CharaList, so the two line up only when every listed name had
			// dress lines.
			CharaObjects = new GameObject[CharaDic.Count];
			CharaFaceObjects = new GameObject[CharaObjects.Length];
			PreLoadCharaObjectList = new List<GameObject>[CharaObjects.Length];
			PreLoadCharaFaceObjectList = new List<GameObject>[CharaObjects.Length];

			// Every slot starts as Designated; clearing first keeps exactly one entry per slot.
			CharaPrefabTypeList.Clear();
            for (int i = 0; i < CharaObjects.Length; i++)
            {
				CharaPrefabTypeList.Add(CharaPrefabType.Designated);
				PreLoadCharaObjectList[i] = new List<GameObject>();
				PreLoadCharaFaceObjectList[i] = new List<GameObject>();
			}
		}
	}
	#endregion

	#region macro
	// macro.txtからfindMacroの一致するマクロを返す
	private string ParseMacro(string macro)
	{
		// The scenario folder's macro.txt is used when present and is read as UTF-8; otherwise the
		// built-in Resources asset named macro is used. In both cases the nested ParseMacro reads
		// all it needs before the using block disposes the reader.
		string returnMacro = string.Empty;
		string file = "macro.txt";
		TextReader tr;
		if (filemanager.FileExists(file))
        {
			FileInfo fi = new FileInfo(filemanager.ScenarioFilePath(file));
			
			using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
			{
				tr = sr;
				returnMacro = ParseMacro(macro, tr);
			}
		}
        else
        {
			// Resources フォルダ内からファイルを読み込む
			TextAsset textAsset = Resources.Load(Path.GetFileNameWithoutExtension(file)) as TextAsset;
			using (StringReader sr = new StringReader(textAsset.text))
			{
				tr = sr;
				returnMacro = ParseMacro(macro, tr);
			}
		}

		return returnMacro;
	}

	/// <summary>
	/// Scans for the first [macro ...] tag whose name equals macro and returns the following lines
	/// up to the next line containing endmacro, each followed by "\n". Returns string.Empty when no
	/// tag matches. If the text ends before endmacro, it returns the lines collected so far.
	/// </summary>
	private string ParseMacro(string macro, TextReader tr)
	{
		string returnMacro = string.Empty;
		string line;

		while ((line = tr.ReadLine()) != null)
        {
			if (line.TrimStart().Length == 0)
				continue;

			// Leading whitespace is removed first, so indented comments and tags are still
			// recognized; lines starting with ';', '*' or '#' are skipped outright.
			line = line.TrimStart();

			if (line.Substring(0, 1) == ";")
				continue;
			if (line.Substring(0, 1) == "*")
				continue;
			if (line.Substring(0, 1) == "#")
				continue;

			// The text after the first '[' is trimmed and split on spaces, so "[ macro name=x]"
			// and "[macro name=x]" both yield the word "macro".
			if (line.Substring(0, 1) == "[")
            {
				string[] split = line.Split('[');
				string str = split[1];
				str = str.TrimStart();
				split = str.Split(' ');
				str = split[0];
				
				if (str == "macro")
                {
					// The name is cut out of the tag step by step. With [macro name="foo"],
					// splitting on '=' gives "\"foo\"]", and cutting at ' ' and ']' leaves
					// "\"foo\"". The outer quotes are trimmed before splitting on '"', so both a
					// quoted name and an unquoted name=foo match.
					int length = line.IndexOf("name=");
					str = line.Substring(length, line.Length - length);
					split = str.Split('=');
					str = split[1].TrimStart();
					split = str.Split(' ');
					str = split[0];
					split = str.Split(']');
					str = split[0];
					split = str.Trim('"').Split('"');
					str = split[0];

					// The method returns from inside the first match, so a later definition with
					// the same name is never read.
					if (str == macro)
					{
						while ((line = tr.ReadLine()) != null)
						{
							// Blank lines in the body are kept as they were read, and other lines
							// lose their leading whitespace. The endmacro test looks for the text
							// anywhere in the line, and that line is left out. For body lines "
							// a" and "[endmacro]" the result is "a\n".
							if (line.TrimStart().Length != 0)
							{
								line = line.TrimStart();

								if (line.IndexOf("endmacro") != -1)
									return returnMacro;
							}
							
							returnMacro += line + "\n";
						}
					}
				}
            }
		}
		return returnMacro;
	}
	#endregion

	#region chara
	/// <summary>
	/// Instantiates one character's face and body, applies face and cheek, sets layering, then
	/// replaces sprites and part lists by prefab type. Returns {body, face}; either may be null,
	/// and a null body skips everything after instantiation. The body is left at alpha 0, so the
	/// caller must fade it in. BodyObjDic is overwritten with the new body even when it is null.
	/// </summary>
	private GameObject[] BustUpShowCreateObjectFunc(int no, int startposx, int startposy, int face, int cheek, bool islayer, int layer, bool frontlayer, bool backlayer, GameObject BodyObjPrefab, GameObject faceObjPrefab, bool ischangediff = false)
    {
		Debug.Log("welletec8ios BustUpShowCreateObjectFunc");
		GameObject tmpObj = null;
		GameObject faceObj = null;

		CharaPrefabType tmpPrefabType = CharaPrefabTypeList[no];
		// CommonTypeA and CommonTypeB set their expression on the body's own base/face, so no
		// separate face object is made and faceObj stays null; only other types overwrite
		// FaceObjDic.
		switch (tmpPrefabType)
		{
			case CharaPrefabType.CommonTypeA:	// 顔 頬 の画像は使用しない
			case CharaPrefabType.CommonTypeB:
				break;
			default:
				// 表情オブジェクトの取得
				faceObj = GetAndInstantiateFaceObject(no, faceObjPrefab, false, ischangediff);
				FaceObjDic[CharaList[no]] = faceObj;
				break;
		}

		// 設定立ち絵オブジェクトの取得
		tmpObj = GetAndInstantiateBustUpObject(no, startposx, startposy, BodyObjPrefab, false, ischangediff);
        BodyObjDic[CharaList[no]] = tmpObj;

        if (tmpObj != null)
        {
			// 体オブジェクトの差分セットアップ
            if (face >= 0)
            {
				switch (CharaPrefabTypeList[no])
				{
					case CharaPrefabType.Designated:
						if (faceObj != null)
						{
							ChangeFace changeFace = faceObj.GetComponent<ChangeFace>();
                            if (changeFace == null)
                            {
								faceObj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = face;
                            }
                            else
                            {
								changeFace.face_range = face;
                            }
						}
						break;
					case CharaPrefabType.CommonTypeA:
					case CharaPrefabType.CommonTypeB:
						tmpObj.transform.Find("base/face").GetComponent<ChangeFace>().face_range = face;
						break;
					default:
						break;
				}
			}

			// Cheek is applied only to Designated characters. FaceObjDic for this name was just
			// set to faceObj, so the root's cheek child is tried first and Canvas/chara/base/cheek
			// second, both on the same object.
			if (cheek >= 0)
			{
				switch (CharaPrefabTypeList[no])
				{
					case CharaPrefabType.Designated:
						if (faceObj != null)
						{
							ChangeCheek changeCheek = null;
                            if (FaceObjDic[CharaList[no]].transform.Find("cheek") != null)
                            {
                                changeCheek = FaceObjDic[CharaList[no]].transform.Find("cheek").GetComponent<ChangeCheek>();
                            }
                            if (changeCheek == null)
							{
								faceObj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = cheek;
							}
							else
							{
								changeCheek.cheek_range = cheek;
							}
						}
						break;
				}
			}

			// A face without ChangeFace on its root goes to the body's base/face charatest through
			// SetRawImage; the root-ChangeFace kind is instead reparented under the body by
			// BustUpShow.
			if (faceObj != null && faceObj.GetComponent<ChangeFace>() == null) {
				tmpObj.transform.Find("base/face").GetComponent<charatest>().SetRawImage(faceObj);
			}

			SetBustUpLayer(tmpObj, islayer, layer, frontlayer, backlayer);
        }
        else
        {
			return new GameObject[] { tmpObj, faceObj };
        }

		// Zeroing alpha lets BustUpShow fade the portrait in from nothing.
		CanvasGroup tmpcanvasgroup = tmpObj.GetComponent<CanvasGroup>();
		tmpcanvasgroup.alpha = 0;

		string tmpfilename = string.Empty;
		Sprite tmpSprite = null;
		string tmpText = null;
		int k = 0;

		// Spriteの差し替え
		CharaPrefabType tmpprefabtype = CharaPrefabTypeList[no];
		// Sprite sources follow preViewMode. AllServer tries only the preview server.
		// ServerAndLocalAndBuildIn tries the server, then the local chara folder, then the
		// built-in sprite. LocalAndBuildIn skips the server, and any other mode keeps what is
		// built in.
		switch (tmpprefabtype)
		{
			case CharaPrefabType.Designated:
				// Designated bodies keep their prefab layout, and only the base Image sprite is
				// fetched again, by the name of the sprite already assigned. The prefab's base
				// sprite therefore has to be set.
				if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
				{
					// 本体
					string name = tmpObj.transform.Find("base").GetComponent<Image>().sprite.name;
					tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + name);
					tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
				}
				else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
				{
					// 本体
					string name = tmpObj.transform.Find("base").GetComponent<Image>().sprite.name;
					tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + name);
					if (tmpSprite == null)
					{
						tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(name));
					}
					if (tmpSprite == null)
                    {
						// Resorcesフォルダから取得
						tmpSprite = tmpObj.transform.Find("base").GetComponent<Image>().sprite;
					}

					tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
				}
				else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
				{
					// 本体
					string name = tmpObj.transform.Find("base").GetComponent<Image>().sprite.name;
					tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(name));
					if (tmpSprite == null)
                    {
						// Resorcesフォルダから取得
						tmpSprite = tmpObj.transform.Find("base").GetComponent<Image>().sprite;
					}

					tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
				}
				else
                {
					// 特に処理しない（Resorcesフォルダから取得）
				}
				break;

			case CharaPrefabType.CommonTypeA:
				{
					// The CSV name takes at most the first two state entries, each prefixed with
					// '_'. States {"s1","s2","s3"} for character A give common_typeA_A_s1_s2.csv,
					// and no states give common_typeA_A.csv.
					tmpfilename = string.Empty;
					k = 0;

					foreach (string s in CharaStateDic[CharaList[no]])
					{
						if (k >= 2)
							break;
						tmpfilename = tmpfilename + "_" + s;
						k++;
					}

					if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
					{
						tmpText = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeA_" + CharaList[no] + tmpfilename + ".csv");
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
					{
						tmpText = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeA_" + CharaList[no] + tmpfilename + ".csv");
						if (tmpText == null)
						{
							tmpText = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeA_" + CharaList[no] + tmpfilename + ".csv"));
						}
						if (tmpText == null)
                        {
							// Resouces フォルダから読み込む
							TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmpfilename);
							if (csvtext != null)
							{
								tmpText = csvtext.text;
							}
						}
                    }
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
					{
						tmpText = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeA_" + CharaList[no] + tmpfilename + ".csv"));
						if (tmpText == null)
						{
							// Resouces フォルダから読み込む
							TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmpfilename);
							if (csvtext != null)
							{
								tmpText = csvtext.text;
							}
						}
					}
					else
                    {
						// Resouces フォルダから読み込む
						TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmpfilename);
						if (csvtext != null)
						{
							tmpText = csvtext.text;
						}
					}

					// When no source returns text, the body keeps the prefab's sprite and parts.
					if (tmpText != null)
					{
						using (StringReader csvreader = new StringReader(tmpText))
						{
							string csvline;
							TextReader csvsr = csvreader;
							// CSV layout: column 0 of the first row names the body sprite, and
							// column 1 of row i fills parts2[i] of the kao part. An empty first
							// column skips every change, parts included.
							if ((csvline = csvsr.ReadLine()) != null)
							{
								if (csvline.Split(',')[0] != string.Empty)
								{
									if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + csvline.Split(',')[0]);
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + csvline.Split(',')[0]);
										if (tmpSprite == null)
										{
											tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(csvline.Split(',')[0]));
										}
										if (tmpSprite == null)
                                        {
											// Resources フォルダから読み込む
											tmpSprite = Resources.Load<Sprite>("base/" + csvline.Split(',')[0]);
										}

										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(csvline.Split(',')[0]));
										if (tmpSprite == null)
										{
											// Resources フォルダから読み込む
											tmpSprite = Resources.Load<Sprite>("base/" + csvline.Split(',')[0]);
										}

										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else
                                    {
										// Resources フォルダから読み込む
										tmpSprite = Resources.Load<Sprite>("base/" + csvline.Split(',')[0]);
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}

									ChangeEXTRAParts tmpChangeParts = tmpObj.transform.Find("base/face/layer/kao").GetComponent<ChangeEXTRAParts>();

									// Rows are read one per parts2 entry after the first. Once the
									// CSV runs out, each remaining entry copies parts2[0]; with
									// three entries and a one-row CSV, entries 1 and 2 both take
									// row 0's value. Rows beyond parts2.Length are never read.
									for (int i = 0; i < tmpChangeParts.parts2.Length; i++)
                                    {
										if (i == 0)
                                        {
											tmpChangeParts.parts2[i] = csvline.Split(',')[1];
											continue;
                                        }

										if ((csvline = csvsr.ReadLine()) != null)
                                        {
											tmpChangeParts.parts2[i] = csvline.Split(',')[1];
										}
										else
                                        {
											tmpChangeParts.parts2[i] = tmpChangeParts.parts2[0];
                                        }
									}
									
									csvsr = null;
								}
							}
						}
					}
				}
                break;
			case CharaPrefabType.CommonTypeB:
				{
					// Same state-suffix naming as CommonTypeA, with the common_typeB_ prefix.
					tmpfilename = string.Empty;
					k = 0;

					foreach (string s in CharaStateDic[CharaList[no]])
					{
						if (k >= 2)
							break;
						tmpfilename = tmpfilename + "_" + s;
						k++;
					}

					if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
					{
						tmpText = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeB_" + CharaList[no] + tmpfilename + ".csv");
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
					{
						tmpText = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeB_" + CharaList[no] + tmpfilename + ".csv");
						if (tmpText == null)
						{
							tmpText = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeB_" + CharaList[no] + tmpfilename + ".csv"));
						}
						if (tmpText == null)
                        {
							// Resouces フォルダから読み込む
							TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmpfilename);
							if (csvtext != null)
							{
								tmpText = csvtext.text;
							}
						}
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
					{
						tmpText = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeB_" + CharaList[no] + tmpfilename + ".csv"));
						if (tmpText == null)
						{
							// Resouces フォルダから読み込む
							TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmpfilename);
							if (csvtext != null)
							{
								tmpText = csvtext.text;
							}
						}
					}
					else
                    {
						// Resouces フォルダから読み込む
						TextAsset csvtext = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmpfilename);
						if (csvtext != null)
						{
							tmpText = csvtext.text;
						}
					}

					if (tmpText != null)
					{
						using (StringReader csvreader = new StringReader(tmpText))
						{
							string csvline;
							TextReader csvsr = csvreader;
							if ((csvline = csvsr.ReadLine()) != null)
							{
								Debug.Log("welletec8ios prepare " + csvline);
								// 本体
								if (csvline.Split(',')[0] != string.Empty)
								{
									if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + csvline.Split(',')[0]);
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + csvline.Split(',')[0]);
										if (tmpSprite == null)
										{
											tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(csvline.Split(',')[0]));
										}
										if (tmpSprite == null)
                                        {
											// Resources フォルダから読み込む
											tmpSprite = Resources.Load<Sprite>("charaimage/" + csvline.Split(',')[0]);
										}
										
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
									{
										tmpSprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(csvline.Split(',')[0]));
										if (tmpSprite == null)
										{
											// Resources フォルダから読み込む
											tmpSprite = Resources.Load<Sprite>("charaimage/" + csvline.Split(',')[0]);
										}
										
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}
									else
                                    {
										// Resources フォルダから読み込む
										tmpSprite = Resources.Load<Sprite>("charaimage/" + csvline.Split(',')[0]);
										tmpObj.transform.Find("base").GetComponent<Image>().sprite = tmpSprite;
									}

									// CommonTypeB drives five layers, and column j+1 of each row
									// goes to layer j. The row count comes from layer01's
									// parts2.Length, so the other layers need arrays at least that
									// long.
									ChangeEXTRAParts[] partsChange = new ChangeEXTRAParts[5];
									partsChange[0] = tmpObj.transform.Find("base/face/layer/layer01").GetComponent<ChangeEXTRAParts>();
									partsChange[1] = tmpObj.transform.Find("base/face/layer/layer02").GetComponent<ChangeEXTRAParts>();
									partsChange[2] = tmpObj.transform.Find("base/face/layer/layer03").GetComponent<ChangeEXTRAParts>();
									partsChange[3] = tmpObj.transform.Find("base/face/layer/layer04").GetComponent<ChangeEXTRAParts>();
									partsChange[4] = tmpObj.transform.Find("base/face/layer/layer05").GetComponent<ChangeEXTRAParts>();
									// inputtext marks each layer that got a column from any row,
									// and layers never given one are deactivated after the loop. A
									// first row "b,x,y" sets layers 0 and 1 only, so layers 2 to 4
									// end up hidden unless a later row has more columns.
									bool[] inputtext = new bool[5];

									for (int i = 0; i < partsChange[0].parts2.Length; i++)
									{
										if (i == 0)
										{
											for (int j = 0; j < partsChange.Length; j++)
											{
												// A short row skips its missing layers, and those
												// entries keep their prefab values.
												if (1 + j >= csvline.Split(',').Length)
													continue;
												inputtext[j] = true;
												partsChange[j].parts2[i] = csvline.Split(',')[1 + j];
											}
											continue;
										}

										if ((csvline = csvsr.ReadLine()) != null)
                                        {
											for (int j = 0; j < partsChange.Length; j++)
											{
												if (1 + j >= csvline.Split(',').Length)
													continue;
												inputtext[j] = true;
												partsChange[j].parts2[i] = csvline.Split(',')[1 + j];
											}
										}
                                        else
                                        {
											// Past the end of the CSV, each layer's entry copies
											// that layer's entry 0.
											for (int j = 0; j < partsChange.Length; j++)
                                            {
												partsChange[j].parts2[i] = partsChange[j].parts2[0];
                                            }
                                        }
									}
									for (int i = 0; i < partsChange.Length; i++)
                                    {
										partsChange[i].gameObject.SetActive(inputtext[i]);
									}
									csvsr = null;
								}
							}
						}
					}
				}
				break;
			default:
				break;
		}

		return  new GameObject[] { tmpObj, faceObj };
    }

	/// <summary>
	/// キャラ立ち絵の表示処理
	/// Builds the body and face with BustUpShowCreateObjectFunc and fades the body in. Normal moves
	/// it by movex/movey a frame from the start position, stopping at the end position. Rising and
	/// SquatDown instead run through the three Y targets, each over its number of frames with
	/// smoothstep easing, while the fade goes on. Enter, skip or the config screen finish at once.
	/// </summary>
	private IEnumerator BustUpShow(int no, int startposx, int endposx, float movex, int startposy, int endposy, float movey, float alpha, bool islayer, int layer, bool frontlayer, bool backlayer, int face, int cheek, BustUpShowHideMoveType movetype, float[] targets, float[] frames)
	{
		// 同じ位置にいる他のキャラの立ち絵を消す
		DestroySamePositionChara(no, endposx);

		GameObject bodyPrefab = null;
		GameObject facePrefab = null;
		// TryGetValue leaves these null when the name has no entry; BustUpShowCreateObjectFunc
		// also writes these dictionaries with the objects it builds.
		BodyObjDic.TryGetValue(CharaList[no], out bodyPrefab);
		FaceObjDic.TryGetValue(CharaList[no], out facePrefab);
		// Skipping runs no look-ahead preload, so the prefabs are loaded by the file names of the
		// current state, as CharaFunc does when it swaps a portrait while skipping.
		if (skip || bodyPrefab == null)
		{
			string bodyFile = GetBustUpFileName(no);
			if (bodyFile == null)
			{
				yield break;
			}
			string faceFile = GetBustUpFaceFileName(no);
			// Without a face file name, one is derived from the body's: "b01.png" gives
			// "b01_face.png", loaded as chara/b01_face.
			if (faceFile == null || faceFile == string.Empty)
			{
				faceFile = Path.GetFileNameWithoutExtension(bodyFile) + "_face" + Path.GetExtension(bodyFile);
			}
			bodyPrefab = Resources.Load<GameObject>("chara/" + Path.GetFileNameWithoutExtension(bodyFile));
			facePrefab = Resources.Load<GameObject>("chara/" + Path.GetFileNameWithoutExtension(faceFile));
		}
		// The show goes on when there is a body prefab or at least one preloaded object for this
		// slot.
		if (bodyPrefab == null && PreLoadCharaObjectList[no].Count == 0)
		{
			yield break;
		}

		GameObject[] objs = BustUpShowCreateObjectFunc(no, startposx, startposy, face, cheek, islayer, layer, frontlayer, backlayer, bodyPrefab, facePrefab);
		GameObject obj = objs[0];
		// A null body means nothing was built, and the slots are left untouched.
		if (obj == null)
		{
			yield break;
		}
		// A face with ChangeFace on its root is drawn as a child of the body's base; the other
		// kind stays under the character renderer.
		if (objs[1] != null && objs[1].GetComponent<ChangeFace>() != null)
		{
			objs[1].transform.SetParent(obj.transform.Find("base").transform, false);
		}
		// Storing both objects under the same index lets BustUpHide find the face from the body's
		// slot.
		CharaObjects[no] = obj;
		CharaFaceObjects[no] = objs[1];

		CanvasGroup canvasgroup = obj.GetComponent<CanvasGroup>();
		if (movetype == BustUpShowHideMoveType.Normal)
		{
			float posx = startposx;
			float posy = startposy;
			// Each frame adds alpha, so alpha 0.1 ends after 10 frames. Positions are clamped at
			// the end position, but the loop ends on full opacity, so a slow move is cut short and
			// finished by the snap below. A zero or negative alpha skips the loop.
			while (canvasgroup.alpha < 1f && alpha > 0f)
			{
				// Unity's == reports a destroyed object as null, so the coroutine stops if the
				// portrait was destroyed elsewhere mid-fade.
				if (obj == null)
				{
					yield break;
				}
				if (enterkey || skip || _config)
				{
					break;
				}
				canvasgroup.alpha += alpha;
				posx += movex;
				posy += movey;
				if ((movex > 0f && posx > endposx) || (movex < 0f && posx < endposx))
				{
					posx = endposx;
				}
				if ((movey > 0f && posy > endposy) || (movey < 0f && posy < endposy))
				{
					posy = endposy;
				}
				obj.transform.localPosition = new Vector3((int)posx, (int)posy, 0);
				yield return null;
			}
		}
		else
		{
			// Each phase starts where the previous one left the portrait and moves only Y toward
			// targets[phase], with X fixed at endposx. frames needs an entry for every target.
			for (int phase = 0; phase < targets.Length; phase++)
			{
				Vector3 frompos = obj.transform.localPosition;
				Vector3 topos = new Vector3(endposx, targets[phase], 0);
				float progress = 0f;
				// A phase of zero frames snaps to its target in one update.
				while (progress < 1f)
				{
					if (obj == null)
					{
						yield break;
					}
					if (enterkey || skip || _config)
					{
						// Setting phase past the end makes this break leave both loops.
						phase = targets.Length;
						break;
					}
					// With frames 4, progress goes 0.25, 0.5, 0.75, 1. Smoothstep gives 0.15625 at
					// 0.25 and 0.5 at 0.5, so the motion starts and ends slowly.
					progress = (frames[phase] > 0f) ? progress + 1f / frames[phase] : 1f;
					float rate = Mathf.Min(progress, 1f);
					float smooth = rate * rate * (3f - 2f * rate);
					Vector3 pos = (1f - smooth) * frompos + topos * smooth;
					obj.transform.localPosition = new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
					canvasgroup.alpha = Mathf.Min(canvasgroup.alpha + alpha, 1f);
					yield return null;
				}
			}
		}
		// Finished or interrupted, the portrait lands fully visible at endposx, endposy; for
		// Rising and SquatDown that is endposy, not the last target.
		if (obj != null)
		{
			canvasgroup.alpha = 1f;
			obj.transform.localPosition = new Vector3(endposx, endposy, 0);
		}
	}

	/// <summary>
	/// キャラ立ち絵の消去処理
	/// Fades the body out from where it stands, moving it by movex/movey a frame, then destroys
	/// the body and its face and clears both slots, so the next show builds them anew. CharaFunc
	/// has already applied the expression, and moves the portrait itself when the line gives a
	/// position, so face, cheek, posx and posy only keep the call in step with BustUpShow.
	/// </summary>
	private IEnumerator BustUpHide(GameObject obj, int posx, float movex, int posy, float movey, float alpha, bool islayer, int layer, bool frontlayer, bool backlayer, int face, int cheek)
	{
		// IndexOf gives -1 for an object not held in CharaObjects; then only the body is destroyed
		// and no slot is cleared.
		int no = System.Array.IndexOf(CharaObjects, obj);
		SetBustUpLayer(obj, islayer, layer, frontlayer, backlayer);

		CanvasGroup canvasgroup = obj.GetComponent<CanvasGroup>();
		Vector3 pos = obj.transform.localPosition;
		// Alpha 0.25 takes 4 frames, and with no end position the portrait drifts by movex/movey
		// until it is transparent. A zero or negative alpha skips straight to destruction.
		while (canvasgroup.alpha > 0f && alpha > 0f)
		{
			if (obj == null)
			{
				yield break;
			}
			if (enterkey || skip || _config)
			{
				break;
			}
			canvasgroup.alpha -= alpha;
			pos.x += movex;
			pos.y += movey;
			obj.transform.localPosition = new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
			yield return null;
		}

		// 立ち絵と表情を破棄して登録を外す
		Destroy(obj);
		if (no >= 0)
		{
			Destroy(CharaFaceObjects[no]);
			CharaObjects[no] = null;
			CharaFaceObjects[no] = null;
		}
	}

	/// <summary>
	/// キャラ立ち絵の表情変更処理
	/// </summary>
	private void SetFaceType(GameObject obj, int face)
	{
		// Reaches ChangeFace at the body's base/face, the path CommonTypeA and CommonTypeB bodies
		// use; Designated expressions are set on the separate face object in
		// BustUpShowCreateObjectFunc.
		obj.transform.Find("base/face").GetComponent<ChangeFace>().face_range = face;
	}
	#endregion
}
