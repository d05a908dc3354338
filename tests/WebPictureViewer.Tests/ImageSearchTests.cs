/*
 * Drives the app's search page through a Phone. A query fills BingListBox1 with at most ten
 * thumbnails in trial mode, choosing one opens the zoom canvas, and the canvas's app bar moves
 * between pictures, zooms, saves and shares. The Web helper's pictures are named after the query
 * words, and each test shows that the searches find them by matching their pixel sizes.
 */
using Xunit;

namespace WebPictureViewer.Tests
{
    public class ImageSearchTests
    {
        [Fact]
        public void QueryFillsTheThumbnailsAndChoosingOneShowsThePicture()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                for (int i = 0; i < 12; i++)
                {
                    // There are twelve red car pictures, 400 to 411 pixels wide, which is why the
                    // canvas size below matches 4\d\dx300; blue boat is never searched for.
                    web.Picture("red car " + i.ToString("00") + ".jpg", 400 + i, 300);
                }
                web.Picture("blue boat.jpg", 500, 500);

                string output = phone.Run("select MainsList 0", "type textBox1 red car", "tap Load", "select BingListBox1 3", "appbar show url");

                string thumbnails = Phone.After(output, "tap Load");
                Assert.Contains("[message] In trial Mode, only a few images will be loaded", thumbnails);
                Assert.Contains("ListBox BingListBox1 (10 items)", thumbnails);
                // The thumbnails are not the pictures themselves: they are 160 pixels wide and
                // drawn at 100x100.
                Assert.Matches(@"9: Image 160x1\d\d px, shown 100x100", thumbnails);
                string canvas = Phone.After(output, "select BingListBox1 3");
                Assert.Contains("[image]", canvas);
                Assert.Matches(@"Image ImgZoom 4\d\dx300 px", canvas);
                // The space in the file name is escaped as %20 in the URL that is shown.
                Assert.Matches(@"\[message\] " + web.Root + "/red%20car%200[0-9].jpg", Phone.After(output, "appbar show url"));
            }
        }

        [Fact]
        public void EmptyQuerySearchesBingAndLoadMoreAsksToPurchaseThenPagesOn()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                for (int i = 0; i < 40; i++)
                {
                    web.Picture("bing " + i.ToString("00") + ".png", 300 + i, 200);
                }

                // An empty query becomes Bing, and load more in trial mode asks to purchase. After
                // answer 1, the list's first picture comes from the next ten.
                string output = phone.Run("select MainsList 0", "tap Load", "select BingListBox1 1", "appbar load more", "1", "pivot MainPivot search", "select BingListBox1 0");

                Assert.Contains("TextBox textBox1: \"Bing\"", Phone.After(output, "tap Load"));
                // Pictures 00 to 09, with widths 300 to 309, fill the first ten.
                Assert.Matches(@"Image ImgZoom 3(0\d)x200 px", Phone.After(output, "select BingListBox1 1"));
                Assert.Contains("[message box] Purchase App?", Phone.After(output, "appbar load more"));
                Assert.Contains("[launcher] marketplace", Phone.After(output, "1"));
                Assert.Contains("ListBox BingListBox1 (10 items)", Phone.After(output, "pivot MainPivot search"));
                // A width from 310 to 319 shows that the list moved on to the second ten.
                Assert.Matches(@"Image ImgZoom 31\dx200 px", Phone.After(output, "select BingListBox1 0"));
            }
        }

        [Fact]
        public void PreviousFromTheFirstAndNextOntoTheLastShowTheLastPictureAndToolsWaitForAPicture()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                for (int i = 0; i < 10; i++)
                {
                    web.Picture("dog " + i + ".jpg", 100 + i, 50);
                }

                // Actual size and save come before any picture is shown, and they leave
                // BingServices in place.
                string output = phone.Run("select MainsList 0", "appbar actual size", "appbar save", "type textBox1 dog", "tap Load",
                    "select BingListBox1 0", "appbar previous", "pivot MainPivot search", "select BingListBox1 8", "appbar next");

                Assert.Contains("=== BingServices ===", Phone.After(output, "appbar actual size"));
                Assert.Contains("=== BingServices ===", Phone.After(output, "appbar save"));
                // The width of picture 9, the last one listed, is captured to compare below.
                string last = System.Text.RegularExpressions.Regex.Match(Phone.After(output, "tap Load"), @"9: Image (\d+x50) px").Groups[1].Value;
                // Previous from picture 0 goes round to the last picture, and next from picture 8
                // also lands on it.
                Assert.Contains("Image ImgZoom " + last + " px", Phone.After(output, "appbar previous"));
                Assert.Contains("Image ImgZoom " + last + " px", Phone.After(output, "appbar next"));
            }
        }

        [Fact]
        public void CanvasToolsZoomMoveSaveAndShareThePicture()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("cat.jpg", 900, 800);

                // Enter in the query box searches just as Load does. The closing back, 0, back, 1
                // answers the exit question first with 0, which stays, and then with 1.
                string output = phone.Run("select MainsList 0", "type textBox1 cat", "enter textBox1", "select BingListBox1 0", "wait 3",
                    "pinch ImgZoom 2", "drag ImgZoom -40 -30", "appbar fit to screen", "appbar actual size", "appbar save",
                    "appbar email link", "appbar open in browser", "appbar lock screen", "pivot MainPivot search", "tap HomeBut",
                    "appbar larger thumbnails", "back", "0", "back", "1");

                Assert.Contains("ScrollViewer ImgScroll scrolled to 400,0", Phone.After(output, "wait 3"));
                // Zoom 2 on a 900x800 picture sets the translation to -450,-400, half of the
                // picture's size; the drag below adds -40,-30 to give -490,-430.
                Assert.Contains("zoom 2 at -450,-400", Phone.After(output, "pinch ImgZoom 2"));
                Assert.Contains("zoom 2 at -490,-430", Phone.After(output, "drag ImgZoom -40 -30"));
                // Fit to screen draws the picture at 480x660, and actual size brings back 900x800.
                Assert.Contains("Image ImgZoom 900x800 px, shown 480x660", Phone.After(output, "appbar fit to screen"));
                Assert.Contains("Image ImgZoom 900x800 px, shown 900x800", Phone.After(output, "appbar actual size"));
                Assert.Contains("[message] Image saved to saved pictures album", Phone.After(output, "appbar save"));
                // Exactly one file lands in SavedPictures under the phone's data folder.
                Assert.Single(Directory.GetFiles(Path.Combine(phone.DataFolder, "SavedPictures")));
                Assert.Contains("[launcher] email: subject \"" + web.Root + "/cat.jpg\"", Phone.After(output, "appbar email link"));
                Assert.Contains("[launcher] web browser: " + web.Root + "/cat.jpg", Phone.After(output, "appbar open in browser"));
                // Once the screen is locked, the pivot refuses to change item, but HomeBut still
                // works.
                Assert.Contains("[the screen is locked]", Phone.After(output, "pivot MainPivot search"));
                // Larger thumbnails draws them at 135x135 instead of 100x100.
                Assert.Contains("shown 135x135", Phone.After(output, "appbar larger thumbnails"));
                Assert.Contains("=== BingServices ===", Phone.After(output, "0"));
                Assert.Contains("=== MainPage ===", Phone.After(output, "1"));
            }
        }
    }
}
