/*
 * Drives the settings page through Phone runs and checks what each screen shows, what lands in the
 * data folder and what the tile agent does. Choices are made in one run and checked in a later run
 * on the same Phone, since saved state lives only in its data folder. Agent tests pair a Phone
 * with a Web whose address is its proxy, fill that server with pages of known pictures, and read
 * back tile faces through the tiles command.
 */
using Xunit;

namespace WebPictureViewer.Tests
{
    public class SettingsTests
    {
        private static string Store(Phone phone, string file)
        {
            // Finds a stored file by name anywhere under the data folder. Single throws when the
            // file is missing or appears more than once, which fails the test.
            return File.ReadAllText(Directory.GetFiles(phone.DataFolder, file, SearchOption.AllDirectories).Single());
        }

        [Fact]
        public void ChoicesAreSavedOnLeavingShownAgainAndFollowed()
        {
            using (var phone = new Phone())
            {
                // The run ends with back so that the page is left and its choices are saved. The
                // appbar done before it closes the time entry.
                string first = phone.Run("select settingsList 0", "tap CellularOnly", "tap CanvasOnly", "tap ImageCount3", "tap BingImageCount3",
                    "tap BingSaftey3", "tap SlideShowCount4", "tap IELaunchToggle", "tap AutoScrollToggle", "tap ExitWarn",
                    "type HomePageWebsite www.example.com", "tap LaunchSiteonLoadCheckBox", "tap updToTime", "type TimeBox 21:30", "appbar done", "back");
                // A second start on the same data folder must show the saved choices and act on
                // the cellular-only one.
                string second = phone.Run("select settingsList 0", "back", "select MainsList 1", "back");

                // The first settings screen, before any tap, still shows WifiOnly as selected.
                Assert.Contains("WifiOnly (o)", Phone.After(first, "select settingsList 0"));
                Assert.Contains("TimePicker updToTime 21:30", Phone.After(first, "appbar done"));
                // The store is read only after both runs, so it also holds whatever the second run
                // left.
                string settings = Store(phone, "__ApplicationSettings");
                // Each entry includes its type attribute and the closing '<', so a stored value
                // that merely begins with the expected text does not pass.
                foreach (string saved in new[] { "\"DataConnectionType\" type=\"System.String\">CellularOnly<", "\"FavoriteLoading\" type=\"System.String\">CanvasOnly<",
                    "\"ImageLoadCount\" type=\"System.Int32\">30<", "\"BingImageLoadCount\" type=\"System.Int32\">50<", "\"BingSaftey\" type=\"System.String\">Off<",
                    "\"SlideShowCount\" type=\"System.Int32\">30<", "\"AutoLaunchIE\" type=\"System.String\">True<", "\"AutoScroll\" type=\"System.String\">False<",
                    "\"WarnOnExit\" type=\"System.String\">False<", "\"LaunchWebsite\" type=\"System.String\">www.example.com<", "\"IsLaunchSiteonLoad\" type=\"System.String\">True<" })
                {
                    Assert.Contains(saved, settings);
                }
                string tiles = Store(phone, "TileImageSettings.txt");
                Assert.Contains("<string>CellularOnly</string>", tiles);
                // The leading space and the seconds mean the time is kept after a date part, with
                // a full time of day, not in the form it was typed.
                Assert.Contains(" 21:30:00</string>", tiles);
                string shown = Phone.After(second, "select settingsList 0");
                foreach (string control in new[] { "CellularOnly (o)", "CanvasOnly (o)", "ImageCount3 (o)", "BingImageCount3 (o)", "BingSaftey3 (o)", "SlideShowCount4 (o)",
                    "IELaunchToggle on", "AutoScrollToggle off", "ExitWarn [ ]", "HomePageWebsite: \"www.example.com\"", "LaunchSiteonLoadCheckBox [x]", "updToTime 21:30" })
                {
                    Assert.Contains(control, shown);
                }
                // With CellularOnly saved, opening the second main tile reports that no cellular
                // connection is available on the host.
                Assert.Contains("[message] Cellular data connection not available", Phone.After(second, "select MainsList 1"));
                // The last back, from that page, must reach MainPage without any message box.
                Assert.DoesNotContain("[message box]", Phone.After(second, "back"));
                Assert.Contains("=== MainPage ===", Phone.After(second, "back"));
            }
        }

