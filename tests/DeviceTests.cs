using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DeviceTests : HostTest
    {
        [Fact]
        public void TopStartsTheChannelSdkWithThePrivacyNoticeOnTheFirstRunOnly()
        {
            host.Start();
            host.Open("Top");
            Assert.Contains("showPrivacy", AndroidActivity.Calls);
            Assert.DoesNotContain("prads", AndroidActivity.Calls);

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
            Assert.Equal(10, result.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Contains(host.Server.Requests, r => r.StartsWith("POST cake/Gacha"));
        }
    }
}
