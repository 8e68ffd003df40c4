// Stand-ins for the game's other servers that cannot be had: the asset file server (Welletec8Sever.url),
// the authoring tools' PHP registration stores, and the cake/ JSON API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer;

/// <summary>Serves files from a folder. An "amazonaws.com/&lt;bucket&gt;/" prefix (asset/get's fileURL) is skipped; with a decoder,
/// the encoded cache name the game requests (&lt;url&gt;/android/&lt;name&gt;) is mapped back to the plain file name.</summary>
internal sealed class AssetServer
{
    readonly string root; readonly Func<string, string> decoder; readonly Func<string> baseUrl;
    public AssetServer(string root, Func<string, string> decoder, Func<string> baseUrl) { this.root = root; this.decoder = decoder; this.baseUrl = baseUrl; }

    public (int, string, byte[]) Serve(string rel)
    {
        var segs = rel.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
        if (segs.Count > 2 && segs[0] == "amazonaws.com") segs.RemoveRange(0, 2);
        var tries = new List<string> { string.Join("/", segs) };
        string plain = null;
        if (decoder != null && segs.Count > 0) try { plain = decoder(segs[^1]); } catch { }
        if (!string.IsNullOrEmpty(plain)) tries.AddRange(new[] { string.Join("/", segs.SkipLast(1).Append(plain)), "android/" + plain, plain });
        var full = root == null ? null : Path.GetFullPath(root);
        var hit = full == null ? null : tries.Select(t => Path.GetFullPath(Path.Combine(full, t))).FirstOrDefault(f => f.StartsWith(full, StringComparison.Ordinal) && (File.Exists(f) || Directory.Exists(f)));
        return hit == null ? (404, "text/plain", Encoding.UTF8.GetBytes("not found")) : (200, "application/octet-stream", File.Exists(hit) ? File.ReadAllBytes(hit) : Bundle(hit));
    }

    // A folder is an asset bundle: served as a zip, one entry a file (the engine stand-in's bundle form).
    static byte[] Bundle(string dir)
    {
        var ms = new MemoryStream();
        using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                using (var e = zip.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/')).Open()) { var b = File.ReadAllBytes(f); e.Write(b, 0, b.Length); }
        return ms.ToArray();
    }

    /// <summary>Files under &lt;root&gt;/android (or &lt;root&gt;) as asset/get entries, assetID "&lt;name&gt;_android".</summary>
    public List<Asset> List()
    {
        if (root == null || !Directory.Exists(root)) return new List<Asset>();
        var dir = Directory.Exists(Path.Combine(root, "android")) ? Path.Combine(root, "android") : root;
        return Directory.GetFileSystemEntries(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f =>
        {
            var t = File.GetLastWriteTimeUtc(f);
            return new Asset(Path.GetFileName(f) + "_android", baseUrl() + "assets/amazonaws.com/nbpt/android/" + Uri.EscapeDataString(Path.GetFileName(f)), t.AddTicks(-(t.Ticks % TimeSpan.TicksPerSecond)));
        }).ToList();
    }
}

/// <summary>The authoring tools' php/&lt;Name&gt;.php: one folder per kind (Item, Shop, Event, EventRoute, EventRoute_Scenario, Scenario, Still,
/// Image, Resources), with the dirname/dirname1/dirname2 fields as subfolders. New*Count answers the next free number, UpLoad* stores the
/// "file" part, Get*List answers a JSON array of names, Get*Data/GetImageData/DownloadResources the file named by "filename", Delete* removes it.</summary>
internal sealed class PhpStore
{
    public readonly string Root;
    public PhpStore(string root) { Root = root; Directory.CreateDirectory(root); }

    static string Kind(string n) => n == "upload" ? "Scenario" : n is "UpLoadPNG" or "GetImageData" ? "Image" : n == "UpLoadFile" || n.Contains("Resources") ? "Resources"
        : Regex.Replace(Regex.Replace(Regex.Replace(n, "^(New|UpLoad|Get|Delete)", ""), "(Count|List|Data)$", "").Replace("Registration", ""), "Data$", "").Trim('_');
    static (int, string, byte[]) Text(string s, int status = 200) => (status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(s));
    static (int, string, byte[]) Json(object o) => (200, "application/json; charset=utf-8", GameServer.Json(o));
    static string Safe(string s) => string.IsNullOrEmpty(s) ? null : Path.GetFileName(s.Replace('\\', '/'));

