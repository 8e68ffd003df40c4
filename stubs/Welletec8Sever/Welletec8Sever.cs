// Stand-in for the channel SDK's Welletec8Sever (its server settings and helpers); the SDK cannot be
// had here. Its url is a setting: the host (or a test) points it at the asset server stand-in on this
// machine. GetMD5 is a real MD5.
using System.Security.Cryptography;
using System.Text;

public class Welletec8Sever
{
    /// <summary>Base of the asset server (no trailing '/'); set by the host, never a fixed address.</summary>
    public static string url { get; set; }

    /// <summary>MD5 of the UTF-8 bytes of the input, as 32 lowercase hex digits.</summary>
    public static string GetMD5(string input)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? ""));
        var sb = new StringBuilder(32);
        foreach (byte b in hash) sb.Append(b.ToString("x2"));
        return sb.ToString();
    }
}
