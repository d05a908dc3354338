/*
 * Checks start-up behaviour through Phone runs: the menu shown at launch, the page each menu entry
 * opens, a bookmark kept across a quit and restart, and the purchase entry. Screens are matched by
 * the text that follows each echoed command.
 */
using Xunit;

namespace WebPictureViewer.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMenuAndEachTileOpensItsPage()
        {
            using (var phone = new Phone())
            {
                string output = phone.Run("select MainsList 0", "back", "1", "select MainsList 1", "back", "1", "select MainsList 2", "back",
                    "select helpList 0", "back", "select settingsList 0", "back", "select settingsList 1");

                // Everything before the first select echo is the start screen, where every menu
                // tile must appear.
                string menu = output.Substring(0, output.IndexOf("> select", StringComparison.Ordinal));
                foreach (string tile in new[] { "\"Bing\"", "\"IE\"", "\"RSS\"", "\"Help\"", "\"Settings\"", "\"About\"", "\"Purchase\"" })
                {
                    Assert.Contains(tile, menu);
                }
                Assert.StartsWith("=== BingServices ===", Phone.After(output, "select MainsList 0").Trim());
                Assert.StartsWith("=== IEServices ===", Phone.After(output, "select MainsList 1").Trim());
                Assert.StartsWith("=== RSSServices ===", Phone.After(output, "select MainsList 2").Trim());
                Assert.Contains("\"Bing image search\"", Phone.After(output, "select helpList 0"));
                Assert.Contains("RadioButton WifiOnly", Phone.After(output, "select settingsList 0"));
                Assert.Contains("=== AboutPage ===", Phone.After(output, "select settingsList 1"));
                // The last back leaves settings, and its screen, cut off before the next select,
                // must be the main page.
                Assert.Contains("=== MainPage ===", Phone.After(output, "back"));
            }
        }

        [Fact]
        public void BookmarkSavedAtCloseIsListedAtTheNextStart()
        {
            using (var phone = new Phone())
            {
                // The quit ends the first run so that the bookmark is saved. The second run on the
                // same data folder then lists it.
                phone.Run("select MainsList 1", "appbar add favorite", "type FavName Art gallery", "type FavNameAddress http://art.example/",
                    "appbar save", "quit");
                string output = phone.Run("select MainsList 1", "tap Fav");

                string favorites = Phone.After(output, "tap Fav");
                Assert.Contains("=== FavoritesPage ===", favorites);
                // The new bookmark is listed at index 0, ahead of the built-in weather entry at
                // index 1.
                Assert.Contains("0: \"Art gallery\"; \"http://art.example/\"", favorites);
                Assert.Contains("1: \"National Weather Service\"", favorites);
            }
        }

        [Fact]
        public void PurchaseOpensTheMarketplaceAndTheAppStaysInTrial()
        {
            using (var phone = new Phone())
            {
                string output = phone.Run("select settingsList 2", "quit");

                // The marketplace launch is reported, yet the page still offers Purchase and the
                // stored trial status stays True.
                Assert.Contains("[launcher] marketplace: details of Web Picture Viewer", Phone.After(output, "select settingsList 2"));
                Assert.Contains("2: HubTile PurchaseHubTile \"Purchase\"", Phone.After(output, "select settingsList 2"));
                Assert.Contains("<string>True</string>", File.ReadAllText(Directory.GetFiles(phone.DataFolder, "TrialStatus.txt", SearchOption.AllDirectories).Single()));
            }
        }
    }
}
