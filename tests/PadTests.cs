/*
 * Tests the gamepad-driven title, galleries, name entry, system menu and config by pressing named
 * inputs and reading the focused object from the EventSystem. Unlike the menu tests, each one
 * starts the game and opens its scene directly with Open. Tests preload ADVManager's static
 * AlreadyRead tables before opening a gallery, so what is unlocked comes from those tables.
 * Several checks read static fields on ADVManager, AudioManager and Config, so they test what the
 * story player and menus leave behind, not only what is on screen. Waits give fades and scene
 * loads time to finish before the next press.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The older gamepad layer: title, galleries, name entry, system menu and config.</summary>
    public class PadTests : HostTest
    {
        /// <summary>
        /// Presses go through in order; a key is either a button name or an axis with a value, as
        /// in "Vertical=-1".
        /// </summary>
        void Pad(params string[] keys) { foreach (string k in keys) host.Press(k); }
        /// <summary>
        /// Null when nothing is focused.
        /// </summary>
        string Selected => EventSystem.current.currentSelectedGameObject?.name;
        string TextOf(string name) => host.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// A button's caption is its child object named Text.
        /// </summary>
        string Caption(string button) => host.Find(button).transform.Find("Text").GetComponent<Text>().text;
        /// <summary>
        /// GetFloat's returned bool is not checked, so a missing mixer parameter is not reported
        /// here.
        /// </summary>
        static float Mixer(string name) { AudioManager.Mixer.GetFloat(name, out float v); return v; }

        // The game started on the device, then the layer's scene opened.
        void Open(string scene)
        {
            host.Start();
            host.Open(scene);
        }

        [Fact]
        public void TitleMovesTheFocusLoadsTheChosenSceneAndComesBackToItsPanel()
        {
            Open("Title");
            // The wait lets the title settle before the first focus check; New Game is focused
            // first.
            host.Wait(0.5f);
            Assert.NotNull(host.Find("Title1/Show/NewGame_Focus"));
            // One step down from New Game is the gallery.
            Pad("Vertical=-1", "Circle");
            Assert.Equal("CGmode", host.SceneName);
            host.Tap("BackButton");
            host.Wait(0.5f);
            Assert.Equal("Title", host.SceneName);
            // Coming back puts the focus on the entry that was used, not on New Game.
            Assert.NotNull(host.Find("Title1/Show/Gallery_Focus"));
            Assert.Null(host.Find("Title1/Show/NewGame_Focus"));

            // Up from the top wraps to the last entry.
            Pad("Vertical=1");
            host.Wait(0.5f);
            // The first Up went from the gallery to New Game at the top; this second one wraps to
            // Config, the last entry.
            Pad("Vertical=1", "Circle");
            Assert.Equal("Config", host.SceneName);
        }

        [Fact]
        public void ARoomLeftFromExtraComesBackToThePanelsShowAndItsButton()
        {
            Open("Title");
            host.Tap("ExtraButton");
            host.Tap("SceneReplayRoomButton");
            host.Wait(0.5f);
            Assert.Equal("SceneReplayRoom", host.SceneName);
            // The room's button named only the panel: the shown child is the default, "Show".
            host.Tap("BackButton");
            // The title comes back on the Extra panel, Title2, instead of the first panel.
            Assert.NotNull(host.Find("Title2/Show"));
            Assert.Null(host.Find("Title1"));
            // Focus returns to the button that opened the room.
            Assert.Equal("SceneReplayRoomButton", Selected);
        }

        [Fact]
        public void CGGalleryShowsUnlockedCGsTurnsPagesAndReplaysIntoMain()
        {
            // The gallery reads the static table on opening, so it is filled first; one read CG
            // gives the count of 1.
            ADVManager.AlreadyRead_CG["cg_01"] = 1;
            Open("CGmode");
            host.Wait(1);
            Assert.Equal("1", TextOf("Count"));
            // Locked slots show the noimage sprite.
            Assert.Equal("noimage", host.Find("CG2").GetComponent<Image>().sprite.name);
            Pad("Right Shoulder");
            Assert.NotNull(host.Find("Page2"));
            Pad("Left Shoulder", "Left Shoulder");
            // Pages wrap: from Page2, Left goes to 1, then to 6, the last one.
            Assert.NotNull(host.Find("Page6"));
            Pad("Right Shoulder");
            // Right from the last page wraps to the first, with the focus on its first CG.
            Assert.Equal("CG1", Selected);

            Pad("Circle");
            host.Wait(1.5f);
            Assert.Equal("cg_01", host.Find("CGView/CG").GetComponent<Image>().sprite.name);
            Assert.Equal(1f, host.Find("Caption").GetComponent<Image>().color.a);
            Pad("Square");
            // Square hides the caption by taking its alpha from 1 to 0.
            Assert.Equal(0f, host.Find("Caption").GetComponent<Image>().color.a);
            Pad("Cross");
            host.Wait(1.5f);
            Assert.Null(host.Find("CGView"));

            Pad("Circle");
            host.Wait(1.5f);
            Pad("Triangle");
            host.Tap("YesButton");
            host.Wait(0.5f);
            Assert.Equal("Main", host.SceneName);
            // The still replay plays pad_still as a still replay and not as normal play.
            Assert.Equal(("pad_still", true, false), (ADVManager.scenario, ADVManager.isStillRePlay, ADVManager.isNormalPlay));
            host.Wait(3);
            Assert.StartsWith("Do you remember this day", TextOf("MainText"));   // from the label *still01 on
            Assert.NotNull(host.Find("UITransition/Chara/chara0"));
            ReadStory();
            Assert.Equal("CGmode", host.SceneName);   // at [stillreplayend]
        }

        [Fact]
        public void CGGalleryUnlocksTheSummaryOnlyWhenEveryPartOfEveryOtherCGIsRead()
        {
            foreach (string cg in new[] { "cg_01", "cg_02b", "cg_03", "cg_04", "cg_05", "cg_06", "cg_07", "cg_08", "cg_09", "cg_10", "cg_11" })
                ADVManager.AlreadyRead_CG[cg] = 1;
            Open("CGmode");
            // All CGs but cg_02 are read, with cg_02b standing for its other part, so the summary
            // cg_all stays locked.
            Assert.Equal(0, ADVManager.AlreadyRead_CG.GetValueOrDefault("cg_all"));
            ADVManager.AlreadyRead_CG["cg_02"] = 1;
            host.Open("CGmode");
            // Opening the gallery again works out the summary anew, now unlocking it.
            Assert.Equal(1, ADVManager.AlreadyRead_CG.GetValueOrDefault("cg_all"));
            // Eleven CGs plus the summary make 12, with cg_02 and cg_02b counting as one.
            Assert.Equal("12", TextOf("Count"));
        }

        [Fact]
        public void CGGalleryRefusesALockedCGOpensOneWithAnyReadPartAndReplaysNothingWithoutAScenario()
        {
            ADVManager.AlreadyRead_CG["cg_02b"] = 1;
            Open("CGmode");
            host.Wait(1);
            Pad("Circle");
            // The first CG is locked, so Circle opens nothing.
            Assert.Null(host.Find("CGView"));
            Pad("Vertical=-1", "Circle");
            host.Wait(1.5f);
            // The CG whose only read part is cg_02b opens on that part.
            Assert.Equal("cg_02b", host.Find("CGView/CG").GetComponent<Image>().sprite.name);
            Pad("Triangle");
            // That part has no replay, so Triangle asks nothing and the scene stays the gallery.
            Assert.Null(host.Find("YesNo"));
            Assert.Equal("CGmode", host.SceneName);
        }

        [Fact]
        public void MovieRoomPlaysAnUnlockedMovieAndComesBackToItsButton()
        {
            ADVManager.AlreadyRead_Movie["movie_op"] = 1;
            int played = Handheld.PlayedMovies.Count;   // the engine's list runs across tests
            Open("MovieRoom");
            // One unlocked movie gives the count of 1.
            Assert.Equal("1", TextOf("Count"));
            Pad("Vertical=-1", "Circle");
            // The entry below is locked; Circle on it leaves the room unchanged.
            Assert.Equal("MovieRoom", host.SceneName);
            Pad("Vertical=1", "Circle");
            Assert.Equal("Movie", host.SceneName);
            host.Wait(3);
            // After the movie the room reopens by itself, having played exactly one movie.
            Assert.Equal("MovieRoom", host.SceneName);
            Assert.Equal(played + 1, Handheld.PlayedMovies.Count);
            Assert.Equal("Movie01", Selected);
        }

        [Fact]
        public void MusicRoomPlaysAnUnlockedTrackOncePausesAndResumes()
        {
            // BGM_03 is left locked so the room has a gap in its list.
            foreach (string b in new[] { "BGM_01", "BGM_02", "BGM_04" }) ADVManager.AlreadyRead_BGM[b] = 1;
            Open("MusicRoom");
            AudioSource bgm = GameObject.Find("AudioManager").GetComponent<AudioSource>();
            Pad("Right Shoulder");
            // The locked third track's caption is ???.
            Assert.Equal("???", Caption("Track3"));
            Pad("Circle");
            host.Wait(0.2f);
            // Circle on the locked track starts nothing.
            Assert.False(bgm.isPlaying);
            Pad("Left Shoulder", "Circle");
            // The playing track's clip, play state and title all switch together.
            Assert.Equal(("bgm_01", true, "Track 1"), (bgm.clip.name, bgm.isPlaying, TextOf("PlayingTitle")));
            Pad("Circle");
            // Circle on the playing track pauses it and shows the pause sprite; pressing again
            // resumes it.
            Assert.Equal(("pause", false), (host.Find("PlayState").GetComponent<Image>().sprite.name, bgm.isPlaying));
            Pad("Circle");
            Assert.True(bgm.isPlaying);
            host.Wait(1.5f);
            // The title clears once the track has played through, as it plays only once.
            Assert.Equal("", TextOf("PlayingTitle"));
        }

        // The fades run on the frame rate the story player sets (30).
        List<string> Listen(AudioSource bgm, float seconds)
        {
            // Polls every 0.25 s for the given time and records clip/title whenever it differs
            // from the last entry; silent polls are skipped, so 4 seconds gives 16 polls.
            var heard = new List<string>();
            for (float t = 0; t < seconds; t += 0.25f)
            {
                host.Wait(0.25f);
                string now = bgm.isPlaying ? bgm.clip.name + "/" + TextOf("PlayingTitle") : null;
                if (now != null && heard.LastOrDefault() != now) heard.Add(now);
            }
            return heard;
        }

        [Fact]
        public void MusicRoomPlaysInSequenceRepeatsAndShufflesOnlyUnlockedTracks()
        {
            foreach (string b in new[] { "BGM_01", "BGM_02", "BGM_04" }) ADVManager.AlreadyRead_BGM[b] = 1;
            // The play mode persists between plays: each Square press here moves to the next mode
            // before Circle starts it.
            Application.targetFrameRate = 30;
            Open("MusicRoom");
            AudioSource bgm = GameObject.Find("AudioManager").GetComponent<AudioSource>();
            Pad("Square", "Circle");
            // In sequence, the three unlocked tracks play in order and track 3 is skipped.
            Assert.Equal(new[] { "bgm_01/Track 1", "bgm_02/Track 2", "bgm_04/Track 4" }, Listen(bgm, 4).Take(3));
            host.Wait(1.5f);
            // After the last track the sequence stops.
            Assert.False(bgm.isPlaying);

            Pad("Square", "Circle");
            host.Wait(3);
            // In repeat mode the first track is playing again after 3 seconds.
            Assert.Equal("bgm_01", bgm.isPlaying ? bgm.clip.name : null);
            Pad("Cross");
            host.Wait(1.5f);
            Assert.False(bgm.isPlaying);

            Pad("Square", "Circle");
            List<string> shuffled = Listen(bgm, 5);
            // Shuffle only plays unlocked tracks; sorting the first three makes the check
            // independent of their order.
            Assert.Equal(new[] { "bgm_01", "bgm_02", "bgm_04" }, shuffled.Take(3).Select(s => s.Split('/')[0]).OrderBy(s => s));
        }

        [Fact]
        public void SceneReplayListsItsFileLocksUnreadScenesAndReturnsOnReplayEnd()
        {
            foreach (string label in new[] { "*replay_01", "*replay_02", "*replay_19" }) ADVManager.AlreadyRead_Scenario[label] = 1;
            Open("SceneReplayRoom");
            // An unread scene's caption is a row of question marks.
            Assert.Equal(("Scene 1", "？？？？？？？？？？？？？"), (Caption("bt01"), Caption("bt02")));
            Assert.NotNull(host.Find("PageR"));
            // The first page shows only the arrow to the next page.
            Assert.Null(host.Find("PageL"));

            Pad("Circle");
            Assert.Equal("Main", host.SceneName);
            // The replay plays pad_replay, not as normal play.
            Assert.Equal(("pad_replay", false), (ADVManager.scenario, ADVManager.isNormalPlay));
            host.Wait(3);
            Assert.StartsWith("Scene 1, ", TextOf("MainText"));   // from the label *replay_01 on
            Pad("Left Shoulder");
            Assert.Null(host.Find("YesButton"));   // no quick save in a replay
            host.Tap("TapButton");
            host.Wait(3);
            Assert.Equal("SceneReplayRoom", host.SceneName);   // at [replayend]
            // Ending the replay posted no scenario finish to the server.
            Assert.DoesNotContain("POST user/scenario/finish 200", host.Server.Requests);

            host.Tap("PageR");
            // On the second page the first button holds Scene 19, and the slot after the last
            // scene has an empty caption and is disabled.
            Assert.Equal(("Scene 19", "", false), (Caption("bt01"), Caption("bt03"), host.Find("bt03").GetComponent<Button>().interactable));
            Assert.Null(host.Find("PageR"));
            // The last page shows only the arrow back.
            Assert.NotNull(host.Find("PageL"));
        }

        [Fact]
        public void NameEntryBuildsTheNameFromTheKanaGridIntoPlayername()
        {
            string atStopover = null;
            // The name is captured on the first Stopover load only, as ??= keeps the first value.
            SceneManager.sceneLoaded += (s, m) => { if (s.name == "Stopover") atStopover ??= ADVManager.playername; };
            Open("NameInput");
            // The name slots start with the four characters of the default name.
            Assert.Equal("らんたん", string.Concat(Enumerable.Range(0, 4).Select(i => TextOf("Name" + i))));
            // Each Cross removes one character, emptying all four slots.
            Pad("Cross", "Cross", "Cross", "Cross");
            Pad("Circle");
            // The character under the cursor is drawn in white.
            Assert.StartsWith("<color=#FFFFFF>ぁ</color>あァア", TextOf("SelectNameText"));
            Pad("Dright", "Circle");
            Pad("Dright", "Circle", "Dright", "Circle");
            // These presses leave あ and い in the first two slots.
            Assert.Equal(("あ", "い"), (TextOf("Name0"), TextOf("Name1")));
            Pad("Start");
            host.Tap("YesButton");
            host.Wait(1);
            // The typed name was already in playername when Stopover loaded, before the route
            // selection.
            Assert.Equal("あい", atStopover);
            Assert.Equal("RouteSelect", host.SceneName);
        }

        [Fact]
        public void NameEntryRefusesAFifthCharacterResetsAndGoesBackToTheTitleKeepingTheOldName()
        {
            Open("NameInput");
            Pad("Circle");
            // The four slots are full, so Circle opens no character selector.
            Assert.Null(host.Find("SelectName"));
            Pad("Triangle");
            // Triangle resets the slots to the default name shown here.
            Assert.Equal("ゆう", string.Concat(Enumerable.Range(0, 4).Select(i => TextOf("Name" + i))));
            Pad("Cross", "Cross", "Cross");
            host.Tap("YesButton");
            host.Wait(1);
            Assert.Equal("Title", host.SceneName);
            // Leaving after asking keeps NameInput.name at the name set before.
            Assert.Equal("らんたん", NameInput.name);
        }

        // The story player's menu button (ADVManager.Button_SystemMenuShow).
        void OpenMenu() => host.Tap("MenuButton");

        // In a replay, after a line: its menu's way back, asked.
        void BackToTheRoom()
        {
            // The wait lets a line show before the menu is opened.
            host.Wait(3);
            OpenMenu();
            host.Tap("ReplayRoomButton");
            host.Tap("YesButton");
            host.Wait(0.5f);
        }

        [Fact]
        public void SystemMenuOpensClosesOpensConfigAndGoesBackToTheTitleAfterAsking()
        {
            host.Start();
            host.Tap("AgreeButton");   // the prologue
            host.Wait(3);
            OpenMenu();
            // The text box is shown while the menu is open.
            Assert.NotNull(host.Find("TextBOX_ON"));
            Pad("Cross");
            Assert.Null(host.Find("SystemMenuPanel"));
            // Cross closes the menu and leaves the text box hidden.
            Assert.NotNull(host.Find("TextBOX_OFF"));

            OpenMenu();
            host.Tap("ConfigButton");
            host.Wait(0.5f);
            // Config opens as the Config_Main scene on top of Main, and _config marks it open.
            Assert.Equal(("Config_Main", true), (SceneManager.GetActiveScene().name, ADVManager._config));
            Pad("Horizontal=-1", "Cross");
            host.Tap("YesButton");
            host.Wait(0.5f);
            // A changed setting makes Cross ask; Yes discards it, unloads Config_Main, leaving one
            // scene, and clears _config.
            Assert.Equal(("Main", 1, false), (SceneManager.GetActiveScene().name, SceneManager.sceneCount, ADVManager._config));
            // Focus returns to the title button in the menu.
            Assert.Equal("TitleButton", Selected);

            host.Tap("TitleButton");
            host.Tap("NoButton");
            // No keeps the player in the story.
            Assert.Equal("Main", host.SceneName);
            host.Tap("TitleButton");
            host.Tap("YesButton");
            host.Wait(0.5f);
            Assert.Equal("Title", host.SceneName);
            // Going to the title this way shows the Extra panel, Title2.
            Assert.NotNull(host.Find("Title2/Show"));
        }

        [Fact]
        public void SystemMenuInAReplayGoesBackToTheReplayRoomOrFromAStillReplayToTheGallery()
        {
            ADVManager.AlreadyRead_Scenario["*replay_01"] = 1;
            ADVManager.AlreadyRead_CG["cg_01"] = 1;
            Open("SceneReplayRoom");
            Pad("Circle");
            BackToTheRoom();
            // In a scene replay, the menu's way back returns to the replay room.
            Assert.Equal("SceneReplayRoom", host.SceneName);

            host.Open("CGmode");
            host.Wait(1);
            Pad("Circle");
            host.Wait(1.5f);
            Pad("Triangle");
            host.Tap("YesButton");
            BackToTheRoom();
            // From a still replay the same button returns to the CG gallery and clears the still
            // replay flag.
            Assert.Equal(("CGmode", false), (host.SceneName, ADVManager.isStillRePlay));
        }

        [Fact]
        public void ConfigCancelRestoresTheSettingsAndSaveKeepsThem()
        {
            Open("Title");
            host.Wait(0.5f);
            // Up from New Game wraps to Config.
            Pad("Vertical=1", "Circle");
            Assert.Equal("Config", host.SceneName);
            float bgm = Mixer("BGMVolume");
            float se = Mixer("SEVolume");
            Pad("Horizontal=-1", "Vertical=-1", "Horizontal=-1", "Horizontal=-1");
            // These presses lower both the BGM and the SE volume on the mixer.
            Assert.True(Mixer("BGMVolume") < bgm && Mixer("SEVolume") < se);
            Pad("Cross");
            host.Tap("YesButton");
            host.Wait(1);
            // Cancelling and answering Yes puts both mixer values back as they were.
            Assert.Equal((bgm, se), (Mixer("BGMVolume"), Mixer("SEVolume")));
            Assert.Equal("Title", host.SceneName);

            // The focus is still on Config, so Circle reopens it.
            Pad("Circle");
            Pad("Right Shoulder");
            // System tab (from the values Loading set): message speed up, auto speed down, force skip off→on, face window on→off, next system voice.
            Pad("Horizontal=1", "Vertical=-1", "Horizontal=-1", "Vertical=-1", "Vertical=-1", "Horizontal=-1", "Vertical=-1", "Horizontal=1",
                "Vertical=-1", "Horizontal=1", "Vertical=-1", "Horizontal=-1");
            var changed = (ADVManager.messageSpeed, ADVManager.autoSpeed, ADVManager.forceskip, PlayerFaceConfig.faceON, AudioManager.sysvoiceCharaNo, ADVManager.messageTransparent);
            // Each value moved one step from the one Loading set, as the comment above lists.
            Assert.Equal((1f, 0.8f, true, false, 1, 0.9f), changed);
            Pad("Circle");
            host.Tap("YesButton");
            host.Wait(0.5f);
            // Circle and Yes save, after which no change is left pending.
            Assert.False(Config.changeParam);
            Pad("Cross");   // nothing changed: no question, the screen is left
            Assert.Null(host.Find("YesNo"));
            host.Wait(1);
            Assert.Equal("Title", host.SceneName);
            // The saved values are still in place after leaving the screen.
            Assert.Equal(changed, (ADVManager.messageSpeed, ADVManager.autoSpeed, ADVManager.forceskip, PlayerFaceConfig.faceON, AudioManager.sysvoiceCharaNo, ADVManager.messageTransparent));
        }
    }
}
