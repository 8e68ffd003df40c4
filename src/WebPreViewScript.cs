/*
 * Holds the static settings that decide where preview assets come from, and reads them from two
 * text files in ExternalResources/config beside the data folder. LoadConfigFile reads
 * preview_mode.txt to pick a PreViewMode, then preview_ServerURL.txt for the server URL and
 * per-asset directories. Both files are read with UnityWebRequest, with FileManager.URI in front
 * of the path, waiting synchronously. Other code, such as ChangeEXTRAParts, reads these fields
 * directly, so LoadConfigFile must run before those lookups for the files to take effect;
 * otherwise the defaults below stay in place.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.U2D;

public class WebPreViewScript : MonoBehaviour
{
    /// <summary>
    /// As ChangeEXTRAParts uses it: AllServer means the preview server only,
    /// ServerAndLocalAndBuildIn means server then local files then built-in assets, LocalAndBuildIn
    /// skips the server, and BuildIn means built-in assets only.
    /// </summary>
    public enum PreViewMode
    {
        AllServer,
        ServerAndLocalAndBuildIn,
        LocalAndBuildIn,
        BuildIn,
    }
    /// <summary>
    /// Base URL of the preview server; it stays empty until preview_ServerURL.txt supplies a
    /// ServerURL line.
    /// </summary>
    public static string preViewFileURL = string.Empty;
    /// <summary>
    /// Directory parts appended to preViewFileURL; each can be replaced by its matching key in
    /// preview_ServerURL.txt.
    /// </summary>
    public static string preViewFileDir_CharaCSV = "characsv/";
    public static string preViewFileDir_CharaImage = "charaimage/";
    public static string preViewFileDir_BG = "bg/";
    public static string preViewFileDir_CG = "cg/";
    public static string preViewFileDir_BGM = "bgm/";
    public static string preViewFileDir_SE = "se/";
    public static string preViewFileDir_VOICE = "voice/";
    public static string preViewFileDir_FaceCSV = "facecsv/";

    /// <summary>
    /// BuildIn stays in effect when the config file is not read or no line names a mode.
    /// </summary>
    public static PreViewMode preViewMode = PreViewMode.BuildIn;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void LoadConfigFile() {
        FileManager filemanager = FileManager.Instance;
        using (UnityWebRequest www = UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_mode.txt"))
        {
            www.Send();
            while (!www.isDone)
            {
                // Only a network error ends the wait early here; HTTP errors are not checked,
                // unlike in GetText.
                if (www.isNetworkError)
                {
                    break;
                }
            }
            if (!www.isNetworkError)
            {
                string _line;
                TextReader textReader = new StringReader(www.downloadHandler.text);
                while ((_line = textReader.ReadLine()) != null)
                {
                    // Blank lines and lines whose very first character is ';' are skipped; a ';'
                    // after leading spaces does not mark a comment.
                    if (_line.TrimStart().Length == 0)
                    {
                        continue;
                    }
                    if (_line.Substring(0, 1) == ";")
                    {
                        continue;
                    }
                    // A mode line must be exactly the mode name: TrimStart only feeds the length
                    // test while Substring reads the untrimmed line, so "BuildIn " or " BuildIn"
                    // matches nothing. If several mode lines match, the last one wins.
                    if (_line.TrimStart().Length == 9 && _line.Substring(0, 9) == "AllServer")
                    {
                        preViewMode = PreViewMode.AllServer;
                    }
                    if (_line.TrimStart().Length == 24 && _line.Substring(0, 24) == "ServerAndLocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.ServerAndLocalAndBuildIn;
                    }
                    if (_line.TrimStart().Length == 15 && _line.Substring(0, 15) == "LocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.LocalAndBuildIn;
                    }
                    if (_line.TrimStart().Length == 7 && _line.Substring(0, 7) == "BuildIn")
                    {
                        preViewMode = PreViewMode.BuildIn;
                    }
                }
                // Logs the chosen mode; this runs only when preview_mode.txt was fetched without a
                // network error.
                switch (preViewMode)
                {
                    case PreViewMode.AllServer:
                        Debug.Log("AllServer");
                        break;
                    case PreViewMode.ServerAndLocalAndBuildIn:
                        Debug.Log("ServerAndLocalAndBuildIn");
                        break;
                    case PreViewMode.LocalAndBuildIn:
                        Debug.Log("LocalAndBuildIn");
                        break;
                    case PreViewMode.BuildIn:
                        Debug.Log("BuildIn");
                        break;
                }
            }

            // The second file is requested whatever happened to the first, inside the first
            // request's using block.
            using (UnityWebRequest www_config = UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_ServerURL.txt"))
            {
                www_config.Send();
                while (!www_config.isDone)
                {
                    if (www_config.isNetworkError)
                    {
                        break;
                    }
                }
                if (!www_config.isNetworkError)
                {
                    string _line;
                    TextReader textReader = new StringReader(www_config.downloadHandler.text);
                    while ((_line = textReader.ReadLine()) != null)
                    {
                        if (_line.TrimStart().Length == 0)
                        {
                            continue;
                        }
                        if (_line.Substring(0, 1) == ";")
                        {
                            continue;
                        }
                        // Each setting line looks like key="value": the key is the text before the
                        // first '=', compared exactly, and the value is the text between the first
                        // two double quotes. For example, Chara="img/chara/" sets
                        // preViewFileDir_CharaImage to img/chara/, and a matched key must carry a
                        // quoted value.
                        if (_line.Split('=')[0] == "ServerURL")
                        {
                            preViewFileURL = _line.Split('\"')[1];
                            Debug.Log("preViewFileURL = " + preViewFileURL);
                        }
                        // "Chara" sets the image directory that ChangeEXTRAParts uses; the CSV
                        // directory has its own key, "CharaCSV".
                        if (_line.Split('=')[0] == "Chara")
                        {
                            preViewFileDir_CharaImage = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_CharaImage = " + preViewFileDir_CharaImage);
                        }
                        if (_line.Split('=')[0] == "CharaCSV")
                        {
                            preViewFileDir_CharaCSV = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_CharaCSV = " + preViewFileDir_CharaCSV);
                        }
                        if (_line.Split('=')[0] == "BG")
                        {
                            preViewFileDir_BG = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_BG = " + preViewFileDir_BG);
                        }
                        if (_line.Split('=')[0] == "CG")
                        {
                            preViewFileDir_CG = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_CG = " + preViewFileDir_CG);
                        }
                        if (_line.Split('=')[0] == "BGM")
                        {
                            preViewFileDir_BGM = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_BGM = " + preViewFileDir_BGM);
                        }
                        if (_line.Split('=')[0] == "SE")
                        {
                            preViewFileDir_SE = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_SE = " + preViewFileDir_SE);
                        }
                        if (_line.Split('=')[0] == "VOICE")
                        {
                            preViewFileDir_VOICE = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_VOICE = " + preViewFileDir_VOICE);
                        }
                        if (_line.Split('=')[0] == "FaceCSV")
                        {
                            preViewFileDir_FaceCSV = _line.Split('\"')[1];
                            Debug.Log("preViewFileDir_FaceCSV = " + preViewFileDir_FaceCSV);
                        }
                    }
                }
            }
        }
    }
}
