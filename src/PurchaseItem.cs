/*
 * Holds one shop entry's icon, purchase button, title and subtitle text references for other code
 * to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    public Image iconImage;
    public Button purchaseButton; //ボタンおしたときの処理をInspectorから設定
    public Text titleText;  //Titleのtext
    public Text subText;
    #region start
    //一度参照
    void Start ()
    {
        
    }
    #endregion
    #region Update
    //毎フレーム
    void Update ()
    {
	
	}
    #endregion 

}
