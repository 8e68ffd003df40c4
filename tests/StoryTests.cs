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
        GameServer.StoryProgress Progress => Player.Stories[Story1];

        // Registered and past the prologue and the common story (server state), then the game's own
        // fetches of the characters and the status, as the home screen leaves them.
        void Ready(int gems = 0, string at = null, int storyPoint = 0, int missionPoint = 0)
        {
            host.Start();
            host.Tap("AgreeButton");
            lock (host.Server.State.Sync)
            {
                Player.Coin = gems;
                foreach (string id in new[] { "prologue_story_1", "main_story_common" })
                {
                    foreach (var s in host.Server.State.Stories.First(x => x.ID == id).Scenarios) Player.Read.Add(s.ID);
                    Player.Stories[id].Next.Clear();
                }
                if (at != null)
                {
                    var story = host.Server.State.Stories.First(x => x.ID == Story1).Scenarios;
                    foreach (var s in story.TakeWhile(s => !at.Split(',').Contains(s.ID))) Player.Read.Add(s.ID);
                    Progress.Next = at.Split(',').ToList();
                }
                Progress.StoryPoint = storyPoint;
                Progress.MissionPoint = missionPoint;
            }
            NBPTMainSystem.isPrologue = false;
            Post("character/get");
            Post("user/status");
        }

        void Post(string url, WWWForm form = null)
        {
            new GameObject("request").AddComponent<MyWebRequest>().StartCoroutine(MyWebRequest.Post(url, MyWebRequest.ErrorDialogType.OK, form));
            host.Settle();
        }

        void Gems(int n)
        {
            lock (host.Server.State.Sync) Player.Coin = n;
            Post("user/status");
        }

        // A screen button's call (MyPage's story button, SelectCharacter).
        void Go(string scene)
        {
            new GameObject("button").AddComponent<ChangeSceneAsync>().LoadSceneAsync(scene);
            host.Settle();
        }

        // The story player's end: the finish record it made when it started, then Stopover.
        void BackFromMain(int? choice = null)
        {
            Assert.Equal("Main", host.SceneName);
            NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinish_Post
            { scenarioID = NBPTMainSystem.scenarioStart.scenarioID, route = NBPTMainSystem.scenarioStart.routeChoice, choice = choice };
            Stopover.nextScene = "Story";
            Stopover.nowloading = true;
            host.Open("Stopover");
        }

        string Text(string name) => host.Find(name).GetComponent<Text>().text;
        bool Shown(string name) => host.Find(name) != null;
        bool Enabled(string name) => host.Find(name).GetComponent<Button>().interactable;

        void Yes()
        {
            host.Tap("YesButton");
            host.Wait(1);
        }

        [Fact]
        public void StorySelectShowsTheNextStoryAndPlaysIt()
        {
            Ready(at: "c1_101", storyPoint: 2, missionPoint: 3);
            Go("Story");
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
            Assert.Equal(1, host.Find("UITransition/Chara/chara0/base/chara0_face").GetComponent<ChangeFace>().face_range);
            Assert.Equal("voice_chara_01_01.wav", AudioManager.voicename);
            host.Tap("TapButton");
            host.Wait(3);
            Assert.Equal("c_chara_01_01", host.Find("UITransition/CGImage").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void WithoutGemsTheGemStoreOpensInstead()
        {
            Ready(at: "c1_h01,c1_n01");
            Go("Story");
            host.Tap("ReplenishHappyButton");
            Assert.True(Shown("PurchaseGemsCanvas"));
            Assert.False(Shown("ReplenishCanvas"));
            Assert.Equal(4, host.Find("PurchaseGemsCanvas").GetComponentsInChildren<PurchaseItem>().Length);
            host.Tap("PurchaseGemsCanvas/CloseButton");

            NBPTMainSystem.StoryGaugeDec(5);
            host.Tap("NormalRouteButton");
            Assert.Equal("StorySelectEnd", host.SceneName);
            Assert.True(Shown("PurchaseGemsCanvas"));
            Assert.False(Shown("ReplenishCanvas_StoryGauge"));
        }

        [Fact]
        public void GemsRefillTheStoryGauge()
        {
            Ready(gems: 2);
            NBPTMainSystem.StoryGaugeDec(5);
            Go("Story");
            host.Tap("StartButton");
            Assert.Equal("所持鑽石：2個", Text("ReplenishText"));
            // Button n spends n gems for n gauge: more gems than held, or past the gauge's top, is refused.
            Assert.True(Enabled("Replenish2"));
            Assert.False(Enabled("Replenish3"));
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
            Ready(gems: 3, at: "c1_102");
            Go("Story");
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
            Assert.Equal(("0", "6"), (Text("Before"), Text("Now")));
            Assert.Contains("6", Text("YourChoice"));
            host.Tap("IncreasedAffection(Clone)/CloseButton");
            Assert.False(Shown("ReplenishCanvas"));
            Assert.Equal("6", Text("Current"));
            Assert.Equal((1, 6), (Player.Coin, Progress.StoryPoint));

            host.Tap("HappyRouteButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal(2, NBPTMainSystem.scenarioStart.routeChoice);
        }

        [Fact]
        public void MissionPointsBoughtWithGemsOpenTheMissionStory()
        {
            Ready(gems: 1, at: "c1_103", missionPoint: 2);
            Go("Story");
            host.Tap("StartButton");
            Assert.Equal("StoryMission", host.SceneName);
            Assert.Equal(("10", "2"), (Text("RequiredNormal"), Text("Current")));
            Assert.False(Shown("NormalRouteButton"));

            host.Tap("ReplenishNormalButton");
            Assert.Equal("所持鑽石：1個", Text("ReplenishText"));
            Assert.False(Enabled("Replenish2"));
            host.Tap("Replenish1");
            Yes();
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
            Ready(gems: 1, at: "c1_h01", storyPoint: 7);
            Go("Story");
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
            Ready(gems: 5, at: "c1_h01,c1_n01", storyPoint: 4);
            Go("Story");
            Assert.Equal("StorySelectEnd", host.SceneName);
            Assert.Equal(("8", "0", "4"), (Text("RequiredHappy"), Text("RequiredNormal"), Text("Current")));
            Assert.True(Shown("NormalRouteButton") && Shown("ReplenishHappyButton") && !Shown("HappyRouteButton"));

            // Each gem gives 3 affection: buttons past the 4 still needed are refused.
            host.Tap("ReplenishHappyButton");
            Assert.Equal((true, true, false), (Enabled("Replenish1"), Enabled("Replenish2"), Enabled("Replenish3")));
            host.Tap("ReplenishCanvas/CloseButton");

            host.Tap("NormalRouteButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal(("c1_n01", 1), (NBPTMainSystem.scenarioStart.scenarioID, NBPTMainSystem.scenarioStart.routeChoice));
        }

        [Fact]
        public void PrologueSkipFinishesTheCommonStory()
        {
            host.Start();
            host.Tap("AgreeButton");
            lock (host.Server.State.Sync)
            {
                Player.SideRead.Add("main_digest_01");
                foreach (var s in host.Server.State.Stories[0].Scenarios) Player.Read.Add(s.ID);
                Player.Stories["prologue_story_1"].Next.Clear();
            }
            // The home screen's first sync sends a player with the common story unread to it.
            NBPTMainSystem.isTopToMyPageFirst = true;
            Stopover.nextScene = "MyPage";
            host.Open("Stopover");
            Assert.Equal("Story", host.SceneName);
            Assert.Equal("New job", Text("NextStory"));
            host.Tap("CloseButton");
            host.Tap("SkipButton");
            Assert.Equal("SelectCharacter", host.SceneName);
            Assert.Empty(Player.Stories["main_story_common"].Next);
            Assert.Contains("common_002", Player.Read);
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_select_chara_number"));
        }

        [Fact]
        public void BackFromMainFinishesTheStoryAndShowsTheNext()
        {
            Ready(at: "c1_102");
            Go("Story");
            host.Tap("StartButton");
            host.Tap("NormalRouteButton");
            BackFromMain(choice: 1);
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
            Ready(at: "c1_110");
            lock (host.Server.State.Sync) Player.Birthday = "1990-05-07";
            Post("user/status");
            Go("Story");
            host.Tap("StartButton");
            BackFromMain();
            Assert.Equal("StorySelectEnd", host.SceneName);

            host.Tap("NormalRouteButton");
            BackFromMain();
            Assert.Equal("MyPage", host.SceneName);
            Assert.Contains("The story greeted the ending", host.Screen());   // MyPage's end pop-up
            host.Tap("CloseButton");
            Assert.Contains("獲得愛心", host.Screen());   // the stress checks that now earn hearts
            host.Tap("RecoveryCloseButton");

            // The prologue's last story goes on to the character choice.
            lock (host.Server.State.Sync) Player.Stories["main_story_common"].Next = new() { "common_002" };
            NBPTMainSystem.isPrologue = true;
            var form = new WWWForm();
            form.AddField("scenarioID", "common_002");
            Post("user/scenario/start", form);
            host.Open("Main");
            BackFromMain();
            Assert.Equal("SelectCharacter", host.SceneName);
        }

        [Fact]
        public void AfterTheEndNoKeepsTheAffectionAndARereadResetsIt()
        {
            Ready(storyPoint: 14);
            lock (host.Server.State.Sync)
            {
                foreach (var s in host.Server.State.Stories.First(x => x.ID == Story1).Scenarios) Player.Read.Add(s.ID);
                Progress.Next.Clear();
            }
            Post("user/status");
            Go("Story");
            host.Tap("StartButton");
            host.Tap("NoButton");
            Assert.Equal(14, Progress.StoryPoint);

            host.Tap("StartButton");
            Yes();
            BackFromMain();
            Assert.Equal(1, Progress.StoryPoint);
        }

        [Fact]
        public void SideStoryEndIsFinishedByItsID()
        {
            Ready();
            NBPTMainSystem.isSideStoryPlay = true;
            NBPTMainSystem.sideStoryFinish_Post.sideStoryID = "intro_chara_01";
            Stopover.nextScene = "Story";
            host.Open("Stopover");
            Assert.Contains("intro_chara_01", Player.SideRead);
        }
    }
}
