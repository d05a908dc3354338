/*
 * Drives the app's start page. On load it shows or hides the Trial element from
 * MasterData.IsTrialMode, reads the user's options from isolated storage into public fields, and
 * makes sure a system tray progress indicator exists. Three lists act as menus: each navigates to
 * another page, clears its own selection, and ignores the empty event that clearing raises.
 * ShowBusyAnimation and HideBusyAnimation drive the shared indicator and depend on Loaded having
 * run first, because pi is assigned only there.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Threading;

namespace WebPictureViewer
{
    public partial class MainPage : PhoneApplicationPage
    {
        public int CanvasImageWidth = 470;
        public int CanvasImageHeight = 760;

        /// <summary>
        /// Application-wide key/value store kept in isolated storage; this page only reads from it.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public ProgressIndicator pi;

        // Settings
        public string dataConnectionType = "";
        public string connectionType = "";
        public string favoriteLoading = "";
        public string warnOnExit = "True";
        public string launchWebsite = "";
        public string isLaunchSiteonLoad = "False";

        public ImageSource CanvasImageSource;

        public int imageLoadCount = 0;
        public int liveTileUpdFreq = 0;

        public bool RegexPageTitleProcessingComplete;
        public bool PivotLocked;
        /// <summary>
        /// Static, so a single instance is shared by every MainPage; it starts unsignaled.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        public MainPage()
        {
            InitializeComponent();
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {   
        }

        // When page is loaded.  Load it up
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (MasterData.IsTrialMode)
            {
                Trial.IsEnabled = true;
                Trial.Visibility = Visibility.Visible;
            }
            else
            {
                Trial.IsEnabled = false;
                Trial.Visibility = Visibility.Collapsed;
            }

            // Load user settings
            GetUserSettings();

            MasterData.AppRunStats = "Launching";
            
            // Reuses an indicator already on the tray; only when none exists is a new one created,
            // attached to this page and left hidden with an indeterminate animation.
            pi = SystemTray.ProgressIndicator;

            if (pi == null)
            {
                pi = new ProgressIndicator();
                SystemTray.SetProgressIndicator(this, pi);
                pi.IsVisible = false;             
                pi.IsIndeterminate = true;
            }
        }

        private void ShowConnectionErrMsg()
        {
            string errmsg = "";            
            // Values arrive already normalised by GetUserSettings, so a stored "WifiOnly" is seen
            // here as "Wireless80211"; the default "WifiOrCellular" falls through to the generic
            // message.
            switch (dataConnectionType)
            {
                case "Wireless80211":
                    errmsg = "Wifi connection not available, please update settings to use an alternate data connection";
                    break;

                case "MobileBroadband":
                    errmsg = "Cellular data connection not available, please update settings to use an alternate data connection.  If a cellular connection is available, try turning off WiFi.";
                    break;

                default:
                    errmsg = "Preferred data connection not available, please update settings to use an alternate data connection";
                    break;
            }
            MessageBox.Show(errmsg);
        }

        // retrieve user settings
        private void GetUserSettings()
        {
            // DataConnectionType
            if (settings.Contains("DataConnectionType"))
            {
                // The stored choices WifiOnly and CellularOnly are rewritten to the
                // NetworkInterfaceType member names Wireless80211 and MobileBroadband; any other
                // stored string, WifiOrCellular included, is kept unchanged.
                settings.TryGetValue<string>("DataConnectionType", out dataConnectionType);

                // Change values to enum value
                if (dataConnectionType == "WifiOnly") { dataConnectionType = "Wireless80211"; }
                if (dataConnectionType == "CellularOnly") { dataConnectionType = "MobileBroadband"; }
            }
            else
            {
                // With no saved choice, either connection type is acceptable.
                dataConnectionType = "WifiOrCellular";
            }

            // FavoriteLoading
            if (settings.Contains("FavoriteLoading"))
            {
                settings.TryGetValue<string>("FavoriteLoading", out favoriteLoading);
            }
            else
            {
                
                favoriteLoading = "BrowserAndCanvas";
            }

            // ImageLoadCount
            if (settings.Contains("ImageLoadCount"))
            {
                // This count is stored as an int, unlike the other options, which are strings;
                // with no saved value 20 is used.
                settings.TryGetValue<int>("ImageLoadCount", out imageLoadCount);
            }
            else
            {
                imageLoadCount = 20;
            }

            // WarnOnExit
            if (settings.Contains("WarnOnExit"))
            {
                // Yes/no options are kept as the strings "True" and "False" rather than as bool.
                settings.TryGetValue<string>("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";
            }

            // LaunchWebsite
            if (settings.Contains("LaunchWebsite"))
            {
                settings.TryGetValue<string>("LaunchWebsite", out launchWebsite);
            }
            else
            {
                launchWebsite = "";
            }

            // IsLaunchSiteonLoad
            if (settings.Contains("IsLaunchSiteonLoad"))
            {
                settings.TryGetValue<string>("IsLaunchSiteonLoad", out isLaunchSiteonLoad);
            }
            else
            {
                isLaunchSiteonLoad = "False";
            }
        }
        
        // User is clicking on settings, navigate to the usersettings page
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            string requestStr = string.Format("/Pages/UserSettings.xaml");
            NavigationService.Navigate(new Uri(requestStr, UriKind.Relative));
        }

        // Drop Down User Desires Here
        private void Pics_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises this handler again with no added items;
            // this return stops that second call from navigating.
            if (e.AddedItems.Count < 1)
            { return; }

            // Navigate to the new page
            int mySI = -1;
            // Index 0 leaves mySI at -1, so it reaches the default case, as does any index above
            // 2: index 0 opens BingServices, 1 opens IEServices and 2 opens RSSServices.
            if (MainsList.SelectedIndex!=0)
            { mySI = MainsList.SelectedIndex; }

            // Clearing the selection before navigating means choosing the same item again later
            // still raises SelectionChanged.
            MainsList.SelectedIndex = -1;
            switch (mySI)
            {
                case 1:
                    string requestStr = string.Format("/Pages/IEServices.xaml");
                    NavigationService.Navigate(new Uri(requestStr, UriKind.Relative));
                    break;

                case 2:
                    string requestRSSStr = string.Format("/Pages/RSSServices.xaml");
                    NavigationService.Navigate(new Uri(requestRSSStr, UriKind.Relative));
                    break;
                default:
                    string requestStr1 = string.Format("/Pages/BingServices.xaml");
                    NavigationService.Navigate(new Uri(requestStr1, UriKind.Relative));
                    break;
            }
        }

        private void Instructions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1)
            { return; }

            int mySI = -1;
            // The index is worked out as in the other menus, but the switch is absent here, so
            // every selection opens the help page.
            if (helpList.SelectedIndex != 0)
            { mySI = helpList.SelectedIndex; }

            helpList.SelectedIndex = -1;

            // Navigate to the new page

            string requestStr = string.Format("/Pages/HelpPage.xaml");
            NavigationService.Navigate(new Uri(requestStr, UriKind.Relative));
        }

        // Main Menu Selected Changed Drop Down Box
        private void Settings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1)
            { return; }

            int mySI = -1;
            // Index 1 opens the about page, 2 shows this app's Store details page, and 0 or any
            // other index opens user settings.
            if (settingsList.SelectedIndex != 0)
            { mySI = settingsList.SelectedIndex; }

            settingsList.SelectedIndex = -1;

            // Navigate to the new page
            switch (mySI)
            {
                case 1:
                    string requestStrAbout = string.Format("/Pages/AboutPage.xaml");
                    NavigationService.Navigate(new Uri(requestStrAbout, UriKind.Relative));
                    break;
                case 2:
                    // Any exception from showing the Marketplace task is caught and dropped, and
                    // the user stays on this page.
                    try
                    {
                        MarketplaceDetailTask _marketplaceDetailTask = new MarketplaceDetailTask();
                        _marketplaceDetailTask.Show();
                    }
                    catch
                    {
                    }
                    break;
                default:
                    string requestStr = string.Format("/Pages/UserSettings.xaml");
                    NavigationService.Navigate(new Uri(requestStr, UriKind.Relative));
                    break;
            }
        }

        // Create the busy animation ...
        private void ShowBusyAnimation(string text)
        {

            // Needs pi from PhoneApplicationPage_Loaded, because pi is null until then; the tray
            // is made visible at 80% opacity with a blue background before the text is shown.
            SystemTray.Opacity = .8;
            
            SystemTray.IsVisible = true;
            SystemTray.BackgroundColor = Colors.Blue;

            pi.Text = text;
            pi.IsVisible = true;
            
        }

        // Hide the busy animation
        private void HideBusyAnimation()
        {
            // Clears the text as well as hiding the indicator so the next ShowBusyAnimation starts
            // empty, then hides the whole tray.
            pi.Text = "";
            pi.IsVisible = false;

            SystemTray.IsVisible = false;
        }
    }
}
