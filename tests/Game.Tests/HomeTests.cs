using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home's jobs (issue 8), from the player's start on the server stand-in.</summary>
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheHomeDataBannersAndNotices()
        {
            using (var run = MenuTests.ToHome())
            {
                Assert.Equal("The Standard Gacha is open.", Host.Find("Home/gachaNoticeText").GetComponent<Text>().text);
                Assert.True(Host.Find("Home/existPresentNotice").activeSelf);
                Assert.Contains("Home/scrollBanner/itemBase1/bannerButton", Host.Buttons());
                Assert.True(Host.Find("Home/eventButton").activeSelf);
            }
        }

        [Fact]
        public void ErrandIsRefusedBelowRankFive()
        {
            using (var run = MenuTests.ToHome())
            {
                run.Do("click Home/errandButton");
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
                Assert.Contains(Host.Buttons(), b => b.StartsWith("defaultDialogPrefs(Clone)/"));
            }
        }

        [Fact]
        public void UiHidesAndShows()
        {
            using (var run = MenuTests.ToHome())
            {
                run.Do("click Home/uiHideButton");
                Assert.False(Host.Find("Home/uiObject").activeSelf);
                run.Do("click Home/uiShowButton");
                Assert.True(Host.Find("Home/uiObject").activeSelf);
            }
        }
    }
}
