/*
 * Runs an image search against the Bing XML API, shows the hits as a resizable thumbnail list, and
 * opens a chosen hit full size on a zoomable, pannable canvas with an optional slide show and
 * auto-scroll. Regular expressions cut the search XML into ImageLinksData entries. A
 * BackgroundWorker then hands those entries to five WebClient slots, whose handlers append
 * thumbnails to imageListUri. Tapping a thumbnail, Prev/Next or the slide-show timer calls
 * DownloadImage, and DownLoadFileData shows the result, fades it in and may start auto-scroll.
 * Settings are reread from isolated storage on each arrival at the page, and MasterData carries
 * the current index and download state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace WebPictureViewer
{
    public partial class BingServices : PhoneApplicationPage
    {
        /// <summary>
        /// Sent as the AppId parameter in every request URL built below.
        /// </summary>
        public string AppId = "YOUR_BING_APP_ID";

        /// <summary>
        /// BingWC fetches the search XML. BingWC1 to BingWC5 are the five thumbnail download slots,
        /// each with its own completion handler, its own ImgAttrib copy and its own
        /// DownloadNComplete flag. WC1 fetches the full-size image for the canvas.
        /// </summary>
        WebClient BingWC = new WebClient();
        WebClient BingWC1 = new WebClient();
        WebClient BingWC2 = new WebClient();
        WebClient BingWC3 = new WebClient();
        WebClient BingWC4 = new WebClient();
        WebClient BingWC5 = new WebClient();
        WebClient WC1 = new WebClient();
        WebClient WC2 = new WebClient();
        /// <summary>
        /// Per-application settings store, read in OnNavigatedTo and written by the settings page.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Slide show timer. OnNavigatedTo sets its interval from the SlideShowCount setting.
        /// DownloadImage stops it while a full-size image downloads, and DownLoadFileData restarts
        /// it when the image arrives.
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// The four scroll timers run one after another: right, down, left, then up. Each tick
        /// moves the canvas 2 pixels, and a tick handler starts the next timer when its own phase
        /// ends.
        /// </summary>
        DispatcherTimer ScrollHtimer = new DispatcherTimer();
        DispatcherTimer ScrollVtimer = new DispatcherTimer();
        DispatcherTimer ScrollHLtimer = new DispatcherTimer();
        DispatcherTimer ScrollVUtimer = new DispatcherTimer();

        /// <summary>
        /// Walks ImageLinksData off the UI thread and hands each entry to a free thumbnail slot.
        /// </summary>
        BackgroundWorker backgroundWorkerBingImage;
        /// <summary>
        /// System tray progress indicator used as the busy message. It is assigned in
        /// PhoneApplicationPage_Loaded, so ShowBusyAnimation and HideBusyAnimation need the page to
        /// have loaded first.
        /// </summary>
        ProgressIndicator pi;

        /// <summary>
        /// Auto-scroll state. scHeight and scWidth are the pixel size of the shown image, and
        /// scCurrHeight and scCurrWidth are the current scroll offsets.
        /// </summary>
        private double scHeight, scWidth, scCurrHeight, scCurrWidth;
        /// <summary>
        /// A single bitmap reused for every full-size image. DownLoadFileData decodes into it, and
        /// CanvasImageSource points at it once decoding succeeds.
        /// </summary>
        BitmapImage CanvasImage = new BitmapImage();
        ImageSource CanvasImageSource;
        /// <summary>
        /// Upper bound on TotalImageScale, checked by IsScaleValid; the lower bound there is 1.
        /// </summary>
        const double MAX_IMAGE_ZOOM = 5.0;
        /// <summary>
        /// Overwritten with the search-reported size of the selected image before each full-size
        /// download.
        /// </summary>
        int CanvasImageWidth = 470;
        int CanvasImageHeight = 760;
        /// <summary>
        /// dataConnectionType is the user's preferred connection, mapped onto NetworkInterfaceType
        /// names. connectionType is the name of the current connection as computed in
        /// CheckNetworkConnection.
        /// </summary>
        string dataConnectionType = "";
        string connectionType = "";
        bool IsWebClientBusy = false;
        /// <summary>
        /// Set by the stop button and read by the background worker, which clears it again when it
        /// stops handing out entries.
        /// </summary>
        bool CancelDownload = false;
        int CurrImageSize;
        /// <summary>
        /// BingDownloadCount counts thumbnails that reached imageListUri and bounds the index used
        /// by Prev, Next and the slide show. BingFromCount and BingToCount become the Image.Offset
        /// and Image.Count of the next query.
        /// </summary>
        int BingDownloadCount = 0;
        int BingFromCount = 0;
        int BingToCount = 0;
        bool requestComplete = true;
        bool DownloadComplete = true;
        /// <summary>
        /// Slot flags: true means the slot is free for the worker to claim, and false means its
        /// thumbnail download is in flight. The worker sets them to false and the completion
        /// handlers set them back to true.
        /// </summary>
        bool Download1Complete = true;
        bool Download2Complete = true;
        bool Download3Complete = true;
        bool Download4Complete = true;
        bool Download5Complete = true;
        /// <summary>
        /// Defaults used when the matching setting is absent; OnNavigatedTo replaces them from
        /// storage. Settings hold yes/no values as the strings "True" and "False".
        /// </summary>
        int bingImageLoadCount = 25;
        string bingSaftey = "Strict";
        string autoLaunchIE = "False";
        string autoScroll = "True";
        int slideShowCount = 10;
        string warnOnExit = "True";
        bool SlideShowActive = false;
        bool ImageFitToScreen = false;
        bool PivotLocked = false;
        bool IELaunched = false;
        bool MenuScroll = false;

        /// <summary>
        /// Bound to BingListBox1, with one entry per thumbnail received, in order of arrival.
        /// </summary>
        ObservableCollection<DisplayBingWebLinks> imageListUri = new ObservableCollection<DisplayBingWebLinks>();
        /// <summary>
        /// Parsed search results, one per MediaUrl match, in the order the XML lists them.
        /// </summary>
        List<BingImageAttrib> ImageLinksData = new List<BingImageAttrib>();
        /// <summary>
        /// Per-slot copies of the entry being downloaded. Each handler reads its own copy when the
        /// thumbnail arrives. The copy is not overwritten in the meantime, because the worker
        /// reuses a slot only after its flag is true again.
        /// </summary>
        BingImageAttrib ImgAttrib1 = new BingImageAttrib();
        BingImageAttrib ImgAttrib2 = new BingImageAttrib();
        BingImageAttrib ImgAttrib3 = new BingImageAttrib();
        BingImageAttrib ImgAttrib4 = new BingImageAttrib();
        BingImageAttrib ImgAttrib5 = new BingImageAttrib();

        /// <summary>
        /// Pinch and drag state. It holds the finger positions and cumulative DistanceRatio from
        /// the previous pinch delta, the total zoom, and the top-left translation of ImgZoom, which
        /// is zero or negative while the image covers its frame.
        /// </summary>
        Point _oldFinger1;
        Point _oldFinger2;
        double TotalImageScale = 1d;
        double _oldScaleFactor;
        Point ImagePosition = new Point(0d, 0d);

        public BingServices()
        {
            InitializeComponent();

            // Each WebClient gets its handler once here, and the page reuses the same clients for
            // every request.
            BingWC.DownloadStringCompleted += new DownloadStringCompletedEventHandler(BingDownloadStringDataCompleted);
            BingWC1.OpenReadCompleted += new OpenReadCompletedEventHandler(BingDownLoadFileData1);
            BingWC2.OpenReadCompleted += new OpenReadCompletedEventHandler(BingDownLoadFileData2);
            BingWC3.OpenReadCompleted += new OpenReadCompletedEventHandler(BingDownLoadFileData3);
            BingWC4.OpenReadCompleted += new OpenReadCompletedEventHandler(BingDownLoadFileData4);
            BingWC5.OpenReadCompleted += new OpenReadCompletedEventHandler(BingDownLoadFileData5);
            WC1.OpenReadCompleted += new OpenReadCompletedEventHandler(DownLoadFileData);
            // Always null at construction, so the worker's handlers are attached exactly once.
            if (backgroundWorkerBingImage == null)
            {
                backgroundWorkerBingImage = new BackgroundWorker();
                backgroundWorkerBingImage.DoWork += new DoWorkEventHandler(backgroundWorkerBingImage_DoWork);
                backgroundWorkerBingImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerBingImage_RunWorkerCompleted);
                backgroundWorkerBingImage.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerBingImage_ProgressChanged);
            }
            timer.Tick += new EventHandler(timer_Tick);
            // Starting interval only; OnNavigatedTo resets it from the SlideShowCount setting.
            timer.Interval = TimeSpan.FromSeconds(10);

            ScrollHtimer.Tick += new EventHandler(ScrollHtimer_Tick);
            // These 100 ms intervals are replaced with 10 ms as each scroll phase starts.
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(100);

            ScrollVtimer.Tick += new EventHandler(ScrollVtimer_Tick);
            ScrollVtimer.Interval = TimeSpan.FromMilliseconds(100);

            ScrollHLtimer.Tick += new EventHandler(ScrollHLtimer_Tick);
            ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(100);

            ScrollVUtimer.Tick += new EventHandler(ScrollVUtimer_Tick);
            ScrollVUtimer.Interval = TimeSpan.FromMilliseconds(100);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Keeps the screen from locking while the page is shown; OnNavigatedFrom turns idle
            // detection back on.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            // Every setting is read on each arrival, so values changed on the settings page take
            // effect as soon as the user returns.
            if (settings.Contains("BingImageLoadCount"))
            {
                settings.TryGetValue<int>("BingImageLoadCount", out bingImageLoadCount);
            }
            if (settings.Contains("BingSaftey"))
            {
                settings.TryGetValue<string>("BingSaftey", out bingSaftey);
            }
            if (settings.Contains("AutoLaunchIE"))
            {
                settings.TryGetValue<string>("AutoLaunchIE", out autoLaunchIE);
            }
            if (settings.Contains("AutoScroll"))
            {
                settings.TryGetValue<string>("AutoScroll", out autoScroll);
            }
            if (settings.Contains("WarnOnExit"))
            {
                settings.TryGetValue<string>("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";

            }
            if (settings.Contains("SlideShowCount"))
            {
                settings.TryGetValue<int>("SlideShowCount", out slideShowCount);
            }
            if (settings.Contains("DataConnectionType"))
            {
                settings.TryGetValue<string>("DataConnectionType", out dataConnectionType);
                // Maps the stored preference onto NetworkInterfaceType names so that
                // CheckNetworkConnection can compare plain strings. Any other stored value passes
                // through unchanged.
                if (dataConnectionType == "WifiOnly")
                {
                    dataConnectionType = "Wireless80211";
                }
                else if (dataConnectionType == "CellularOnly")
                {
                    dataConnectionType = "MobileBroadband";
                }
            }
            else
            {
                // With no stored preference, any connection type is accepted.
                dataConnectionType = "WifiOrCellular";

            }
            // When the page is re-entered during a slide show, for example after the browser or
            // the settings page, the timer restarts and the next image loads at once.
            if (SlideShowActive)
            {
                timer.Interval = TimeSpan.FromSeconds(slideShowCount);
                timer.Start();
                SlideShowImg();
            }
            // Set again outside the branch so that a changed interval is ready the next time the
            // slide show starts.
            timer.Interval = TimeSpan.FromSeconds(slideShowCount);
            // IELaunched tells DownLoadFileData not to restart the timer while the browser is
            // open; returning to the page clears it.
            if (IELaunched)
            {
                IELaunched = false;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            BingListBox1.ItemsSource = imageListUri;
            // Reuses an indicator already on the tray. Otherwise it creates one, kept hidden and
            // indeterminate until ShowBusyAnimation shows it.
            pi = SystemTray.ProgressIndicator;
            if (pi == null)
            {
                pi = new ProgressIndicator();
                SystemTray.SetProgressIndicator(this, pi);
                pi.IsVisible = false;
                pi.IsIndeterminate = true;
            }
            // Checked once on load so that a missing or unwanted connection is reported straight
            // away; the result itself is not used here.
            bool NetWork = CheckNetworkConnection();
        }

        private bool CheckNetworkConnection()
        {
            //find out what type of connection has been made
            var Connection = NetworkInterface.NetworkInterfaceType;

            //if not connect, presumably the value will be None
            if (Connection == NetworkInterfaceType.None)
            {
                ShowConnectionErrMsg();
                return false;
            }

            else
            {
                // The connection type is compared by name. The two cellular variants collapse to
                // "MobileBroadband" to match the stored preference.
                connectionType = Connection.ToString();
                if (connectionType == "MobileBroadbandGsm" || connectionType == "MobileBroadbandCdma")
                {
                    connectionType = "MobileBroadband";
                }
                // Fails only when the user chose one specific type and the current one differs;
                // Ethernet is always accepted. Example: with preference "Wireless80211" and a GSM
                // connection, connectionType becomes "MobileBroadband", so the error is shown and
                // false is returned.
                if (dataConnectionType != connectionType && dataConnectionType != "WifiOrCellular" && connectionType != "Ethernet")
                {
                    ShowConnectionErrMsg();
                    return false;
                }
                return true;
            }
        }
        private void ShowConnectionErrMsg()
        {
            string errmsg = "";
            // The message depends on the stored preference, not on the actual connection.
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

        private void BingLoadMore_Click(Object sender, EventArgs e)
        {
            bool NetWork = CheckNetworkConnection();
            if (!NetWork)
            {
                return;
            }
            int? result;
            // In trial mode the purchase prompt blocks on its wait handle until it is answered.
            // Result 1 is the second button, "OK", which opens the store page. Loading continues
            // whatever the answer.
            if (MasterData.IsTrialMode)
            {
                var SelectCheck = Guide.BeginShowMessageBox(
                    "Purchase App?",
                    "In trial Mode, only a few images will be loaded. " +
                 "Would you like to purchase the App?",
                    new string[] { "Cancel", "OK" },
                    0,
                    MessageBoxIcon.None,
                    null, null);
                SelectCheck.AsyncWaitHandle.WaitOne();
                result = Guide.EndShowMessageBox(SelectCheck);
                if (result == 1 && result != null)
                {
                    try
                    {
                        MarketplaceDetailTask mod = new MarketplaceDetailTask();
                        mod.Show();
                    }
                    catch
                    {
                    }
                }
            }

            // A busy worker means thumbnails of the last page are still being handed out, so a
            // second page is refused.
            if (backgroundWorkerBingImage.IsBusy)
            {
                MessageBox.Show("previous download incomplete");
                return;
            }
            // Moves the offset forward by one page. Example: after Load_Click, From is 0 and To is
            // 25. The first call here makes From 25, so the query asks for 25 images from offset
            // 25, and the next call makes From 50.
            BingFromCount = BingFromCount + BingToCount;
            // The list is replaced, not extended, so the display index goes back to the first
            // image of the new page.
            imageListUri.Clear();
            ImageLinksData.Clear();
            BingDownloadCount = 0;
            MasterData.DisplayImageIndex = 0;
            Uri address = new Uri(GetImage());
            // All five slots are marked free so the worker can claim them as soon as it starts.
            Download1Complete = true;
            Download2Complete = true;
            Download3Complete = true;
            Download4Complete = true;
            Download5Complete = true;

            // DownloadStringAsync throws if BingWC still has a request running, and the catch
            // reports that.
            try
            {
                ShowBusyAnimation("Downloading Bing Images...");
                BingWC.DownloadStringAsync(address);
            }
            catch
            {
                MessageBox.Show("Download still in progress");
            }
        }

        private void StopLoad_Click(Object sender, EventArgs e)
        {
            // Takes effect only in the worker loop, after its next handoff; thumbnails already
            // requested still arrive.
            CancelDownload = true;
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            bool NetWork = CheckNetworkConnection();
            if (!NetWork)
            {
                return;
            }

            // A new search starts at offset 0 with the configured page size, or with 10 in trial
            // mode.
            BingFromCount = 0;
            BingToCount = bingImageLoadCount;
            if (MasterData.IsTrialMode)
            {
                BingToCount = 10;
                MessageBox.Show("In trial Mode, only a few images will be loaded");
            }
            imageListUri.Clear();
            ImageLinksData.Clear();
            BingDownloadCount = 0;
            // Cleared here and set again by RunWorkerCompleted once the worker has handed out
            // every entry.
            requestComplete = false;
            CancelDownload = false;
            Uri address = new Uri(GetImage());
            try
            {
                ShowBusyAnimation("Dowloading Bing Images...");
                BingWC.DownloadStringAsync(address);
            }
            catch
            {
                MessageBox.Show("Download still in progress");
            }
        }
        private void BingDownloadStringDataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Turns the search XML into ImageLinksData entries and starts the thumbnail worker.
            // Each field is pulled out by its own regular expression. URL matches create the
            // entries, and later passes fill in thumbnail, height, width and size by position.
            string searchResult;
            try
            {
                // Reading Result throws when the request failed or was cancelled; the user is told
                // and the busy indicator is cleared.
                searchResult = e.Result;
            }
            catch
            {
                MessageBox.Show("Error returned from Bing, try a new query");
                HideBusyAnimation();
                return;
            }
            // The XML is loaded and written back out with XDocument, which puts each element on
            // its own indented line. Because '.' does not match a newline, every pattern below
            // matches within one line, which means within one element.
            byte[] byteArray = Encoding.UTF8.GetBytes(e.Result);
            MemoryStream stream = new MemoryStream(byteArray);
            var xdoc = XDocument.Load(XmlReader.Create(stream));
            var newXmlString = xdoc.ToString();
            var newLineRegx = new Regex("\r\n");
            newLineRegx.Replace(newXmlString, " ");

            // Each pattern is an opening tag, any text, and a closing tag. The Substring calls
            // below strip the two tags by their lengths.
            Regex bingRegx = new Regex("<mms:MediaUrl>.*.</mms:MediaUrl>");
            Regex imgRegx = new Regex("http.*.jpg");
            Regex pngRegx = new Regex("http.*.png");
            Regex gifRegx = new Regex("http.*.gif");
            Regex thumpRegx = new Regex("<mms:Url>.*.thumbnail.aspx.*.</mms:Url>");
            Regex urlRegx = new Regex("<mms:Url>.*.</mms:Url>");
            Regex heightRegx = new Regex("<mms:Height>.*.</mms:Height>");
            Regex widthRegx = new Regex("<mms:Width>.*.</mms:Width>");
            Regex fileSizeRegx = new Regex("<mms:FileSize>.*.</mms:FileSize>");
            string link2 = "";
            int index = 0;
            string LinkStr = "";
            foreach (Match match in bingRegx.Matches(newXmlString))
            {
                link2 = match.ToString();
                // "<mms:MediaUrl>" is 14 characters and "</mms:MediaUrl>" is 15, so 14 * 2 + 1 =
                // 29 covers both. Example: a 44-character match holding a 15-character URL gives
                // Substring(14, 15), which is the URL alone.
                LinkStr = link2.Substring((14), link2.Length - (14 * 2 + 1));
                // Every MediaUrl match creates one entry, and the entry count bounds all later
                // passes.
                ImageLinksData.Add(new BingImageAttrib());
                index = ImageLinksData.Count - 1;
                ImageLinksData[index].ImageUrl = LinkStr;
            }
            index = 0;
            // Only Url elements that contain "thumbnail.aspx" are taken as thumbnails, and they
            // are assigned to entries in order.
            foreach (Match match in thumpRegx.Matches(newXmlString))
            {
                link2 = match.ToString();
                // Thumbnail matches beyond the number of entries are ignored.
                if (index > ImageLinksData.Count - 1)
                {
                    break;
                }
                var match2 = urlRegx.Match(link2);
                if (match2.Success)
                {
                    // "<mms:Url>" is 9 characters and "</mms:Url>" is 10, so Length - 19 leaves
                    // only the address between the tags.
                    ImageLinksData[index].ThumpUrl = match2.ToString().Substring(9, match2.Length - 19);

                    // The index moves on only when the inner match succeeds, so a failed match
                    // does not use up an entry.
                    index++;
                }
            }
            index = 0;
            // Adv alternates, so only Height matches 0, 2, 4 and so on are used, and each one in
            // between is skipped. Example: with four Height matches, the first goes to entry 0,
            // the second is skipped, and the third goes to entry 1.
            bool Adv = false;
            foreach (Match match in heightRegx.Matches(newXmlString))
            {
                if (Adv)
                {
                    Adv = false;
                    continue;
                }
                else
                {
                    try
                    {
                        Adv = true;
                        link2 = match.ToString();
                        if (index > ImageLinksData.Count - 1)
                        {
                            break;
                        }
                        // "<mms:Height>" is 12 characters and "</mms:Height>" is 13, giving 12 * 2
                        // + 1 = 25.
                        LinkStr = link2.Substring(12, link2.Length - (12 * 2 + 1));
                        ImageLinksData[index].ImageHeight = Convert.ToInt32(LinkStr);

                        index++;
                    }
                    catch
                    {
                        // A value that does not parse as an integer falls back to 800. The entry
                        // is still used up, which keeps later values aligned with their entries.
                        Adv = true;
                        ImageLinksData[index].ImageHeight = 800;
                        index++;
                        continue;
                    }
                }
            }
            index = 0;
            Adv = false;
            // Uses the same alternation as the height pass.
            foreach (Match match in widthRegx.Matches(newXmlString))
            {
                if (Adv)
                {
                    Adv = false;
                    continue;
                }
                else
                {
                    try
                    {
                        Adv = true;
                        link2 = match.ToString();
                        if (index > ImageLinksData.Count - 1)
                        {
                            break;
                        }
                        // "<mms:Width>" is 11 characters and "</mms:Width>" is 12, so 23
                        // characters are removed in total.
                        LinkStr = link2.Substring(11, link2.Length - (11 * 2 + 1));
                        ImageLinksData[index].ImageWidth = Convert.ToInt32(LinkStr);

                        index++;
                    }
                    catch
                    {
                        // Widths that do not parse fall back to 400.
                        Adv = true;
                        ImageLinksData[index].ImageWidth = 400;
                        index++;
                        continue;
                    }
                }
            }
            index = 0;
            Adv = false;
            foreach (Match match in fileSizeRegx.Matches(newXmlString))
            {
                if (Adv)
                {
                    Adv = false;
                    continue;
                }
                else
                {
                    try
                    {
                        Adv = true;
                        link2 = match.ToString();
                        if (index > ImageLinksData.Count - 1)
                        {
                            break;
                        }
                        // The FileSize tags are 14 and 15 characters long, the same lengths as the
                        // MediaUrl tags.
                        LinkStr = link2.Substring(14, link2.Length - (14 * 2 + 1));
                        ImageLinksData[index].ImageSize = Convert.ToInt32(LinkStr);

                        index++;
                    }
                    catch
                    {
                        Adv = true;
                        // A size that does not parse is stored as 0; DownLoadFileData later
                        // compares this value with the received byte count.
                        ImageLinksData[index].ImageSize = 0;
                        index++;
                        continue;
                    }
                }
            }
            // With no MediaUrl matches there is nothing to download, so the busy indicator is
            // cleared here and the worker is not started.
            if (ImageLinksData.Count < 1)
            {
                MessageBox.Show("No Images were returned, please check your search saftey settings");
                HideBusyAnimation();
            }
            // The worker runs only when it is idle and at least one entry exists; its completion
            // handler clears the busy indicator.
            if (!backgroundWorkerBingImage.IsBusy)
            {
                if (ImageLinksData.Count > 0)
                {
                    backgroundWorkerBingImage.RunWorkerAsync();
                }
            }
            else
            { MessageBox.Show("previous download incomplete"); }


        }
        /// <summary>
        /// Builds a Spell-source request URL with a fixed query and market.
        /// </summary>
        string GetSpelling()
        {
            string AddressPath = "http://api.bing.net/xml.aspx?" +
              "AppId=" + AppId +
              "&Query=Mispeling words is a common ocurrence." +
              "&Sources=Spell" +
              "&Version=2.0" +
              "&Market=en-us" +
              "&Options=EnableHighlighting";
            return AddressPath;
        }

        /// <summary>
        /// Builds a Web-source request URL for a fixed query, asking for ten results from offset 0.
        /// </summary>
        string GetWebSource()
        {
            //Assign the result variable to the URL of your Bing search
            string AddressPath = "http://api.bing.net/xml.aspx?" +
              "AppId=" + AppId +
              "&Query=msdn blogs" +
              "&Sources=Web" +
              "&Version=2.0" +
              "&Market=en-us" +
              "&Adult=Moderate" +
              "&Options=EnableHighlighting" +
              "&Web.Count=10" +
              "&Web.Offset=0" +
              "&Web.Options=DisableHostCollapsing+DisableQueryAlterations";
            return AddressPath;
        }

        /// <summary>
        /// Builds a News-source request URL for a fixed query, sorted by relevance.
        /// </summary>
        string GetNews()
        {
            //Assign the result variable to the URL of your Bing search
            string AddressPath = "http://api.bing.net/xml.aspx?" +
              "AppId=" + AppId +
              "&Query=moneycentral" +
              "&Sources=News" +
              "&Version=2.0" +
              "&Market=en-us" +
              "&Options=EnableHighlighting" +
              "&News.Offset=0" +
              "&News.SortBy=Relevance";
            return AddressPath;
        }

        /// <summary>
        /// Builds the image search URL from the text box and from the paging and safety fields. An
        /// empty box is filled with "Bing", and that text is searched. Example: query "red car"
        /// with From 25 and To 25 gives Query=red%20car, Image.Count=25 and Image.Offset=25.
        /// </summary>
        string GetImage()
        {
            //Assign the result variable to the URL of your Bing search
            if (textBox1.Text == "")
            {
                textBox1.Text = "Bing";
            }
            string AddressPath = "http://api.bing.net/xml.aspx?" +
              "AppId=" + AppId +
              "&Query=" + Uri.EscapeDataString(textBox1.Text) +
              "&Sources=Image" +
              "&Version=2.0" +
              "&Market=en-us" +
              "&Adult=" + bingSaftey +
              "&Image.Count=" + BingToCount +
              "&Image.Offset=" + BingFromCount;
            return AddressPath;
        }

        static void DisplayTextWithHighlighting(string text)
        {
        }

        public void backgroundWorkerBingImage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs once DoWork has returned, which happens right after the last entry is handed to a
        /// slot. The last thumbnails may therefore still be downloading when the indicator is
        /// hidden.
        /// </summary>
        public void backgroundWorkerBingImage_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IsWebClientBusy = false;
            requestComplete = true;
            HideBusyAnimation();

        }
        /// <summary>
        /// Runs on a background thread and loops over the five slots in turn. A free slot claims
        /// the next entry: its flag becomes false, link advances, the entry is copied into that
        /// slot's ImgAttrib, and DownloadBingImage is queued on the UI thread. The loop returns
        /// once link passes the last entry.
        /// </summary>
        public void backgroundWorkerBingImage_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Starts at -1 so that the first claim increments it to 0.
            int link = -1;
            int index = 0;
            IsWebClientBusy = true;
            DownloadComplete = true;
            while (true)
            {
                if (Download1Complete)
                {
                    // Cleared before the dispatch, so the same slot is not claimed again until its
                    // completion handler or SetDownloadComplete frees it.
                    Download1Complete = false;
                    link++;
                    // Example: with 3 entries, slots 1 to 3 take links 0 to 2, and slot 4 raises
                    // link to 3, which ends the worker.
                    if (link > ImageLinksData.Count - 1)
                    {
                        return;
                    }

                    if (ImageLinksData[link].ImageUrl != null)
                    {
                        index = link;
                        ImgAttrib1.ImageUrl = ImageLinksData[index].ImageUrl;
                        ImgAttrib1.ThumpUrl = ImageLinksData[index].ThumpUrl;
                        ImgAttrib1.ImageHeight = ImageLinksData[index].ImageHeight;
                        ImgAttrib1.ImageWidth = ImageLinksData[index].ImageWidth;
                        ImgAttrib1.ImageSize = ImageLinksData[index].ImageSize;
                        // The WebClient call and the bound collection belong to the UI thread, so
                        // the request is started there. The closure reads ImgAttrib1 when it runs.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DownloadBingImage(ImgAttrib1, 1);
                        });
                        // A stop request is noticed only right after a handoff. Breaking out lets
                        // DoWork return so that RunWorkerCompleted runs.
                        if (CancelDownload)
                        {
                            CancelDownload = false;
                            break;
                        }
                    }
                }
                if (Download2Complete)
                {
                    Download2Complete = false;
                    link++;
                    if (link > ImageLinksData.Count - 1)
                    {
                        return;
                    }

                    if (ImageLinksData[link].ImageUrl != null)
                    {
                        index = link;
                        ImgAttrib2.ImageUrl = ImageLinksData[index].ImageUrl;
                        ImgAttrib2.ThumpUrl = ImageLinksData[index].ThumpUrl;
                        ImgAttrib2.ImageHeight = ImageLinksData[index].ImageHeight;
                        ImgAttrib2.ImageWidth = ImageLinksData[index].ImageWidth;
                        ImgAttrib2.ImageSize = ImageLinksData[index].ImageSize;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DownloadBingImage(ImgAttrib2, 2);
                        });
                        if (CancelDownload)
                        {
                            CancelDownload = false;
                            break;
                        }
                    }
                }
                if (Download3Complete)
                {
                    Download3Complete = false;
                    link++;
                    if (link > ImageLinksData.Count - 1)
                    {
                        return;
                    }

                    if (ImageLinksData[link].ImageUrl != null)
                    {
                        index = link;
                        ImgAttrib3.ImageUrl = ImageLinksData[index].ImageUrl;
                        ImgAttrib3.ThumpUrl = ImageLinksData[index].ThumpUrl;
                        ImgAttrib3.ImageHeight = ImageLinksData[index].ImageHeight;
                        ImgAttrib3.ImageWidth = ImageLinksData[index].ImageWidth;
                        ImgAttrib3.ImageSize = ImageLinksData[index].ImageSize;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DownloadBingImage(ImgAttrib3, 3);
                        });
                        if (CancelDownload)
                        {
                            CancelDownload = false;
                            break;
                        }
                    }
                }
                if (Download4Complete)
                {
                    Download4Complete = false;
                    link++;
                    if (link > ImageLinksData.Count - 1)
                    {
                        return;
                    }

                    if (ImageLinksData[link].ImageUrl != null)
                    {
                        index = link;
                        ImgAttrib4.ImageUrl = ImageLinksData[index].ImageUrl;
                        ImgAttrib4.ThumpUrl = ImageLinksData[index].ThumpUrl;
                        ImgAttrib4.ImageHeight = ImageLinksData[index].ImageHeight;
                        ImgAttrib4.ImageWidth = ImageLinksData[index].ImageWidth;
                        ImgAttrib4.ImageSize = ImageLinksData[index].ImageSize;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DownloadBingImage(ImgAttrib4, 4);
                        });
                        if (CancelDownload)
                        {
                            CancelDownload = false;
                            break;
                        }
                    }
                }
                if (Download5Complete)
                {
                    Download5Complete = false;
                    link++;
                    if (link > ImageLinksData.Count - 1)
                    {
                        return;
                    }

                    if (ImageLinksData[link].ImageUrl != null)
                    {
                        index = link;
                        ImgAttrib5.ImageUrl = ImageLinksData[index].ImageUrl;
                        ImgAttrib5.ThumpUrl = ImageLinksData[index].ThumpUrl;
                        ImgAttrib5.ImageHeight = ImageLinksData[index].ImageHeight;
                        ImgAttrib5.ImageWidth = ImageLinksData[index].ImageWidth;
                        ImgAttrib5.ImageSize = ImageLinksData[index].ImageSize;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DownloadBingImage(ImgAttrib5, 5);
                        });
                        if (CancelDownload)
                        {
                            CancelDownload = false;
                            break;
                        }
                    }
                }
                // When every slot is busy, the thread sleeps 25 ms before polling again instead of
                // spinning.
                if ((!Download1Complete) && (!Download2Complete) && (!Download3Complete) && (!Download4Complete) && (!Download5Complete))
                {
                    System.Threading.Thread.Sleep(25);
                }
            }
        }
        /// <summary>
        /// Starts the thumbnail request for one slot on that slot's WebClient. Anything that stops
        /// the request from starting frees the slot, so the worker does not wait for a handler that
        /// will never run.
        /// </summary>
        public void DownloadBingImage(BingImageAttrib imgAttrib, int client)
        {
            DownloadComplete = false;
            IsWebClientBusy = true;
            try
            {
                // A thumbnail address that does not start with "http" is skipped and the slot is
                // freed at once. A null address throws here and lands in the catch, which also
                // frees the slot.
                if (!imgAttrib.ThumpUrl.StartsWith("http"))
                {
                    SetDownloadComplete(client);
                    return;
                }
                // client picks the WebClient, so each slot's response goes to that slot's own
                // handler; values outside 1 to 5 start nothing.
                switch (client)
                {
                    case 1:
                        BingWC1.OpenReadAsync(new Uri(imgAttrib.ThumpUrl));
                        break;
                    case 2:
                        BingWC2.OpenReadAsync(new Uri(imgAttrib.ThumpUrl));
                        break;
                    case 3:
                        BingWC3.OpenReadAsync(new Uri(imgAttrib.ThumpUrl));
                        break;
                    case 4:
                        BingWC4.OpenReadAsync(new Uri(imgAttrib.ThumpUrl));
                        break;
                    case 5:
                        BingWC5.OpenReadAsync(new Uri(imgAttrib.ThumpUrl));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error opening web link, check address " + exc.Message);
                DownloadComplete = true;
                IsWebClientBusy = false;
                SetDownloadComplete(client);
            }

        }
        /// <summary>
        /// Marks one slot free by its number; unknown numbers are ignored.
        /// </summary>
        private void SetDownloadComplete(int client)
        {
            switch (client)
            {
                case 1:
                    Download1Complete = true;
                    break;
                case 2:
                    Download2Complete = true;
                    break;
                case 3:
                    Download3Complete = true;
                    break;
                case 4:
                    Download4Complete = true;
                    break;
                case 5:
                    Download5Complete = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Completion handler for slot 1. It decodes the thumbnail into a new bitmap and appends a
        /// list entry built from ImgAttrib1, which still holds this slot's entry because the worker
        /// has not reused the slot yet. Reading e.Result throws on a failed request, and every
        /// catch frees the slot.
        /// </summary>
        public void BingDownLoadFileData1(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage d = new BitmapImage();
            int index = 0;
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {
                        d.SetSource(e.Result);
                        imageListUri.Add(new DisplayBingWebLinks());
                        // The new entry's index is its position in imageListUri, which follows the
                        // order of arrival, not the order of the search results.
                        index = imageListUri.Count - 1;
                        imageListUri[index].DisplayCtsBitmapImage = d;
                        imageListUri[index].DisplayCtsImageIndex = index;
                        imageListUri[index].DisplayLinks = ImgAttrib1.ImageUrl;
                        imageListUri[index].DisplayThumpLinks = ImgAttrib1.ThumpUrl;
                        imageListUri[index].DisplayCtsImageHeight = ImgAttrib1.ImageHeight;
                        imageListUri[index].DisplayCtsImageWidth = ImgAttrib1.ImageWidth;
                        imageListUri[index].DisplayCtsImageSize = ImgAttrib1.ImageSize;
                        // Thumbnails start at 100 by 100, the first step of the size cycle in
                        // PlusSize_Click and MinusSize_Click.
                        imageListUri[index].CustomHeight = 100;
                        imageListUri[index].CustomWidth = 100;
                        // Counted only for entries that decoded, so BingDownloadCount equals the
                        // number of list entries from this search page.
                        BingDownloadCount++;
                        Download1Complete = true;
                    }
                    catch
                    {
                        // A stream that is not a valid image is dropped and the slot is freed.
                        Download1Complete = true;
                        return;
                    }
                }
            }
            catch (WebException)
            {
                Download1Complete = true;
            }
            catch (UriFormatException)
            {
                Download1Complete = true;
            }
            catch
            {
                Download1Complete = true;
            }

        }
        /// <summary>
        /// Works like BingDownLoadFileData1, but for slot 2, reading ImgAttrib2 and freeing
        /// Download2Complete.
        /// </summary>
        public void BingDownLoadFileData2(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage d = new BitmapImage();
            int index = 0;
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {

                        d.SetSource(e.Result);

                        imageListUri.Add(new DisplayBingWebLinks());
                        index = imageListUri.Count - 1;
                        imageListUri[index].DisplayCtsBitmapImage = d;
                        imageListUri[index].DisplayCtsImageIndex = index;
                        imageListUri[index].DisplayLinks = ImgAttrib2.ImageUrl;
                        imageListUri[index].DisplayThumpLinks = ImgAttrib2.ThumpUrl;
                        imageListUri[index].DisplayCtsImageHeight = ImgAttrib2.ImageHeight;
                        imageListUri[index].DisplayCtsImageWidth = ImgAttrib2.ImageWidth;
                        imageListUri[index].DisplayCtsImageSize = ImgAttrib2.ImageSize;
                        imageListUri[index].CustomHeight = 100;
                        imageListUri[index].CustomWidth = 100;
                        BingDownloadCount++;
                        Download2Complete = true;
                    }
                    catch
                    {
                        Download2Complete = true;
                        return;
                    }
                }
            }
            catch (WebException)
            {
                Download2Complete = true;
            }
            catch (UriFormatException)
            {
                Download2Complete = true;
            }
            catch
            {
                Download2Complete = true;
            }
        }
        /// <summary>
        /// Works like BingDownLoadFileData1, but for slot 3, reading ImgAttrib3 and freeing
        /// Download3Complete.
        /// </summary>
        public void BingDownLoadFileData3(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage d = new BitmapImage();
            int index = 0;
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {
                        d.SetSource(e.Result);
                        imageListUri.Add(new DisplayBingWebLinks());
                        index = imageListUri.Count - 1;
                        imageListUri[index].DisplayCtsBitmapImage = d;
                        imageListUri[index].DisplayCtsImageIndex = index;
                        imageListUri[index].DisplayLinks = ImgAttrib3.ImageUrl;
                        imageListUri[index].DisplayThumpLinks = ImgAttrib3.ThumpUrl;
                        imageListUri[index].DisplayCtsImageHeight = ImgAttrib3.ImageHeight;
                        imageListUri[index].DisplayCtsImageWidth = ImgAttrib3.ImageWidth;
                        imageListUri[index].DisplayCtsImageSize = ImgAttrib3.ImageSize;
                        imageListUri[index].CustomHeight = 100;
                        imageListUri[index].CustomWidth = 100;
                        BingDownloadCount++;
                        Download3Complete = true;
                    }
                    catch
                    {
                        Download3Complete = true;
                        return;
                    }
                }
            }
            catch (WebException)
            {
                Download3Complete = true;
            }
            catch (UriFormatException)
            {
                Download3Complete = true;
            }
            catch
            {
                Download3Complete = true;
            }
        }
        /// <summary>
        /// Works like BingDownLoadFileData1, but for slot 4, reading ImgAttrib4 and freeing
        /// Download4Complete.
        /// </summary>
        public void BingDownLoadFileData4(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage d = new BitmapImage();
            int index = 0;
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {
                        d.SetSource(e.Result);
                        imageListUri.Add(new DisplayBingWebLinks());
                        index = imageListUri.Count - 1;
                        imageListUri[index].DisplayCtsBitmapImage = d;
                        imageListUri[index].DisplayCtsImageIndex = index;
                        imageListUri[index].DisplayLinks = ImgAttrib4.ImageUrl;
                        imageListUri[index].DisplayThumpLinks = ImgAttrib4.ThumpUrl;
                        imageListUri[index].DisplayCtsImageHeight = ImgAttrib4.ImageHeight;
                        imageListUri[index].DisplayCtsImageWidth = ImgAttrib4.ImageWidth;
                        imageListUri[index].DisplayCtsImageSize = ImgAttrib4.ImageSize;
                        imageListUri[index].CustomHeight = 100;
                        imageListUri[index].CustomWidth = 100;
                        BingDownloadCount++;
                        Download4Complete = true;
                    }
                    catch
                    {
                        Download4Complete = true;
                        return;
                    }
                }
            }
            catch (WebException)
            {
                Download4Complete = true;
            }
            catch (UriFormatException)
            {
                Download4Complete = true;
            }
            catch
            {
                Download4Complete = true;
            }
        }
        /// <summary>
        /// Works like BingDownLoadFileData1, but for slot 5, reading ImgAttrib5 and freeing
        /// Download5Complete.
        /// </summary>
        public void BingDownLoadFileData5(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage d = new BitmapImage();
            int index = 0;
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {
                        d.SetSource(e.Result);
                        imageListUri.Add(new DisplayBingWebLinks());
                        index = imageListUri.Count - 1;
                        imageListUri[index].DisplayCtsBitmapImage = d;
                        imageListUri[index].DisplayCtsImageIndex = index;
                        imageListUri[index].DisplayLinks = ImgAttrib5.ImageUrl;
                        imageListUri[index].DisplayThumpLinks = ImgAttrib5.ThumpUrl;
                        imageListUri[index].DisplayCtsImageHeight = ImgAttrib5.ImageHeight;
                        imageListUri[index].DisplayCtsImageWidth = ImgAttrib5.ImageWidth;
                        imageListUri[index].DisplayCtsImageSize = ImgAttrib5.ImageSize;
                        imageListUri[index].CustomHeight = 100;
                        imageListUri[index].CustomWidth = 100;
                        BingDownloadCount++;
                        Download5Complete = true;
                    }
                    catch
                    {
                        Download5Complete = true;
                        return;
                    }
                }
            }
            catch (WebException)
            {
                Download5Complete = true;
            }
            catch (UriFormatException)
            {
                Download5Complete = true;
            }
            catch
            {
                Download5Complete = true;
            }
        }

        private void BingListBox1_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {

            // Clearing the selection below fires this handler again with no added items, and this
            // check ignores that call.
            if (e.AddedItems.Count < 1)
            {
                return;
            }
            // The selection is cleared at once so that the same thumbnail can be tapped again.
            DisplayBingWebLinks LinkAdded = (DisplayBingWebLinks)e.AddedItems[0];
            ((ListBox)sender).SelectedIndex = -1;
            // Marks the Bing list as the source so that Prev, Next and the slide show take their
            // case 9 branch. URL level 2 selects the display branch in DownLoadFileData.
            MasterData.ClickedImagedList = 9;
            MasterData.URLLevel = 2;
            MasterData.DisplayImageIndex = LinkAdded.DisplayCtsImageIndex;
            MainPivot.SelectedItem = CanvasPivot;
            try
            {
                // The search-reported dimensions and file size are kept for sizing ImgZoom and for
                // the size check in DownLoadFileData.
                CanvasImageHeight = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
                CanvasImageWidth = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
                CurrImageSize = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageSize;
                DownloadImage(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
            }
            catch
            {
            }

        }
        /// <summary>
        /// Pressing Enter in the search box runs a new search, as if the load button had been
        /// pressed.
        /// </summary>
        private void textBox1_KeyUp(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Load_Click(sender, e);
            }

        }

        /// <summary>
        /// Each tap moves every thumbnail one step up the size cycle 100, 135, 205, 420, chosen by
        /// its current height. Example: a 135 tile gains 70 and becomes 205, while a 420 tile
        /// matches no case and stays as it is.
        /// </summary>
        private void PlusSize_Click(Object sender, EventArgs e)
        {

            foreach (DisplayBingWebLinks addLink in imageListUri)
            {
                switch (addLink.CustomHeight)
                {
                    case 100:
                        addLink.CustomWidth = addLink.CustomWidth + 35;
                        addLink.CustomHeight = addLink.CustomHeight + 35;
                        break;
                    case 135:
                        addLink.CustomWidth = addLink.CustomWidth + 70;
                        addLink.CustomHeight = addLink.CustomHeight + 70;
                        break;

                    case 205:
                        addLink.CustomWidth = addLink.CustomWidth + 215;
                        addLink.CustomHeight = addLink.CustomHeight + 215;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Steps back down the same cycle, with 100 as the floor. Example: a 420 tile loses 215 and
        /// becomes 205.
        /// </summary>
        private void MinusSize_Click(Object sender, EventArgs e)
        {
            foreach (DisplayBingWebLinks addLink in imageListUri)
            {
                switch (addLink.CustomHeight)
                {
                    case 100:
                        break;
                    case 135:
                        addLink.CustomWidth = addLink.CustomWidth - 35;
                        addLink.CustomHeight = addLink.CustomHeight - 35;
                        break;
                    case 205:
                        addLink.CustomWidth = addLink.CustomWidth - 70;
                        addLink.CustomHeight = addLink.CustomHeight - 70;
                        break;

                    case 420:
                        addLink.CustomWidth = addLink.CustomWidth - 215;
                        addLink.CustomHeight = addLink.CustomHeight - 215;
                        break;
                    default:
                        break;
                }
            }

        }

        private void PrevImg_Click(Object sender, EventArgs e)
        {
            MasterData.URLLevel = 2;
            switch (MasterData.ClickedImagedList)
            {
                case 9: //Bing
                    // Runs only once thumbnails exist. An index already beyond the list leaves
                    // everything as it is.
                    if (BingDownloadCount > 0)
                    {
                        if (MasterData.DisplayImageIndex > BingDownloadCount - 1)
                        {
                            return;
                        }
                        // Wraps to the end. Example: with 4 thumbnails, index 0 becomes -1 and
                        // then 3.
                        MasterData.DisplayImageIndex--;
                        if (MasterData.DisplayImageIndex < 0)
                        {
                            MasterData.DisplayImageIndex = BingDownloadCount - 1;
                        }
                        if (MasterData.DisplayImageIndex <= BingDownloadCount - 1)
                        {
                            try
                            {
                                CanvasImageHeight = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
                                CanvasImageWidth = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
                                CurrImageSize = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageSize;
                                DownloadImage(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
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
        private void NextImg_Click(Object sender, EventArgs e)
        {
            switch (MasterData.ClickedImagedList)
            {
                case 9: //Bing
                    if (BingDownloadCount > 0)
                    {
                        if (MasterData.DisplayImageIndex > BingDownloadCount - 1)
                        {
                            return;
                        }
                        // Wraps to the start. Example: with 4 thumbnails, index 3 becomes 4 and
                        // then 0.
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > BingDownloadCount - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                        }
                        if (MasterData.DisplayImageIndex <= BingDownloadCount - 1)
                        {
                            try
                            {
                                CanvasImageHeight = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
                                CanvasImageWidth = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
                                CurrImageSize = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageSize;
                                DownloadImage(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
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
        /// Opens an email draft whose subject and body are both the URL of the image last requested
        /// by DownloadImage.
        /// </summary>
        private void EmailImg_Click(Object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            string LinkToUSe = MasterData.DownloadUrl;
            emailComposeTask.Subject = MasterData.ImageUrl;
            emailComposeTask.Body = MasterData.ImageUrl;
            emailComposeTask.Show();
        }
        private void SaveImg_Click(Object sender, EventArgs e)
        {
            // The canvas bitmap changes while a download or slide show is running, so saving is
            // refused then.
            if (SlideShowActive || !MasterData.DownloadComplete)
            {
                MessageBox.Show("You cannot save an image when donwload is in progress or slideshow is active. Please try after the download is complete or pause the slideshow.");
                return;
            }
            // Nothing has been shown on the canvas yet.
            if (CanvasImageSource == null)
            {
                return;
            }
            ShowBusyAnimation("Saving...");
            string tempJPEG = "TileImg.jpg";

            MediaLibrary library = new MediaLibrary();

            // The image is re-encoded as JPEG into a temporary isolated storage file, and that
            // file is then handed to the media library.
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Delete the temporary image file if it exists.
                if (isf.FileExists(tempJPEG))
                {
                    isf.DeleteFile(tempJPEG);
                }
                // Create an image.
                IsolatedStorageFileStream fileStream = isf.CreateFile(tempJPEG);
                // The cast holds because CanvasImageSource is only ever set to CanvasImage.
                BitmapImage saveImage = (BitmapImage)CanvasImageSource;
                WriteableBitmap wbImg = new WriteableBitmap(saveImage);
                // Saved at full pixel size with orientation 0 and quality 85.
                wbImg.SaveJpeg(fileStream, wbImg.PixelWidth, wbImg.PixelHeight, 0, 85);
                fileStream.Close();
                // Create a new stream from isolated storage and save JPEG to the Pictures folder of the media library
                fileStream = isf.OpenFile(tempJPEG, FileMode.Open, FileAccess.Read);
                // The file name is the last third of the URL's characters, with slashes replaced
                // by underscores. Example: for a 30-character URL the start is 30 - 10 = 20, so
                // the name is the last 10 characters.
                string FileName = MasterData.ImageUrl.Substring(MasterData.ImageUrl.Length - MasterData.ImageUrl.Length / 3,
                    MasterData.ImageUrl.Length / 3);
                if (FileName.Contains("/"))
                {
                    FileName = FileName.Replace("/", "_");
                }
                library.SavePicture(FileName, fileStream);
                MessageBox.Show("Image saved to saved pictures album");
                fileStream.Close();
                HideBusyAnimation();
            }

        }

        /// <summary>
        /// Toggles swiping between pivot items. The label belongs to the first app bar menu item,
        /// so that item must stay at index 0; any failure is ignored.
        /// </summary>
        private void LockPivot_Click(Object sender, EventArgs e)
        {
            try
            {
                ApplicationBarMenuItem menuItem = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[0];
                if (PivotLocked)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    menuItem.Text = "lock screen";
                }
                else
                {
                    MainPivot.IsLocked = true;
                    PivotLocked = true;
                    menuItem.Text = "unlock screen";

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stops whichever scroll phase is running and leaves the offsets where they are.
        /// </summary>
        private void StopScrolling_Click(Object sender, EventArgs e)
        {
            ScrollHtimer.Stop();
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
        }
        /// <summary>
        /// Shows the image uniformly inside a 480 by 660 frame, scrolled to the top-left, with zoom
        /// and pan reset. The flag keeps this frame for later images.
        /// </summary>
        private void FitToScreen_Click(Object sender, EventArgs e)
        {
            ImageFitToScreen = true;
            ImgZoom.Height = 660;
            ImgZoom.Width = 480;
            ImgZoom.Stretch = Stretch.Uniform;
            ImgZoom.Source = CanvasImageSource;
            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();

        }

        /// <summary>
        /// Sizes the frame to the search-reported dimensions of the current image and fills it. The
        /// cleared flag lets later images use their own dimensions.
        /// </summary>
        private void ActualSize_Click(Object sender, EventArgs e)
        {
            if (imageListUri.Count < 1)
            {
                return;
            }
            ImageFitToScreen = false;
            ImgZoom.Stretch = Stretch.UniformToFill;
            ImgZoom.Height = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
            ImgZoom.Width = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
            ImgZoom.Source = CanvasImageSource;
            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();

        }

        /// <summary>
        /// Opens the current image's full URL in the browser; a malformed URL is ignored.
        /// </summary>
        private void LaunchIE_Click(Object sender, EventArgs e)
        {
            if (imageListUri.Count < 1)
            {
                return;
            }
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
                webBrowserTask.Show();
            }
            catch
            {
            }
        }
        private void ShowUrl_Click(Object sender, EventArgs e)
        {
            if (imageListUri.Count < 1)
            {
                return;
            }
            try
            {
                MessageBox.Show(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Toggles the slide show; the label belongs to the second menu item. Starting shows the
        /// next image at once. The timer itself is started by DownLoadFileData when that image
        /// arrives, not here.
        /// </summary>
        private void SlideShow_Click(Object sender, EventArgs e)
        {
            try
            {
                ApplicationBarMenuItem menuItem = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[1];
                if (SlideShowActive)
                {
                    timer.Stop();
                    SlideShowActive = false;
                    menuItem.Text = "start slide show";

                }
                else
                {
                    SlideShowActive = true;
                    MasterData.ClickedImagedList = 9;

                    SlideShowImg();
                    menuItem.Text = "stop slide show";
                }
            }
            catch { }
        }

        private void HomeBut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlocks first, so the switch back to the result list below normally goes
                // through. The message covers a pivot that was locked by other code.
                if (PivotLocked)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    ApplicationBarMenuItem menuItem = (ApplicationBarMenuItem)this.ApplicationBar.MenuItems[0];
                    menuItem.Text = "lock screen";

                }
                if (!MainPivot.IsLocked)
                {
                    MainPivot.SelectedItem = BingPivot;
                }
                else
                {
                    MessageBox.Show("Please Unlock the screen from the AppBar Menu");
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the settings page; OnNavigatedTo rereads every setting when the user comes back.
        /// </summary>
        private void Settings_Click(object sender, EventArgs e)
        {
            string relative = string.Format("/Pages/UserSettings.xaml");

            NavigationService.Navigate(new Uri(relative, UriKind.Relative));
        }


        /// <summary>
        /// Each tick advances the slide show by one image.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            SlideShowImg();
        }

        /// <summary>
        /// Opens the current image in the browser without user action and pauses the slide show.
        /// IELaunched keeps DownLoadFileData from restarting the timer; OnNavigatedTo clears it and
        /// resumes the slide show on return.
        /// </summary>
        private void LaunchIE_Auto()
        {
            if (imageListUri.Count < 1)
            {
                return;
            }

            if (SlideShowActive)
            {
                timer.Stop();
            }
            try
            {
                IELaunched = true;
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
                webBrowserTask.Show();
            }
            catch
            {
            }
        }
        private void SlideShowImg()
        {
            MasterData.URLLevel = 2;
            switch (MasterData.ClickedImagedList)
            {
                case 9: //Bing
                    if (BingDownloadCount > 0)
                    {
                        if (MasterData.DisplayImageIndex > BingDownloadCount - 1)
                        {
                            return;
                        }
                        // Advances to the next image. Passing the end does not simply wrap to
                        // image 0. It resets the index and fetches the next search page through
                        // BingLoadMore_Click, and later ticks continue through that page.
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > BingDownloadCount - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                            BingLoadMore_Click(null, null);
                        }
                        else if (MasterData.DisplayImageIndex <= BingDownloadCount - 1)
                        {
                            try
                            {
                                CanvasImageHeight = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
                                CanvasImageWidth = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
                                CurrImageSize = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageSize;
                                DownloadImage(imageListUri[MasterData.DisplayImageIndex].DisplayLinks);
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
        /// Starts the four-phase pan over the current image from the top-left, moving 2 pixels
        /// every 10 ms. Each phase stops when the offset passes the image size less 460 across or
        /// less 700 down.
        /// </summary>
        private void AutoScroll()
        {
            HideBusyAnimation();
            scHeight = CanvasImage.PixelHeight;
            scWidth = CanvasImage.PixelWidth;
            scCurrHeight = 0;
            scCurrWidth = 0;
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(10);
            ScrollHtimer.Start();
        }

        /// <summary>
        /// Example: for an image 1000 pixels wide, the offset passes 540 on the 271st tick and the
        /// vertical phase starts. An image narrower than 460 pixels goes straight to the vertical
        /// phase.
        /// </summary>
        private void ScrollHtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth = scCurrWidth + 2;
            if (scCurrWidth > scWidth - 460)
            {
                ScrollHtimer.Stop();
                ScrollVtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollVtimer.Start();
            }
            else
            {
                ImgScroll.ScrollToHorizontalOffset(scCurrWidth);
            }
        }
        /// <summary>
        /// Downward phase, using the same scheme with 700 rows kept in view.
        /// </summary>
        private void ScrollVtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight = scCurrHeight + 2;
            if (scCurrHeight > scHeight - 700)
            {
                ScrollVtimer.Stop();
                ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollHLtimer.Start();

            }
            else
            {
                ImgScroll.ScrollToVerticalOffset(scCurrHeight);
            }
        }
        /// <summary>
        /// Leftward phase, moving back toward offset 0 from wherever the rightward phase stopped.
        /// </summary>
        private void ScrollHLtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth = scCurrWidth - 2;
            if (scCurrWidth < 1)
            {
                ScrollHLtimer.Stop();
                ScrollVUtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollVUtimer.Start();

            }
            else
            {
                ImgScroll.ScrollToHorizontalOffset(scCurrWidth);
            }
        }
        /// <summary>
        /// Upward phase, where the sequence ends.
        /// </summary>
        private void ScrollVUtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight = scCurrHeight - 2;
            if (scCurrHeight < 1)
            {
                ScrollVUtimer.Stop();
            }
            else
            {
                ImgScroll.ScrollToVerticalOffset(scCurrHeight);
            }
        }
        /// <summary>
        /// Starts the full-size download on WC1 and records the URL in MasterData for saving,
        /// mailing and the browser. DownLoadFileData handles the result.
        /// </summary>
        public void DownloadImage(string ImageUrl)
        {
            ShowBusyAnimation("Downloading image...");
            MasterData.CurrentUrl = ImageUrl;
            MasterData.ImageUrl = ImageUrl;
            MasterData.DownloadComplete = false;
            MasterData.IsWebClientBusy = true;
            try
            {
                // Credentials are taken from the selected bookmark when it has a user id.
                if (MasterData.SelectedBookmarkUserid != "")
                {
                    WC1.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
                }
                WC1.Headers["user-agent"] = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";
                WC1.OpenReadAsync(new Uri(ImageUrl));
            }
            catch
            {
                // A URI that fails to parse resets the shared flags and ends here, and the slide
                // show timer keeps running.
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
                HideBusyAnimation();
                return;
            }
            // The timer is stopped only after the request has started, so the slide show pauses
            // while the image downloads; DownLoadFileData starts it again.
            if (SlideShowActive)
            {
                timer.Stop();
            }

        }

        /// <summary>
        /// Decodes the full-size response into CanvasImage. At URL level 2 it sizes ImgZoom, resets
        /// zoom and scroll, and fades the image in, which may start auto-scroll. Every failure path
        /// hides the busy text, opens the browser when auto-launch is on, and clears the MasterData
        /// flags.
        /// </summary>
        public void DownLoadFileData(object sender, OpenReadCompletedEventArgs e)
        {
            // The slide show timer restarts when the response arrives, so the interval counts from
            // that moment.
            if (SlideShowActive)
            {
                timer.Start();
            }
            try
            {
                if (e.Result != null && e.Result.Length > 0)
                {
                    try
                    {
                        // Decoding into the shared bitmap replaces the image shown before.
                        CanvasImage.SetSource(e.Result);

                    }
                    catch
                    {
                        HideBusyAnimation();
                        ShowBusyAnimation("Invalid Image returned, Click IE button....");
                        System.Threading.Thread.Sleep(500);
                        HideBusyAnimation();
                        if (autoLaunchIE == "True")
                        {
                            LaunchIE_Auto();
                        }
                        MasterData.DownloadComplete = true;
                        MasterData.IsWebClientBusy = false;
                        return;
                    }
                    switch (MasterData.URLLevel)
                    {
                        case 2:
                            // The pivot lock is lifted while the image is replaced and restored
                            // afterwards.
                            if (PivotLocked)
                            {
                                MainPivot.IsLocked = false;
                            }
                            MasterData.DownloadComplete = true;
                            MasterData.IsWebClientBusy = false;
                            // Fit-to-screen keeps the 480 by 660 frame; otherwise the frame takes
                            // the search-reported size.
                            if (ImageFitToScreen)
                            {
                                ImgZoom.Height = 660;
                                ImgZoom.Width = 480;
                            }
                            else
                            {
                                ImgZoom.Height = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageHeight;
                                ImgZoom.Width = imageListUri[MasterData.DisplayImageIndex].DisplayCtsImageWidth;
                            }
                            ImgScroll.ScrollToHorizontalOffset(0);
                            ImgScroll.ScrollToVerticalOffset(0);
                            ResetImagePosition();
                            // CanvasImageSource changes only here, so saving works on the last
                            // image that decoded at this level.
                            CanvasImageSource = CanvasImage;
                            ImgZoom.Source = CanvasImageSource;
                            // Fades the image from opacity 0 to 1, and the end of the fade may
                            // start auto-scroll.
                            CreateFadeInOutAnimation(0, 1);
                            if (PivotLocked)
                            {
                                MainPivot.IsLocked = true;
                            }
                            // When the byte count differs from the search-reported file size and
                            // auto-launch is on, the page opens in the browser. Example: a size
                            // that failed to parse was stored as 0, so any non-empty response
                            // triggers this.
                            if ((e.Result.Length != CurrImageSize) && autoLaunchIE == "True")
                            {
                                LaunchIE_Auto();
                            }
                            break;
                    }

                    // Counts full-size images received, whatever the URL level.
                    MasterData.DownloadCount++;
                }
            }
            catch (WebException)
            {
                // Reached when reading e.Result rethrows the request's failure; the handling is
                // the same for every exception type here.
                HideBusyAnimation();
                ShowBusyAnimation("Image download unsuccessful, Click IE button....");
                System.Threading.Thread.Sleep(500);
                if (autoLaunchIE == "True")
                {
                    LaunchIE_Auto();
                }
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch (UriFormatException)
            {
                HideBusyAnimation();
                ShowBusyAnimation("Image download unsuccessful, Click IE button...");
                System.Threading.Thread.Sleep(500);
                if (autoLaunchIE == "True")
                {
                    LaunchIE_Auto();
                }
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            catch (Exception)
            {
                HideBusyAnimation();
                ShowBusyAnimation("Image download unsuccessful, Click IE button....");
                System.Threading.Thread.Sleep(500);
                if (autoLaunchIE == "True")
                {
                    LaunchIE_Auto();
                }
                MasterData.DownloadComplete = true;
                MasterData.IsWebClientBusy = false;
            }
            // Runs after every path except the decode failure above, which returns early. The
            // timer restarts unless the browser was opened.
            HideBusyAnimation();
            if (SlideShowActive)
            {
                if (!IELaunched)
                {
                    timer.Start();
                }
            }
        }
        /// <summary>
        /// Stops any running auto-scroll phase so that it does not carry on over the new image,
        /// then animates ImgZoom's opacity from from to to over one second; sb_Completed runs when
        /// the fade ends.
        /// </summary>
        private void CreateFadeInOutAnimation(double from, double to)
        {
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
            ScrollHtimer.Stop();
            // Create the storyboard.
            Storyboard sb = new Storyboard();

            sb.Completed += new System.EventHandler(sb_Completed);
            // Create a double timeline.
            DoubleAnimation da = new DoubleAnimation();

            // Set from and to values.
            da.From = from;
            da.To = to;

            // Sets time (in seconds) it will animate for.
            da.Duration = new Duration(TimeSpan.FromSeconds(1));

            // Set target and target property on the timeline.
            Storyboard.SetTarget(da, ImgZoom);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));

            // Add the timeline to the storyboard.
            sb.Children.Add(da);

            // Play the storyboard.
            sb.Begin();
        }
        /// <summary>
        /// Starts auto-scroll after the fade when the AutoScroll setting is "True".
        /// </summary>
        void sb_Completed(object sender, EventArgs e)
        {
            if (autoScroll == "True")
            {
                AutoScroll();
            }
        }


        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // update Relative origin of the image
            _oldFinger1 = e.GetPosition(ImgZoom, 0);
            _oldFinger2 = e.GetPosition(ImgZoom, 1);

            // DistanceRatio is measured from the start of the pinch, so the previous ratio starts
            // at 1.
            _oldScaleFactor = 1;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            // calcualte scale factor
            var scaleFactor = e.DistanceRatio / _oldScaleFactor;
            // e.DistanceRatio is cumulative since the pinch began, so dividing by the last
            // accepted ratio gives the step since then. Example: ratios 1.2 and then 1.5 give
            // steps 1.2 and 1.25, taking TotalImageScale from 1 to 1.2 to 1.5. A rejected step
            // leaves the stored ratio and fingers unchanged, so the next accepted step includes
            // it.
            if (IsScaleValid(scaleFactor))
            {
                // get current finger position
                var currentFinger1 = e.GetPosition(ImgZoom, 0);
                var currentFinger2 = e.GetPosition(ImgZoom, 1);

                // calculcate movement vector in image space
                Point translationDelta = GetTranslationDelta(
                  currentFinger1,
                  currentFinger2,
                  _oldFinger1,
                  _oldFinger2,
                  ImagePosition,
                  scaleFactor);

                // store old finger position and scale factor for next delta calculation
                _oldFinger1 = currentFinger1;
                _oldFinger2 = currentFinger2;
                _oldScaleFactor = e.DistanceRatio;

                // update image
                UpdateImageScale(scaleFactor);
                UpdateImagePosition(translationDelta);
            }
        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // get drag vector
            Point translationDelta = new Point(e.HorizontalChange, e.VerticalChange);

            // check bounds
            if (IsDragValid(1, translationDelta))
            {
                // update image
                UpdateImagePosition(translationDelta);
            }
        }

        private void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // reset image to initial state
            ResetImagePosition();
            NextImg_Click(sender, e);
        }

        /// <summary>
        /// For each finger, scales the image origin's offset from the old finger position by the
        /// scale factor and places the result relative to the new finger position. The two results
        /// are averaged and the current position is subtracted. Example: origin (0,0), fingers
        /// unchanged at (100,100) and (200,200), factor 2. The results are (-100,-100) and
        /// (-200,-200), their average is (-150,-150), and the delta is (-150,-150).
        /// </summary>
        Point GetTranslationDelta(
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

            return new Point(
              newPos.X - currentPosition.X,
              newPos.Y - currentPosition.Y);
        }

        /// <summary>
        /// Zoom steps multiply, so successive pinch steps compose.
        /// </summary>
        void UpdateImageScale(double scaleFactor)
        {
            TotalImageScale *= scaleFactor;
            ApplyScale();
        }

        /// <summary>
        /// Needs ImgZoom's RenderTransform to be a CompositeTransform, or the cast throws.
        /// </summary>
        void ApplyScale()
        {
            ((CompositeTransform)ImgZoom.RenderTransform).ScaleX = TotalImageScale;
            ((CompositeTransform)ImgZoom.RenderTransform).ScaleY = TotalImageScale;
        }

        /// <summary>
        /// Clamps the translation so that the scaled image covers its frame: X and Y stay at or
        /// below 0 and at or above the size minus the size times the scale. Example: a width of 480
        /// at scale 2 allows X from -480 to 0.
        /// </summary>
        void UpdateImagePosition(Point delta)
        {
            Point newPosition =
              new Point(ImagePosition.X + delta.X, ImagePosition.Y + delta.Y);

            // check to see if outside of picture bondaries
            if (newPosition.X > 0)
            {
                newPosition.X = 0;
            }
            if (newPosition.Y > 0)
            {
                newPosition.Y = 0;
            }

            if (ImgZoom.ActualWidth * TotalImageScale + newPosition.X < ImgZoom.ActualWidth)
            {
                newPosition.X = ImgZoom.ActualWidth - ImgZoom.ActualWidth * TotalImageScale;
            }

            if (ImgZoom.ActualHeight * TotalImageScale + newPosition.Y < ImgZoom.ActualHeight)
            {
                newPosition.Y = ImgZoom.ActualHeight - ImgZoom.ActualHeight * TotalImageScale;
            }

            // store for next touch event
            ImagePosition = newPosition;

            // apply translation
            ApplyPosition();
        }

        void ApplyPosition()
        {
            ((CompositeTransform)ImgZoom.RenderTransform).TranslateX = ImagePosition.X;
            ((CompositeTransform)ImgZoom.RenderTransform).TranslateY = ImagePosition.Y;
        }

        /// <summary>
        /// Returns to scale 1 with no translation and applies both.
        /// </summary>
        void ResetImagePosition()
        {
            TotalImageScale = 1.0;
            ImagePosition = new Point(0, 0);

            ApplyScale();
            ApplyPosition();
        }

        /// <summary>
        /// Unlike UpdateImagePosition, which clamps, this rejects a drag whole if it would leave
        /// the bounds. Example: at scale 1 the only allowed position is (0,0), so any drag that
        /// moves at all is rejected.
        /// </summary>
        bool IsDragValid(double scaleDelta, Point translateDelta)
        {
            // check drag bounds
            if ((ImagePosition.X + translateDelta.X) > 0)
            {
                return false;
            }

            if ((ImagePosition.Y + translateDelta.Y) > 0)
            {
                return false;
            }

            if (
              (ImgZoom.ActualWidth * TotalImageScale * scaleDelta)
              + (ImagePosition.X + translateDelta.X) < ImgZoom.ActualWidth)
            {
                return false;
            }

            if (
              (ImgZoom.ActualHeight * TotalImageScale * scaleDelta)
              + (ImagePosition.Y + translateDelta.Y) < ImgZoom.ActualHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts a step only if the resulting total zoom stays between 1 and MAX_IMAGE_ZOOM.
        /// Example: a total of 4.8 times a step of 1.1 gives 5.28, so the step is rejected.
        /// </summary>
        bool IsScaleValid(double scaleDelta)
        {
            if ((TotalImageScale * scaleDelta) < 1.0)
                return false;

            if ((TotalImageScale * scaleDelta) > MAX_IMAGE_ZOOM)
                return false;

            return true;
        }


        /// <summary>
        /// Shows the text on the tray indicator; pi must already be set by
        /// PhoneApplicationPage_Loaded.
        /// </summary>
        private void ShowBusyAnimation(string text)
        {
            pi.Text = text;
            pi.IsVisible = true;
        }
        private void HideBusyAnimation()
        {
            pi.Text = "";
            pi.IsVisible = false;
        }
        /// <summary>
        /// The default back navigation is always cancelled and GoBack is called explicitly. When
        /// the warning is on, it is called only after confirmation; the prompt blocks until
        /// answered, and result 1 is "Yes".
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (warnOnExit == "True")
            {
                int? result;
                var ExitCheck = Guide.BeginShowMessageBox(
                    "Exit Image Search?",
                    "Are you sure you want to exit?, you can disable this warning message in settings ",
                    new string[] { "Cancel", "Yes" },
                    0,
                    MessageBoxIcon.None,
                    null, null);
                ExitCheck.AsyncWaitHandle.WaitOne();
                result = Guide.EndShowMessageBox(ExitCheck);
                if (result == 1)
                {
                    e.Cancel = true;
                    NavigationService.GoBack();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Stops the slide show timer while the page is hidden and re-enables the idle detection
        /// that OnNavigatedTo turned off. SlideShowActive stays set, which makes OnNavigatedTo
        /// resume the slide show on return.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);       // Always call the base.
            timer.Stop();
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
        }


    }
}
