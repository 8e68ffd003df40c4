/*
 * JsonUtility shape for the in-app product list, with a price, key and title per entry.
 */
using System.Collections.Generic;
using UnityEngine;
//内购商品列表
[System.Serializable]
public class Welletec8MapData
{
    [System.Serializable]
    public class ProductData{
        public string price;
        public string key;
        public string title;
    }

    [SerializeField]
    public List<ProductData> maplist;
}
