/*
 * Exercises the home screen and the menus reached from it by driving the running game through the
 * host and then checking three things: the scene, the texts on screen, and the server's stored
 * player together with its log of answered requests. Most tests first call Returning, which starts
 * the game, edits the server's player and starts again, so that the second start behaves like a
 * player who has already played the opening stories. AtMyPage continues from there through Top and
 * the login bonus. Every edit of server data goes through Server, which holds the state's Sync
 * lock while the change runs.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HomeTests : HostTest
    {
        /// <summary>
        /// The server's own player record, so an assertion checks what the server stored rather
        /// than what the client shows.
        /// </summary>
        Player P => host.Server.State.Player;
        /// <summary>
        /// True when host.Find locates an object by that name or path; tests use it both for
        /// elements that must be shown and for elements that must be gone.
        /// </summary>
        bool On(string name) => host.Find(name) != null;
        /// <summary>
        /// Throws if the object is missing or has no Text component, so a wrong path fails the test
        /// loudly instead of comparing against null.
        /// </summary>
        string Text(string path) => host.Find(path).GetComponent<Text>().text;
        /// <summary>
        /// Requests are logged as "POST path status", so only calls the server answered with 200
        /// are counted; for example, Count("user/loginbonus/add") matches "POST user/loginbonus/add
        /// 200" and nothing else.
        /// </summary>
        int Count(string request) => host.Server.Requests.Count(r => r == "POST " + request + " 200");
        /// <summary>
        /// Resolves a system text in the language the game picks itself, so the expected dialog
        /// text matches whatever language the game is running in.
        /// </summary>
        static string Etc(SystemTextManager.SystemLanguage text) => SystemTextManager.GetSystemTextAutoLanguageSelect(text);
        /// <summary>
        /// Runs the change under State.Sync so that it cannot interleave with the server handling a
        /// request from the game.
        /// </summary>
        void Server(Action<GameState> change) { lock (host.Server.State.Sync) change(host.Server.State); }

        // A player who has played the prologue and the common story starts the game again: it opens at Top.
        void Returning()
        {
            // The first start creates the player on the server; the player must exist before the
            // stories below can be marked.
            host.Start();
            Server(s =>
            {
                // The first two stories: each scenario is added to Read and Next is cleared, so
                // neither story has a scenario left pending.
                foreach (var story in s.Stories.Take(2))
                {
                    P.Read.UnionWith(story.Scenarios.Select(c => c.ID));
                    P.Stories[story.ID].Next.Clear();
                }
                P.SideRead.Add("main_digest_01");
            });
            // The second start reads the edited player, which is why it opens at Top.
            host.Start();
        }

        // Top's tap, then the day's login bonus, closed back to the home screen.
        void AtMyPage()
        {
            Returning();
            host.Tap("StartButton");
            host.Tap("CloseButton");
            Assert.Equal("MyPage", host.SceneName);
        }

        [Fact]
        public void TopLeadsIntoTheHomeScreenWithThePlayersData()
        {
            Returning();
            // Remembers how many requests exist so that only the requests caused by the tap below
            // are compared.
            int before = host.Server.Requests.Length;
            host.Tap("StartButton");
            // Split(' ')[1] keeps only the path of each entry, and the whole sequence is joined
            // into one string so that order counts as well: both login bonus calls and present/use
            // come before the two user/status calls at the end.
            Assert.Equal("time/get character/get user/sidestory/get user/storystatus/get user/homevoice/get shopitem/get info/get banner/get user/present/get event/get "
                + "user/story/get user/loginbonus/get user/loginbonus/add user/present/use user/status user/status",
                string.Join(" ", host.Server.Requests.Skip(before).Select(r => r.Split(' ')[1])));
            host.Tap("CloseButton");
            // Gem reads "0" because the registration presents are still waiting in the mail box,
            // while Heart must equal the server's point total after the day's bonus.
            Assert.Equal(("0", P.Point.ToString(), "5", "5"), (Text("Gem"), Text("Heart"), Text("StoryGauge"), Text("MiniGameGauge")));
            Assert.False(On("PageNameUI"));
            Assert.EndsWith("it's Ren.", Text("Comment"));
            // voicename holds the last voice played; its prefix tells which character's home voice
            // it was.
            Assert.StartsWith("home_chara_01_", AudioManager.voicename);

            // Switching the character changes the comment and the voice together.
            host.Tap("NextCharacter");
            Assert.EndsWith("it's Minato.", Text("Comment"));
            Assert.StartsWith("home_chara_02_", AudioManager.voicename);

            host.Tap("Banner");
            Assert.Equal("Gacha", host.SceneName);
            // The first banner leads to Gacha opened on tab 0.
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<TabManager>().tabNo);   // chara_01's tab
        }

        [Fact]
        public void TheOtherBannersOpenTradeAndEventAndALaterVisitSkipsTheBonus()
        {
            AtMyPage();
            host.Tap("Banner/Next");
            // The wait lets the slide finish, so the tap below hits the second banner rather than
            // the first.
            host.Wait(1.1f);   // the slide
            host.Tap("Banner");
            Assert.Equal("Trade", host.SceneName);
            Assert.Equal(0, UnityEngine.Object.FindObjectOfType<TabManager>().tabNo);   // chara_01's tab

            // An event story read past the event's time: Stopover ends the event and goes on to MyPage, a later visit.
            host.Tap("EventButton");
            host.Tap("JoinButton");
            // Moves the server clock past the event's limit after joining, so the story below is
            // finished after the event's time has run out.
            host.MoveServerClock(3 * 1440 + 1);
            ReadStory();
            Assert.Equal("MyPage", host.SceneName);
            // TakeLast(3) checks the last three requests in order: the event ends before the time
            // and status refresh of the home screen.
            Assert.Equal(new[] { "POST event/end 200", "POST time/get 200", "POST user/status 200" }, host.Server.Requests.TakeLast(3));
            host.Tap("CloseButton");   // the event's end notice
            host.Tap("EventBanner");
            Assert.Equal("Event", host.SceneName);
        }

        [Fact]
        public void TheDaysLoginBonusIsClaimedAndTheVideoAddsOneMoreOnce()
        {
            Returning();
            host.Tap("StartButton");
            // A returning player's first tap of the day lands on the bonus scene, and the day is
            // already counted and paid by the server.
            Assert.Equal("LoginBonus", host.SceneName);
            Assert.Equal(1, P.LoginDay);
            // Status 0 is the value every present reaches after ReceiveAll in the mail test; the
            // bonus present is therefore received at once.
            Assert.Equal(0, P.Presents.Single(x => x.TemplateID == "loginbonus_day1").Status);
            Assert.Equal(1, P.Point);
            Assert.Equal("1 hearts", Text("Today/Text"));
            // Reads slots Day1 to Day6, the six days after today, in order.
            Assert.Equal("×2 ×3 ×4 ×5 ×6 ×1", string.Join(" ", Enumerable.Range(1, 6).Select(d => Text("NextDays/Day" + d + "/Num"))));

            // The video reward is its own present, received at once, and it adds one more heart on
            // top of the day's heart.
            host.Tap("GetMore");
            Assert.Equal(2, P.Point);
            Assert.Equal(0, P.Presents.Single(x => x.TemplateID == "login_reward_item001").Status);
            Assert.Equal("1 heart", Text("WatchedPOP/Text"));
            Assert.False(On("WatchPOP"));

            host.Tap("CloseButton");
            host.Tap("LoginBonusButton");
            // Reopening the bonus from the home button does not post add again, and the video
            // offer is gone, so the extra heart can be had only once a day.
            Assert.Equal(1, Count("user/loginbonus/add"));
            Assert.False(On("GetMore"));
        }

        [Fact]
        public void PastTheFixedWeekTheLoginBonusLoops()
        {
            Returning();
            // Sets day 9 so that this start becomes day 10, which is past the fixed first week.
            Server(s => P.LoginDay = 9);
            host.Tap("StartButton");
            Assert.Equal(10, P.LoginDay);
            Assert.Equal("3 hearts", Text("Today/Text"));
            // Day 10 pays 3 and days 11 to 16 pay 1, 2, 3, 1, 2, 3, so after the first week the
            // bonus repeats with a period of three days.
            Assert.Equal("×1 ×2 ×3 ×1 ×2 ×3", string.Join(" ", Enumerable.Range(1, 6).Select(d => Text("NextDays/Day" + d + "/Num"))));
        }

        [Fact]
        public void TheMailBoxReceivesOneAndThenAll()
        {
            Returning();
            host.Tap("StartButton");
            host.Tap("CloseButton");
            // The mark flags presents not yet received.
            Assert.True(On("MailButton/icon_surprisedmark"));

            host.Tap("MailButton");
            Assert.Equal(new[] { "30 gems", "10 hearts" }, Rows().Select(r => r.DescriptionText.text));   // the registration presents
            Assert.False(On("NoUnreceivedText"));
            // Receives only the first row, the 30 gems; the Gem text updates at once and one row
            // is left.
            Tap(Rows()[0].recieveButton);
            Assert.Equal(30, P.Coin);
            Assert.Equal("30", Text("Gem"));
            Assert.Single(Rows());

            host.Tap("ReceiveAll");
            Assert.All(P.Presents, x => Assert.Equal(0, x.Status));
            // One heart from the day's login bonus plus the 10-heart present.
            Assert.Equal(1 + 10, P.Point);
            Assert.Equal("11", Text("Heart"));
            Assert.Empty(Rows());
            Assert.False(On("MailButton/icon_surprisedmark"));

            host.Tap("HistoryTab");
            // The history lists three received rows, and none of them shows an active receive
            // button.
            Assert.Equal(3, Rows().Length);
            Assert.All(Rows(), r => Assert.False(r.recieveButton.gameObject.activeSelf));
        }

        /// <summary>
        /// GetComponentsInChildren leaves out inactive objects by default, so hidden rows are not
        /// counted.
        /// </summary>
        MailItemScript[] Rows() => host.Find("MailScroll").GetComponentsInChildren<MailItemScript>();
        /// <summary>
        /// host.Tap works by name and rows share names, so the target is renamed to a unique name
        /// for the tap and then renamed again so that a later call doesn't find the same "tapped"
        /// object.
        /// </summary>
        void Tap(Component c) { c.gameObject.name = "tapped"; host.Tap("tapped"); c.gameObject.name = "done"; }

        [Fact]
        public void NewsShowsAForcedNoticeOnceThenTabsWithReadMarks()
        {
            Returning();
            host.Tap("StartButton");
            host.Tap("CloseButton");
            // The forced notice opens by itself on the first home visit.
            Assert.Equal("Display bug fixed", Text("InfoTitle"));
            host.Tap("DontDisplay");
            host.Tap("CloseNewsView");
            Assert.False(On("NewsViewCanvas"));
            // The checkbox is stored in PlayerPrefs under the notice's key; the last steps of this
            // test show that the choice holds on a later visit.
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_info_id_2"));
            // Dismissing the notice does not mark news as read; the news button is still flagged.
            Assert.True(On("NewsButton/icon_surprisedmark"));

            host.Tap("NewsButton");
            Assert.True(On("icon_update_surprisedmark"));
            Assert.False(On("icon_bug_surprisedmark"));
            var rows = host.Find("NewsScroll").GetComponentsInChildren<Button>();
            // The second row's date is CreatedAt.Date moved back two days, so its time part is
            // always 00:00:00.
            Assert.Equal(new[] { "要進行壓力檢測嗎？", "Service started\n" + P.CreatedAt.Date.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") },
                rows.Select(r => r.transform.Find("MainText").GetComponent<Text>().text));
            Assert.NotNull(rows[1].transform.Find("banner"));
            Tap(rows[1]);
            Assert.Equal("Service started.", Text("InfoText"));
            // Only the forced notice offers the don't-display option; an opened row does not.
            Assert.False(On("DontDisplay"));
            host.Tap("CloseNewsView");
            // Opening a row clears both the news button's mark and that row's own mark.
            Assert.False(On("NewsButton/icon_surprisedmark"));
            Assert.False(On("NewsScroll/Content/Banner_News_M(Clone)/icon_ surprisedmark"));
            host.Tap("BugTab");
            // The bug tab lists the forced notice; the first line of the row's text is its title.
            Assert.Equal("Display bug fixed", host.Find("NewsScroll").GetComponentInChildren<Text>().text.Split('\n')[0]);

            // Back on the home screen the forced notice is not shown again.
            host.Tap("MenuButton");
            host.Tap("MyPageButton");
            Assert.False(On("NewsViewCanvas"));
        }

        [Fact]
        public void HelpAndFaqOpenTheirTexts()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("HelpButton");
            Assert.Equal("Story gauge", Text("List/storyGauge/Title"));
            host.Tap("storyGauge");
            Assert.Equal(("Story gauge", "Story gauge"), (Text("PopUpTitle"), Text("PopUpText")));
            // A help page shows the help header and the page name only, without the status bar.
            Assert.True(On("Header/help") && On("Header/PageNameOnlyUI") && !On("Header/StatusUI"));
            host.Tap("ToiawaseButton");
            Assert.True(On("ToiawasePopUp"));

            host.Tap("Footer/MenuButton");
            host.Tap("FAQButton");
            host.Tap("aboutGacha");
            Assert.Equal("About gacha", Text("PopUpTitle"));
        }

        [Fact]
        public void FreeGemsVideoGivesAFragmentThenCoolsDown()
        {
            AtMyPage();
            host.Tap("FREEButton");
            // Opening the free-gems screen plays the character's ad voice, and the counter shows
            // zero fragments.
            Assert.Equal("cm_chara_01", AudioManager.voicename);
            Assert.True(On("Fragments/Fragment0") && On("CharaLayer/Comment1") && !On("CharaLayer/Comment2"));

            host.Tap("WatchButton");
            Assert.Equal(1, P.CoinFragments);
            // One watched video moves the counter from Fragment0 to Fragment1 and shows the small
            // popup.
            Assert.True(On("Fragments/Fragment1") && !On("Fragments/Fragment0"));
            Assert.True(On("PopUp_SS") && !On("PopUp_L"));
            Assert.False(On("WatchButton"));
            // The watch button disappears and the cooldown counter appears in its place.
            Assert.Equal("00 小时 59 分", Text("TimeFrame/Text"));
            Assert.True(On("CoolTimeLayer/CoolComment1"));
        }

        [Fact]
        public void TheFifthFragmentMakesAGemAndTheCoolDownOutlastsTheScreen()
        {
            AtMyPage();
            // Four fragments plus the one from the video make five, which turns into one gem.
            Server(s => P.CoinFragments = 4);
            host.Tap("FREEButton");
            host.Tap("WatchButton");
            Assert.Equal((1, 0), (P.Coin, P.CoinFragments));
            Assert.True(On("PopUp_L") && !On("PopUp_SS"));
            // The large popup shows the gem count before and after, 0 and 1.
            Assert.Equal(("0", "1"), (Text("PopUp_L/Left"), Text("PopUp_L/Right")));

            // Leaving and reopening the screen keeps the cooldown: the cooldown voice plays and
            // the watch button stays hidden.
            host.Tap("MenuButton");
            host.Tap("FREEButton");
            Assert.Equal("cm_chara_01_cooltime", AudioManager.voicename);
            Assert.False(On("WatchButton"));
            Assert.True(On("TimeFrame"));
        }

        [Fact]
        public void ProfileShowsNameIdBirthdayAndEachRoute()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("MyDateButton");
            // The name is shown as last name, a space, then first name.
            Assert.Equal(P.LastName + " " + P.FirstName, Text("UserName"));
            Assert.Equal(P.UserID.ToString(), Text("ID"));
            Assert.Equal("未登錄", Text("Birthday"));
            // The third character's route line, with its episode and trust value.
            Assert.Equal("劇情　　　：Episode 1\n信賴度：0", Text("Chara3"));
        }

        [Fact]
        public void NameChangeSavesTheNameAndRefusesAnEmptyOne()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("ChangeNameButton");
            host.Type("LastName", "Sato");
            host.Type("FirstName", "");
            // The wait gives the UI a frame to update the button's interactable state before it is
            // read.
            host.Wait(0.1f);
            Assert.False(host.Find("EnterButton").GetComponent<Button>().interactable);
            host.Tap("EnterButton");
            // The tap on the disabled button posts nothing, so the only save is the one made at
            // the first start.
            Assert.Equal(1, Count("user/name/save"));   // the first start's

            host.Type("FirstName", "Hanakoko");
            host.Wait(0.1f);
            // The field keeps five characters, so "Hanakoko" is stored as "Hanak".
            Assert.Equal("Hanak", host.Find("FirstName").GetComponent<InputField>().text);
            host.Tap("EnterButton");
            Assert.Equal(("Sato", "Hanak"), (P.LastName, P.FirstName));
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.nameChangeCompleted), Text("Dialog/Close_SS/Text"));
            host.Tap("CloseButton");
            // Closing the dialog stays on the name screen.
            Assert.Equal("ChangeName", host.SceneName);
        }

        [Fact]
        public void AfterStoryTenOfStageOneTheBirthdayIsAskedWithLeapYearDaysThenTheStoryGoesOn()
        {
            Returning();
            // Sets the next scenario of stage one to its tenth episode, which the story screen
            // shows below.
            Server(s => P.Stories["main_story_chara_1"].Next = new() { "c1_110" });   // as after nine plays
            host.Tap("StartButton");
            host.Tap("CloseButton");
            host.Tap("StoryButton");
            Assert.Equal("Episode 10", Text("NextStory"));
            host.Tap("StartButton");
            ReadStory();
            Assert.Equal("BirthDayRegist", host.SceneName);
            // The birthday screen comes before the finish: c1_110 is not yet in Read.
            Assert.DoesNotContain(P.Read, x => x == "c1_110");

            host.Tap("CloseButton");
            // Counts days as the dropdown's options less one; the years are counted the same way,
            // so N − 1920 when the current year is N.
            int Days() => host.Find("DropdownDay").GetComponent<Dropdown>().options.Count - 1;
            Assert.Equal(DateTime.Now.Year - 1920, host.Find("DropdownYear").GetComponent<Dropdown>().options.Count - 1);
            host.Type("DropdownYear", "2000年");
            // Before a month is chosen, there are no days.
            Assert.Equal(0, Days());
            host.Type("DropdownMonth", "2月");
            // 2000 is a leap year (divisible by 400), so February has 29 days, 1999 gives 28 and
            // April gives 30.
            Assert.Equal(29, Days());
            host.Type("DropdownYear", "1999年");
            Assert.Equal(28, Days());
            host.Type("DropdownMonth", "4月");
            Assert.Equal(30, Days());
            host.Wait(0.1f);
            // Without a day chosen, Decide stays disabled.
            Assert.False(host.Find("DecideButton").GetComponent<Button>().interactable);
            host.Type("DropdownYear", "1990年");
            host.Type("DropdownMonth", "5月");
            host.Type("DropdownDay", "7日");
            host.Wait(0.1f);
            host.Tap("DecideButton");
            // Stored as yyyy-MM-dd.
            Assert.Equal("1990-05-07", P.Birthday);
            Assert.Equal("StorySelectEnd", host.SceneName);   // the endings come next
            Assert.Contains("c1_110", P.Read);
            // The story gauge is one less than the 5 a returning player's home screen shows,
            // because one story was played.
            Assert.Equal(4, NBPTMainSystem.storyGauge);
        }

        [Fact]
        public void ChoosingARouteCharacterSavesItAndStartsItsStory()
        {
            AtMyPage();
            // Nothing here leads a player past the prologue back to SelectCharacter: the scene change a screen's button would make.
            UnityEngine.Object.FindObjectOfType<ChangeSceneAsync>().LoadSceneAsync("SelectCharacter");
            // Settle lets the asynchronous scene load finish before the next tap.
            host.Settle();
            host.Tap("CloseButton");   // the first visit's notice
            host.Tap("Chara2");
            host.Tap("YesButton");
            // The choice is kept both in the static field and in PlayerPrefs.
            Assert.Equal((2, 2), (NBPTMainSystem.selectCharaNumber, PlayerPrefs.GetInt("nbpt_select_chara_number")));
            Assert.Equal("Story", host.SceneName);
            Assert.Equal("c2_101", NBPTMainSystem.scenarioStart.scenarioID);
            // The last entry of the return stack is the character scene, which is where the story
            // goes back to.
            Assert.Equal("SelectCharacter", ChangeSceneAsync.returnSceneName.Last());
        }

        [Fact]
        public void CharacterIntroductionChoosesARouteAndStartsTheSideStoryInMain()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("CharacterIntroductionButton");
            host.Tap("Tab3");
            host.Tap("RouteButton");
            host.Tap("YesButton");
            // Tab3's route button selects character 3.
            Assert.Equal(3, NBPTMainSystem.selectCharaNumber);

            host.Tap("ReadButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("intro_chara_03", NBPTMainSystem.sideStoryStart.sideStoryID);
            Assert.True(NBPTMainSystem.isSideStoryPlay);
            Assert.Equal(2, CharacterIntroductionScript.retTab1No);
            // The tab and the scene to return to are recorded before Main starts.
            Assert.Equal("CharacterIntroduction", ADVManager.returnScene);
        }

        [Fact]
        public void CharacterIntroductionsSideStoryIsFinishedSoAnEventJoinPlaysThePrologue()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("CharacterIntroductionButton");
            host.Tap("ReadButton");
            host.Wait(1);
            host.Tap("TapButton");
            Assert.Equal("CharacterIntroduction", host.SceneName);
            // The default tab plays the first character's introduction; finishing it returns to
            // the introduction screen and records it in SideRead.
            Assert.Contains("intro_chara_01", P.SideRead);

            host.Tap("EventButton");
            host.Tap("JoinButton");
            host.Wait(1);
            host.Tap("TapButton");
            // The event's prologue plays in Main and ends on EventRoute.
            Assert.Equal("EventRoute", host.SceneName);
        }

        [Fact]
        public void DataTransferSetsAPasswordThenShowsAndCopiesTheCode()
        {
            AtMyPage();
            host.Tap("MenuButton");
            host.Tap("DateTransferButton");
            host.Tap("CreateCodeButton");
            host.Type("CreateCodeCanvas/Password", "abc123");
            host.Type("CreateCodeCanvas/PasswordRetype", "abc123");
            host.Tap("CreateCodeCanvas/DecideButton");
            // Six characters are refused with the 8 to 12 character rule.
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.pleaseInputUsingMoreThan8CharactersButLessThan12), Text("Dialog/OK/Text"));
            host.Tap("OKButton");
            // The refusal happens in the client: no save request is sent.
            Assert.Equal(0, Count("transfer/password/save"));

            host.Type("CreateCodeCanvas/Password", "abcd1234");
            host.Type("CreateCodeCanvas/PasswordRetype", "abcd1234");
            host.Tap("CreateCodeCanvas/DecideButton");
            Assert.Equal("abcd1234", P.Password);
            // The screen shows the server's transfer code next to the password.
            Assert.Equal((P.TransferCode, "abcd1234"), (Text("CreatedCodeCanvas/Code"), Text("CreatedCodeCanvas/PassWord")));
            host.Tap("CopyButton");
            Assert.Equal(P.TransferCode, UniClipboard.GetText());
            host.Tap("OKButton");
            host.Tap("CreatedCodeCanvas/CloseButton");
            // Once a password exists, the create button no longer appears.
            Assert.False(On("CreateCodeButton"));

            host.Tap("ConfirmCodeButton");
            host.Type("ConfirmCodeCanvas/Password", "abcd1235");
            host.Tap("ConfirmCodeCanvas/DecideButton");
            // A wrong password gets the mismatch message, and the code is shown only after the
            // right one is entered.
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.itIsADifferentPasswordPleaseEnterTheCorrectPassword), Text("Dialog/OK/Text"));
            host.Tap("OKButton");
            host.Type("ConfirmCodeCanvas/Password", "abcd1234");
            host.Tap("ConfirmCodeCanvas/DecideButton");
            Assert.Equal(P.TransferCode, Text("CreatedCodeCanvas/Code"));
        }

        [Fact]
        public void ClearingTheCacheDownloadsTheAssetsAgain()
        {
            AtMyPage();
            // Counts the asset downloads so far, so the assertion below can see exactly one more.
            int downloads = Count("asset/get");
            host.Tap("MenuButton");
            host.Tap("ClearCacheButton");
            host.Tap("YesButton");
            Assert.Equal("Top", host.SceneName);
            // Clearing the cache returns to Top and downloads the assets again.
            Assert.Equal(downloads + 1, Count("asset/get"));
            // At least four files are written back into the Cache folder.
            Assert.True(System.IO.Directory.GetFiles(System.IO.Path.Combine(host.DataFolder, "Cache")).Length >= 4);
            Assert.NotEqual("", PlayerPrefs.GetString("nbpt_timestamp_ja"));
        }

        [Fact]
        public void ADeviceClockAheadOfTheServerSendsTheHomeBackToTop()
        {
            Returning();
            // Wraps the old clock delegate so the server runs 20 minutes behind, which puts the
            // device ahead; now is captured first, because reading s.UtcNow inside the new lambda
            // would call itself.
            Server(s => { var now = s.UtcNow; s.UtcNow = () => now().AddMinutes(-20); });
            host.Tap("StartButton");
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.timeIsOutOfOrder), Text("Dialog/OK/Text"));
            host.Tap("OKButton");
            Assert.Equal("Top", host.SceneName);
            // The start is refused before any login bonus is added.
            Assert.Equal(0, Count("user/loginbonus/add"));
        }

        [Fact]
        public void AnEventWhoseTimeRanOutIsEndedAndNoticedOnTheHomeScreen()
        {
            Returning();
            Server(s =>
            {
                var e = s.Events[0];
                // LimitTime is used as seconds: the event was joined LimitTime plus 60 seconds
                // ago, so it ran out a minute ago.
                P.Event = new EventProgress { EventID = e.ID, JoinedAt = s.Now.AddSeconds(-e.LimitTime - 60) };
                // Each event story gets progress whose next scenario is its first one.
                foreach (var story in e.Stories) P.Event.Stories[story.ID] = new StoryProgress { StoryID = story.ID, Next = { story.First } };
            });
            host.Tap("StartButton");
            Assert.Null(P.Event);
            // The start itself ends the event on the server and records it as played.
            Assert.Contains("event_001", P.EventsPlayed);
            host.Tap("CloseButton");
            host.Tap("CloseNewsView");   // the forced notice comes first
            Assert.Equal("「Summer festival」的時間已經結束了。", Text("Dialog/Close_SS/Text"));
            // After its notice has been shown, the stored limit-over pref is empty.
            Assert.Equal("", PlayerPrefs.GetString("nbpt_event_limit_over"));
        }
    }
}
