/*
 * Drives the event screens end to end through the host. Each test starts a new player's first run,
 * taps objects by name, reads stories with ReadStory, and checks scene names, shown texts, static
 * scenario state and the server's player. The helpers chain: OpenEvent reaches the Event scene,
 * OnEventMain joins and picks the first route, ToSecondScenario reads that route's first scenario,
 * and ToEndRoute clears the second to reach EventEndRoute. Server-side player edits go through
 * Server, which holds the lock on the state's Sync object while it edits.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EventTests : HostTest
    {
        /// <summary>
        /// The first character's route, which DecideButton picks when no tab has been tapped; the
        /// later tests read its story points under this key.
        /// </summary>
        const string Route1 = "event_001_story_chara_01";
        /// <summary>
        /// Read afresh on each use, so asserts see the player as the last request left it.
        /// </summary>
        Player P => host.Server.State.Player;
        void Server(Action<Player> change) { lock (host.Server.State.Sync) change(P); }
        /// <summary>
        /// A missing object makes this throw instead of giving null, so the checks that an object
        /// is gone call host.Find directly.
        /// </summary>
        string Text(string name) => host.Find(name).GetComponent<Text>().text;

        // A new player's first run, then Event from the footer.
        void OpenEvent(int coin = 0, bool played = false) => FirstRun(p => { p.Coin = coin; if (played) p.EventsPlayed.Add("event_001"); }, "EventButton");

        // Joined, prologue read, the first character's route chosen.
        void OnEventMain(int coin = 0)
        {
            OpenEvent(coin);
            host.Tap("JoinButton");
            ReadStory();
            host.Tap("DecideButton");
        }

        // The route's first scenario read; the second, which needs story points, opens EventAffection.
        void ToSecondScenario(int coin = 0, Action<Player> setup = null)
        {
            OnEventMain(coin);
            host.Tap("NextButton");
            ReadStory();
            // The setup runs after the first scenario and before the second Next, so the points it
            // writes are what the next screen compares with its requirement.
            if (setup != null) Server(setup);
            host.Tap("NextButton");
        }

        void ToEndRoute(int coin, int storyPoint, params string[] cleared)
        {
            // A story point of 100 or more meets the requirement shown in the affection test
            // below, so ClearButton is there; the cleared ends feed the clear marks on the
            // EventEndRoute tabs.
            ToSecondScenario(coin, p => { p.Event.Stories[Route1].StoryPoint = storyPoint; p.EndsCleared.UnionWith(cleared); });
            host.Tap("ClearButton");
            ReadStory();
            Assert.Equal("EventEndRoute", host.SceneName);
        }

        [Fact]
        public void EventListFollowsTheTabAndJoiningPlaysThePrologue()
        {
            OpenEvent();
            Assert.Equal("Event", host.SceneName);
            // Before joining, the limit shows the event's full length counted from joining.
            Assert.Equal("期間：從參加開始3日0小時", Text("Limit"));
            host.Tap("Tab3");   // the third character's only event is out of time
            Assert.Equal("請等待配信開始", Text("ComingSoon"));
            // An out-of-time event leaves JoinButton shown but not interactable.
            Assert.False(host.Find("JoinButton").GetComponent<Button>().interactable);
            host.Tap("Tab1");
            Assert.Null(host.Find("ComingSoon"));
            host.Tap("JoinButton");

            Assert.Equal("Main", host.SceneName);
            Assert.Equal("event_001", P.Event.EventID);
            // Joining starts the prologue scenario as an event story, with EventRoute as the scene
            // to return to.
            Assert.Equal("event_001_pro_01", NBPTMainSystem.eventScenarioStart.eventScenarioID);
            Assert.True(NBPTMainSystem.isEventStoryPlay);
            Assert.Equal("EventRoute", ADVManager.returnScene);
        }

        [Fact]
        public void BackFromThePrologueTheChosenRouteOpensEventMain()
        {
            OpenEvent();
            host.Tap("JoinButton");
            ReadStory();
            Assert.Equal("EventRoute", host.SceneName);
            Assert.Contains("event_001_pro_01", P.Event.Read);
            Assert.Null(host.Find("Tab3"));   // no route of the third character in this event
            host.Tap("EventButton");
            // After joining, the limit counts down: three days minus the seconds the test has
            // taken is 2 days 23 hours and some minutes, shown as whole hours.
            Assert.Equal("參加中：離結束還有2日23小時", Text("Limit"));
            host.Tap("JoiningButton");   // no route chosen yet: back to the routes
            Assert.Equal("EventRoute", host.SceneName);
            host.Tap("Tab2");
            host.Tap("DecideButton");

            Assert.Equal("EventMain", host.SceneName);
            // The chosen route is kept both in PlayerPrefs and on the server's player.
            Assert.Equal("event_001_story_chara_02", PlayerPrefs.GetString("nbpt_event_route_id"));
            Assert.Equal("event_001_story_chara_02", P.Event.RouteStoryID);
            Assert.NotNull(host.Find("Chara2"));
            Assert.Null(host.Find("Chara1"));
            host.Tap("NextButton");
            ReadStory();
            // Ten mission points are written after the first scenario, before Next checks them;
            // the following screen shows whether the points are enough.
            Server(p => p.Event.Stories["event_001_story_chara_02"].MissionPoint = 10);
            host.Tap("NextButton");   // this route's second scenario needs mission points
            Assert.Equal("EventMission", host.SceneName);
            host.Tap("ClearButton");
            ReadStory();
            Assert.Equal("EventEndRoute", host.SceneName);
            Assert.Contains("ev001_c02_02", P.Event.Read);
        }

        [Fact]
        public void EventMainShowsTheRouteAndNextPlaysItsScenarios()
        {
            OnEventMain();
            Assert.Equal("Chapter 1", Text("HeadLine"));
            Assert.Equal("還有2日23小時", Text("LimitTime"));
            Assert.Equal("還有2日23小時", Text("ItemText"));
            host.Tap("NextButton");
            Assert.Equal("ev001_c01_01", NBPTMainSystem.eventScenarioStart.eventScenarioID);
            Assert.Equal("EventMain", ADVManager.returnScene);

            ReadStory();
            Assert.Equal("EventMain", host.SceneName);
            // Reading the first scenario gave the route 50 story points, half of the 100 that the
            // second needs.
            Assert.Equal(50, P.Event.Stories[Route1].StoryPoint);
            host.Tap("FAQButton");
            Assert.Equal("What is an event", Text("List/whatIsAnEvent/Title"));
            host.Tap("aboutTheEventBenefit");
            Assert.Equal("About the event benefit", Text("PopUpText"));
            host.Tap("BackButton");
            Assert.Equal("EventMain", host.SceneName);
            host.Tap("NextButton");
            Assert.Equal("EventAffection", host.SceneName);
            Assert.Equal("100", Text("Required"));
            Assert.Equal("50", Text("Current"));
            // At 50 of 100 there is no ClearButton; the points have to be refilled first.
            Assert.Null(host.Find("ClearButton"));
        }

        [Fact]
        public void AffectionRefilledWithGemsUnlocksTheScenario()
        {
            ToSecondScenario(coin: 1);
            host.Tap("ReplenishButton");
            Assert.True(host.Find("Replenish1").GetComponent<Button>().interactable);
            Assert.False(host.Find("Replenish2").GetComponent<Button>().interactable);   // one gem already covers the 50 missing
            host.Tap("Replenish1");
            host.Tap("YesButton");
            // One gem took the points from 50 to 150, so a single refill adds 100.
            Assert.Equal("150", Text("Now"));
            host.Tap("CloseButton");
            Assert.Null(host.Find("Replenish"));
            Assert.Equal("150", Text("Current"));
            Assert.Equal(0, P.Coin);
            host.Tap("ClearButton");

            // With the requirement met, ClearButton starts the second scenario straight away.
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("ev001_c01_02", NBPTMainSystem.eventScenarioStart.eventScenarioID);
            Assert.Equal("EventMain", ADVManager.returnScene);
        }

        [Fact]
        public void EndRouteTabsShowClearMarksAndTheMissionEndNeedsPoints()
        {
            ToEndRoute(1, 100, "ev001_c01_h");
            Assert.NotNull(host.Find("ClearIcon"));
            // The first tab's end was cleared, so it needs 0 points; the second tab, not cleared,
            // needs 100.
            Assert.Equal("需要點數\u30000", Text("NeedPoint/Text"));
            host.Tap("Tab2");
            Assert.Null(host.Find("ClearIcon"));
            Assert.Equal("需要點數\u3000100", Text("NeedPoint/Text"));
            host.Tap("DecideButton");

            Assert.Equal("EventEndMission", host.SceneName);
            Assert.Equal("100", Text("Required"));
            Assert.Equal("0", Text("Current"));
            host.Tap("ReplenishButton");
            host.Tap("Replenish1");
            host.Tap("YesButton");
            host.Tap("CloseButton");
            Assert.Null(host.Find("Replenish"));
            // One gem brings the mission points from 0 to the 100 required, so ClearButton
            // appears.
            Assert.Equal("100", Text("Current"));
            host.Tap("ClearButton");
            Assert.Equal("ev001_c01_n", NBPTMainSystem.eventScenarioStart.eventScenarioID);
        }

        [Fact]
        public void AfterTheEndingTheRewardsShowAndEventDataEndsTheEvent()
        {
            // 300 story points and no ends cleared: the first tab's end goes through
            // EventEndAffection.
            ToEndRoute(1, 300);
            host.Tap("DecideButton");
            Assert.Equal("EventEndAffection", host.SceneName);
            host.Tap("ClearButton");
            ReadStory();

            Assert.Equal("EventEndingAfter", host.SceneName);
            Assert.Equal("Ending 完成了", Text("ClearText"));
            string screen = host.Screen();
            Assert.Contains("Event clear reward", screen);
            Assert.Contains("Event special reward", screen);
            Assert.Contains("Ren 劇情回看特典", screen);
            // The ending-after screen leaves this flag at 1 in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_event_end_after_flag"));

            host.Tap("NextButton");
            host.Tap("AlbumButton");   // the Event page at the route's character: its ends replay once read
            Assert.True(host.Find("Event/Chara1/ev001_c01_h/New") != null && host.Find("Chara2") == null);
            Assert.Equal(0, ScenarioAlbunManager.retTab1No + ScenarioAlbunManager.retTab2No);   // used: the next visit opens the first tab
            host.Tap("ev001_c01_h");
            ReadStory();
            Assert.Equal("ScenarioAlbum", host.SceneName);
            Assert.Contains("ev001_c01_h", P.SideRead);
            Assert.Null(host.Find("ev001_c01_h/New"));
            Assert.False(NBPTMainSystem.isSideStoryPlay);   // the next event story is not taken for a side story
            host.Tap("EventButton");
            host.Tap("JoiningButton");
            host.Tap("DataButton");
            Assert.Equal("EventData", host.SceneName);
            Assert.Equal("Ichinose\u3000Ren", Text("Route"));
            host.Tap("AddPointButton");
            host.Tap("Replenish1");
            host.Tap("YesButton");
            host.Tap("CloseButton");
            // One gem refill on EventData adds 100 points, as on the affection screen.
            Assert.Equal("100", Text("Point"));
            host.Tap("CloseButton");
            // Ending the event clears the server's event, records it as played and empties the
            // saved route.
            host.Tap("EndButton");

            Assert.Equal("Event", host.SceneName);
            Assert.Null(P.Event);
            Assert.Contains("event_001", P.EventsPlayed);
            Assert.Equal("", PlayerPrefs.GetString("nbpt_event_route_id"));
            // Once the event is in EventsPlayed, the join price shown is 3 gems.
            Assert.Equal("3", Text("NeedCoin"));   // joining again now costs gems
        }

        [Fact]
        public void ShortOfGemsOpensThePurchasePopUp()
        {
            // Already played and no coins: joining costs 3 gems the player lacks.
            OpenEvent(played: true);
            Assert.Equal("3", Text("NeedCoin"));
            host.Tap("JoinButton");
            Assert.Equal("3個用掉參加", Text("Replenish/DecideButton/Text"));
            host.Tap("DecideButton");
            // The server refuses the join, so the player gets no event and the purchase pop-up
            // opens.
            Assert.Equal("short coin", NBPTMainSystem.eventStart.accept);
            Assert.NotNull(host.Find("PurchaseGems"));
            Assert.Null(P.Event);

            host.Tap("CloseButton");
            // With exactly 3 coins the join goes through, and the balance ends at 0.
            Server(p => p.Coin = 3);
            host.Tap("JoinButton");
            host.Tap("DecideButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal(0, P.Coin);

            ReadStory();
            host.Tap("DecideButton");
            host.Tap("DataButton");
            host.Tap("AddPointButton");
            Assert.NotNull(host.Find("PurchaseGems"));
            // With no coins left, AddPointButton opens the purchase pop-up instead of the refill
            // one.
            Assert.Null(host.Find("Replenish"));
        }

        [Fact]
        public void PastItsTimeLimitTheEventEndsAndNextGoesToMyPage()
        {
            OnEventMain();
            // Requests made before this point are skipped, so the final check looks only at what
            // Next sends.
            int before = host.Server.Requests.Length;
            DateTime now = DateTime.UtcNow;
            // The server clock is pinned one minute past the three days the event lasts from
            // joining.
            host.Server.State.UtcNow = () => now.AddDays(3).AddMinutes(1);
            host.Tap("NextButton");

            Assert.Equal("MyPage", host.SceneName);
            host.Tap("CloseNewsView");   // the forced notice comes first
            Assert.Contains("「Summer festival」", host.Screen());   // MyPage's event-ended notice
            Assert.Equal("", PlayerPrefs.GetString("nbpt_event_route_id"));
            Assert.Null(P.Event);
            Assert.Contains("event_001", P.EventsPlayed);
            // Past the limit, no event scenario is started; the player is sent to MyPage with the
            // event ended.
            Assert.DoesNotContain(host.Server.Requests.Skip(before), r => r.Contains("event/scenario/start"));
        }
    }
}
