// Stand-in for the game's API server, which cannot be had: a plain HTTP server on 127.0.0.1 (free port)
// answering the endpoints the game posts to (GameApi.cs) from in-memory player records and a small seeded
// catalogue (GameState.cs). The same listener serves the asset files (BaseUrl + "assets/"), the authoring
// tools' PHP registration stores (".../php/<Name>.php") and the cake/ JSON API (SideServers.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer;

public sealed class GameServerOptions
{
    /// <summary>Folder the asset server serves; files in it (or in its "android" subfolder) are listed by asset/get.</summary>
    public string AssetFolder;
    /// <summary>Folder of the PHP registration stores; null makes a temporary one, removed on Dispose.</summary>
    public string PhpFolder;
    /// <summary>Seed of the draws (gacha, mini game, cake) and of generated tokens and codes.</summary>
    public int Seed = 1;
    /// <summary>Maps an encoded asset cache name, as the game requests it, back to the plain file name.</summary>
    public Func<string, string> AssetNameDecoder;
}

public sealed class GameServer : IDisposable
{
    internal static readonly JsonSerializerOptions JsonOpts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly GameApi api; readonly AssetServer assets; readonly PhpStore php; readonly CakeApi cake; readonly bool tempPhp;
    readonly List<string> log = new();
    HttpListener listener;

    /// <summary>Players (State.Player = last registered) and catalogue; lock State.Sync to change them while running.</summary>
    public GameState State { get; }
    /// <summary>"http://127.0.0.1:&lt;port&gt;/" once started: the game's NBPTMainSystem.apiURL.</summary>
    public string BaseUrl { get; private set; }
    public string AssetBaseUrl => BaseUrl + "assets/";
    public string PhpBaseUrl => BaseUrl + "php/";
    public string CakeBaseUrl => BaseUrl + "cake/";
    public string PhpFolder => php.Root;
    /// <summary>Every request handled so far, as "POST user/register 200".</summary>
    public string[] Requests { get { lock (log) return log.ToArray(); } }

    public GameServer() : this((GameServerOptions)null) { }
    public GameServer(string assetFolder, string phpFolder = null) : this(new GameServerOptions { AssetFolder = assetFolder, PhpFolder = phpFolder }) { }
    public GameServer(GameServerOptions o)
    {
        o ??= new GameServerOptions();
        State = new GameState(o.Seed);
        assets = new AssetServer(o.AssetFolder, o.AssetNameDecoder, () => BaseUrl);
        api = new GameApi(State, assets.List);
        tempPhp = o.PhpFolder == null;
        php = new PhpStore(o.PhpFolder ?? Path.Combine(Path.GetTempPath(), "GameServer-php-" + Guid.NewGuid().ToString("N")));
        cake = new CakeApi(o.Seed);
    }

    public void Start()
    {
        for (int attempt = 0; listener == null; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start(); int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { l.Start(); listener = l; BaseUrl = "http://127.0.0.1:" + port + "/"; }
            catch (HttpListenerException) when (attempt < 20) { l.Close(); }
        }
        var running = listener;
        Task.Run(async () =>
        {
            while (running.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await running.GetContextAsync(); } catch { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        });
    }

    public void Stop() { var l = listener; listener = null; try { l?.Stop(); l?.Close(); } catch { } }

    public void Dispose() { Stop(); if (tempPhp) try { Directory.Delete(php.Root, true); } catch { } }

    internal static byte[] Json(object o) => JsonSerializer.SerializeToUtf8Bytes(o, o?.GetType() ?? typeof(object), JsonOpts);

    void Serve(HttpListenerContext ctx)
    {
        int status = 200; string type = "application/json; charset=utf-8"; byte[] body;
        var path = ctx.Request.Url.AbsolutePath.Substring(1);
        try
        {
            var r = Parse(ctx.Request, path);
            var m = Regex.Match(path, @"(^|/)php/(\w+)\.php$");
            if (path.StartsWith("assets/")) (status, type, body) = assets.Serve(path.Substring(7));
            else if (m.Success) lock (State.Sync) (status, type, body) = php.Handle(m.Groups[2].Value, r);
            else if (path.StartsWith("cake/")) lock (State.Sync) (status, type, body) = cake.Handle(path.Substring(5).Trim('/'), r);
            else { object reply; lock (State.Sync) reply = api.Handle(path, r); body = Json(reply); }
        }
        catch (ApiException e) { status = e.Status; body = Json(new { errors = e.Message, hour = e.Hour }); }
        catch (Exception e) { status = 500; body = Json(new { errors = "server error: " + e.Message, hour = (int?)null }); }
        lock (log) log.Add(ctx.Request.HttpMethod + " " + path + " " + status);
        try
        {
            ctx.Response.StatusCode = status; ctx.Response.ContentType = type; ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length); ctx.Response.Close();
        }
        catch { }
    }

    /// <summary>Reads the query, then a urlencoded, multipart/form-data or JSON body.</summary>
    static Req Parse(HttpListenerRequest hr, string path)
    {
        var r = new Req { Path = path, Token = hr.Headers["X-USER-TOKEN"] };
        using (var ms = new MemoryStream()) { if (hr.HasEntityBody) hr.InputStream.CopyTo(ms); r.Body = ms.ToArray(); }
        UrlEncoded(hr.Url.Query.TrimStart('?'), r.Form);
        var ct = hr.ContentType ?? "";
        var boundary = Regex.Match(ct, "multipart/form-data.*boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
        if (boundary.Success)
        {
            var text = Encoding.Latin1.GetString(r.Body); // byte-for-byte, so file parts keep their bytes
            foreach (var part in text.Split("--" + boundary.Groups[1].Value).Skip(1))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0) continue;
                var data = Encoding.Latin1.GetBytes(part.Substring(head + 4, Math.Max(0, part.Length - head - 4 - (part.EndsWith("\r\n") ? 2 : 0))));
                var name = Regex.Match(part.Substring(0, head), "(?<![a-z])name=\"?([^\";\r\n]*)").Groups[1].Value.Trim();
                var file = Regex.Match(part.Substring(0, head), "filename=\"?([^\";\r\n]*)");
                if (file.Success) r.Files[name] = (file.Groups[1].Value, data); else r.Form[name] = Encoding.UTF8.GetString(data);
            }
        }
        else if (ct.Contains("json") || r.Body.Length > 0 && r.Body[0] == '{')
            try { r.Json = JsonDocument.Parse(r.Body).RootElement.Clone(); } catch (JsonException) { throw new ApiException("invalid json"); }
        else UrlEncoded(Encoding.UTF8.GetString(r.Body), r.Form);
        return r;
    }

    static void UrlEncoded(string s, Dictionary<string, string> into)
    {
        static string Dec(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
        foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            into[Dec(i < 0 ? pair : pair.Substring(0, i)).Trim()] = i < 0 ? "" : Dec(pair.Substring(i + 1)); // keys trimmed: one caller sends "amount "
        }
    }
}
