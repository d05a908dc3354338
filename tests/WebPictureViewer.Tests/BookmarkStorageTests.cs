/*
 * Checks that bookmarks written by SerializeMyData come back through DeSerializeMyData with every
 * field kept, and that PouplateBookMarks lists them by name. It also checks that a file that was
 * never written leaves a single default bookmark.
 */
using WebPictureViewer;
using Xunit;

namespace WebPictureViewer.Tests
{
    public class BookmarkStorageTests
    {
        [Fact]
        public void SavedBookmarksComeBackAndAreListedByName()
        {
            // A fresh name on each run keeps this file apart from any other.
            string file = "Bookmarks-" + Guid.NewGuid() + ".txt";
            var saved = new List<BookMarks>
            {
                new BookMarks { BookMarkName = "Zoo", BookMarkUrl = "http://zoo.example/", BookMarkCreateTS = new DateTime(2012, 5, 1, 10, 0, 0) },
                new BookMarks { BookMarkName = "Art", BookMarkUrl = "http://art.example/", BookMarkUlrUserid = "me", BookMarkUrlPwd = "pw" }
            };

            SerializeOrDeSerializeMyFileData.SerializeMyData(file, saved);
            MasterData.MyBookMarks = SerializeOrDeSerializeMyFileData.DeSerializeMyData(file);
            SerializeOrDeSerializeMyFileData.DeleteFile(file);
            // Zoo was saved first but is listed second, because the display list is ordered by
            // name.
            MasterData.PouplateBookMarks();

            Assert.Equal(new[] { "Art", "Zoo" }, MasterData.DispBookMarks.Select(b => b.DisplayBookMarkName));
            Assert.Equal("me", MasterData.DispBookMarks[0].DisplayBookMarkUlrUserid);
            Assert.Equal("pw", MasterData.DispBookMarks[0].DisplayBookMarkUrlPwd);
            Assert.Equal(new DateTime(2012, 5, 1, 10, 0, 0), MasterData.DispBookMarks[1].DisplayBookMarkCreateTS);

            // This name is never written, yet after PouplateBookMarks exactly one default entry is
            // shown.
            MasterData.MyBookMarks = SerializeOrDeSerializeMyFileData.DeSerializeMyData("MyBookMarks-none-" + Guid.NewGuid() + ".txt");
            MasterData.PouplateBookMarks();

            Assert.Equal("National Weather Service", Assert.Single(MasterData.DispBookMarks).DisplayBookMarkName);
            Assert.Equal("http://graphical.weather.gov/", MasterData.DispBookMarks[0].DisplayBookMarkUrl);
        }
    }
}
