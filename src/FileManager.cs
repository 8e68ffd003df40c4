using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// スクリプト実行中はプレビュー可能なスクリプトに。
[ExecuteInEditMode]
public class FileManager : MonoBehaviour
{
    public static FileManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                var go = new GameObject { name = "FileManager" };
                mInstance = go.AddComponent<FileManager>();
                DontDestroyOnLoad(go);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    private FileManager()
    {
    }

    private bool startProgress = false;
    private Dictionary<string, float> progressMap = new Dictionary<string, float>();
    private Dictionary<string, bool> finishedMap = new Dictionary<string, bool>();
    private GUIStyle style;
    private GUIStyleState stylestate;
    private String guitxt;
    private ResourceRequest resReq;
    private int count_dl = 0;
    public static List<GameObject> alwaysobjlist = new List<GameObject>();
    public static List<GameObject> objlist = new List<GameObject>();
    public static List<Sprite> spritelist = new List<Sprite>();
    private GameObject prefabmanager;
    private static FileManager mInstance;
    public bool preload = false;
    private float fps;
    private List<string> fileNotExistList = new List<string>();

    private GameObject dialog;
    public static MyDialog myDialog;

    int objlistsize = 0;
    // url

    public static String URI = "file://";
    public static Dictionary<String, Sprite> spriteDic = new Dictionary<string, Sprite>();
    public delegate void FileManagerLoad(string url, WWW www);
    // progress:   0 ~ 100 が入る
    public delegate void FileManagerProgress(string url, float progress, bool finished);

	// Use this for initialization
	void Start () {
    if (dialog == null)
    {
      dialog = Resources.Load("Prefab/Dialog") as GameObject;
      dialog = GameObject.Instantiate(dialog, new Vector3(0, 0, 0), this.transform.rotation);
      dialog.name = "Dialog";
      myDialog = dialog.GetComponent<MyDialog>();
      DontDestroyOnLoad(dialog);
    }
    style = new GUIStyle();
    style.fontSize = 30;
    stylestate = new GUIStyleState();
    stylestate.textColor = Color.blue;
    style.normal = stylestate;
    guitxt = string.Empty;
  }

  public void AddSpriteDic(List<Sprite> _spritelist)
  {
    foreach(Sprite _sp in _spritelist){
      spriteDic[_sp.name]=_sp;
    }
  }
    public void InitSpriteDic()
    {
        spriteDic.Clear();
    }
    // キャッシュした画像への参照を外す。実体は呼び出し側の Resources.UnloadUnusedAssets で解放される
    public void UnloadImage()
    {
        spriteDic.Clear();
        spritelist.Clear();
    }
	public IEnumerator StartPreLoadData(string path)
	{
		TextAsset ta = Resources.Load(path) as TextAsset ;
		yield return PreLoadData(ta);
	}

  public IEnumerator StartPreLoadSpriteData(string path)
  {
    TextAsset ta = Resources.Load(path) as TextAsset ;
    yield return PreLoadSpriteData(ta);
  }

  public IEnumerator PreLoadSpriteData(TextAsset textasset){
    string csvText = textasset.text;
    StringReader reader = new StringReader (csvText);
    while (reader.Peek()>-1) {
      // 一行毎読み込む
      string str = reader.ReadLine();

      if (str == "") continue;

      string[] s = str.Split(new char[] { '\t' });
      Sprite _sprite=Resources.Load<Sprite>(s[1]+"/"+s[0]);
      spriteDic[s[0]]=_sprite;
      spritelist.Add(_sprite);
    }
    yield return null;
  }

  public IEnumerator PreLoadData(TextAsset textasset){

    string csvText = textasset.text;
    StringReader reader = new StringReader (csvText);
    while (reader.Peek()>-1) {
      // 一行毎読み込む
      string str = reader.ReadLine();

      if (str == "") continue;

      string[] s = str.Split(new char[] { '\t' });
      resReq = Resources.LoadAsync<GameObject> (s [0] + "/" + s [1]);
      while (!resReq.isDone) {
        yield return 0;
      }
      if (resReq.asset is Sprite) {
        spriteDic [s [1]] = resReq.asset as Sprite;
        spritelist.Add(resReq.asset as Sprite); 
      }
      if(s[2]=="TRUE"){
        alwaysobjlist.Add (resReq.asset as GameObject);
      }else{
        objlist.Add (resReq.asset as GameObject);
      }
    }
    yield return null;
  }

