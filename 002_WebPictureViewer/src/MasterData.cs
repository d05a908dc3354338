/*
 * Holds shared state for the app's pages as public static fields on a partial static class, so
 * pages can hand values to one another without passing them through navigation. The IEServices
 * page reads and writes most of these fields. They cover download targets and results, busy flags
 * polled by its worker loops, the image lists and paging pointers for each level, and the embedded
 * browser's back stack. No locking guards these fields. The image and page download loops poll
 * flags such as DownloadComplete and DownloadStringComplete on a worker thread, while WebClient
 * and dispatcher callbacks set them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

//shared data among the pages
namespace WebPictureViewer.Classes
{
    public static partial class MasterData
    {
        //hold the scanned Urls in a collection        
        public static string backgroundWorkerMessage = "backgroundWorkerMessage is empty ";
        public static string backgroundWorkerMessage2 = "backgroundWorkerMessage is empty ";
        public static int backgroundWorkerValue = 0;
        public static string BmarkImageOrThumb = "ImageView";
        public static BackgroundWorker backgroundWorker = null;
        public static int BookmarkItemCount = 0;
        public static bool BrowserBackButtonPressed = false;
        public static string BkTitle = "";
        public static string BkUrl = "";
        /// <summary>
        /// Names the list the canvas image was picked from: 1 means DisplayImageL0 and 2 means
        /// DisplayImageL1. Previous, next and the slide show step through that list.
        /// </summary>
        public static int ClickedImagedList = 2;
        public static string ContentDetctionLI = "False";
        public static string ContentDetctionPA = "False";
        public static string ContentDetctionSD = "False";
        public static string ContentDetctionSLA = "False";
        public static int Count1 = 0;
        public static int Count2 = 0;
        public static string CurrentUrl = "";
        public static List<string> CrashList = new List<string>();
        /// <summary>
        /// Handshake for the batch image loop. The worker waits while this is false and dispatches
        /// the next image once a completion handler sets it back to true. It starts true so the
        /// very first pass dispatches at once.
        /// </summary>
        public static bool DownloadComplete = true;
        public static int DataConnectionCount = 0;
        public static string DiskFileSaveName;
        /// <summary>
        /// Position within the list named by ClickedImagedList. The previous and next handlers wrap
        /// it around at both ends.
        /// </summary>
        public static int DisplayImageIndex = 0;
        public static string DownloadStringData;
        /// <summary>
        /// DownloadString spins until DownloadStringComplete becomes true. DownloadStringResult
        /// then tells the string worker's completion handler whether DownloadStringData holds a
        /// page.
        /// </summary>
        public static bool DownloadStringResult;
        public static bool DownloadStringComplete;
        public static string DownloadUrl = "";
        public static int DownloadCount = 0;
        /// <summary>
        /// When this is false, the string worker's completion handler returns without parsing
        /// anything. Callers set it to true before starting that worker when the page should be
        /// scraped for images.
        /// </summary>
        public static bool ExtractImages = false;
        public static System.ComponentModel.BackgroundWorker eventsBackgroundWorker = null;
        public static string FavPageOrBookmark = "";
        public static string ImageUrl = "";
        public static bool ImageFitToScreen = false;
        public static bool IsBookmarkChecked = true;
        public static bool IsBookmarkSelected = false;
        public static bool IsFloodModeActive = false;
        public static bool IsLastXmlFetch = false;
        public static bool IsTemplateModeActive = false;
        public static bool IsTrialMode = false;
        public static bool IsWebClientBusy = false;
        /// <summary>
        /// Lower and upper bounds of the window of MyImageL1 currently shown. The image worker
        /// moves them by imageLoadCount on each load-next or load-prev request, and the L2 pair
        /// does the same for MyImageL2.
        /// </summary>
        public static int L1ImageLowerPointer = 0;
        public static int L1ImageUpperPointer = 0;
        public static int L2ImageLowerPointer = 0;
        public static int L2ImageUpperPointer = 0;
        public static int L3ImageLowerPointer = 0;
        public static int L3ImageUpperPointer = 0;
        public static int L1ImagePointer = 0;
        public static int L2ImagePointer = 0;
        public static int L3ImagePointer = 0;
        /// <summary>
        /// Thumbnail lists bound to the first and second pivot list boxes. Being
        /// ObservableCollections, the list boxes update as the download handler adds items.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<DisplayWebImages> DisplayImageL0 = new System.Collections.ObjectModel.ObservableCollection<DisplayWebImages>();
        public static System.Collections.ObjectModel.ObservableCollection<DisplayWebImages> DisplayImageL1 = new System.Collections.ObjectModel.ObservableCollection<DisplayWebImages>();
        public static System.Collections.ObjectModel.ObservableCollection<DisplayWebImages> DisplayImageL2 = new System.Collections.ObjectModel.ObservableCollection<DisplayWebImages>();

        // Storing Strings  
        public static List<string> mStringList = new List<string>();
        public static Stack<object> MessageStack = new Stack<object>();
        /// <summary>
        /// Raw image links parsed from the latest page, repeats included. ScanUniqueUrl turns them
        /// into MyImageUnique, and CopyLinks then saves that into MyImageL1 or MyImageL2 according
        /// to URLLevel.
        /// </summary>
        public static List<ImageAttributes> MyImage = new List<ImageAttributes>();
        public static List<string> MyFilesCollection = new List<string>();
        public static List<string> MyFilesCollection2 = new List<string>();
        public static List<ImageAttributes> MyImageL0 = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageL1 = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageL2 = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageUnique = new List<ImageAttributes>();
        public static string popUp = "False";
        public static string PageTitle;
        public static string PageUrl = "";
        public static List<function> previousFunctionsCollection = new List<function>();
        public static List<variable> previousVariableCollection = new List<variable>();
        public static ProgressIndicator progressIndicator = new ProgressIndicator();
        /// <summary>
        /// Back stack for the embedded browser. MyBrowser_Navigated pushes the Uri being left, and
        /// Backward_Click pops from it.
        /// </summary>
        public static Stack<Uri> history = new Stack<Uri>();
        public static Uri current;
        public static string searchTemplate = "";
        public static string SelectedBookmark = "";
        /// <summary>
        /// When the user id is non-empty, page and image downloads attach it with the password as a
        /// NetworkCredential, and bookmark loading goes through LoadPassworddSites instead.
        /// </summary>
        public static string SelectedBookmarkPassword = "";
        public static string SelectedBookmarkUserid = "";
        public static string extractedValue = "";
        public static int someIndex = 0;
        public static string sQLiteDataLocation = "isostore:/WebImageBookmarks.sdf";
        public static string[] Substrings1 = new string[0];
        public static string[] Substrings2 = new string[0];
        public static string SheduleBookmarkID = "";
        public static string SheduleBookmarkAdr = "";
        public static int SlideShowIntervalC1 = 3;
        public static int SlideShowIntervalC2 = 3;
        public static int SlideShowIntervalC3 = 3;
        public static string status = "";
        public static string startQuote = "";
        public static string endQuote = "";
        public static TextMessage tm = new TextMessage();
        public static string[] UniqueUrlLocation = new string[20];
        public static string UserCode = "000000000";
        /// <summary>
        /// Decides where a download lands: 0 fills DisplayImageL0 from the entered page, 1 fills
        /// DisplayImageL1 from a thumbnail's link page, and 2 shows a single image on the canvas.
        /// </summary>
        public static int URLLevel = 0;

    }// end of public static class MasterData

}//end of class namespace WebPictureViewer.Classes
