/// <summary>
/// WAV の音声データ。
/// </summary>
public static class WavUtility
{
    public class AudioData
    {
        /// <summary>
        /// サンプル（-1～1）。
        /// </summary>
        public float[] data;
    }
}
