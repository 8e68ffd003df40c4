using System.Linq;
using Xunit;

namespace Tests
{
    public class DeviceTests : HostTest
    {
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
