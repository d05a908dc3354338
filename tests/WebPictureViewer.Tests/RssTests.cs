using Xunit;

namespace WebPictureViewer.Tests
{
    public class RssTests
    {
        [Fact]
        public void FeedAddedIsListedAfterARestartAndOpensItsPictures()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("one.jpg", 1611, 401);
                web.Picture("two.jpg", 1622, 402);
                File.WriteAllText(Path.Combine(web.Folder, "Cars.xml"), "<?xml version=\"1.0\"?>\n<rss version=\"2.0\"><channel><title>Cars</title>\n"
                    + "<item><title>One</title><description><![CDATA[<img src=\"" + web.Root + "/one.jpg\">]]></description></item>\n"
                    + "<item><title>Two</title><description><![CDATA[<img src=\"" + web.Root + "/two.jpg\">]]></description></item>\n"
                    + "</channel></rss>\n");
                string host = web.Root.Substring("http://".Length);

                string added = phone.Run("select MainsList 2", "appbar add", "type FavName Cars", "type FavNameAddress " + host + "/Cars.xml", "appbar save");
                string output = phone.Run("select MainsList 2", "select RSSBookMarks 0", "select ThumpPivot1ListBox 0", "wait 2", "appbar next image", "wait 1", "back", "1");

                Assert.Contains("=== AddRSSFavoritePage ===", Phone.After(added, "appbar add"));
                Assert.Contains("0: \"Cars\"; \"" + host + "/Cars.xml\"", Phone.After(added, "appbar save"));
                Assert.Contains("0: \"Cars\"; \"" + host + "/Cars.xml\"", Phone.After(output, "select MainsList 2"));
                string pictures = Phone.After(output, "select RSSBookMarks 0");
                Assert.Contains("=== RSSCanvas ===", pictures);
                Assert.Contains("0: Image 1611x401 px", pictures);
                Assert.Contains("1: Image 1622x402 px", pictures);
                Assert.Contains("ScrollViewer ImgScroll scrolled to 200,0", Phone.After(output, "wait 2"));
                Assert.Contains("Image ImgZoom 1622x402 px", Phone.After(output, "appbar next image"));
                Assert.DoesNotContain("scrolled to", Phone.After(output, "wait 1"));
                Assert.Contains("=== RSSServices ===", Phone.After(output, "1"));
            }
        }

        [Fact]
        public void FeedListsEachPictureOnceARedirectedLinkOpensItsPageAndABadAddressIsRefused()
        {
            using (var web = new Web())
            using (var phone = new Phone { Proxy = web.Proxy })
            {
                web.Picture("t1.jpg", 111, 111);
                web.Picture("one.jpg", 611, 401);
                web.Picture("two.jpg", 622, 402);
                web.Picture("Three.JPG", 633, 403);
                web.Picture("four.jpg", 644, 404);
                web.Picture("five.jpg", 655, 405);
                web.Page("p1.html", "P1", "<img src=\"/four.jpg\">", "<img src=\"/five.jpg\">");
                File.WriteAllText(Path.Combine(web.Folder, "feed.xml"), "<?xml version=\"1.0\"?>\n<rss version=\"2.0\"><channel><title>Cars</title>\n"
                    + "<item><title>One</title><description><![CDATA[<img src=\"" + web.Root + "/one.jpg\">]]></description></item>\n"
                    + "<item><title>Link</title><description><![CDATA[<a href=\"/go?to=" + Uri.EscapeDataString(web.Root + "/p1.html").ToLower() + "\"><img src=\"/t1.jpg\"></a>]]></description></item>\n"
                    + "<item><title>Two</title><description><![CDATA[<img src=\"" + web.Root + "/two.jpg\">]]></description></item>\n"
                    + "<item><title>Three</title><description><![CDATA[<img src=\"" + web.Root + "/Three.JPG\">]]></description></item>\n"
                    + "<item><title>Proxied</title><description><![CDATA[<img src=\"/img?u=" + web.Root + "/two.jpg\">]]></description></item>\n"
                    + "</channel></rss>\n");

                string output = phone.Run("select MainsList 2", "appbar add", "type FavName Cars", "type FavNameAddress " + web.Root + "/feed.xml", "appbar save",
                    "select RSSBookMarks 0", "appbar save image", "select ThumpPivot1ListBox 0", "back", "1",
                    "appbar add", "type FavName Bad", "type FavNameAddress exa mple.com/feed.xml", "appbar save", "select RSSBookMarks 0");

                string pictures = Phone.After(output, "select RSSBookMarks 0", 1);
                Assert.Contains("ListBox ThumpPivot1ListBox (4 items)", pictures);
                Assert.Contains("0: Image 111x111 px", pictures);
                Assert.Contains("1: Image 611x401 px", pictures);
                Assert.Contains("2: Image 622x402 px", pictures);
                Assert.Contains("3: Image 633x403 px", pictures);
                Assert.Contains("=== RSSCanvas ===", Phone.After(output, "appbar save image"));
                string page = Phone.After(output, "select ThumpPivot1ListBox 0");
                Assert.Contains("0: Image 644x404 px", page);
                Assert.Contains("1: Image 655x405 px", page);
                string bad = Phone.After(output, "select RSSBookMarks 0", 2);
                Assert.Contains("[message] Invalid address", bad);
                Assert.DoesNotContain("[still busy", bad);
            }
        }
    }
}
