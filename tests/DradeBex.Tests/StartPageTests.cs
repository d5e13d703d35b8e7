/*
 * Opens a fresh host at the root for each of the four start cards. It checks that each card leads
 * to its /home tab with only that tab selected.
 */
using Bunit;
using Xunit;

namespace DradeBex.Tests;

public class StartPageTests
{
    [Fact]
    public void EachCardOpensItsTabOfTheHomeView()
    {
        // Card index and tab index match for these four; the art tab at index 4 has no card here.
        var cards = new[] { ("chat", 0), ("task", 1), ("talk", 2), ("people", 3) };
        foreach (var (topic, tab) in cards)
        {
            using var app = new AppHost("/");
            app.Main.FindAll(".custom-box")[tab].Click();

            Assert.EndsWith("/home/" + topic, app.Navigation.Uri);
            var tabs = app.Main.FindAll(".top-sec li").Select(li => li.ClassName).ToList();
            Assert.Equal("selected", tabs[tab]);
            Assert.Single(tabs, "selected");
        }
    }
}
