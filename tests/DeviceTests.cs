/*
 * Drives the game through the test host to check the parts that face the device and the outside
 * world: the channel SDK start, the cake gacha, rewarded video, interstitial and banner ads,
 * sharing and the channel user id, preview-server settings, the support page, screen capture, tap
 * effects, and multiplayer. Each test first sets switches on the platform doubles
 * (AndroidActivity, AdhocStandIn, MasterServer, Input), then acts through host taps, presses and
 * direct game calls, and finally reads back the calls, logs and game statics those doubles and the
 * game leave behind. host.Settle and host.Wait let coroutines and frame updates run before an
 * assertion reads their effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AggregationAdsSDK;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DeviceTests : HostTest
    {
        [Fact]
        public void TopStartsTheChannelSdkWithThePrivacyNoticeOnTheFirstRunOnly()
        {
            // On the first run the Top scene asks for the privacy notice and does not yet start
            // ads with "prads".
            host.Start();
            host.Open("Top");
            Assert.Contains("showPrivacy", AndroidActivity.Calls);
            Assert.DoesNotContain("prads", AndroidActivity.Calls);

            // Once restarted, the same scene does start them, so the notice decides only the first
            // run.
            Restart();
            host.Open("Top");
            Assert.Contains("prads", AndroidActivity.Calls);
        }

        [Fact]
        public void CakeGachaDrawsFromTheServerSetting()
        {
            host.Open("CakeGacha");
            host.Tap("Gacha10Button");
            string result = host.Find("GachaResult").GetComponent<UnityEngine.UI.Text>().text;
            // Ten draws give ten entries in the result text, which are separated by spaces and
            // counted with empty entries dropped.
            Assert.Equal(10, result.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Length);
            // The draw goes through the server's gacha endpoint rather than a local table.
            Assert.Contains(host.Server.Requests, r => r.StartsWith("POST cake/Gacha"));
        }

        // ---- ads: Welletec8ADS over the Android activity (the reward flags are consumed by the free-gem,
        // login-bonus and mini-game screens, tested with them) ----

        [Fact]
        public void AVideoPlaysOnlyWhenLoadedAndItsEndGrantsThePendingReward()
        {
            // With no ad loaded, the first click must grant nothing; the second half turns ads on
            // to show the difference.
            AndroidActivity.AdsAvailable = false;
            host.Start();
            Assert.Contains("readyVideoAdReady", AndroidActivity.Calls);   // MyAppStart.Init, at Loading
            Assert.Equal(1, Welletec8ADS.Instance.bannerInstall.width);   // StreamingAssets/welletec8install.png
            var video = new GameObject("ShowRewardedVideo").AddComponent<ShowRewardedVideoScript>();
            host.Settle();
            LoginBonusManager.showRewordedVideoStart = true;
            // The event system is switched off here so that the end of the video can be seen
            // turning it back on.
            NBPTMainSystem.eventSystemObj.SetActive(false);
            video.ShowRewardedVideoButtonClicked();
            host.Settle();
            // The click with no loaded video leaves the bonus flag unset.
            Assert.False(LoginBonusManager.addBonusItemStart);

            AndroidActivity.AdsAvailable = true;
            Welletec8ADS.Instance.ReadyVideoAdReady();
            // ReadyVideoAdReady loads a video now that the activity reports ads, and
            // ReadyVideoAdIsReady confirms it.
            Assert.True(Welletec8ADS.Instance.ReadyVideoAdIsReady());
            video.ShowRewardedVideoButtonClicked();
            host.Settle();
            // The video's end grants the pending login bonus, clears the request flag and the
            // fragment flag, and re-enables input.
            Assert.True(LoginBonusManager.addBonusItemStart);
            Assert.False(LoginBonusManager.showRewordedVideoStart);
            Assert.False(FragmentManager.addFragmentStart);
            Assert.True(NBPTMainSystem.eventSystemObj.activeSelf);
        }

        [Fact]
        public void InterstitialAndBannerShowWhatTheActivityLoaded()
        {
            host.Start();
            Welletec8ADS ads = Welletec8ADS.Instance;
            var seen = new List<string>();
            // Showing before IntersAdReady fails and returns false; the callback given to this
            // failed call is still the one that receives the later present and dismiss events
            // checked below.
            Assert.False(ads.IntersAdShow(true, seen.Add));
            ads.IntersAdReady();
            Assert.True(ads.IntersAdShow(true));
            host.Settle();
            Assert.Equal(new[] { AggregationInterstitialAdCallback.AggregationInterstitialPresentScreen, Welletec8ADS.InterstitialDismissScreen }, seen);

            ads.BannerReady();
            // The activity has no banner yet, so BannerReady alone shows nothing.
            Assert.False(AndroidActivity.BannerShowing);
            string image = Path.Combine(host.DataFolder, "banner.png");
            // The banner image is a 320x50 PNG followed by 100 extra zero bytes, so the file is
            // larger than the encoded image.
            File.WriteAllBytes(image, new Texture2D(320, 50).EncodeToPNG().Concat(new byte[100]).ToArray());
            AndroidActivity.Banner = new AndroidActivity.BannerAd { url = image, title = "Summer festival ticket sale now", des = "Limited tickets for the summer festival are on sale this week only" };
            ads.BannerReady();
            host.Settle();
            Assert.True(AndroidActivity.BannerShowing);
            // The 31-character title is cut to its first 14 characters, "Summer festiva".
            Assert.Contains("Summer festiva", GUI.Texts);   // cut to the banner's width on a 750x1334 screen
            // The description is broken into a line, then a line starting with a space, with the
            // second line cut at the same width as the title.
            Assert.Contains("Limited tickets for\n the summer festiva", GUI.Texts);

            // A single touch held for 0.05 s at the bottom right acts as a tap; clearing the
            // touches after it ends the tap.
            Input.touches = new[] { new Touch { position = new Vector2(700, 50) } };   // the install button, bottom right
            host.Wait(0.05f);
            Input.touches = new Touch[0];
            // The tap first reports a click, then closes the banner, which also removes its texts
            // from the screen.
            Assert.Equal(new[] { "bannerClick", "bannerClose" }, AndroidActivity.Calls.TakeLast(2));
            Assert.DoesNotContain("Summer festiva", GUI.Texts);
        }

        [Fact]
        public void ShareSendsTextLinkAndImageAndTheChannelUserIdIsKept()
        {
            host.Start();
            // The share coroutine is started on the ads object so it can run its download; the
            // third argument is the image to attach.
            Welletec8ADS.Instance.StartCoroutine(Welletec8CoreModel.ShareApplication("Come play", null, host.Server.AssetBaseUrl + "android/bg_common/bg_room.png"));
            host.Settle();
            // There is exactly one share, made of text, link and base64 image, in that order.
            string[] share = AndroidActivity.Shares.Single();
            Assert.Equal("Come play", share[0]);
            Assert.Equal("https://www.publisher-portal.example/library/game/com.pujiadev.sharehouse/", share[1]);
            var shared = new Texture2D(1, 1);
            shared.LoadImage(Convert.FromBase64String(share[2]));
            // The decoded attachment is the 16x9 image served at that asset path.
            Assert.Equal((16, 9), (shared.width, shared.height));

            AndroidActivity.UserId = "device-1";
            Assert.Equal("device-1", Welletec8CoreModel.getUserId());
            PlayerPrefs.DeleteKey("welletec8id");
            // A blank id from the channel counts as none, so the game makes its own.
            AndroidActivity.UserId = " ";   // the channel gives none: one is made and hashed
            string id = Welletec8CoreModel.getUserId();
            // The made id is 32 lowercase hex digits, the length of a 128-bit hash written in hex.
            Assert.Matches("^[0-9a-f]{32}$", id);
            AndroidActivity.UserId = "device-1";
            // Once made, that id wins over the channel id that comes back afterwards.
            Assert.Equal(id, Welletec8CoreModel.getUserId());
        }

        // ---- preview server mode (config files beside the app's folder) ----

        [Fact]
        public void PreviewModeLoadsImagesAndTextFromTheConfiguredServer()
        {
            string config = Path.Combine(host.DataFolder, "ExternalResources", "config");
            Directory.CreateDirectory(config);
            // The first line starts with ';' and is not read as the mode; only the AllServer line
            // sets it.
            File.WriteAllText(Path.Combine(config, "preview_mode.txt"), "; where previews come from\nAllServer\n");
            File.WriteAllText(Path.Combine(config, "preview_ServerURL.txt"),
                $"ServerURL=\"{host.Server.AssetBaseUrl}android/\"\nChara=\"bg_common/\"\nCharaCSV=\"bg_assetbundlemanifestlist/\"\n");
            host.Start();
            Assert.Equal(WebPreViewScript.PreViewMode.AllServer, WebPreViewScript.preViewMode);

            // The path is given without an extension; the 16x9 sprite shows that the PNG at that
            // path was found and loaded.
            Sprite sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + "bg_room");
            Assert.Equal((16f, 9f), (sprite.rect.width, sprite.rect.height));
            string csv = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "bg_common.txt");
            // The CSV comes back as the server holds it, including its final newline.
            Assert.Equal("Assets/AssetBundles/bg/bg_room.png\n", csv);
        }

        // ---- support page, screen capture, tap effects ----

        [Fact]
        public void SupportPageOpensTheInquiryAddressAndACaptureSavesTheScreen()
        {
            host.Start();
            new GameObject("Support").AddComponent<WebPage>().StartWebView();
            // Starting the web view opens the inquiry page through Application.OpenURL, which the
            // double records.
            Assert.Equal("http://support.example/inquiry/", Application.OpenedUrls.Last());

            string file = Path.Combine(host.DataFolder, "shot.png");
            bool told = false;
            var capture = new GameObject("Capture").AddComponent<ScreenCapture>();
            capture.Filename = file;
            // The handler records whether the file already exists when it is called, so a true
            // result means the save finished before the handler ran.
            capture.ResultHandler = () => told = File.Exists(file);
            host.Wait(0.3f);
            Assert.True(told);
            // Unity's == reports a destroyed object as null, so this checks that the capture
            // object removed itself.
            Assert.True(capture == null);   // removed once saved
            var shot = new Texture2D(1, 1);
            shot.LoadImage(File.ReadAllBytes(file));
            // The saved shot has the full 750x1334 screen size.
            Assert.Equal((750, 1334), (shot.width, shot.height));
        }

        [Fact]
        public void ATapPlaysAnEffectWhereItLandsAndADragLeavesSmallerOnes()
        {
            host.Start();
            Input.mousePosition = new Vector3(100, 200, 0);
            host.Press("mouse0");
            // The tap-effect object holds a pool of ten children; only the first is used by one
            // tap.
            Transform[] effects = host.Find("TapEffect").transform.Cast<Transform>().ToArray();
            Assert.Equal(10, effects.Length);
            Assert.Equal(new[] { true, false }, effects.Take(2).Select(e => e.gameObject.activeSelf));
            // The effect sits at the mouse position, copied unchanged into its local position.
            Assert.Equal(new Vector3(100, 200, 0), effects[0].localPosition);
            var particle = effects[0].Find("particle").GetComponent<Script_SpriteStudio_Root>();
            // A play-end callback is set while the animation plays; after a second it has stopped
            // and the callback is cleared.
            Assert.NotNull(particle.FunctionPlayEnd);
            host.Wait(1f);
            Assert.False(particle.IsPlaying);
            Assert.Null(particle.FunctionPlayEnd);

            Input.mousePosition = new Vector3(110, 200, 0);
            host.Wait(0.05f);
            Assert.True(effects[1].gameObject.activeSelf);
            // A move of 10 pixels while the button is held shows the next pooled effect at 0.3 of
            // full size.
            Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), effects[1].localScale);
        }

        [Fact]
        public void ATapAfterADragWrappedTheEffectPoolShowsItsEffectFullSize()
        {
            host.Start();
            Input.mousePosition = new Vector3(100, 200, 0);
            host.Press("mouse0");
            // x takes the ten values 110, 120, up to 200, so with the tap on child 0 the trail
            // uses children 1 to 9 and then 0 again.
            for (int x = 110; x <= 200; x += 10)   // ten trail effects: the pool of ten wraps
            {
                Input.mousePosition = new Vector3(x, 200, 0);
                host.Wait(0.05f);
            }
            host.Press("mouse0");
            // The next tap therefore lands on child 1, which must be reset to full scale rather
            // than keep its trail size.
            Transform effect = host.Find("TapEffect").transform.GetChild(1);
            Assert.True(effect.gameObject.activeSelf);
            Assert.Equal(Vector3.one, effect.localScale);
        }

        // ---- ad-hoc multiplayer (NetworkManager's OnGUI test page; the native plug-in is stubs/adhoc) ----

        [Fact]
        public void NetworkManagerHostsAnAdhocMatchOnItsPortAndAcceptsADeviceThatAsks()
        {
            // Reset clears the double's log and state that earlier tests left behind.
            AdhocStandIn.Reset();
            host.Open("Network");
            host.Tap("Start Server");
            Assert.True(Network.isServer);
            Assert.NotNull(host.Find("NetworkPlayer(Clone)"));
            // The match is made as session 1 on port 25001.
            Assert.Contains("create 1 port=25001", AdhocStandIn.Log);

            AdhocStandIn.AddClient("127.0.0.7", 25001);
            host.Wait(0.1f);
            // The added device appears on the port, and the host selects it within 0.1 s.
            Assert.Contains("select 1 127.0.0.7", AdhocStandIn.Log);
        }

        [Fact]
        public void NetworkManagerJoinsAnAdhocHostItHearsAndConnectsToIt()
        {
            AdhocStandIn.Reset();
            // The device is added before the scene opens so that it is already there when hosts
            // are listed.
            host.AddAdhocDevice("127.0.0.9");
            host.Open("Network");
            host.Tap("Refresh Hosts");   // starts the matching client; the list is read as it comes up
            host.Tap("127.0.0.9");
            Assert.True(Network.isClient);
            Assert.NotNull(host.Find("NetworkPlayer(Clone)"));
            // After joining, the matching session is selected, then stopped and deleted, in that
            // order.
            Assert.EndsWith("select 1 127.0.0.9\nstop 1\ndelete 1\n", AdhocStandIn.Log);
        }

        [Fact]
        public void WithoutAdhocModeNetworkManagerFindsServersThroughTheMasterServer()
        {
            AdhocStandIn.Reset();
            // Ad-hoc mode is off, so the host list must come from the master server entry added
            // below.
            AdhocStandIn.Available = false;
            MasterServer.OtherServers.Add(new HostData { gameType = "MudGrape", gameName = "Room A", ip = new[] { "127.0.0.5" }, port = 25001, playerLimit = 4 });
            host.Open("Network");
            host.Tap("Refresh Hosts");   // the init answers "off"; this refresh polls a list never asked for, until it times out
            // The 10 s wait outlasts the first refresh's timeout, so the second refresh can ask
            // for the list again.
            host.Wait(10);
            host.Tap("Refresh Hosts");
            host.Tap("Room A");
            Assert.True(Network.isClient);
            Assert.NotNull(host.Find("NetworkPlayer(Clone)"));
        }
    }
}
