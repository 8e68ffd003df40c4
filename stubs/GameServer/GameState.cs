// Stand-in for the game's API server (the real one cannot be had): the in-memory player records
// and the small seeded catalogue its answers are computed from. Plain data, no logic beyond seeding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed record Chara(string ID, string FirstName, string LastName, string StoryID);
    public sealed record Scenario(string ID, string StoryID, string Title, int Stage, int Story, int Ticket,
        int GetPoint, int R1SP, int R2SP, int R1MP, string[] Next, string[] Choices, int[] ChoicePoints,
        bool HasRoute2, string TipsID);
    public sealed record Story(string ID, string CharacterID, string Title, string Image, List<Scenario> Scenarios)
    { public string First => Scenarios[0].ID; }
    public sealed record SideStory(string ID, string Title, string CharacterID, string Image, bool Free);
    /// <summary>Kind: "coin" (gems), "point" (hearts), "fragment" (coin fragments), "sidestory".</summary>
    public sealed record Item(string Kind, int Amount, string Image, string SideStoryID = null);
    public sealed record PresentTemplate(string ID, string Title, string Description, string Image, Item[] Items,
        bool ClientAdd = false, bool Once = false, bool Paid = false);
    public sealed record Gacha(string ID, string Title, string Image, string[] Charas, int Cost, string[] Presents);
    public sealed record ShopItem(string ID, string Name, string Description, string Image, string[] Charas,
        int Price, int? Limit, string Present);
    public sealed record StoreItem(string ID, string Present, string Image, bool Sale, int? Limit, int? Order,
        int? EndHour, string CloseAt);
    public sealed record GameEvent(string ID, string Title, string Images, string Banner, string[][] Charas,
        int LimitTime, int NeedCoin, DateTime Start, DateTime End, string Prologue, List<Story> Stories,
        string ClearPresent, string SpecialPresent);
    public sealed record Info(int ID, string Category, string Title, string Data, DateTime Open, DateTime Close,
        int ForceView, string Banner, string Scene);
    public sealed record Banner(string ID, string Scene, string Image, DateTime Open, DateTime Close);
    public sealed record HomeVoice(string CharaID, int FromHour, int ToHour, string Comment, string Image, string File);
    public sealed record Question(string ID, string Text, string[] Selections, int Answer, string Tips);
    public sealed record CheckQuestion(string Category, string Text, string Item, string ItemDescription, string[] Selections);
    public sealed record Still(string ID, string Title, string StoryID, string ScenarioID, int Route, string Image, string[] Charas);
    public sealed record Voice(string ID, string CharaID, string Description, string File, string ScenarioID, string Condition);
    public sealed record Tip(string ID, string Title, string Content);
    public sealed record Asset(string AssetID, string FileURL, DateTime UpdatedAt);

    public sealed class StoryProgress
    {
        public string StoryID, CurrentScenarioID;
        public int StoryPoint, MissionPoint;
        public List<string> Next = new List<string>();
    }

    public sealed class Present
    {
        public int ID; public string TemplateID; public int Status = 1; // 1 unreceived, 0 received
        public DateTime Date; public DateTime? Received;
    }

    public sealed class CheckRecord
    {
        public int ID; public DateTime Date; public string Category, Memo = string.Empty;
        public Dictionary<string, string> Comments = new Dictionary<string, string>();
    }

    public sealed class EventProgress
    {
        public string EventID; public DateTime JoinedAt; public bool Ended;
        public Dictionary<string, StoryProgress> Stories = new Dictionary<string, StoryProgress>();
        public HashSet<string> Read = new HashSet<string>(), EndsCleared = new HashSet<string>();
    }

    /// <summary>One player record. Tests may change any field directly ("a test's own call").</summary>
    public sealed class Player
    {
        public int UserID; public string Token, DeviceID, Platform, Lang, TransferCode, Password;
        public string FirstName = string.Empty, LastName = string.Empty, Birthday;
        public int Coin, Point, CoinFragments, LoginDay, TransferFails;
        public DateTime CreatedAt; public DateTime? LastLoginBonusAt, LastTransferAt, TransferLockUntil;
        public Dictionary<string, StoryProgress> Stories = new Dictionary<string, StoryProgress>();
        public HashSet<string> Read = new HashSet<string>(), SideOwned = new HashSet<string>(), SideRead = new HashSet<string>(),
            GachaOwned = new HashSet<string>(), VoicesListened = new HashSet<string>(), Tips = new HashSet<string>(),
            AddedOnce = new HashSet<string>(), EventsPlayed = new HashSet<string>();
        public Dictionary<string, int> ShopBought = new Dictionary<string, int>(), StoreBought = new Dictionary<string, int>();
        public List<Present> Presents = new List<Present>();
        public List<CheckRecord> Checks = new List<CheckRecord>();
        public string PendingCheck, LastMinigameID; public int LastMinigameReward;
        public EventProgress Event;
    }

    /// <summary>The seeded catalogue and the players. Reset() seeds it again and forgets every player.</summary>
    public sealed class GameState
    {
        public const int FragmentsPerCoin = 5, StoryGaugeMax = 5;
        public readonly object Sync = new object();
        public Func<DateTime> UtcNow = () => DateTime.UtcNow;
        public DateTime Now => UtcNow();
        public Random Random;
        public int Seed;
        public List<Player> Players = new List<Player>();
        /// <summary>The most recently registered (or transferred-to) player.</summary>
        public Player Player;
        /// <summary>Store products a test has declared paid; present/add of a paid product consumes one.</summary>
        public List<string> PaidPurchases = new List<string>();
        public List<Chara> Characters; public List<Story> Stories; public List<SideStory> SideStories;
        public Dictionary<string, PresentTemplate> PresentTemplates; public List<Gacha> Gachas; public List<ShopItem> ShopItems;
        public List<StoreItem> StoreItems; public List<GameEvent> Events; public List<Info> Infos; public List<Banner> Banners;
        public List<HomeVoice> HomeVoices; public List<Question> Questions; public List<CheckQuestion> CheckQuestions;
        public List<Still> Stills; public List<Voice> Voices; public List<Tip> TipsList; public List<Asset> Assets;
        public string[] LoginBonus, LoginLoop; public Dictionary<string, string> AppVersions;

        public GameState(int seed = 1) { Seed = seed; Reset(); }

        public void AllowPurchase(string storeItemID) { lock (Sync) PaidPurchases.Add(storeItemID); }
        public Player FindByToken(string token) => string.IsNullOrEmpty(token) ? null : Players.FirstOrDefault(p => p.Token == token);
        public Scenario FindScenario(string id) => Stories.Concat(Events.SelectMany(e => e.Stories))
            .SelectMany(s => s.Scenarios).FirstOrDefault(s => s.ID == id);

        public void Reset()
        {
            lock (Sync)
            {
                Random = new Random(Seed);
                Players.Clear(); Player = null; PaidPurchases.Clear();
                var t0 = Now.Date;
                Characters = new List<Chara> {
                    new Chara("chara_00", "共通", "", "main_story_common"), new Chara("chara_01", "蓮", "一ノ瀬", "main_story_chara_1"),
                    new Chara("chara_02", "湊", "二階堂", "main_story_chara_2"), new Chara("chara_03", "悠", "三枝", "main_story_chara_3") };
                Stories = new List<Story> {
                    new Story("prologue_story_1", "chara_00", "プロローグ", "story_prologue.png", new List<Scenario> {
                        Sc("prologue_001", "prologue_story_1", "はじまり", 1, 1, 0, new[] { "prologue_002" }),
                        Sc("prologue_002", "prologue_story_1", "出会い", 1, 2, 0, new string[0]) }),
                    new Story("main_story_common", "chara_00", "共通ストーリー", "story_common.png", new List<Scenario> {
                        Sc("common_001", "main_story_common", "新しい職場", 1, 1, 0, new[] { "common_002" }),
                        Sc("common_002", "main_story_common", "最初の相談", 1, 2, 0, new string[0]) with { TipsID = "tips_001" } }) };
                TipsList = new List<Tip> { new Tip("tips_001", "深呼吸", "ゆっくり息を吐くと気持ちが落ち着きます。") };
                Stills = new List<Still>(); Voices = new List<Voice>(); SideStories = new List<SideStory> {
                    new SideStory("main_digest_01", "これまでのあらすじ", "chara_00", "side_digest.png", true) };
                PresentTemplates = new Dictionary<string, PresentTemplate>();
                void P(PresentTemplate t) => PresentTemplates[t.ID] = t;
                P(new PresentTemplate("pre_registration_benefits001", "事前登録特典", "ハート10個", "item_heart.png", new[] { new Item("point", 10, "item_heart.png") }, true, true));
                P(new PresentTemplate("pre_registration_benefits002", "事前登録特典", "ハート5個", "item_heart.png", new[] { new Item("point", 5, "item_heart.png") }, true, true));
                P(new PresentTemplate("free_reward_item001", "動画視聴報酬", "ダイヤのかけら1個", "item_fragment.png", new[] { new Item("fragment", 1, "item_fragment.png") }, true));
                P(new PresentTemplate("login_reward_item001", "ログインボーナス追加報酬", "ハート1個", "item_heart.png", new[] { new Item("point", 1, "item_heart.png") }, true));
                foreach (var (id, n) in new[] { ("gem_001", 1), ("gem_005", 5), ("gem_010", 10), ("gem_sale_001", 12) })
                    P(new PresentTemplate(id, "ダイヤ" + n + "個", "ダイヤ" + n + "個", "item_gem.png", new[] { new Item("coin", n, "item_gem.png") }, true, false, true));
                LoginBonus = new string[7]; LoginLoop = new string[3];
                for (int d = 1; d <= 7; d++)
                {
                    var it = d == 7 ? new Item("fragment", 1, "item_fragment.png") : new Item("point", d, "item_heart.png");
                    P(new PresentTemplate(LoginBonus[d - 1] = "loginbonus_day" + d, "ログインボーナス" + d + "日目",
                        d == 7 ? "ダイヤのかけら1個" : "ハート" + d + "個", it.Image, new[] { it }));
                }
                for (int d = 1; d <= 3; d++)
                    P(new PresentTemplate(LoginLoop[d - 1] = "loginbonus_loop" + d, "ログインボーナス", "ハート" + d + "個", "item_heart.png", new[] { new Item("point", d, "item_heart.png") }));
                HomeVoices = new List<HomeVoice>(); Gachas = new List<Gacha>(); ShopItems = new List<ShopItem>();
                for (int c = 1; c <= 3; c++)
                {
                    string cid = "chara_0" + c, sid = "main_story_chara_" + c, p = "c" + c + "_";
                    Stories.Add(new Story(sid, cid, Characters[c].LastName + Characters[c].FirstName + "ルート", "story_" + cid + ".png", new List<Scenario> {
                        Sc(p + "101", sid, "第1話", 1, 1, 1, new[] { p + "102" }),
                        Sc(p + "102", sid, "第2話", 1, 2, 1, new[] { p + "103" }) with { R2SP = 5, HasRoute2 = true, TipsID = "tips_00" + (c + 1),
                            Choices = new[] { "話を聞く", "励ます", "黙っている" }, ChoicePoints = new[] { 3, 1, 0 } },
                        Sc(p + "103", sid, "第3話", 1, 3, 1, new[] { p + "h01", p + "n01" }) with { R1MP = 10 },
                        Sc(p + "h01", sid, "ハッピーエンド", 100, 1, 1, new string[0]) with { R1SP = 8 },
                        Sc(p + "n01", sid, "ノーマルエンド", 200, 1, 1, new string[0]) }));
                    TipsList.Add(new Tip("tips_00" + (c + 1), "ひと休み", "疲れたときは少し歩いてみましょう。"));
                    Stills.Add(new Still("still_" + cid + "_01", "ふたりの時間", sid, p + "102", 2, "still_" + cid + "_01.png", new[] { cid }));
                    Stills.Add(new Still("still_" + cid + "_02", "エンディング", sid, p + "h01", 0, "still_" + cid + "_02.png", new[] { "chara_00", cid }));
                    Voices.Add(new Voice("voice_" + cid + "_01", cid, "はじめまして", "voice_" + cid + "_01.ogg", p + "101", "第1話を読むと解放"));
                    Voices.Add(new Voice("voice_" + cid + "_02", cid, "ありがとう", "voice_" + cid + "_02.ogg", p + "h01", "ハッピーエンドを読むと解放"));
                    foreach (var (f, t, w) in new[] { (5, 11, "おはよう"), (11, 18, "こんにちは"), (18, 5, "おやすみ") })
                        HomeVoices.Add(new HomeVoice(cid, f, t, w + "、" + Characters[c].FirstName + "です。", "home_" + cid + ".png", "home_" + cid + "_" + f + ".ogg"));
                    SideStories.Add(new SideStory("intro_" + cid, Characters[c].FirstName + "の紹介", cid, "side_intro_" + cid + ".png", true));
                    SideStories.Add(new SideStory("shop_ss_" + cid, Characters[c].FirstName + "の休日", cid, "side_shop_" + cid + ".png", false));
                    P(new PresentTemplate("shop_present_" + cid, Characters[c].FirstName + "の休日", "サイドストーリー", "side_shop_" + cid + ".png",
                        new[] { new Item("sidestory", 1, "side_shop_" + cid + ".png", "shop_ss_" + cid) }));
                    ShopItems.Add(new ShopItem("shop_00" + c, Characters[c].FirstName + "の休日", "サイドストーリーと交換", "trade_" + cid + ".png;trade_" + cid + "_story.png",
                        new[] { cid }, 10 * c, 1, "shop_present_" + cid));
                    for (int k = 1; k <= 2; k++)
                    {
                        string ss = "gacha_ss_" + cid + "_0" + k;
                        SideStories.Add(new SideStory(ss, Characters[c].FirstName + "の秘密" + k, cid, "side_" + ss + ".png", false));
                        P(new PresentTemplate("gacha_present_" + cid + "_0" + k, Characters[c].FirstName + "の秘密" + k, "ガチャ景品", "gacha_item_" + cid + "_0" + k + ".png",
                            new[] { new Item("sidestory", 1, "gacha_item_" + cid + "_0" + k + ".png", ss) }));
                    }
                }
                ShopItems.Add(new ShopItem("shop_004", "ダイヤのかけら", "ハートとかけらを交換", "trade_fragment.png;trade_fragment_big.png",
                    new[] { "chara_01", "chara_02", "chara_03" }, 5, 3, "free_reward_item001"));
                Gachas.Add(new Gacha("gacha_001", "蓮と湊のガチャ", "gacha_001.png", new[] { "chara_01", "chara_02" }, 3,
                    new[] { "gacha_present_chara_01_01", "gacha_present_chara_01_02", "gacha_present_chara_02_01", "gacha_present_chara_02_02" }));
                Gachas.Add(new Gacha("gacha_002", "悠のガチャ", "gacha_002.png", new[] { "chara_03" }, 5,
                    new[] { "gacha_present_chara_03_01", "gacha_present_chara_03_02" }));
                StoreItems = new List<StoreItem> {
                    new StoreItem("sh_gem_normal_001", "gem_001", "store_gem_001.png", false, null, 1, null, null),
                    new StoreItem("sh_gem_normal_002", "gem_005", "store_gem_005.png", false, null, 2, null, null),
                    new StoreItem("sh_gem_normal_003", "gem_010", "store_gem_010.png", false, null, 3, null, null),
                    new StoreItem("sh_gem_sale_001", "gem_sale_001", "store_gem_sale.png", true, 1, 0, 72, Fmt(t0.AddDays(30))) };
                P(new PresentTemplate("event_001_clear", "イベントクリア報酬", "ハート20個", "item_heart.png", new[] { new Item("point", 20, "item_heart.png") }));
                P(new PresentTemplate("event_001_special", "イベント特別報酬", "ダイヤのかけら1個", "item_fragment.png", new[] { new Item("fragment", 1, "item_fragment.png") }));
                Events = new List<GameEvent> {
                    new GameEvent("event_001", "夏祭りイベント", "event_001_main.png;event_001_sub.png", "event_001_banner.png",
                        new[] { new[] { "chara_01" }, new[] { "chara_02" } }, 3 * 24 * 3600, 3, t0.AddDays(-1), t0.AddDays(14), "ev001_pro_01",
                        new List<Story> { new Story("event_001_prologue", "chara_00", "プロローグ", "event_001_prologue.png", new List<Scenario> {
                            Sc("ev001_pro_01", "event_001_prologue", "夏祭りの誘い", 1, 1, 0, new string[0]) }) }, "event_001_clear", "event_001_special"),
                    new GameEvent("event_002", "春のイベント", "event_002_main.png", "event_002_banner.png", new[] { new[] { "chara_03" } },
                        3 * 24 * 3600, 3, t0.AddDays(-60), t0.AddDays(-30), "ev002_pro_01", new List<Story> {
                        new Story("event_002_prologue", "chara_00", "プロローグ", "event_002_prologue.png", new List<Scenario> {
                            Sc("ev002_pro_01", "event_002_prologue", "春", 1, 1, 0, new string[0]) }) }, "event_001_clear", "event_001_special") };
                for (int c = 1; c <= 2; c++)
                {
                    string sid = "event_001_story_chara_0" + c, p = "ev001_c0" + c + "_";
                    Events[0].Stories.Add(new Story(sid, "chara_0" + c, Characters[c].FirstName + "と夏祭り", "event_001_" + c + ".png", new List<Scenario> {
                        Sc(p + "01", sid, "待ち合わせ", 1, 1, 0, new[] { p + "02" }),
                        Sc(p + "02", sid, "屋台", 1, 2, 0, new[] { p + "h", p + "n" }) with { R1SP = 100 },
                        Sc(p + "h", sid, "花火", 100, 1, 0, new string[0]) with { R1SP = 300 },
                        Sc(p + "n", sid, "帰り道", 200, 1, 0, new string[0]) with { R1MP = 100 } }));
                }
                Infos = new List<Info> {
                    new Info(1, "update", "サービス開始のお知らせ", "本日よりサービスを開始しました。", t0.AddDays(-2), t0.AddDays(60), 0, "info_open.png", "MyPage"),
                    new Info(2, "bug", "不具合のお詫び", "一部の画面で表示が崩れる不具合がありました。", t0.AddDays(-1), t0.AddDays(30), 0, null, ""),
                    new Info(3, "update", "終了したお知らせ", "表示されません。", t0.AddDays(-90), t0.AddDays(-60), 0, null, "") };
                Banners = new List<Banner> {
                    new Banner("banner_001", "gacha/gacha_001/chara_01,chara_02", "banner_gacha_001.png", t0.AddDays(-1), t0.AddDays(30)),
                    new Banner("banner_002", "trade/shop_001/chara_01", "banner_trade.png", t0.AddDays(-1), t0.AddDays(30)),
                    new Banner("banner_003", "event/event_001/chara_01,chara_02", "event_001_banner.png", t0.AddDays(-1), t0.AddDays(14)) };
                Questions = new List<Question> {
                    new Question("mg_001", "眠れない夜に良いのは？", new[] { "温かい飲み物", "激しい運動", "スマホを見る" }, 1, "寝る前は体を温めると眠りやすくなります。"),
                    new Question("mg_002", "緊張したときは？", new[] { "息を止める", "ゆっくり深呼吸", "早口で話す" }, 2, "深呼吸は緊張をほぐします。"),
                    new Question("mg_003", "疲れを取るには？", new[] { "夜更かし", "食事を抜く", "十分な睡眠" }, 3, "睡眠は一番の休息です。") };
                CheckQuestions = new List<CheckQuestion>();
                foreach (var cat in new[] { "A", "B", "C", "D" })
                    for (int q = 1; q <= 3; q++)
                        CheckQuestions.Add(new CheckQuestion(cat, "質問" + cat + q, "最近1か月の状態について", q == 1 ? "あてはまるものを選んでください" : null,
                            new[] { "そうだ", "まあそうだ", "ややちがう", "ちがう" }));
                AppVersions = new Dictionary<string, string> { ["android"] = "1.0.7;1.0.8", ["ios"] = "1.0.8" };
                Assets = new List<Asset>();
            }
        }

        static Scenario Sc(string id, string story, string title, int stage, int no, int ticket, string[] next) =>
            new Scenario(id, story, title, stage, no, ticket, 1, 0, 0, 0, next, null, null, false, null);

        public static string Fmt(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
}
