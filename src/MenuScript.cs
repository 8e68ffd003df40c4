/*
 * Handles the buttons of the main menu. The shop opens only after a one-time yes/no confirmation
 * that is saved in PlayerPrefs. Inquiry opens the mailer. Clearing the cache deletes the cached
 * files and the per-language timestamps, then restarts at the asset download scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour
{
    public GameObject purchaseGemsPOP;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Shop()
    {
        StartCoroutine(ShopCoroutine());
    }

    public IEnumerator ShopCoroutine()
    {
        // The flag is stored only after the player answers yes. A no closes the dialog without
        // opening the shop, so the confirmation appears again next time.
        if (PlayerPrefs.GetInt("nbpt_shop_alert", 0) == 0)
        {

            yield return FileManager.myDialog.ShowDialogYESNO("未成年人需得到監護人的同意", "購買鑽石",
                MyDialog.POPSIZE.SS, 24, 1, 36, 1);

            if (FileManager.myDialog.GetReturnYESNO())
            {
                PlayerPrefs.SetInt("nbpt_shop_alert", 1);
                PlayerPrefs.Save();
            }
            else
            {
                yield break;
            }
        }

        purchaseGemsPOP.SetActive(true);
        
    }

    public void Inquire()
    {
        MailerRequest.OpenMailer();
    }

    public void ClearCache()
    {
        StartCoroutine(ClearCacheCoroutine());
    }

    /// <summary>
    /// If the player declines, nothing is deleted. If they accept, the files and the four language
    /// timestamp keys are cleared, and then the DownloadAssets scene is loaded. The cleared keys
    /// are in PlayerPrefs, and the deleted folder is the Cache folder under persistentDataPath.
    /// </summary>
    IEnumerator ClearCacheCoroutine()
    {
        yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.deletingTheCachedData),
            string.Empty, MyDialog.POPSIZE.M, 24, 1, 36, 1);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // A missing Cache folder (a fresh install, or a second clear in a row) is skipped, as
            // Directory.Delete would throw on it.
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/Cache"))
                System.IO.Directory.Delete(Application.persistentDataPath + "/Cache", true);
            PlayerPrefs.DeleteKey("nbpt_timestamp_ja");
            PlayerPrefs.DeleteKey("nbpt_timestamp_en");
            PlayerPrefs.DeleteKey("nbpt_timestamp_de");
            PlayerPrefs.DeleteKey("nbpt_timestamp_fr");
            yield return null;
            UnityEngine.SceneManagement.SceneManager.LoadScene("DownloadAssets");
        }
    }
}
