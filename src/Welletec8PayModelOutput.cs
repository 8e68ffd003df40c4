using UnityEngine;

/// <summary>
/// purchase return model
/// </summary>
[SerializeField]
public class Welletec8PayModelOutput
{
    /// <summary>
    /// Success is a string here, while Welletec8PriceGet uses a bool. The incoming JSON has to
    /// match each type.
    /// </summary>
    public string success;
    public string message;
    public string produceid;
}