        [Fact]
        public void PinningCreatesAndUnpinningDeletesTheSecondTileAndItsSiteIsPickedFromFavourites()
        {
            using (var phone = new Phone())
            {
                string output = phone.Run("select settingsList 0", "tap checkBoxTile2", "tap LiveTileToggle", "tap checkBoxTile2", "tiles", "tap checkBoxTile2", "tiles",
                    "tap SecTileWebsite", "select BookMarks 0");

                // The first tap comes before LiveTileToggle is switched on, while the pin box is
                // still disabled.
                Assert.Contains("CheckBox checkBoxTile2 [ ] \"Pin tile 2\" (disabled)", Phone.After(output, "tap checkBoxTile2", 1));
                // The first listing follows the pin. The last listing follows the tap that unpins,
                // where only the main tile remains.
                Assert.Contains("/MainPage.xaml?TileID=2 \"Web Pics 2\"", Phone.After(output, "tiles", 1));
                Assert.DoesNotContain("TileID=2", Phone.After(output, "tiles"));
                Assert.Contains("/ \"Web Picture Viewer\"", Phone.After(output, "tiles"));
                // Tapping the site field opens the favourites list, and choosing its first entry
                // fills the field with that entry's address.
                Assert.Contains("=== FavoritesPage ===", Phone.After(output, "tap SecTileWebsite"));
                Assert.Contains("TextBox TextBoxSecTileWebsite: \"http://graphical.weather.gov/\"", Phone.After(output, "select BookMarks 0"));
            }
        }

        [Fact]
        public void LiveTileSwitchRegistersThePeriodicAgentAndRemovesIt()
        {
            using (var phone = new Phone())
            {
                string output = phone.Run("agent", "select settingsList 0", "tap LiveTileToggle", "agent", "tap LiveTileToggle", "agent");

                // The agent is asked before settings are opened, after the switch is turned on and
                // after it is turned off. Only the middle call finds a scheduled task to run.
                Assert.Contains("[agent] no periodic task is scheduled", Phone.After(output, "agent", 1));
                Assert.Contains("[agent] ScheduledTaskAgentImageDownload completed", Phone.After(output, "agent", 2));
                Assert.Contains("[agent] no periodic task is scheduled", Phone.After(output, "agent", 3));
            }
        }

        [Fact]
        public void AgentUpdatesMainAndSecondTilesThenTheThirdAndFourth()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("m1.jpg", 10, 10);
                web.Picture("m2.jpg", 10, 10);
                web.Picture("t3.jpg", 10, 10);
                web.Picture("t4.jpg", 10, 10);
                // The main page uses relative picture paths and three.html uses absolute ones, so
                // both ways of resolving a picture are covered.
                web.Page("main.html", "Main", "<img src=\"/m1.jpg\">", "<img src=\"/m2.jpg\">");
                web.Page("three.html", "Three", "<img src=\"" + web.Root + "/t3.jpg\">", "<img src=\"" + web.Root + "/t4.jpg\">");
                web.Page("one.html", "One", "<img src=\"/t4.jpg\">");

                // The update window from 00:00 to 23:59 lets the agent act at any time the test
                // runs. The agent is then run twice, with a tiles listing after each run.
                string output = phone.Run("select settingsList 0", "tap LiveTileToggle", "tap MainTileUpdCheckBox", "tap checkBoxTile2", "tap checkBoxTile3",
                    "tap checkBoxTile4", "type TextBoxMainTileWebsite " + web.Root + "/main.html", "type TextBoxSecTileWebsite " + web.Root + "/one.html",
                    "type TextBoxThirdTileWebsite " + web.Root + "/three.html", "type TextBoxFourthTileWebsite " + web.Root + "/three.html",
                    "tap updFromTime", "type TimeBox 00:00", "appbar done", "tap updToTime", "type TimeBox 23:59", "appbar done", "back",
                    "agent", "tiles", "agent", "tiles");

