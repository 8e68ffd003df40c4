/*
 * Lists the voice clips of the character chosen on the tab bar and plays them. Start and every tab
 * change rebuild the list from the shared NBPTMainSystem.albumVoiceGet data, mapping tab n to
 * characters[n + 1]. Clicking an owned clip reports it as listened the first time, updates the
 * shared data and tab badges, and then plays it. Clicking a locked clip shows its unlock
 * condition. The event system is switched off during a rebuild, and PlayVoice switches it back on
 * when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VoiceAlbum : MonoBehaviour
{
    public bool debug;
    public TabManager TAB1;
    public ScrollRect scrollRect;
    public GameObject content;
    public GameObject voice_frame_prefab, voice_frame_unhave_prefab;
    public Text commingSoonText;
    private int tab1No;
    private AudioManager audioManager;
    List<NBPTMainSystem.AlbumVoiceData> voiceDataList = new List<NBPTMainSystem.AlbumVoiceData>();

    void Start()
    {
        audioManager = AudioManager.Instance;
        // Remembers the current tab so Update rebuilds only when the selection changes.
        tab1No = TAB1.tabNo;
        TabIconUpdate();
        InitVoiceList();
    }

    void Update()
    {
        if (TAB1.tabNo != tab1No)
        {
            tab1No = TAB1.tabNo;
            InitVoiceList();
        }
        // Tabs 3 and 5 show the notice, and every other tab clears it; this is rechecked each
        // frame.
        if (TAB1.tabNo == 3 || TAB1.tabNo == 5) { commingSoonText.text = "請等待主線劇情配信開始"; }
        else { commingSoonText.text = string.Empty; }
    }

    /// <summary>
    /// Hides every badge, then lights tab j for each owned but unheard voice of characters[j + 1].
    /// For example, an owned unheard voice of characters[3] lights tab 2.
    /// </summary>
    public void TabIconUpdate()
    {
        for (int i = 0; i < TAB1.tabList.Count; i++) TAB1.tabList[i].Icon.SetActive(false);
        for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
        {
            NBPTMainSystem.AlbumVoiceData voice = NBPTMainSystem.albumVoiceGet.voices[i];
            for (int j = 0; j < TAB1.tabList.Count; j++) if (voice.charaID == NBPTMainSystem.characterGet.characters[j + 1].characterID)
                    if (voice.have && !voice.listened) TAB1.tabList[j].Icon.SetActive(true);
        }
    }

    public void InitVoiceList()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        List<GameObject> allChildren = GetAllChildren.GetAll(content);
        // Clears the previous tab's frames before the new ones are built.
        foreach (GameObject item in allChildren) Destroy(item.gameObject);

        for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
        {
            NBPTMainSystem.AlbumVoiceData voiceData = NBPTMainSystem.albumVoiceGet.voices[i];

            
            if (voiceData.charaID == NBPTMainSystem.characterGet.characters[tab1No+1].characterID)
            {
                voiceDataList.Add(voiceData);
                GameObject voiceFrame = null;
                // Owned voices get the normal frame and others the locked frame. Both prefabs need
                // Button, Button/Text and Button/Icon children, because the Find results below are
                // used without checks.
                if (voiceData.have) voiceFrame = Instantiate(voice_frame_prefab, new Vector3(0, 0, 0), transform.rotation);
                else voiceFrame = Instantiate(voice_frame_unhave_prefab, new Vector3(0, 0, 0), transform.rotation);

                voiceFrame.transform.SetParent(content.transform, false);
                voiceFrame.transform.Find("Button/Text").GetComponent<Text>().text = voiceData.description;
                Button button = voiceFrame.transform.Find("Button").GetComponent<Button>();

                GameObject newIcon = voiceFrame.transform.Find("Button/Icon").gameObject;
                // The badge shows only for voices that are owned and not yet heard.
                newIcon.SetActive(!voiceData.listened);
                if (!voiceData.have) newIcon.SetActive(false);

                // voiceData and newIcon are declared inside the loop, so each button's lambda
                // keeps its own pair.
                button.onClick.AddListener(() => StartCoroutine(PlayVoice(voiceData, newIcon)));
                voiceFrame.SetActive(true);
            }
        }

        // Recomputes the content height at once, then scrolls to the top (normalized 1) so the new
        // list starts at its first entry.
        content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        scrollRect.verticalNormalizedPosition = 1;
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    IEnumerator PlayVoice(NBPTMainSystem.AlbumVoiceData voiceData, GameObject newIcon)
    {
        if(voiceData.have)
        {            
            // The first play of an unheard voice posts its voiceID and the part of the language
            // after the underscore; a language of "ja_JP" sends "JP".
            if (!voiceData.listened)
            {
                WWWForm wwwForm = new WWWForm();//HTTP/POSTメソッド送信フォーム作成
                IEnumerator coroutine = null;

                wwwForm.AddField("voiceID", voiceData.voiceID);
                wwwForm.AddField("lang", Config.GetLanguage().Split('_')[1]);
                coroutine = MyWebRequest.Post("user/albumvoice/listen",MyWebRequest.ErrorDialogType.YESNO,wwwForm);
                yield return StartCoroutine(coroutine);
                // The request coroutine's last yielded value is read as success. On failure input
                // is restored and nothing plays.
                if (!(bool)coroutine.Current)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                // Marks every entry with this voiceID in the shared data, so badges and later
                // rebuilds treat it as heard.
                for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
                    if (NBPTMainSystem.albumVoiceGet.voices[i].voiceID == voiceData.voiceID)
                        NBPTMainSystem.albumVoiceGet.voices[i].listened = true;
            }

            newIcon.SetActive(false);
            TabIconUpdate();
            // Passes the file name without folder or extension, so "voice/a01.ogg" plays as "a01".
            yield return StartCoroutine(audioManager.PlayVoice(System.IO.Path.GetFileNameWithoutExtension(voiceData.voiceFile), string.Empty));
        } else
        {
            // For a locked voice, a confirm sound plays and the dialog showing its unlock
            // condition is awaited.
            audioManager.PlaySysSEStart("sysse_ok");
            yield return StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(voiceData.conditonText));
        }

        // Reached after playback or after the dialog closes, and restores input.
        NBPTMainSystem.eventSystemObj.SetActive(true);
        yield break;
    }
}
