/// <summary>
/// ビルドの種類と接続先。Dev ではデバッグトップ（ScriptWorkTitle）を出さない。接続先は起動側（host）が
/// このマシン上のサーバーに向ける。
/// </summary>
public static class Setting
{
    public enum buildTypeEnum
    {
        Dev,
        Debug
    }

    public static buildTypeEnum BuildType = buildTypeEnum.Dev;

    /// <summary>The game's API base, ending in "/".</summary>
    public static string apiURL = "http://127.0.0.1/";

    /// <summary>The cake/ JSON server's base, ending in "/".</summary>
    public static string cakeURL = "http://127.0.0.1/cake/";

    /// <summary>The authoring tools' PHP folder, ending in "/": each tool posts to phpURL + "&lt;Name&gt;.php".</summary>
    public static string phpURL = "http://127.0.0.1/php/";
}
