// The older gamepad layer: Title, the galleries (CGmode, MovieRoom and Movie, MusicRoom,
// SceneReplayRoom), name entry (NameInput) and the settings (Config, and Config_Main laid over Main).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Config and Config_Main are built by the same Settings method, so the two scenes have
        /// identical trees; Movie holds only a bare Movie component.
        /// </summary>
        static void PadScenes()
        {
            Scene("Title", Title);
            Scene("CGmode", CGGallery);
            Scene("MovieRoom", MovieRoom);
            Scene("Movie", () => Add<Movie>(new GameObject("Movie")));
            Scene("MusicRoom", MusicRoom);
            Scene("SceneReplayRoom", SceneReplayRoom);
            Scene("NameInput", NameEntry);
            Scene("Config", Settings);
            Scene("Config_Main", Settings);
        }

        // A screen and its Hide twin: Hide fades out, then loads its next scene (or closes Config_Main).
        static (CommonUI show, CommonUI hide) Screens(GameObject parent, string next, bool backButton = true)
        {
            // The Show screen carries the next scene, and its Back button hands the Hide object to
            // ChangeUI.
            var show = Add<CommonUI>(Obj("Show", parent), ("nextscene", next));
            CommonUI hide = Hide(parent, next);
            if (backButton) Btn("BackButton", show.gameObject, "Back").onClick.AddPersistentListener(show, "ChangeUI", hide.gameObject);
            // Callers decide what to do with each half; MusicRoom, for one, keeps only show.
            return (show, hide);
        }

        static CommonUI Hide(GameObject parent, string next)
        {
            // Hide has a CanvasGroup, so AlphaMotion can fade it out in steps of 0.25, and
            // changescene is set true on its CommonUI.
            GameObject h = Obj("Hide", parent, false);
            h.AddComponent<CanvasGroup>();
            Add<AlphaMotion>(h, ("_canvasgroup", true), ("motiontype", AlphaMotion.MOTION_TYPE.FADE_OUT), ("addalpha", 0.25f));
            return Add<CommonUI>(h, ("nextscene", next), ("changescene", true));
        }

        // Pad focus moves up and down the list.
        static void Column(params Selectable[] items)
        {
            // Explicit mode turns off automatic neighbours. For items a, b and c: a goes down to
            // b, b goes up to a and down to c, and c goes up to b; the ends get null. A single
            // item gets null in both directions.
            for (int i = 0; i < items.Length; i++)
                items[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = i > 0 ? items[i - 1] : null, selectOnDown = i + 1 < items.Length ? items[i + 1] : null };
        }

        /// <summary>
        /// Spr makes a 1x1 texture carrying the given name and a sprite that covers its one pixel,
        /// with the pivot at zero; only the name tells the sprites apart.
        /// </summary>
        static Sprite Spr(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

        static void Title()
        {
            GameObject canvas = Canvas();
            GameObject top = Obj("Title1", canvas), extra = Obj("Title2", canvas, false);
            // ReturnSelectUI gets both title panels, Title1 and Title2, the names used as
            // returnUIName below.
            var returnSelect = Add<ReturnSelectUI>(canvas, ("returnUI", new[] { top, extra }));

            // The top menu: focus moves with Vertical, Circle loads the entry's scene.
            GameObject menu = Obj("Show", top);
            string[] entries = { "NewGame", "Gallery", "Music", "Config" };
            var on = new GameObject[entries.Length];
            var off = new GameObject[entries.Length];
            // Each entry gets a plain object and a "_Focus" twin whose label starts with "> ". The
            // AutoMove on the twin is given the plain object as _disableOnObject.
            for (int i = 0; i < entries.Length; i++)
            {
                off[i] = Obj(entries[i], menu);
                Label("Text", off[i], entries[i]);
                on[i] = Obj(entries[i] + "_Focus", menu, false);
                Label("Text", on[i], "> " + entries[i]);
                Add<AutoMove>(on[i], ("_disableOnObject", off[i]));
            }
            // The nextscene order follows entries: NewGame goes to NameInput, Gallery to CGmode,
            // Music to MusicRoom and Config to Config.
            Add<TitleCustomMoveButton>(menu, ("on", on), ("off", off), ("nextscene", new[] { "NameInput", "CGmode", "MusicRoom", "Config" }),
                ("returnUIName", "Title1"), ("returnShowType", "Show"));

            // EXTRA: the rooms; coming back refocuses the room's button. Its screen waits hidden
            // until the panel is opened or returned to.
            (CommonUI xshow, CommonUI xhide) = Screens(extra, "Title", false);
            // The EXTRA show screen is turned off right after creation and has no shared Back
            // button (false); its own back button is made further down.
            xshow.gameObject.SetActive(false);
            // The Extra button's three listeners turn on Title2, then its show screen, then turn
            // off Title1.
            Button toExtra = Btn("ExtraButton", menu, "Extra");
            toExtra.onClick.AddPersistentListener(extra, "SetActive", true);
            toExtra.onClick.AddPersistentListener(xshow.gameObject, "SetActive", true);
            toExtra.onClick.AddPersistentListener(top, "SetActive", false);
            var ex = Add<EXTRA>(xshow.gameObject);
            string[] rooms = { "MovieRoom", "SceneReplayRoom" };
            var buttons = new Button[rooms.Length];
            // Each room button stores its focus index and sets the return UI to Title2. It then
            // sets Hide's next scene to the room before ChangeUI starts the fade, so the fade
            // loads that room.
            for (int i = 0; i < rooms.Length; i++)
            {
                buttons[i] = Btn(rooms[i] + "Button", xshow.gameObject, rooms[i]);
                buttons[i].onClick.AddPersistentListener(ex, "SetReturnFocus", i);
                buttons[i].onClick.AddPersistentListener(returnSelect, "SetReturnUIName", "Title2");
                buttons[i].onClick.AddPersistentListener(xhide, "SetNextScene", rooms[i]);
                buttons[i].onClick.AddPersistentListener(xshow, "ChangeUI", xhide.gameObject);
            }
            Column(buttons);
            Set(ex, "returnFocusButtons", buttons);
            // Back undoes the Extra button by showing Title1 again and hiding Title2.
            Button back = Btn("BackButton", xshow.gameObject, "Back");
            back.onClick.AddPersistentListener(top, "SetActive", true);
            back.onClick.AddPersistentListener(extra, "SetActive", false);
        }

        static void CGGallery()
        {
            GameObject canvas = Canvas();
            (CommonUI show, CommonUI hide) = Screens(canvas, "Title");
            var cg = Add<CGmode>(canvas);
            // There are six pages of two entries each. "cg_02;cg_02b" is a single button whose
            // file string holds two names separated by a semicolon.
            string[][] files = { new[] { "cg_01", "cg_02;cg_02b" }, new[] { "cg_03", "cg_04" }, new[] { "cg_05", "cg_06" },
                new[] { "cg_07", "cg_08" }, new[] { "cg_09", "cg_10" }, new[] { "cg_11", "cg_all" } };
            var pages = new GameObject[files.Length];
            var groups = new GameObject[files.Length];
            var focus = new SetFocusButton[files.Length];
            for (int p = 0; p < files.Length; p++)
            {
                // Only page 1 is created with the true flag; the other five get false.
                pages[p] = Obj("Page" + (p + 1), show.gameObject, p == 0);
                groups[p] = Obj("Buttons", pages[p]);
                var buttons = new Button[files[p].Length];
                for (int i = 0; i < buttons.Length; i++)
                {
                    // Buttons are numbered p*2+i+1, so page 3's second button (p = 2, i = 1)
                    // becomes CG6.
                    buttons[i] = Btn("CG" + (p * 2 + i + 1), groups[p]);
                    Add<CGmode_AlreadyReadCheck>(buttons[i].gameObject, ("noImage", Spr("noimage")), ("filename", files[p][i]));
                    // SetButtonNo receives the index within the page, 0 or 1, not the CG number.
                    buttons[i].onClick.AddPersistentListener(cg, "SetButtonNo", i);
                    buttons[i].onClick.AddPersistentListener(cg, "CGShowStart", files[p][i]);
                }
                Column(buttons);
                focus[p] = Add<SetFocusButton>(groups[p], ("startfocus", buttons[0]));
                // The field names are built by interpolation, P1files to P6files. Only P1Scenario
                // gets a script entry; the other pages get two empty strings.
                Set(cg, $"P{p + 1}files", files[p]);
                Set(cg, $"P{p + 1}buttons", buttons);
                Set(cg, $"P{p + 1}Scenario", p == 0 ? new[] { "pad_still,*still01", "" } : new[] { "", "" });
            }
            // The counter receives all twelve file strings, flattened by SelectMany, and
            // "cg_02;cg_02b" stays a single string there.
            Add<CGmode_AlreadyReadNumCheck>(Label("Count", show.gameObject).gameObject, ("filenames", files.SelectMany(f => f).ToArray()));
            GameObject view = Obj("CGView", canvas, false);
            Image Picture(string name) => Obj(name, view).AddComponent<Image>();
            Image prev = Picture("CGPrev"), image = Picture("CG"), caption = Picture("Caption");
            // The caption image starts fully transparent.
            caption.color = new Color(1, 1, 1, 0);
            Set(cg, "CGView", view); Set(cg, "Setumei", caption); Set(cg, "cgimage", image); Set(cg, "cgimage_prev", prev);
            Set(cg, "Buttons", groups); Set(cg, "Pages", pages); Set(cg, "HidePages", new GameObject[0]);
            Set(cg, "commonui", show); Set(cg, "commonui_hide", hide); Set(cg, "SetFocusButtons", focus);
        }

        static void MovieRoom()
        {
            GameObject canvas = Canvas();
            (CommonUI show, CommonUI hide) = Screens(canvas, "Title");
            // The room's filenames carry .mp4, while the read-count check below uses the bare
            // names.
            Button[] buttons = { Btn("Movie01", show.gameObject, "Opening"), Btn("Movie02", show.gameObject, "Ending") };
            Column(buttons);
            var focus = Add<SetFocusButton>(show.gameObject, ("startfocus", buttons[0]));
            Add<MovieRoom>(canvas, ("commonui_Show", show), ("commonui_Hide", hide), ("setfocusbutton", focus), ("Buttons", buttons),
                ("noImage", Spr("noimage")), ("filename", new[] { "movie_op.mp4", "movie_ed.mp4" }));
            Add<MovieRoom_AlreadyReadNumCheck>(Label("Count", show.gameObject).gameObject, ("filenames", new[] { "movie_op", "movie_ed" }));
        }

        static void MusicRoom()
        {
            GameObject canvas = Canvas();
            // Only the show half is used; the Hide twin is still created inside Screens.
            CommonUI show = Screens(canvas, "Title").show;
            string[] bgm = { "bgm_01", "bgm_02", "bgm_03", "bgm_04" };
            // The titles come out as "Track 1" to "Track 4", one per BGM entry.
            string[] titles = bgm.Select((b, i) => "Track " + (i + 1)).ToArray();
            var room = Add<MusicRoom>(canvas, ("bgmlist", bgm), ("titlelist", titles), ("commonUI", show), ("PlayingTitle", Label("PlayingTitle", show.gameObject)));
            var pages = new GameObject[2];
            var marks = new GameObject[2];
            for (int p = 0; p < pages.Length; p++)
            {
                pages[p] = Obj("Page" + (p + 1), show.gameObject, p == 0);
                marks[p] = Obj("PageMark" + (p + 1), show.gameObject, p == 0);
                var tracks = new Button[2];
                for (int i = 0; i < tracks.Length; i++)
                {
                    // n = p*2+i, so page 2's second button gives n = 3, which is Track4 playing
                    // bgm_04. Two pages of two cover the four tracks exactly.
                    int n = p * 2 + i;
                    tracks[i] = Btn("Track" + (n + 1), pages[p]);
                    // The label shows the track title or "???", as MusicRoom_AlreadyReadCheck
                    // decides from the bgm file name.
                    Add<MusicRoom_AlreadyReadCheck>(Label("Text", tracks[i].gameObject).gameObject, ("showtext", titles[n]), ("hidetext", "???"), ("filename", bgm[n]));
                    tracks[i].onClick.AddPersistentListener(room, "SetBGMNo", n);
                    tracks[i].onClick.AddPersistentListener(room, "PlayBGM", bgm[n]);
                }
                Column(tracks);
                Add<SetFocusButton>(pages[p], ("startfocus", tracks[0]));
            }
            // The four modes give three arrays of the same length and order: icons, on sprites and
            // off sprites.
            string[] modes = { "Once", "Sequence", "Repeat", "Shuffle" };
            Set(room, "pageObjects", pages); Set(room, "pageButtonObjects", marks);
            Set(room, "playState", Obj("PlayState", show.gameObject).AddComponent<Image>());
            // The play-state sprites are ordered stop, play, pause.
            Set(room, "playStateIcon", new[] { Spr("stop"), Spr("play"), Spr("pause") });
            Set(room, "modeIcon", modes.Select(m => Obj("Mode" + m, show.gameObject).AddComponent<Image>()).ToArray());
            Set(room, "modeIcon_On", modes.Select(m => Spr(m + "_on")).ToArray());
            Set(room, "modeIcon_Off", modes.Select(m => Spr(m + "_off")).ToArray());
        }

        static void SceneReplayRoom()
        {
            GameObject canvas = Canvas();
            (CommonUI show, CommonUI hide) = Screens(canvas, "Title");
            GameObject chara = Obj("Chara1", show.gameObject);
            // The :00 format gives the names bt01 to bt18, and all 18 buttons are placed in one
            // Column.
            var buttons = new Button[18];
            var texts = new Text[18];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Btn($"bt{i + 1:00}", chara);
                texts[i] = Label("Text", buttons[i].gameObject);
            }
            Column(buttons);
            Add<SetFocusButton>(chara, ("startfocus", buttons[0]));
            Button left = Btn("PageL", show.gameObject, "<"), right = Btn("PageR", show.gameObject, ">");
            var room = Add<SceneReplayRoom>(canvas, ("buttons", buttons), ("buttonTexts", texts), ("charaPageObject", new[] { chara }),
                ("pageL", left.gameObject), ("pageR", right.gameObject), ("commonUI_show", show), ("commonUI_hide", hide),
                ("replaylistpath", new[] { "replay/replay_chara01" }));
            // The page arrows pass -1 and +1 to AddScenarioPage.
            left.onClick.AddPersistentListener(room, "AddScenarioPage", -1);
            right.onClick.AddPersistentListener(room, "AddScenarioPage", 1);
        }

        static void NameEntry()
        {
            GameObject root = Obj("NameInput", Canvas());
            root.AddComponent<CanvasGroup>();
            var fade = Add<AlphaMotion>(root, ("_canvasgroup", true), ("addalpha", 0.25f));
            GameObject grid = Obj("Grid", root);
            // The grid has 15 kana labels, and the name has 4 slots, each with its own underbar.
            Text[] kana = Enumerable.Range(0, 15).Select(i => Label("Kana" + i, grid)).ToArray();
            Text[] slots = Enumerable.Range(0, 4).Select(i => Label("Name" + i, root)).ToArray();
            GameObject[] bars = Enumerable.Range(0, 4).Select(i => Obj("Underbar" + i, root)).ToArray();
            // The cursor's x stops run from 0 to 400 in steps of 40 (11 stops) and its y stops
            // from 0 to -160 (5). Cursor2 uses steps of 30: x from 0 to 360 (13 stops) and y from
            // 0 to -90 (4).
            var cursor = Add<NameInputCursor>(Obj("Cursor", grid), ("moveposx", Enumerable.Range(0, 11).Select(i => i * 40).ToArray()),
                ("moveposy", Enumerable.Range(0, 5).Select(i => -i * 40).ToArray()));
            GameObject list = Obj("SelectName", root, false);
            list.AddComponent<CanvasGroup>();
            var cursor2 = Add<NameInputCursor2>(Obj("Cursor2", list), ("moveposx", Enumerable.Range(0, 13).Select(i => i * 30).ToArray()),
                ("moveposy", Enumerable.Range(0, 4).Select(i => -i * 30).ToArray()));
            Add<NameInput>(root, ("hiragana", kana), ("initname", "ゆう"), ("text", slots), ("underbar", bars), ("nameinputcursor", cursor),
                ("selectname", list), ("nameinputcursor2", cursor2), ("selectnametext", Label("SelectNameText", list)), ("nameinputalphamotion", fade));
        }

        // Two tabs (shoulders switch them); Cross asks before dropping changes, Circle asks to keep them.
        static void Settings()
        {
            GameObject canvas = Canvas("ConfigCanvas");
            // A single Hide, whose next scene is Title, is shared by both tabs and their Return
            // buttons.
            CommonUI hide = Hide(canvas, "Title");
            GameObject sound = Obj("Sound", canvas), system = Obj("System", canvas, false);
            MyButtonSliderEvent Row(GameObject tab, string name) => Add<MyButtonSliderEvent>(Btn(name, tab, name).gameObject);
            GameObject Value(MyButtonSliderEvent row) => Obj("Value", row.gameObject);
            foreach (GameObject tab in new[] { sound, system })
            {
                var ui = Add<CommonUI>(tab, ("nextscene", "Title"), ("cancelUI", new[] { hide.gameObject }));
                // With only two tabs, ChangeUI_L and ChangeUI_R both point to the other tab.
                Add<Config>(tab, ("commonUI", ui), ("ChangeUI_L", tab == sound ? system : sound), ("ChangeUI_R", tab == sound ? system : sound));
                Btn("ReturnButton", tab, "Return").onClick.AddPersistentListener(ui, "ChangeUI", hide.gameObject);
            }
            var rows = new System.Collections.Generic.List<Selectable>();
            // The labels are upper-cased (BGM, SE, VOICE), while the ConfigBar field set to true
            // keeps the lower-case name, for example ("bgm", true).
            foreach (string bar in new[] { "bgm", "se", "voice" })
            {
                MyButtonSliderEvent row = Row(sound, bar.ToUpper());
                Add<ConfigBar>(Value(row), ("mybutontslider", row), (bar, true));
                rows.Add(row.GetComponent<Button>());
            }
            MyButtonSliderEvent etc = Row(sound, "VoiceETC");
            Add<ConfigOnOff>(Value(etc), ("mybutontslider", etc), ("isVoice", true), ("VoiceGroup", "ETC"));
            rows.Add(etc.GetComponent<Button>());
            Column(rows.ToArray());
            Add<SetFocusButton>(sound, ("startfocus", rows[0]));

            // The list is reused but cleared first, so the System column never links back to the
            // Sound rows.
            rows.Clear();
            foreach (string bar in new[] { "messageSpeed", "autoSpeed", "skipSpeed" })
            {
                MyButtonSliderEvent row = Row(system, bar);
                Add<ConfigBar>(Value(row), ("mybutontslider", row), (bar, true));
                rows.Add(row.GetComponent<Button>());
            }
            foreach (string flag in new[] { "isSkipMode", "isFaceWindow" })
            {
                // Substring(2) drops the "is" prefix: "isSkipMode" becomes the row label
                // "SkipMode".
                MyButtonSliderEvent row = Row(system, flag.Substring(2));
                Add<ConfigOnOff>(Value(row), ("mybutontslider", row), (flag, true));
                rows.Add(row.GetComponent<Button>());
            }
            MyButtonSliderEvent voice = Row(system, "SystemVoice");
            GameObject face = Value(voice);
            // The SystemVoice value image is given four sprites, sysvoice0 to sysvoice3.
            Add<ConfigSystemVoice>(face, ("mybutontslider", voice), ("targetImage", face.AddComponent<Image>()),
                ("sprites", Enumerable.Range(0, 4).Select(i => Spr("sysvoice" + i)).ToArray()));
            rows.Add(voice.GetComponent<Button>());
            GameObject window = Obj("MessageWindow", system);
            Slider slider = window.AddComponent<Slider>();
            // The slider passes itself to Slider_MessageTransparent and is added last to rows, so
            // pad focus reaches it below the button rows.
            slider.onValueChanged.AddPersistentListener(Add<ConfigSlider>(window, ("messageTransparent", true)), "Slider_MessageTransparent", slider);
            rows.Add(slider);
            Column(rows.ToArray());
            Add<SetFocusButton>(system, ("startfocus", rows[0]));
        }
    }
}
