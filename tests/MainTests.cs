/*
 * Exercises the story player through the running game. Each test loads a scenario, either advtest
 * copied into the device's scenario file or the server's prologue, then advances with taps and key
 * presses and checks the speaker and text, the images, the sounds, the read records and the
 * backlog. The constructor sends Debug output into log, so NoErrors can fail a test that logged a
 * line starting with "Exception". The explicit Dispose restores the console sink before the host
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The story player (scene Main) on Resources/scenario/advtest and on the server's prologue.</summary>
    public class MainTests : HostTest, IDisposable
    {
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Debug.Sink is static and shared by the whole process, so it must be reset in Dispose;
        /// otherwise later tests would keep writing into this instance's list.
        /// </summary>
        public MainTests() { UnityEngine.Debug.Sink = log.Add; }
        void IDisposable.Dispose() { UnityEngine.Debug.Sink = Console.WriteLine; Dispose(); }

        // advtest as the first story in the device's scenario folder, which a second start (the prologue unplayed) plays in Main.
        void Open()
        {
            // The scenario file name is ADVManager.scenario inside the host's data folder, where
            // the story player looks for it.
            File.WriteAllText(Path.Combine(host.DataFolder, ADVManager.scenario), Resources.Load<TextAsset>("scenario/advtest").text);
            host.Start();
            // The name is set between the two starts, so the restarted game shows "Aki".
            lock (host.Server.State.Sync) host.Server.State.Player.FirstName = "Aki";
            Restart();
            host.Wait(3);
        }

        /// <summary>
        /// A line without a speaker reads as ": text".
        /// </summary>
        string Line => Say("Name") + ": " + Say("MainText");
        /// <summary>
        /// A missing object reads as "", so a missing name or text doesn't throw.
        /// </summary>
        string Say(string name) => host.Find(name)?.GetComponent<Text>().text ?? "";
        /// <summary>
        /// Each step waits 3 seconds so the text and effects can finish before anything is read.
        /// </summary>
        void Next(int times = 1) { for (int i = 0; i < times; i++) { host.Tap("TapButton"); host.Wait(3); } }
        void NoErrors() => Assert.DoesNotContain(log, l => l.StartsWith("Exception"));

        [Fact]
        public void PlaysAScenario()
        {
            Open();
            Assert.Equal("Ren: Good morning, Aki.", Line);
            // The first line brings the background image and the music.
            Assert.Equal("bg_room", host.Find("UITransition/BG/BGImage").GetComponent<Image>().sprite.name);
            Assert.Equal("bgm_main", AudioManager.Instance.bgm.clip.name);
            Next();
            Assert.Equal("Ren: I am Ren.", Line);
            GameObject ren = host.Find("UITransition/Chara/chara0");
            Assert.Equal(1f, ren.GetComponent<CanvasGroup>().alpha);
            // The second line shows the character fully opaque with face 1, a door sound and its
            // voice file.
            Assert.Equal(1, ren.transform.Find("base/chara0_face").GetComponent<ChangeFace>().face_range);
            Assert.Equal("se_door", AudioManager.Instance.GetPlaySE()[0].clip.name);
            Assert.Equal("v_ren_001.wav", AudioManager.voicename);
            Next();
            Assert.Equal("Aki: What a view.", Line);
            Assert.Equal("cg_first", host.Find("UITransition/CGImage").GetComponent<Image>().sprite.name);
            // Showing the CG records one view of it.
            Assert.Equal(1, ADVManager.AlreadyRead_CG["cg_first"]);
            Next();
            Assert.Equal("Ren: Nice to meet you, Aki.", Line);
            // The next line clears the CG.
            Assert.Null(host.Find("UITransition/CGImage").GetComponent<Image>().sprite);
            NoErrors();
        }

        [Fact]
        public void ChoiceJumpsToItsTargetAndIsRecorded()
        {
            Open();
            // Five steps reach the choice.
            Next(5);
            Assert.Equal("Walk", Say("Select/Select0/SelectButton0/Text"));
            host.Tap("SelectButton0");
            host.Wait(3);
            Assert.Equal("Ren: Let's walk.", Line);
            // The choice is recorded under the scenario's ID plus "_" and the target label.
            Assert.Equal(1, ADVManager.AlreadyRead_Select[ADVManager.ScenarioID[ADVManager.scenario] + "_*walk"]);
            Assert.Null(host.Find("Select0"));
            Next();
            Assert.Equal(": The end.", Line);
            // The character is gone by the end line.
            Assert.Null(host.Find("UITransition/Chara/chara0"));
            Next();
            Assert.Equal("Ren: See you tomorrow.", Line);   // [replayend] acts in replay mode only
            NoErrors();
        }

        [Fact]
        public void BacklogScrollsReplaysAVoiceAndRewinds()
        {
            Open();
            Next(3);
            host.Tap("LogButton");
            string[] Rows() => Enumerable.Range(0, 3).Select(i => Say("BackLog/BackLogPanel" + i + "/BackMessage")).ToArray();
            // The backlog shows the three most recent lines, and opening it hides the message
            // window.
            Assert.Equal(new[] { "I am Ren.", "What a view.", "Nice to meet you, Aki." }, Rows());
            Assert.False(MessageWindow.show);
            host.Find("BackLogSlider").GetComponent<Slider>().value = 0;
            // Setting the slider to 0 scrolls to the oldest lines.
            Assert.Equal(new[] { "Good morning, Aki.", "I am Ren.", "What a view." }, Rows());
            // The first line has no voice button; the second replays its voice when tapped.
            Assert.Null(host.Find("BackLogPanel0/Voice"));
            host.Tap("BackLogPanel1");
            Assert.True(AudioManager.Instance.GetVoiceisPlay(0));
            host.Tap("BackLogSlider");
            host.Press("Triangle");
            host.Tap("YesButton");
            host.Wait(3);
            Assert.Null(host.Find("BackLog"));
            Assert.Equal("Ren: I am Ren.", Line);
            Assert.NotNull(host.Find("UITransition/Chara/chara0"));
            Assert.Equal(new[] { "Good morning, Aki.", "倒退", "I am Ren." }, host.Find("ADVManager").GetComponent<ADVManager>().GetBackLogText());
            Next();
            Assert.Equal("Aki: What a view.", Line);
            NoErrors();
        }

        [Fact]
        public void AutoAndSkipStopAtUnreadTextUnlessForcedAndTheWindowHides()
        {
            Open();
            host.Tap("AutoButton");
            // Auto moves on to the next line after about half a second.
            host.Wait(0.5f);   // the next line, its voice still playing
            Assert.Equal("Ren: I am Ren.", Line);
            host.Tap("AutoButton");
            host.Wait(3);
            Assert.Equal("Ren: I am Ren.", Line);
            // A second tap turns auto off, and the line stays put.
            Assert.False(ADVManager.auto);

            host.Tap("SkipButton");
            host.Wait(1);
            Assert.Equal("Aki: What a view.", Line);
            // Skip stops at the first unread line and turns itself off.
            Assert.False(ADVManager.skip);

            host.Tap("TextBOX_OFF");
            Assert.False(MessageWindow.show);
            // Hiding the text box sets the message window's alpha to 0.
            Assert.Equal(0f, host.Find("Message").GetComponent<CanvasGroup>().alpha);
            host.Tap("TextBOX_ON");
            Assert.True(MessageWindow.active);
            host.Tap("MenuButton");
            Assert.NotNull(host.Find("SystemMenu/SystemMenuPanel/TitleButton"));
            // Opening the system menu hides the message window.
            Assert.False(MessageWindow.show);
            // The config's skip mode (its System tab's fourth row) on and kept: skip unread text too; then the menu closed.
            host.Tap("ConfigButton");
            host.Wait(0.5f);
            foreach (string k in new[] { "Right Shoulder", "Vertical=-1", "Vertical=-1", "Vertical=-1", "Horizontal=-1", "Circle" }) host.Press(k);
            host.Tap("YesButton");
            host.Wait(0.5f);
            host.Press("Cross");
            host.Wait(0.5f);
            host.Press("Cross");
            Assert.Null(host.Find("SystemMenuPanel"));
            Assert.True(MessageWindow.active);

            host.Tap("SkipButton");
            host.Wait(1);
            Assert.True(ADVManager.skip);
            Assert.NotNull(host.Find("SelectButton1"));
            // With forced skip, skipping runs through the unread lines to the choice; five lines
            // are then recorded as read.
            Assert.Equal(5, ADVManager.AlreadyRead.Count);
            NoErrors();
        }

        [Fact]
        public void QuickSaveLoadAndJumps()
        {
            Open();
            host.Press("Right Shoulder");
            // Quick load with no save does not ask for confirmation.
            Assert.Null(host.Find("YesButton"));   // nothing saved yet
            Next();
            // Quick save on the second line.
            host.Press("Left Shoulder");
            host.Tap("YesButton");
            Next(2);
            Assert.Equal("Ren: Nice to meet you, Aki.", Line);
            host.Press("Right Shoulder");
            host.Tap("YesButton");
            host.Wait(3);
            Assert.Equal("Ren: I am Ren.", Line);
            // Quick load restores both the line and the character on screen.
            Assert.NotNull(host.Find("UITransition/Chara/chara0"));
            host.Tap("SkipButton");
            host.Wait(2);
            Assert.Equal("Ren: Where shall we go?", Line);   // read lines skipped, the first unread one stops it
            Assert.False(ADVManager.skip);

            // Jumps ahead to the next choice after confirmation, and the backlog records the jump.
            host.Press("Horizontal=1");
            host.Tap("YesButton");
            host.Wait(3);
            Assert.Equal("Ren: Where shall we go?", Line);
            Assert.Contains("選項SKIP", host.Find("ADVManager").GetComponent<ADVManager>().GetBackLogText());

            host.Type("LineInput", "17");
            host.Tap("JumpButton");
            host.Wait(3);
            Assert.Equal("Aki: What a view.", Line);
            Assert.Equal("cg_first", host.Find("UITransition/CGImage").GetComponent<Image>().sprite.name);
            Assert.NotNull(host.Find("UITransition/Chara/chara0"));
            NoErrors();
        }

        [Fact]
        public void PrologueFromAFreshStartIsPlayedAndItsChoiceFinishedThroughStopover()
        {
            lock (host.Server.State.Sync)
            {
                var prologue = host.Server.State.Stories.First(st => st.ID == "prologue_story_1").Scenarios;
                // Replaces the first prologue scenario using a with-copy; ChoicePoints runs
                // parallel to Choices, so "Ask why" is worth 2.
                prologue[0] = prologue[0] with { Choices = new[] { "Nod", "Ask why" }, ChoicePoints = new[] { 0, 2 } };
            }
            host.Start();
            host.Tap("AgreeButton");
            host.Wait(3);
            Assert.Equal("Main", host.SceneName);
            Assert.Equal(": Beginning", Line);
            Next();
            Assert.Equal("Nod", Say("Select/Select0/SelectButton0/Text"));
            host.Tap("SelectButton1");
            host.Wait(3);
            Assert.Equal(": Ask why", Line);
            // The finish request carries the picked choice's points, not its index.
            Assert.Equal(2, NBPTMainSystem.scenarioFinish_Post.choice);
            Next();
            Assert.Equal("Story", host.SceneName);
            Assert.Contains("POST user/scenario/finish 200", host.Server.Requests);
            lock (host.Server.State.Sync)
            {
                Assert.Contains("prologue_001#1", host.Server.State.Player.Read);
                Assert.Equal(3, host.Server.State.Player.Stories["prologue_story_1"].StoryPoint);   // 1 + the choice's 2
                Assert.Equal(new[] { "prologue_002" }, host.Server.State.Player.Stories["prologue_story_1"].Next);
            }
            // The server's next scenario becomes the story's start.
            Assert.Equal("prologue_002", NBPTMainSystem.scenarioStart.scenarioID);
            // The next server scenario keeps read and choice marks of its own.
            host.Tap("CloseButton");
            host.Tap("StartButton");
            host.Wait(3);
            Assert.Equal(": Meeting", Line);
            // Each server scenario gets its own ID, so read and choice records don't mix between
            // them.
            Assert.NotEqual(ADVManager.ScenarioID["prologue_001"], ADVManager.ScenarioID["prologue_002"]);
            NoErrors();
        }

        [Fact]
        public void AMainStoryFromTheDeviceFolderPlaysItsMovieAndIsFinished()
        {
            // A scenario with a movie tag and one line; once it finishes, the movie counts as
            // watched.
            File.WriteAllText(Path.Combine(host.DataFolder, ADVManager.scenario), "[movie file=movie_op.mp4]\n\nFrom the folder.\n\n");
            host.Start();
            host.Tap("AgreeButton");
            host.Wait(3);
            Assert.Equal(": From the folder.", Line);
            Next();
            Assert.Equal("Story", host.SceneName);
            Assert.Contains("POST user/scenario/finish 200", host.Server.Requests);
            host.Open("MovieRoom");
            // The movie room counts the one movie the story played.
            Assert.Equal("1", Say("Count"));   // the movie the story played
            NoErrors();
        }

        [Fact]
        public void AMacroNamedInQuotesPlaysItsBody()
        {
            // The macro file in the data folder defines "wave" with a speaker and a line; the
            // scenario calls it after its first line.
            File.WriteAllText(Path.Combine(host.DataFolder, "macro.txt"), "[macro name=\"wave\"]\n【Ren】\nBye now.\n[endmacro]\n");
            File.WriteAllText(Path.Combine(host.DataFolder, ADVManager.scenario), "Hello.\n\n[wave]\n\n");
            host.Start();
            host.Tap("AgreeButton");
            host.Wait(3);
            Next();
            Assert.Equal("Ren: Bye now.", Line);
            NoErrors();
        }

        [Fact]
        public void NextChoiceJumpInAStoryFromTheDeviceFolderLandsOnTheChoice()
        {
            // Registers the "*choice" label as a jump target; pressing Horizontal=1 and confirming
            // lands on the line after that label.
            File.WriteAllText(Path.Combine(host.DataFolder, ADVManager.scenario),
                "@seljumpregister scenario=" + ADVManager.scenario + " label=*choice month=4 day=1 times=0\n\nFirst.\n\nSecond.\n\n*choice|\nWhere?\n\n");
            host.Start();
            host.Tap("AgreeButton");
            host.Wait(3);
            host.Press("Horizontal=1");
            host.Tap("YesButton");
            host.Wait(3);
            Assert.Equal(": Where?", Line);
            NoErrors();
        }
    }
}
