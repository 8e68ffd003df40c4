// Stand-in for the game's API server (the real one cannot be had): the in-memory player records and
// the small seeded catalogue its answers are computed from. Plain data; Reset() seeds it again.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer;

public sealed record Chara(string ID, string FirstName, string LastName, string StoryID);
public sealed record Scenario(string ID, string StoryID, string Title, int Stage, int Story, int Ticket, string[] Next,
    int R1SP = 0, int R2SP = 0, int R1MP = 0, bool HasRoute2 = false, string TipsID = null, string[] Choices = null, int[] ChoicePoints = null);
public sealed record Story(string ID, string CharacterID, string Image, List<Scenario> Scenarios) { public string First => Scenarios[0].ID; }
public sealed record SideStory(string ID, string Title, string CharacterID, bool Free);
/// <summary>Kind: "coin" (gems), "point" (hearts), "fragment" (coin fragments), "sidestory".</summary>
public sealed record Item(string Kind, int Amount, string Image, string SideStoryID = null);
/// <summary>ClientAdd: user/present/add may create it; Once: once per player; Paid: needs GameState.AllowPurchase first.</summary>
public sealed record PresentTemplate(string ID, string Title, string Description, string Image, Item[] Items,
    bool ClientAdd = false, bool Once = false, bool Paid = false);
public sealed record Gacha(string ID, string Image, string[] Charas, int Cost, string[] Presents);
public sealed record ShopItem(string ID, string Name, string Image, string[] Charas, int Price, int? Limit, string Present);
public sealed record StoreItem(string ID, string Present, string Image, bool Sale, int? Limit, int? Order, int? EndHour, string CloseAt);
public sealed record GameEvent(string ID, string Title, string Images, string Banner, string[][] Charas, int LimitTime, int NeedCoin,
    DateTime Start, DateTime End, List<Story> Stories, string ClearPresent, string SpecialPresent)
{ public string Prologue => Stories[0].First; }
public sealed record Info(int ID, string Category, string Title, DateTime Open, DateTime Close, string Banner, bool Force = false);
public sealed record Banner(string Scene, string Image, DateTime Open, DateTime Close);
public sealed record HomeVoice(string CharaID, int FromHour, int ToHour, string Comment);
public sealed record Question(string ID, string Text, string[] Selections, int Answer, string Tips);
public sealed record Still(string ID, string StoryID, string ScenarioID, int Route, string[] Charas);
public sealed record Voice(string ID, string CharaID, string ScenarioID);
public sealed record Tip(string ID, string Content);
public sealed record Asset(string AssetID, string FileURL, DateTime UpdatedAt);

public sealed class StoryProgress
{
    public string StoryID, CurrentScenarioID;
    public int StoryPoint, MissionPoint;
    public List<string> Next = new List<string>();
}

public sealed class Present { public int ID, Status = 1; public string TemplateID; public DateTime Date; public DateTime? Received; } // Status 1 unreceived, 0 received

public sealed class CheckRecord { public int ID; public DateTime Date; public string Category, Memo = ""; public Dictionary<string, string> Comments = new(); }

public sealed class EventProgress
{
    public string EventID, RouteStoryID; public DateTime JoinedAt;
    public Dictionary<string, StoryProgress> Stories = new();
    public HashSet<string> Read = new(), EndsCleared = new(); // EndsCleared: this run's, for its rewards
}

/// <summary>One player record. A test may change any field directly ("a test's own call"), under GameState.Sync.</summary>
public sealed class Player
{
    public int UserID; public string Token, DeviceID, Platform, TransferCode, Password, FirstName = "", LastName = "", Birthday;
    public int Coin, Point, CoinFragments, LoginDay, TransferFails; // Coin = gems, Point = hearts
    public DateTime CreatedAt; public DateTime? LastLoginBonusAt, LastTransferAt, TransferLockUntil;
    public Dictionary<string, StoryProgress> Stories = new();
    public HashSet<string> Read = new(), EndsCleared = new(), SideOwned = new(), SideRead = new(), GachaOwned = new(), VoicesListened = new(), Tips = new(), AddedOnce = new(), EventsPlayed = new();
    public Dictionary<string, int> ShopBought = new(), StoreBought = new();
    public List<Present> Presents = new();
    public List<CheckRecord> Checks = new();
    public string PendingCheck, LastMinigameID; public int LastMinigameReward;
    public EventProgress Event;
}

