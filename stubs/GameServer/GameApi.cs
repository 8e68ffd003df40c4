// Stand-in for the game's API server (the real one cannot be had): every endpoint the game posts to,
// answered from the request and the GameState. Reply field names are the ones the game's code reads
// (MyWebRequest's API_* handlers and their callers). Errors are thrown as ApiException and sent as
// HTTP 4xx {"errors":"...","hour":null}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public sealed class ApiException : Exception
{
    public readonly int Status; public readonly int? Hour;
    public ApiException(string errors, int status = 400, int? hour = null) : base(errors) { Status = status; Hour = hour; }
}

/// <summary>One parsed request: form fields (last value wins), uploaded files, raw body and JSON body.</summary>
public sealed class Req
{
    public string Path, Token;
    public Dictionary<string, string> Form = new();
    public Dictionary<string, (string FileName, byte[] Data)> Files = new();
    public byte[] Body = new byte[0];
    public JsonElement? Json;
    public string this[string key] => Form.TryGetValue(key, out var v) ? v : Json is JsonElement j && j.ValueKind == JsonValueKind.Object && j.TryGetProperty(key, out var e)
        ? (e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText()) : null;
    public string Need(string key) => string.IsNullOrEmpty(this[key]) ? throw new ApiException("invalid parameter: " + key) : this[key];
    public int? IntOrNull(string key) => int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;
    public int Int(string key) => IntOrNull(key) ?? throw new ApiException("invalid parameter: " + key);
}

internal sealed class GameApi
{
    readonly GameState S; readonly Func<List<Asset>> assetFiles;
    readonly Dictionary<string, (bool Auth, Func<Req, Player, object> Fn)> routes;
    static readonly string[] Cats = { "A", "B", "C", "D" };
    static ApiException Err(string m, int status = 400) => new(m, status);
    static string Fmt(DateTime t) => GameState.Fmt(t);
    static string Id(int i) => i.ToString(CultureInfo.InvariantCulture);