    public (int, string, byte[]) Handle(string name, Req r)
    {
        var kind = Kind(name);
        if (kind.Length == 0) return Text("unknown php: " + name, 404);
        var dir = new[] { r["dirname"], r["dirname1"], r["dirname2"] }.Select(Safe).Where(x => x != null).Aggregate(Path.Combine(Root, kind), Path.Combine);
        Directory.CreateDirectory(dir);
        var files = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        DateTime Time(string f) => File.GetLastWriteTimeUtc(Path.Combine(dir, f));
        string target = Safe(r["filename"]) ?? Safe(r["fileName"]);
        if (name.StartsWith("New") && name.EndsWith("Count")) // the count calls send no dirname: numbers run across the kind's subfolders
            return Text((Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => Regex.Match(f, @"(\d+)(\.\w+)?$")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max() + 1).ToString(CultureInfo.InvariantCulture));
        if (name.StartsWith("UpLoad") || name == "upload")
        {
            if (r.Files.Count == 0) return Text("no file", 400);
            foreach (var (fn, data) in r.Files.Values) File.WriteAllBytes(Path.Combine(dir, (r.Files.Count == 1 ? target : null) ?? Safe(fn) ?? "upload.bin"), data);
            return Text("success");
        }
        if (name == "GetResourcesDate") return Json(files.ToDictionary(f => f, f => GameState.Fmt(Time(f))));
        if (name == "GetResourcesCreateTime") return Text(files.Length == 0 ? "0" : GameState.Fmt(files.Max(Time)));
        if (name.EndsWith("List") || name == "GetResourcesFileName") return Json(files);
        if (target == null) return (404, "text/plain", new byte[0]);
        var path = Path.Combine(dir, target);
        if (!File.Exists(path) && name.StartsWith("Get")) // GetScenarioData is also asked for a route scenario, by file name alone
            path = Directory.GetFiles(Root, target, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() ?? path;
        if (!File.Exists(path)) return (404, "text/plain", new byte[0]);
        if (name.StartsWith("Delete")) { File.Delete(path); return Text("deleted"); }
        return (200, target.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream", File.ReadAllBytes(path));
    }
}

/// <summary>The cake/&lt;command&gt; JSON API (JsonRequestController): {returnCode, errorMessage, errorDetail, data} with data a JSON string.
/// Only "Gacha" exists: {gacha_id, times 1-10} -> {"output":[{"chara_card_id":n}]}, n &lt; 2000 normal, &lt; 3000 rare, else SSR.</summary>
internal sealed class CakeApi
{
    readonly Random random;
    public CakeApi(int seed) { random = new Random(seed); }

    public (int, string, byte[]) Handle(string command, Req r)
    {
        (int, string, byte[]) Send(int status, int err, string data) => (status, "application/json; charset=utf-8",
            GameServer.Json(new { returnCode = status == 200 ? 0 : status, errorMessage = err, errorDetail = 0, data }));
        if (command != "Gacha") return Send(404, 404, null);
        int gacha = r.IntOrNull("gacha_id") ?? 1, times = r.IntOrNull("times") ?? 1;
        if (gacha < 1 || gacha > 9 || times < 1 || times > 10) return Send(400, 1, null);
        var cards = Enumerable.Range(0, times).Select(_ =>
        {
            int roll = random.Next(100), tier = roll < 3 ? 3000 : roll < 15 ? 2000 : 1000;
            return new { chara_card_id = tier + gacha * 100 + 1 + random.Next(tier == 1000 ? 20 : 5) };
        }).ToArray();
        return Send(200, 0, JsonSerializer.Serialize(new { output = cards }, GameServer.JsonOpts));
    }
}