public sealed class GameState
{
    public const int FragmentsPerCoin = 5, StoryGaugeMax = 5;
    public readonly object Sync = new object();
    /// <summary>The server clock (UTC); tests may replace it to move time.</summary>
    public Func<DateTime> UtcNow = () => DateTime.UtcNow;
    public DateTime Now => UtcNow();
    public readonly int Seed; public Random Random;
    public List<Player> Players = new();
    /// <summary>The most recently registered (or transferred-to) player.</summary>
    public Player Player;
    /// <summary>Store product IDs a test has declared paid; user/present/add of a paid product consumes one.</summary>
    public List<string> PaidPurchases = new();
    public List<Chara> Characters; public List<Story> Stories; public List<SideStory> SideStories; public Dictionary<string, PresentTemplate> PresentTemplates;
    public List<Gacha> Gachas; public List<ShopItem> ShopItems; public List<StoreItem> StoreItems; public List<GameEvent> Events; public List<Info> Infos;
    public List<Banner> Banners; public List<HomeVoice> HomeVoices; public List<Question> Questions; public List<Still> Stills; public List<Voice> Voices;
    public List<Tip> TipsList; public List<Asset> Assets; public string[] LoginBonus, LoginLoop; public Dictionary<string, string> AppVersions;
    /// <summary>Scenario bodies by story ID, from the files in scenario/ ("{title}" is the scenario's title); other stories play their title.</summary>
    public Dictionary<string, string> Bodies;
    /// <summary>Stress check questions per category A..D (three each, four choices).</summary>
    public Dictionary<string, string[]> CheckQuestions;

    public GameState(int seed = 1) { Seed = seed; Reset(); }

