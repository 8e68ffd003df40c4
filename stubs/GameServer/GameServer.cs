// Stand-in for the game's API server, which cannot be had: a plain HTTP server on 127.0.0.1 (free port)
// that answers the endpoints the game posts to (stubs/GameServer/GameApi.cs) from one in-memory player
// record and a small seeded catalogue (GameState.cs). The same listener also serves the asset files
// (BaseUrl + "assets/"), the authoring tools' PHP registration stores (".../php/<Name>.php") and the
// cake/ JSON API (SideServers.cs).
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
    /// <summary>Folder the asset server serves (files under it, or under its "android" subfolder, are listed by asset/get).</summary>
    public string AssetFolder;
    /// <summary>Folder of the PHP registration stores; null makes a temporary one, removed on Dispose.</summary>
    public string PhpFolder;
    /// <summary>Seed of the draws (gacha, mini game, cake) and generated codes.</summary>
    public int Seed = 1;
    /// <summary>Maps an encoded asset cache name (as the game requests it) back to the plain file name.</summary>
    public Func<string, string> AssetNameDecoder;
}

public sealed class GameServer : IDisposable
{
    internal static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly GameApi api; readonly AssetServer assets; readonly PhpStore php; readonly CakeApi cake; readonly bool tempPhp;
    readonly List<string> log = new List<string>();
    HttpListener listener;

    /// <summary>State: the players (State.Player is the last registered one) and the catalogue. Lock State.Sync to change it while running.</summary>
    public GameState State { get; }
    /// <summary>"http://127.0.0.1:&lt;port&gt;/" once started; the game's NBPTMainSystem.apiURL.</summary>
    public string BaseUrl { get; private set; }
    public string AssetBaseUrl => BaseUrl + "assets/";
    public string PhpBaseUrl => BaseUrl + "php/";
    public string CakeBaseUrl => BaseUrl + "cake/";
    public string PhpFolder => php.Root;
    /// <summary>Every request handled so far, as "POST user/register 200".</summary>
    public string[] Requests { get { lock (log) return log.ToArray(); } }

    public GameServer() : this((GameServerOptions)null) { }
    public GameServer(string assetFolder, string phpFolder = null) : this(new GameServerOptions { AssetFolder = assetFolder, PhpFolder = phpFolder }) { }
    public GameServer(GameServerOptions options)
    {
        options ??= new GameServerOptions();
        State = new GameState(options.Seed);
        assets = new AssetServer(options.AssetFolder, options.AssetNameDecoder, () => BaseUrl);
        api = new GameApi(State, assets.List);
        tempPhp = options.PhpFolder == null;
        php = new PhpStore(options.PhpFolder ?? Path.Combine(Path.GetTempPath(), "GameServer-php-" + Guid.NewGuid().ToString("N")));
        cake = new CakeApi(options.Seed);
    }

    public void Start()
    {
        if (listener != null) return;
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start(); int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { l.Start(); listener = l; BaseUrl = "http://127.0.0.1:" + port + "/"; break; }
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

    public void Stop()
    {
        var l = listener; listener = null;
        if (l == null) return;
        try { l.Stop(); l.Close(); } catch { }
    }

    public void Dispose()
    {
        Stop();
        if (tempPhp) try { Directory.Delete(php.Root, true); } catch { }
    }

    static byte[] Json(object o) => JsonSerializer.SerializeToUtf8Bytes(o, o?.GetType() ?? typeof(object), JsonOpts);

    void Serve(HttpListenerContext ctx)
    {
        int status = 200; string type = "application/json; charset=utf-8"; byte[] body;
        var path = Regex.Replace(ctx.Request.Url.AbsolutePath, "/{2,}", "/").TrimStart('/');
        try
        {
            var r = Parse(ctx.Request, path);
            Match m;
            if (path.StartsWith("assets/")) (status, type, body) = assets.Serve(path.Substring(7));
            else if ((m = Regex.Match(path, @"(^|/)php/([A-Za-z0-9_]+)\.php$")).Success) lock (State.Sync) (status, type, body) = php.Handle(m.Groups[2].Value, r);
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

    static Req Parse(HttpListenerRequest hr, string path)
    {
        var r = new Req { Path = path, Method = hr.HttpMethod, Token = hr.Headers["X-USER-TOKEN"] };
        using (var ms = new MemoryStream()) { if (hr.HasEntityBody) hr.InputStream.CopyTo(ms); r.Body = ms.ToArray(); }
        ParseUrlEncoded(hr.Url.Query.TrimStart('?'), r.Form);
        var ct = hr.ContentType ?? "";
        if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) ParseMultipart(r, ct);
        else if (ct.Contains("json") || (r.Body.Length > 0 && r.Body[0] == (byte)'{'))
        {
            try { r.Json = JsonDocument.Parse(r.Body).RootElement.Clone(); } catch (JsonException) { throw new ApiException("invalid json"); }
        }
        else ParseUrlEncoded(Encoding.UTF8.GetString(r.Body), r.Form);
        return r;
    }

    static void ParseUrlEncoded(string s, Dictionary<string, string> into)
    {
        foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            string Dec(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
            into[Dec(i < 0 ? pair : pair.Substring(0, i)).Trim()] = i < 0 ? "" : Dec(pair.Substring(i + 1));
        }
    }

    static void ParseMultipart(Req r, string contentType)
    {
        var bm = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
        if (!bm.Success) throw new ApiException("invalid multipart");
        byte[] body = r.Body, delim = Encoding.ASCII.GetBytes("--" + bm.Groups[1].Value);
        int pos = IndexOf(body, delim, 0);
        while (pos >= 0)
        {
            int start = pos + delim.Length;
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
            int next = IndexOf(body, delim, start);
            if (next < 0) break;
            int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (headEnd > 0 && headEnd < next)
            {
                var head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4, dataEnd = next - 2 >= dataStart && body[next - 2] == '\r' ? next - 2 : next;
                var data = body.Skip(dataStart).Take(dataEnd - dataStart).ToArray();
                var name = Regex.Match(head, "(?<![a-z])name=\"?([^\";\r\n]*)\"?").Groups[1].Value.Trim();
                var file = Regex.Match(head, "filename=\"?([^\";\r\n]*)\"?");
                if (file.Success) r.Files[name] = (file.Groups[1].Value, data);
                else r.Form[name] = Encoding.UTF8.GetString(data);
            }
            pos = next;
        }
    }

    static int IndexOf(byte[] hay, byte[] needle, int from)
    {
        for (int i = from; i <= hay.Length - needle.Length; i++)
        {
            int j = 0;
            while (j < needle.Length && hay[i + j] == needle[j]) j++;
            if (j == needle.Length) return i;
        }
        return -1;
    }
}
