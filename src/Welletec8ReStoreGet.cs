using UnityEngine;

[SerializeField]
public class Welletec8ReStoreGet
{
    /// <summary>
    /// The field layout is the same as Welletec8PriceGet, so one JSON shape parses into either
    /// type.
    /// </summary>
    public bool success;
    public string pujiatype;
    public string errors;
    public string value;
}
