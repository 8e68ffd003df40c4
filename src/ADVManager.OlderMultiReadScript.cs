// An older MultiReadScript overload (reading a TextReader) that stood in ADVManager.StateAndButtons.cs. It calls
// CheckStr and ReadScriptMode values (Normal2, NormalNoBack, NormalNoRead, NoMessage, Select) that exist
// nowhere here, so Game.csproj keeps this file out of the build; the game reads scripts with
// MultiReadScript in ADVManager.ReadScript.cs.
using System.Collections;
using System.IO;
using UnityEngine;

public partial class ADVManager:MonoBehaviour {
	/// <summary>
	/// 記憶媒体からテキストデータ読み込んでそれをデータとするメソッドです
	/// </summary>
	IEnumerator MultiReadScript(ReadScriptMode readScriptMode,TextReader sr,bool main = true,string scenariofilename = null){
		// When no scenario file name is passed, the current scenario field is used, and that is
		// the name each CheckStr call below receives.
		Debug.Log("読み込まれたリストの内容："+readScriptMode+"ｓｒ"+sr+"main"+main);
		if(scenariofilename==null){
			scenariofilename = scenario;
		}
		// If FileManager.objlist still holds entries, exactly one frame is yielded before the mod
		// thread is started; it does not wait for the list to empty.
		if(FileManager.objlist.Count!=0)
		{
			yield return null;
		}
		filemanager.StartModThreadProcess();
		decodestr = false;
		oldreadName = string.Empty;
		oldreadMessage = string.Empty;
		mode = Mode.read;
		line = string.Empty;
		int count = 0;
		bool isSkipNameEdit = true;
		// BoolDic is cleared before any line is read, so flags from a previously read script do
		// not carry into this one.
		BoolDic.Clear();
		yield return null;
		Debug.Log("今後いろんなところまで呼ばれて使われる重要な目次建設開始" + Time.time);
		while((line = sr.ReadLine()) != null ){
			count++;
			// isSkipNameEdit is true for the whole loop and only set false after it, so this
			// [name_edit] check is not entered during this read.
			if(line.TrimStart(new[]{'\n', '\r', '\t', ' ' }).Length!=0&&isSkipNameEdit==false){
				if(line.IndexOf("[name_edit]")!=-1){
					StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.skippingIsPossibleAfterTheNextTime)));
					break;
				}	
			}
			if(line.Length>0){
				// Lines whose first character is ';' are dropped before they reach CheckStr.
				if(line[0]==';'){
					continue;
				}
				else if((line.TrimStart(new[]{'\n', '\r', '\t', ' ' }).Length!=0)
					||(sr.Peek()==' '||sr.Peek()=='\r'||sr.Peek()=='\t'||sr.Peek()=='\n')){
					// The substring length equals the count of leading whitespace characters, so a
					// frame is yielded when that count is a positive multiple of 50, e.g. 50 or
					// 100 leading spaces.
					if((line.Substring(line.TrimStart(new[]{'\n', '\r', '\t', ' ' }).Length).Length>0)&&((line.Substring(line.TrimStart(new[]{'\n', '\r', '\t', ' ' }).Length).Length)%50==0)){
						yield return null;										
					}
				}
				else if(line.IndexOf("*", 0)>=0){
					if(skipCheckStr==string.Empty&&changenow==false){
						skipCheckStr += line + "\r\n";		
					}
					continue;
				}
			}
			// Whitespace-only lines are appended to skipCheckStr with a CRLF and are not parsed.
			if(line.TrimStart(new[]{'\n', '\r', '\t', ' ' }).Length==0){
				skipCheckStr += line + "\r\n";
				continue;
			}
			// Each mode passes its own four flags to CheckStr; Normal and Normal2 pass the same
			// set. CheckStr is started, not awaited, so the next line is read in the same frame.
			switch(readScriptMode){
			case ReadScriptMode.Normal:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,false, true, false, false,scenariofilename));
				}
				break;
			case ReadScriptMode.Normal2:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,false, true, false, false,scenariofilename));
				}
				break;
			case ReadScriptMode.NormalNoBack:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,false, true, true, false,scenariofilename));
				}
				break;
			case ReadScriptMode.NormalNoRead:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,true, true, false, true,scenariofilename));
				}
				break;
			case ReadScriptMode.NoMessage:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,false, false, false, false,scenariofilename));
				}
				break;
			case ReadScriptMode.Select:{
					StartCoroutine(CheckStr(line,count,sr,readScriptMode,false, false, false, false,scenariofilename));
				}
				break;
			}
			// While changenow is set, each line is followed by a 0.2 second wait plus one frame.
			if(changenow==true){
				yield return new WaitForSeconds(0.2f);
				yield return null;						
			}
		}
		isSkipNameEdit = false;
		Debug.Log("今後いろんなところまで呼ばれて使われる重要な目次建設完了（恐らく…）" + Time.time);
		// skipCheckStr is ended with one more CRLF, and the reader is disposed here, so the caller
		// cannot read from it afterwards.
		skipCheckStr += "\r\n";
		sr.Dispose();
		yield break;
	}
}