    public void AllowPurchase(string storeItemID) { lock (Sync) PaidPurchases.Add(storeItemID); }
    public Player FindByToken(string token) => string.IsNullOrEmpty(token) ? null : Players.FirstOrDefault(p => p.Token == token);
    public Scenario FindScenario(string id) => Stories.Concat(Events.SelectMany(e => e.Stories)).SelectMany(s => s.Scenarios).FirstOrDefault(s => s.ID == id);
    public static string Fmt(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    static string[] A(params string[] a) => a;

    public void Reset()
    {
        lock (Sync)
        {
            Random = new Random(Seed); Players.Clear(); Player = null; PaidPurchases.Clear();
            var t0 = Now.Date;
            Characters = new() { new("chara_00", "Common", "", "main_story_common"), new("chara_01", "Ren", "Ichinose", "main_story_chara_1"),
                new("chara_02", "Minato", "Nikaido", "main_story_chara_2"), new("chara_03", "Yu", "Saegusa", "main_story_chara_3") };
            Stories = new() {
                new("prologue_story_1", null, "story_prologue.png", new() { new("prologue_001", "prologue_story_1", "Beginning", 1, 1, 0, A("prologue_002")),
                    new("prologue_002", "prologue_story_1", "Meeting", 1, 2, 0, A()) }),
                new("main_story_common", null, "story_common.png", new() { new("common_001", "main_story_common", "New job", 1, 1, 0, A("common_002")),
                    new("common_002", "main_story_common", "First talk", 1, 2, 0, A(), TipsID: "tips_001") }) };
            TipsList = new() { new("tips_001", "Breathe out slowly to calm down.") };
            SideStories = new() { new("main_digest_01", "The story so far", "chara_00", true) };
            Stills = new() { new("still_common_01", "main_story_common", "common_002", 0, A("chara_00")) }; Voices = new(); HomeVoices = new(); Gachas = new(); ShopItems = new(); PresentTemplates = new();
            void P(string id, string title, string desc, Item it, bool add = false, bool once = false, bool paid = false) =>
                PresentTemplates[id] = new PresentTemplate(id, title, desc, it.Image, new[] { it }, add, once, paid);
            Item Heart(int n) => new("point", n, "item_heart.png");
            Item Frag(int n) => new("fragment", n, "item_fragment.png");
            P("pre_registration_benefits001", "Pre-registration bonus", "10 hearts", Heart(10), true, true);
            P("pre_registration_benefits002", "Pre-registration bonus", "30 gems", new Item("coin", 30, "item_gem.png"), true, true);
            P("free_reward_item001", "Video reward", "1 gem fragment", Frag(1), true);
            P("login_reward_item001", "Login bonus extra", "1 heart", Heart(1), true);
            foreach (var (id, n) in new[] { ("gem_001", 1), ("gem_005", 5), ("gem_010", 10), ("gem_sale_001", 12) })
                P(id, n + " gems", n + " gems", new Item("coin", n, "item_gem.png"), true, false, true);
            LoginBonus = Enumerable.Range(1, 7).Select(d => "loginbonus_day" + d).ToArray();
            LoginLoop = Enumerable.Range(1, 3).Select(d => "loginbonus_loop" + d).ToArray();
            for (int d = 1; d <= 7; d++) P(LoginBonus[d - 1], "Login bonus day " + d, d == 7 ? "1 gem fragment" : d + " hearts", d == 7 ? Frag(1) : Heart(d));
            for (int d = 1; d <= 3; d++) P(LoginLoop[d - 1], "Login bonus", d + " hearts", Heart(d));
            for (int c = 1; c <= 3; c++)
            {
                string cid = "chara_0" + c, sid = "main_story_chara_" + c, p = "c" + c + "_", name = Characters[c].FirstName;
                Stories.Add(new(sid, cid, "story_" + cid + ".png", new() {
                    new(p + "101", sid, "Episode 1", 1, 1, 1, A(p + "102")),
                    new(p + "102", sid, "Episode 2", 1, 2, 1, A(p + "103"), R2SP: 5, HasRoute2: true, TipsID: "tips_00" + (c + 1),
                        Choices: A("Listen", "Cheer up", "Stay quiet"), ChoicePoints: new[] { 3, 1, 0 }),
                    new(p + "103", sid, "Episode 3", 1, 3, 1, A(p + "104"), R1MP: 10) }));
                var chapter = Stories[^1].Scenarios;   // stage 1 reaches story 10, after which the game asks the birthday
                for (int k = 4; k <= 10; k++) chapter.Add(new(p + (100 + k), sid, "Episode " + k, 1, k, 1, k < 10 ? A(p + (101 + k)) : A(p + "h01", p + "n01")));
                chapter.Add(new(p + "h01", sid, "Happy end", 100, 1, 1, A(), R1SP: 8));
                chapter.Add(new(p + "n01", sid, "Normal end", 200, 1, 1, A()));
                TipsList.Add(new("tips_00" + (c + 1), "When tired, take a short walk."));
                Stills.Add(new("still_" + cid + "_01", sid, p + "102", 2, A(cid)));
                Stills.Add(new("still_" + cid + "_02", sid, p + "h01", 0, A(cid)));
                Voices.Add(new("voice_" + cid + "_01", cid, p + "101"));
                Voices.Add(new("voice_" + cid + "_02", cid, p + "h01"));
                foreach (var (f, t, w) in new[] { (5, 11, "Good morning"), (11, 18, "Hello"), (18, 5, "Good night") })
                    HomeVoices.Add(new(cid, f, t, w + ", it's " + name + "."));
                SideStories.Add(new("intro_" + cid, name + " introduction", cid, true));
                SideStories.Add(new("shop_ss_" + cid, name + "'s day off", cid, false));
                P("shop_present_" + cid, name + "'s day off", "Side story", new("sidestory", 1, "side_shop_" + cid + ".png", "shop_ss_" + cid));
                ShopItems.Add(new("shop_00" + c, name + "'s day off", "trade_" + cid + ".png;trade_" + cid + "_story.png", A(cid), 10 * c, 1, "shop_present_" + cid));
                for (int k = 1; k <= 2; k++)
                {
                    string ss = "gacha_ss_" + cid + "_0" + k;
                    SideStories.Add(new(ss, name + " secret " + k, cid, false));
                    P("gacha_present_" + cid + "_0" + k, name + " secret " + k, "Gacha prize", new("sidestory", 1, "gacha_item_" + cid + "_0" + k + ".png", ss));
                }
            }
            ShopItems.Add(new("shop_004", "Gem fragment", "trade_fragment.png;trade_fragment_big.png", A("chara_01", "chara_02", "chara_03"), 5, 3, "free_reward_item001"));
            Gachas.Add(new("gacha_001", "gacha_001.png", A("chara_01", "chara_02"), 3, A("gacha_present_chara_01_01", "gacha_present_chara_01_02", "gacha_present_chara_02_01", "gacha_present_chara_02_02")));
            Gachas.Add(new("gacha_002", "gacha_002.png", A("chara_03"), 5, A("gacha_present_chara_03_01", "gacha_present_chara_03_02")));
            StoreItems = new() { new("sh_gem_normal_001", "gem_001", "store_gem_001.png", false, null, 1, null, null),
                new("sh_gem_normal_002", "gem_005", "store_gem_005.png", false, null, 2, null, null), new("sh_gem_normal_003", "gem_010", "store_gem_010.png", false, null, 3, null, null),
                new("sh_gem_sale_001", "gem_sale_001", "store_gem_sale.png", true, 1, 0, 72, Fmt(t0.AddDays(30))) };
            P("event_clear", "Event clear reward", "20 hearts", Heart(20));
            P("event_special", "Event special reward", "1 gem fragment", Frag(1));
            Story Prologue(string ev) => new(ev + "_prologue", "chara_00", ev + "_prologue.png", new() { new(ev + "_pro_01", ev + "_prologue", "Invitation", 1, 1, 0, A()) });
            Events = new() {
                new("event_001", "Summer festival", "event_001_main.png;event_001_sub.png", "event_001_banner.png", new[] { A("chara_01"), A("chara_02") }, 3 * 24 * 3600, 3,
                    t0.AddDays(-1), t0.AddDays(14), new() { Prologue("event_001") }, "event_clear", "event_special"),
                new("event_002", "Snow day", "event_002_main.png", "event_002_banner.png", new[] { A("chara_03") }, 3 * 24 * 3600, 3,
                    t0.AddDays(-60), t0.AddDays(-30), new() { Prologue("event_002") }, "event_clear", "event_special") };
            for (int c = 1; c <= 2; c++)   // the second route's Stalls needs mission points instead of story points (EventMission)
            {
                string sid = "event_001_story_chara_0" + c, p = "ev001_c0" + c + "_";
                Events[0].Stories.Add(new(sid, "chara_0" + c, "event_001_" + c + ".png", new() {
                    new(p + "01", sid, "Meeting up", 1, 1, 0, A(p + "02")), new(p + "02", sid, "Stalls", 1, 2, 0, A(p + "h", p + "n"), R1SP: c == 2 ? 0 : 100, R1MP: c == 2 ? 10 : 0),
                    new(p + "h", sid, "Fireworks", 100, 1, 0, A(), R1SP: 300), new(p + "n", sid, "Way home", 200, 1, 0, A(), R1MP: 100) }));
                foreach (var end in Events[0].Stories[^1].Scenarios.Where(x => x.Stage >= 100)) SideStories.Add(new(end.ID, end.Title, "chara_0" + c, false));   // replays, owned once read
            }
            Infos = new() { new(1, "update", "Service started", t0.AddDays(-2), t0.AddDays(60), "info_open.png"),
                new(2, "bug", "Display bug fixed", t0.AddDays(-1), t0.AddDays(30), null, Force: true), new(3, "update", "Old notice", t0.AddDays(-90), t0.AddDays(-60), null) };
            Banners = new() { new("gacha/gacha_001/chara_01,chara_02", "banner_gacha_001.png", t0.AddDays(-1), t0.AddDays(30)),
                new("trade/shop_001/chara_01", "banner_trade.png", t0.AddDays(-1), t0.AddDays(30)),
                new("event/event_001/chara_01,chara_02", "event_001_banner.png", t0.AddDays(-1), t0.AddDays(14)) };
            Questions = new() { new("mg_001", "Good before sleep?", A("Warm drink", "Hard workout", "Phone"), 1, "Warming up helps you sleep."),
                new("mg_002", "When nervous?", A("Hold breath", "Breathe slowly", "Talk fast"), 2, "Slow breathing eases tension."),
                new("mg_003", "To recover from fatigue?", A("Stay up", "Skip meals", "Sleep well"), 3, "Sleep is the best rest.") };
            CheckQuestions = new[] { "A", "B", "C", "D" }.ToDictionary(c => c, c => A("Question " + c + "1", "Question " + c + "2", "Question " + c + "3"));
            AppVersions = new() { ["android"] = "1.0.7;1.0.8", ["ios"] = "1.0.8" };
            Assets = new();
            var asm = typeof(GameState).Assembly;
            Bodies = asm.GetManifestResourceNames().Where(n => n.StartsWith("scenario/"))
                .ToDictionary(n => n.Substring(9), n => new System.IO.StreamReader(asm.GetManifestResourceStream(n)).ReadToEnd());
        }
    }
}
