using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : HostTest
    {
        [Fact]
        public void FirstStartRegistersDownloadsAndLoads()
        {
            host.Start();
            Assert.Equal("PrivacyPolicy", host.SceneName);
            var player = host.Server.State.Player;
            Assert.NotNull(player);
            Assert.Equal(PlayerPrefs.GetString("nbpt_user_token"), player.Token);
            Assert.Equal(2, player.Presents.Count(p => p.Status == 1));
            Assert.True(System.IO.Directory.GetFiles(System.IO.Path.Combine(host.DataFolder, "Cache")).Length >= 3);

            host.Tap("AgreeButton");
            Assert.Equal("Main", host.SceneName);
        }
    }
}
