/*
 * Sets up the IEServices page: its WebClients, background workers and timers, the settings reload
 * on each navigation, and pinch, drag and double-tap handling for the canvas image. WC1 reports
 * page text to DownloadStringDataCompleted and image streams to DownLoadFileData, while WC2 serves
 * only DownLoadSingleFileData. Zoom and pan are kept in TotalImageScale and ImagePosition and
 * written into the image's CompositeTransform. Scale is held between 1 and MAX_IMAGE_ZOOM, and the
 * offset is kept so the scaled image still covers its box. Leaving the page stops every timer, and
 * the back key can ask for confirmation before the shared image lists are cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using WebPictureViewer.Classes;

namespace WebPictureViewer
{
    public partial class IEServices : PhoneApplicationPage
    {
        private const double MAX_IMAGE_ZOOM = 5d;
        private Point _oldFinger1;
        private Point _oldFinger2;
        private double _oldScaleFactor;
        private BackgroundWorker backgroundWorkerDownloadImage;
        private BackgroundWorker backgroundWorkerDownloadString;
        private ProgressIndicator pi;
        /// <summary>
        /// The last image shown on the canvas; save and the fit and actual-size items reuse it.
        /// </summary>
        private ImageSource CanvasImageSource;
        private int imageLoadCount;
        private bool IELaunched;
        private int DownloadMsgCnt;
        private bool PivotLocked;
        private bool SlideShowActive;
        private bool ImageFitToScreen;
        /// <summary>
        /// One-shot paging requests from the app-bar handlers, read and cleared by
        /// backgroundWorkerDownloadImage_DoWork.
        /// </summary>
        private bool L1LoadPrev;
        private bool L2LoadPrev;
        private bool L1LoadNext;
        private bool L2LoadNext;
        private bool CancelDownload;
        private int CurrentImageHeight;
        private int CurrentImageWidth;
        /// <summary>
        /// Auto-scroll limits and current offsets, shared by the four scroll stages.
        /// </summary>
        private double scHeight;
        private double scWidth;
        private double scCurrHeight;
        private double scCurrWidth;
        private bool LoadNext;
        private bool LoadPrev;
        /// <summary>
        /// Cumulative pinch scale and pan offset, reset to 1 and the origin for each new canvas
        /// image.
        /// </summary>
        private double TotalImageScale = 1d;
        private Point ImagePosition = new Point(0d, 0d);
        /// <summary>
        /// With two separate clients, a single image can load on WC2 while WC1 is busy with a batch
        /// or a page.
        /// </summary>
        private WebClient WC1 = new WebClient();
        private WebClient WC2 = new WebClient();
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        private string dataConnectionType = "";
        private string connectionType = "";
        private string favoriteLoading = "";
        private string warnOnExit = "True";
        private string launchWebsite = "";
        private string isLaunchSiteonLoad = "False";
        private string autoScroll = "True";
        private int slideShowCount = 10;
        /// <summary>
        /// The slide-show timer. The four scroll timers below run the auto-scroll stages in turn.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        private DispatcherTimer ScrollHtimer = new DispatcherTimer();
        private DispatcherTimer ScrollVtimer = new DispatcherTimer();
        private DispatcherTimer ScrollHLtimer = new DispatcherTimer();
        private DispatcherTimer ScrollVUtimer = new DispatcherTimer();
        private static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Wires the WebClient completions and timer ticks once per page instance. The 100 ms
        /// scroll intervals are replaced by 10 ms when each stage starts, and the 10-second
        /// slide-show interval by the stored setting.
        /// </summary>
        public IEServices()
        {
            InitializeComponent();
            WC1.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadStringDataCompleted);
            WC1.OpenReadCompleted += new OpenReadCompletedEventHandler(DownLoadFileData);
            WC2.OpenReadCompleted += new OpenReadCompletedEventHandler(DownLoadSingleFileData);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(10);
            ScrollHtimer.Tick += new EventHandler(ScrollHtimer_Tick);
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollVtimer.Tick += new EventHandler(ScrollVtimer_Tick);
            ScrollVtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollHLtimer.Tick += new EventHandler(ScrollHLtimer_Tick);
            ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(100);
            ScrollVUtimer.Tick += new EventHandler(ScrollVUtimer_Tick);
            ScrollVUtimer.Interval = TimeSpan.FromMilliseconds(100);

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

            // The shared worker in MasterData is created only once across page instances and wired
            // to handlers on MasterData.
            if (MasterData.backgroundWorker == null)
            {
                MasterData.backgroundWorker = new BackgroundWorker();
                MasterData.backgroundWorker.DoWork += new DoWorkEventHandler(MasterData.backgroundWorker_DoWork);
                MasterData.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MasterData.backgroundWorker_RunWorkerCompleted);
                MasterData.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(MasterData.backgroundWorker_ProgressChanged);
            }
        }

        /// <summary>
        /// Rereads settings each time the page is shown, so values saved on the settings page take
        /// effect on return.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (settings.Contains("WarnOnExit"))
            {
                settings.TryGetValue("WarnOnExit", out warnOnExit);
            }
            else
            {
                warnOnExit = "True";
            }

            if (settings.Contains("AutoScroll"))
            {
                settings.TryGetValue("AutoScroll", out autoScroll);
            }

            if (settings.Contains("SlideShowCount"))
            {
                settings.TryGetValue("SlideShowCount", out slideShowCount);
            }

            if (settings.Contains("DataConnectionType"))
            {
                settings.TryGetValue("DataConnectionType", out dataConnectionType);
                if (dataConnectionType == "WifiOnly") { dataConnectionType = "Wireless80211"; }
                if (dataConnectionType == "CellularOnly") { dataConnectionType = "MobileBroadband"; }
            }
            else
            {
                dataConnectionType = "WifiOrCellular";
            }

            // A slide show that was running when the page was left resumes with the next image;
            // OnNavigatedFrom had stopped its timer.
            if (SlideShowActive)
            {
                SlideShowImg();
                timer.Start();
                timer.Interval = TimeSpan.FromSeconds(slideShowCount);
            }
            timer.Interval = TimeSpan.FromSeconds(slideShowCount);

            if (IELaunched)
            {
                IELaunched = false;
            }
        }

        /// <summary>
        /// fades the canvas image in or out, auto scroll starts when the fade is complete
        /// </summary>
        private void CreateFadeInOutAnimation(double from, double to)
        {
            // Stops any auto scroll left from the previous image before fading the new one in over
            // one second.
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
            ScrollHtimer.Stop();

            Storyboard sb = new Storyboard();
            sb.Completed += new EventHandler(sb_Completed);
            DoubleAnimation fade = new DoubleAnimation();
            fade.From = from;
            fade.To = to;
            fade.Duration = new Duration(TimeSpan.FromSeconds(1));
            Storyboard.SetTarget(fade, ImgZoom);
            Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));
            sb.Children.Add(fade);
            sb.Begin();
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            if (autoScroll == "True")
            {
                AutoScroll();
            }
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Records both finger positions relative to the image and resets the ratio baseline,
            // since DistanceRatio is measured from the start of the pinch.
            _oldFinger1 = e.GetPosition(ImgZoom, 0);
            _oldFinger2 = e.GetPosition(ImgZoom, 1);
            _oldScaleFactor = 1;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            // DistanceRatio is cumulative from the start of the pinch, so dividing by the previous
            // ratio gives the step since the last event. Example: ratios of 1.2 and then 1.5 give
            // a step of 1.25.
            double scaleFactor = e.DistanceRatio / _oldScaleFactor;
            // A step that would take the total scale below 1 or above 5 is ignored, and the finger
            // and ratio baselines are left unchanged.
            if (!IsScaleValid(scaleFactor))
            {
                return;
            }

            Point currentFinger1 = e.GetPosition(ImgZoom, 0);
            Point currentFinger2 = e.GetPosition(ImgZoom, 1);

            Point translationDelta = GetTranslationDelta(currentFinger1, currentFinger2, _oldFinger1, _oldFinger2, ImagePosition, scaleFactor);

            _oldFinger1 = currentFinger1;
            _oldFinger2 = currentFinger2;
            _oldScaleFactor = e.DistanceRatio;

            UpdateImageScale(scaleFactor);
            UpdateImagePosition(translationDelta);
        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
        }

        /// <summary>
        /// A drag applies only if the image still covers its box after the move; the 1 passed in
        /// means no scale change.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            Point translationDelta = new Point(e.HorizontalChange, e.VerticalChange);
            if (IsDragValid(1, translationDelta))
            {
                UpdateImagePosition(translationDelta);
            }
        }

        /// <summary>
        /// A double tap resets the zoom and moves on to the next image.
        /// </summary>
        private void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            ResetImagePosition();
            NextImg_Click(sender, e);
        }

        /// <summary>
        /// computes the translation needed to keep the image centered between the two fingers
        /// </summary>
        private Point GetTranslationDelta(Point currentFinger1, Point currentFinger2, Point oldFinger1, Point oldFinger2, Point currentPosition, double scaleFactor)
        {
            // Each finger's old offset from the image origin is scaled and reapplied from the
            // finger's new position, and the average of the two results is the new origin.
            // Example: fingers held at (100,0) and (200,0) with origin (0,0) and scale 2 give
            // (-100,0) and (-200,0), averaging to (-150,0). The midpoint at 150 therefore stays
            // under the fingers.
            Point newPos1 = new Point(currentFinger1.X + (currentPosition.X - oldFinger1.X) * scaleFactor,
                                      currentFinger1.Y + (currentPosition.Y - oldFinger1.Y) * scaleFactor);
            Point newPos2 = new Point(currentFinger2.X + (currentPosition.X - oldFinger2.X) * scaleFactor,
                                      currentFinger2.Y + (currentPosition.Y - oldFinger2.Y) * scaleFactor);
            Point newPos = new Point((newPos1.X + newPos2.X) / 2, (newPos1.Y + newPos2.Y) / 2);
            return new Point(newPos.X - currentPosition.X, newPos.Y - currentPosition.Y);
        }

        private void UpdateImageScale(double scaleFactor)
        {
            TotalImageScale *= scaleFactor;
            ApplyScale();
        }

        private void ApplyScale()
        {
            ((CompositeTransform)ImgZoom.RenderTransform).ScaleX = TotalImageScale;
            ((CompositeTransform)ImgZoom.RenderTransform).ScaleY = TotalImageScale;
        }

        private void UpdateImagePosition(Point delta)
        {
            // Clamps the offset so the scaled image always covers its box: it is never positive,
            // and never so negative that the right or bottom edge comes inside. Example: width 480
            // at scale 2 allows X from -480 to 0.
            Point newPosition = new Point(ImagePosition.X + delta.X, ImagePosition.Y + delta.Y);

            if (newPosition.X > 0) newPosition.X = 0;
            if (newPosition.Y > 0) newPosition.Y = 0;

            if ((ImgZoom.ActualWidth * TotalImageScale) + newPosition.X < ImgZoom.ActualWidth)
            {
                newPosition.X = ImgZoom.ActualWidth - (ImgZoom.ActualWidth * TotalImageScale);
            }

            if ((ImgZoom.ActualHeight * TotalImageScale) + newPosition.Y < ImgZoom.ActualHeight)
            {
                newPosition.Y = ImgZoom.ActualHeight - (ImgZoom.ActualHeight * TotalImageScale);
            }

            ImagePosition = newPosition;
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            ((CompositeTransform)ImgZoom.RenderTransform).TranslateX = ImagePosition.X;
            ((CompositeTransform)ImgZoom.RenderTransform).TranslateY = ImagePosition.Y;
        }

        private void ResetImagePosition()
        {
            TotalImageScale = 1;
            ImagePosition = new Point(0, 0);
            ApplyScale();
            ApplyPosition();
        }

        private bool IsDragValid(double scaleDelta, Point translateDelta)
        {
            // Applies the same bounds as UpdateImagePosition, but rejects the move instead of
            // clamping it.
            if (ImagePosition.X + translateDelta.X > 0 || ImagePosition.Y + translateDelta.Y > 0)
            {
                return false;
            }

            if ((ImgZoom.ActualWidth * TotalImageScale * scaleDelta) + (ImagePosition.X + translateDelta.X) < ImgZoom.ActualWidth)
            {
                return false;
            }

            if ((ImgZoom.ActualHeight * TotalImageScale * scaleDelta) + (ImagePosition.Y + translateDelta.Y) < ImgZoom.ActualHeight)
            {
                return false;
            }

            return true;
        }

        private bool IsScaleValid(double scaleDelta)
        {
            return (TotalImageScale * scaleDelta >= 1) && (TotalImageScale * scaleDelta <= MAX_IMAGE_ZOOM);
        }

        private void ShowBusyAnimation(string text)
        {
            // Writes to pi, which PhoneApplicationPage_Loaded assigns.
            pi.Text = text;
            pi.IsVisible = true;
        }

        private void HideBusyAnimation(string senderFunction)
        {
            pi.Text = "";
            pi.IsVisible = false;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Stops the slide show and auto scroll so their ticks do not run while another page is
            // shown. SlideShowActive stays set so OnNavigatedTo can resume the show.
            timer.Stop();
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
            ScrollHtimer.Stop();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // The confirmation blocks on the Guide message box. Yes, at index 1, clears the shared
            // lists and lets the back navigation go ahead; any other answer cancels it.
            if (warnOnExit == "True")
            {
                var result = Guide.BeginShowMessageBox("Exit IE Buddy?", "Are you sure you want to exit?, you can disable this warning message in settings ",
                         new List<string> { "Cancel", "Yes" }, 0,
                         MessageBoxIcon.None, null, null);
                result.AsyncWaitHandle.WaitOne();
                int? choice;
                choice = Guide.EndShowMessageBox(result);
                if (choice == 1 && choice.HasValue)
                {
                    MasterData.MyImage.Clear();
                    MasterData.MyImageL1.Clear();
                    MasterData.MyImageL2.Clear();
                    MasterData.DisplayImageL0.Clear();
                    MasterData.DisplayImageL1.Clear();
                    MasterData.DisplayImageL2.Clear();
                    return;
                }
                e.Cancel = true;
                return;
            }

            MasterData.MyImage.Clear();
            MasterData.MyImageL1.Clear();
            MasterData.MyImageL2.Clear();
            MasterData.DisplayImageL0.Clear();
            MasterData.DisplayImageL1.Clear();
            MasterData.DisplayImageL2.Clear();
        }

        /// <summary>
        /// Loads a bookmarked site that requires a user id and password into the browser
        /// </summary>
        private void LoadPassworddSites()
        {
            // Fetches the bookmark page on a new WebClient with the stored credentials and passes
            // the HTML to the browser as a string, so the browser displays it without requesting
            // the address itself.
            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
            wc.Credentials = new NetworkCredential(MasterData.SelectedBookmarkUserid, MasterData.SelectedBookmarkPassword);
            wc.DownloadStringAsync(new Uri(MasterData.SelectedBookmark));
        }

        private void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // e.Result throws when the request failed, and that ends in the message box.
                MyBrowser.NavigateToString(e.Result);
            }
            catch
            {
                MessageBox.Show("web error");
            }
        }

        private void GotoPage2_click(object sender, RoutedEventArgs e)
        {
            MainPivot.SelectedItem = ThumpPivot1;
        }

        private void HomeBut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PivotLocked)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    var MenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                    MenuItem.Text = "lock screen";
                }

                if (!MainPivot.IsLocked)
                {
                    MainPivot.SelectedItem = IEPivot;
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
