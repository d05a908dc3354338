/*
 * Lists the bookmarks bound to MasterData.DispBookMarks and handles choosing, editing and deleting
 * them. Tapping an entry stores its address and credentials in MasterData and navigates back. The
 * Edit menu item opens EditFavoritePage with the creation timestamp as text, and Delete asks for
 * confirmation before removing the bookmark, by that timestamp, from both the display list and the
 * stored list.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;

namespace WebPictureViewer
{ 
    public partial class FavoritesPage : PhoneApplicationPage
    {
        public FavoritesPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Assigned on each arrival; because the populate methods clear and refill this same
            // collection, changes made on the edit page appear without rebinding.
            this.BookMarks.ItemsSource = MasterData.DispBookMarks;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
 
        }

        private void BookMarks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An event with no added item, such as a deselection, is ignored.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            DisplayBookMarks BkMark = (DisplayBookMarks)e.AddedItems[0];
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
            MasterData.SelectedBookmarkUserid = BkMark.DisplayBookMarkUlrUserid;
            MasterData.SelectedBookmarkPassword = BkMark.DisplayBookMarkUrlPwd;
            this.NavigationService.GoBack();
           }

        private void EditBookMark_Click(object sender, RoutedEventArgs e)
        {
            string mnuHeader = (((sender as MenuItem).Header) as string);
            // ContainerFromItem maps the menu's bound item back to its list row; it gives null
            // when the row is not generated, and the click is then ignored.
            ListBoxItem listBoxItem = BookMarks.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;
            if (listBoxItem == null)
            {
                return;
            }

            DisplayBookMarks bookMark = (DisplayBookMarks)listBoxItem.DataContext;
            DateTime selDate = bookMark.DisplayBookMarkCreateTS;

            // Edit the bookmark.
            if (mnuHeader == "Edit")
            {
                // The timestamp is passed as current-culture text; EditFavoritePage parses it back
                // and matches it by that text.
                string newURL = string.Format("/Pages/EditFavoritePage.xaml?id={0}", Convert.ToString(selDate));
                this.NavigationService.Navigate(new Uri(newURL, UriKind.Relative));
            }
        }

        private void DeleteBookMark_Click(object sender, RoutedEventArgs e)
        {
            string mnuHeader = (((sender as MenuItem).Header) as string);
            ListBoxItem listBoxItem = this.BookMarks.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;
            if (listBoxItem == null)
            {
                return;
            }

            DisplayBookMarks bookMark = (DisplayBookMarks)listBoxItem.DataContext;
            DateTime selDate = bookMark.DisplayBookMarkCreateTS;

            // Delete the bookmark.
            if (mnuHeader == "Delete")
            {
                DeleteContact(selDate);
            }
        }
        /// <summary>
        /// Removes the bookmark with the given creation timestamp after the user confirms; an empty
        /// stored list exits before any prompt is shown.
        /// </summary>
        private void DeleteContact(DateTime dt)
        {
            // If there are no bookmarks, exit the method.
            if (MasterData.MyBookMarks.Count == 0)
            {
                return;
            }
            int? returnvalue = null;

            // Process the selection
            bool deleted = false;
            BookMarks selBk = new BookMarks();
            int idx = 0;
            returnvalue = null;

            IAsyncResult result = Guide.BeginShowMessageBox("Delete bookmark?",
                "The selected bookmark will be deleted ",
                new string[] { "Cancel", "OK" },
                0,
                MessageBoxIcon.None,
                null,
                null);

           // WaitOne blocks the calling thread until the user picks a button, which makes the
           // asynchronous Guide call behave synchronously.
           result.AsyncWaitHandle.WaitOne();
            returnvalue = Guide.EndShowMessageBox(result);

            // Index 1 is the OK button in the button array above.
            if (returnvalue == 1 && returnvalue != null)
            {
                // Each list is searched separately, because DispBookMarks is sorted by name while
                // MyBookMarks keeps its own order, so the same bookmark sits at different indexes.
                idx = MasterData.SearchDispL(MasterData.DispBookMarks, dt);
                if (idx != -1)
                {
                    MasterData.DispBookMarks.RemoveAt(idx);
                }
                idx = MasterData.SearchL(MasterData.MyBookMarks, dt);
                if (idx != -1)
                {
                    MasterData.MyBookMarks.RemoveAt(idx);
                }
                deleted = true;
            }

        }

    }
}
