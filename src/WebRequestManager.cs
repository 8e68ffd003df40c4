/// <summary>
/// MyWebRequest.Post の最後の結果（true = 成功）。Post を StartCoroutine で待った後に読む。
/// </summary>
public static class WebRequestManager
{
    public static object ret = false;
}
