/*
 * Page for adding a bookmark: on load it prefills the address and name from the current download
 * URL and page title in MasterData. Saving appends a new bookmark, rebuilds the display list and
 * goes back; Cancel goes back with no change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WebPictureViewer
{
    public partial class AddFavoritePage : PhoneApplicationPage
    {
        public AddFavoritePage()
        {
            InitializeComponent();
        }

        private void SaveFavoriteApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // DateTime.Now becomes the bookmark's identity for the later edit and delete lookups.
            BookMarks BkMarks = new BookMarks
            {
                BookMarkCreateTS = DateTime.Now,
                BookMarkUrl = FavNameAddress.Text,
                BookMarkUlrUserid = WebUserid.Text,
                BookMarkUrlPwd = WebPassword.Text,
                BookMarkName = FavName.Text

            };
             MasterData.MyBookMarks.Add(BkMarks);
             MasterData.PouplateBookMarks();
            this.NavigationService.GoBack();
        }

        private void CancelApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            FavNameAddress.Text = MasterData.DownloadUrl;
            FavName.Text = MasterData.PageTitle;
        }
    }
}
