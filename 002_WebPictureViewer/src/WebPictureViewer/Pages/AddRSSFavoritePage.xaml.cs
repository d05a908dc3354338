/*
 * Page for saving an RSS bookmark: on load the address box is filled from MasterData.RSSUrl, and
 * saving builds a BookMarks entry from both text boxes, adds it to MasterData.MyRSSBookMarks, then
 * navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;



namespace WebPictureViewer
{
    public partial class AddRSSFavoritePage : PhoneApplicationPage
    {
        public AddRSSFavoritePage()
        {
            InitializeComponent();
        }


        private void SaveFavoriteApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            BookMarks bm=new BookMarks();
            bm.BookMarkCreateTS=DateTime.Now;
            bm.BookMarkUrl=FavNameAddress.Text;
            // RSS bookmarks get empty credential fields.
            bm.BookMarkUlrUserid="";
            bm.BookMarkUrlPwd="";
            bm.BookMarkName=FavName.Text;
            MasterData.MyRSSBookMarks.Add(bm);
            // Runs after Add so the repopulated data includes this entry.
            MasterData.PouplateRSSBookMarks();
            this.NavigationService.GoBack();
        }

        private void CancelApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Overwrites any typed address whenever the page loads.
            FavNameAddress.Text = MasterData.RSSUrl;
        }

    }
}
