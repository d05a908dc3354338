/*
 * Fetches a web page's HTML, pulls JPEG links out of it with regular expressions, and shows them
 * as thumbnails in two pivot lists and on one full-size canvas with zoom, pan, slide show and
 * auto-scroll. MasterData.URLLevel drives the flow: 0 fills DisplayImageL0 (first thumbnail
 * pivot), 1 fills DisplayImageL1 (second pivot), and 2 shows one image on the canvas. A tap or a
 * bookmark sets MasterData.DownloadUrl and starts backgroundWorkerDownloadString, whose DoWork
 * blocks until WC1 delivers the text. Its completion handler runs RegularExpressions1,
 * ScanUniqueUrl and CopyLinks, then either starts backgroundWorkerDownloadImage, which feeds URLs
 * to WC1 one at a time, or goes straight to a single image through WC2.
 * MasterData.DownloadComplete and IsWebClientBusy are the handshake shared by the worker threads,
 * the WebClient callbacks and the tap handlers.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Controls;
using System.Threading;
using WebPictureViewer.Pages;
using Microsoft.Phone.Net.NetworkInformation;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using System.Xml;
using System.Text;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows.Threading;

using System.Linq;
using Microsoft.Xna.Framework.Media;

namespace WebPictureViewer
{
    public partial class RSSCanvas : PhoneApplicationPage
    {

        /// <summary>
        /// Upper bound for TotalImageScale. IsScaleValid rejects any pinch step that would push the
        /// cumulative scale above 5 or below 1.
        /// </summary>
        const double MAX_IMAGE_ZOOM =5;

        /// <summary>
        /// Finger positions, relative to ImgZoom, from the previous accepted pinch event.
        /// GetTranslationDelta compares them with the current ones so the pinched content stays
        /// under the fingers.
        /// </summary>
        Point _oldFinger1;
        Point _oldFinger2;
        /// <summary>
        /// DistanceRatio from the previous accepted pinch event. OnPinchStarted resets it to 1
        /// because DistanceRatio is measured from the start of the gesture.
        /// </summary>
        double _oldScaleFactor;
        /// <summary>
        /// Cumulative zoom written into ImgZoom's CompositeTransform. It is kept within 1 to
        /// MAX_IMAGE_ZOOM and set back to 1 for each new canvas image.
        /// </summary>
        double TotalImageScale = 1;
        /// <summary>
        /// Current translation of ImgZoom. UpdateImagePosition keeps both coordinates at or below
        /// 0, so the image's top-left corner never moves inside the view.
        /// </summary>
        Point ImagePosition = new Point(0, 0);


        /// <summary>
        /// Client shared by the page-text request (DownloadStringAsync) and the thumbnail reads
        /// started by backgroundWorkerDownloadImage. Both report through handlers attached in the
        /// constructor.
        /// </summary>
        WebClient WC1 = new WebClient();
        /// <summary>
        /// Second client, used only by DownloadSingleImage. Its canvas loads report through
        /// DownLoadSingleFileData instead of the thumbnail handler.
        /// </summary>
        WebClient WC2 = new WebClient();
        /// <summary>
        /// Persisted user options. The flag-like ones are stored as "True"/"False" text and
        /// compared as strings below.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        

        /// <summary>
        /// Worker that issues thumbnail requests one at a time; see
        /// backgroundWorkerDownloadImage_DoWork for the paging window and the handshake.
        /// </summary>
        BackgroundWorker backgroundWorkerDownloadImage;
        /// <summary>
        /// Worker that fetches MasterData.DownloadUrl as text. On completion it extracts image
        /// links, unless MasterData.ExtractImages is false.
        /// </summary>
        BackgroundWorker backgroundWorkerDownloadString;
        /// <summary>
        /// System-tray progress indicator used by ShowBusyAnimation and HideBusyAnimation. It is
        /// assigned in PhoneApplicationPage_Loaded, so those helpers depend on that event having
        /// run.
        /// </summary>
        ProgressIndicator pi;

        /// <summary>
        /// Bitmap last shown on the canvas. OnNavigatedTo uses it to restore the image after
        /// returning to the page; SaveImg_Click and the fit/actual-size commands read it as their
        /// source.
        /// </summary>
        ImageSource CanvasImageSource;
        /// <summary>
        /// User's preferred network, normalised to NetworkInterfaceType names ("Wireless80211",
        /// "MobileBroadband") or "WifiOrCellular" for either.
        /// </summary>
        string dataConnectionType = "";
        /// <summary>
        /// Number of thumbnails fetched per batch. The default is 20, and trial mode forces it to
        /// 10.
        /// </summary>
        int imageLoadCount;
        /// <summary>
        /// Actual network type found by CheckNetworkConnection, with both cellular variants folded
        /// into "MobileBroadband".
        /// </summary>
        string connectionType = "";
        string favoriteLoading = "";
        bool IELaunched;
        /// <summary>
        /// Text options read from settings. Only the exact string "True" switches a feature on.
        /// </summary>
        string warnOnExit = "True";
        string launchWebsite = "";
        string isLaunchSiteonLoad = "False";
        string autoScroll = "True";
        /// <summary>
        /// Toggles between 1 and 0 so the busy warning in the thumbnail handlers appears only on
        /// alternate calls while a download runs.
        /// </summary>
        int DownloadMsgCnt;
        /// <summary>
        /// Set from the menu. When true, each canvas load re-locks MainPivot after the prev/next
        /// handlers have unlocked it.
        /// </summary>
        bool PivotLocked;
        /// <summary>
        /// Slide-show interval in seconds. It defaults to 10 and is overridden by the
        /// SlideShowCount setting when present.
        /// </summary>
        int slideShowCount = 10;
        bool SlideShowActive;
        /// <summary>
        /// When true, new canvas images are laid out in a 480 x 660 box and centred; otherwise they
        /// are shown at pixel size from the top-left.
        /// </summary>
        bool ImageFitToScreen;

        /// <summary>
        /// One-shot paging requests. C1/C2 LoadPrev/LoadNext set them, and
        /// backgroundWorkerDownloadImage_DoWork clears them once it has moved the pointer window.
        /// </summary>
        bool L1LoadPrev;
        bool L2LoadPrev;
        bool L1LoadNext;
        bool L2LoadNext;
        /// <summary>
        /// Set by the cancel buttons. The image download loop polls it every 25 ms, cancels WC1's
        /// pending read and stops.
        /// </summary>
        bool CancelDownload;

        /// <summary>
        /// Pixel size of the current canvas bitmap, reused by ActualSize_Click to return to that
        /// size.
        /// </summary>
        int CurrentImageHeight;
        int CurrentImageWidth;
        /// <summary>
        /// Slide-show timer; each tick advances to the next image through SlideShowImg.
        /// </summary>
        DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Four pan timers that run one after another during auto-scroll: right, down, back left,
        /// back up.
        /// </summary>
        DispatcherTimer ScrollHtimer = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer ScrollVtimer = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer ScrollHLtimer = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer ScrollVUtimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Pan extent, copied from ImgZoom's size when auto-scroll starts, plus the current
        /// offsets, which are stepped by 2 on each tick.
        /// </summary>
        double scHeight;
        double scWidth;
        double scCurrHeight;
        double scCurrWidth;


        public RSSCanvas()
        {
            InitializeComponent();
            
            // WC1 serves both the page-text request and the sequential thumbnail reads, so it
            // carries both completion handlers.
            WC1.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadStringDataCompleted);
            WC1.OpenReadCompleted += new OpenReadCompletedEventHandler(DownLoadFileData);

            WC2.OpenReadCompleted += new OpenReadCompletedEventHandler(DownLoadSingleFileData);

            //Timer settings
            timer.Tick += new EventHandler(timer_Tick);
            // Provisional interval. OnNavigatedTo and GetUserSettings replace it with
            // slideShowCount seconds.
            timer.Interval = TimeSpan.FromSeconds(10);
            ScrollHtimer.Tick += new EventHandler(ScrollHtimer_Tick);
            // 100 ms is only the initial pan interval. AutoScroll and each tick handler set the
            // next timer to 10 ms before starting it.
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollVtimer.Tick += new EventHandler(ScrollVtimer_Tick);
            ScrollVtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollHLtimer.Tick += new EventHandler(ScrollHLtimer_Tick);
            ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollVUtimer.Tick += new EventHandler(ScrollVUtimer_Tick);
            ScrollVUtimer.Interval = TimeSpan.FromMilliseconds(100);

            // These fields are null for a new page instance, so each page creates and wires its
            // own workers here.
            if (backgroundWorkerDownloadString == null)
            {
                backgroundWorkerDownloadString = new BackgroundWorker();
                backgroundWorkerDownloadString.DoWork += new DoWorkEventHandler(backgroundWorkerDownloadString_DoWork);
                backgroundWorkerDownloadString.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerDownloadString_RunWorkerCompleted);
                backgroundWorkerDownloadString.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerDownloadString_ProgressChanged);
            }

            if (backgroundWorkerDownloadImage == null)
            {
                backgroundWorkerDownloadImage = new BackgroundWorker();
                backgroundWorkerDownloadImage.DoWork += new DoWorkEventHandler(backgroundWorkerDownloadImage_DoWork);
                backgroundWorkerDownloadImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerDownloadImage_RunWorkerCompleted);
                backgroundWorkerDownloadImage.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerDownloadImage_ProgressChanged);
            }

            // The MasterData worker is static and shared. Only the first page instance that finds
            // it null attaches the handlers, and later instances reuse it without adding
            // duplicates.
            if (MasterData.backgroundWorker == null)
            {
                MasterData.backgroundWorker = new BackgroundWorker();
                MasterData.backgroundWorker.DoWork += new DoWorkEventHandler(MasterData.backgroundWorker_DoWork);
                MasterData.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MasterData.backgroundWorker_RunWorkerCompleted);
                MasterData.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(MasterData.backgroundWorker_ProgressChanged);
            }
        }

        /// <summary>
        /// Runs on every arrival, including returns from the settings and favourites pages. It
        /// re-reads the options those pages can change and rebinds the lists to the shared
        /// MasterData collections.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (settings.Contains("WarnOnExit"))
            {
                settings.TryGetValue<string>("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";
            }

            if (settings.Contains("AutoScroll"))
            {
                settings.TryGetValue<string>("AutoScroll", out autoScroll);
            }

            if (settings.Contains("SlideShowCount"))
            {
                settings.TryGetValue<int>("SlideShowCount", out slideShowCount);
            }


            if (settings.Contains("DataConnectionType"))
            {
                settings.TryGetValue<string>("DataConnectionType", out dataConnectionType);
                // Maps the stored choice onto NetworkInterfaceType names so CheckNetworkConnection
                // can compare plain strings.
                if (dataConnectionType == "WifiOnly") dataConnectionType = "Wireless80211";
                if (dataConnectionType == "CellularOnly") dataConnectionType = "MobileBroadband";
            }
            else
            {
                dataConnectionType = "WifiOrCellular";
            }

            // Resumes a running slide show by advancing one image immediately and starting the
            // timer.
            if (SlideShowActive == true)
            {
                SlideShowImg();
                timer.Start();
                timer.Interval = TimeSpan.FromSeconds(slideShowCount);
            }
            // Applied even when no slide show is running, so a later start uses the current
            // setting.
            timer.Interval = TimeSpan.FromSeconds(slideShowCount);

            if (IELaunched == true) IELaunched = false;

            // Rebinding to the shared collections brings back the thumbnails loaded before
            // navigating away. The canvas is restored from CanvasImageSource.
            ThumpPivot1ListBox.ItemsSource = MasterData.DisplayImageL0;
            ThumpPivot2ListBox.ItemsSource = MasterData.DisplayImageL1;
            ImgZoom.Source = CanvasImageSource;
            
        }




        /*****************************  PAGE LOAD AND UNLOAD EVENTS ***************************************/

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Settings are read first because the connection check and the launch-site branch both
            // depend on them.
            GetUserSettings();

            // Reuses the tray's existing indicator when there is one. Otherwise it creates an
            // indeterminate one, hidden until ShowBusyAnimation.
            pi = SystemTray.ProgressIndicator;

            if (pi == null)
            {
                pi = new ProgressIndicator();
                SystemTray.SetProgressIndicator(this, pi);
                pi.IsVisible = false;
                pi.IsIndeterminate = true;
            }

            // Nothing is loaded when there is no network or only a non-preferred one;
            // ShowConnectionErrMsg has already told the user.
            bool ConnectionStatus = CheckNetworkConnection();
            if (ConnectionStatus == false) return;

            // A bookmark chosen on another page is consumed once. The flag is cleared, its URL
            // becomes the level-0 download and all image pointers restart at 0.
            if (MasterData.IsBookmarkSelected == true)
            {
                MasterData.IsBookmarkSelected = false;
                MasterData.URLLevel = 0;
                MasterData.DownloadUrl = MasterData.SelectedBookmark;
                MasterData.L1ImagePointer = 0;
                MasterData.L2ImagePointer = 0;
                MasterData.L3ImagePointer = 0;
                // Only one page-text fetch may run at a time. If one is still in progress, this
                // request is dropped and WC1's pending call is cancelled.
                if (backgroundWorkerDownloadString.IsBusy == true)
                {
                    MessageBox.Show("Previous page load not complete, please try again");
                    WC1.CancelAsync();
                    return;
                }
                else
                {
                    LoadBookmarkSelectedUrl();
                }
            }
            else
            {
                // Without a bookmark, stale bookmark credentials are cleared so DownloadString and
                // DownloadImage send none.
                MasterData.SelectedBookmarkUserid = "";
                MasterData.SelectedBookmark = "";

                if (isLaunchSiteonLoad == "True")
                {
                    // AppRunStats moves from "Launching" to "Loaded" here, so the launch site
                    // loads only on the first Loaded of the app run, not on later returns to the
                    // page.
                    if (MasterData.AppRunStats == "Launching")
                    {
                        MasterData.AppRunStats = "Loaded";
                        AppLaunchLoad();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the current network satisfies the preference. Ethernet always passes,
        /// and "WifiOrCellular" accepts anything but None. For example, a "Wireless80211"
        /// preference on a "MobileBroadband" connection fails and shows the error message.
        /// </summary>
        private bool CheckNetworkConnection()
        {
            NetworkInterfaceType networkInterfaceType = NetworkInterface.NetworkInterfaceType;

            if (networkInterfaceType == NetworkInterfaceType.None)
            {
                ShowConnectionErrMsg();
                return false;
            }
            connectionType = networkInterfaceType.ToString();
            // Both cellular flavours reported by the platform are folded into the single name the
            // preference uses.
            if (connectionType == "MobileBroadbandGsm" || connectionType == "MobileBroadbandCdma") connectionType = "MobileBroadband";

            if (dataConnectionType != connectionType && dataConnectionType != "WifiOrCellular" && connectionType != "Ethernet")
            {
                ShowConnectionErrMsg();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The message is chosen by the preferred connection, not the actual one. Any value other
        /// than the two single-network choices, including "WifiOrCellular", gets the generic text.
        /// </summary>
        private void ShowConnectionErrMsg()
        {
            string MsgText = "";

            switch (dataConnectionType)
            {
                case "Wireless80211":
                    MsgText = "Wifi connection not available, please update settings to use an alternate data connection";
                    break;
                case "MobileBroadband":
                    MsgText = "Cellular data connection not available, please update settings to use an alternate data connection. If a cellular connection is available, try turning off WiFi. ";
                    break;
                default:
                    MsgText = "Preferred data connection not available, please update settings to use an alternate data connection";
                    break;
            }
            MessageBox.Show(MsgText);

        }



        /// <summary>
        /// Loads the page's options from isolated storage, using defaults for missing keys.
        /// SlideShowCount keeps the field's current value when its key is absent. The timer
        /// interval is refreshed at the end.
        /// </summary>
        void GetUserSettings()
        {
            if (settings.Contains("DataConnectionType"))
            {
                settings.TryGetValue<string>("DataConnectionType", out dataConnectionType);
                if (dataConnectionType == "WifiOnly") dataConnectionType = "Wireless80211";
                if (dataConnectionType == "CellularOnly") dataConnectionType = "MobileBroadband";
            }
            else
            {
                dataConnectionType = "WifiOrCellular";
            }

            if (settings.Contains("FavoriteLoading"))
            {
                settings.TryGetValue<string>("FavoriteLoading", out favoriteLoading);
            }
            else
            {
                favoriteLoading = "BrowserAndCanvas";
            }

            if (settings.Contains("ImageLoadCount"))
            {
                settings.TryGetValue<int>("ImageLoadCount", out imageLoadCount);
            }
            else
            {
                imageLoadCount = 20;
            }

            if (settings.Contains("WarnOnExit"))
            {
                settings.TryGetValue<string>("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";
            }

            if (settings.Contains("LaunchWebsite"))
            {
                settings.TryGetValue<string>("LaunchWebsite", out launchWebsite);
            }
            else
            {
                launchWebsite = "";
            }

            if (settings.Contains("IsLaunchSiteonLoad"))
            {
                settings.TryGetValue<string>("IsLaunchSiteonLoad", out isLaunchSiteonLoad);
            }
            else
            {
                isLaunchSiteonLoad = "False";
            }

            if (settings.Contains("SlideShowCount"))
            {
                settings.TryGetValue<int>("SlideShowCount", out slideShowCount);
            }
            timer.Interval = TimeSpan.FromSeconds(slideShowCount);
            // Trial mode caps each batch at 10 thumbnails, whatever the stored setting says.
            if (MasterData.IsTrialMode) imageLoadCount = 10;
        }



        /// <summary>
        /// Repeats the preference test against the connectionType that CheckNetworkConnection
        /// filled in during Loaded. It then loads MasterData.DownloadUrl exactly as a chosen
        /// bookmark would.
        /// </summary>
        private void AppLaunchLoad()
        {
            if (dataConnectionType != connectionType && dataConnectionType != "WifiOrCellular" && connectionType!= "Ethernet")
            {
                ShowConnectionErrMsg();
                return;
            }
            LoadBookmarkSelectedUrl();
        }

        /// <summary>
        /// Empties the displayed thumbnails and the raw link list. MyImageUnique and the saved
        /// MyImageL1/MyImageL2 paging lists are left for ScanUniqueUrl and CopyLinks to replace.
        /// </summary>
        private void ClearImages()
        {
            MasterData.DisplayImageL0.Clear();
            MasterData.DisplayImageL1.Clear();
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();
        }


        /// <summary>
        /// Starts a fresh level-0 load of MasterData.DownloadUrl. It resets every paging pointer,
        /// switches to the first thumbnail pivot, clears old images and runs the text worker, whose
        /// completion extracts and downloads the thumbnails.
        /// </summary>
        void LoadBookmarkSelectedUrl()
        {
            MasterData.L1ImagePointer = 0;
            MasterData.L2ImagePointer = 0;
            MasterData.URLLevel = 0;
            MasterData.L1ImageLowerPointer = 0;
            MasterData.L1ImageUpperPointer = 0;
            MasterData.L2ImageLowerPointer = 0;
            MasterData.L2ImageUpperPointer = 0;

            // Forced to "CanvasOnly", so the switch below always takes that branch regardless of
            // the stored setting.
            favoriteLoading = "CanvasOnly";

            try
            {
                // Loading proceeds only when the bookmark has no user id; when one is stored,
                // nothing is fetched here.
                if (MasterData.SelectedBookmarkUserid == "")
                {
                    switch (favoriteLoading)
                    {
                        case "CanvasOnly":
                            MainPivot.SelectedItem = ThumpPivot1;
                            ClearImages();
                            MasterData.ExtractImages = true;
                            // If a text fetch is already running, this request is skipped without
                            // a message.
                            if (backgroundWorkerDownloadString.IsBusy == false)
                            {
                                backgroundWorkerDownloadString.RunWorkerAsync();
                            }
                            break;
                    }
                }
            }
            catch
            {
                MessageBox.Show("Navigation error ");
            }
        }

 

        /*****************************  PIVOT EVENTS ***************************************/

        void ThumpsPivot1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While downloads run, taps are refused and the selection is cleared. The counter
            // shows the warning when it reaches 1 and resets to 0 on the next busy call, so the
            // message appears on alternate calls.
            if (MasterData.IsWebClientBusy)
            {
                ThumpPivot1ListBox.SelectedIndex = -1;
                DownloadMsgCnt += 1;
                if (DownloadMsgCnt == 1) MessageBox.Show("Downloading images not complete, please wait...");
                else DownloadMsgCnt = 0;
                return;
            }
            DownloadMsgCnt = 0;

            // A selection change that adds no item, such as clearing the selection, does nothing.
            if (e.AddedItems.Count < 1) return;
            DisplayWebImages CurrentImage = (DisplayWebImages)e.AddedItems[0];
            // Clearing the selection lets the same thumbnail be tapped again later.
            ThumpPivot1ListBox.SelectedIndex = -1;


            // A tap here starts the second level. The tapped page will fill DisplayImageL1, and
            // the L2 pointers restart from 0.
            MasterData.URLLevel = 1;
            MasterData.L2ImagePointer = 0;
            MasterData.L3ImagePointer = 0;

            // Remembers which list was tapped and the item's position in it. PrevImg_Click,
            // NextImg_Click and SlideShowImg step from this point.
            MasterData.ClickedImagedList = 1;
            MasterData.DisplayImageIndex = CurrentImage.DisplayCtsImageIndex;

            MasterData.DisplayImageL1.Clear();
            MasterData.MyImage.Clear();

            if (!CurrentImage.DisplayCtsMasterPageURL.StartsWith("http") && !CurrentImage.DisplayCtsMasterPageURL.StartsWith("https"))
            {
                Regex regex = new Regex(@"http://");
                Match match = regex.Match(CurrentImage.DisplayCtsMasterPageURL);
                if (match.Success)
                {
                    CurrentImage.DisplayCtsMasterPageURL = CurrentImage.DisplayCtsMasterPageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            if (!CurrentImage.DisplayCtsImageURL.StartsWith("http") && !CurrentImage.DisplayCtsImageURL.StartsWith("https"))
            {
                Regex regex = new Regex(@"http://");
                Match match = regex.Match(CurrentImage.DisplayCtsImageURL);
                if (match.Success)
                {
                    CurrentImage.DisplayCtsImageURL = CurrentImage.DisplayCtsImageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            // Shows the second pivot. The image branch below moves on to the canvas instead.
            MainPivot.SelectedItem = ThumpPivot2;


            try
            {
                // A thumbnail whose page URL differs from its image URL and does not end in "jpg"
                // came from MatchWebLink and points at a page, which is fetched and mined for
                // level-1 thumbnails. Direct images from MatchImageLink have equal URLs and go
                // straight to the canvas at level 2.
                if (CurrentImage.DisplayCtsMasterPageURL != CurrentImage.DisplayCtsImageURL && CurrentImage.DisplayCtsMasterPageURL.Substring(CurrentImage.DisplayCtsMasterPageURL.Length - 3, 3) != "jpg")
                {
                    MasterData.DownloadUrl = CurrentImage.DisplayCtsMasterPageURL;
                    MasterData.ImageUrl = CurrentImage.DisplayCtsImageURL;
                    MasterData.ExtractImages = true;

                    if (backgroundWorkerDownloadString.IsBusy == false)
                    {
                        backgroundWorkerDownloadString.RunWorkerAsync();
                    }
                }
                else
                {
                    MasterData.URLLevel = 2;
                    MasterData.DisplayImageL2.Clear();
                    MainPivot.SelectedItem = CanvasPivot;

                    MasterData.DownloadUrl = CurrentImage.DisplayCtsMasterPageURL;

                    // A page URL ending in "jpg" is itself the picture, so it is downloaded
                    // instead of the thumbnail URL.
                    if (CurrentImage.DisplayCtsMasterPageURL.Substring(CurrentImage.DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                    {
                        MasterData.ImageUrl = CurrentImage.DisplayCtsMasterPageURL;
                        DownloadSingleImage(CurrentImage.DisplayCtsMasterPageURL);
                    }
                    else
                    {
                        MasterData.ImageUrl = CurrentImage.DisplayCtsImageURL;
                        DownloadSingleImage(CurrentImage.DisplayCtsImageURL);
                    }
                }
            }
            catch
            {
                MessageBox.Show("unknown error ");
            }
        }

        void ThumpsPivot2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Same busy guard and alternating warning counter as the first pivot's handler.
            if (MasterData.IsWebClientBusy)
            {
                ThumpPivot2ListBox.SelectedIndex = -1;
                DownloadMsgCnt += 1;
                if (DownloadMsgCnt == 1) MessageBox.Show("Downloading images not complete, please wait...");
                else DownloadMsgCnt = 0;
                return;
            }
            DownloadMsgCnt = 0;

            if (e.AddedItems.Count < 1) return;
            DisplayWebImages CurrentImage = (DisplayWebImages)e.AddedItems[0];
            ThumpPivot2ListBox.SelectedIndex = -1;


            // A tap on the second list always ends at the canvas (level 2). DisplayImageL2 is
            // cleared, and prev/next will step through DisplayImageL1.
            MasterData.URLLevel = 2;
            MasterData.ClickedImagedList = 2;
            MasterData.DisplayImageIndex = CurrentImage.DisplayCtsImageIndex;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            if (!CurrentImage.DisplayCtsMasterPageURL.StartsWith("http") && !CurrentImage.DisplayCtsMasterPageURL.StartsWith("https"))
            {
                Regex regex = new Regex(@"http://");
                Match match = regex.Match(CurrentImage.DisplayCtsMasterPageURL);
                if (match.Success)
                {
                    CurrentImage.DisplayCtsMasterPageURL = CurrentImage.DisplayCtsMasterPageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            if (!CurrentImage.DisplayCtsImageURL.StartsWith("http") && !CurrentImage.DisplayCtsImageURL.StartsWith("https"))
            {
                Regex regex = new Regex(@"http://");
                Match match = regex.Match(CurrentImage.DisplayCtsImageURL);
                if (match.Success)
                {
                    CurrentImage.DisplayCtsImageURL = CurrentImage.DisplayCtsImageURL.Substring(match.Index);
                }
                else
                {
                    return;
                }
            }
            MainPivot.SelectedItem = CanvasPivot;


            try
            {
                    // A page URL ending in "jpg" is downloaded directly. Any other page is fetched
                    // and mined at level 2, where the image worker downloads only its first link
                    // into the canvas.
                    if (CurrentImage.DisplayCtsMasterPageURL.Substring(CurrentImage.DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                    {
                        MasterData.DownloadUrl = CurrentImage.DisplayCtsMasterPageURL;
                        MasterData.ImageUrl = CurrentImage.DisplayCtsMasterPageURL;
                        DownloadSingleImage(CurrentImage.DisplayCtsMasterPageURL);
                    }
                    else
                    {
                        MasterData.DownloadUrl = CurrentImage.DisplayCtsMasterPageURL;

                        MasterData.ExtractImages = true;
                        if (backgroundWorkerDownloadString.IsBusy == false)
                        {
                            backgroundWorkerDownloadString.RunWorkerAsync();
                        }
                    }
            }
            catch
            {

            }
        }

        /*****************************  BACKGROUND WORKER EVENTS ***************************************/



        public void backgroundWorkerDownloadString_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after DoWork returns, and DownloadString delays that return until the text has
        /// arrived, so MasterData.DownloadStringData is ready here.
        /// </summary>
        public void backgroundWorkerDownloadString_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // False when only the page text is wanted, as in AddFav_Click; nothing is extracted
            // then.
            if (MasterData.ExtractImages == false) return;

            try
            {
                if (MasterData.DownloadStringResult == true)
                {
                    // The extraction and the pivot changes are queued on the UI dispatcher because
                    // they touch page controls and the bound collections.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        ShowBusyAnimation("    extracting images links... ");

                            // Fills MasterData.MyImage from the page text. ScanUniqueUrl then
                            // reduces it to MyImageUnique, and CopyLinks saves that list for
                            // paging at levels 0 and 1.
                            RegularExpressions1(MasterData.DownloadStringData);

                        ScanUniqueUrl();
                        CopyLinks();
                        if (MasterData.MyImageUnique.Count == 0)
                        {
                            MessageBox.Show("Unable to extract images");
                            HideBusyAnimation("backgroundWorkerDownloadString_RunWorkerCompleted");
                            return;
                        }
                        // Several links are downloaded as thumbnails. A single link is followed
                        // directly instead: a URL ending in "jpg" goes to the canvas, and any
                        // other page is fetched again and mined at level 2.
                        if (MasterData.MyImageUnique.Count > 1 )
                        {
                            PullImagesFromWeb();
                        }
                        else
                        {
                            MasterData.DownloadUrl = MasterData.MyImageUnique[0].ImageMasterPageURL;
                            if (MasterData.DownloadUrl.Substring(MasterData.DownloadUrl.Length - 3, 3) == "jpg")
                            {
                                MasterData.URLLevel = 2;
                                MainPivot.SelectedItem = CanvasPivot;
                                DownloadSingleImage(MasterData.DownloadUrl);
                            }
                            else
                            {
                                MasterData.DownloadUrl = MasterData.MyImageUnique[0].ImageMasterPageURL;
                                MasterData.ExtractImages = true;
                                MasterData.URLLevel = 2;
                                MainPivot.SelectedItem = CanvasPivot;
                                // The text worker is restarted from its own completion path. If it
                                // still reports busy, the follow-up fetch is skipped.
                                if (backgroundWorkerDownloadString.IsBusy == false)
                                {
                                    backgroundWorkerDownloadString.RunWorkerAsync();
                                }
                                MasterData.URLLevel = 2;
                            }
                        }
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread, so the indicator update is posted to the UI dispatcher.
        /// DownloadString then blocks this thread until the text arrives.
        /// </summary>
        public void backgroundWorkerDownloadString_DoWork(object sender, DoWorkEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                ShowBusyAnimation("           connecting...");
            });

            DownloadString(MasterData.DownloadUrl);
        }



        /*****************************  DOWNLOAD DATA ***************************************/

        public void DownloadString(string StringUrl)
        {
            // Returns at once if WC1 is busy. In that case DownloadStringComplete is left
            // untouched and the worker finishes without new text.
            if (WC1.IsBusy) return;
            // IsWebClientBusy makes the tap handlers refuse input. DownloadStringComplete is the
            // signal the wait loop below polls.
            MasterData.IsWebClientBusy = true;
            MasterData.DownloadStringComplete = false;
            try
            {
                // Bookmark credentials are attached only when a user id was stored with the
                // bookmark.
                if (MasterData.SelectedBookmarkUserid != "")
                {
                    WC1.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }
                WC1.DownloadStringAsync(new Uri(StringUrl));
            }
            catch (System.Net.WebException)
            {
                // Synchronous failures (a web error or an invalid address) show a message, hide
                // the indicator and set both flags here, because no completion event follows a
                // call that threw.
                Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show("web error");
                });
                WC1.CancelAsync();
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    HideBusyAnimation("DownloadString");
                });
                MasterData.IsWebClientBusy = false;
                MasterData.DownloadStringComplete = true;
            }
            catch (UriFormatException)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show("Invalid address");
                });
                WC1.CancelAsync();
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    HideBusyAnimation("DownloadString");
                });
                MasterData.IsWebClientBusy = false;
                MasterData.DownloadStringComplete = true;
            }
            // Polls every 50 ms until DownloadStringDataCompleted or one of the catch blocks sets
            // DownloadStringComplete. This keeps the worker busy for the whole download, so
            // RunWorkerCompleted sees the finished text.
            while (true)
            {
                if (MasterData.DownloadStringComplete == true) return;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Stores the page text in MasterData and releases the wait loop in DownloadString. Reading
        /// e.Result throws when the request failed or was cancelled, so the catch blocks turn any
        /// failure into DownloadStringResult = false.
        /// </summary>
        public void DownloadStringDataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            MasterData.IsWebClientBusy = false;

            Deployment.Current.Dispatcher.BeginInvoke(delegate()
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
            // Set last, after the result fields, so the waiting worker never sees completion
            // before the data is in place.
            MasterData.DownloadStringComplete = true;
        }

        /// <summary>
        /// Starts the thumbnail worker over MasterData.MyImageUnique. With an empty list it instead
        /// reports that no images were returned and loads MasterData.ImageUrl on the canvas.
        /// </summary>
        public void PullImagesFromWeb()
        {
                    if (MasterData.MyImageUnique.Count > 0)
                    {
                        // If the worker is still busy with an earlier batch, this request is
                        // dropped.
                        if (backgroundWorkerDownloadImage.IsBusy == false)
                        {
                            backgroundWorkerDownloadImage.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        MessageBox.Show("No images were returned");
                        MasterData.URLLevel = 2;
                        MasterData.DisplayImageL2.Clear();
                        MainPivot.SelectedItem = CanvasPivot;
                        DownloadImage(MasterData.ImageUrl);
                    }
        }

        public void backgroundWorkerDownloadImage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fires once the loop has started its last request, which may still be in flight. At level
        /// 2 the indicator is left for DownLoadFileData to hide when the image arrives.
        /// </summary>
        public void backgroundWorkerDownloadImage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (MasterData.URLLevel < 2)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    HideBusyAnimation("backgroundWorkerDownloadImage_RunWorkerCompleted");

                });
            }
            MasterData.IsWebClientBusy = false;
            if (MasterData.IsTrialMode)
            {
                // The trial-mode reminder appears only after thumbnail batches, not after canvas
                // loads.
                if (MasterData.URLLevel < 2)  MessageBox.Show("In Trial Mode only a few images will be loaded");
            }

        }

        /// <summary>
        /// Downloads a window of MasterData.MyImageUnique one entry at a time. ImageNbr is the
        /// first index, and each request starts only after the previous one's handler has set
        /// MasterData.DownloadComplete back to true. With no paging flag set, as on a first load or
        /// at level 2, it starts at 0.
        /// </summary>
        public void backgroundWorkerDownloadImage_DoWork(object sender, DoWorkEventArgs e)
        {
            int ImageNbr = 0;
            int count = 0;

            // Level-0 paging moves the L1 window by imageLoadCount. With 20 and a window of 20 to
            // 40, "next" gives lower 40, upper 60 and start 40; "prev" gives upper 20, lower 0 and
            // start 0. A negative start is clamped to 0, while the lower pointer keeps its
            // negative value for C1LoadPrev to test.
            if (MasterData.URLLevel == 0)
            {
                if (L1LoadPrev == true)
                {

                    MasterData.L1ImageUpperPointer = MasterData.L1ImageLowerPointer;
                    MasterData.L1ImageLowerPointer -= imageLoadCount;
                    ImageNbr = MasterData.L1ImageLowerPointer;
                    L1LoadPrev = false;
                }

                if (L1LoadNext == true)
                {
                    MasterData.L1ImageLowerPointer = MasterData.L1ImageUpperPointer;
                    MasterData.L1ImageUpperPointer += imageLoadCount;
                    ImageNbr = MasterData.L1ImageLowerPointer;
                    L1LoadNext = false;
                }
                if (ImageNbr < 0) ImageNbr = 0;
            }
            // Same window arithmetic for level 1, using the L2 pointers and flags.
            if (MasterData.URLLevel == 1)
            {
                if (L2LoadPrev == true)
                {
                    MasterData.L2ImageUpperPointer = MasterData.L2ImageLowerPointer;
                    MasterData.L2ImageLowerPointer -= imageLoadCount;
                    ImageNbr = MasterData.L2ImageLowerPointer;
                    L2LoadPrev = false;
                }

                if (L2LoadNext == true)
                {
                    MasterData.L2ImageLowerPointer = MasterData.L2ImageUpperPointer;
                    MasterData.L2ImageUpperPointer += imageLoadCount;
                    ImageNbr = MasterData.L2ImageLowerPointer;
                    L2LoadNext = false;
                }
                if (ImageNbr < 0) ImageNbr = 0;
            }


            int index = 0;
            MasterData.IsWebClientBusy = true;
            // Starts true so the loop's first pass issues a request without waiting.
            MasterData.DownloadComplete = true;
     

            // The indicator can only be changed on the UI thread, so the update is posted there.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                ShowBusyAnimation("        Downloading Images...");
            });

            try
            {
                while (true)
                {
                    // Cancel is honoured between requests. WC1's pending read is cancelled and the
                    // loop ends.
                    if (CancelDownload)
                    {
                        CancelDownload = false;
                        WC1.CancelAsync();
                        break;
                    }

                    if (MasterData.DownloadComplete == true)
                    {
                        MasterData.DownloadComplete = false;

                        // DownloadComplete is cleared before posting the request, claiming the
                        // slot. DownLoadFileData, or one of DownloadImage's early exits, sets it
                        // true again.
                        if (MasterData.MyImageUnique[ImageNbr] != null)
                        {
                            index = ImageNbr;
                            MasterData.PageUrl = MasterData.MyImageUnique[index].ImageMasterPageURL;
                            MasterData.ImageUrl = MasterData.MyImageUnique[index].ImageURL;
                            // WC1 is started on the UI thread through the dispatcher; this worker
                            // thread only waits.
                            Deployment.Current.Dispatcher.BeginInvoke(delegate()
                            {
                                DownloadImage(MasterData.MyImageUnique[index].ImageURL);
                            });

                           
                            ImageNbr++;
                            count++;

                            // The batch ends after the last list entry, or once count exceeds
                            // imageLoadCount; with 20, that is after the 21st request. The
                            // window's upper pointer then records the last index started, so
                            // starting at 0 in a list of 50 it becomes 20.
                            if (ImageNbr > MasterData.MyImageUnique.Count - 1 || count > imageLoadCount)
                            {
                                if (MasterData.URLLevel == 0)
                                {
                                    MasterData.L1ImageUpperPointer = ImageNbr-1;
                                }
                                if (MasterData.URLLevel == 1)
                                {
                                    MasterData.L2ImageUpperPointer = ImageNbr-1;
                                }
                                break;
                            }
                            // level 2 return just 1 image
                            if (MasterData.URLLevel == 2) break;
                        }
                    }
                    // A 25 ms pause between checks of the cancel and completion flags.
                    System.Threading.Thread.Sleep(25);
                }
            }
            catch (System.OutOfMemoryException)
            { }
            catch
            { }
        }


        /// <summary>
        /// Starts one WC1 read for a thumbnail or level-2 image, whose result arrives in
        /// DownLoadFileData. Each early exit sets DownloadComplete, so the worker loop moves on to
        /// the next entry instead of waiting.
        /// </summary>
        public void DownloadImage(string ImageUrl)
        {
            MasterData.CurrentUrl = ImageUrl;
            bool BadUrl = false;

            // URLs still holding HTML attribute text such as "alt=" or "width=" are skipped
            // without a request.
            if (ImageUrl.Contains("alt=")) BadUrl = true;
            if (ImageUrl.Contains("src=")) BadUrl = true;
            if (ImageUrl.Contains("href=")) BadUrl = true;
            if (ImageUrl.Contains("class=")) BadUrl = true;
            if (ImageUrl.Contains("width=")) BadUrl = true;
            if (ImageUrl.Contains("height=")) BadUrl = true;

            if (BadUrl == true)
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                return;
            }


            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = true;
            try
            {
                // Only URLs beginning with "http" are requested; anything else is treated as done.
                if (!ImageUrl.StartsWith("http"))
                {
                    MasterData.DownloadComplete = true;
                    MasterData.IsWebClientBusy = false;
                    return;
                }
                if (MasterData.SelectedBookmarkUserid != "")
                {
                    WC1.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }
                WC1.OpenReadAsync(new Uri(@ImageUrl));
            }
            catch
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            // The slide-show timer is stopped while the request is made, and DownLoadFileData
            // starts it again.
            if (SlideShowActive == true)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Turns WC1's stream into a BitmapImage and files it by MasterData.URLLevel: appended to
        /// DisplayImageL0 or DisplayImageL1 as a thumbnail, or shown on the canvas at level 2. Each
        /// branch and catch sets DownloadComplete and IsWebClientBusy so the worker loop can
        /// continue.
        /// </summary>
        public void DownLoadFileData(object sender, OpenReadCompletedEventArgs e)
        {
            if (SlideShowActive == true)
            {
                timer.Start();
            }

            try
            {
                BitmapImage bmp = new BitmapImage();
                int index = 0;


                if (e.Result != null && e.Result.Length > 0)
                {
                    // Skips the image when decoding it could exceed the app's memory limit.
                    // Current usage plus 5,000,000 bytes of headroom must stay at or below
                    // ApplicationMemoryUsageLimit.
                    if (Microsoft.Phone.Info.DeviceStatus.ApplicationCurrentMemoryUsage + 5000000 > Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit)
                    {
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        return;
                    }
                    try
                    {
                        bmp.SetSource(e.Result);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        HideBusyAnimation("DownLoadSingleFileData");
                        return;
                    }

                    // The URLs come from MasterData.ImageUrl and PageUrl, which the worker set
                    // just before posting this request.
                    DisplayWebImages CurrentImage = new DisplayWebImages();
                    CurrentImage.DisplayCtsName = "Beautiful";
                    CurrentImage.DisplayCtsImageURL = MasterData.ImageUrl;
                    CurrentImage.DisplayCtsMasterPageURL = MasterData.PageUrl;
                    CurrentImage.DisplayCtsBitmapImage = bmp;

                    switch (MasterData.URLLevel)
                    {
                        case 0:

                            MasterData.DisplayImageL0.Add(CurrentImage);
                            // Each thumbnail stores its own list position, which the selection
                            // handlers copy into MasterData.DisplayImageIndex.
                            index = (MasterData.DisplayImageL0.Count) - 1;
                            MasterData.DisplayImageL0[index].DisplayCtsImageIndex = index;

                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;
                            break;

                        case 1:

                            MasterData.DisplayImageL1.Add(CurrentImage);
                            index = (MasterData.DisplayImageL1.Count) - 1;
                            MasterData.DisplayImageL1[index].DisplayCtsImageIndex = index;

                           MasterData.DownloadComplete = true;
                           MasterData.IsWebClientBusy = false;

                            break;
                        case 2:
                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;
                            CurrentImageHeight = bmp.PixelHeight;
                            CurrentImageWidth = bmp.PixelWidth;
                            // For a new canvas image, zoom and pan are reset first. It is then
                            // laid out fitted in 480 x 660 and centred, or at pixel size from the
                            // top-left, and scrolled to the origin.
                            ResetImagePosition();
                            if (ImageFitToScreen == true)
                            {
                                ImgZoom.Height = 660;
                                ImgZoom.Width = 480;
                                ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
                                ImgZoom.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                ImgZoom.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            }
                            else
                            {
                                ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
                                ImgZoom.Height = bmp.PixelHeight;
                                ImgZoom.Width = bmp.PixelWidth;
                                ImgZoom.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                ImgZoom.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            }

                            ImgScroll.ScrollToHorizontalOffset(0);
                            ImgScroll.ScrollToVerticalOffset(0);

                            CanvasImageSource = bmp;
                            ImgZoom.Source = CanvasImageSource;

                            // Fades the image in over one second. The storyboard's completion may
                            // start auto-scroll.
                            CreateFadeInOutAnimation(0.0, 1.0);

                            // Re-applies the user's lock, since the prev/next handlers unlock the
                            // pivot before loading.
                            if (PivotLocked == true) MainPivot.IsLocked = true;

                            break;

                    } // End of switch

                    // Counted only when a non-empty stream was decoded.
                    MasterData.DownloadCount += 1;

                }
            }
            catch (System.Net.WebException )
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch (UriFormatException)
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

            // At level 2 the indicator is hidden here, because the worker's completion handler
            // leaves it shown for that level.
            if (MasterData.URLLevel == 2)
            {
                HideBusyAnimation("DownLoadFileData");
            }
         }




        /// <summary>
        /// Canvas-only load through WC2, with its result arriving in DownLoadSingleFileData. Unlike
        /// DownloadImage, it shows its own indicator and has no attribute-text filter.
        /// </summary>
        public void DownloadSingleImage(string ImageUrl)
        {
            MasterData.CurrentUrl = ImageUrl;
            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = true;
            try
            {
                if (!ImageUrl.StartsWith("http"))
                {
                    MasterData.DownloadComplete = true;
                    MasterData.IsWebClientBusy = false;
                    return;
                }
                ShowBusyAnimation("Downloading image...");

                if (MasterData.SelectedBookmarkUserid != "")
                {
                    WC2.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }
                WC2.OpenReadAsync(new Uri(@ImageUrl));
            }
            catch
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                return;
            }
            // Same slide-show pause as DownloadImage; DownLoadSingleFileData starts the timer
            // again.
            if (SlideShowActive == true)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Same decoding and memory check as DownLoadFileData. Here the result always goes to the
        /// canvas, whatever MasterData.URLLevel is, and the indicator is always hidden at the end.
        /// </summary>
        public void DownLoadSingleFileData(object sender, OpenReadCompletedEventArgs e)
        {
            if (SlideShowActive == true)
            {
                timer.Start();
            }

            try
            {
                BitmapImage bmp = new BitmapImage();

                if (e.Result != null && e.Result.Length > 0)
                {
                    if (Microsoft.Phone.Info.DeviceStatus.ApplicationCurrentMemoryUsage + 5000000 > Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit)
                    {
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        return;
                    }
                    try
                    {
                        bmp.SetSource(e.Result);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        HideBusyAnimation("DownLoadSingleFileData");
                        return;
                    }

                    DisplayWebImages CurrentImage = new DisplayWebImages();
                    CurrentImage.DisplayCtsName = "Beautiful";
                    CurrentImage.DisplayCtsImageURL = MasterData.ImageUrl;
                    CurrentImage.DisplayCtsMasterPageURL = MasterData.PageUrl;
                    CurrentImage.DisplayCtsBitmapImage = bmp;

                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        CurrentImageHeight = bmp.PixelHeight;
                        CurrentImageWidth = bmp.PixelWidth;
                        // Same canvas layout rules as the level-2 branch of DownLoadFileData.
                        ResetImagePosition();
                        if (ImageFitToScreen == true)
                        {
                            ImgZoom.Height = 660;
                            ImgZoom.Width = 480;
                            ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
                            ImgZoom.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            ImgZoom.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        }
                        else
                        {
                            ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
                            ImgZoom.Height = bmp.PixelHeight;
                            ImgZoom.Width = bmp.PixelWidth;
                            ImgZoom.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            ImgZoom.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }

                        ImgScroll.ScrollToHorizontalOffset(0);
                        ImgScroll.ScrollToVerticalOffset(0);

                        CanvasImageSource = bmp;
                        ImgZoom.Source = CanvasImageSource;

                        CreateFadeInOutAnimation(0.0, 1.0);

                        if (PivotLocked == true) MainPivot.IsLocked = true;
                }
            }
            catch (System.Net.WebException )
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch (UriFormatException)
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch
            {
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            HideBusyAnimation("DownLoadSingleFileData");
        }




        /*****************************  PROCESS IMAGES ***************************************/

        public void RegexPageTitle(string pageScript)
        {
            // The greedy pattern spans from the first "<title>" to the last "</title>" on the same
            // line.
            Regex Reg_match = new Regex(@"<title>.*</title>");
            Match Reg_Str = Reg_match.Match(pageScript);
            if (Reg_Str.Success)
            {
                string PageTitle = Reg_Str.ToString();
                // Strips the 7-character opening tag and the 8-character closing tag.
                // "<title>Cats</title>" has length 19, giving Substring(7, 4) = "Cats".
                MasterData.PageTitle = PageTitle.Substring(7, PageTitle.Length - 15);
            }
            else
            {
                // Without a title element, the download URL is used as the page title.
                MasterData.PageTitle = MasterData.DownloadUrl;
            }

        }

        /// <summary>
        /// Mines page HTML for JPEG links in two passes and appends the results to
        /// MasterData.MyImage. The first pass collects anchor fragments that wrap an image and
        /// records image/target-page pairs through MatchWebLink. The second collects img tags and
        /// records direct images through MatchImageLink. Duplicates are left for ScanUniqueUrl.
        /// </summary>
        public void RegularExpressions1(string pageScript)
        {
            // Anchor-fragment patterns: an href followed by an img tag, by any src attribute, or
            // by a CSS background-image url.
            Regex Reg_match1 = new Regex(@" href=.*?>*.<img.*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_match2 = new Regex(@" href=.*.src=.*", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_match3 = new Regex(@" href=.*background-image: url.*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_match37 = new Regex(@" href=.*class=.*<img src=.*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // Href extractors: A and B take a site-relative path starting with "/" in single or
            // double quotes; C and D take an absolute http URL.
            Regex Reg_matchA = new Regex(@" href=?'?/.*?'", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_matchB = new Regex("" + " href=?\"?/.*?\"", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_matchC = new Regex(@" href=?'http.*?'", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex Reg_matchD = new Regex("" + " href=?\"http.*?\"", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // Img patterns ending at ".jpg" or ".JPG". The greedy ".*" before src lets a match
            // reach the last qualifying src on the same line.
            Regex Reg_match4 = new Regex(@"<img.*src=.*?[.]jpg");
            Regex Reg_match42 = new Regex(@"<img.*src=.*?[.]JPG");
            // Fragments containing an onmouse handler are excluded by the first pass and by the
            // lowercase ".jpg" check in the second.
            Regex Reg_match5 = new Regex(@"onmouse.*");
            Regex Reg_match6 = new Regex(@"<img src=""http://.*?[.]jpg");
            Regex Reg_match7 = new Regex(@"<IMG.*src=.*?[.]jpg");
            Regex Reg_match8 = new Regex(@"<img.*src=.*?""?>");
            Regex Reg_match9 = new Regex(@"<IMG.*src=.*?""?>");
            Regex Reg_matchHT = new Regex(@"http://");
            // Lazy match up to the first "/" after the scheme, so it captures the scheme and host
            // of the download URL.
            Regex Reg_matchH = new Regex(@"http://.*?/");
            Regex Reg_match10 = new Regex(@"<title>.*</title>");

            List<string> PageAttributeLines = new List<string>();


            string TempStr = "";
            // Same title extraction as RegexPageTitle.
            Match titleMatch = Reg_match10.Match(pageScript);


            if (titleMatch.Success)
            {
                string PageTitle = titleMatch.ToString();
                MasterData.PageTitle = PageTitle.Substring(7, PageTitle.Length - 15);
            }
            else
            {
                MasterData.PageTitle = MasterData.DownloadUrl;
            }

            foreach (Match match in Reg_match1.Matches(pageScript))
            {
                TempStr = match.ToString();
                // Only fragments containing "%" are decoded, through ReplaceEncodedChars.
                if (TempStr.Contains('%')) TempStr = ReplaceEncodedChars(TempStr);
                PageAttributeLines.Add(TempStr);

                // The cap counts the whole list, not just this pattern. At level 1 the loop stops
                // once the list holds more than 4000 fragments, at level 2 more than 300; level 0
                // has no cap.
                if (MasterData.URLLevel == 1)
                {
                    if (PageAttributeLines.Count > 4000)
                    {
                        break;
                    }
                }
                if (MasterData.URLLevel == 2)
                {
                    if (PageAttributeLines.Count > 300)
                    {
                        break;
                    }
                }
            }

            foreach (Match match in Reg_match2.Matches(pageScript))
            {
                TempStr = match.ToString();
                if (TempStr.Contains('%')) TempStr = ReplaceEncodedChars(TempStr);
                PageAttributeLines.Add(TempStr);
                if (MasterData.URLLevel == 1)
                {
                    if (PageAttributeLines.Count > 4000)
                    {
                        break;
                    }
                }
                if (MasterData.URLLevel == 2)
                {
                    if (PageAttributeLines.Count > 300)
                    {
                        break;
                    }
                }
            }

            // Background-image fragments use lower caps (500 and 100) and are not decoded. Because
            // the count is cumulative, a list already past the cap stops after adding one more.
            foreach (Match match in Reg_match3.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
                if (MasterData.URLLevel == 1)
                {
                    if (PageAttributeLines.Count > 500) 
                    {
                        break;
                    }
                }
                if (MasterData.URLLevel == 2)
                {
                    if (PageAttributeLines.Count > 100)
                    {
                        break;
                    }
                }
            }

            string rootUrl = "";
            Match mroot = Reg_matchH.Match(MasterData.DownloadUrl);
            if (mroot.Success)
            {
                rootUrl = mroot.ToString().Substring(0, (mroot.ToString().Length) - 1);
            }
            else
            {
                rootUrl = MasterData.DownloadUrl;
            }

            foreach (string mTemp in (PageAttributeLines))
            {
                Match tm5 = Reg_match5.Match(mTemp);
                Match tm6 = Reg_match4.Match(mTemp);
                Match rm;
                // Only fragments holding a .jpg img and no onmouse handler count. Each of the four
                // href patterns that matches adds its own entry, so one fragment can add up to
                // four.
                if (tm6.Success && !tm5.Success)
                {

                    rm = Reg_matchA.Match(mTemp);
                    if (rm.Success) MatchWebLink(tm6, rm, rootUrl);

                    rm = Reg_matchB.Match(mTemp);
                    if (rm.Success) MatchWebLink(tm6, rm, rootUrl);

                    rm = Reg_matchC.Match(mTemp);
                    if (rm.Success) MatchWebLink(tm6, rm, rootUrl);

                    rm = Reg_matchD.Match(mTemp);
                    if (rm.Success) MatchWebLink(tm6, rm, rootUrl);
                }
            }
            // The list is reused to gather tags for the second pass.
            PageAttributeLines.Clear();
 
            // The second pass gathers img tags with six patterns. The same tag can be collected
            // several times, and each hit below adds another MyImage entry.
            foreach (Match match in Reg_match4.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            foreach (Match match in Reg_match42.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            foreach (Match match in Reg_match6.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            foreach (Match match in Reg_match7.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            foreach (Match match in Reg_match8.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            foreach (Match match in Reg_match9.Matches(pageScript))
            {
                TempStr = match.ToString();
                PageAttributeLines.Add(TempStr);
            }

            // For each gathered tag, every image pattern that matches records one direct image.
            // Tags caught only by Reg_match8 or Reg_match9 are kept only if one of these four
            // patterns also matches them.
            foreach (string mTemp in (PageAttributeLines))
            {
                Match tm4 = Reg_match4.Match(mTemp);
                Match tm5 = Reg_match5.Match(mTemp);

                if (tm4.Success && !tm5.Success)
                {
                    MatchImageLink(tm4, rootUrl);
                }

                tm4 = Reg_match42.Match(mTemp);
                if (tm4.Success)
                {
                    MatchImageLink(tm4, rootUrl);
                }

                tm4 = Reg_match6.Match(mTemp);
                if (tm4.Success)
                {
                    MatchImageLink(tm4, rootUrl);
                }

                tm4 = Reg_match7.Match(mTemp);
                if (tm4.Success)
                {
                    MatchImageLink(tm4, rootUrl);
                }

            }

        }


        /// <summary>
        /// Decodes a fixed set of lowercase percent-escapes using case-sensitive replacements.
        /// Uppercase forms such as "%3B" are left unchanged.
        /// </summary>
        public string ReplaceEncodedChars(string str)
        {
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
            // "%25" is decoded after the escapes it could form, so "%253b" becomes "%3b" and stays
            // that way rather than turning into ";".
            str = str.Replace("%25", "%");
            str = str.Replace("%3c", "<");
            str = str.Replace("%3e", ">");
            str = str.Replace("%7e", "~"); ;
            return str;
        }

        /// <summary>
        /// Rebuilds MasterData.MyImageUnique from MyImage in three steps. First come all linked
        /// entries (image URL differing from page URL) in page order, then each direct image not
        /// already present, then a pass that drops one of each adjacent pair sharing an ImageURL.
        /// ImageIndex is renumbered to the final positions.
        /// </summary>
        public void ScanUniqueUrl()
        {

            bool NewUrl = false;
            int Indexer = 0;
            MasterData.MyImageUnique.Clear();
            List<WebPictureViewer.ImageAttributes> TempImageList = new List<WebPictureViewer.ImageAttributes>();

            // scan non duplicate list for images in one position
            for (int i = 0; i < MasterData.MyImage.Count; i++)
            {
                // Linked entries are copied as they are, duplicates included; the collapse pass
                // below handles adjacent repeats.
                if (MasterData.MyImage[i].ImageURL != MasterData.MyImage[i].ImageMasterPageURL)
                {
                    MasterData.MyImageUnique.Add(new WebPictureViewer.ImageAttributes());
                    Indexer = MasterData.MyImageUnique.Count - 1;
                    MasterData.MyImageUnique[Indexer].ImageMasterPageURL = MasterData.MyImage[i].ImageMasterPageURL;
                    MasterData.MyImageUnique[Indexer].ImageName = MasterData.MyImage[i].ImageName;
                    MasterData.MyImageUnique[Indexer].ImageURL = MasterData.MyImage[i].ImageURL;
                    MasterData.MyImageUnique[Indexer].ImageIndex = Indexer;
                }
            }
            // scan new list for images in second position
            for (int i = 0; i < MasterData.MyImage.Count; i++)
            {
                // A direct image is appended only if no entry added so far, linked or direct, has
                // the same ImageURL.
                if (MasterData.MyImage[i].ImageURL == MasterData.MyImage[i].ImageMasterPageURL)
                {
                    NewUrl = false;
                    for (int j = 0; j < MasterData.MyImageUnique.Count; j++)
                    {
                        if (MasterData.MyImageUnique[j].ImageURL == MasterData.MyImage[i].ImageURL)
                        {
                            NewUrl = true;
                            break;
                        }
                    }
                    if (NewUrl == false)
                    {
                        MasterData.MyImageUnique.Add(new WebPictureViewer.ImageAttributes());
                        Indexer = MasterData.MyImageUnique.Count - 1;
                        MasterData.MyImageUnique[Indexer].ImageMasterPageURL = MasterData.MyImage[i].ImageMasterPageURL;
                        MasterData.MyImageUnique[Indexer].ImageName = MasterData.MyImage[i].ImageName;
                        MasterData.MyImageUnique[Indexer].ImageURL = MasterData.MyImage[i].ImageURL;
                        MasterData.MyImageUnique[Indexer].ImageIndex = Indexer;
                    }
                }
            }
            int loopLimit = 0;
            foreach (WebPictureViewer.ImageAttributes mTemp1 in MasterData.MyImageUnique)
            {
                loopLimit += 1;
            }


            int j1 = MasterData.MyImageUnique.Count - 1;
            int i1 = 0;
            bool changed = false;
            // Walks adjacent pairs. Equal neighbours keep the first and skip both; otherwise one
            // entry is kept and the walk steps by one. For A, A, B, C it keeps A, then B, and C is
            // appended below. Only adjacent repeats are removed, so A, B, A keeps all three.
            while (i1 < j1)
            {
                if (MasterData.MyImageUnique[i1].ImageURL == MasterData.MyImageUnique[i1 + 1].ImageURL)
                {
                    TempImageList.Add(new WebPictureViewer.ImageAttributes());
                    Indexer = TempImageList.Count - 1;
                    TempImageList[Indexer].ImageMasterPageURL = MasterData.MyImageUnique[i1].ImageMasterPageURL;
                    TempImageList[Indexer].ImageName = MasterData.MyImageUnique[i1].ImageName;
                    TempImageList[Indexer].ImageURL = MasterData.MyImageUnique[i1].ImageURL;
                    TempImageList[Indexer].ImageIndex = Indexer;
                    i1 += 2;
                }
                else
                {
                    TempImageList.Add(new WebPictureViewer.ImageAttributes());
                    Indexer = TempImageList.Count - 1;
                    TempImageList[Indexer].ImageMasterPageURL = MasterData.MyImageUnique[i1].ImageMasterPageURL;
                    TempImageList[Indexer].ImageName = MasterData.MyImageUnique[i1].ImageName;
                    TempImageList[Indexer].ImageURL = MasterData.MyImageUnique[i1].ImageURL;
                    TempImageList[Indexer].ImageIndex = Indexer;
                    i1 += 1;
                }
                changed = true;
            }

            // The loop never reaches the last index on its own, so the final entry is appended
            // when its URL differs from the last one kept. For A, B, B the final B is already kept
            // and is not repeated.
            int LastImage = 0;
            if (MasterData.MyImageUnique.Count > 1)
            {
                Indexer = TempImageList.Count - 1;
                LastImage = MasterData.MyImageUnique.Count - 1;
                if (MasterData.MyImageUnique[LastImage].ImageURL != TempImageList[Indexer].ImageURL)
                {
                    TempImageList.Add(new WebPictureViewer.ImageAttributes());
                    Indexer = TempImageList.Count - 1;
                    TempImageList[Indexer].ImageMasterPageURL = MasterData.MyImageUnique[j1].ImageMasterPageURL;
                    TempImageList[Indexer].ImageName = MasterData.MyImageUnique[j1].ImageName;
                    TempImageList[Indexer].ImageURL = MasterData.MyImageUnique[j1].ImageURL;
                    TempImageList[Indexer].ImageIndex = Indexer;
                }
            }

            // Lists of 0 or 1 entries never enter the loop, so they stay as built.
            if (changed)
            {
                MasterData.MyImageUnique.Clear();
                MasterData.MyImageUnique = TempImageList;
            }
        }

        /// <summary>
        /// Adds one MyImage entry from an img match and an href match. The image URL is the text
        /// after the src attribute's opening quote, and the page URL is the text inside the href
        /// quotes. Relative values are joined to rootUrl with exactly one "/" between them.
        /// </summary>
        public void MatchWebLink(Match mt, Match ml, string rootUrl)
        {
            string tStr1 = "";
            string tStr2 = "";
            string str2 = "";
            Regex Reg_matchp = new Regex(@"http://");
            Match rm;
            int Indexer;

            MasterData.MyImage.Add(new WebPictureViewer.ImageAttributes());
            Indexer = MasterData.MyImage.Count - 1;
            MasterData.MyImage[Indexer].ImageName = "Beautiful";
            int parse = mt.ToString().IndexOf("src=");
            // IndexOf("src=") + 5 skips the four letters and the opening quote, so src="/img/a.jpg
            // yields "/img/a.jpg". The match already ends at ".jpg", so no closing quote remains.
            parse = parse + 5;
            tStr1 = mt.ToString().Substring(parse, ((mt.ToString().Length) - parse));

            rm = Reg_matchp.Match(tStr1);
            if (!rm.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && tStr1.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl.Substring(0, rootUrl.Length - 1) + tStr1;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && tStr1.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl + tStr1;
                }
                else
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl + "/" + tStr1;
                }
            }
            else if (str2 != null)
            {
                MasterData.MyImage[Indexer].ImageURL = tStr1;
            }

            // Skips ' href="' (7 characters including the leading space and the quote) and drops
            // the closing quote. ' href="/page"' has length 13, giving Substring(7, 5) = "/page".
            tStr2 = ml.ToString().Substring(7, ((ml.ToString().Length)-8));
            rm = Reg_matchp.Match(tStr2);
            if (!rm.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && tStr2.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageMasterPageURL = rootUrl.Substring(0, rootUrl.Length - 1) + tStr2;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && tStr2.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageMasterPageURL = rootUrl + tStr2;
                }
                else
                {
                    MasterData.MyImage[Indexer].ImageMasterPageURL = rootUrl + "/" + tStr2;
                }
            }
            else if (tStr2 != null)
            {
                MasterData.MyImage[Indexer].ImageMasterPageURL = tStr2;
            }

        }

        /// <summary>
        /// Records a direct image: ImageURL and ImageMasterPageURL get the same resolved URL. That
        /// equality is what ScanUniqueUrl and the tap handlers use to treat the entry as a picture
        /// rather than a page link.
        /// </summary>
        public void MatchImageLink(Match mt, string rootUrl)
        {
            string tStr1 = "";
            Regex Reg_matchp = new Regex(@"http://");
            Match rm;
            int Indexer;

            MasterData.MyImage.Add(new WebPictureViewer.ImageAttributes());
            Indexer = MasterData.MyImage.Count - 1;
            MasterData.MyImage[Indexer].ImageName = "beautiful";
            MasterData.MyImage[Indexer].ImageIndex = Indexer;

            // Same src offset and relative-URL joining as MatchWebLink.
            int parse = mt.ToString().IndexOf("src=");
            parse = parse + 5;
            tStr1 = mt.ToString().Substring(parse, ((mt.ToString().Length) - parse));

            rm = Reg_matchp.Match(tStr1);
            if (!rm.Success)
            {
                if (rootUrl.Substring(rootUrl.Length - 1, 1) == "/" && tStr1.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl.Substring(0, rootUrl.Length - 1) + tStr1;
                    MasterData.MyImage[Indexer].ImageMasterPageURL = MasterData.MyImage[Indexer].ImageURL;
                }
                else if (rootUrl.Substring(rootUrl.Length - 1, 1) != "/" && tStr1.Substring(0, 1) == "/")
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl + tStr1;
                    MasterData.MyImage[Indexer].ImageMasterPageURL = MasterData.MyImage[Indexer].ImageURL;
                }
                else
                {
                    MasterData.MyImage[Indexer].ImageURL = rootUrl + "/" + tStr1;
                    MasterData.MyImage[Indexer].ImageMasterPageURL = MasterData.MyImage[Indexer].ImageURL;
                }
            }
            else
            {
                MasterData.MyImage[Indexer].ImageURL = tStr1;
                MasterData.MyImage[Indexer].ImageMasterPageURL = MasterData.MyImage[Indexer].ImageURL;
            }

        }


        /// <summary>
        /// Saves the deduplicated list as the paging source for its level: MyImageL1 at level 0,
        /// MyImageL2 at level 1. C1/C2 LoadNext and LoadPrev copy it back into MyImageUnique. Level
        /// 2 saves nothing, so canvas loads leave both paging lists alone. The lists share the same
        /// ImageAttributes objects.
        /// </summary>
        public void CopyLinks()
        {
            if (MasterData.URLLevel == 0)
            {
                MasterData.MyImageL1.Clear();
                foreach (ImageAttributes mI1 in MasterData.MyImageUnique)
                {
                    MasterData.MyImageL1.Add(mI1);
                }
            }
            if (MasterData.URLLevel == 1)
            {
                MasterData.MyImageL2.Clear();
                foreach (ImageAttributes mI2 in MasterData.MyImageUnique)
                {
                    MasterData.MyImageL2.Add(mI2);
                }
            }
        }

        public void XMLParse(string pageScript)
        {

            string xml = @"<?xml version='1.0'?>
        <!-- This is a sample XML document -->
        <Items>
          <Item>test with a child element <more/> stuff</Item>
        </Items>";

            StringBuilder output = new StringBuilder();

            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(output, ws))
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
                }
            }
        }


        /*********************************   APPLICATION BAR EVENTS  ***********************************/


        void AddFav_Click(object sender, EventArgs e)
        {
            // Fetches the current DownloadUrl's text without extracting images, then opens the
            // add-favourite page. The fetch and the navigation proceed independently.
            MasterData.ExtractImages = false;
            if (backgroundWorkerDownloadString.IsBusy == false)
            {
                backgroundWorkerDownloadString.RunWorkerAsync();
            }
            string uri = string.Format("/Pages/AddFavoritePage.xaml", new object[0]);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        void Fav_Click(object sender, EventArgs e)
        {
            string uri = string.Format("/Pages/FavoritesPage.xaml", new object[0]);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        void PrevImg_Click(object sender, EventArgs e)
        {
            // Steps back through the list the last tapped thumbnail came from, wrapping from 0 to
            // the last index (with 5 items, 0 becomes 4), and shows that item on the canvas at
            // level 2.
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            // The pivot is unlocked for the load; the canvas handler re-locks it when the lock
            // option is on.
            if (PivotLocked == true)
            {
                MainPivot.IsLocked = false;
            }

            switch (MasterData.ClickedImagedList)
            {
                case 1:
                    // The stored index must lie inside the list; otherwise nothing happens.
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL0.Count - 1))
                    {
                        MasterData.DisplayImageIndex -= 1;
                        if (MasterData.DisplayImageIndex < 0) MasterData.DisplayImageIndex = MasterData.DisplayImageL0.Count - 1;
                        if (MasterData.DisplayImageIndex >= 0)
                        {
                            try
                            {
                                // Same three-way choice as the tap handlers. A page URL ending in
                                // "jpg" is the picture, a different page URL is fetched and mined
                                // (at level 2 only its first link is shown), and equal URLs mean a
                                // direct image.
                                if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                    
                                        MasterData.DownloadUrl = MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;
                                        MasterData.ExtractImages = true;
                                        if (backgroundWorkerDownloadString.IsBusy == false)
                                        {
                                            backgroundWorkerDownloadString.RunWorkerAsync();
                                        }
                                }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
                // Same stepping and choice over DisplayImageL1, for images reached from the second
                // pivot.
                case 2:
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL1.Count - 1))
                    {
                        MasterData.DisplayImageIndex -= 1;
                        if (MasterData.DisplayImageIndex < 0) MasterData.DisplayImageIndex = MasterData.DisplayImageL1.Count - 1;
                        if (MasterData.DisplayImageIndex >= 0)
                        {
                            try
                            {
                                if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                        MasterData.DownloadUrl = MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;

                                        MasterData.ExtractImages = true;
                                        if (backgroundWorkerDownloadString.IsBusy == false)
                                        {
                                            backgroundWorkerDownloadString.RunWorkerAsync();
                                        }
                                    }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Mirror of PrevImg_Click that steps forward, wrapping from the last index to 0 (with 5
        /// items, 4 becomes 0).
        /// </summary>
        void NextImg_Click(object sender, EventArgs e)
        {
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            if (PivotLocked == true)
            {
                MainPivot.IsLocked = false;
            }

            switch (MasterData.ClickedImagedList)
            {
                case 1:
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL0.Count - 1))
                    {
                        MasterData.DisplayImageIndex += 1;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL0.Count - 1) MasterData.DisplayImageIndex = 0;
                        if (MasterData.DisplayImageIndex <= (MasterData.DisplayImageL0.Count - 1))
                        {
                            try
                            {
                                if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                        MasterData.DownloadUrl = MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;

                                        MasterData.ExtractImages = true;
                                        if (backgroundWorkerDownloadString.IsBusy == false)
                                        {
                                            backgroundWorkerDownloadString.RunWorkerAsync();
                                        }
                                    }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
                case 2:
                    // Same forward stepping over DisplayImageL1.
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL1.Count - 1))
                    {
                        MasterData.DisplayImageIndex += 1;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL1.Count - 1) MasterData.DisplayImageIndex = 0;
                        if (MasterData.DisplayImageIndex <= (MasterData.DisplayImageL1.Count - 1))
                        {
                            try
                            {
                                if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                        MasterData.DownloadUrl = MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;

                                        MasterData.ExtractImages = true;
                                        if (backgroundWorkerDownloadString.IsBusy == false)
                                        {
                                            backgroundWorkerDownloadString.RunWorkerAsync();
                                        }
                                    }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Refused during a slide show or while a download is pending (DownloadComplete false).
        /// Nothing happens when no canvas image exists yet.
        /// </summary>
        void SaveImg_Click(object sender, EventArgs e)
        {
            if (SlideShowActive || !MasterData.DownloadComplete)
            {
                MessageBox.Show("You cannot save an image when donwload is in progress or slideshow is active. Please try after the download is complete or pause the slideshow.");
                return;
            }
            if (CanvasImageSource == null)
            {
                return;
            }

            ShowBusyAnimation("Saving...");
            string FileName;
            // The canvas bitmap is re-encoded as JPEG at quality 85 and its own pixel size into a
            // fixed isolated-storage file, which is deleted first if present. The file is then
            // reopened for reading and handed to the media library.
            FileName = "TileImg.jpg";

            MediaLibrary mediaLibrary = new MediaLibrary();

            IsolatedStorageFile AppIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            if (AppIsolatedStorage.FileExists(FileName))
            {
                AppIsolatedStorage.DeleteFile(FileName);
            }

            var ImageData = AppIsolatedStorage.CreateFile(FileName);

            // The cast requires the canvas source to be a BitmapImage, which is what both download
            // handlers assign.
            BitmapImage bi = (BitmapImage)CanvasImageSource;

            WriteableBitmap wbmp = new WriteableBitmap(bi);

            wbmp.SaveJpeg(ImageData, wbmp.PixelWidth, wbmp.PixelHeight, 0, 85);
            ImageData.Close();

            ImageData = AppIsolatedStorage.OpenFile(FileName, FileMode.Open, FileAccess.Read);

            // The picture's name is the last third of MasterData.ImageUrl with each "/" replaced
            // by "_"; a 30-character URL gives its last 10 characters.
            string GUID_FileName = MasterData.ImageUrl.Substring((MasterData.ImageUrl.Length) - (MasterData.ImageUrl.Length / 3), (MasterData.ImageUrl.Length / 3));
            if (GUID_FileName.Contains("/"))
            {
                GUID_FileName = GUID_FileName.Replace("/", "_");
            }
            mediaLibrary.SavePicture(GUID_FileName, ImageData);

            MessageBox.Show("Image saved to saved pictures album");
            ImageData.Close();

            HideBusyAnimation("SaveImg_Click");
        }

        /// <summary>
        /// Loads the next batch of level-0 thumbnails from the saved MyImageL1 list.
        /// </summary>
        private void C1LoadNext(object sender, EventArgs e)
        {
            // In trial mode, paging is replaced by a purchase prompt. WaitOne blocks until the
            // user answers, and button index 1 ("OK") opens the store page. The method returns
            // either way.
            if (MasterData.IsTrialMode)
            {
                int? result = null;
                var state = Guide.BeginShowMessageBox(
                    "Purchase App?",
                    "In trial Mode, only a few images will be loaded. Would you like to purchase the App?",
                    new[] { "Cancel", "OK" },
                    0,
                    MessageBoxIcon.None,
                    null,
                    null);

                state.AsyncWaitHandle.WaitOne();

                result = Guide.EndShowMessageBox(state);

                if (result == 1 && result != null)
                {
                    try
                    {
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.Show();
                    }
                    catch
                    {

                    }
                }
                return;
            }

            MasterData.URLLevel = 0;
            // The flag is consumed by the image worker, which moves the L1 window forward before
            // downloading.
            L1LoadNext = true;

            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes mI1 in MasterData.MyImageL1)
            {
                MasterData.MyImageUnique.Add(mI1);
            }
            // Stops when the window's upper pointer has reached the last index. With 21 saved
            // links the first batch ends at 20, which equals Count - 1, so nothing more loads.
            if (MasterData.L1ImageUpperPointer >= MasterData.MyImageUnique.Count - 1)
            {
                MessageBox.Show("No more images to load");
                return;
            }

            // Old thumbnails are cleared so the new batch replaces the list rather than extending
            // it.
            MasterData.DisplayImageL0.Clear();

            PullImagesFromWeb();
        }

        /// <summary>
        /// Loads the previous batch of level-0 thumbnails; the worker moves the window back by
        /// imageLoadCount.
        /// </summary>
        private void C1LoadPrev(object sender, EventArgs e)
        {
            MasterData.URLLevel = 0;
            L1LoadPrev = true;

            // The lower pointer goes negative only after the worker has stepped back past 0. From
            // a window of 20 to 40, one "prev" loads from 0, and a second sets lower to -20 while
            // still starting at 0; only the attempt after that is refused.
            if (MasterData.L1ImageLowerPointer < 0)
            {
                MessageBox.Show("No more images to load");
                return;
            }

            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes mI1 in MasterData.MyImageL1)
            {
                MasterData.MyImageUnique.Add(mI1);
            }

            MasterData.DisplayImageL0.Clear();

            PullImagesFromWeb();
        }
        /// <summary>
        /// Level-1 counterpart of C1LoadNext. It pages the second pivot through MyImageL2 and the
        /// L2 pointers, with the same trial prompt and end check.
        /// </summary>
        private void C2LoadNext(object sender, EventArgs e)
        {
            if (MasterData.IsTrialMode)
            {
                int? result = null;
                var state = Guide.BeginShowMessageBox(
                    "Purchase App?",
                    "In trial Mode, only a few images will be loaded. Would you like to purchase the App?",
                    new[] { "Cancel", "OK" },
                    0,
                    MessageBoxIcon.None,
                    null,
                    null);

                state.AsyncWaitHandle.WaitOne();

                result = Guide.EndShowMessageBox(state);

                if (result == 1 && result != null)
                {
                    try
                    {
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.Show();
                    }
                    catch
                    {

                    }
                }
                return;
            }

            MasterData.URLLevel = 1;
            L2LoadNext = true;

            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes mI2 in MasterData.MyImageL2)
            {
                MasterData.MyImageUnique.Add(mI2);
            }
            if (MasterData.L2ImageUpperPointer >= MasterData.MyImageUnique.Count - 1)
            {
                MessageBox.Show("No more images to load");
                return;
            }

            MasterData.DisplayImageL1.Clear();

            PullImagesFromWeb();
        }

        /// <summary>
        /// Level-1 counterpart of C1LoadPrev, using MyImageL2 and the L2 lower pointer.
        /// </summary>
        private void C2LoadPrev(object sender, EventArgs e)
        {
            MasterData.URLLevel = 1;
            L2LoadPrev = true;

            if (MasterData.L2ImageLowerPointer < 0)
            {
                MessageBox.Show("No more images to load");
                return;
            }

            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes mI1 in MasterData.MyImageL2)
            {
                MasterData.MyImageUnique.Add(mI1);
            }

            MasterData.DisplayImageL1.Clear();

            PullImagesFromWeb();
        }

        /// <summary>
        /// Picked up by the image worker between requests. A read that has already started is
        /// cancelled through WC1, and no further entries are requested.
        /// </summary>
        private void C1Cancel_Click(object sender, EventArgs e)
        {
            CancelDownload = true;
        }
        private void C2Cancel_Click(object sender, EventArgs e)
        {
            CancelDownload = true;
        }

        /// <summary>
        /// Opens the phone's mail composer with the current image URL as both subject and body;
        /// nothing is sent until the user sends it.
        /// </summary>
        private void EmailImg_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = MasterData.ImageUrl;
            emailComposeTask.Body = MasterData.ImageUrl;

            emailComposeTask.Show();
        }

        /// <summary>
        /// Toggles the pivot lock and relabels the first app-bar menu item, which must be the lock
        /// entry for the label to be right.
        /// </summary>
        void LockPivot_Click(object sender, EventArgs e)
        {
            try
            {
                ApplicationBarMenuItem AbTempMenR = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[0];
                if (PivotLocked == true)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    AbTempMenR.Text = "lock screen";
                }
                else
                {
                    MainPivot.IsLocked = true;
                    PivotLocked = true;
                    AbTempMenR.Text = "unlock screen";
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Halts auto-scroll in whatever phase it is in; the scroll offset stays where it stopped.
        /// </summary>
        void StopScrolling_Click(object sender, EventArgs e)
        {
            ScrollHtimer.Stop();
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
        }

        /// <summary>
        /// Toggles the slide show and relabels the second menu item. Starting it advances one image
        /// at once, and SlideShowImg starts the timer.
        /// </summary>
        void SlideShow_Click(object sender, EventArgs e)
        {
 
            try
            {
                ApplicationBarMenuItem AbTempMenR = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[1];
                if (SlideShowActive == true)
                {
                    timer.Stop();
                    SlideShowActive = false;
                    AbTempMenR.Text = "start slide show";
                }
                else
                {
                    SlideShowActive = true;
                    SlideShowImg();
                    AbTempMenR.Text = "stop slide show";
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies fit mode and keeps it for later images, resetting zoom, pan and scroll offsets.
        /// </summary>
        void FitToScreen_Click(object sender, EventArgs e)
        {
            ImageFitToScreen = true;
            ImgZoom.Height = 660;
            ImgZoom.Width = 480;
            ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
            ImgZoom.Source = CanvasImageSource;
            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();
        }

        /// <summary>
        /// Returns to pixel size using the dimensions stored when the current image loaded, and
        /// resets zoom, pan and scroll.
        /// </summary>
        void ActualSize_Click(object sender, EventArgs e)
        {
            ImageFitToScreen = false;
            ImgZoom.Stretch = System.Windows.Media.Stretch.Uniform;
            ImgZoom.Height = CurrentImageHeight;
            ImgZoom.Width = CurrentImageWidth;
            ImgZoom.Source = CanvasImageSource;


            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();

        }

        /// <summary>
        /// Opens MasterData.CurrentUrl, the last URL passed to DownloadImage or
        /// DownloadSingleImage, in the phone browser. A malformed URI ends in the empty catch.
        /// </summary>
        void LaunchIE_Click(object sender, EventArgs e)
        {
            if (MasterData.CurrentUrl == string.Empty) return;
            try
            {
                WebBrowserTask mywebtask = new WebBrowserTask();
                mywebtask.Uri = new Uri(MasterData.CurrentUrl);
                mywebtask.Show();
            }
            catch { }
        }

        /// <summary>
        /// Shows the same last-requested URL in a message box.
        /// </summary>
        void ShowUrl_Click(object sender, EventArgs e)
        {
            if (MasterData.CurrentUrl == string.Empty) return;
            try
            {
                MessageBox.Show(MasterData.CurrentUrl);
            }
            catch { }
        }

        void Settings_Click(object sender, EventArgs e)
        {
            string uri = string.Format("/Pages/UserSettings.xaml", new object[0]);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        void timer_Tick(object sender, EventArgs e)
        {
            SlideShowImg();
        }

        /// <summary>
        /// Advances exactly like NextImg_Click, wrapping at the end of the source list, but leaves
        /// the pivot lock untouched and starts the timer at the end.
        /// </summary>
        private void SlideShowImg()
        {
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();


            switch (MasterData.ClickedImagedList)
            {
                case 1:
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL0.Count - 1))
                    {
                        MasterData.DisplayImageIndex += 1;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL0.Count - 1) MasterData.DisplayImageIndex = 0;
                        if (MasterData.DisplayImageIndex <= (MasterData.DisplayImageL0.Count - 1))
                        {
                            try
                            {
                                if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                    MasterData.DownloadUrl = MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;

                                    MasterData.ExtractImages = true;
                                    MasterData.ExtractImages = true;
                                    if (backgroundWorkerDownloadString.IsBusy == false)
                                    {
                                        backgroundWorkerDownloadString.RunWorkerAsync();
                                    }
                                }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
                case 2:
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= (MasterData.DisplayImageL1.Count - 1))
                    {
                        MasterData.DisplayImageIndex += 1;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL1.Count - 1) MasterData.DisplayImageIndex = 0;
                        if (MasterData.DisplayImageIndex <= (MasterData.DisplayImageL1.Count - 1))
                        {
                            try
                            {
                                if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                        MasterData.DownloadUrl = MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;


                                        MasterData.ExtractImages = true;
                                        if (backgroundWorkerDownloadString.IsBusy == false)
                                        {
                                            backgroundWorkerDownloadString.RunWorkerAsync();
                                        }
                                    }
                                else
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL1[MasterData.DisplayImageIndex].DisplayCtsImageURL);
                                }

                            }
                            catch
                            {
                                MessageBox.Show("unknown error ");
                            }
                        }
                    }
                    break;
            }

            // Started again after every step, whichever branch ran, including steps where the
            // index was out of range and nothing loaded.
            timer.Start();
        }

        /// <summary>
        /// Starts the pan sequence over the full ImgZoom size from offset 0: right, then down, then
        /// back left, then back up, 2 pixels every 10 ms.
        /// </summary>
        private void AutoScroll()
        {
            HideBusyAnimation("DownLoadSingleFileData");
            scHeight = ImgZoom.Height;
            scWidth = ImgZoom.Width;
            scCurrHeight = 0;
            scCurrWidth = 0;
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(10);
            ScrollHtimer.Start();
        }

        /// <summary>
        /// Pans right until the offset passes the image width minus 460. A 1000-pixel-wide image
        /// stops at 542 after 271 ticks, while one 460 or narrower hands over to the vertical phase
        /// on the first tick.
        /// </summary>
        void ScrollHtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth += 2;

            if (scCurrWidth > scWidth - 460)
            {
                ScrollHtimer.Stop();
                ScrollVtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollVtimer.Start();
                return;
            }
            ImgScroll.ScrollToHorizontalOffset(scCurrWidth);
        }

        /// <summary>
        /// Pans down until the offset passes the height minus 700. A fitted image, 660 high, goes
        /// straight on to the leftward phase.
        /// </summary>
        void ScrollVtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight += 2;

            if (scCurrHeight > scHeight - 700)
            {
                ScrollVtimer.Stop();
                ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollHLtimer.Start();
                return;
            }
            ImgScroll.ScrollToVerticalOffset(scCurrHeight);
        }

        /// <summary>
        /// Pans back left until the offset drops below 1, then starts the upward phase.
        /// </summary>
        void ScrollHLtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth -= 2;

            if (scCurrWidth < 1)
            {
                ScrollHLtimer.Stop();
                ScrollVUtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollVUtimer.Start();
                return;
            }
            ImgScroll.ScrollToHorizontalOffset(scCurrWidth);
        }

        /// <summary>
        /// Final phase. No timer follows it, so the sequence runs once per fade-in.
        /// </summary>
        void ScrollVUtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight -= 2;

            if (scCurrHeight < 1)
            {
                ScrollVUtimer.Stop();
                return;
            }
            ImgScroll.ScrollToVerticalOffset(scCurrHeight);
        }

        /// <summary>
        /// Stops any pan still running from the previous image, then animates ImgZoom.Opacity from
        /// the first argument to the second over one second. Each call builds a new storyboard, and
        /// its completion goes to sb_Completed.
        /// </summary>
        void CreateFadeInOutAnimation(double from, double to)
        {
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
            ScrollHtimer.Stop();
            Storyboard sb = new Storyboard();
            sb.Completed += new EventHandler(sb_Completed);
            DoubleAnimation showAnimation = new DoubleAnimation();
            showAnimation.From = from;
            showAnimation.To = to;
            showAnimation.Duration = TimeSpan.FromSeconds(1.0);
            Storyboard.SetTarget(showAnimation, ImgZoom);
            Storyboard.SetTargetProperty(showAnimation, new PropertyPath("Opacity"));
            sb.Children.Add(showAnimation);

            sb.Begin();
        }

        /// <summary>
        /// Auto-scroll starts only after the fade finishes, and only when the setting reads "True".
        /// </summary>
        void sb_Completed(object sender, EventArgs e)
        {
            if (autoScroll == "True")
            {
                AutoScroll();
            }
        }




        /// <summary>
        /// Records both touch points relative to ImgZoom. The scale baseline restarts at 1 because
        /// DistanceRatio is measured from the start of the gesture.
        /// </summary>
        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            _oldFinger1 = e.GetPosition(ImgZoom, 0);
            _oldFinger2 = e.GetPosition(ImgZoom, 1);
            _oldScaleFactor = 1;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {

            // DistanceRatio is cumulative, so dividing by the last accepted ratio gives the step.
            // Ratios of 1.2 then 1.5 give steps of 1.2 and 1.25, whose product is 1.5.
            double scaleFactor = e.DistanceRatio / _oldScaleFactor;

            // A step that would take the total scale outside 1 to 5 is dropped without updating
            // the baselines, so the next step is measured from the last accepted ratio.
            if (!IsScaleValid(scaleFactor))
                return;

            Point currentFinger1 = e.GetPosition(ImgZoom, 0);
            Point currentFinger2 = e.GetPosition(ImgZoom, 1);

            // Translation that keeps the pinched content under the fingers while the image scales.
            Point translationDelta = GetTranslationDelta(
                currentFinger1,
                currentFinger2,
                _oldFinger1,
                _oldFinger2,
                ImagePosition,
                scaleFactor);

            _oldFinger1 = currentFinger1;
            _oldFinger2 = currentFinger2;
            _oldScaleFactor = e.DistanceRatio;

            // Scale is applied before position so UpdateImagePosition clamps against the new
            // TotalImageScale.
            UpdateImageScale(scaleFactor);
            UpdateImagePosition(translationDelta);
        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
        }

        /// <summary>
        /// Moves by the drag amount only when IsDragValid accepts the result. An out-of-range drag
        /// is dropped rather than clamped.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            Point translateDelta = new Point(e.HorizontalChange, e.VerticalChange);

            if (IsDragValid(1, translateDelta))
            {
                UpdateImagePosition(translateDelta);
            }
        }


        /// <summary>
        /// Resets zoom and pan, then advances exactly as NextImg_Click does.
        /// </summary>
        private void OnDoubleTap(object sender, GestureEventArgs e)
        {
            ResetImagePosition();
            NextImg_Click(sender, e);
        }



        /// <summary>
        /// For each finger, projects where the image origin must go so the point under the old
        /// finger lands under the current one after scaling. It averages the two projections and
        /// returns the move from the current origin. In one dimension, origin 0, a finger staying
        /// at 100 and a scale step of 2 give 100 + (0 - 100) x 2 = -100, so the image shifts 100 to
        /// the left.
        /// </summary>
        private Point GetTranslationDelta(
            Point currentFinger1,
            Point currentFinger2,
            Point oldFinger1,
            Point oldFinger2,
            Point currentPosition,
            double scaleFactor)
        {
            Point newPos1 = new Point(
            currentFinger1.X + (currentPosition.X - oldFinger1.X) * scaleFactor,
            currentFinger1.Y + (currentPosition.Y - oldFinger1.Y) * scaleFactor);

            Point newPos2 = new Point(
            currentFinger2.X + (currentPosition.X - oldFinger2.X) * scaleFactor,
            currentFinger2.Y + (currentPosition.Y - oldFinger2.Y) * scaleFactor);

            Point newPos = new Point(
            (newPos1.X + newPos2.X) / 2,
            (newPos1.Y + newPos2.Y) / 2);

            Point delta = new Point(newPos.X - currentPosition.X,
            newPos.Y - currentPosition.Y);
            return delta;
        }

        /// <summary>
        /// Multiplies the step into the running total; IsScaleValid has already checked the
        /// product.
        /// </summary>
        private void UpdateImageScale(double scaleFactor)
        {
            TotalImageScale *= scaleFactor;
            ApplyScale();
        }

        private void ApplyScale()
        {
            // The cast requires ImgZoom.RenderTransform to be a CompositeTransform; anything else
            // throws InvalidCastException.
            var transform = (CompositeTransform)ImgZoom.RenderTransform;
            transform.ScaleX = TotalImageScale;
            transform.ScaleY = TotalImageScale;
        }

        /// <summary>
        /// Clamps the new origin so the scaled image always covers the view: X and Y stay at most
        /// 0, and the right and bottom edges never come inside ActualWidth and ActualHeight. At
        /// width 480 and scale 2, X ranges from -480 to 0; at scale 1 it is pinned to 0.
        /// </summary>
        private void UpdateImagePosition(Point delta)
        {
            Point newPosition = new Point(
            ImagePosition.X + delta.X,
            ImagePosition.Y + delta.Y);

            if (newPosition.X > 0)
            {
                newPosition.X = 0;
            }

            if (newPosition.Y > 0)
            {
                newPosition.Y = 0;
            }

            if ((ImgZoom.ActualWidth * TotalImageScale + newPosition.X) < ImgZoom.ActualWidth)
            {
                newPosition.X = ImgZoom.ActualWidth -
                    (ImgZoom.ActualWidth * TotalImageScale);
            }

            if ((ImgZoom.ActualHeight * TotalImageScale + newPosition.Y) < ImgZoom.ActualHeight)
            {
                newPosition.Y = ImgZoom.ActualHeight -
                    (ImgZoom.ActualHeight * TotalImageScale);
            }

            ImagePosition = newPosition;
            ApplyPosition();
        }

        /// <summary>
        /// Writes the translation into the same CompositeTransform that holds the scale.
        /// </summary>
        private void ApplyPosition()
        {
            var transform = (CompositeTransform)ImgZoom.RenderTransform;
            transform.TranslateX = ImagePosition.X;
            transform.TranslateY = ImagePosition.Y;
        }

        /// <summary>
        /// Returns to scale 1 at the origin. It is called for each new canvas image, by the layout
        /// commands and on double tap.
        /// </summary>
        private void ResetImagePosition()
        {
            TotalImageScale = 1.0;
            ImagePosition = new Point(0, 0);
            ApplyScale();
            ApplyPosition();
        }

        /// <summary>
        /// Uses the same bounds as UpdateImagePosition, tested after applying translateDelta and an
        /// extra scale factor (always 1 from OnDragDelta). Any breach rejects the whole move.
        /// </summary>
        private bool IsDragValid(double scaleDelta, Point translateDelta)
        {

            if ((ImagePosition.X + translateDelta.X) > 0)
                return false;

            if ((ImagePosition.Y + translateDelta.Y) > 0)
                return false;

            if (ImgZoom.ActualWidth * TotalImageScale * scaleDelta +
                (ImagePosition.X + translateDelta.X) < ImgZoom.ActualWidth)
                return false;

            if (ImgZoom.ActualHeight * TotalImageScale * scaleDelta +
                (ImagePosition.Y + translateDelta.Y) < ImgZoom.ActualHeight)
                return false;

            return true;
        }

        /// <summary>
        /// Accepts a step only if the resulting total lies between 1 and MAX_IMAGE_ZOOM. At a total
        /// of 4.5, a step of 1.2 would give 5.4 and is rejected.
        /// </summary>
        private bool IsScaleValid(double scaleDelta)
        {
            return (TotalImageScale * scaleDelta >= 1) &&
                (TotalImageScale * scaleDelta <= MAX_IMAGE_ZOOM);
        }

        /************ PROCESS BUSY ANIMATION ***************************/


        private void ShowBusyAnimation(string text)
        {
            // Uses pi, so it depends on PhoneApplicationPage_Loaded having assigned it.
            pi.Text = text;
            pi.IsVisible = true;
        }


        private void HideBusyAnimation(string senderFunction)
        {
            // Clears the text and hides the indicator. Any caller ends whatever busy state is
            // showing.
            pi.Text = "";
            pi.IsVisible = false;
        }




        /***************** PAGE UNLOAD ************************/


        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Stops the slide-show timer and the vertical and leftward pan timers while the page
            // is not shown. Thumbnails and the canvas image remain in MasterData and
            // CanvasImageSource for OnNavigatedTo.
            base.OnNavigatedFrom(e);
            timer.Stop();
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
            ScrollHLtimer.Stop();
        }

        void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With the warning on, a blocking prompt decides. "Yes" (index 1) clears the shared
            // image lists and lets the back navigation leave the page; any other answer sets
            // e.Cancel to stay. With the warning off, the lists are cleared at once.
            if (warnOnExit == "True")
            {
                int? result = null;
                var state = Guide.BeginShowMessageBox(
                    "Exit RSS Viewer?",
                    "Are you sure you want to exit?, you can disable this warning message in settings ",
                    new[] { "Cancel", "Yes" },
                    0,
                    MessageBoxIcon.None,
                    null,
                    null);

                state.AsyncWaitHandle.WaitOne();

                result = Guide.EndShowMessageBox(state);

                if (result == 1 && result != null)
                {
                    // Clear global variables
                    MasterData.MyImage.Clear();
                    MasterData.MyImageL1.Clear();
                    MasterData.MyImageL2.Clear();
                    MasterData.DisplayImageL0.Clear();
                    MasterData.DisplayImageL1.Clear();
                    MasterData.DisplayImageL2.Clear();

                    return;
                }
                e.Cancel = true;
            }
            else
            {
                // Clear global variables
                MasterData.MyImage.Clear();
                MasterData.MyImageL1.Clear();
                MasterData.MyImageL2.Clear();
                MasterData.DisplayImageL0.Clear();
                MasterData.DisplayImageL1.Clear();
                MasterData.DisplayImageL2.Clear();
            }

        }

        private void GotoPage2_click(object sender, RoutedEventArgs e)
        {
            // Selects the first thumbnail pivot.
            MainPivot.SelectedItem = ThumpPivot1;
        }

        private void HomeBut_Click(object sender, RoutedEventArgs e)
        {
            // If the user had locked the pivot, unlocks it and resets the lock menu label, then
            // returns to the first thumbnail pivot. The message covers a pivot that is still
            // locked after that.
            try
            {
                if (PivotLocked == true)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    ApplicationBarMenuItem AbTempMenR = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[0];
                    AbTempMenR.Text = "lock screen";
                }
                if (MainPivot.IsLocked==false)  
                {
                    MainPivot.SelectedItem = ThumpPivot1;
                }
                else
                {
                    MessageBox.Show("Please Unlock the screen from the AppBar Menu");
                }
            }
            catch
            {

            }
        }
    }
}
