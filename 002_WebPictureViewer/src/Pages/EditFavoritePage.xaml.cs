/*
 * Edits one existing bookmark, chosen by its creation timestamp, which arrives as text in the id
 * query parameter. On load it finds the bookmark's index in MyBookMarks and fills the fields;
 * saving writes them back to that same index, rebuilds the display list and goes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace WebPictureViewer.Pages
{
    public partial class EditFavoritePage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        DateTime passedTaskCreateTS;
        DateTime BookMarkCreateTS;
        /// <summary>
        /// Index of the bookmark in MyBookMarks found on load, or -1 when no timestamp matched;
        /// save writes through it.
        /// </summary>
        int x;
        public EditFavoritePage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            string id = NavigationContext.QueryString["id"];
            // Convert.ToDateTime parses with the current culture, matching how FavoritesPage
            // formatted the value; any fraction of a second is already gone, which SearchL
            // tolerates because it compares formatted text.
            passedTaskCreateTS = Convert.ToDateTime(id);
            x = MasterData.SearchL(MasterData.MyBookMarks, passedTaskCreateTS);
            if (x != -1)
            {
         
                BookMarkCreateTS = MasterData.MyBookMarks[x].BookMarkCreateTS;
                FavNameAddress.Text = MasterData.MyBookMarks[x].BookMarkUrl;
                WebUserid.Text = MasterData.MyBookMarks[x].BookMarkUlrUserid;
                WebPassword.Text = MasterData.MyBookMarks[x].BookMarkUrlPwd;
                FavName.Text = MasterData.MyBookMarks[x].BookMarkName;
            }
        }

        private void SaveFavoriteApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Writing back the timestamp read on load keeps the bookmark's identity unchanged.
            MasterData.MyBookMarks[x].BookMarkCreateTS = BookMarkCreateTS;
            MasterData.MyBookMarks[x].BookMarkUrl = FavNameAddress.Text;
            MasterData.MyBookMarks[x].BookMarkUlrUserid = WebUserid.Text;
            MasterData.MyBookMarks[x].BookMarkUrlPwd = WebPassword.Text;
            MasterData.MyBookMarks[x].BookMarkName = FavName.Text;
            MasterData.PouplateBookMarks();
            this.NavigationService.GoBack();
        }

        private void CancelApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        private void PhoneApplicationPage_Loaded_1(object sender, RoutedEventArgs e)
        {

        }
        }
    }