  public IEnumerator PreLoadData(string path){
    while (!preload) {
      yield return 0;
    }
    resReq = Resources.LoadAsync<GameObject> (path);
    while (!resReq.isDone) {
      yield return 0;
    }
    objlist.Add(resReq.asset as GameObject);
  }

  public IEnumerator PreLoadAlwaysData(string path){
    while (!preload) {
      yield return 0;
    }
    resReq = Resources.LoadAsync<GameObject> (path);
    while (!resReq.isDone) {
      yield return 0;
    }
    alwaysobjlist.Add(resReq.asset as GameObject);
  }

  private IEnumerator LoadBustUp()
  {
    TextAsset ta = Resources.Load("TmpData/Chara") as TextAsset ;
    string csvText = ta.text;
    StringReader reader = new StringReader (csvText);

    string[] charaarr=null;
    string chara = null;
    string layout = null;
    // 一行毎読み込む
    while (reader.Peek()>-1) {

      // Chara.tsvをTabで区切って、layout取得
      string str = reader.ReadLine();

      if (str == "") continue;


      string[] s = str.Split(new char[] { '\t' });
      if(charaarr==null){
        charaarr=new string[s.Length-1];
        for(int i=1;i<s.Length;i++){
          charaarr[i-1]=s[i];
        }
      }else{
        chara=s[0];
        for(int i=0;i<charaarr.Length;i++){
          layout=s[i+1];
          TextAsset tatmp = Resources.Load("DefaultChara/"+chara+"/LayoutData/"+layout) as TextAsset ;
          if(tatmp==null) continue;
          string csvTextTmp = tatmp.text;
          StringReader readerTmp = new StringReader (csvTextTmp);
          while (readerTmp.Peek()>-1) {
            string strtmp = readerTmp.ReadLine();
            if (strtmp == "") continue;
            string[] stmp = strtmp.Split(new char[] { '\t' });
            for(int j=0;j<stmp.Length;j=j+2){
              resReq = Resources.LoadAsync<Sprite> ("DefaultChara/"+chara + "/" +stmp[j]);
              spriteDic[stmp[j+1]]=resReq.asset as Sprite;
            }
          }
        }
      }
    }
    reader.Close();
    yield return null;
  }

	void OnGUI ()
	{
	}

	// Update is called once per frame
	void Update () {
      if(ADVManager.skip==true){
        preload=true;
      }
  fps=1.0f / Time.deltaTime;
	}

	// url からファイル読み込み
	public void LoadFile(string url, FileManagerLoad loadDelegate, bool cache = true)
        {
            if (FileExists(url)) {
                url = URI + FilePath (url);
            }
            StartCoroutine(Load (url,loadDelegate,cache));
	}
	IEnumerator Load(string url, FileManagerLoad loadDelegate, bool cache = true)
	{
		#if UNITY_EDITOR || UNITY_STANDALONE
		Debug.LogFormat("Start Download: {0}", url);
		#endif
		WWW www = new WWW(url);
    yield return www;
    if(string.IsNullOrEmpty(www.error)&& www.isDone==true){
      loadDelegate(url,www);
		  #if UNITY_EDITOR || UNITY_STANDALONE
		  Debug.LogFormat("Finish Download: {0}", url);
		  #endif
    }else{
      Debug.Log("error"+www.error);
      Debug.Log("url:"+url);
      Debug.Log("loadDelegate:"+loadDelegate);
      Debug.Log("www:"+www.text);
      Debug.Log ("フリーズ・・？");
      www.Dispose();
      yield break;
    }
    // キャッシュする場合は
		// 永続データのパスに保存(上書き)
    if (cache && !url.Contains(URI)) {
			string path = FilePath(url);
			File.WriteAllBytes(path, www.bytes);
			#if UNITY_EDITOR || UNITY_STANDALONE
			Debug.LogFormat("Finish download: \n{0} \n{1}", url, path);
			#endif
		}
		www.Dispose();
	}

