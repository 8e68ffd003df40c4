// Stand-in for the UniClipboard plug-in's boards (IBoard / AndroidBoard), which reach the device
// clipboard through Android; the device cannot be had here, so the clipboard is kept in memory and
// shared by every board, as the one device clipboard is.
public interface IBoard
{
    void SetText(string str);
    string GetText();
}

public class AndroidBoard : IBoard
{
    static string clipboard = "";

    public void SetText(string str) { clipboard = str ?? ""; }
    public string GetText() => clipboard;
}
