/*
 * Tests the start-up path: first registration, asset download and privacy policy, the prologue and
 * route choice, a restart that keeps the stored player, the device-clock check, and the account
 * takeover on Top. AssetDownloads counts logged requests containing " assets/" over the whole log,
 * so a test compares the count before and after a restart. OtherDevice registers a second account
 * through the server's HTTP API, giving the takeover tests a real transfer code and password. The
 * clock tests change the server's clock, and one also swaps the thread's culture, restoring it in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using LitJson;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : HostTest
    {
        int AssetDownloads => host.Server.Requests.Count(r => r.Contains(" assets/"));

        [Fact]
        public void FirstStartRegistersDownloadsAndLoads()
        {
            // The first start registers a player whose token matches the one stored in
            // PlayerPrefs, gives it two presents at Status 1, and downloads at least three assets
            // into the Cache folder.
            host.Start();
            Assert.Equal("PrivacyPolicy", host.SceneName);
            var player = host.Server.State.Player;
            Assert.Equal(PlayerPrefs.GetString("nbpt_user_token"), player.Token);
            Assert.Equal(2, player.Presents.Count(p => p.Status == 1));
            Assert.Equal("司", player.FirstName);
            Assert.True(AssetDownloads >= 3);
            Assert.True(System.IO.Directory.GetFiles(System.IO.Path.Combine(host.DataFolder, "Cache")).Length >= 3);

            host.Tap("AgreeButton");
            Assert.Equal("Main", host.SceneName);   // the prologue is unplayed
        }

        // The whole first run: the prologue read to its end, the route choice, and the first home visit's sync, which
        // plays "The story so far" and then asks the name.
        [Fact]
        public void AfterThePrologueTheRouteChoiceLeadsHomeThroughTheFirstSync()
        {
            host.Start();
            host.Tap("AgreeButton");
            ReadStory();
            Assert.Equal("Story", host.SceneName);
            host.Tap("CloseButton");
            host.Tap("CloseButton");
            host.Tap("StartButton");
            ReadStory();
            Assert.Equal("SelectCharacter", host.SceneName);
            host.Tap("CloseButton");
            host.Tap("Chara1");
            host.Tap("YesButton");
            Assert.Equal("Main", host.SceneName);
            Assert.Contains(host.Server.Requests, r => r.StartsWith("POST user/sidestory/start"));
            ReadStory();
            Assert.Equal("ChangeName", host.SceneName);
            Assert.Contains("main_digest_01", host.Server.State.Player.SideRead);
        }

        [Fact]
        public void SecondStartKeepsThePlayerAndDownloadsNothing()
        {
            host.Start();
            // Player and download counts are taken before Restart, so equal counts afterwards show
            // that neither a new registration nor a fresh download took place.
            int players = host.Server.State.Players.Count, downloads = AssetDownloads;
            Restart();
            Assert.Equal(players, host.Server.State.Players.Count);
            Assert.Equal(downloads, AssetDownloads);
            Assert.Equal("Main", host.SceneName);   // privacy policy only the first time
        }

        [Fact]
        public void ADeviceClockAheadOfTheServerIsSentBack()
        {
            // Putting the server's clock 11 minutes behind puts the device 11 minutes ahead; the
            // game stays on DownloadAssets, and OK opens a mailto link.
            host.Server.State.UtcNow = () => DateTime.UtcNow.AddMinutes(-11);
            host.Start();
            Assert.Equal("DownloadAssets", host.SceneName);
            Assert.Contains("Time setting error", host.Screen());
            host.Tap("OKButton");
            Assert.StartsWith("mailto:", Application.OpenedUrls.Last());
            Assert.Equal("DownloadAssets", host.SceneName);

            host.Server.State.UtcNow = () => DateTime.UtcNow.AddMinutes(-9);   // within ten minutes passes
            // With the gap cut to 9 minutes, the retry passes to PrivacyPolicy.
            host.Tap("OKButton");
            Assert.Equal("PrivacyPolicy", host.SceneName);
        }

        // The server's time carries fractional seconds; a device whose locale writes a decimal comma still reads them.
        [Fact]
        public void ADeviceClockAheadIsSentBackOnACommaDecimalLocale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The culture is set to de-DE and restored in finally, so a failed assertion cannot
            // leave the thread's culture changed for later tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                host.Server.State.UtcNow = () => DateTime.UtcNow.AddMinutes(-11);
                host.Start();
                Assert.Equal("DownloadAssets", host.SceneName);
                Assert.Contains("Time setting error", host.Screen());
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        // Another device: registers and sets a transfer password through the API.
        (string code, string token) OtherDevice(string password)
        {
            using var http = new HttpClient { BaseAddress = new Uri(host.Server.BaseUrl) };
            // Sends a form-encoded POST, adds the X-USER-TOKEN header only when a token is given,
            // and parses the reply as JSON, blocking on Send and Result.
            JsonData Post(string url, string token, params (string, string)[] form)
            {
                var msg = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))) };
                if (token != null) msg.Headers.Add("X-USER-TOKEN", token);
                return JsonMapper.ToObject(http.Send(msg).Content.ReadAsStringAsync().Result);
            }
            // Registration returns the transfer code and user token; the password is then saved
            // under that token.
            JsonData reg = Post("user/register", null, ("deviceID", "other"), ("platform", "android"), ("lang", "ja"));
            Post("transfer/password/save", (string)reg["userToken"], ("password", password), ("lang", "ja"));
            return ((string)reg["transferCode"], (string)reg["userToken"]);
        }

        [Fact]
        public void TopTakesOverAnAccountWithItsCodeAndPassword()
        {
            // A wrong password shows the error; the right one stores a token that differs from the
            // other device's but maps on the server to the same transfer code.
            var (code, oldToken) = OtherDevice("secret123");
            host.Start();
            host.Open("Top");
            host.Tap("TransferButton");
            host.Type("InputField_ID", code);
            host.Type("InputField_Password", "wrong1234");
            host.Tap("DecideButton");
            Assert.Contains("ID and PASS are wrong", host.Screen());
            host.Tap("OKButton");

            host.Type("InputField_Password", "secret123");
            host.Tap("DecideButton");
            string token = PlayerPrefs.GetString("nbpt_user_token");
            Assert.NotEqual(oldToken, token);
            Assert.Equal(code, host.Server.State.FindByToken(token).TransferCode);
        }

        [Fact]
        public void TopLocksTheTransferAfterFiveWrongPasswords()
        {
            var (code, _) = OtherDevice("secret123");
            host.Start();
            host.Open("Top");
            host.Tap("TransferButton");
            host.Type("InputField_ID", code);
            host.Type("InputField_Password", "wrong1234");
            // Four wrong passwords are each dismissed with OK; the fifth shows the lock message
            // and closes the transfer canvas.
            for (int i = 0; i < 4; i++)
            {
                host.Tap("DecideButton");
                host.Tap("OKButton");
            }
            host.Tap("DecideButton");
            Assert.Contains("last takeover: 24", host.Screen());
            Assert.Null(host.Find("DataTransferCanvas"));
        }

        [Fact]
        public void TopOpensTheSupportMail()
        {
            // The contact button opens a mailto link.
            host.Start();
            host.Open("Top");
            host.Tap("ContactButton");
            Assert.StartsWith("mailto:support@mail.example", Application.OpenedUrls.Last());
        }
    }
}