  public void LoadURL(string url, FileManagerProgress progressDelegate, bool cache = true)
  {
// ファイルが存在する場合は新規ダウンロードの必要なし
if (FileExists(url)) {
  return;
}
StartCoroutine(Load (url,progressDelegate,cache));
}
IEnumerator Load(string url, FileManagerProgress progressDelegate, bool cache = true)
{
  #if UNITY_EDITOR || UNITY_STANDALONE
  Debug.LogFormat("Start Download: {0}", url);
  #endif
  WWW www = new WWW(url);
  while(www.isDone == false){
        UnityEngine.SceneManagement.Scene _sceneadv=UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        if(_sceneadv.name != "Download" && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "DownloadLite"){
    www.Dispose();
    yield break;
        }
    progressDelegate(url, Mathf.Ceil(www.progress * 100), false);
    yield return null;
  }
  #if UNITY_EDITOR || UNITY_STANDALONE
  if (!string.IsNullOrEmpty(www.error)) {
    progressDelegate(url, 99, true);
    yield return null;
  } else if (www.size != www.bytesDownloaded) {
    progressDelegate(url, 99, true);
    yield return null;
  }
  #endif
  // 99% がでたら100になるまでループして抜ける
  while(Mathf.Ceil(www.progress * 100) < 100) {
    progressDelegate(url, Mathf.Ceil(www.progress * 100), true);
    yield return null;
  }
  // 抜けた時点で100を通知
  // この onProgress はダウンロードページに進捗状況を表示する
  progressDelegate(url, 100, true);

  #if UNITY_EDITOR || UNITY_STANDALONE
  Debug.LogFormat("Finish Download: {0}", url);
  #endif
  if (cache && string.IsNullOrEmpty(www.error)) {
    string path = FilePath(url);
    File.WriteAllBytes(path, www.bytes);
    #if UNITY_EDITOR || UNITY_STANDALONE
    Debug.LogFormat("Finish download: \n{0} \n{1}", url, path);
    #endif
  }
  www.Dispose();
}

	public bool FileExists(string url)
	{
		string path = FilePath(url);
    FileInfo checkfile = new FileInfo(path);
		if (checkfile == null || !checkfile.Exists) {
			return false;
		}
		return true;
	}

	public string FilePath(string url)
	{
    String[] dirs=Directory.GetDirectories(UnityEngine.Application.persistentDataPath,"*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    // FileNameだけ取得する
		return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
	}

	public string StreamingAssetsFilePath(string url)
	{
		// FileNameだけ取得する
		return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
	}

  public string ScenarioFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/scenario")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/scenario","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/scenario/"+Path.GetFileName(url);
  }

