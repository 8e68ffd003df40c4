/// <summary>
/// ビルドの種類。Dev ではデバッグトップ（ScriptWorkTitle）を出さない。
/// </summary>
public static class Setting
{
    public enum buildTypeEnum
    {
        Dev,
        Release
    }

    public static buildTypeEnum BuildType = buildTypeEnum.Release;
}
