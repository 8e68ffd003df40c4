/*
 * Purchase signature payload plus UTF-8 Base64 helpers. Base64Decode throws FormatException on
 * input that is not Base64, and Tosignature returns its input unchanged.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Welletec8SignBuy
{
    public string signature;
    public string environment;
    public string pod;

    public static string Base64Encode(string message)
    {
        byte[] bytes = System.Text.Encoding.GetEncoding("utf-8").GetBytes(message);
        return Convert.ToBase64String(bytes);
    }

    public static string Base64Decode(string message)
    {
        byte[] bytes = Convert.FromBase64String(message);
        return System.Text.Encoding.GetEncoding("utf-8").GetString(bytes);
    }

    public static string Tosignature(string data)
    {
        return data;
    }
}
