/*
 * Posts a JSON body to a server command and keeps the parsed reply for other components to poll.
 * StartConnection runs DoConnection as a coroutine, and while it runs isConnecting returns true
 * and getRecievedJson returns null. Afterwards getRecievedJson returns the data string of the
 * reply envelope. If the request failed or the envelope could not be parsed, it loads the Error
 * scene instead. Start also builds AES-CBC encryptor and decryptor objects from fixed key and IV
 * strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SceneManagement;
using System;

public class JsonRequestController : MonoBehaviour
{
    /// <summary>
    /// Reply envelope: data carries the command's own JSON as a string, which callers parse again
    /// into their own types.
    /// </summary>
    [System.Serializable]
    public class Apiret
    {
        public int returnCode;
        public int errorMessage;
        public int errorDetail;
        public string data;

        public Apiret(int returnCode, int errorMessage, int errorDetail, string data)
        {
            this.returnCode = returnCode;
            this.errorMessage = errorMessage;
            this.errorDetail = errorDetail;
            this.data = data;
        }
    }

    bool isConecting;

    ICryptoTransform encryptor;
    ICryptoTransform decryptor;

    Apiret recievedData;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this);

        AesManaged aesEncrypt = new AesManaged();
        aesEncrypt.KeySize = 128;
        aesEncrypt.BlockSize = 128;
        aesEncrypt.Mode = CipherMode.CBC;
        aesEncrypt.IV = Encoding.UTF8.GetBytes("0123456789ABCDEF");
        aesEncrypt.Key = Encoding.UTF8.GetBytes("0123456789ABCDEF");
        aesEncrypt.Padding = PaddingMode.Zeros;
        encryptor = aesEncrypt.CreateEncryptor();

        AesManaged aesDecrypt = new AesManaged();
        aesDecrypt.KeySize = 128;
        aesDecrypt.BlockSize = 128;
        aesDecrypt.Mode = CipherMode.CBC;
        aesDecrypt.IV = Encoding.UTF8.GetBytes("0123456789ABCDEF");
        aesDecrypt.Key = Encoding.UTF8.GetBytes("0123456789ABCDEF");
        aesDecrypt.Padding = PaddingMode.PKCS7;
        decryptor = aesDecrypt.CreateDecryptor();
    }

    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator DoConnection(string command, string jsonString)
    {
        // Cleared first so a reply from an earlier command is never returned for this one.
        recievedData = null;
        Debug.Log("DoConnection:" + command);
        Debug.Log("DoConnection:" + jsonString);

        isConecting = true;

        string recievedJsonString = null;

        // The command name is appended to the base URL, so "Gacha" becomes Setting.cakeURL
        // followed by Gacha.
        string url = Setting.cakeURL + command;

        var request = new UnityWebRequest(url);
        request.method = "POST";
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonString));
        var downloadBuffer = new DownloadHandlerBuffer();
        request.downloadHandler = downloadBuffer;
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.Send();

        // Only a 200 response with no network error yields a body; any other outcome leaves
        // recievedData null, which getRecievedJson treats as an error.
        if (request.isNetworkError)
        {
            recievedJsonString = null;
        }
        else if (request.responseCode == 200)
        {
            recievedJsonString = request.downloadHandler.text;
        }
        else
        {
            recievedJsonString = null;
        }

        if (recievedJsonString != null)
        {
            Debug.Log("recievedJsonString:" + recievedJsonString);

            try
            {
                recievedData = JsonUtility.FromJson<Apiret>(recievedJsonString);
            }
            catch (Exception e)
            {
                Debug.Log("DoConnection:" + e.Message);
                recievedData = null;
            }
            //ここまでの処理はエラーをはかない前提で作ってます

            //recievedDataに帰ってきたデータが入っている
            //recievedData.dataにjson文字列が入ってる
            //jsonじゃないものが入った時は知らない

            //recievedData.errorMessageにエラーコードが入ってる
            //全てのエラーコードがjsonでdataが返ってくるわけじゃない

            //セッションハイジャックとか
            //あとパラメータを誤魔化されたりとかここでは防げないから
            //検証方法は運営に確認してもらってください
        }

        // Cleared last, after recievedData is set, so a poller that sees the flag drop reads the
        // final result.
        isConecting = false;
    }

    public void StartConnection(string command,string jsonString)
    {
        StartCoroutine(DoConnection(command,jsonString));
    }

    public bool isConnecting()
    {
        return this.isConecting;
    }

    public string getRecievedJson()
    {
        if (this.isConecting)
        {
            return null;
        }

        // Also reached before any request has run or after deleteRecieveData, so callers should
        // only poll after starting a connection.
        if (this.recievedData == null)
        {
            //ここごリザルトコードがパラメータエラー以前の時にここに来たら出る画面
            SceneManager.LoadScene("Error");
            return null;
        }

        return this.recievedData.data;
    }

    public void deleteRecieveData()
    {
        this.recievedData = null;
    }
}