    public GameApi(GameState state, Func<List<Asset>> assetFiles)
    {
        S = state; this.assetFiles = assetFiles;
        routes = new()
        {
            ["user/register"] = (false, Register), ["transfer/do"] = (false, TransferDo),
            ["time/get"] = (false, (r, p) => new { time = new { date = S.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture), timezone_type = 3, timezone = "UTC" } }),
            ["app/version/get"] = (false, (r, p) => new { versions = S.AppVersions.Select(kv => new { platform = kv.Key, version = kv.Value }).ToArray() }),
            ["asset/get"] = (false, AssetGet), ["storeitem/get"] = (false, StoreItemGet), ["minigame/get"] = (false, MiniGameGet),
            ["info/get"] = (false, (r, p) => new { info = S.Infos.Where(i => i.Open <= S.Now && S.Now < i.Close).Select(i => new { id = i.ID, enable = 1, forceView = i.Force ? 1 : 0,
                category = i.Category, infoTitle = i.Title, infoData = i.Title + ".", infoOpenDate = Fmt(i.Open), infoCloseDate = Fmt(i.Close), banner_image_url = i.Banner,
                scene = "", targetPlatform = "all", targetCountry = "all" }).ToList() }),
            ["banner/get"] = (false, (r, p) => new { banners = S.Banners.Where(b => b.Open <= S.Now && S.Now < b.Close).Select(b => new {
                enable = S.Events.Any(e => b.Scene.StartsWith("event/" + e.ID) && !InTime(e)) ? 0 : 1, scene = b.Scene, sceneCategoty = b.Scene.Split('/')[0], imagePath = b.Image }).ToArray() }),
            ["character/get"] = (false, (r, p) => new { characters = S.Characters.Select(c => new { characterID = c.ID, firstName = c.FirstName, lastName = c.LastName, storyID = c.StoryID }).ToArray() }),
            ["user/status"] = (true, (r, p) => Status(p)), ["user/name/save"] = (true, NameSave), ["user/birthday/save"] = (true, BirthdaySave),
            ["transfer/password/save"] = (true, PasswordSave),
            ["user/present/get"] = (true, (r, p) => new { presents = p.Presents.Select(PresentJson).ToArray() }),
            ["user/present/add"] = (true, PresentAdd), ["user/present/use"] = (true, PresentUse),
            ["user/loginbonus/get"] = (true, LoginBonusGet), ["user/loginbonus/add"] = (true, LoginBonusAdd),
            ["user/story/get"] = (true, (r, p) => new { stories = S.Stories.Select(s => new { storyID = s.ID, characterID = s.CharacterID, firstScenarioID = s.First }).ToArray() }),
            ["user/storystatus/get"] = (true, (r, p) => new { scenarioData = S.Stories.Select(s => new { storyID = s.ID, stages = Stages(p, s) }).ToArray() }),
            ["user/scenario/start"] = (true, ScenarioStart), ["user/scenario/finish"] = (true, ScenarioFinish),
            ["user/sidestory/get"] = (true, (r, p) => new { sideStories = S.SideStories.Select(s => new { sideStoryID = s.ID, characterID = s.CharacterID, have = Has(p, s), read = p.SideRead.Contains(s.ID) }).ToArray() }),
            ["user/sidestory/start"] = (true, SideStoryStart), ["user/sidestory/finish"] = (true, SideStoryFinish),
            ["user/still/get"] = (true, (r, p) => new { stills = S.Stills.Select(s => new { stillID = s.ID, title = s.ID, storyID = s.StoryID, conditionScenarioID = s.ScenarioID,
                conditionRoute = s.Route, imagePath = "c" + s.ID.Substring(5) + ".png", enable = p.Read.Contains(s.Route == 0 ? s.ScenarioID : s.ScenarioID + "#" + s.Route), characterIDs = s.Charas }).ToArray() }),
            ["user/albumvoice/get"] = (true, (r, p) => new { voices = S.Voices.Select(v => new { voiceID = v.ID, charaID = v.CharaID, description = v.ID, voiceFile = v.ID + ".ogg",
                conditonText = "Read " + v.ScenarioID, have = p.Read.Contains(v.ScenarioID), listened = p.VoicesListened.Contains(v.ID) }).ToArray() }),
            ["user/albumvoice/listen"] = (true, VoiceListen), ["user/homevoice/get"] = (true, HomeVoiceGet),
            ["user/mentaltips/get"] = (true, (r, p) => new { tips = S.TipsList.Select(t => new { tipsID = t.ID, unlocked = p.Tips.Contains(t.ID), content = p.Tips.Contains(t.ID) ? t.Content : null }).ToArray() }),
            ["user/storypoint/addStoryGauge"] = (true, AddStoryGauge), ["user/storypoint/addStoryPoint"] = (true, (r, p) => AddPoints(r, p, StoryOf(r, p), true, 3)),
            ["user/missionpoint/add"] = (true, (r, p) => AddPoints(r, p, StoryOf(r, p), false, 10)),
            ["user/stamina/add"] = (true, (r, p) => { Pay(p, Use(r)); return new { point = p.Coin }; }), ["user/minigame/play"] = (true, MiniGamePlay),
            ["user/gacha/get"] = (true, (r, p) => new { gachas = S.Gachas.Select(g => new { gachaID = g.ID, imagePath = g.Image, characterIDs = g.Charas,
                haveItemCount = g.Presents.Count(p.GachaOwned.Contains), itemCount = g.Presents.Length, usePaidPoint = g.Cost }).ToArray() }),
            ["user/gacha/detail"] = (true, GachaDetail), ["user/gacha/play"] = (true, GachaPlay),
            ["shopitem/get"] = (true, ShopItemGet), ["shopitem/buy"] = (true, ShopItemBuy), ["storeitem/log/add"] = (true, StoreLogAdd),
            ["user/check/start"] = (true, CheckStart), ["user/check/finish"] = (true, CheckFinish), ["user/check/memo/add"] = (true, CheckMemo),
            ["user/check/get"] = (true, (r, p) => new { history = p.Checks.OrderByDescending(c => c.ID).Select(c => CheckJson(c, true)).ToArray() }),
            ["user/check/incentive"] = (true, (r, p) => new { playCount = new { A = Plays(p, "A"), B = Plays(p, "B"), C = Plays(p, "C"), all = Plays(p, "all") } }),
            ["event/get"] = (true, EventGet), ["event/start"] = (true, EventStart), ["event/status"] = (true, EventStatus),
            ["event/scenario/start"] = (true, EventScenarioStart), ["event/scenario/end"] = (true, EventScenarioEnd),
            ["event/end"] = (true, (r, p) => { var (e, _) = Joined(r, p, false); p.EventsPlayed.Add(e.ID); p.Event = null; return new { eventID = e.ID, status = 0 }; }),
            ["event/end/get"] = (true, EventEndGet), ["event/reward/status"] = (true, EventRewardStatus),
            ["event/storypoint/add"] = (true, (r, p) => EventPointAdd(r, p, true)), ["event/missionpoint/add"] = (true, (r, p) => EventPointAdd(r, p, false)),
        };
    }

    public object Handle(string path, Req r)
    {
        if (!routes.TryGetValue(path, out var h)) throw Err("no such api: " + path, 404);
        var p = S.FindByToken(r.Token);
        if (h.Auth && p == null) throw Err("auth error", 401);
        return h.Fn(r, p);
    }

    // ---- user ----
    string NewCode(int n, string abc) => new string(Enumerable.Range(0, n).Select(_ => abc[S.Random.Next(abc.Length)]).ToArray());
    const string Hex = "0123456789abcdef", CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    object Register(Req r, Player _)
    {
        var p = new Player { UserID = 100001 + S.Players.Count, Token = NewCode(32, Hex), DeviceID = r["deviceID"] ?? "", Platform = r["platform"] ?? "android",
            TransferCode = NewCode(10, CodeChars), CreatedAt = S.Now };
        foreach (var s in S.Stories) p.Stories[s.ID] = new StoryProgress { StoryID = s.ID, CurrentScenarioID = s.First, Next = { s.First } };
        S.Players.Add(p); S.Player = p;
        return new { userToken = p.Token, userID = p.UserID, transferCode = p.TransferCode };
    }

    object Status(Player p) => new { userID = p.UserID, firstName = p.FirstName, lastName = p.LastName, birthday = p.Birthday, coin = p.Coin, point = p.Point,
        coinFragments = p.CoinFragments, userCreatedAt = Fmt(p.CreatedAt), scenarioStatus = S.Stories.Select(s => p.Stories[s.ID]).Select(sp => new { storyID = sp.StoryID,
        currentScenarioID = sp.CurrentScenarioID, currentStoryPoint = sp.StoryPoint, currentMissionPoint = sp.MissionPoint, nextScenarios = Nexts(sp, false) }).ToArray() };

    // event ones say eventScenarioID and are null when the route is over
    object[] Nexts(StoryProgress sp, bool ev) => ev && sp.Next.Count == 0 ? null : sp.Next.Select(S.FindScenario).Select(s => ev
        ? (object)new { eventScenarioID = s.ID, stage = s.Stage, route1RequiredStoryPoint = s.R1SP, route1RequiredMissionPoint = s.R1MP }
        : new { scenarioID = s.ID, stage = s.Stage, route1RequiredStoryPoint = s.R1SP, route1RequiredMissionPoint = s.R1MP }).ToArray();

    object NameSave(Req r, Player p)
    {
        string f = r.Need("firstName").Trim(), l = r.Need("lastName").Trim();
        if (f.Length == 0 || l.Length == 0 || f.Length > 12 || l.Length > 12) throw Err("invalid name");
        p.FirstName = f; p.LastName = l;
        return new { firstName = f, lastName = l };
    }

    object BirthdaySave(Req r, Player p)
    {
        if (!DateTime.TryParseExact(r.Need("birthday"), new[] { "yyyy-M-d", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) || d > S.Now || d.Year < 1900)
            throw Err("invalid birthday");
        if (p.Birthday != null) throw Err("birthday already saved");
        return new { birthday = p.Birthday = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
    }

    object PasswordSave(Req r, Player p)
    {
        var pw = r["password"] ?? "";
        if (pw.Length < 8 || pw.Length > 12 || !pw.All(char.IsLetterOrDigit)) throw Err("password must be 8-12 letters or digits");
        p.Password = pw;
        return new { transferCode = p.TransferCode, result = "ok" };
    }

    // 5 wrong passwords lock for 24 h, a moved account waits 24 h: both answer hour = hours left. The old token gets "auth error".
    object TransferDo(Req r, Player _)
    {
        var p = S.Players.FirstOrDefault(x => x.TransferCode == (r["transferCode"] ?? "").Trim().ToUpperInvariant()) ?? throw Err("transfer failed");
        int Left(DateTime until) => (int)Math.Ceiling((until - S.Now).TotalHours);
        if (p.TransferLockUntil > S.Now) throw new ApiException("transfer locked", 400, Left(p.TransferLockUntil.Value));
        if (p.LastTransferAt?.AddHours(24) > S.Now) throw new ApiException("transfer interval", 400, Left(p.LastTransferAt.Value.AddHours(24)));
        if (p.Password == null || p.Password != r["password"])
        {
            if (++p.TransferFails < 5) throw Err("transfer failed");
            p.TransferFails = 0; p.TransferLockUntil = S.Now.AddHours(24);
            throw new ApiException("transfer locked", 400, 24);
        }
        p.TransferFails = 0; p.Password = null; p.LastTransferAt = S.Now; p.Platform = r["platform"] ?? p.Platform; p.Token = NewCode(32, Hex); S.Player = p;
        return new { userToken = p.Token, userID = p.UserID, transferCode = p.TransferCode };
    }

    object AssetGet(Req r, Player p)
    {
        var all = S.Assets.Concat(assetFiles()).ToList();
        DateTime.TryParse(r["timestamp"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var since);
        return new { timestamp = Fmt(all.Count == 0 ? new DateTime(2020, 1, 1) : all.Max(a => a.UpdatedAt)),
            assets = all.Where(a => a.UpdatedAt >= since.AddSeconds(1)).Select(a => new { assetID = a.AssetID, fileURL = a.FileURL }).ToList() };
    }

    object HomeVoiceGet(Req r, Player p)
    {
        int h = DateTime.TryParse(r["localTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t.Hour : S.Now.Hour;
        return new { voices = S.HomeVoices.Where(v => v.FromHour < v.ToHour ? v.FromHour <= h && h < v.ToHour : h >= v.FromHour || h < v.ToHour).Select(v => new {
            charaID = v.CharaID, comment = v.Comment, commentImage = "home_" + v.CharaID + ".png", voiceFile = "home_" + v.CharaID + "_" + v.FromHour + ".ogg" }).ToArray() };
    }

    object VoiceListen(Req r, Player p)
    {
        var v = S.Voices.FirstOrDefault(x => x.ID == r["voiceID"]) ?? throw Err("voice not found", 404);
        if (!p.Read.Contains(v.ScenarioID)) throw Err("voice locked");
        p.VoicesListened.Add(v.ID);
        return new { voiceID = v.ID, listened = true };
    }

    // ---- presents (mailbox IDs: numbers sent as strings, but as a number by loginbonus/add) ----
    object PresentJson(Present x)
    {
        var t = S.PresentTemplates[x.TemplateID];
        return new { presentID = Id(x.ID), status = x.Status, presentDate = Fmt(x.Date), receivedDate = x.Received.HasValue ? Fmt(x.Received.Value) : null,
            presentTitle = t.Title, presentDescription = t.Description, presentImagePath = t.Image,
            items = t.Items.Select(i => new { itemMID = i.Kind, amount = i.Amount, itemImagePath = i.Image }).ToArray() };
    }

    Present Give(Player p, string templateID)
    {
        var x = new Present { ID = p.Presents.Count + 1, TemplateID = templateID, Date = S.Now };
        p.Presents.Add(x);
        return x;
    }

    void Apply(Player p, PresentTemplate t, int times = 1)
    {
        foreach (var i in t.Items)
            if (i.Kind == "coin") p.Coin += i.Amount * times;
            else if (i.Kind == "point") p.Point += i.Amount * times;
            else if (i.Kind == "sidestory") p.SideOwned.Add(i.SideStoryID);
            else if (i.Kind == "fragment")
            {
                p.CoinFragments += i.Amount * times;
                p.Coin += p.CoinFragments / GameState.FragmentsPerCoin; p.CoinFragments %= GameState.FragmentsPerCoin;
            }
    }

    // presentID: a template ID, or a store product ID or its present ID (purchase flow; paid ones need GameState.AllowPurchase of the product)
    object PresentAdd(Req r, Player p)
    {
        string id = r.Need("presentID");
        var store = S.StoreItems.FirstOrDefault(s => s.ID == id) ?? S.StoreItems.FirstOrDefault(s => s.Present == id);
        var t = S.PresentTemplates.GetValueOrDefault(store?.Present ?? id) ?? throw Err("present not found", 404);
        if (!t.ClientAdd) throw Err("present not addable");
        if (t.Once && !p.AddedOnce.Add(t.ID)) throw Err("already added");
        if (t.Paid && store?.Limit is int lim && p.StoreBought.GetValueOrDefault(store.ID) >= lim) throw Err("purchase limit");
        if (t.Paid && !S.PaidPurchases.Remove(store?.ID ?? id)) throw Err("purchase not verified");
        var x = Give(p, t.ID);
        return new { presentID = Id(x.ID), presentTitle = t.Title, presentDescription = t.Description, presentImagePath = t.Image,
            items = t.Items.Select(i => new { itemImagePath = i.Image, amount = i.Amount, itemMID = i.Kind }).ToArray() };
    }

    object PresentUse(Req r, Player p)
    {
        int id = r.Int("presentID");
        var x = p.Presents.FirstOrDefault(q => q.ID == id) ?? throw Err("present not found", 404);
        if (x.Status == 0) throw Err("already received");
        Apply(p, S.PresentTemplates[x.TemplateID]);
        x.Status = 0; x.Received = S.Now;
        return new { presentID = Id(x.ID), status = 0, coin = p.Coin, point = p.Point, coinFragments = p.CoinFragments };
    }

    object LoginBonusGet(Req r, Player p)
    {
        object Row(string id) { var t = S.PresentTemplates[id]; return new { presentImagePath = t.Image, presentDescription = t.Description, itemCount = t.Items[0].Amount }; }
        return new { currentDay = p.LoginDay, receivedToday = p.LastLoginBonusAt?.Date == S.Now.Date, loginBonus = S.LoginBonus.Select(Row).ToArray(), loginLoop = S.LoginLoop.Select(Row).ToArray() };
    }

    // one claim per server (UTC) day, day = currentDay + 1
    object LoginBonusAdd(Req r, Player p)
    {
        int day = r.Int("day");
        if (p.LastLoginBonusAt?.Date == S.Now.Date) throw Err("already received");
        if (day != p.LoginDay + 1) throw Err("invalid day");
        p.LoginDay = day; p.LastLoginBonusAt = S.Now;
        var x = Give(p, day <= S.LoginBonus.Length ? S.LoginBonus[day - 1] : S.LoginLoop[(day - S.LoginBonus.Length - 1) % S.LoginLoop.Length]);
        return new { currentDay = p.LoginDay, presentID = x.ID };
    }

    // ---- stories ----
    static object[] Stages(Player p, Story s) => s.Scenarios.GroupBy(c => c.Stage).Select(g => (object)new { stage = g.Key,
        scenarios = g.Select(c => new { scenarioID = c.ID, story = c.Story, read = p.Read.Contains(c.ID) }).ToArray() }).ToArray();

    static string Script(string title) => "*honbun|\n\n" + title + "\n\n";
    // a story with a scenario file (GameState.Bodies) plays its body with the title put in
    string Script(Scenario s, string title) => S.Bodies.TryGetValue(s.StoryID, out var body) ? body.Replace("{title}", title) : Script(title);

    Dictionary<string, object> StartJson(Scenario s, string idKey)
    {
        var d = new Dictionary<string, object> { [idKey] = s.ID, ["storyID"] = s.StoryID, ["title"] = s.Title, ["stage"] = s.Stage, ["story"] = s.Story,
            ["requiredTicket"] = s.Ticket, ["route1RequiredStoryPoint"] = s.R1SP, ["route2RequiredStoryPoint"] = s.R2SP, ["route1RequiredMissionPoint"] = s.R1MP,
            ["route2RequiredMissionPoint"] = 0, ["route1ScenarioData"] = Script(s, s.Title), ["route2ScenarioData"] = s.HasRoute2 ? Script(s, s.Title + " (2)") : null,
            ["afterChoiceScenarioData"] = "[p]\n" };
        for (int i = 1; i <= 3; i++)
        {
            var c = s.Choices != null && s.Choices.Length >= i ? s.Choices[i - 1] : null;
            d["choice" + i + "Item"] = c; d["choice" + i + "GetStoryPoint"] = c == null ? 0 : s.ChoicePoints[i - 1]; d["choice" + i + "ScenarioData"] = c == null ? null : Script(c);
        }
        return d;
    }

    (Scenario, StoryProgress, Story) Main(Req r, Player p)
    {
        var s = S.FindScenario(r.Need("scenarioID"));
        if (s == null || !p.Stories.TryGetValue(s.StoryID, out var sp)) throw Err("scenario not found", 404);
        return (s, sp, S.Stories.First(x => x.ID == s.StoryID));
    }

    // a next or read scenario
    object ScenarioStart(Req r, Player p)
    {
        var (s, sp, _) = Main(r, p);
        if (!sp.Next.Contains(s.ID) && !p.Read.Contains(s.ID)) throw Err("scenario locked");
        return StartJson(s, "scenarioID");
    }

    // checks requirements, spends mission points, adds story points (1 + choice), marks read (with route), moves on; a read one changes nothing;
    // the first one of a finished story, read again, starts it over (affection reset)
    object ScenarioFinish(Req r, Player p)
    {
        var (s, sp, story) = Main(r, p);
        if (sp.Next.Count == 0 && s.ID == story.First) { sp.StoryPoint = 0; sp.Next.Add(s.ID); sp.CurrentScenarioID = s.ID; }
        object tips = null; var checks = new List<string>();
        if (sp.Next.Contains(s.ID))
        {
            int route = r.IntOrNull("route") ?? 1, choice = r.IntOrNull("choice") ?? 0;
            if (sp.StoryPoint < s.R1SP || route == 2 && (!s.HasRoute2 || sp.StoryPoint < s.R2SP)) throw Err("short story point");
            if (sp.MissionPoint < s.R1MP) throw Err("short mission point");
            sp.MissionPoint -= s.R1MP;
            sp.StoryPoint += 1 + (s.ChoicePoints != null && choice >= 1 && choice <= s.ChoicePoints.Length ? s.ChoicePoints[choice - 1] : 0);
            p.Read.Add(s.ID); p.Read.Add(s.ID + "#" + route);
            sp.Next = s.Next.ToList(); sp.CurrentScenarioID = sp.Next.FirstOrDefault() ?? s.ID;
            if (s.TipsID != null && p.Tips.Add(s.TipsID)) tips = new { tipsID = s.TipsID, content = S.TipsList.First(x => x.ID == s.TipsID).Content };
            if (sp.Next.Count == 0) checks.AddRange(new[] { "A", "B", "C", "all" }.Where(c => Plays(p, c) == 0));
        }
        else if (!p.Read.Contains(s.ID)) throw Err("scenario locked");
        return new { scenarioID = s.ID, storyID = s.StoryID, nextScenarios = Nexts(sp, false), currentStoryPoint = sp.StoryPoint, currentMissionPoint = sp.MissionPoint,
            tips, insentiveAvailableChecks = checks.ToArray(), firstScenarioID = story.First };
    }

    bool Has(Player p, SideStory s) => s.Free || p.SideOwned.Contains(s.ID);

    SideStory Side(Req r, Player p, string key)
    {
        var s = S.SideStories.FirstOrDefault(x => x.ID == r[key]) ?? throw Err("side story not found", 404);
        return Has(p, s) ? s : throw Err("side story locked");
    }

    object SideStoryStart(Req r, Player p)
    {
        var s = Side(r, p, "sideStoryID");
        return new { sideStoryID = s.ID, title = s.Title, route1ScenarioData = Script(s.Title), route2ScenarioData = (string)null, choice1Item = (string)null, afterChoiceScenarioData = "" };
    }

    object SideStoryFinish(Req r, Player p)
    {
        var s = Side(r, p, "sideStoryID");
        p.SideRead.Add(s.ID);
        return new { sideStoryID = s.ID, read = true };
    }

    // ---- gems spent on gauges and points ("point" in these replies is the gem balance after) ----
    static int Use(Req r) { int n = r.Int("usePoint"); return n >= 1 && n <= 100 ? n : throw Err("invalid parameter: usePoint"); }
    static void Pay(Player p, int gems) { if (p.Coin < gems) throw Err("short coin"); p.Coin -= gems; }

    object AddStoryGauge(Req r, Player p)
    {
        int n = Use(r), gauge = r.IntOrNull("storyGauge") ?? 0;
        if (gauge + n > GameState.StoryGaugeMax) throw Err("gauge over");
        Pay(p, n);
        return new { point = p.Coin, addGauge = n, storyGauge = gauge + n };
    }

    StoryProgress StoryOf(Req r, Player p) => p.Stories.GetValueOrDefault(r["storyID"] ?? "") ?? throw Err("story not found", 404);

    object AddPoints(Req r, Player p, StoryProgress sp, bool story, int per)
    {
        int n = Use(r); Pay(p, n);
        if (story) { sp.StoryPoint += per * n; return new { storyID = sp.StoryID, addStoryPoint = per * n, currentStoryPoint = sp.StoryPoint, point = p.Coin }; }
        sp.MissionPoint += per * n;
        return new { storyID = sp.StoryID, addMissionPoint = per * n, currentMissionPoint = sp.MissionPoint, point = p.Coin };
    }

    // ---- mini game ----
    object MiniGameGet(Req r, Player p)
    {
        var q = S.Questions[S.Random.Next(S.Questions.Count)];
        if (p != null) p.LastMinigameID = q.ID;
        return new { minigameID = q.ID, question = q.Text, selections = q.Selections.Select(x => new { selection = x }).ToArray() };
    }

    // mission points: right answer 3, wrong 1; skipCount n (1-10) 2n; skipCount 999 the last reward again, once. To storyID and a running eventStoryID.
    object MiniGamePlay(Req r, Player p)
    {
        int skip = r.IntOrNull("skipCount") ?? 0, gain; string tips = "";
        if (skip == 999) { gain = p.LastMinigameReward; if (gain == 0) throw Err("no reward to double"); p.LastMinigameReward = 0; }
        else if (skip > 0) { if (skip > 10) throw Err("invalid parameter: skipCount"); gain = p.LastMinigameReward = 2 * skip; }
        else
        {
            var q = S.Questions.FirstOrDefault(x => x.ID == r["minigameID"]) ?? throw Err("minigame not found", 404);
            int sel = r.Int("selection");
            if (sel < 1 || sel > q.Selections.Length) throw Err("invalid parameter: selection");
            gain = p.LastMinigameReward = sel == q.Answer ? 3 : 1; tips = q.Tips;
        }
        int? main = null, ev = null;
        if (!string.IsNullOrEmpty(r["storyID"])) main = StoryOf(r, p).MissionPoint += gain;
        if (p.Event != null && RestTime(p) > 0 && p.Event.Stories.TryGetValue(r["eventStoryID"] ?? "", out var esp)) ev = esp.MissionPoint += gain;
        return new { tips, addMissionPoint = gain, mainStoryMissionPoint = main, eventStoryMissionPoint = ev };
    }

    // ---- gacha / shop / store ----
    Gacha FindGacha(Req r) => S.Gachas.FirstOrDefault(g => g.ID == r["gachaID"]) ?? throw Err("gacha not found", 404);

    object GachaDetail(Req r, Player p)
    {
        var g = FindGacha(r);
        return new { gachas = new { gachaID = g.ID, items = g.Presents.Select(id => S.PresentTemplates[id]).Select(t => new { have = p.GachaOwned.Contains(t.ID),
            imagePath = t.Image, presentTitle = t.Title, presentDescription = t.Description, items = t.Items.Select(i => new { itemSideStoryID = i.SideStoryID }).ToArray() }).ToArray() } };
    }

    // draws unowned items (one, or all when all=true) at usePaidPoint gems each; each is owned at once and mailed (using it unlocks its side story)
    object GachaPlay(Req r, Player p)
    {
        var g = FindGacha(r);
        var pool = g.Presents.Where(id => !p.GachaOwned.Contains(id)).ToList();
        if (pool.Count == 0) throw Err("gacha complete");
        int n = r["all"] == "true" ? pool.Count : 1;
        Pay(p, n * g.Cost);
        var drawn = new List<object>();
        for (int i = 0; i < n; i++)
        {
            var id = pool[S.Random.Next(pool.Count)]; pool.Remove(id); p.GachaOwned.Add(id);
            var t = S.PresentTemplates[id];
            drawn.Add(new { presentID = Id(Give(p, id).ID), presentImagePath = t.Image, presentTitle = t.Title, presentDescription = t.Description,
                items = t.Items.Select(it => new { itemSideStoryID = it.SideStoryID }).ToArray() });
        }
        return new { present = drawn, afterPaidPoint = p.Coin };
    }

    object ShopItemGet(Req r, Player p) => new { shopitems = S.ShopItems.Select(s => new { shopItemID = s.ID, shopType = 0, enable = 1, shopItemName = s.Name,
        shopItemDescription = S.PresentTemplates[s.Present].Description, imagePath = s.Image, targetPlatform = "all", targetCountry = "all", paidPrice = 0, pointPrice = s.Price,
        purchaseLimit = s.Limit, purchasedCount = p.ShopBought.GetValueOrDefault(s.ID), characterIDs = s.Charas, isExtraItem = false,
        items = S.PresentTemplates[s.Present].Items.Select(i => new { sideStoryID = i.SideStoryID }).ToArray() }).ToArray() };

    object ShopItemBuy(Req r, Player p)
    {
        var s = S.ShopItems.FirstOrDefault(x => x.ID == r["shopItemID"]) ?? throw Err("shop item not found", 404);
        if ((r["purchaseType"] ?? "point") != "point") throw Err("invalid parameter: purchaseType");
        int n = r.IntOrNull("amount") ?? 1, bought = p.ShopBought.GetValueOrDefault(s.ID);
        if (n < 1) throw Err("invalid parameter: amount");
        if (bought + n > s.Limit) throw Err("purchase limit");
        if (p.Point < s.Price * n) throw Err("short point");
        p.Point -= s.Price * n; p.ShopBought[s.ID] = bought + n;
        Apply(p, S.PresentTemplates[s.Present], n);
        return new { shopItemID = s.ID, pointPrice = s.Price * n, point = p.Point, purchasedCount = bought + n };
    }

    object StoreItemGet(Req r, Player p) => new { storeItems = S.StoreItems.Select(s => new { storeItemID = s.ID, presentID = s.Present, imagePath = s.Image, isSale = s.Sale,
        purchaseLimit = s.Limit, purchaseCount = (int?)(p?.StoreBought.GetValueOrDefault(s.ID) ?? 0), order = s.Order, closeAt = s.CloseAt, endHour = s.EndHour }).ToArray() };

    object StoreLogAdd(Req r, Player p)
    {
        var s = S.StoreItems.FirstOrDefault(x => x.ID == r["storeItemID"]) ?? throw Err("store item not found", 404);
        return new { storeItemID = s.ID, purchaseCount = (int?)(p.StoreBought[s.ID] = p.StoreBought.GetValueOrDefault(s.ID) + 1) };
    }

    // ---- stress check ----
    int Plays(Player p, string cat) => p.Checks.Count(c => c.Category == cat && c.Date.Year == S.Now.Year && c.Date.Month == S.Now.Month);
    static string[] CatsOf(string category) => category == "all" ? Cats : new[] { category };

    object CheckStart(Req r, Player p)
    {
        var cat = r.Need("category");
        if (!new[] { "A", "B", "C", "all" }.Contains(cat)) throw Err("invalid parameter: category");
        p.PendingCheck = cat;
        var d = new Dictionary<string, object> { ["category"] = cat };
        foreach (var c in Cats)
            d["question" + c] = (CatsOf(cat).Contains(c) ? S.CheckQuestions[c] : new string[0]).Select((q, i) => new { question = q, item = "Over the last month",
                itemDescription = i == 0 ? "Choose the closest answer" : null, selections = new[] { "Yes", "Rather yes", "Rather no", "No" }.Select(x => new { title = x }).ToArray() }).ToArray();
        return d;
    }

    // answerA..D (JSON body or form) for the started category; a category's first play in a month adds 5 hearts
    object CheckFinish(Req r, Player p)
    {
        var cat = p.PendingCheck ?? throw Err("check not started");
        var rec = new CheckRecord { ID = S.Players.Sum(x => x.Checks.Count) + 1, Date = S.Now, Category = cat };
        int total = 0;
        foreach (var c in CatsOf(cat))
        {
            int[] a = Answers(r, "answer" + c);
            if (a.Length != S.CheckQuestions[c].Length || a.Any(v => v < 1 || v > 4)) throw Err("invalid parameter: answer" + c);
            total += a.Sum(); rec.Comments[c] = Comment(c, a.Sum(), a.Length);
        }
        if (cat == "all") rec.Comments["all"] = Comment("All", total, 12);
        int add = Plays(p, cat) == 0 ? 5 : 0;
        p.Point += add; p.Checks.Add(rec); p.PendingCheck = null;
        var d = CheckJson(rec, false); d["addPoint"] = add;
        return d;
    }

    static string Comment(string c, int score, int n) => c + ": " + (score < n * 5 / 2 ? "stress is high, take a rest." : "stress is low.");

    static int[] Answers(Req r, string key)
    {
        if (r.Json is JsonElement j && j.ValueKind == JsonValueKind.Object && j.TryGetProperty(key, out var e) && e.ValueKind == JsonValueKind.Array)
            return e.EnumerateArray().Select(x => x.TryGetInt32(out var v) ? v : 0).ToArray();
        var s = r[key];
        return string.IsNullOrEmpty(s) ? new int[0] : s.Trim('[', ']').Split(',').Select(x => int.TryParse(x, out var v) ? v : 0).ToArray();
    }

    static Dictionary<string, object> CheckJson(CheckRecord c, bool history)
    {
        var d = new Dictionary<string, object> { ["id"] = c.ID };
        if (history) { d["date"] = Fmt(c.Date); d["memo"] = c.Memo; }
        foreach (var k in new[] { "A", "B", "C", "D", "all" }) d[k] = c.Comments.TryGetValue(k, out var m) ? new { comment = m } : null;
        return d;
    }

    object CheckMemo(Req r, Player p)
    {
        var c = p.Checks.FirstOrDefault(x => x.ID == r.Int("id")) ?? throw Err("check not found", 404);
        c.Memo = (r["memo"] ?? "").Length <= 200 ? r["memo"] ?? "" : throw Err("memo too long");
        return new { id = c.ID, memo = c.Memo };
    }

    // ---- events: one joined event at a time; time left = min(joined + limitTime, event end) ----
    bool InTime(GameEvent e) => e.Start <= S.Now && S.Now < e.End;

    int RestTime(Player p)
    {
        var e = S.Events.First(x => x.ID == p.Event.EventID);
        var end = p.Event.JoinedAt.AddSeconds(e.LimitTime);
        return Math.Max(0, (int)((end < e.End ? end : e.End) - S.Now).TotalSeconds);
    }

    (GameEvent, EventProgress) Joined(Req r, Player p, bool running)
    {
        var id = r["eventID"] ?? p.Event?.EventID;
        if (p.Event == null || p.Event.EventID != id) throw Err("event not joined");
        if (running && RestTime(p) <= 0) throw Err("event time over");
        return (S.Events.First(e => e.ID == id), p.Event);
    }

    object EventGet(Req r, Player p) => new { events = S.Events.Select(e =>
    {
        var ep = p.Event?.EventID == e.ID ? p.Event : null;
        var main = e.Stories.SelectMany(s => s.Scenarios).Where(s => s.Stage < 100).ToList();
        return new { eventID = e.ID, eventTitle = e.Title, inTime = InTime(e), played = p.EventsPlayed.Contains(e.ID), characterIDs = e.Charas, eventMainImages = e.Images, bannerPath = e.Banner,
            status = ep == null ? 0 : 1, limitTime = e.LimitTime, needCoin = e.NeedCoin, restTime = ep == null ? (int?)null : RestTime(p),
            progress = ep == null ? 0 : ep.EndsCleared.Count > 0 ? 100 : 100 * main.Count(s => ep.Read.Contains(s.ID)) / main.Count };
    }).ToArray() };

    // re-joining a played event costs needCoin gems, else accept = "short coin"
    object EventStart(Req r, Player p)
    {
        var e = S.Events.FirstOrDefault(x => x.ID == r["eventID"]) ?? throw Err("event not found", 404);
        if (!InTime(e)) throw Err("event time over");
        if (p.EventsPlayed.Contains(e.ID))
        {
            if (p.Coin < e.NeedCoin) return new { accept = "short coin", eventID = e.ID };
            p.Coin -= e.NeedCoin;
        }
        if (p.Event != null) p.EventsPlayed.Add(p.Event.EventID);
        p.Event = new EventProgress { EventID = e.ID, JoinedAt = S.Now };
        foreach (var s in e.Stories) p.Event.Stories[s.ID] = new StoryProgress { StoryID = s.ID, Next = { s.First } };
        return new { accept = "ok", eventID = e.ID, prologueScenarioID = e.Prologue, restTime = RestTime(p),
            selectableStories = e.Stories.Skip(1).Select(s => new { eventStoryID = s.ID, firstScenarioID = s.First }).ToArray() };
    }

    object EventStatus(Req r, Player p)
    {
        var (e, ep) = Joined(r, p, false);
        return new { eventID = e.ID, restTime = RestTime(p), routeStoryID = ep.RouteStoryID, scenarioStatus = e.Stories.Select(s =>
        {
            var sp = ep.Stories[s.ID]; var cur = s.Scenarios.FirstOrDefault(c => c.ID == sp.CurrentScenarioID);
            int stage = (cur ?? s.Scenarios[0]).Stage;
            return new { eventStoryID = s.ID, imagePath = s.Image, bannerPath = e.Banner, characterIDs = s == e.Stories[0] ? e.Charas.SelectMany(c => c).ToArray() : new[] { s.CharacterID },
                currentStageTitle = stage >= 100 ? "Ending" : "Chapter " + stage, story = cur == null ? (int?)null : s.Scenarios.Count(c => c.Stage == stage && ep.Read.Contains(c.ID)),
                currentStageStoryCount = s.Scenarios.Count(c => c.Stage == stage), currentScenarioID = sp.CurrentScenarioID, firstScenarioID = s.First,
                currentStoryPoint = sp.StoryPoint, currentMissionPoint = sp.MissionPoint, nextScenarios = Nexts(sp, true) };
        }).ToArray() };
    }

    (GameEvent, EventProgress, Scenario, StoryProgress) EventScenario(Req r, Player p, bool running = true)
    {
        var (e, ep) = Joined(r, p, running);
        var s = e.Stories.SelectMany(x => x.Scenarios).FirstOrDefault(x => x.ID == r["scenarioID"]) ?? throw Err("scenario not found", 404);
        return (e, ep, s, ep.Stories[s.StoryID]);
    }

    // past the time limit it changes nothing (Stopover starts the next one before the game's limit check)
    object EventScenarioStart(Req r, Player p)
    {
        var (e, ep, s, sp) = EventScenario(r, p, false);
        if (!sp.Next.Contains(s.ID) && !ep.Read.Contains(s.ID)) throw Err("scenario locked");
        if (s.StoryID != e.Stories[0].ID && RestTime(p) > 0) ep.RouteStoryID = s.StoryID;
        var d = StartJson(s, "eventScenarioID"); d["eventStoryID"] = s.StoryID;
        return d;
    }

    // the run's first end mails the clear present, its first happy end the special one; past the time limit it adds nothing
    object EventScenarioEnd(Req r, Player p)
    {
        var (e, ep, s, sp) = EventScenario(r, p, false);
        string clear = null; var special = new List<object>(); List<object> reads = null;
        if (RestTime(p) <= 0) { }   // time over: the reply as things stand
        else if (sp.Next.Contains(s.ID))
        {
            if (sp.StoryPoint < s.R1SP) throw Err("short story point");
            if (sp.MissionPoint < s.R1MP) throw Err("short mission point");
            int choice = r.IntOrNull("choice") ?? 0;
            sp.MissionPoint -= s.R1MP; sp.StoryPoint += 50 + (choice > 0 ? 10 * (4 - Math.Min(choice, 3)) : 0);
            ep.Read.Add(s.ID); sp.CurrentScenarioID = s.ID; sp.Next = s.Next.ToList();
            if (s.Stage >= 100)
            {
                if (ep.EndsCleared.Count == 0) clear = Id(Give(p, e.ClearPresent).ID);
                if (s.Stage == 100 && ep.EndsCleared.All(x => S.FindScenario(x).Stage != 100)) special.Add(new { presentID = Id(Give(p, e.SpecialPresent).ID) });
                ep.EndsCleared.Add(s.ID); p.EndsCleared.Add(s.ID); p.SideOwned.Add(s.ID);   // the "story replay" reward (clearReadScenarios)
                reads = e.Stories.First(x => x.ID == s.StoryID).Scenarios.Where(x => x.Stage >= 100 && ep.Read.Contains(x.ID))
                    .Select(x => (object)new { eventScenarioID = x.ID, thumbnail = "thumb_" + x.ID + ".png" }).ToList();
            }
        }
        else if (!ep.Read.Contains(s.ID)) throw Err("scenario locked");
        return new { eventStoryID = s.StoryID, eventScenarioID = s.ID, currentStoryPoint = sp.StoryPoint, currentMissionPoint = sp.MissionPoint, nextScenarios = Nexts(sp, true),
            clearPresentID = clear, clearReadScenarios = reads, specialPresentIDs = special };
    }

    object EventEndGet(Req r, Player p)
    {
        var (e, _) = Joined(r, p, false);
        return new { eventID = e.ID, eventStories = e.Stories.Select(s => new { eventStoryID = s.ID, ends = s.Scenarios.Where(c => c.Stage >= 100).Select(c => new {
            endType = c.Stage == 100 ? "happy" : "normal", endID = "end_" + c.ID + ".png", eventScenarioID = c.ID, cleared = p.EndsCleared.Contains(c.ID) }).ToArray() }).ToArray() };
    }

    object EventRewardStatus(Req r, Player p)
    {
        var (e, ep) = Joined(r, p, false);
        int rest = RestTime(p);
        var ends = e.Stories.Where(s => ep.RouteStoryID == null || s.ID == ep.RouteStoryID).SelectMany(s => s.Scenarios).Where(c => c.Stage >= 100).ToList();
        object Reward(string present, bool done) => new { presentID = present, imagePath = S.PresentTemplates[present].Image,
            rewardStatus = done ? "cleard" : rest <= 0 ? "failed" : "progress", remainTime = done || rest <= 0 ? (int?)null : rest };
        return new { eventID = e.ID, restTime = (int?)rest, rewardResults = new[] { Reward(e.ClearPresent, ep.EndsCleared.Count > 0),
                Reward(e.SpecialPresent, ep.EndsCleared.Any(c => S.FindScenario(c).Stage == 100)) },
            readResults = ends.Select(c => new { eventScenarioID = c.ID, thumbnail = "thumb_" + c.ID + ".png", status = ep.Read.Contains(c.ID) }).ToArray() };
    }

    object EventPointAdd(Req r, Player p, bool story)
    {
        var (_, ep) = Joined(r, p, true);
        return AddPoints(r, p, ep.Stories.GetValueOrDefault(r["eventStoryID"] ?? "") ?? throw Err("event story not found", 404), story, 100);
    }
}
