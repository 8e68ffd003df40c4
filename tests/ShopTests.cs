/*
 * Tests the gacha, trade and gem-shop screens by driving the game with taps and waits, then
 * checking both the screen and the server's player and request log. Every test first calls Enter,
 * which runs a new player's first run with an optional setup of the server's player and goes from
 * MyPage to the Gacha or Trade scene. Enter then records how many requests the server has logged,
 * and Posts counts only later POSTs, so setup and navigation traffic never reaches a test's
 * counts. Tests that change the server's player after entering take the state's Sync lock, which
 * leaves the game with a stale count that the server then refuses.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests : HostTest
    {
        /// <summary>
        /// Length of the server's request log when Enter finished; Posts skips this many entries.
        /// It stays zero until Enter runs, so before that Posts would count the whole log.
        /// </summary>
        int entered;

        // A new player's first run, then MyPage (which fetches the status) and its footer's Gacha or its trade banner.
        void Enter(string scene, Action<Player> setup = null)
        {
            FirstRun(setup, "MyPageButton");
            // Trade is reached by moving the banner to its next slide and waiting out the slide
            // before tapping it; Gacha is reached from the footer's button instead.
            if (scene == "Trade")
            {
                host.Tap("Banner/Next");
                host.Wait(1.1f);   // the slide
            }
            host.Tap(scene == "Trade" ? "Banner" : "GachaButton");
            Assert.Equal(scene, host.SceneName);
            // Taken after the scene check, so requests the scene makes while opening are excluded
            // from Posts as well.
            entered = host.Server.Requests.Length;
        }

        Player Player => host.Server.State.Player;
        /// <summary>
        /// The trailing space in the match keeps a URL from also counting longer URLs that merely
        /// start with it.
        /// </summary>
        int Posts(string url) => host.Server.Requests.Skip(entered).Count(r => r.StartsWith("POST " + url + " "));
        string Text(string name) => host.Find(name).GetComponentInChildren<Text>().text;
        /// <summary>
        /// Reads the Text component of the pop-up's direct child named Text, which is where the
        /// YesNo and OK pop-ups put their message.
        /// </summary>
        string Said(string popup) => host.Find(popup).transform.Find("Text").GetComponent<Text>().text;
        T[] Listed<T>(string popup) => host.Find(popup).GetComponentsInChildren<T>();
        /// <summary>
        /// Titles of the gem shop's PurchaseItem entries, in the order they appear under the
        /// pop-up.
        /// </summary>
        string[] Products() => Listed<PurchaseItem>("PurchaseGemsPOP").Select(p => p.titleText.text).ToArray();
        (string, string, string, string) Counts() => (Text("ScoreLeft"), Text("ScoreRight"), Text("OneDrawButton"), Text("AllDrawButton"));

        // ---- gacha ----

        [Fact]
        public void GachaDrawsOneThenAllAndAPrizeOpensItsSideStory()
        {
            // With 12 gems, tab one shows 0 of 4 prizes drawn, a single draw at 3 and draw-all at
            // 4 x 3 = 12; tab three has 2 prizes at 5, so draw-all there is 2 x 5 = 10.
            Enter("Gacha", p => p.Coin = 12);
            Assert.Equal(("0", "4", "3個", "12個"), Counts());
            host.Tap("Tab3");
            Assert.Equal(("0", "2", "5個", "10個"), Counts());
            host.Tap("Tab1");

            // One draw lists one prize, moves the score to 1 of 4 and lowers draw-all to 3 prizes
            // left x 3 = 9.
            host.Tap("OneDrawButton");
            Assert.Single(Listed<GachaItemScript>("DrawItemListPOPUP"));
            Assert.Equal(("1", "4", "3個", "9個"), Counts());
            host.Tap("CloseButton");

            // Draw-all costs the prizes left times the price: 3 x 3 = 9, all the gems there are.
            host.Tap("AllDrawButton");
            Assert.Equal(3, Listed<GachaItemScript>("DrawItemListPOPUP").Length);
            // Every prize is drawn, so both prices read zero and draw-all is disabled; each of the
            // four draws used one gacha_ present, which is now at Status 0.
            Assert.Equal(("4", "4", "0個", "0個"), Counts());
            Assert.False(host.Find("AllDrawButton").GetComponent<Button>().interactable);
            Assert.Equal(0, Player.Coin);
            Assert.Equal(4, Posts("user/present/use"));
            Assert.Equal(4, Player.Presents.Count(p => p.TemplateID.StartsWith("gacha_") && p.Status == 0));
            host.Tap("CloseButton");

            // The prize list shows all four with enabled buttons; tapping the first plays its side
            // story in Main, with Gacha set as the scene to return to.
            host.Tap("ItemListButton");
            GachaItemScript[] prizes = Listed<GachaItemScript>("ItemListPOPUP");
            Assert.Equal(4, prizes.Length);
            Assert.All(prizes, p => Assert.True(p.button.interactable));
            host.Tap(prizes[0].name);
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("Gacha", ADVManager.returnScene);
            Assert.True(NBPTMainSystem.isSideStoryPlay);
            Assert.StartsWith("gacha_ss_chara_0", NBPTMainSystem.sideStoryStart.sideStoryID);
        }

        [Fact]
        public void AGachaPrizesSideStoryIsFinishedBackInTheGacha()
        {
            // Three gems pay for exactly one draw; the drawn prize is tapped, the story's line is
            // tapped through after a one-second wait, and play returns to Gacha.
            Enter("Gacha", p => p.Coin = 3);
            host.Tap("OneDrawButton");
            host.Tap("EnableGachaItem(Clone)");
            host.Wait(1);
            host.Tap("TapButton");
            Assert.Equal("Gacha", host.SceneName);
            // The server has recorded the story as read, and the side-story flag is cleared so
            // later scenes are not treated as side stories.
            Assert.Contains(NBPTMainSystem.sideStoryStart.sideStoryID, Player.SideRead);
            Assert.False(NBPTMainSystem.isSideStoryPlay);
        }

        [Fact]
        public void GachaWithTooFewGemsOpensTheGemShopInstead()
        {
            // Two gems are below the single price of 3, so each draw button in turn opens the gem
            // shop showing the current count instead of a draw.
            Enter("Gacha", p => p.Coin = 2);
            foreach (string draw in new[] { "AllDrawButton", "OneDrawButton" })
            {
                host.Tap(draw);
                Assert.NotNull(host.Find("PurchaseGemsPOP"));
                Assert.Equal("所持鑽石：2個", Text("PurchaseText"));
                Assert.Null(host.Find("DrawItemListPOPUP"));
                host.Tap("CloseButton");
            }
            // The server's gem check is never reached, because the game stops both draws before
            // posting.
            Assert.Equal(0, Posts("user/gacha/play"));
        }

        // The game's gem count is stale (spent on another device): the server refuses the draw, and
        // after "No" on the retry question the manager must see the failure and draw nothing.
        [Fact]
        public void GachaRefusedByTheServerDrawsNothing()
        {
            Enter("Gacha", p => p.Coin = 3);
            // The game loaded 3 gems and still allows the draw; only the server sees zero and
            // refuses it.
            lock (host.Server.State.Sync) Player.Coin = 0;
            host.Tap("OneDrawButton");
            Assert.Equal("Could not connect to the network do you want to reconnect", Said("YesNo"));
            host.Tap("NoButton");
            Assert.Null(host.Find("DrawItemListPOPUP"));
            // After "No", neither the prize fetch nor the present use is posted, and the player
            // owns no gacha prize.
            Assert.Equal(0, Posts("user/gacha/get") + Posts("user/present/use"));
            Assert.Empty(Player.GachaOwned);
            // The event system object is active again once the refused draw is dismissed.
            Assert.True(NBPTMainSystem.eventSystemObj.activeSelf);
        }

        // ---- trade ----

        [Fact]
        public void TradeSpendsHeartsAndItsSideStoryOpensMain()
        {
            // 32 hearts against the first item's cost of 10; a confirmed trade leaves 32 - 10 = 22
            // on screen and on the server.
            Enter("Trade", p => p.Point = 32);
            Assert.Equal("10個", Text("NeedPoint"));
            Assert.Equal("32個", Text("Current"));
            host.Tap("TradeButton");
            Assert.Equal("Ren's day off 要交易嗎？", Said("YesNo"));
            host.Tap("YesButton");

            Assert.Equal("Ren's day off", host.Find("POPUP").GetComponentInChildren<GachaItemScript>().titleText.text);
            Assert.Equal("22個", Text("Current"));
            Assert.Equal(22, Player.Point);
            Assert.Contains("shop_ss_chara_01", Player.SideOwned);
            // The limit (one) is reached: the album button replaces the trade button.
            Assert.NotNull(host.Find("CheckButton"));
            Assert.Null(host.Find("TradeButton"));

            // A second trade: its "Read" starts its own story, once.
            host.Tap("CloseButton");
            // The item on the second tab is traded, and its side story button starts that story in
            // Main, returning to ScenarioAlbum.
            host.Tap("Tab2");
            host.Tap("TradeButton");
            host.Tap("YesButton");
            host.Tap("SideStoryButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Equal("ScenarioAlbum", ADVManager.returnScene);
            // Exactly one side-story start is posted for this trade.
            Assert.Equal(1, Posts("user/sidestory/start"));
            Assert.Equal("shop_ss_chara_02", NBPTMainSystem.sideStoryStart.sideStoryID);
        }

        [Fact]
        public void TradeIsRefusedWhenHeartsAreShort()
        {
            // 7 hearts are below the first item's 10, so its trade button is disabled and tapping
            // it asks nothing.
            Enter("Trade", p => p.Point = 7);
            Assert.False(host.Find("TradeButton").GetComponent<Button>().interactable);
            host.Tap("TradeButton");
            Assert.Null(host.Find("YesNo"));

            // The next item costs 5, which 7 hearts cover, so its trade button is enabled.
            host.Tap("RightButton");
            Assert.Equal("5個", Text("NeedPoint"));
            Assert.True(host.Find("TradeButton").GetComponent<Button>().interactable);

            // Hearts spent elsewhere: the server refuses what the game's stale count allows.
            lock (host.Server.State.Sync) Player.Point = 0;
            // The game's count of 7 still allows the trade; the server, now at zero, refuses it,
            // and after "No" no item is granted and no item fetch is posted.
            host.Tap("TradeButton");
            host.Tap("YesButton");
            Assert.Equal("Could not connect to the network do you want to reconnect", Said("YesNo"));
            host.Tap("NoButton");
            Assert.Null(host.Find("POPUP"));
            Assert.Empty(Player.ShopBought);
            Assert.Equal(0, Posts("shopitem/get"));
        }

        // A trade banner opens the scene at its character's tab and item.
        [Fact]
        public void TradeItemAtItsLimitOffersTheAlbum()
        {
            // Banners[1] is the banner Enter taps after sliding once; pointing it at shop_004 for
            // chara_02 makes Enter open that tab and item.
            lock (host.Server.State.Sync) host.Server.State.Banners[1] = host.Server.State.Banners[1] with { Scene = "trade/shop_004/chara_02" };
            // Three of shop_004 already bought, so the item shows the album's CheckButton and no
            // trade button.
            Enter("Trade", p => { p.Point = 50; p.ShopBought["shop_004"] = 3; });
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<TabManager>().tabNo);
            Assert.Equal("5個", Text("NeedPoint"));
            Assert.Null(host.Find("TradeButton"));

            // The album opens on its Extra tab with this item's story listed.
            host.Tap("CheckButton");
            Assert.Equal("ScenarioAlbum", host.SceneName);
            var album = UnityEngine.Object.FindObjectOfType<ScenarioAlbunManager>();
            Assert.Equal(3, album.TAB1.tabNo);   // the Extra page, which lists every character's
            Assert.NotNull(host.Find("Extra/shop_ss_chara_02"));
        }

        // ---- gem shop ----

        [Fact]
        public void GemShopAsksConsentAndAnUnpaidPurchaseGrantsNothing()
        {
            // Each tap of ShopButton asks for consent; "No" opens no shop, and "Yes" stores 1
            // under nbpt_shop_alert and shows four products.
            Enter("Trade");
            host.Tap("ShopButton");
            Assert.Equal("未成年人需得到監護人的同意", Said("YesNo_SS"));
            host.Tap("NoButton");
            Assert.Null(host.Find("PurchaseGemsPOP"));
            host.Tap("ShopButton");
            host.Tap("YesButton");
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_shop_alert"));
            Assert.Equal(new[] { "1 gems", "5 gems", "10 gems", "12 gems" }, Products());
            Assert.Equal("$4.95", Listed<PurchaseItem>("PurchaseGemsPOP")[1].subText.text);

            // The store answers this purchase unpaid, so the game shows an error and records one
            // unpaid answer for sh_gem_normal_001.
            host.Tap("PurchaseItem_S(Clone)");
            Assert.Equal("Error or canceled", Said("OK"));
            host.Tap("OKButton");
            Assert.Equal(("sh_gem_normal_001", false), StandInStore.Answers.Single());
            // With no payment, nothing is posted to the server and no gem present or gem count
            // appears.
            Assert.Equal(0, Posts("user/present/add") + Posts("storeitem/log/add"));
            Assert.Equal(0, Player.Coin);
            Assert.DoesNotContain(Player.Presents, p => p.TemplateID.StartsWith("gem_"));
        }

        [Fact]
        public void PaidPurchaseMailsTheGemsAndCountsTowardsTheLimit()
        {
            Enter("Gacha");
            host.Tap("ShopButton");
            host.Tap("YesButton");
            // The next purchase is paid and the server allows the sale item, so the medium item's
            // purchase goes through.
            StandInStore.PayNextPurchase();
            host.Server.State.AllowPurchase("sh_gem_sale_001");
            host.Tap("PurchaseItem_M(Clone)");
            Assert.Equal("Purchase is completed the item has arrived at the mail box", Said("OK"));
            host.Tap("OKButton");

            // A paid purchase posts one present and one store log; the last present is
            // gem_sale_001 at Status 1, and the sale's count becomes 1.
            Assert.Equal(1, Posts("user/present/add"));
            Assert.Equal(1, Posts("storeitem/log/add"));
            Present gift = Player.Presents.Last();
            Assert.Equal(("gem_sale_001", 1), (gift.TemplateID, gift.Status));
            Assert.Equal(1, Player.StoreBought["sh_gem_sale_001"]);
            // The sale's limit is one: it leaves the list.
            Assert.Equal(new[] { "1 gems", "5 gems", "10 gems" }, Products());
        }

        [Fact]
        public void GemShopHidesClosedAndExpiredOffers()
        {
            // StoreItems[2] closed a minute ago, and a sign-up 73 hours ago is past the sale's 72;
            // both leave, and two of the four products remain.
            lock (host.Server.State.Sync)
                host.Server.State.StoreItems[2] = host.Server.State.StoreItems[2] with { CloseAt = GameState.Fmt(DateTime.UtcNow.AddMinutes(-1)) };
            // The sale is for the first 72 hours after sign-up.
            Enter("Gacha", p => p.CreatedAt = DateTime.UtcNow.AddHours(-73));
            host.Tap("ShopButton");
            host.Tap("YesButton");
            Assert.Equal(new[] { "1 gems", "5 gems" }, Products());
        }
    }
}