  public string VoiceFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/voice")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/voice","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/voice/"+Path.GetFileName(url);
  }
    
  public string VoiceCSVFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/voicecsv")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/voicecsv","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/voicecsv/"+Path.GetFileName(url);
  }

  public string BGFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/bg")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/bg","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/bg/"+Path.GetFileName(url);
  }

  public string CGFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/cg")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/cg","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/cg/"+Path.GetFileName(url);
  }

  public string CharaFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/chara")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/chara","*",SearchOption.AllDirectories);
    if(Path.GetExtension(url)!=String.Empty){
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && checkfile.Exists) {
            Debug.Log(dir+"/"+Path.GetFileName(url));
            return dir+"/"+Path.GetFileName(url);
          }
      }
    }else{
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".png").Exists) {
            return dir+"/"+Path.GetFileName(url)+".png";
          }
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".jpg").Exists) {
            return dir+"/"+Path.GetFileName(url)+".jpg";
          }
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".jpeg").Exists) {
            return dir+"/"+Path.GetFileName(url)+".jpeg";
          }
      }
    }
    // FileNameだけ取得する
    return Application.dataPath+"/../ExternalResources/chara/"+Path.GetFileName(url);
  }

  public string CharaCSVFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/characsv")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/characsv","*",SearchOption.AllDirectories);
    if(Path.GetExtension(url)!=String.Empty){
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && checkfile.Exists) {
            Debug.Log(dir+"/"+Path.GetFileName(url));
            return dir+"/"+Path.GetFileName(url);
          }
      }
    }else{
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".csv").Exists) {
            return dir+"/"+Path.GetFileName(url)+".csv";
          }
      }
    }
    return Application.dataPath+"/../ExternalResources/characsv/"+Path.GetFileName(url);
  }

  public string CharaImageFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/charaimage")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/charaimage","*",SearchOption.AllDirectories);
    if(Path.GetExtension(url)!=String.Empty){
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && checkfile.Exists) {
            Debug.Log(dir+"/"+Path.GetFileName(url));
            return dir+"/"+Path.GetFileName(url);
          }
      }
    }else{
      foreach(String dir in dirs){
          FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".png").Exists) {
            return dir+"/"+Path.GetFileName(url)+".png";
          }
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".jpg").Exists) {
            return dir+"/"+Path.GetFileName(url)+".jpg";
          }
          if (checkfile != null && new FileInfo(dir+"/"+Path.GetFileName(url)+".jpeg").Exists) {
            return dir+"/"+Path.GetFileName(url)+".jpeg";
          }
      }
    }
    // FileNameだけ取得する
    return Application.dataPath+"/../ExternalResources/charaimage/"+Path.GetFileName(url);
  }

  public string ImageFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/image")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/image","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/image/"+Path.GetFileName(url);
  }

  public string JsonFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/json")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/json","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
      return Application.dataPath+"/../ExternalResources/json/"+Path.GetFileName(url);
  }

  public string BGMFilePath(string url)
  {
    if(Directory.Exists(Application.dataPath+"/../ExternalResources/bgm")){
      String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/bgm","*",SearchOption.AllDirectories);
      foreach(String dir in dirs){
        FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
        if (checkfile != null && checkfile.Exists) {
          return dir+"/"+Path.GetFileName(url);
        }
      }
    }
    FileInfo checkfile2 = new FileInfo(Application.dataPath+"/../ExternalResources/bgm/"+Path.GetFileName(url));
    if (checkfile2 == null || !checkfile2.Exists) {
      return FilePath(url);
    }
    return Application.dataPath+"/../ExternalResources/bgm/"+Path.GetFileName(url);
  }

  public string SeFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/se")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/se","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/se/"+Path.GetFileName(url);
  }

  public string SysSeFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/sysse")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/sysse","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/sysse/"+Path.GetFileName(url);
  }

  public string SysVoiceFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/sysvoice")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/sysvoice","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/sysvoice/"+Path.GetFileName(url);
  }

  public string MovieFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/movie")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/movie","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/movie/"+Path.GetFileName(url);
  }
  
  public string FaceCSVFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/facecsv")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/facecsv","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/facecsv/"+Path.GetFileName(url);
  }

  public string ScenarioConvertFilePath(string url)
  {
    if(!Directory.Exists(Application.dataPath+"/../ExternalResources/scenarioconvert")){
      return UnityEngine.Application.persistentDataPath + "/" + Path.GetFileName(url);
    }
    String[] dirs=Directory.GetDirectories(Application.dataPath+"/../ExternalResources/scenarioconvert","*",SearchOption.AllDirectories);
    foreach(String dir in dirs){
      FileInfo checkfile = new FileInfo(dir+"/"+Path.GetFileName(url));
      if (checkfile != null && checkfile.Exists) {
        return dir+"/"+Path.GetFileName(url);
      }
    }
    return Application.dataPath+"/../ExternalResources/scenarioconvert/"+Path.GetFileName(url);
  }

  public string FileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/" + Path.GetFileName(url);
  }

  public string ScenarioFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/scenario/" + Path.GetFileName (url);
  }

  public string VoiceFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/voice/" + Path.GetFileName (url);
  }

  public string BGFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/bg/" + Path.GetFileName (url);
  }

  public string CGFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/cg/" + Path.GetFileName (url);
  }

  public string CharaFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/chara/" + Path.GetFileName (url);
  }

  public string ImageFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/image/" + Path.GetFileName (url);
  }

  public string JsonFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/json/" + Path.GetFileName (url);
  }

  public string BGMFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/bgm/" + Path.GetFileName (url);
  }

  public string SeFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/se/" + Path.GetFileName (url);
  }

  public string MovieFileStreamingAssetsPath(string url)
  {
    return UnityEngine.Application.streamingAssetsPath + "/../ExternalResources/movie/" + Path.GetFileName (url);
  }

	// 取得したファイルを削除する
	public void RemoveFileCache(string url)
	{
		string path = FilePath(url);
		FileInfo f = new FileInfo (path);
		f.Delete ();
	}
    public string GetProgress()
    {
        float ret = 0;

        foreach (float f in progressMap.Values)
        {
            float currentProgress = f;
            ret += currentProgress;
        }
        ret /= fileNotExistList.Count;
        if (progressMap.Values.Count == 0)
        {
            return "";
        }
        if (Mathf.Ceil (ret).ToString () == "NaN") {
            return "0%";
        }
        return Mathf.Ceil(ret).ToString() + "%";
    }
    public int GetIntProgress()
    {
        float ret = 0;

        foreach (float f in progressMap.Values)
        {
            float currentProgress = f;
            ret += currentProgress;
        }
        ret /= fileNotExistList.Count;
        return (int)ret;
    }
    public float GetFloatProgress()
    {
        float ret = 0;

        foreach (float f in progressMap.Values)
        {
            float currentProgress = f;
            ret += currentProgress;
        }
        ret /= fileNotExistList.Count;
        return ret;
    }
    public int GetProgressCount()
    {
        return progressMap.Values.Count;
    }
    public bool GetStartProgress()
    {
        return startProgress;
    }
}
