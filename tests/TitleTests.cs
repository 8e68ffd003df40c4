using UnityEngine;
using Xunit;

namespace Tests
{
    public class TitleTests : HostTest
    {
        [Fact]
        public void ComingBackShowsThePanelItLeft()
        {
            ReturnSelectUI.returnUIName = "Title2";
            ReturnSelectUI.returnShowType = "show";
            host.Open("Title");
            Assert.True(host.Find("Title2/show") != null);
            Assert.Null(host.Find("Title1"));
            ReturnSelectUI.returnUIName = string.Empty;
        }
    }
}
