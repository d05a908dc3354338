/*
 * Drives the app through a Phone with typed commands and checks the screen text that follows each
 * command, while the Web helper serves pages and pictures through the phone's proxy. The tests
 * cover loading addresses and walking back through them, and gathering a page's pictures into the
 * thumbnail list, the image list and the zoom canvas. They also cover the trial limit of ten
 * pictures, and favourites that are loaded, renamed, deleted and sent with a user id and password.
 * SaveBookmarks replaces the app's stored favourites before a run, and MembersOnly is a second
 * local site that demands Basic credentials.
 */
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Xunit;

namespace WebPictureViewer.Tests
{
    public class BrowsingTests
    {
        [Fact]
        public void AddressLoadsByGoOrEnterAndTheBackButtonWalksTheHistory()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Page("a.html", "Page A");
                web.Page("b.html", "Page B");
                string host = web.Root.Substring("http://".Length);

                // Item 1 of MainsList opens the browser page; the address is loaded once by Gobut
                // and once by Enter, and Bwd then goes back.
                string output = phone.Run("select MainsList 1", "type WebAdr " + host + "/a.html", "tap Gobut", "type WebAdr " + host + "/b.html",
                    "enter WebAdr", "type WebAdr ", "tap Gobut", "tap Bwd");

                Assert.Contains("WebBrowser MyBrowser: " + web.Root + "/a.html \"Page A\"", Phone.After(output, "tap Gobut", 1));
                Assert.Contains("TextBox WebAdr: \"" + web.Root + "/b.html\"", Phone.After(output, "enter WebAdr"));
                Assert.Contains("WebBrowser MyBrowser: " + web.Root + "/b.html \"Page B\"", Phone.After(output, "type WebAdr "));
                string back = Phone.After(output, "tap Bwd");
                Assert.Contains("WebBrowser MyBrowser: " + web.Root + "/a.html \"Page A\"", back);
                // Going back to Page A also puts its address back into the box.
                Assert.Contains("TextBox WebAdr: \"" + web.Root + "/a.html\"", back);
            }
        }

        [Fact]
        public void PicturesOfAPageFillTheListsAndTheCanvas()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("thumbs/t1.jpg", 101, 81);
                web.Picture("thumbs/t2.jpg", 102, 82);
                web.Picture("thumbs/t3.jpg", 103, 83);
                web.Picture("big/b2.jpg", 702, 502);
                web.Picture("big/shared.jpg", 900, 500);
                web.Picture("big/Photo.JPG", 640, 480);
                // There are seven image tags. Three are wrapped in links, and one of those links
                // goes through /go?to= with the escaped, lowercased address of p2.html. One src is
                // absolute, and the /img?u= tag names b2.jpg a second time.
                web.Page("index.html", "Gallery",
                    "<a href=\"/p1.html\"><img src=\"/thumbs/t1.jpg\"></a>",
                    "<img src=\"/big/b2.jpg\">",
                    "<a href=\"/go?to=" + Uri.EscapeDataString(web.Root + "/p2.html").ToLower() + "\"><img src=\"" + web.Root + "/thumbs/t2.jpg\"></a>",
                    "<a href=\"/p3.html\"><img src=\"/thumbs/t3.jpg\"></a>",
                    "<img src=\"/big/shared.jpg\">",
                    "<img src=\"/img?u=" + web.Root + "/big/b2.jpg\">",
                    "<img src=\"/big/Photo.JPG\">");
                web.Page("p2.html", "Two", "<img src=\"/big/b2.jpg\">", "<img src=\"" + web.Root + "/big/shared.jpg\">");

                // The bare numbers 0 and 1 answer the message box that is open at that point, by
                // button number.
                string output = phone.Run("select MainsList 1", "appbar save", "type WebAdr " + web.Root + "/", "tap GoPics", "select ThumpPivot1ListBox 1",
                    "select ThumpPivot2ListBox 0", "wait 2", "appbar next", "appbar start slide show", "wait 11", "appbar stop slide show",
                    "appbar lock screen", "tap HomeBut", "pivot MainPivot pictures", "tap next", "0", "back", "1");

                // Using the save button before any address has been loaded leaves the phone on
                // IEServices.
                Assert.Contains("=== IEServices ===", Phone.After(output, "appbar save"));
                string pictures = Phone.After(output, "tap GoPics");
                // Seven tags give six entries: the linked thumbnails t1 to t3 come first, then b2,
                // shared and Photo.JPG, with b2 listed only once.
                Assert.Contains("[pictures]", pictures);
                Assert.Contains("0: Image 101x81 px", pictures);
                Assert.Contains("1: Image 102x82 px", pictures);
                Assert.Contains("2: Image 103x83 px", pictures);
                Assert.Contains("3: Image 702x502 px", pictures);
                Assert.Contains("4: Image 900x500 px", pictures);
                Assert.Contains("5: Image 640x480 px", pictures);
                // Choosing thumbnail 1, t2, follows its /go?to= link to p2.html, whose two
                // pictures fill the images list.
                string images = Phone.After(output, "select ThumpPivot1ListBox 1");
                Assert.Contains("[images]", images);
                Assert.Contains("0: Image 702x502 px", images);
                Assert.Contains("1: Image 900x500 px", images);
                Assert.Contains("Image ImgZoom 702x502 px, shown 702x502", Phone.After(output, "select ThumpPivot2ListBox 0"));
                // After two seconds of waiting, the picture has scrolled sideways without any
                // command.
                Assert.Contains("ScrollViewer ImgScroll scrolled to 200,0", Phone.After(output, "wait 2"));
                Assert.Contains("Image ImgZoom 900x500 px", Phone.After(output, "appbar next"));
                // From the last picture, shared.jpg, starting the slide show goes round to b2.jpg,
                // and eleven seconds later it shows shared.jpg again.
                Assert.Contains("Image ImgZoom 702x502 px", Phone.After(output, "appbar start slide show"));
                Assert.Contains("Image ImgZoom 900x500 px", Phone.After(output, "wait 11"));
                // HomeBut works while the screen is locked and brings back the browser pivot item.
                Assert.Contains("[browser]", Phone.After(output, "tap HomeBut"));
                Assert.Contains("[message box] Purchase App?", Phone.After(output, "tap next"));
                Assert.Contains("[message box] Exit IE Buddy?", Phone.After(output, "back"));
                // Answering 1 to the exit question lands on MainPage.
                Assert.Contains("=== MainPage ===", Phone.After(output, "1"));
            }
        }

        [Fact]
        public void PageWithManyPicturesListsTenInTrialAndTheNextBatchAsksToPurchase()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                var images = new List<string>();
                // Fourteen pictures are four more than the ten that trial mode lists.
                for (int i = 0; i < 14; i++)
                {
                    web.Picture("p" + i + ".jpg", 200 + i, 100);
                    images.Add("<img src=\"p" + i + ".jpg\">");
                }
                web.Page("many.html", "Many", images.ToArray());

                string output = phone.Run("select MainsList 1", "type WebAdr " + web.Root + "/many.html", "tap GoPics", "tap next", "1");

                string pictures = Phone.After(output, "tap GoPics");
                Assert.Contains("[message] In Trial Mode only a few images will be loaded", pictures);
                Assert.Contains("ListBox ThumpPivot1ListBox (10 items)", pictures);
                Assert.Contains("0: Image 200x100 px", pictures);
                Assert.Contains("9: Image 209x100 px", pictures);
                // Answering 1 to the purchase question opens the marketplace, and the list still
                // holds ten items afterwards.
                Assert.Contains("[launcher] marketplace", Phone.After(output, "1"));
                Assert.Contains("ListBox ThumpPivot1ListBox (10 items)", Phone.After(output, "1"));
            }
        }

        [Fact]
        public void FavouritesLoadEditAndDelete()
        {
            using (var web = new Web())
            using (var club = new MembersOnly("ann", "secret"))
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("g1.jpg", 301, 201);
                web.Picture("g2.jpg", 302, 202);
                web.Page("Gallery.html", "Gallery", "<img src=\"/g1.jpg\">", "<img src=\"/g2.jpg\">");
                string host = web.Root.Substring("http://".Length);
                // Gallery is stored without a scheme, and Club carries the user id and password
                // that its site asks for.
                SaveBookmarks(phone,
                    new BookMarks { BookMarkName = "Gallery", BookMarkUrl = host + "/Gallery.html", BookMarkCreateTS = new DateTime(2012, 1, 1, 10, 0, 0) },
                    new BookMarks { BookMarkName = "Club", BookMarkUrl = club.Address, BookMarkUlrUserid = "ann", BookMarkUrlPwd = "secret", BookMarkCreateTS = new DateTime(2012, 1, 2, 10, 0, 0) });

                // Club sorts before Gallery, so it is item 0. Selecting it logs in, Edit renames
                // item 1 to Pictures, and Delete on item 0 answered with 1 leaves one favourite.
                string output = phone.Run("select MainsList 1", "tap Fav", "select BookMarks 0", "tap GoPics", "tap Fav", "menu BookMarks 1 Edit",
                    "type FavName Pictures", "appbar save", "menu BookMarks 0 Delete", "1", "select BookMarks 0", "pivot MainPivot pictures",
                    "pivot MainPivot browser", "appbar add favorite");

                Assert.Contains("0: \"Club\"; \"" + club.Address + "\"", Phone.After(output, "tap Fav"));
                // The members page, and so its title, comes back only when the request carries
                // ann:secret as Basic credentials.
                Assert.Contains("\"Members only\"", Phone.After(output, "select BookMarks 0", 1));
                Assert.Contains("TextBox FavName: \"Gallery\"", Phone.After(output, "menu BookMarks 1 Edit"));
                // The renamed favourite keeps its place and its stored address, which is still
                // without a scheme.
                Assert.Contains("1: \"Pictures\"; \"" + host + "/Gallery.html\"", Phone.After(output, "appbar save"));
                string deleted = Phone.After(output, "1");
                Assert.Contains("ListBox BookMarks (1 items)", deleted);
                Assert.Contains("0: \"Pictures\"", deleted);
                Assert.Contains("WebBrowser MyBrowser: " + web.Root + "/Gallery.html \"Gallery\"", Phone.After(output, "select BookMarks 0"));
                // Once the favourite is loaded, Gallery's two pictures appear in the pictures
                // pivot item.
                Assert.Contains("1: Image 302x202 px", Phone.After(output, "pivot MainPivot pictures"));
                string add = Phone.After(output, "appbar add favorite");
                Assert.Contains("TextBox FavName: \"Gallery\"", add);
                Assert.Contains("TextBox FavNameAddress: \"" + web.Root + "/Gallery.html\"", add);
            }
        }

        [Fact]
        public void FavouriteWhosePasswordIsRefusedShowsAWebError()
        {
            using (var club = new MembersOnly("ann", "secret"))
            using (var phone = new Phone())
            {
                // This is the right user id with the wrong password, so the site keeps answering
                // 401.
                SaveBookmarks(phone, new BookMarks { BookMarkName = "Club", BookMarkUrl = club.Address, BookMarkUlrUserid = "ann", BookMarkUrlPwd = "wrong", BookMarkCreateTS = new DateTime(2012, 1, 2, 10, 0, 0) });

                string output = phone.Run("select MainsList 1", "tap Fav", "select BookMarks 0");

                string refused = Phone.After(output, "select BookMarks 0");
                Assert.Contains("[message] web error", refused);
                // A refused login shows a web error and stays on the browser page.
                Assert.Contains("=== IEServices ===", refused);
            }
        }

        // the favourites as the app keeps them, in place of those of its first start
        private static void SaveBookmarks(Phone phone, params BookMarks[] bookmarks)
        {
            // The run ends with quit; after it, exactly one MyBookMarks.txt must exist anywhere
            // under the data folder, or Single throws.
            phone.Run("quit");
            string saved = Directory.GetFiles(phone.DataFolder, "MyBookMarks.txt", SearchOption.AllDirectories).Single();
            using (FileStream file = File.Create(saved))
            {
                // The file is written with XmlSerializer over a List<BookMarks>, which replaces
                // its whole content.
                new XmlSerializer(typeof(List<BookMarks>)).Serialize(file, bookmarks.ToList());
            }
        }

        // a site of the test's own that asks for a user id and password
        private sealed class MembersOnly : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public MembersOnly(string user, string password)
            {
                // Port 0 lets the system pick a free port, and the probe is stopped so that
                // HttpListener can take that port.
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
                free.Stop();
                listener.Prefixes.Add(Address);
                listener.Start();
                // This is the Base64 of user:password, compared against the whole Authorization
                // header.
                string expected = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password));
                Task.Run(() =>
                {
                    // Requests are served one at a time until Dispose closes the listener;
                    // GetContext then throws HttpListenerException and the loop ends.
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = listener.GetContext();
                        }
                        catch (HttpListenerException)
                        {
                            return;
                        }
                        if (context.Request.Headers["Authorization"] != expected)
                        {
                            // A 401 with a Basic challenge makes a client that holds credentials
                            // send them on its next try.
                            context.Response.StatusCode = 401;
                            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"club\"");
                        }
                        else
                        {
                            byte[] page = System.Text.Encoding.UTF8.GetBytes("<html><head><title>Members only</title></head><body>hello</body></html>");
                            context.Response.OutputStream.Write(page, 0, page.Length);
                        }
                        context.Response.Close();
                    }
                });
            }

            public string Address { get; }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
