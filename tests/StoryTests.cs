/*
 * Tests story select, the route, mission and affection gates, the ending choice and the gem
 * pop-ups that refill them. Ready prepares each test: a first run and a restart. Under the state's
 * Sync lock it then writes gems, birthday and points into the server's player; given at, it also
 * marks every earlier scenario of Story1 read and makes the listed IDs the next ones. Taps then
 * carry the game to Story, where it shows that server state. Text, Shown and Enabled read a named
 * object's Text, whether it exists, and its button's state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Story select, the scenario end (Stopover) and the gem pop-ups.</summary>
    public class StoryTests : HostTest
    {
        const string Story1 = "main_story_chara_1";
        GameServer.Player Player => host.Server.State.Player;
        /// <summary>
        /// The player's progress entry for Story1, looked up again on each use so it reflects the
        /// server's current player.
        /// </summary>
        GameServer.StoryProgress Progress => Player.Stories[Story1];

        // A player's first run by taps and the next start (the first run's session stays in the prologue: Story offers its
        // skip, a story's end goes to the route choice); the server's player (gems, the next scenarios, their points); Top,
        // the common story skipped, the route, the day's login bonus, and Story from MyPage's footer. With a cost of 5 (the
        // server's), the story at `at` is read through: the game spends the whole story gauge.
        void Ready(int gems = 0, string at = null, int storyPoint = 0, int missionPoint = 0, string birthday = null, int cost = 1)
        {
            FirstRun(null);
            Restart();
            lock (host.Server.State.Sync)
            {
                Player.Coin = gems;
                Player.Birthday = birthday;
                if (at != null)
                {
                    // TakeWhile marks read every scenario before the first one whose ID is in at;
                    // with "c1_h01,c1_n01" it stops at whichever of the two comes first.
                    var story = host.Server.State.Stories.First(x => x.ID == Story1).Scenarios;
                    foreach (var s in story.TakeWhile(s => !at.Split(',').Contains(s.ID))) Player.Read.Add(s.ID);
                    Progress.Next = at.Split(',').ToList();
                    // FindIndex compares against the whole at string, so it matches only when at
                    // is a single ID; a comma list leaves every ticket cost unchanged.
                    int i = story.FindIndex(s => s.ID == at);
                    // Scenarios are records, so the ticket cost is changed by replacing the list
                    // entry with a copy.
                    if (i >= 0) story[i] = story[i] with { Ticket = cost };
                }
                Progress.StoryPoint = storyPoint;
                Progress.MissionPoint = missionPoint;
            }
            // Start, skip the common story, choose the first character, confirm, close the login
            // bonus, then open Story from MyPage.
            foreach (string b in new[] { "StartButton", "SkipButton", "Chara1", "YesButton", "CloseButton", "StoryButton" }) host.Tap(b);
            // At the default cost of 1 the test begins on Story; any other cost starts the story
            // at at and reads it through, spending the gauge before the test continues.
            if (cost == 1) return;
            host.Tap("StartButton");
            ReadStory();
        }

        string Text(string name) => host.Find(name).GetComponent<Text>().text;
        bool Shown(string name) => host.Find(name) != null;
        bool Enabled(string name) => host.Find(name).GetComponent<Button>().interactable;

        /// <summary>
        /// The one-second wait lets the confirmation's result appear before the test reads it.
        /// </summary>
        void Yes()
        {
            host.Tap("YesButton");
            host.Wait(1);
        }

        [Fact]
        public void StorySelectShowsTheNextStoryAndPlaysIt()
        {
            // Story select shows the next episode, the trust and mission points, and a gauge of 5,
            // with no skip button.
            Ready(at: "c1_101", storyPoint: 2, missionPoint: 3);
            Assert.Equal("Episode 1", Text("NextStory"));
            Assert.Equal("2", Text("Trust"));
            Assert.Equal("3", Text("Point"));
            Assert.Equal("5", Text("StoryGaugeCount"));
            Assert.False(Shown("SkipButton"));
            host.Tap("StartButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("c1_101", NBPTMainSystem.scenarioStart.scenarioID);
            Assert.False(NBPTMainSystem.isSideStoryPlay || NBPTMainSystem.isEventStoryPlay);
            // The story's scenario file: a background, the character with a face and a voice, then a CG.
            host.Wait(3);
            Assert.Equal("Episode 1", Text("MainText"));
            Assert.Equal("bg_room", host.Find("UITransition/BG/BGImage").GetComponent<Image>().sprite.name);
            Assert.Equal(1, ADVManager.AlreadyRead_Scenario["*replay_01"]);   // the scene replay room's first scene opens
            host.Tap("TapButton");
            host.Wait(3);
            // After the second tap the character shows face 1 and the voice file plays; the third
            // brings the CG.
            Assert.Equal(1, host.Find("UITransition/Chara/chara0/base/chara0_face").GetComponent<ChangeFace>().face_range);
            Assert.Equal("voice_chara_01_01.wav", AudioManager.voicename);
            host.Tap("TapButton");
            host.Wait(3);
            Assert.Equal("c_chara_01_01", host.Find("UITransition/CGImage").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void WithoutGemsTheGemStoreOpensInstead()
        {
            // With no gems, refilling affection opens the gem store's four items instead of the
            // refill canvas.
            Ready(at: "c1_110", birthday: "1990-05-07", cost: 5);
            host.Tap("ReplenishHappyButton");
            Assert.True(Shown("PurchaseGemsCanvas"));
            Assert.False(Shown("ReplenishCanvas"));
            Assert.Equal(4, host.Find("PurchaseGemsCanvas").GetComponentsInChildren<PurchaseItem>().Length);
            host.Tap("PurchaseGemsCanvas/CloseButton");

            // Choosing the normal route on the ending screen also opens the gem store, since the
            // gauge was spent and there are no gems to refill it.
            host.Tap("NormalRouteButton");
            Assert.Equal("StorySelectEnd", host.SceneName);
            Assert.True(Shown("PurchaseGemsCanvas"));
            Assert.False(Shown("ReplenishCanvas_StoryGauge"));
        }

        [Fact]
        public void GemsRefillTheStoryGauge()
        {
            // Ready's read-through spent the gauge, so Start opens the gauge refill showing the 2
            // gems held.
            Ready(gems: 2, at: "c1_104", cost: 5);
            host.Tap("StartButton");
            Assert.Equal("所持鑽石：2個", Text("ReplenishText"));
            // Button n spends n gems for n gauge: more gems than held, or past the gauge's top, is refused.
            Assert.True(Enabled("Replenish2"));
            Assert.False(Enabled("Replenish3"));
            // Spending two gems leaves 0 and fills the gauge to 2, enough for Start to open Main.
            host.Tap("Replenish2");
            Yes();
            Assert.Equal(0, Player.Coin);
            Assert.Equal(2, NBPTMainSystem.StoryGaugeGet());
            Assert.False(Shown("ReplenishCanvas_StoryGauge"));
            host.Tap("StartButton");
            Assert.Equal("Main", host.SceneName);
        }

        [Fact]
        public void RouteSelectOpensTheHappyRouteWithGemsSpentOnAffection()
        {
            // The route screen needs 5 affection for the happy route and 0 for normal; with 0,
            // only normal and the happy refill are offered.
            Ready(gems: 3, at: "c1_102");
            host.Tap("StartButton");
            Assert.Equal("StorySelectRoute", host.SceneName);
            Assert.Equal(("5", "0", "0"), (Text("RequiredHappy"), Text("RequiredNormal"), Text("Current")));
            Assert.True(Shown("NormalRouteButton") && Shown("ReplenishHappyButton"));
            Assert.False(Shown("HappyRouteButton") || Shown("ReplenishNormalButton"));

            host.Tap("ReplenishHappyButton");
            Assert.Equal(5, ReplenishManager.limitAffection);
            // Each gem gives 3 affection: 3 gems would pass the 5 needed.
            Assert.Equal((true, true, false), (Enabled("Replenish1"), Enabled("Replenish2"), Enabled("Replenish3")));
            Assert.StartsWith(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheAffection), Text("ReplenishText"));
            host.Tap("Replenish2");
            Yes();
            // Two gems give 2 x 3 = 6 affection, taking it from 0 to 6 and leaving 3 - 2 = 1 gem.
            Assert.Equal(("0", "6"), (Text("Before"), Text("Now")));
            Assert.Contains("6", Text("YourChoice"));
            host.Tap("IncreasedAffection(Clone)/CloseButton");
            Assert.False(Shown("ReplenishCanvas"));
            Assert.Equal("6", Text("Current"));
            Assert.Equal((1, 6), (Player.Coin, Progress.StoryPoint));

            host.Tap("HappyRouteButton");
            Assert.Equal("Main", host.SceneName);
            // The happy route is started with route choice 2.
            Assert.Equal(2, NBPTMainSystem.scenarioStart.routeChoice);
        }

        [Fact]
        public void MissionPointsBoughtWithGemsOpenTheMissionStory()
        {
            // The mission story needs 10 points and has 2, so normal is hidden; with one gem,
            // Replenish2 is disabled.
            Ready(gems: 1, at: "c1_103", missionPoint: 2);
            host.Tap("StartButton");
            Assert.Equal("StoryMission", host.SceneName);
            Assert.Equal(("10", "2"), (Text("RequiredNormal"), Text("Current")));
            Assert.False(Shown("NormalRouteButton"));

            host.Tap("ReplenishNormalButton");
            Assert.Equal("所持鑽石：1個", Text("ReplenishText"));
            Assert.False(Enabled("Replenish2"));
            host.Tap("Replenish1");
            Yes();
            // One gem gives 10 mission points, so the count goes from 2 to 12 and the normal route
            // opens.
            Assert.Equal(("2", "12"), (Text("Before"), Text("Now")));
            host.Tap("IncreasedMission(Clone)/CloseButton");
            Assert.Equal("12", Text("Current"));
            Assert.Equal(0, Player.Coin);

            host.Tap("NormalRouteButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("c1_103", NBPTMainSystem.scenarioStart.scenarioID);
        }

        [Fact]
        public void AffectionGateOpensBeforeTheStory()
        {
            // The affection gate needs 8 and has 7; one gem adds 3, so 7 + 3 = 10 opens the route
            // and stays on the server.
            Ready(gems: 1, at: "c1_h01", storyPoint: 7);
            host.Tap("StartButton");
            Assert.Equal("StoryMissionAffection", host.SceneName);
            Assert.Equal(("8", "7"), (Text("RequiredNormal"), Text("Current")));
            Assert.True(Shown("Text_Ending") && !Shown("Text_Story") && Shown("EndThumnail"));
            Assert.False(Shown("NormalRouteButton"));
            host.Tap("ReplenishNormalButton");
            host.Tap("Replenish1");
            Yes();
            host.Tap("IncreasedAffection(Clone)/CloseButton");
            host.Tap("NormalRouteButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal(10, Progress.StoryPoint);
        }

        [Fact]
        public void EndingSelectStartsTheChosenEnding()
        {
            // Two next IDs open the ending select, where the happy ending needs 8 and the player
            // has 4.
            Ready(gems: 5, at: "c1_h01,c1_n01", storyPoint: 4);
            Assert.Equal("StorySelectEnd", host.SceneName);
            Assert.Equal(("8", "0", "4"), (Text("RequiredHappy"), Text("RequiredNormal"), Text("Current")));
            Assert.True(Shown("NormalRouteButton") && Shown("ReplenishHappyButton") && !Shown("HappyRouteButton"));

            // Each gem gives 3 affection: buttons past the 4 still needed are refused.
            host.Tap("ReplenishHappyButton");
            // Replenish2's 2 x 3 = 6 is the first to cover the 4 still needed; Replenish3 would
            // give 9, using one gem more than needed.
            Assert.Equal((true, true, false), (Enabled("Replenish1"), Enabled("Replenish2"), Enabled("Replenish3")));
            host.Tap("ReplenishCanvas/CloseButton");

            host.Tap("NormalRouteButton");
            Assert.Equal("Main", host.SceneName);
            // The normal ending c1_n01 is started with route choice 1.
            Assert.Equal(("c1_n01", 1), (NBPTMainSystem.scenarioStart.scenarioID, NBPTMainSystem.scenarioStart.routeChoice));
        }

        [Fact]
        public void PrologueSkipFinishesTheCommonStory()
        {
            // Skipping the prologue clears the common story's next list, marks common_002 read,
            // and stores character number 1.
            FirstRun(null);
            Restart();
            host.Tap("StartButton");
            Assert.Equal("Story", host.SceneName);   // the home screen's first sync sends a player with the common story unread to it
            Assert.Equal("New job", Text("NextStory"));
            host.Tap("SkipButton");
            Assert.Equal("SelectCharacter", host.SceneName);
            Assert.Empty(Player.Stories["main_story_common"].Next);
            Assert.Contains("common_002", Player.Read);
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_select_chara_number"));
        }

        [Fact]
        public void BackFromMainFinishesTheStoryAndShowsTheNext()
        {
            // The normal route is read with its first answer, which is recorded as c1_102#1 and
            // raises both story points and the gauge to 4.
            Ready(at: "c1_102");
            host.Tap("StartButton");
            host.Tap("NormalRouteButton");
            ReadStory();   // its choice: the first answer
            Assert.Equal("Story", host.SceneName);
            Assert.Equal("Episode 3", Text("NextStory"));
            Assert.Contains("c1_102#1", Player.Read);
            Assert.Equal(4, Progress.StoryPoint);
            Assert.Equal(4, NBPTMainSystem.StoryGaugeGet());
            // The tip comes first, then the affection gained.
            host.Tap("CloseButton");
            Assert.Equal(("0", "4"), (Text("Before"), Text("Now")));
        }

        [Fact]
        public void ScenarioEndGoesOnByWhatComesNext()
        {
            // The story's end leads to the ending select; reading the normal ending returns to
            // MyPage with the end pop-up, then the hearts pop-up.
            Ready(at: "c1_110", birthday: "1990-05-07");
            host.Tap("StartButton");
            ReadStory();
            Assert.Equal("StorySelectEnd", host.SceneName);

            host.Tap("NormalRouteButton");
            ReadStory();
            Assert.Equal("MyPage", host.SceneName);
            Assert.Contains("The story greeted the ending", host.Screen());   // MyPage's end pop-up
            host.Tap("CloseButton");
            Assert.Contains("獲得愛心", host.Screen());   // the stress checks that now earn hearts
            host.Tap("RecoveryCloseButton");
        }

        [Fact]
        public void AfterTheEndNoKeepsTheAffectionAndARereadResetsIt()
        {
            // Every scenario is read and none is next, so Start asks about rereading; "No" keeps
            // the 14 affection.
            Ready(storyPoint: 14);
            lock (host.Server.State.Sync)
            {
                foreach (var s in host.Server.State.Stories.First(x => x.ID == Story1).Scenarios) Player.Read.Add(s.ID);
                Progress.Next.Clear();
            }
            host.Tap("MyPageButton");
            host.Tap("StoryButton");
            host.Tap("StartButton");
            host.Tap("NoButton");
            Assert.Equal(14, Progress.StoryPoint);

            // "Yes" and a reread bring the story points down to 1.
            host.Tap("StartButton");
            Yes();
            ReadStory();
            Assert.Equal(1, Progress.StoryPoint);
        }
    }
}
