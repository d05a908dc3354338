/*
 * Lists the RSS bookmarks held in MasterData. On a tap, it puts the chosen address into
 * MasterData's shared fields and then moves to RSSCanvas.xaml.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace WebPictureViewer
{
    public partial class RSSServices : PhoneApplicationPage
    {
        public RSSServices()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.RSSBookMarks.ItemsSource = MasterData.DispRSSBookMarks;
        }

        private void RSSBookMarks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with nothing added, and this
            // return ends that second call.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            DisplayBookMarks BkMark = (DisplayBookMarks)e.AddedItems[0];
            // Clearing it lets the same bookmark be tapped again later.
            RSSBookMarks.SelectedIndex = -1;
            string myaddr = BkMark.DisplayBookMarkUrl;
            if (myaddr.Length > 5)
            {
                   string myTemp = myaddr.ToLower() ;
                   if (myTemp.Substring(0, 5) != @"http:" && !myTemp.StartsWith("https:"))
                    {
                       myaddr = @"http://" + myaddr;
                    }
            }
            MasterData.IsBookmarkSelected = true;
            MasterData.SelectedBookmark = myaddr;
            MasterData.SelectedBookmarkUserid = "";
            this.NavigationService.Navigate(new Uri("/Pages/RSSCanvas.xaml", UriKind.Relative));
        }

        private void AddRSSFavoriteApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Pages/AddRSSFavoritePage.xaml", UriKind.Relative));
        }
    }
}
