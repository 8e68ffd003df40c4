/*
 * Lets the player pick German, French or English from three buttons, stores the choice through
 * Config, and runs a user registration with the server when no user token is stored, then moves on
 * to the DownloadAssets scene. Awake labels the buttons and shows a header only on first startup,
 * and Start immediately runs the same flow with index 3, which takes every default branch. The
 * coroutine maps the index to a suffix and an API code, saves the language, posts the registration
 * chain, marks first startup done, primes the sprite atlas cache and loads the next scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConfigLanguageSelect : MonoBehaviour
{
    /// <summary>
    /// Supplies the coroutine that loads the DownloadAssets scene at the end of the flow.
    /// </summary>
    public ChangeSceneAsync changeSceneAsync;
    /// <summary>
    /// Button labels, filled in Awake in index order 0, 1 and 2.
    /// </summary>
    public Text buttonText_de;
    public Text buttonText_fr; 
    public Text buttonText_en; 
    /// <summary>
    /// Shown only while the first-startup PlayerPrefs flag is still 0; the flag is written only
    /// near the end of the coroutine, so a registration that stops early leaves it at 0 and the
    /// header appears again on the next launch.
    /// </summary>
    public GameObject initialActivationHeaderObj;

    private void Awake()
    {
        if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0)
        {
            initialActivationHeaderObj.SetActive(true);
        }
        else
        {
            initialActivationHeaderObj.SetActive(false);
        }



        // Each button names its language in the language Config currently holds; for example, with
        // Config on "_de" the buttons read Deutsch, Französisch and Englisch.
        buttonText_de.text = GetLangageText(0);
        buttonText_fr.text = GetLangageText(1);
        buttonText_en.text = GetLangageText(2);
    }

    private void Start()
    {
        // Index 3 matches no case, so the coroutine uses "ja" as both the suffix and the API code,
        // and it registers at once when no token is stored.
        SetLanguageType(3);
    }

    // de=0,fr=1,en=2
    public void SetLanguageType(int type)
    {
        // Button handler; the work runs as a coroutine so the web requests and the scene load can
        // span frames.
        StartCoroutine(SetLanguageTypeCoroutine(type));
    }

    private IEnumerator SetLanguageTypeCoroutine(int type)
    {
        string lang = string.Empty;

        // Maps the index to the suffix format that Config and the text helpers use; anything
        // outside 0 to 2 becomes "ja", which has no leading underscore but still reaches the
        // default branches of GetLangageText.
        switch (type)
        {
            case 0:
                {
                    lang = "_de";
                }
                break;
            case 1:
                {
                    lang = "_fr";
                }
                break;
            case 2:
                {
                    lang = "_en";
                }
                break;
            default:
                {
                    lang = "ja";
                }
                break;
        }
        var selectedLanguageType = string.Empty;
        selectedLanguageType = GetLangageText(type, lang);

        var systemTextLanguageSelect = SystemTextManager.GetSystemTextLanguageSelect(SystemTextManager.systemTextJson.etc.startLanguageSelect, lang);
        systemTextLanguageSelect = SystemTextManager.TextReplace(systemTextLanguageSelect, "[language]", new[] { selectedLanguageType });

        // Read before registration so the check reflects the state at entry to the coroutine.
        var firstStartup = PlayerPrefs.GetInt("nbpt_first_startup", 0);

        //言語バージョンを保存
        Config.SetLanguageType(type);

        // Registration runs only when no user token is stored; with a token, the coroutine goes
        // straight to the startup flag and the scene load.
        if(PlayerPrefs.GetString("nbpt_user_token", string.Empty) == string.Empty)
        {
            //　ユーザーデータ　トークンから取得
            NBPTMainSystem.eventSystemObj.SetActive(false);
            // Input stays disabled through the requests, and both early exits below re-enable it
            // before yield break.
            WWWForm form = new WWWForm();
            // Format "N" gives 32 hex digits with no hyphens, and the ID keeps the first 16 of
            // them; it is also kept in NBPTMainSystem.deviceID.
            var unique_id = System.Guid.NewGuid().ToString("N").Substring(0, 16);
            NBPTMainSystem.deviceID = unique_id;
            var platform = "android";
            var apiLang = "ja";
            // The server gets a bare two-letter code, unlike the underscored suffix; type 1 sends
            // "fr", and any index outside 0 to 2 sends "ja".
            switch (type)
            {
                case 0:
                    {
                        apiLang = "de";
                    }
                    break;
                case 1:
                    {
                        apiLang = "fr";
                    }
                    break;
                case 2:
                    {
                        apiLang = "en";
                    }
                    break;
                default:
                    {
                        apiLang = "ja";
                    }
                    break;
            }
            form.AddField("deviceID", unique_id);
            form.AddField("platform", platform);
            form.AddField("lang", apiLang);
            // The enumerator is kept so its last yielded value can be read once it completes; a
            // false Current ends the flow here.
            IEnumerator request = MyWebRequest.Post("user/register", MyWebRequest.ErrorDialogType.OK_RETRY, form);
            yield return StartCoroutine(request);
            if (!(bool)request.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            // The two present posts and the status post run in order, and their results are not
            // read, so the flow goes on to the name save whatever they return.
            form = new WWWForm();
            form.AddField("presentID", "pre_registration_benefits001");
            yield return StartCoroutine(MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form));
            form = new WWWForm();
            form.AddField("presentID", "pre_registration_benefits002");
            yield return StartCoroutine(MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form));

            yield return StartCoroutine(MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY));

            // Saves a fixed first and last name with the same API language code; a false result
            // stops before the startup flag is written.
            form = new WWWForm();
            form.AddField("firstName", "司");
            form.AddField("lastName", "家入");
            form.AddField("lang", apiLang);
            request = MyWebRequest.Post("user/name/save", MyWebRequest.ErrorDialogType.OK_RETRY, form);
            yield return StartCoroutine(request);
            if (!(bool)request.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }


        // Set only once; PlayerPrefs.Save flushes it, so Awake keeps the header hidden on later
        // launches even if the app exits during the scene load.
        if (firstStartup == 0)
        {
            firstStartup = 1;
            PlayerPrefs.SetInt("nbpt_first_startup", 1);
            PlayerPrefs.Save();
        }

        SpriteAtlasManager.SpriteAtlasCache_InitialData();

        // Yielding the returned enumerator makes this coroutine wait until the load coroutine
        // finishes.
        yield return changeSceneAsync.LoadSceneAsyncCoroutine("DownloadAssets");

        // Re-enables input whether or not the token branch disabled it.
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    // de=0,fr=1,en=2
    private string GetLangageText(int type)
    {
        // Returns the name of language index type, written in the language Config reports: the
        // outer switch picks the language and the inner switch picks the spelling; an unknown
        // current language gives the CJK-script form, and an index outside 0 to 2 returns the
        // empty string, e.g. index 1 with Config on "_en" returns French.
        string langText = string.Empty;

        switch (type)
        {
            case 0:
                switch (Config.GetLanguage())
                {
                    case "_en":
                        {
                            langText = "German";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Allemand";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Deutsch";
                        }
                        break;
                    default:
                        {
                            langText = "德語";
                        }
                        break;
                }
                break;
            case 1:
                switch (Config.GetLanguage())
                {
                    case "_en":
                        {
                            langText = "French";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Français";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Französisch";
                        }
                        break;
                    default:
                        {
                            langText = "法語";
                        }
                        break;
                }
                break;
            case 2:
                switch (Config.GetLanguage())
                {
                    case "_en":
                        {
                            langText = "English";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Anglais";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Englisch";
                        }
                        break;
                    default:
                        {
                            langText = "英語";
                        }
                        break;
                }
                break;
        }

        return langText;
    }

    // de=0,fr=1,en=2
    private string GetLangageText(int type , string lang)
    {
        // Uses the same table as the one-argument overload, but it is keyed by the given suffix
        // rather than Config's current one; with lang "ja" the default branch returns the
        // CJK-script name, and with type 3 it returns the empty string.
        string langText = string.Empty;

        switch (type)
        {
            case 0:
                switch (lang)
                {
                    case "_en":
                        {
                            langText = "German";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Allemand";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Deutsch";
                        }
                        break;
                    default:
                        {
                            langText = "德語";
                        }
                        break;
                }
                break;
            case 1:
                switch (lang)
                {
                    case "_en":
                        {
                            langText = "French";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Français";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Französisch";
                        }
                        break;
                    default:
                        {
                            langText = "法語";
                        }
                        break;
                }
                break;
            case 2:
                switch (lang)
                {
                    case "_en":
                        {
                            langText = "English";
                        }
                        break;
                    case "_fr":
                        {
                            langText = "Anglais";
                        }
                        break;
                    case "_de":
                        {
                            langText = "Englisch";
                        }
                        break;
                    default:
                        {
                            langText = "英語";
                        }
                        break;
                }
                break;
        }

        return langText;
    }
}
