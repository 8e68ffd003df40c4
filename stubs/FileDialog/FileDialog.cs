// Stand-in for the desktop's file and folder pickers, which the resource upload tool opens (a device dialog,
// not had here): the user's picks are queued beforehand (by a test or the host); an empty queue is a cancel.
using System.Collections.Generic;

public static class FileDialog
{
    public static readonly Queue<string> Picks = new Queue<string>();

    /// <summary>The picked file's path, or null when cancelled.</summary>
    public static string OpenFile() => Picks.Count > 0 ? Picks.Dequeue() : null;

    /// <summary>The picked folder's path, or null when cancelled.</summary>
    public static string OpenFolder() => Picks.Count > 0 ? Picks.Dequeue() : null;
}
