/*
 * Drives the mini game, stress check and album screens through the test host and its game server.
 * The checks cover screen text, scene names, the server's request log and the player the server
 * stores. Every test starts with Go, which runs the first run and then opens a scene from MyPage's
 * menu by three taps in a fixed order. Load can be called again mid-test to reopen a scene after a
 * result screen. Player reads the server's stored player, so assertions check what the server kept
 * and not only what the screen shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MiniTests : HostTest
    {
        // A new player's first run, then MyPage's menu opens the scene; state changes the server's player first.
        void Go(string scene, System.Action<GameServer.Player> state = null)
        {
            // The state callback goes to FirstRun, so the player's changes are already on the
            // server when Load fetches the status.
            FirstRun(state);
            // Tapping through MyPage refreshes the status, so a scene opened here sees any change
            // made by state.
            Load(scene);
        }

        // MyPage (which fetches the status), then its menu's button.
        void Load(string scene) { foreach (string b in new[] { "MyPageButton", "MenuButton", scene + "Button" }) host.Tap(b); }
        /// <summary>
        /// Find returns null for an object that is not shown, as Shown relies on, so Text and
        /// Interactable are only used on paths the test expects to be shown.
        /// </summary>
        string Text(string path) => host.Find(path).GetComponent<Text>().text;
        bool Shown(string path) => host.Find(path) != null;
        bool Interactable(string path) => host.Find(path).GetComponent<Button>().interactable;
        /// <summary>
        /// Only entries starting with "POST &lt;url&gt; 200" count, so failed or non-POST requests
        /// are ignored; the match is by prefix on the url.
        /// </summary>
        int Posts(string url) => host.Server.Requests.Count(r => r.StartsWith("POST " + url + " 200"));
        GameServer.Player Player => host.Server.State.Player;

        // ---- mini game ----

        [Fact]
        public void MiniGameAnswerShowsMissionPointsAndPlaysAgain()
        {
            Go("MiniGame");
            // A new player's gauge starts full at 5.
            Assert.Equal("5", Text("NowGauge"));
            host.Tap("StartButton");
            Assert.Equal("MiniGameMain", host.SceneName);
            // The question shown is the one whose ID the server recorded as the player's
            // LastMinigameID.
            var q = host.Server.State.Questions.Single(x => x.ID == Player.LastMinigameID);
            Assert.Equal(q.Text, Text("Question"));
            // Selection buttons are numbered from 1, so Selections[2] appears on Selection3.
            Assert.Equal(q.Selections[2], Text("Selection3/Text"));

            // Answer is used directly as the button number, so tapping it is the right answer.
            host.Tap("Selection" + q.Answer);
            Assert.Equal("MiniGameResult", host.SceneName);
            // One right answer raises the mission point from 0 to 3 and spends one gauge, 5 to 4.
            Assert.Equal("0 → 3", Text("Canvas/MainOnly/Point"));
            Assert.Equal("4", Text("Canvas/MainOnly/Gauge"));
            Assert.Equal(q.Tips, Text("TipsText"));
            // The server stored the same 3 points under main_story_chara_1.
            Assert.Equal(3, Player.Stories["main_story_chara_1"].MissionPoint);
            host.Tap("Canvas/MainOnly/AdRewardButton");   // the video doubles the reward
            // The reward button can be used once; after the tap it is no longer interactable.
            Assert.False(Interactable("Canvas/MainOnly/AdRewardButton"));

            // Playing again goes straight back to the question scene without the menu.
            host.Tap("PlayMoreButton");
            Assert.Equal("MiniGameMain", host.SceneName);
        }

        [Fact]
        public void SkipSpendsTheChosenCountAndOffersOnlyWhatTheGaugeCovers()
        {
            Go("MiniGame");
            host.Tap("SkipButton");
            // Deciding is disabled until a skip count has been chosen.
            Assert.False(Interactable("SkipDecideButton"));
            host.Tap("Skip1");
            host.Tap("SkipDecideButton");
            Assert.Equal("MiniGameResult", host.SceneName);
            // Skip1 takes the gauge from 5 to 3, so SkipN spends N + 1; Skip4 below empties a full
            // gauge.
            Assert.Equal(3, NBPTMainSystem.MiniGameGaugeGet());
            Assert.Equal("0 → 4", Text("Canvas/MainOnly/Point"));
            // A skip result shows only the small popup, with no large popup and no tips.
            Assert.True(Shown("POPUP_S") && !Shown("POPUP_LL") && !Shown("Tips"));
            // Playing again is not offered after a skip.
            Assert.False(Shown("PlayMoreButton"));

            Load("MiniGame");
            host.Tap("SkipButton");
            // With 3 left, Skip0 to Skip2 (costs 1 to 3) are offered and Skip3 and Skip4 (costs 4
            // and 5) are not.
            Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => Interactable("Skip" + i)));
        }

        [Fact]
        public void EmptyGaugeOffersGemsWithoutGemsAndARefillWithThem()
        {
            Go("MiniGame");
            host.Tap("SkipButton");
            host.Tap("Skip4");   // the whole gauge
            host.Tap("SkipDecideButton");
            Load("MiniGame");
            host.Tap("StartButton");
            // Starting with an empty gauge and no gems offers gems to buy instead of a question.
            Assert.True(Shown("POPUP_PurchaseGems"));
            Assert.NotEmpty(host.Find("POPUP_PurchaseGems").GetComponentsInChildren<PurchaseItem>());
            Assert.False(Shown("POPUP_Replenish"));
            // No successful minigame/get was posted, so an empty gauge stops the start before the
            // server is asked.
            Assert.Equal(0, Posts("minigame/get"));

            // Two gems are given under the server state's lock, then the scene is reopened so the
            // game fetches them.
            lock (host.Server.State.Sync) Player.Coin = 2;
            Load("MiniGame");
            host.Tap("SkipButton");
            // With gems and an empty gauge, Skip opens the refill popup in place of the skip
            // choices.
            Assert.True(Shown("POPUP_Replenish") && !Shown("POPUP_Skip"));
            // The popup's text includes the 2 gems the player holds.
            Assert.Contains("2", Text("POPUP_Replenish/Text"));
            host.Tap("ReplenishButton");
            // A refill costs one gem and brings the gauge back to the full 5.
            Assert.Equal(1, Player.Coin);
            Assert.Equal(5, NBPTMainSystem.MiniGameGaugeGet());
            Assert.False(Shown("POPUP_Replenish"));
            host.Tap("StartButton");
            Assert.Equal("MiniGameMain", host.SceneName);
        }

        // ---- stress check ----

        [Fact]
        public void StressCheckResultMemoAndHistory()
        {
            Go("StressCheckTop");
            // The player's hearts before the check, so the reward can be measured.
            int hearts = Player.Point;
            host.Tap("CategoryA");
            host.Tap("StartButton");
            // Yes gives the consent asked before the first check.
            host.Tap("YesButton");
            Assert.Equal("StressCheckMain", host.SceneName);
            Assert.StartsWith("Question A1", Text("Question"));
            // Category A has three questions; each gets Answer3, whose Selected marker shows the
            // choice.
            for (int i = 0; i < 3; i++)
            {
                host.Tap("Answer3");
                Assert.True(Shown("Answer3/Selected"));
                host.Tap("NextButton");
            }
            Assert.Equal("StressCheckResult", host.SceneName);
            host.Tap("CloseButton");
            // The first close shows a notice naming the 5 hearts; the second closes it.
            Assert.Contains("5", Text("Dialog/Close_SS/Text"));
            host.Tap("CloseButton");
            // The server added exactly those 5 hearts.
            Assert.Equal(hearts + 5, Player.Point);
            Assert.Equal("A: stress is low.", Text("Result").Trim());

            host.Type("MemoField", "Slept well");
            host.Tap("SendMemoButton");
            // The memo is stored on the player's only check.
            Assert.Equal("Slept well", Player.Checks.Single().Memo);

            host.Tap("TopButton");
            host.Tap("HistoryButton");
            Assert.Equal("A: stress is low.", Text("HistoryText").Trim());
            Assert.Equal("Slept well", Text("MemoText"));
            // The history date is month, " / ", then day of the current UTC date, without zero
            // padding.
            Assert.Equal(System.DateTime.UtcNow.Month + " / " + System.DateTime.UtcNow.Day, Text("HistoryPOP/HistoryTab0/Date"));
            // With one check, the second history tab cannot be opened.
            Assert.False(Interactable("HistoryTab1"));
            host.Type("MemoField", "Better now");
            host.Tap("SendMemoButton");
            // Sending again replaces the memo on the same check; no second check is made.
            Assert.Equal("Better now", Player.Checks.Single().Memo);
        }

        [Fact]
        public void StressCheckAsksConsentOnceAndWalksEveryCategory()
        {
            Go("StressCheckTop");
            // Start is disabled until a category is chosen.
            Assert.False(Interactable("StartButton"));
            host.Tap("HistoryButton");
            // With no checks yet, History opens no history popup.
            Assert.False(Shown("HistoryPOP"));
            host.Tap("CloseButton");

            host.Tap("CategoryAll");
            host.Tap("StartButton");
            host.Tap("NoButton");
            Assert.Equal("StressCheckTop", host.SceneName);
            // Declining consent returns to the top without starting a check on the server.
            Assert.Equal(0, Posts("user/check/start"));
            host.Tap("StartButton");
            host.Tap("YesButton");
            Assert.Equal("StressCheckMain", host.SceneName);

            // Next works without an answer, so three taps leave category A for B1.
            for (int i = 0; i < 3; i++) host.Tap("NextButton");
            Assert.StartsWith("Question B1", Text("Question"));
            // Back from B1 crosses back into category A at its last question.
            host.Tap("BackButton");
            Assert.StartsWith("Question A3", Text("Question"));
            // From A3, nine Nexts pass B1 to D3, so four categories of three questions each are
            // walked in order.
            for (int i = 0; i < 9; i++) host.Tap("NextButton");
            Assert.StartsWith("Question D3", Text("Question"));
            host.Tap("NextButton");
            Assert.Equal("StressCheckResult", host.SceneName);
            // Ordinal order puts the upper-case category letters before "all", the overall
            // comment.
            Assert.Equal(new[] { "A", "B", "C", "D", "all" }, Player.Checks.Single().Comments.Keys.OrderBy(k => k, System.StringComparer.Ordinal));

            for (int i = 0; i < 2; i++) host.Tap("CloseButton");   // the result's notice, then its hearts
            // A second check goes straight to the questions: consent is not asked again.
            Load("StressCheckTop");
            host.Tap("CategoryB");
            host.Tap("StartButton");
            Assert.Equal("StressCheckMain", host.SceneName);
        }

        [Fact]
        public void StressCheckBackKeepsTheAnswersGiven()
        {
            Go("StressCheckTop");
            host.Tap("CategoryA");
            host.Tap("StartButton");
            host.Tap("YesButton");
            host.Tap("Answer3");
            host.Tap("NextButton");
            host.Tap("Answer3");
            // Back from question 2 after answering it keeps both answers; question 1 still shows
            // Answer3 and nothing else.
            host.Tap("BackButton");
            Assert.True(Shown("Answer3/Selected") && !Shown("Answer0/Selected"));
            // Three Nexts pass questions 1, 2 and 3, leaving the third one unanswered, and reach
            // the result.
            for (int i = 0; i < 3; i++) host.Tap("NextButton");
            Assert.Equal("StressCheckResult", host.SceneName);
            Assert.Equal("A: stress is low.", Player.Checks.Single().Comments["A"]);   // 4 + 4 + 1
        }

        // ---- albums ----

        [Fact]
        public void ImageAlbumRowsThumbnailsAndTheFullImage()
        {
            // Only the part c1_102#2 is marked read, so only the second image of the first
            // character is unlocked.
            Go("ImageAlbum", p => p.Read.Add("c1_102#2"));
            const string row = "Canvas/ScrollView/Content/CGmodeScrollViewContentLineObject";
            // Locked images show a no-image label in their slot.
            Assert.True(Shown(row + "0/Thumbnail0/text_noimage"));
            Assert.Equal("th_chara_01_01", host.Find(row + "0/Thumbnail1").GetComponent<Image>().sprite.name);
            // Thumbnails fill rows of two, so three images take row 0 fully and one slot of row 1,
            // with no row 2.
            Assert.True(Shown(row + "1/Thumbnail0") && !Shown(row + "1/Thumbnail1") && !Shown(row + "2"));

            host.Tap(row + "0/Thumbnail0");
            // A locked thumbnail opens no full view.
            Assert.False(Shown("CGView"));
            host.Tap(row + "0/Thumbnail1");
            host.Wait(1);
            Assert.Equal("c_chara_01_01", host.Find("CGView/CG").GetComponent<Image>().sprite.name);
            // Return closes the full view; the waits let the view's opening and closing finish.
            host.Press("Return");
            host.Wait(1);
            Assert.False(Shown("CGView"));

            host.Tap("CharaTab1");
            host.Wait(0.1f);
            // The second character has nothing read, so every slot shows the no-image label.
            Assert.True(Shown(row + "0/Thumbnail0/text_noimage") && Shown(row + "0/Thumbnail1/text_noimage") && Shown(row + "1/Thumbnail0/text_noimage"));
        }

        [Fact]
        public void ScenarioAlbumReplaysAndComesBackToItsTabs()
        {
            Go("ScenarioAlbum");
            host.Tap("CategoryTab2");
            host.Tap("CharaTab1");
            // The character tab picked under category 2 stays picked when going back to category
            // 1.
            host.Tap("CategoryTab1");
            // The unread intro of the second character carries the New mark.
            Assert.True(Shown("Intro/intro_chara_02/New"));
            host.Tap("intro_chara_02");
            Assert.Equal(2, Posts("user/sidestory/start"));   // the first run's "The story so far", then this
            Assert.Equal("Main", host.SceneName);
            // returnScene sends the story player back to the album when the story ends.
            Assert.Equal("ScenarioAlbum", ADVManager.returnScene);
            Assert.True(NBPTMainSystem.isSideStoryPlay);

            ReadStory();
            Assert.True(Shown("Intro/intro_chara_02") && !Shown("Event"));
            // The album came back on its intro category with the second character's tab, index 1,
            // still chosen.
            Assert.Equal(1, Object.FindObjectOfType<ScenarioAlbunManager>().TAB2.tabNo);
        }

        [Fact]
        public void ScenarioAlbumOffersOnlyTheSideStoriesThePlayerHas()
        {
            Go("ScenarioAlbum", p => p.SideOwned.Add("ev001_c01_h"));
            host.Tap("CategoryTab2");
            // Only ev001_c01_h is owned, so the matching ev001_c01_n button is disabled and its
            // tap starts nothing.
            Assert.False(Interactable("ev001_c01_n"));
            host.Tap("ev001_c01_n");
            Assert.Equal(1, Posts("user/sidestory/start"));   // the first run's "The story so far" only
            host.Tap("ev001_c01_h");
            Assert.Equal("Main", host.SceneName);
        }

        [Fact]
        public void VoiceAlbumPlaysAnOwnedLineOnceHeardAndTellsALockedOnesCondition()
        {
            // Reading c1_101 unlocks the first character's first voice line.
            Go("VoiceAlbum", p => p.Read.Add("c1_101"));
            const string list = "Canvas/ScrollView/Content/";
            // The new, unheard line puts a mark on its own frame and on its character's tab; the
            // second character's tab has none.
            Assert.True(Shown("CharaTabs/CharaTab0/Icon") && !Shown("CharaTabs/CharaTab1/Icon"));
            Assert.Equal("voice_chara_01_01", Text(list + "VoiceFrame(Clone)/Button/Text"));
            Assert.True(Shown(list + "VoiceFrame(Clone)/Button/Icon") && !Shown(list + "LockedVoiceFrame(Clone)/Button/Icon"));

            host.Tap(list + "VoiceFrame(Clone)/Button");
            Assert.Contains("voice_chara_01_01", Player.VoicesListened);
            Assert.Equal("voice_chara_01_01", AudioManager.voicename);
            // The first play records the line on the server, sets the playing voice and clears
            // both marks.
            Assert.False(Shown(list + "VoiceFrame(Clone)/Button/Icon") || Shown("CharaTabs/CharaTab0/Icon"));
            host.Wait(1.5f);   // the line played to its end
            Assert.False(AudioManager.Instance.GetVoiceisPlay(0));
            host.Tap(list + "VoiceFrame(Clone)/Button");
            // Tapping again after the line ended plays it again, but the listen is posted only the
            // first time.
            Assert.True(AudioManager.Instance.GetVoiceisPlay(0));
            Assert.Equal(1, Posts("user/albumvoice/listen"));

            host.Tap(list + "LockedVoiceFrame(Clone)/Button");
            // A locked line plays nothing and tells, in a dialog, which story unlocks it.
            Assert.Equal("Read c1_h01", Text("Dialog/Close/Text"));
            host.Tap("CloseButton");
            Assert.Equal(1, Posts("user/albumvoice/listen"));

            host.Tap("CharaTab1");
            // The second character's only line is locked, shown in a locked frame.
            Assert.Equal("voice_chara_02_01", Text(list + "LockedVoiceFrame(Clone)/Button/Text"));
        }
    }
}
