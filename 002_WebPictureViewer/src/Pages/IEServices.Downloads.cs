/*
 * Fetches web pages, scrapes image links out of their HTML with regular expressions, and downloads
 * those images into the IEServices page's thumbnail lists or canvas. A requested page goes to
 * backgroundWorkerDownloadString, whose DoWork blocks until WC1's completion handler sets
 * MasterData.DownloadStringComplete. Its RunWorkerCompleted then runs RegularExpressions1,
 * ScanUniqueUrl and CopyLinks on the UI thread to build MyImageUnique, and passes the result to
 * PullImagesFromWeb. That method starts backgroundWorkerDownloadImage, which walks a window of
 * MyImageUnique, dispatching one DownloadImage at a time and waiting for DownLoadFileData to set
 * MasterData.DownloadComplete. MasterData.URLLevel decides whether each result goes to
 * DisplayImageL0, DisplayImageL1 or the canvas, and single images use WC2 through
 * DownloadSingleImage and DownLoadSingleFileData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using WebPictureViewer.Classes;
using Microsoft.Xna.Framework.GamerServices;

namespace WebPictureViewer
{
    public partial class IEServices : PhoneApplicationPage
    {        
        /// <summary>
        /// Runs each time the page loads. It reads the settings and checks the connection. It then
        /// either opens a bookmark chosen on another page, or sets up the progress indicator,
        /// optionally loads the start site, and binds the thumbnail lists.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

            GetUserSettings();

            // Check if Network connection is available
            bool connected = CheckNetworkConnection();
            // With no acceptable connection the handler returns here, before the bookmark,
            // indicator and binding steps below.
            if (!connected)
            {
                return;
            }

            //Launch BookMarkSelectedUrl, has been selected from the bookmark page
            if (MasterData.IsBookmarkSelected == true)
            {
                // The flag is cleared at once so that a later load of this page does not open the
                // same bookmark again.
                MasterData.IsBookmarkSelected = false;
                MasterData.URLLevel = 0;
                MasterData.DownloadUrl = MasterData.SelectedBookmark;
                MasterData.L1ImagePointer = 0;
                MasterData.L2ImagePointer = 0;
                MasterData.L3ImagePointer = 0;
                // A busy string worker means an earlier page is still loading. Its WebClient is
                // cancelled and the user is asked to try again instead of queuing this bookmark.
                if (backgroundWorkerDownloadString.IsBusy == true)
                {
                    MessageBox.Show("Previous page load not complete, please try again");
                    WC1.CancelAsync();
                    return;
                }

                LoadBookmarkSelectedUrl();
                return;
            }

            //set the user id so that the password does not mess up other bookmarks
            MasterData.SelectedBookmarkUserid = "";
            MasterData.SelectedBookmark = "";

            //Set the progress indicator
            pi = SystemTray.ProgressIndicator;
            // A progress indicator is created and attached to the system tray only if the tray has
            // none yet. ShowBusyAnimation and HideBusyAnimation write their text into pi.
            if (pi == null)
            {
                pi = new ProgressIndicator();
                SystemTray.SetProgressIndicator(this, pi);
                pi.IsVisible = false;
                pi.IsIndeterminate = true;
            }

            // Opens the configured start site only on the first load after launch. AppRunStats is
            // switched to Loaded so later loads skip this step.
            if (isLaunchSiteonLoad == "True" && MasterData.AppRunStats == "Launching")
            {
                MasterData.AppRunStats = "Loaded";
                AppLaunchLoad();
            }

            // Binding the shared ObservableCollections lets the list boxes show thumbnails as
            // DownLoadFileData adds them.
            ThumpPivot1ListBox.ItemsSource = MasterData.DisplayImageL0;
            ThumpPivot2ListBox.ItemsSource = MasterData.DisplayImageL1;
            
            ImgZoom.Source = CanvasImageSource;             
        }

        /// <summary>
        /// Check if Network connection is available
        /// </summary>
        /// <returns></returns>
        private bool CheckNetworkConnection()
        {
    
            
            var connectionType1 = NetworkInterface.NetworkInterfaceType;
            //"Ethernet" -Specifies an IEEE 802.3 network card is used.
            //"Wireless80211" - The wireless LAN IEEE 802.11-2007 standard is used.
            //"MobileBroadband" -The mobile broadband network is used.
            //Unknown - The connection type is unknown.
            //None - No active connection.
            //"Ppp" - Point-to-point protocol (PPP) is used.


            if (connectionType1 == NetworkInterfaceType.None)
            {
                ShowConnectionErrMsg();
                return false;
            }

            // The enum value is compared as text. Both mobile-broadband variants are folded into
            // MobileBroadband to match the form the stored preference is mapped to.
            connectionType = connectionType1.ToString();
            //MobileBroadband GSM or CDMA
            if (connectionType == "MobileBroadbandGsm" || connectionType == "MobileBroadbandCdma")
            {
                connectionType = "MobileBroadband";
            }
           
            // Fails when the active connection differs from the preferred one, unless the
            // preference allows either kind or the connection is Ethernet. Example: with a
            // Wireless80211 preference, a MobileBroadband connection fails and an Ethernet one
            // passes.
            if (dataConnectionType != connectionType && dataConnectionType != "WifiOrCellular" && connectionType != "Ethernet")
            {
                ShowConnectionErrMsg();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the message from the preferred connection type, not the active one. The
        /// WifiOrCellular preference falls through to the default text.
        /// </summary>
        private void ShowConnectionErrMsg()
        {
            string errmsg = "";

            switch (dataConnectionType)
            {
                case "Wireless80211":
                    errmsg = "Wifi connection not available, please update settings to use an alternate data connection"; 
                    break;
                case "MobileBroadband":
                    errmsg = "Cellular data connection not available, please update settings to use an alternate data connection. If a cellular connection is available, try turning off WiFi. "; 
                    break;
                default:
                    errmsg = "Preferred data connection not available, please update settings to use an alternate data connection"; 
                    break;

            }
            MessageBox.Show(errmsg);
        }

        /// <summary>
        /// Get User settings from IsolatedStorage, if they do not exits use default settings
        /// </summary>
        private void GetUserSettings()
        {
            // Check if the settings are in Storage.
            if (settings.Contains("DataConnectionType"))
            {
                // The stored choices WifiOnly and CellularOnly are mapped to the
                // NetworkInterfaceType names that CheckNetworkConnection compares against.
                settings.TryGetValue("DataConnectionType", out dataConnectionType);
                if (dataConnectionType == "WifiOnly") { dataConnectionType = "Wireless80211"; }
                if (dataConnectionType == "CellularOnly") { dataConnectionType = "MobileBroadband"; }
            }
            else
            {
                dataConnectionType = "WifiOrCellular";
            }

            if (settings.Contains("FavoriteLoading"))
            {
                settings.TryGetValue("FavoriteLoading", out favoriteLoading);
            }
            else
            {
                favoriteLoading = "CanvasAndBrowser";
            }

            if (settings.Contains("ImageLoadCount"))
            {
                settings.TryGetValue("ImageLoadCount", out imageLoadCount);
            }
            else
            {
                imageLoadCount = 20;
            }

            if (settings.Contains("WarnOnExit"))
            {
                settings.TryGetValue("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";
            }

            if (settings.Contains("LaunchWebsite"))
            {
                settings.TryGetValue("LaunchWebsite", out launchWebsite);
            }
            else
            {
                launchWebsite = "";
            }

            if (settings.Contains("IsLaunchSiteonLoad"))
            {
                settings.TryGetValue("IsLaunchSiteonLoad", out isLaunchSiteonLoad);
            }
            else
            {
                isLaunchSiteonLoad = "False";
            }

            // Without a stored value, slideShowCount keeps its field value; the slide-show timer
            // interval is set from it in seconds either way.
            if (settings.Contains("SlideShowCount"))
            {
                settings.TryGetValue("SlideShowCount", out slideShowCount);
            }
            timer.Interval = TimeSpan.FromSeconds(slideShowCount);

            // Trial mode caps each batch at 10 images whatever the stored setting says.
            if (MasterData.IsTrialMode == true)
            {
                imageLoadCount = 10;
            }
        }

        private void AppLaunchLoad()
        {
            if (dataConnectionType != connectionType && dataConnectionType != "WifiOrCellular" && connectionType != "Ethernet")
            {
                ShowConnectionErrMsg();
                return;
            }

            WebAdr.Text = launchWebsite;
            if (String.IsNullOrEmpty(WebAdr.Text))
            {
                return;
            }
            
            if (WebAdr.Text.Equals("about:blank")) { return; }
            //must have protocols
            if (!WebAdr.Text.StartsWith("http://") && !WebAdr.Text.StartsWith("https://"))
            {
                WebAdr.Text = "http://" + WebAdr.Text;
            }
            MasterData.DownloadUrl = WebAdr.Text;
            LoadBookmarkSelectedUrl();
        }

        /// <summary>
        /// Empties the three display lists and the raw link list. MyImageUnique and the saved links
        /// for each level are left as they are.
        /// </summary>
        private void ClearImages()
        {
            MasterData.DisplayImageL0.Clear();
            MasterData.DisplayImageL1.Clear();
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();
        }

        private void Gobut_Click(object sender, RoutedEventArgs e)
        {

            bool connected = CheckNetworkConnection();
            if (!connected)
            {
                return;
            }


            //must have text
            if (String.IsNullOrEmpty(WebAdr.Text))
            {
                return;
            }
            //ignore blank pages
            if (WebAdr.Text.Equals("about:blank")) { return; }
            //must have protocols
            if (!WebAdr.Text.StartsWith("http://") && !WebAdr.Text.StartsWith("https://"))
            {
                WebAdr.Text = "http://" + WebAdr.Text;
            }
            MasterData.DownloadUrl = WebAdr.Text;


            try
            {
                // Text that does not parse as a Uri throws UriFormatException. It is swallowed, so
                // the address box keeps what was typed and nothing loads.
                MyBrowser.Navigate(new Uri(WebAdr.Text));
            }
            catch (System.UriFormatException)
            {
                //invalid URLs which cannot be navigated by 
            }
        }

        /// <summary>
        /// Enter in the address box does what the go button does, except that it first moves focus
        /// to the browser so the on-screen keyboard closes. DownloadUrl is then set later by
        /// MyBrowser_Navigated.
        /// </summary>
        private void WebAdr_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {

                // Check if Network connection is available
                bool connected = CheckNetworkConnection();
                if (!connected)
                {
                    return;
                }


                //focus to the browser and close keyboard
                MyBrowser.Focus();
                //must have text
                if (String.IsNullOrEmpty(WebAdr.Text))
                {
                    return;
                }
                //ignore blank pages
                if (WebAdr.Text.Equals("about:blank")) { return; }
                //must have protocols
                if (!WebAdr.Text.StartsWith("http://") && !WebAdr.Text.StartsWith("https://"))
                {
                    WebAdr.Text = "http://" + WebAdr.Text;
                }

                try
                {
                    MyBrowser.Navigate(new Uri(WebAdr.Text));
                }
                catch (System.UriFormatException)
                {
                    //invalid URLs which cannot be navigated by 
                }
            }
        }


        /// <summary>
        /// Starts a fresh scrape of the address in the box into the first thumbnail list. Before
        /// anything else it cancels both WebClients, resets every paging pointer to 0 and clears
        /// the display lists. The old results are therefore gone even if the address turns out to
        /// be empty.
        /// </summary>
        private void GoPics_Click(object sender, RoutedEventArgs e)
        {

            // Check if Network connection is available
            bool connected = CheckNetworkConnection();
            if (!connected)
            {
                return;
            }


            // DownloadComplete false holds any image worker that is still running inside its wait
            // loop, so it dispatches nothing further.
            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = false;
            WC1.CancelAsync();
            WC2.CancelAsync();
            MainPivot.SelectedItem = ThumpPivot1;
            MasterData.URLLevel = 0;
            MasterData.L1ImagePointer = 0;
            MasterData.L2ImagePointer = 0;
            MasterData.L3ImagePointer = 0;

            MasterData.L1ImageLowerPointer = 0;
            MasterData.L1ImageUpperPointer = 0;
            MasterData.L2ImageLowerPointer = 0;
            MasterData.L2ImageUpperPointer = 0;

            ClearImages();

            //must have text
            if (String.IsNullOrEmpty(WebAdr.Text))
            {
                return;
            }
            //ignore blank pages
            if (WebAdr.Text.Equals("about:blank")) { return; }
            //must have protocols
            if (!WebAdr.Text.StartsWith("http://") && !WebAdr.Text.StartsWith("https://"))
            {
                WebAdr.Text = "http://" + WebAdr.Text;
            }
            MasterData.DownloadUrl = WebAdr.Text;

            try
            {
                // ExtractImages must be set before the worker starts, because its completion
                // handler reads it. If the worker is already busy, this request is not queued.
                MasterData.ExtractImages = true;
                if (
                    backgroundWorkerDownloadString.IsBusy != true)
                {
                    backgroundWorkerDownloadString.RunWorkerAsync();
                }
            }
            catch
            {
                MessageBox.Show("Error");
            }
           
            
        }  // End of GoPics_Click



        /// <summary>
        /// Opens MasterData.DownloadUrl according to the FavoriteLoading setting. CanvasOnly
        /// scrapes it into thumbnails, BrowserOnly only shows it in the browser, CanvasAndBrowser
        /// does both, and any other value behaves like BrowserOnly. A bookmark with a user id skips
        /// all of these and is loaded with credentials through LoadPassworddSites.
        /// </summary>
        private void LoadBookmarkSelectedUrl()
        {
            //Sets the professional account user name from MasterData.SelectedBookmarkUserid
            MasterData.L1ImagePointer = 0;
            MasterData.L2ImagePointer = 0;
            MasterData.URLLevel = 0;

            MasterData.L1ImageLowerPointer = 0;
            MasterData.L1ImageUpperPointer = 0;
            MasterData.L2ImageLowerPointer = 0;
            MasterData.L2ImageUpperPointer = 0;


            try
            {
                if (MasterData.SelectedBookmarkUserid == "") //load as a favorite e.g use cache
                {
                    switch (favoriteLoading)
                    {
                        case "CanvasOnly":
                            MainPivot.SelectedItem = ThumpPivot1;
                            ClearImages();
                            MasterData.ExtractImages = true;
                            if (backgroundWorkerDownloadString.IsBusy != true)
                            {
                                backgroundWorkerDownloadString.RunWorkerAsync();
                            }
                            break;
                        case "BrowserOnly":
                            MainPivot.SelectedItem = IEPivot;
                            MyBrowser.Navigate(new Uri(MasterData.DownloadUrl));
                            break;
                        case "CanvasAndBrowser":
                            MainPivot.SelectedItem = IEPivot;
                            ClearImages();
                            MasterData.ExtractImages = true;
                            MyBrowser.Navigate(new Uri(MasterData.DownloadUrl));
                            if (backgroundWorkerDownloadString.IsBusy != true)
                            {
                                backgroundWorkerDownloadString.RunWorkerAsync();
                            }
                            break;
                        default:
                            MyBrowser.Navigate(new Uri(MasterData.DownloadUrl));
                            break;
                    }// end switch
                }
                else
                {
                    // Handle Password Protected sites
                    LoadPassworddSites();
                }  //end else
            }
            catch
            {

                // Any failure ends in this one generic message, for example a malformed address
                // rejected by the Uri constructor.
                MessageBox.Show("Navigation error ");
            }
        }

        /// <summary>
        /// Navigates the browser to the Uri popped from MasterData.history.
        /// BrowserBackButtonPressed tells MyBrowser_Navigated to skip its history bookkeeping for
        /// this navigation, so the popped entry is not pushed straight back. With an empty stack
        /// the flag is cleared and nothing happens.
        /// </summary>
        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            MasterData.BrowserBackButtonPressed = true;

            System.Uri backUri = null;
            if (MasterData.history.Count > 0)
            {
                backUri = MasterData.history.Pop();
            }
            else
            {
                MasterData.BrowserBackButtonPressed = false;
                return;
            }

            try
            {
                if (backUri != null)
                {
                    MyBrowser.Navigate(backUri);
                }
            }
            catch
            {
            }


        }

        private void WebAdr_GotFocus(object sender, RoutedEventArgs e)
        {
            WebAdr.SelectAll();
        }

        private void MyBrowser_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }

        /// <summary>
        /// Copies every navigation target into the address box and shows the loading text until
        /// MyBrowser_Navigated hides it.
        /// </summary>
        private void MyBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            WebAdr.Text = e.Uri.ToString();
            ShowBusyAnimation("    Loading page in browser... ");
        }

        /// <summary>
        /// Keeps a simple back stack. The page being left is pushed, unless the new Uri equals the
        /// top of the stack, in which case that entry is popped instead. Example: going from A to B
        /// pushes A; following a link from B back to A pops A rather than pushing B.
        /// </summary>
        private void MyBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            HideBusyAnimation(" MyBrowser_Navigated");

            // A back navigation started by Backward_Click has already popped its entry. Only the
            // flag is cleared here, and current and the address box are left unchanged.
            if (MasterData.BrowserBackButtonPressed)
            {
                MasterData.BrowserBackButtonPressed = false;
                return;
            }
            WebAdr.Text = e.Uri.ToString();
            MasterData.DownloadUrl = e.Uri.ToString(); 

            System.Uri peek = null;
            if (MasterData.history.Count > 0)
            {
                peek = MasterData.history.Peek();
            }
            if (e.Uri == peek)
            {
                MasterData.history.Pop();
            }
            else if (MasterData.current != null)
            {
                MasterData.history.Push(MasterData.current);
            }
            MasterData.current = e.Uri;
        }

        private void MyBrowser_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
        }


        /// <summary>
        /// Handles a tap on a first-level thumbnail. While a download is in progress the tap is
        /// undone, and DownloadMsgCnt alternates between 1 and 0 so the wait message appears on
        /// every other call.
        /// </summary>
        private void ThumpsPivot1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MasterData.IsWebClientBusy)
            {
                ThumpPivot1ListBox.SelectedIndex = -1;
                DownloadMsgCnt++;
                if (DownloadMsgCnt == 1)
                {
                    MessageBox.Show("Downloading images not complete, please wait...");
                }
                else
                {
                    DownloadMsgCnt = 0;
                }
                return;
            }
            DownloadMsgCnt = 0;

            // Clearing the selection below raises this event again with no added items, and this
            // check ends that second call.
            if (e.AddedItems.Count < 1)
            {
                return;
            }
            DisplayWebImages myImage = (DisplayWebImages)e.AddedItems[0];
            // Clearing the selection lets the same thumbnail be tapped again later.
            ThumpPivot1ListBox.SelectedIndex = -1;
            MasterData.URLLevel = 1; //search inside the URL for images and display the images on level 2
            MasterData.L2ImagePointer = 0;
            MasterData.L3ImagePointer = 0;
            MasterData.ClickedImagedList = 1;
            // The stored index lets previous and next continue from this thumbnail's position in
            // DisplayImageL0.
            MasterData.DisplayImageIndex = myImage.DisplayCtsImageIndex;
            MasterData.DisplayImageL1.Clear(); // clear the existing level  2 images
            MasterData.MyImage.Clear();
                        
            // Verify that src loted have the required http headder
            if (!myImage.DisplayCtsMasterPageURL.StartsWith("http") && !myImage.DisplayCtsMasterPageURL.StartsWith("https"))
            {

                Regex regex = new Regex("http://");
                Match match = regex.Match(myImage.DisplayCtsMasterPageURL);

                if (match.Success)
                {
                    myImage.DisplayCtsMasterPageURL = myImage.DisplayCtsMasterPageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            //now verify the image url
            if (!myImage.DisplayCtsImageURL.StartsWith("http") && !myImage.DisplayCtsImageURL.StartsWith("https"))
            {

                Regex regex = new Regex("http://");
                Match match = regex.Match(myImage.DisplayCtsImageURL);

                if (match.Success)
                {
                    myImage.DisplayCtsImageURL = myImage.DisplayCtsImageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            // Switches to the second pivot before the download so its list fills while in view.
            MainPivot.SelectedItem = ThumpPivot2;
            try
            {
                // A link page that differs from its thumbnail and does not end in jpg is scraped
                // at level 1 into the second list. Otherwise the picture is shown directly on the
                // canvas at level 2.
                if (myImage.DisplayCtsMasterPageURL != myImage.DisplayCtsImageURL &&
                    myImage.DisplayCtsMasterPageURL.Substring(myImage.DisplayCtsMasterPageURL.Length - 3, 3) != "jpg")
                {
                    MasterData.DownloadUrl = myImage.DisplayCtsMasterPageURL;
                    MasterData.ImageUrl = myImage.DisplayCtsImageURL;
                    MasterData.ExtractImages = true;
                    if (
                        backgroundWorkerDownloadString.IsBusy != true)
                    {
                        backgroundWorkerDownloadString.RunWorkerAsync();
                    }
                }
                else
                {
                    MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
                    MasterData.DisplayImageL2.Clear(); // clear the existing level  2 images
                    MainPivot.SelectedItem = CanvasPivot;
                    MasterData.DownloadUrl = myImage.DisplayCtsMasterPageURL;
                    // A link ending in jpg is the full picture and is used instead of the
                    // thumbnail.
                    if (myImage.DisplayCtsMasterPageURL.Substring(myImage.DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                    {
                        MasterData.ImageUrl = myImage.DisplayCtsMasterPageURL;
                        DownloadSingleImage(myImage.DisplayCtsMasterPageURL);
                    }
                    else
                    {
                        MasterData.ImageUrl = myImage.DisplayCtsImageURL;
                        DownloadSingleImage(myImage.DisplayCtsImageURL);
                    }
                }//end jpg check
            }
            catch
            {
                MessageBox.Show("unknown error ");
            }
        }

        /// <summary>
        /// Handles a tap on a second-level thumbnail with the same guards as the first-level
        /// handler, but the result always goes to the canvas. A jpg link is shown directly. Any
        /// other link is scraped at level 2, where the batch worker stops after its first image.
        /// </summary>
        private void ThumpsPivot2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MasterData.IsWebClientBusy)
            {
                ThumpPivot2ListBox.SelectedIndex = -1;
                DownloadMsgCnt++;
                if (DownloadMsgCnt == 1)
                {
                    MessageBox.Show("Downloading images not complete, please wait...");
                }
                else
                {
                    DownloadMsgCnt = 0;
                }
                return;
            }
            DownloadMsgCnt = 0;

            if (e.AddedItems.Count < 1)
            {
                return;
            }

            DisplayWebImages myImage = (DisplayWebImages)e.AddedItems[0];
            ThumpPivot2ListBox.SelectedIndex = -1;

            MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
            MasterData.ClickedImagedList = 2;
            MasterData.DisplayImageIndex = myImage.DisplayCtsImageIndex;
            MasterData.DisplayImageL2.Clear(); // clear the existing level  2 images
            MasterData.MyImage.Clear();

            // Verify that src loted have the required http headder
            if (!myImage.DisplayCtsMasterPageURL.StartsWith("http") && !myImage.DisplayCtsMasterPageURL.StartsWith("https"))
            {

                Regex regex = new Regex("http://");
                Match match = regex.Match(myImage.DisplayCtsMasterPageURL);

                if (match.Success)
                {
                    myImage.DisplayCtsMasterPageURL = myImage.DisplayCtsMasterPageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            //now verify the image url
            if (!myImage.DisplayCtsImageURL.StartsWith("http") && !myImage.DisplayCtsImageURL.StartsWith("https"))
            {

                Regex regex = new Regex("http://");
                Match match = regex.Match(myImage.DisplayCtsImageURL);

                if (match.Success)
                {
                    myImage.DisplayCtsImageURL = myImage.DisplayCtsImageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
           
            MainPivot.SelectedItem = CanvasPivot;

            try
            {
                if (myImage.DisplayCtsMasterPageURL.Substring(myImage.DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                {
                    MasterData.DownloadUrl = myImage.DisplayCtsMasterPageURL;
                    MasterData.ImageUrl = myImage.DisplayCtsMasterPageURL;
                    DownloadSingleImage(myImage.DisplayCtsMasterPageURL);
                }
                else
                {
                    MasterData.DownloadUrl = myImage.DisplayCtsMasterPageURL;
                    MasterData.ExtractImages = true;
                    if (
                     backgroundWorkerDownloadString.IsBusy != true)
                    {
                        backgroundWorkerDownloadString.RunWorkerAsync();
                    }

                }//end jpg check
            }
            catch
            {
            }
        }




        /// <summary>
        /// Downloads youtube links or other link types which are NOT picture orinted
        /// e.g clicked images on Pivot 2 list e.g info can still be in pivot 2 and redirected to browser
        /// </summary>
        public void backgroundWorkerDownloadString_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread after DoWork's blocking wait has ended. It does nothing unless
        /// ExtractImages was set and the download succeeded. It then scrapes DownloadStringData
        /// into MyImage, builds MyImageUnique, saves it for the current level, and acts on the
        /// number of links found.
        /// </summary>
        public void backgroundWorkerDownloadString_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (MasterData.ExtractImages == false)
            {
                return;
            }
            try
            {
                if (MasterData.DownloadStringResult == true)
                {
                    //page is loaded so extract the images
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowBusyAnimation("    extracting images links... ");
                            RegularExpressions1(MasterData.DownloadStringData);
                            ScanUniqueUrl();

                            CopyLinks();

                            // With no links found, the busy text is hidden and the user is told;
                            // the lists stay as they were.
                            if (MasterData.MyImageUnique.Count == 0)
                            {
                                MessageBox.Show("Unable to extract images");
                                HideBusyAnimation("backgroundWorkerDownloadString_RunWorkerCompleted");
                                return;
                            }
                            // Two or more links go to the batch image worker.
                            if (MasterData.MyImageUnique.Count > 1)
                            {
                                PullImagesFromWeb();
                            }
                            else
                            {
                                // A single link is followed directly. A jpg is shown on the
                                // canvas; any other page is fetched and scraped again at level 2,
                                // so a chain of one-link pages is followed one page at a time.
                                MasterData.DownloadUrl = MasterData.MyImageUnique[0].ImageMasterPageURL;
                                if (MasterData.DownloadUrl.Substring(MasterData.DownloadUrl.Length - 3, 3) == "jpg")
                                {
                                    MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
                                    MainPivot.SelectedItem = CanvasPivot;
                                    DownloadSingleImage(MasterData.DownloadUrl);
                                }
                                else
                                {
                                    MasterData.DownloadUrl = MasterData.MyImageUnique[0].ImageMasterPageURL;
                                    MasterData.ExtractImages = true;
                                    MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
                                    MainPivot.SelectedItem = CanvasPivot;
                          
                                    if (backgroundWorkerDownloadString.IsBusy != true)
                                    {
                                        backgroundWorkerDownloadString.RunWorkerAsync();
                                    }

                                    MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
                                }

                            }
                            return;

                        }));

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread. UI work is posted to the dispatcher, and the download call
        /// blocks this thread until the page text arrives or fails.
        /// </summary>
        public void backgroundWorkerDownloadString_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowBusyAnimation("           connecting...");
                return;

            }));
            DownloadString(MasterData.DownloadUrl);

        }


        /// <summary>
        /// downloads the web string - standard webclient stuff
        /// </summary>
        public void DownloadString(string StringUrl)
        {

            // Returns at once, before any flag changes, when WC1 is already busy with a page or an
            // image.
            if (WC1.IsBusy == true) return;
            MasterData.IsWebClientBusy = true;
            MasterData.DownloadStringComplete = false;

            //no out of memoery management for this download
            try
            {
                if (MasterData.SelectedBookmarkUserid != "") //includes user id and password - keep logged in
                {
                    // Credentials assigned to WC1 stay on it, so later image requests through WC1
                    // send them too.
                    WC1.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }

                // The request completes in DownloadStringDataCompleted, which sets
                // DownloadStringComplete and ends the wait below.
                WC1.DownloadStringAsync(new Uri(StringUrl));
            }
            catch (System.Net.WebException)
            {
                // Setup failures post a message and mark the download as finished and failed, so
                // the wait loop below ends at once.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("web error");
                }));

                // variable to allow other web clients to run.
                WC1.CancelAsync();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    HideBusyAnimation("DownloadString");
                });
                MasterData.IsWebClientBusy = false;
                MasterData.DownloadStringResult = false;
                MasterData.DownloadStringComplete = true;
            }

            catch (System.UriFormatException)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("Invalid address");
                }));


                // variable to allow other web clients to run.
                WC1.CancelAsync();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    HideBusyAnimation("DownloadString");
                });
                MasterData.IsWebClientBusy = false;
                MasterData.DownloadStringResult = false;
                MasterData.DownloadStringComplete = true;
            }

            //wait until the download has completed or failed
            while (true)
            {
                // Polls every 50 ms on the worker thread; this is what keeps DoWork from finishing
                // before the page is in.
                if (MasterData.DownloadStringComplete) // returned from eventDonwloStringCompleted
                {
                    break;
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Two level error catchng, after errors pass back to BackGroundWorker RunCompleted flags
        /// </summary>
        public void DownloadStringDataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Stores the page text and marks success. Reading e.Result throws when the request
            // failed or was cancelled, and the catches turn that into a failed result.
            // DownloadStringComplete is set last, so the polling loop sees the result fields
            // already written.
            MasterData.IsWebClientBusy = false;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                HideBusyAnimation("DownloadStringDataCompleted");
            });
            MasterData.DownloadStringResult = false;
            try
            {
                if (e.Result != null)
                {
                    MasterData.DownloadStringData = e.Result;
                    MasterData.DownloadStringResult = true;
                }
                else
                {
                    MasterData.DownloadStringData = "";
                    MasterData.DownloadStringResult = false;

                }
            }
            catch (System.Net.WebException)
            {
                MasterData.DownloadStringResult = false;
            }

            catch
            {
                MasterData.DownloadStringResult = false;
            }

            MasterData.DownloadStringComplete = true;
        }

        /// <summary>
        /// Launches a background worker to loop through MyImageUnique and download a batch of images
        /// </summary>
        public void PullImagesFromWeb()
        {
            // With links present, starts the batch worker unless it is busy. With none, it falls
            // back to showing MasterData.ImageUrl on the canvas, which holds whichever image
            // address was set last.
            if (MasterData.MyImageUnique.Count > 0 )
            {

                if (backgroundWorkerDownloadImage.IsBusy != true)
                {
                    backgroundWorkerDownloadImage.RunWorkerAsync();
                }
            }
            else
            {
                MessageBox.Show("No images were returned");
                MasterData.URLLevel = 2; //search inside the URL for images and display the images on level 2
                MasterData.DisplayImageL2.Clear(); // clear the existing level  2 images
                MainPivot.SelectedItem = CanvasPivot;
                DownloadImage(MasterData.ImageUrl);
            }
        }

        public void backgroundWorkerDownloadImage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
        }

        public void backgroundWorkerDownloadImage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Fires once the batch loop has dispatched its last request, which can be before that
            // image arrives. The busy text is hidden here only for the list levels; at level 2 the
            // canvas handler hides it.
            if (MasterData.URLLevel < 2)
                {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    HideBusyAnimation("backgroundWorkerDownloadImage_RunWorkerCompleted");
                });
                }
            MasterData.IsWebClientBusy = false;

            if (MasterData.IsTrialMode && MasterData.URLLevel < 2)
            {
                MessageBox.Show("In Trial Mode only a few images will be loaded");
            }
        }

        //busy only once because the image cuts off
        public void backgroundWorkerDownloadImage_DoWork(object sender, DoWorkEventArgs e)
        {
            // Works through MyImageUnique on a worker thread, one download at a time. The paging
            // flags set by the app-bar handlers pick the window: next moves it up by
            // imageLoadCount, previous moves it down, and with neither flag, as after a new page,
            // the loop starts at index 0. Example: with imageLoadCount 20 and a first batch that
            // ended at 19, next sets lower to 19, upper to 39, and starts at 19.
            int currentImageCount = 0;
            int CounterCount = 0;
            int i = 0;
            //set the pointers according to the load prev or next passed down from the UI side
            if (MasterData.URLLevel == 0)
            {
                if (L1LoadPrev == true)
                {
                    MasterData.L1ImageUpperPointer = MasterData.L1ImageLowerPointer;
                    MasterData.L1ImageLowerPointer = MasterData.L1ImageLowerPointer - imageLoadCount;
                    currentImageCount = MasterData.L1ImageLowerPointer;
                    L1LoadPrev = false;
                }
                if (L1LoadNext == true)
                {
                    MasterData.L1ImageLowerPointer = MasterData.L1ImageUpperPointer;
                    MasterData.L1ImageUpperPointer = MasterData.L1ImageUpperPointer + imageLoadCount;
                    currentImageCount = MasterData.L1ImageLowerPointer;
                    L1LoadNext = false;
                }
                if (currentImageCount < 0) { currentImageCount = 0; }
            }
            if (MasterData.URLLevel == 1)
            {
                if (L2LoadPrev == true)
                {
                    MasterData.L2ImageUpperPointer = MasterData.L2ImageLowerPointer;
                    MasterData.L2ImageLowerPointer = MasterData.L2ImageLowerPointer - imageLoadCount;
                    currentImageCount = MasterData.L2ImageLowerPointer;
                    L2LoadPrev = false;
                }
                if (L2LoadNext == true)
                {
                    MasterData.L2ImageLowerPointer = MasterData.L2ImageUpperPointer;
                    MasterData.L2ImageUpperPointer = MasterData.L2ImageUpperPointer + imageLoadCount;
                    currentImageCount = MasterData.L2ImageLowerPointer;
                    L2LoadNext = false;
                }
                if (currentImageCount < 0) { currentImageCount = 0; }

            }
            //This is an odd step becuase to Downloadasync function is not really async so I have to simulate

            MasterData.IsWebClientBusy = true;
            // Starting true lets the first pass dispatch immediately. DownLoadFileData sets it
            // back to true after each image.
            MasterData.DownloadComplete = true;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowBusyAnimation("        Downloading Images...");
                return;

            }));

            try
            {
                while (true)
                {
                    // Cancel is checked before every dispatch, including while waiting for the
                    // previous image.
                    if (CancelDownload == true)
                    {
                        CancelDownload = false;
                        WC1.CancelAsync();
                        break;
                    }
                    if (MasterData.DownloadComplete == true)
                    {
                        MasterData.DownloadComplete = false;
                        // Indexing past the end of the list throws, and the outer catch then ends
                        // the batch quietly.
                        if (MasterData.MyImageUnique[currentImageCount] != null)
                        {

                            // i keeps this index for the posted call, because the loop only moves
                            // on once DownloadComplete turns true again.
                            i = currentImageCount;

                            // DownLoadFileData reads PageUrl and ImageUrl to label the thumbnail
                            // it builds.
                            MasterData.PageUrl = MasterData.MyImageUnique[i].ImageMasterPageURL;
                            MasterData.ImageUrl = MasterData.MyImageUnique[i].ImageURL;
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                DownloadImage(MasterData.MyImageUnique[i].ImageURL);
                            });

                            currentImageCount++;
                            CounterCount++;
                            // Stops at the end of the list or after imageLoadCount images, and
                            // records the last dispatched index as the window's upper bound.
                            // Example: starting at 0 with 20 per batch and 50 links, it stops
                            // after index 19 and the upper pointer becomes 19.
                            if ((currentImageCount > MasterData.MyImageUnique.Count - 1) ||
                                CounterCount >= imageLoadCount)
                            {
                                if (MasterData.URLLevel == 0)
                                {
                                    MasterData.L1ImageUpperPointer = currentImageCount - 1;
                                }
                                if (MasterData.URLLevel == 1)
                                {
                                    MasterData.L2ImageUpperPointer = currentImageCount - 1;
                                }
                                break;
                            }

                            // At level 2 only one image is wanted, for the canvas.
                            if (MasterData.URLLevel == 2)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Waits 25 ms at a time while the current image is still downloading.
                        Thread.Sleep(25);
                    }
                }
            }
            catch (System.OutOfMemoryException)
            {
            }

            catch
            {
            }

        }

        /// <summary>
        ///  Download a single image given the URL
        /// </summary>
        public void DownloadImage(string ImageUrl)
        {
            // Sends one image request on WC1, whose completion runs DownLoadFileData. An address
            // containing attribute text such as src= or class= is skipped by marking the download
            // finished, so the batch loop moves straight on.
            MasterData.CurrentUrl = ImageUrl;
            bool jsError = false;
            //check for js code - if present skip image
            if (ImageUrl.Contains("alt=")) jsError = true;
            if (ImageUrl.Contains("src=")) jsError = true;
            if (ImageUrl.Contains("href=")) jsError = true;
            if (ImageUrl.Contains("class=")) jsError = true;
            if (ImageUrl.Contains("width=")) jsError = true;
            if (ImageUrl.Contains("height=")) jsError = true;
            if (jsError == true)
            {
                MasterData.DownloadComplete = true; ;
                MasterData.IsWebClientBusy = false;
                 return;
            }

            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = true;
            try
            {
                // Addresses that do not start with http, including empty ones, are skipped the
                // same way.
                if (!ImageUrl.StartsWith("http")) //invalid resource or data connection not availeble
                {
                    MasterData.DownloadComplete = true;
                    MasterData.IsWebClientBusy = false;
                    return;
                }


                if (MasterData.SelectedBookmarkUserid != "") //includes user id and password - keep logged in
                {
                    WC1.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }

                WC1.OpenReadAsync(new Uri(ImageUrl));
            }
            catch
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            // The slide-show timer pauses while the request is out, and DownLoadFileData starts it
            // again.
            if (SlideShowActive == true)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Important - results returned from OpenReadAsync. OpenReadAsync is going to return the actual image
        /// to the BitmapImage, php file headers will have jpg specified in the tag
        /// </summary>
        public void DownLoadFileData(object sender, OpenReadCompletedEventArgs e)
        {
            // Restarts the slide-show timer that DownloadImage paused, whatever the outcome below.
            if (SlideShowActive == true)
            {
                timer.Start();
            }

            try
            {
                BitmapImage src = new BitmapImage();
                int indexPointer = 0;
                if (e.Result != null && e.Result.Length > 0)
                {
                    //allow 5 meg of memory as a buffer	
                    if ((DeviceStatus.ApplicationCurrentMemoryUsage + 5000000) > DeviceStatus.ApplicationMemoryUsageLimit)
                    {
                        // Skips the image when adding 5,000,000 bytes to current usage would
                        // exceed the limit, and the batch moves on. Example: a limit of 90,000,000
                        // with 86,000,000 in use gives 91,000,000, so the image is dropped.
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;

                        return;
                    }

                    try
                    {
                        src.SetSource(e.Result);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        //e.g. a JS redirect instead of an image, skip
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;

                        HideBusyAnimation("DownLoadSingleFileData");
                        return;
                    }

                    //create a class object to stuff into the ext list box
                    DisplayWebImages displayImage = new DisplayWebImages();
                    displayImage.DisplayCtsName = "Beautiful";
                    displayImage.DisplayCtsImageURL = MasterData.ImageUrl;
                    displayImage.DisplayCtsMasterPageURL = MasterData.PageUrl;
                    displayImage.DisplayCtsBitmapImage = src;

                    // URLLevel picks the destination. The list levels append the thumbnail and
                    // store its position, and level 2 replaces the canvas image.
                    switch (MasterData.URLLevel)
                    {
                        case 0:
                            MasterData.DisplayImageL0.Add(displayImage);
                            indexPointer = MasterData.DisplayImageL0.Count - 1;
                            // Example: the third image added to a list gets DisplayCtsImageIndex
                            // 2, which a later tap copies into MasterData.DisplayImageIndex.
                            MasterData.DisplayImageL0[indexPointer].DisplayCtsImageIndex = indexPointer;
                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;
                            break;
                        case 1:
                            MasterData.DisplayImageL1.Add(displayImage);
                            indexPointer = MasterData.DisplayImageL1.Count - 1;
                            MasterData.DisplayImageL1[indexPointer].DisplayCtsImageIndex = indexPointer;
                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;
                            break;
                        case 2:
                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;

                            // The pixel size is kept so that ActualSize_Click can restore it.
                            CurrentImageHeight = src.PixelHeight;
                            CurrentImageWidth = src.PixelWidth;
                            ResetImagePosition();
                            if (ImageFitToScreen)
                            {
                                ImgZoom.Height = 660; ;
                                ImgZoom.Width = 480;
                                ImgZoom.Stretch = Stretch.Uniform;
                                ImgZoom.HorizontalAlignment = HorizontalAlignment.Center;
                                ImgZoom.VerticalAlignment = VerticalAlignment.Center;
                            }
                            else
                            {
                                ImgZoom.Stretch = Stretch.Uniform; ;
                                ImgZoom.Height = src.PixelHeight;
                                ImgZoom.Width = src.PixelWidth;
                                ImgZoom.HorizontalAlignment = HorizontalAlignment.Left;
                                ImgZoom.VerticalAlignment = VerticalAlignment.Top;
                            }
                            ImgScroll.ScrollToHorizontalOffset(0);
                            ImgScroll.ScrollToVerticalOffset(0);
                            // CanvasImageSource is what save and the fit and actual-size items
                            // read.
                            CanvasImageSource = src;
                            ImgZoom.Source = CanvasImageSource;
                            // The fade-in's completion starts auto scroll when that setting is on.
                            CreateFadeInOutAnimation(0, 1);
                            // Locks the pivot again after previous and next unlocked it.
                            if (PivotLocked==true)
                            {
                                MainPivot.IsLocked = true;
                            }
                            break;
                    }
                    MasterData.DownloadCount++;
                }
            }
            catch (System.Net.WebException)
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch (System.UriFormatException)
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }

            catch (System.OutOfMemoryException)
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }

            catch
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            // At the list levels the busy text is left to the batch worker's completion.
            if (MasterData.URLLevel == 2)
            {
                HideBusyAnimation("DownLoadFileData");
            }
        }


            /// <summary>
            ///  Download a single image given the URL
            /// </summary>
            public void DownloadSingleImage(string ImageUrl)
            {
            // Works like DownloadImage but on WC2, so a canvas image can load while WC1 serves a
            // batch or a page. It shows its own busy text. MasterData.ImageUrl is not set here;
            // callers set it when save or e-mail should use this address.
            MasterData.CurrentUrl = ImageUrl;
            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = true;
            try
                {
                if (!ImageUrl.StartsWith("http")) //invalid resource or data connection not availeble
                    {
                    MasterData.DownloadComplete = true;
                    MasterData.IsWebClientBusy = false;
                    return;
                    }
                ShowBusyAnimation("Downloading image...");
                if (MasterData.SelectedBookmarkUserid != "") //includes user id and password - keep logged in
                    {
                    WC2.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                    }

                WC2.OpenReadAsync(new Uri(ImageUrl));
                }
            catch
                {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                return;
                }
            if (SlideShowActive == true)
                {
                timer.Stop();
                }
            }

        /// <summary>
        /// Single Images will be downloaded here, some part of url is a jpg so
        /// can put the image directly into the bitmap image class
        /// </summary>
        public void DownLoadSingleFileData(object sender, OpenReadCompletedEventArgs e)
            {
            // Always shows the result on the canvas, whatever URLLevel says, with the same sizing,
            // fade and relock steps as level 2 in DownLoadFileData.
            if (SlideShowActive == true)
                {
                timer.Start();
                }

            try
                {
                BitmapImage src = new BitmapImage();

                if (e.Result != null && e.Result.Length > 0)
                    {
                    //allow 5 meg of memory as a buffer	
                    if ((DeviceStatus.ApplicationCurrentMemoryUsage + 5000000) > DeviceStatus.ApplicationMemoryUsageLimit)
                        {
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;


                        return;
                        }
                    try
                        {
                        src.SetSource(e.Result);

                        }
                    catch (System.OutOfMemoryException)
                        {
                        //e.g. a JS redirect instead of an image, skip
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;

                        HideBusyAnimation("DownLoadSingleFileData");
                        return;
                        }
                    //create a class object to stuff into the ext list box
                    DisplayWebImages displayImage = new DisplayWebImages();
                    displayImage.DisplayCtsName = "Beautiful";
                    displayImage.DisplayCtsImageURL = MasterData.ImageUrl;
                    displayImage.DisplayCtsMasterPageURL = MasterData.PageUrl;
                    displayImage.DisplayCtsBitmapImage = src;
                    MasterData.DownloadComplete = true;
                    MasterData.IsWebClientBusy = false;

                    CurrentImageHeight = src.PixelHeight;
                    CurrentImageWidth = src.PixelWidth;
                    ResetImagePosition();
                    if (ImageFitToScreen)
                        {
                        ImgZoom.Height = 660; ;
                        ImgZoom.Width = 480;
                        ImgZoom.Stretch = Stretch.Uniform;
                        ImgZoom.HorizontalAlignment = HorizontalAlignment.Center;
                        ImgZoom.VerticalAlignment = VerticalAlignment.Center;
                        }
                    else
                        {
                        ImgZoom.Stretch = Stretch.Uniform; ;
                        ImgZoom.Height = src.PixelHeight;
                        ImgZoom.Width = src.PixelWidth;
                        ImgZoom.HorizontalAlignment = HorizontalAlignment.Left;
                        ImgZoom.VerticalAlignment = VerticalAlignment.Top;

                        }
                    ImgScroll.ScrollToHorizontalOffset(0);
                    ImgScroll.ScrollToVerticalOffset(0);
                    CanvasImageSource = src;

                    ImgZoom.Source = CanvasImageSource;
                    CreateFadeInOutAnimation(0, 1);
                    if (PivotLocked == true)
                        {
                        MainPivot.IsLocked = true;
                        }
                    }
                }
            catch (System.Net.WebException)
                {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                }
            catch (System.UriFormatException)
                {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                }
            catch
                {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                }

            // Hides the busy text after every outcome except the memory-limit skip, which has
            // already returned.
            HideBusyAnimation("DownLoadSingleFileData");
            }

        /// <summary>
        /// retrieves the <title></title> tag
        /// </summary>
        /// 
        public void RegexPageTitle(string pageScript)
        {
            //retrieves the <title></title> tag
            Regex myRegex2 = new Regex("<title>.*</title>");
            Match match2 = myRegex2.Match(pageScript);

            if (match2.Success)
            {
                // Example: "<title>Home</title>" is 19 characters, and Substring(7, 4) drops the
                // 7-character opening tag and the 8-character closing tag to leave Home. The
                // greedy .* reaches the last closing title tag on the same line.
                string pageTitle = match2.ToString();
                //the returned match includes <title> and </title> so remove those
                MasterData.PageTitle = pageTitle.Substring(7, pageTitle.Length - 15);
            }
            else
            {
                //preferred page title is not avaialble so set the title field to the page URL
                MasterData.PageTitle = MasterData.DownloadUrl;
            }
        }

        /// <summary>
        /// Extracts a list of href  anchor indices
        /// </summary>
        public void RegularExpressions1(string pageScript)
        {
            //a href= .* <img src=.* >
            Regex myRegex = new Regex(" href=.*?>*.<img.*?>", RegexOptions.IgnoreCase);

            //a href= .* src=.*
            Regex myRegex2 = new Regex(" href=.*.src=.*", RegexOptions.IgnoreCase);

            //a href= .*style.* background-image: url(.*) .* >
            Regex myRegex3 = new Regex(" href=.*background-image: url.*?>", RegexOptions.IgnoreCase);

            //a href=  class="thumb"><img src= .* ></img>
            Regex myRegex4 = new Regex(" href=.*class=.*<img src=.*?>", RegexOptions.IgnoreCase);

            //href='.* '
            Regex myRegexx = new Regex(" href=?'?/.*?'", RegexOptions.IgnoreCase);

            //href= ".* " of a relative link
            Regex myRegexy = new Regex(" href=?\"?/.*?\"", RegexOptions.IgnoreCase);

            //href= ".* " of an absolute link
            Regex myRegexz = new Regex(" href=?'http.*?'", RegexOptions.IgnoreCase);
            Regex myRegexz1 = new Regex(" href=?\"http.*?\"", RegexOptions.IgnoreCase);
            Regex myRegexz2 = new Regex(" href=?\"http.*?\"", RegexOptions.IgnoreCase);


            // These patterns do not set IgnoreCase, so upper-case JPG and IMG tags are matched by
            // separate patterns.
            Regex myRegex12 = new Regex("<img.*src=.*?[.]jpg");
            Regex myRegex13 = new Regex("<img.*src=.*?[.]JPG");
            //filter our mouseover 
            Regex myRegex14 = new Regex("onmouse.*");
            //filter for absolute links
            Regex myRegex17 = new Regex("<img src=\"http://.*?[.]jpg");

            //img src= "http:/abc jpg" with capital img
            Regex myRegex20 = new Regex("<IMG.*src=.*?[.]jpg");

            //img src="//abc.png"
           Regex myRegex18 = new Regex("<img.*src=.*?\"?>");
           Regex myRegex19 = new Regex("<IMG.*src=.*?\"?>");

            //find root url
            Regex myRegex21 = new Regex("http://");

            Regex myRegex22 = new Regex("http://.*?/");
            
            // HrefQueue first collects anchor snippets that wrap an image, and is then reused for
            // bare img tags.
            List<string> HrefQueue = new List<string>();
            string str = "";
            //find the title and save for later
            Regex myRegex16 = new Regex("<title>.*</title>");
            Match match2 = myRegex16.Match(pageScript);
            // Same title extraction as RegexPageTitle, stored in MasterData.PageTitle.
            if (match2.Success)
            {
                string pagetitle = match2.ToString();
                //the returned match includes <title> and </title> so remove those
                MasterData.PageTitle = pagetitle.Substring(7, pagetitle.Length - 15);
            }
            else
            {
                //preferred page title is not avaialble so set the title field to the page URL
                MasterData.PageTitle = MasterData.DownloadUrl;
            }

            //href=".*" regular expression string index
            foreach (Match matchBal in myRegex.Matches(pageScript))
            {
                str = matchBal.ToString();
                //check for encoded characters
                if (str.Contains('%'))
                {
                    // Percent-encoded characters are decoded before the snippet is queued; for
                    // example %2f in a path becomes a slash.
                    str = ReplaceEncodedChars(str);
                }
                HrefQueue.Add(str);
                // Caps the queue at more than 4000 snippets at level 1 or 300 at level 2; level 0
                // has no cap. The count spans every pattern, so once reached, each later pattern
                // adds only one more snippet before stopping.
                if ((MasterData.URLLevel == 1 && HrefQueue.Count > 4000) ||
                    (MasterData.URLLevel == 2 && HrefQueue.Count > 300))
                {
                    break;
                }
            }

            foreach (Match matchBal in myRegex4.Matches(pageScript))
            {
                str = matchBal.ToString();
                if (str.Contains('%'))
                {
                    str = ReplaceEncodedChars(str);
                }
                HrefQueue.Add(str);
                if ((MasterData.URLLevel == 1 && HrefQueue.Count > 4000) ||
                    (MasterData.URLLevel == 2 && HrefQueue.Count > 300))
                {
                    break;

                }
            }
            // Background-image anchors get lower caps of 500 and 100 and are not decoded.
            foreach (Match matchBal in myRegex3.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
                if ((MasterData.URLLevel == 1 && HrefQueue.Count > 500) ||
                    (MasterData.URLLevel == 2 && HrefQueue.Count > 100))
                {
                    break;
                }
            }

            string rootUrl = "";
            Match match16 = myRegex22.Match(MasterData.DownloadUrl);
            if (match16.Success)
            {
                rootUrl = match16.ToString().Substring(0, match16.ToString().Length - 1);
            }
            else
            {
                rootUrl = MasterData.DownloadUrl;
            }

            // Each queued anchor that holds a jpg img tag and no onmouse text is paired with every
            // href form that matches, adding one MyImage entry per form. One anchor can therefore
            // add up to four entries, which ScanUniqueUrl then thins out.
            foreach (string H1Q in HrefQueue)
            {
                Match match3 = myRegex12.Match(H1Q);
                Match match8 = myRegex14.Match(H1Q);
                //match images
                if (match3.Success && !match8.Success)
                {

                    Match match4 = myRegexx.Match(H1Q);
                    if (match4.Success) MatchWebLink(match3, match4, rootUrl);
                    Match match5 = myRegexy.Match(H1Q);
                    if (match5.Success) MatchWebLink(match3, match5, rootUrl);
                    Match match6 = myRegexz.Match(H1Q);
                    if (match6.Success) MatchWebLink(match3, match6, rootUrl);
                    Match match7 = myRegexz1.Match(H1Q);
                    if (match7.Success) MatchWebLink(match3, match7, rootUrl);
                }
            }
            //match all regular expressions for img tag alone
            HrefQueue.Clear();
            // Second pass over bare img tags in several forms. These produce entries whose image
            // and link page are the same address.
            foreach (Match matchBal in myRegex12.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
            }
            foreach (Match matchBal in myRegex17.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
            }
            foreach (Match matchBal in myRegex20.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
            }
            foreach (Match matchBal in myRegex18.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
            }
            foreach (Match matchBal in myRegex19.Matches(pageScript))
            {
                str = matchBal.ToString();
                HrefQueue.Add(str);
            }
            //check for root url

            foreach (string H1Q in HrefQueue)
            {
                // Only snippets matching one of the jpg patterns become entries, so tags gathered
                // by the any-extension patterns count only if they also hold a .jpg. A snippet
                // matching several patterns is added once per pattern.
                Match match12 = myRegex12.Match(H1Q);
                Match match14 = myRegex14.Match(H1Q);

                if (match12.Success && !match14.Success)
                {
                    MatchImageLink(match12,  rootUrl);
                }
                Match match13 = myRegex13.Match(H1Q);
                if (match13.Success)
                {
                    MatchImageLink(match13,  rootUrl);
                }
                Match match17 = myRegex17.Match(H1Q);
                if (match17.Success)
                {
                    MatchImageLink(match17,  rootUrl);
                }
                Match match20 = myRegex20.Match(H1Q);
                if (match20.Success)
                {
                    MatchImageLink(match20,  rootUrl);
                }

            }
        }

        /// <summary>
        /// replaces HTLM encoded characters in the html source with there equiv string
        /// </summary>
        public string ReplaceEncodedChars(string str)
        {
            // Only lower-case hex escapes are replaced, so %2F stays as it is. %25 is decoded
            // after the others, so %252f becomes %2f rather than a slash.
            str = str.Replace("%3b", ";");
            str = str.Replace("%3f", "?");
            str = str.Replace("%2f", "/");
            str = str.Replace("%3a", ":");
            str = str.Replace("%23", "#");
            str = str.Replace("%26", "&");
            str = str.Replace("%3d", "=");
            str = str.Replace("%2b", "+");
            str = str.Replace("%24", "$");
            str = str.Replace("%2c", ",");
            str = str.Replace("%20", " ");
            str = str.Replace("%25", "%");
            str = str.Replace("%3c", "<");
            str = str.Replace("%3e", ">");
            str = str.Replace("%7e", "~");

            return str;
        }

        /// <summary>
        /// Creates a unique Url string and clears duplicate jpg on left and jpg's on right
        /// </summary>
        public void ScanUniqueUrl()
        {
            // Builds MyImageUnique from MyImage in two passes, then drops neighbouring repeats.
            // The first pass copies every anchor entry, whose image address differs from its link
            // page, in order. The second appends each bare image entry only if no entry already in
            // the list has the same image address.
            bool ImageFound = false;
            int UniqueImageIndex = 0;
            MasterData.MyImageUnique.Clear();

            List<ImageAttributes> tempList = new List<ImageAttributes>();
            //put the anchor NEW_IMAGE_CONTENT thumbs first in order in MyImageUnique
            for (int x = 0; x < MasterData.MyImage.Count; x++)
            {
                if (MasterData.MyImage[x].ImageURL != MasterData.MyImage[x].ImageMasterPageURL)
                {
                    MasterData.MyImageUnique.Add(new ImageAttributes());
                    UniqueImageIndex = MasterData.MyImageUnique.Count - 1;

                    MasterData.MyImageUnique[UniqueImageIndex].ImageMasterPageURL = MasterData.MyImage[x].ImageMasterPageURL;
                    MasterData.MyImageUnique[UniqueImageIndex].ImageName = MasterData.MyImage[x].ImageName;
                    MasterData.MyImageUnique[UniqueImageIndex].ImageURL = MasterData.MyImage[x].ImageURL;
                    MasterData.MyImageUnique[UniqueImageIndex].ImageIndex = UniqueImageIndex;
                }
            }

            //now match MyImage to MyImageUnique and create a unique entry for each
            for (int x = 0; x < MasterData.MyImage.Count; x++)
            {
                if (MasterData.MyImage[x].ImageURL == MasterData.MyImage[x].ImageMasterPageURL)
                {
                    ImageFound = false;
                    for (int y = 0; y < MasterData.MyImageUnique.Count; y++)
                    {
                        if (MasterData.MyImageUnique[y].ImageURL == MasterData.MyImage[x].ImageURL)
                        {

                            ImageFound = true;
                            break;
                        }
                    }
                    if (ImageFound == false)
                    {
                        MasterData.MyImageUnique.Add(new ImageAttributes());
                        UniqueImageIndex = MasterData.MyImageUnique.Count - 1;
                        MasterData.MyImageUnique[UniqueImageIndex].ImageMasterPageURL = MasterData.MyImage[x].ImageMasterPageURL;
                        MasterData.MyImageUnique[UniqueImageIndex].ImageName = MasterData.MyImage[x].ImageName;
                        MasterData.MyImageUnique[UniqueImageIndex].ImageURL = MasterData.MyImage[x].ImageURL;
                        MasterData.MyImageUnique[UniqueImageIndex].ImageIndex = UniqueImageIndex;

                    }
                }
            }
            //Clear dupicate jpg on left and jpg on right of anchor
            int scanUnique = MasterData.MyImageUnique.Count - 1;
            // The pair scan compares each entry with the next. Equal image addresses keep only the
            // first and advance by two; otherwise the entry is kept and the scan advances by one.
            // Example: A, A, B, C keeps A, then B, and leaves C to the last-entry step below.
            int i = 0;
            bool MultipleLinks = false;
            while (i < scanUnique)
            {
                if (MasterData.MyImageUnique[i].ImageURL == MasterData.MyImageUnique[i + 1].ImageURL)
                {
                    //create a new list item
                    tempList.Add(new ImageAttributes());
                    UniqueImageIndex = tempList.Count - 1;
                    tempList[UniqueImageIndex].ImageMasterPageURL = MasterData.MyImageUnique[i].ImageMasterPageURL;
                    tempList[UniqueImageIndex].ImageName = MasterData.MyImageUnique[i].ImageName;
                    tempList[UniqueImageIndex].ImageURL = MasterData.MyImageUnique[i].ImageURL;
                    tempList[UniqueImageIndex].ImageIndex = UniqueImageIndex;
                    i = i + 2;
                }
                else
                {
                    //create a new list item
                    tempList.Add(new ImageAttributes());
                    UniqueImageIndex = tempList.Count - 1;
                    tempList[UniqueImageIndex].ImageMasterPageURL = MasterData.MyImageUnique[i].ImageMasterPageURL;
                    tempList[UniqueImageIndex].ImageName = MasterData.MyImageUnique[i].ImageName;
                    tempList[UniqueImageIndex].ImageURL = MasterData.MyImageUnique[i].ImageURL;
                    tempList[UniqueImageIndex].ImageIndex = UniqueImageIndex;
                    i++;
                }
                // Set once any pair is examined, which happens only when the list has at least two
                // entries.
                MultipleLinks = true;
            }
            //add the last entry 
            int p = 0;
            // The final entry is added unless it equals the last one kept. Example: A, B, B keeps
            // A and B in the pair scan, and the trailing B is not added again.
            if (MasterData.MyImageUnique.Count > 1)
            {
                UniqueImageIndex = tempList.Count - 1;
                p = MasterData.MyImageUnique.Count - 1;
                if (MasterData.MyImageUnique[p].ImageURL != tempList[UniqueImageIndex].ImageURL)

                {
                    //create a new list item
                    tempList.Add(new ImageAttributes());
                    UniqueImageIndex = tempList.Count - 1;
                    tempList[UniqueImageIndex].ImageMasterPageURL = MasterData.MyImageUnique[scanUnique].ImageMasterPageURL;
                    tempList[UniqueImageIndex].ImageName = MasterData.MyImageUnique[scanUnique].ImageName;
                    tempList[UniqueImageIndex].ImageURL = MasterData.MyImageUnique[scanUnique].ImageURL;
                    tempList[UniqueImageIndex].ImageIndex = UniqueImageIndex;
                }
            }

            // With zero or one entry, MyImageUnique stays as the first two passes built it.
            if (MultipleLinks == true)
            {
                MasterData.MyImageUnique.Clear();
                MasterData.MyImageUnique = tempList; // temp list has been clipped of duplicate jpgs on left and jpg on right
            }
        }

              

        /// <summary>
        /// used for regular expression analysis
        /// Checks for text like href="/rswga2k14/"><img src="/rswga2k14/21056840_189x112.jpg?r=1123568875"
        /// Then creates a new entry in MyImage, extracting the URL 
        /// </summary>
        public void MatchWebLink(Match mt, Match ml, string rootUrl)
        {
            string str0 = "";
            string str2 = "";
            int indx = 0;
            Match match15;
            Regex myRegex21 = new Regex("http://");

            //create a new list item
            MasterData.MyImage.Add(new ImageAttributes());
            indx = MasterData.MyImage.Count - 1;
            MasterData.MyImage[indx].ImageName = "Beautiful";
            //extract src=.* from mt
            int n = mt.ToString().IndexOf("src=");
            //advance the pointer to the end of src=
            n = n + 5;

            // The image address runs from five characters after src=, which skips the opening
            // quote, to the end of the match. The jpg pattern ends the match at .jpg, so no
            // closing quote remains. Example: src="/pics/a.jpg gives /pics/a.jpg.
            str0 = mt.ToString().Substring(n, mt.ToString().Length - n);
            match15 = myRegex21.Match(str0);

            //if match15 is success then the extracted URL is absolute, otherwise it is relative
            if (!match15.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && str0.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl.Substring(0, rootUrl.Length - 2) + str0;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && str0.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl + str0;
                }
                else
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl + "/" + str0;
                }
            }
            else
            {
                if (str0 != null) MasterData.MyImage[indx].ImageURL = str0;
            }

            // The link address is cut from the href match by dropping its first seven characters
            // and the closing quote. Example: ' href="/page/"' gives /page/.
            str2 = ml.ToString().Substring(7, ml.ToString().Length - 8);
            match15 = myRegex21.Match(str2);

            //if match15 is success then the extracted URL is absolute, otherwise it is relative
            if (!match15.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && str2.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageMasterPageURL = rootUrl.Substring(0, rootUrl.Length - 2) + str2;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && str2.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageMasterPageURL = rootUrl + str2;

                }
                else
                {
                    MasterData.MyImage[indx].ImageMasterPageURL = rootUrl + "/" + str2;

                }
            }
            else
            {
                if (str2 != null) MasterData.MyImage[indx].ImageMasterPageURL = str2;
            }

        }

        /// <summary>
        /// used for regular expression analysis
        /// Checks for text like <img src="/rswga2k14/21056840_189x112.jpg"
        /// Then creates a new entry in MyImage, extracting the URL 
        /// </summary>
        public void MatchImageLink(Match mt,  string rootUrl)
        {
            string str0 = "";
            Match match15;
            Regex myRegex21 = new Regex("http://");
            //create a new list item
            MasterData.MyImage.Add(new ImageAttributes());
            int indx = MasterData.MyImage.Count - 1;
            MasterData.MyImage[indx].ImageName = "beautiful";
            MasterData.MyImage[indx].ImageIndex = indx;
            //extract src=.* from mt
            int n = mt.ToString().IndexOf("src=");
            //advance the pointer to the end of src=
            n = n + 5;

            // Uses the same src= extraction and root joining as MatchWebLink, but sets the link
            // page to the image address itself. The tap handlers and ScanUniqueUrl use that
            // equality to recognise a bare image.
            str0 = mt.ToString().Substring(n, mt.ToString().Length - n);
            match15 = myRegex21.Match(str0);

            //if match15 is success then the extracted URL is absolute, otherwise it is relative
            if (!match15.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && str0.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl.Substring(0, rootUrl.Length - 2) + str0;
                    MasterData.MyImage[indx].ImageMasterPageURL = MasterData.MyImage[indx].ImageURL;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && str0.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl + str0;
                    MasterData.MyImage[indx].ImageMasterPageURL = MasterData.MyImage[indx].ImageURL;
                }
                else
                {
                    MasterData.MyImage[indx].ImageURL = rootUrl + "/" + str0;
                    MasterData.MyImage[indx].ImageMasterPageURL = MasterData.MyImage[indx].ImageURL;
                }
            }
            else
            {
                MasterData.MyImage[indx].ImageURL = str0;
                MasterData.MyImage[indx].ImageMasterPageURL = MasterData.MyImage[indx].ImageURL;
            }
        }


        /// <summary>
        /// Saves the unique links for the level just scraped so load-next and load-prev can page
        /// through them later. Level 0 goes into MyImageL1, level 1 into MyImageL2, and level 2
        /// into neither.
        /// </summary>
        public void CopyLinks()
        {
            if (MasterData.URLLevel == 0)
            {
                MasterData.MyImageL1.Clear();
                foreach (ImageAttributes entry1 in MasterData.MyImageUnique)
                {
                    MasterData.MyImageL1.Add(entry1);
                }
            }

            if (MasterData.URLLevel == 1)
            {
                MasterData.MyImageL2.Clear();
                foreach (ImageAttributes entry1 in MasterData.MyImageUnique)
                {
                    MasterData.MyImageL2.Add(entry1);
                }
            }
        }

        /// <summary>
        /// Reads the fixed XML text below node by node through an XmlReader and writes each node
        /// into an indented XmlWriter backed by a StringBuilder.
        /// </summary>
        public void XMLParse(string pageScript)
        {
            string xmlStr = "<?xml version='1.0'?>\r\n        "
+ "<!-- This is a sample XML document -->\r\n        "
+ "<Items>\r\n          <Item>test with a child element <more/> stuff</Item>\r\n        "
+ "</Items>";
            StringBuilder sb = new StringBuilder();
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlStr)))
            {
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(sb, ws))
                {

                    // Parse the file and display each of the nodes.
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                writer.WriteStartElement(reader.Name);
                                break;
                            case XmlNodeType.Text:
                                writer.WriteString(reader.Value);
                                break;
                            case XmlNodeType.XmlDeclaration:
                            case XmlNodeType.ProcessingInstruction:
                                writer.WriteProcessingInstruction(reader.Name, reader.Value);
                                break;
                            case XmlNodeType.Comment:
                                writer.WriteComment(reader.Value);
                                break;
                            case XmlNodeType.EndElement:
                                writer.WriteFullEndElement();
                                break;
                        }
                    }
                } // End of using writer
            } // End of using reader

        }  // end of xml parse
    }//End of Class IEServices

}//end of namespace