                string first = Phone.After(output, "tiles", 1);
                // Front holds the later picture on the page, and back holds the earlier one.
                Assert.Contains("/ \"Web Pics\" front " + web.Root + "/m2.jpg back " + web.Root + "/m1.jpg", first);
                // Tile 2 carries the fixed weather-map pictures in both listings, even though its
                // site is a page with a single picture.
                Assert.Contains("TileID=2 \"Web Pics 2 \" front http://graphical.weather.gov/images/conus/Sky1_conus.png back http://graphical.weather.gov/images/conus/MinT1_conus.png", first);
                // After the first agent run, tiles 3 and 4 are still blank; the second run fills
                // them.
                Assert.Contains("TileID=3 \"Web Pics 3\" front - back -", first);
                string second = Phone.After(output, "tiles", 2);
                Assert.Contains("TileID=3 \"Web Pics 3\" front " + web.Root + "/t4.jpg back " + web.Root + "/t3.jpg", second);
                Assert.Contains("TileID=4 \"Web Pics 4\" front " + web.Root + "/t4.jpg back " + web.Root + "/t3.jpg", second);
                Assert.Contains("TileID=2 \"Web Pics 2 \" front http://graphical.weather.gov/images/conus/Sky1_conus.png", second);
            }
        }

        [Fact]
        public void AgentUpdatesTheThirdAndFourthTilesWithoutTheSecondAndGoesOnPastAPageThatFails()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("t3.jpg", 10, 10);
                web.Picture("t4.jpg", 10, 10);
                // Here the picture paths are relative and resolve against the page's host.
                web.Page("three.html", "Three", "<img src=\"/t3.jpg\">", "<img src=\"/t4.jpg\">");

                // Tile 3 points at a page the server does not have, while tile 4 points at a
                // working one.
                string output = phone.Run("select settingsList 0", "tap LiveTileToggle", "tap checkBoxTile3", "tap checkBoxTile4",
                    "type TextBoxThirdTileWebsite " + web.Root + "/missing.html", "type TextBoxFourthTileWebsite " + web.Root + "/three.html",
                    "tap updFromTime", "type TimeBox 00:00", "appbar done", "tap updToTime", "type TimeBox 23:59", "appbar done", "back",
                    "agent", "agent", "tiles");

                // The second agent run still completes even though the third tile's page fails.
                Assert.Contains("[agent] ScheduledTaskAgentImageDownload completed", Phone.After(output, "agent", 2));
                string tiles = Phone.After(output, "tiles");
                // The failed tile gets the weather-map pictures, while the next tile is still
                // updated from its own page.
                Assert.Contains("TileID=3 \"Web Pics 3\" front http://graphical.weather.gov/images/conus/Sky1_conus.png back http://graphical.weather.gov/images/conus/T1_conus.png", tiles);
                Assert.Contains("TileID=4 \"Web Pics 4\" front " + web.Root + "/t4.jpg back " + web.Root + "/t3.jpg", tiles);
            }
        }

        [Fact]
        public void AgentOutsideTheUpdateWindowChangesNothing()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("m1.jpg", 10, 10);
                web.Picture("m2.jpg", 10, 10);
                web.Page("main.html", "Main", "<img src=\"/m1.jpg\">", "<img src=\"/m2.jpg\">");

                // Only the start of the window is moved, to 23:59, so the agent finds itself
                // outside the window and leaves the main tile blank.
                string output = phone.Run("select settingsList 0", "tap LiveTileToggle", "tap MainTileUpdCheckBox", "type TextBoxMainTileWebsite " + web.Root + "/main.html",
                    "tap updFromTime", "type TimeBox 23:59", "appbar done", "back", "agent", "tiles");

                Assert.Contains("[agent] ScheduledTaskAgentImageDownload completed", Phone.After(output, "agent"));
                Assert.Contains("/ \"Web Picture Viewer\" front - back -", Phone.After(output, "tiles"));
            }
        }
    }
}
