using UnityEngine;

/// <summary>
/// 内购商品的规范格式
/// </summary>
[SerializeField]
public class Welletec8Product
{
    /// <summary>
    /// 唯一的购买ID
    /// iOS: bundle
    /// android: app/$bundle
    /// window: $bundle
    /// </summary>
    public string purchaseID;
    public string name;
    public bool isConsumable = true;

    public Welletec8Product(string id, string name = null, bool isCon = true){
        
        this.purchaseID = id;
        // A null name falls back to the purchase id. Products are consumable unless isCon is
        // false.
        if (name == null){
            name = id;
        }
        
        this.name = name;
        this.isConsumable = isCon;
    }
}
