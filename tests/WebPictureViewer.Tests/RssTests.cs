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
                web.Picture("one.jpg", 611, 401);
                web.Picture("two.jpg", 622, 402);
                File.WriteAllText(Path.Combine(web.Folder, "feed.xml"), "<?xml version=\"1.0\"?>\n<rss version=\"2.0\"><channel><title>Cars</title>\n"
                    + "<item><title>One</title><description><![CDATA[<img src=\"" + web.Root + "/one.jpg\">]]></description></item>\n"
                    + "<item><title>Two</title><description><![CDATA[<img src=\"" + web.Root + "/two.jpg\">]]></description></item>\n"
                    + "</channel></rss>\n");
                string host = web.Root.Substring("http://".Length);

                string added = phone.Run("select MainsList 2", "appbar add", "type FavName Cars", "type FavNameAddress " + host + "/feed.xml", "appbar save");
                string output = phone.Run("select MainsList 2", "select RSSBookMarks 0", "select ThumpPivot1ListBox 1", "back", "1");

                Assert.Contains("=== AddRSSFavoritePage ===", Phone.After(added, "appbar add"));
                Assert.Contains("0: \"Cars\"; \"" + host + "/feed.xml\"", Phone.After(added, "appbar save"));
                Assert.Contains("0: \"Cars\"; \"" + host + "/feed.xml\"", Phone.After(output, "select MainsList 2"));
                string pictures = Phone.After(output, "select RSSBookMarks 0");
                Assert.Contains("=== RSSCanvas ===", pictures);
                Assert.Contains("0: Image 611x401 px", pictures);
                Assert.Contains("1: Image 622x402 px", pictures);
                Assert.Contains("Image ImgZoom 622x402 px", Phone.After(output, "select ThumpPivot1ListBox 1"));
                Assert.Contains("=== RSSServices ===", Phone.After(output, "1"));
            }
        }
    }
}
