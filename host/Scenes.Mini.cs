// The mini game (MiniGame, MiniGameMain, MiniGameResult), the stress check (StressCheckTop,
// StressCheckMain, StressCheckResult) and the albums (ImageAlbum, ScenarioAlbum, VoiceAlbum).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// MiniScenes registers the mini game, stress check and album scenes. Each builder makes a
        /// canvas and a scene-change component with Change, then wires its buttons to one manager
        /// through persistent listeners.
        /// </summary>
        static void MiniScenes()
        {
            Scene("MiniGame", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                // There are three pop-ups: the gem store from GemStore, plus Replenish and Skip,
                // both created with the false flag.
                GameObject gems = GemStore(canvas, "POPUP_PurchaseGems"), replenish = Obj("POPUP_Replenish", canvas, false), skip = Obj("POPUP_Skip", canvas, false);
                // The skip-count bar has five tabs labelled 1 to 5, and its tabNo is -1 instead of
                // Tabs' default 0.
                TabManager counts = Tabs(skip, "Skip", new[] { "1", "2", "3", "4", "5" }, -1);
                Button decide = Btn("SkipDecideButton", skip, "Skip");
                // SkipTimesButtons reuses the tab bar's buttons. The Select takes each tab's root
                // and fetches its Button, so the manager and the tab bar share the same five
                // buttons.
                var manager = Add<MiniGameManager>(canvas, ("POPUP_PurchaseGems", gems), ("POPUP_Replenish", replenish), ("POPUP_Skip", skip),
                    ("NowMiniGameGaugeText", Label("NowGauge", canvas)), ("NeedMiniGameGaugeText", Label("NeedGauge", canvas)), ("changeSceneAsync", change),
                    ("SkipTimesButtons", counts.tabList.Select(t => t.root.GetComponent<Button>()).ToArray()), ("tabManager", counts), ("decideButton", decide));
                decide.onClick.AddPersistentListener(manager, "MiniGameSkip");
                Btn("StartButton", canvas, "Start").onClick.AddPersistentListener(manager, "MiniGameStart");
                Btn("SkipButton", canvas, "Skip").onClick.AddPersistentListener(manager, "POPUPShowMiniGameSkip");
                // ReplenishManager gets a reference back to MiniGameManager and is given its own
                // pop-up as parentObject.
                var refill = Add<ReplenishManager>(replenish, ("miniGameManager", manager), ("replenishText", Label("Text", replenish)), ("parentObject", replenish));
                Btn("ReplenishButton", replenish, "Use a gem").onClick.AddPersistentListener(refill, "ReplenishMiniGameGauge");
                // Both close buttons call SetActive(false) directly on their own pop-up, without
                // going through a manager.
                Btn("CloseButton", replenish, "Close").onClick.AddPersistentListener(replenish, "SetActive", false);
                Btn("CloseButton", skip, "Close").onClick.AddPersistentListener(skip, "SetActive", false);
            });

            Scene("MiniGameMain", () =>
            {
                GameObject canvas = Canvas();
                var main = Add<MiniGameMain>(canvas, ("question", Label("Question", canvas)), ("changeSceneAsync", Change(canvas)));
                // i runs from 1 to 3, so the fields come out as selection01 to selection03 and
                // Answer receives the choice's 1-based number.
                for (int i = 1; i <= 3; i++)
                {
                    Button b = Btn("Selection" + i, canvas);
                    Set(main, "selection0" + i, Label("Text", b.gameObject));
                    b.onClick.AddPersistentListener(main, "Answer", i);
                }
            });

            Scene("MiniGameResult", () =>
            {
                GameObject canvas = Canvas();
                GameObject tips = Obj("Tips", canvas), main = Obj("MainOnly", canvas), both = Obj("MainAndEvent", canvas);
                var change = Change(canvas);
                // The result screen has two layers, main only and main with event. Its texts and
                // buttons are built once per layer, and the event_ prefix marks the second set.
                var result = Add<MiniGameResult>(canvas, ("textSpaceObject", tips), ("tipsText", Label("TipsText", tips)), ("mainOnlyLayer", main), ("mainAndEventLayer", both),
                    ("POPUP_LL", Obj("POPUP_LL", canvas)), ("POPUP_S", Obj("POPUP_S", canvas, false)), ("changeSceneAsync", change),
                    ("showRewordedVideoScript", Add<ShowRewardedVideoScript>(Obj("ShowRewardedVideo", canvas))),
                    ("pointText", Label("Point", main)), ("staminaText", Label("Gauge", main)), ("adRewardButton", Btn("AdRewardButton", main, "x2")),
                    ("event_pointText", Label("Point", both)), ("event_eventPointText", Label("EventPoint", both)), ("event_staminaText", Label("Gauge", both)),
                    ("event_GoEventButton", Btn("GoEventButton", both, "Event")), ("event_AdRewardButton", Btn("AdRewardButton", both, "x2")));
                // Each (field, layer) pair yields one Play again button. It is made inside that
                // layer, wired to PlayMore, and stored under the field's name.
                foreach (var (field, layer) in new[] { ("playMoreButton", main), ("event_PlayMoreButton", both) })
                {
                    Button more = Btn("PlayMoreButton", layer, "Play again");
                    more.onClick.AddPersistentListener(result, "PlayMore");
                    Set(result, field, more);
                }
                // These buttons are read back from result's fields, which were filled by the Add
                // call above.
                result.adRewardButton.onClick.AddPersistentListener(result, "ShowAds");
                result.event_AdRewardButton.onClick.AddPersistentListener(result, "ShowAds");
                // The event button loads EventMain through the scene-change component instead of
                // through MiniGameResult.
                result.event_GoEventButton.onClick.AddPersistentListener(change, "LoadSceneAsync", "EventMain");
            });

            Scene("StressCheckTop", () =>
            {
                GameObject canvas = Canvas();
                // Inside the history pop-up, Scroll holds Content, and both texts are placed in
                // Content. Content carries the ContentSizeFitter and Scroll the ScrollRect.
                GameObject history = Obj("HistoryPOP", canvas, false), scroll = Obj("Scroll", history), content = Obj("Content", scroll);
                var manager = Add<StressCheckManager>(canvas, ("changeSceneAsync", Change(canvas)), ("historyPOP", history),
                    ("historyText", Label("HistoryText", content)), ("memoText", Label("MemoText", content)), ("inputField", Field("MemoField", history)),
                    ("scrollRect", scroll.AddComponent<ScrollRect>()), ("contentSizeFitter", content.AddComponent<ContentSizeFitter>()), ("startButton", Btn("StartButton", canvas, "Start")));
                // The category names double as button labels, and index i goes to SetCategory. The
                // array sizes, 4 and 3, match the two loops.
                string[] categories = { "A", "B", "C", "All" };
                Button[] buttons = new Button[4], tabs = new Button[3];
                GameObject[] marks = new GameObject[4], tabOn = new GameObject[3];
                Text[] dates = new Text[3];
                for (int i = 0; i < 4; i++)
                {
                    buttons[i] = Btn("Category" + categories[i], canvas, categories[i]);
                    marks[i] = Obj("Selected", buttons[i].gameObject, false);
                    buttons[i].onClick.AddPersistentListener(manager, "SetCategory", i);
                }
                // There are three history tabs, each with a hidden On marker and a Date label, and
                // each calls SetHistory with its index.
                for (int i = 0; i < 3; i++)
                {
                    tabs[i] = Btn("HistoryTab" + i, history);
                    tabOn[i] = Obj("On", tabs[i].gameObject, false);
                    dates[i] = Label("Date", tabs[i].gameObject);
                    tabs[i].onClick.AddPersistentListener(manager, "SetHistory", i);
                }
                // The arrays are set only after both loops have filled them.
                Set(manager, "categoryButtons", buttons); Set(manager, "buttonImages", marks);
                Set(manager, "TabBUttons", tabs); Set(manager, "TabOnImages", tabOn); Set(manager, "historyDateTexts", dates);
                manager.startButton.onClick.AddPersistentListener(manager, "CheckStart");
                Btn("HistoryButton", canvas, "History").onClick.AddPersistentListener(manager, "CheckHistory");
                // Both the end of editing and the Save button pass the input field itself: one to
                // SetMemoText, the other to SendMemoText.
                manager.inputField.onEndEdit.AddPersistentListener(manager, "SetMemoText", manager.inputField);
                Btn("SendMemoButton", history, "Save").onClick.AddPersistentListener(manager, "SendMemoText", manager.inputField);
                Btn("CloseButton", history, "Close").onClick.AddPersistentListener(history, "SetActive", false);
            });

            Scene("StressCheckMain", () =>
            {
                GameObject canvas = Canvas();
                // There are two separate GaugeMaskScript instances, one on the arrow and one on
                // the gauge.
                var check = Add<StressCheckMain>(canvas, ("changeSceneAsync", Change(canvas)),
                    ("gaugeMaskScript_arrow", Add<GaugeMaskScript>(Obj("Arrow", canvas))), ("gaugeMaskScript", Add<GaugeMaskScript>(Obj("Gauge", canvas))),
                    ("questionText", Label("Question", canvas)), ("back", Btn("BackButton", canvas, "Back")), ("next", Btn("NextButton", canvas, "Next")));
                Button[] answers = new Button[4];
                Text[] texts = new Text[4], selectedTexts = new Text[4];
                GameObject[] selected = new GameObject[4];
                // Each of the four answers has a plain text and a hidden Selected object holding
                // its own Text. The four arrays stay index-aligned with the Answer(i) listener.
                for (int i = 0; i < 4; i++)
                {
                    answers[i] = Btn("Answer" + i, canvas);
                    texts[i] = Label("Text", answers[i].gameObject);
                    selected[i] = Obj("Selected", answers[i].gameObject, false);
                    selectedTexts[i] = Label("Text", selected[i]);
                    answers[i].onClick.AddPersistentListener(check, "Answer", i);
                }
                Set(check, "answerButtons", answers); Set(check, "answerTexts", texts); Set(check, "answerTexts_Select", selectedTexts); Set(check, "selectImageObjects", selected);
                check.back.onClick.AddPersistentListener(check, "Back");
                check.next.onClick.AddPersistentListener(check, "Next");
            });

            Scene("StressCheckResult", () =>
            {
                GameObject canvas = Canvas();
                var result = Add<StressCheckResult>(canvas, ("resultText", Label("Result", canvas)), ("memoText", Label("Memo", canvas)));
                InputField memo = Field("MemoField", canvas);
                memo.onEndEdit.AddPersistentListener(result, "SetMemoText", memo);
                Btn("SendMemoButton", canvas, "Save").onClick.AddPersistentListener(result, "SendMemoText", memo);
                var change = Change(canvas);
                // Back loads StressCheckTop by name, not through a return scene.
                Btn("TopButton", canvas, "Back").onClick.AddPersistentListener(change, "LoadSceneAsync", "StressCheckTop");
            });

            Scene("ImageAlbum", () =>
            {
                GameObject canvas = Canvas();
                // The scene-change component is created even though nothing here keeps it.
                Change(canvas);
                GameObject view = Obj("CGView", canvas, false), scroll = Obj("ScrollView", canvas), content = Obj("Content", scroll);
                content.AddComponent<ContentSizeFitter>();
                // Line is a template row holding two thumbnails, handed to the album as
                // ContentLineObjectPrefab.
                GameObject line = Obj("Line", canvas, false);
                line.AddComponent<CanvasGroup>();
                for (int i = 0; i < 2; i++)
                {
                    Button thumbnail = Btn("Thumbnail" + i, line);
                    thumbnail.gameObject.AddComponent<SpriteAtlasManager>();
                    Label("text_noimage", thumbnail.gameObject, "No image");
                }
                // stillDataList starts as 20 new, empty StillDataList entries made through
                // Enumerable.Range(0, 20).
                var album = Add<CGmode_NBPT>(canvas, ("CGView", view), ("cgimage", Obj("CG", view).AddComponent<Image>()), ("cgimage_prev", Obj("CGPrev", view).AddComponent<Image>()),
                    ("Content", content), ("scrollRect", scroll.AddComponent<ScrollRect>()), ("ContentLineObjectPrefab", line),
                    ("stillDataList", Enumerable.Range(0, 20).Select(_ => new CGmode_NBPT.StillDataList()).ToArray()));
                // The tab bar's cgmode field is pointed at the album so that the tabs can reach
                // it.
                Tabs(canvas, "CharaTab", new[] { "Ren", "Minato", "Yu" }).cgmode = album;
            });

            Scene("ScenarioAlbum", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                // The tabs work on two levels. The category tabs switch the four pages through
                // bgList, in label order, and TAB2 sits on the Event page, where its bgList is
                // filled in the loop below.
                TabManager category = Tabs(canvas, "CategoryTab", new[] { "Story", "Intro", "Event", "Extra" });
                GameObject[] pages = { Obj("Story", canvas), Obj("Intro", canvas), Obj("Event", canvas), Obj("Extra", canvas) };
                category.bgList = pages.ToList();
                TabManager chara = Tabs(pages[2], "CharaTab", new[] { "Ren", "Minato", "Yu" });   // TAB2: the event's character
                var manager = Add<ScenarioAlbunManager>(canvas, ("TAB1", category), ("TAB2", chara), ("changeSceneAsync", change));
                Btn("BackButton", canvas, "Back").onClick.AddPersistentListener(change, "LoadReturnSceneAsync");
                // Story makes one button per ID, using the ID itself as the label. The
                // ScenarioAlbumButton on it holds the ID and a New icon, and a click passes that
                // component to ReadSideStory.
                void Story(GameObject list, string sideStoryID)
                {
                    Button b = Btn(sideStoryID, list, sideStoryID);
                    var button = Add<ScenarioAlbumButton>(b.gameObject, ("sideStoryID", sideStoryID), ("newIcon", Obj("New", b.gameObject)));
                    b.onClick.AddPersistentListener(manager, "ReadSideStory", button);
                }
                Story(pages[0], "main_digest_01");
                // For c = 1 this builds intro_chara_01 on Intro, a Chara1 list on Event holding
                // ev001_c01_h and ev001_c01_n, and on Extra shop_ss_chara_01, gacha_ss_chara_01_01
                // and gacha_ss_chara_01_02. For c = 3 the c < 3 test leaves Chara3 empty.
                for (int c = 1; c <= 3; c++)
                {
                    string id = "chara_0" + c;
                    Story(pages[1], "intro_" + id);
                    GameObject list = Obj("Chara" + c, pages[2]);
                    // The lists are appended in the order of c, the same order as the Ren, Minato
                    // and Yu tab labels.
                    chara.bgList.Add(list);
                    if (c < 3) foreach (string s in new[] { "ev001_c0" + c + "_h", "ev001_c0" + c + "_n" }) Story(list, s);   // the event's ends, once read
                    foreach (string s in new[] { "shop_ss_" + id, "gacha_ss_" + id + "_01", "gacha_ss_" + id + "_02" }) Story(pages[3], s);
                }
            });

            Scene("VoiceAlbum", () =>
            {
                GameObject canvas = Canvas();
                Change(canvas);
                // Templates is created with the false flag and only holds the frame templates
                // built below.
                GameObject scroll = Obj("ScrollView", canvas), content = Obj("Content", scroll), templates = Obj("Templates", canvas, false);
                content.AddComponent<ContentSizeFitter>();
                // Frame builds one template under Templates: a frame with a Button, and a Text and
                // an Icon on that button. It is called once for owned voices and once for locked
                // ones.
                GameObject Frame(string name)
                {
                    GameObject frame = Obj(name, templates);
                    Button b = Btn("Button", frame);
                    Label("Text", b.gameObject);
                    Obj("Icon", b.gameObject);
                    return frame;
                }
                Add<VoiceAlbum>(canvas, ("TAB1", Tabs(canvas, "CharaTab", new[] { "Ren", "Minato", "Yu" })), ("scrollRect", scroll.AddComponent<ScrollRect>()), ("content", content),
                    ("voice_frame_prefab", Frame("VoiceFrame")), ("voice_frame_unhave_prefab", Frame("LockedVoiceFrame")), ("commingSoonText", Label("ComingSoon", canvas)));
            });
        }

        /// <summary>A tab bar: a button per tab (named prefix + index) with its ON, OFF and Icon objects.</summary>
        static TabManager Tabs(GameObject parent, string prefix, string[] labels, int tabNo = 0)
        {
            // The container is named prefix plus "s", so "CharaTab" gives "CharaTabs". Its
            // TabManager gets tabNo, which is 0 unless the caller passes another value, such as
            // the -1 used by the skip pop-up.
            var tabs = Add<TabManager>(Obj(prefix + "s", parent), ("tabNo", tabNo));
            for (int i = 0; i < labels.Length; i++)
            {
                // With prefix "CharaTab" and labels Ren, Minato and Yu, this makes buttons
                // CharaTab0 to CharaTab2. Each button calls ChangeTab with its index, and its Icon
                // is created with the false flag.
                Button b = Btn(prefix + i, tabs.gameObject, labels[i]);
                tabs.tabList.Add(new TabManager.Tab { root = b.gameObject, ON = Obj("ON", b.gameObject), OFF = Obj("OFF", b.gameObject), Icon = Obj("Icon", b.gameObject, false) });
                b.onClick.AddPersistentListener(tabs, "ChangeTab", i);
            }
            return tabs;
        }
    }
}
