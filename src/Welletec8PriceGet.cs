/*
 * JsonUtility shape for a price query reply with a success flag.
 */
using UnityEngine;

[SerializeField]
public class Welletec8PriceGet
{
    public bool success;
    public string pujiatype;
    public string errors;
    public string value;
}
