/*
 * Holds the app's shared state as static fields that pages read and write directly, with no
 * locking. Bookmarks are kept twice: the BookMarks lists are the stored model, and the
 * DisplayBookMarks collections are bindable copies that the populate methods rebuild from them,
 * sorted by name. A page that changes MyBookMarks calls PouplateBookMarks afterwards so the bound
 * list matches. Bookmarks are identified by their creation timestamp, which the search methods
 * match as formatted text to find an item's index in either list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows;
using System.Linq;
namespace WebPictureViewer
{
    public class MasterData
    {
        public static string AppRunStats = "";
        public static ObservableCollection<DisplayWebImages> DisplayImageL0 = new ObservableCollection<DisplayWebImages>();
        public static ObservableCollection<DisplayWebImages> DisplayImageL1 = new ObservableCollection<DisplayWebImages>();
        public static ObservableCollection<DisplayWebImages> DisplayImageL2 = new ObservableCollection<DisplayWebImages>();
        /// <summary>
        /// Bindable, name-sorted copy of MyBookMarks that PouplateBookMarks clears and refills in
        /// place; FavoritesPage binds its list to this collection and removes entries from it on
        /// delete.
        /// </summary>
        public static ObservableCollection<DisplayBookMarks> DispBookMarks = new ObservableCollection<DisplayBookMarks>();
        /// <summary>
        /// Bindable copy of MyRSSBookMarks, rebuilt by PouplateRSSBookMarks.
        /// </summary>
        public static ObservableCollection<DisplayBookMarks> DispRSSBookMarks = new ObservableCollection<DisplayBookMarks>();
        public static ObservableCollection<DisplayWebLinks> DispLinks = new ObservableCollection<DisplayWebLinks>();
        public static BackgroundWorker backgroundWorker;
        public static bool IsTrialMode = false;
        public static string Webaddress = "";
        public static bool DownloadComplete = true;
        public static bool DownloadStringComplete = false;
        public static int DownloadCount = 0;
        public static string PageTitle = "";
        public static string DownloadUrl = "";
        public static string CurrentUrl = "";
        public static string ImageUrl = "";
        public static string PageUrl = "";
        public static string DownloadStringData = "";
        public static bool DownloadStringResult = false;
        public static bool BrowserBackButtonPressed = false;
        public static int URLLevel = 0;
        public static int ClickedImagedList = 0;
        public static int AdrCnt = 0;
        public static int DisplayImageIndex = 0;
        public static bool IsBookmarkSelected = false;
        public static bool IsWebClientBusy = false;
        public static bool ExtractImages = false;
        public static string RSSUrl = "";
        public static string SelectedBookmark = "";
        public static string SelectedBookmarkUserid = "";
        public static string SelectedBookmarkPassword = "";
        public static int L1ImagePointer = 0;
        public static int L2ImagePointer = 0;
        public static int L3ImagePointer = 0;
        public static int L1ImageLowerPointer = 0;
        public static int L1ImageUpperPointer = 0;
        public static int L2ImageLowerPointer = 0;
        public static int L2ImageUpperPointer = 0;
        public static bool IsSecTileUpdateUrlSelected = false;
        public static string SecTileUpdateUrl = "";
        public static bool IsThirdTileUpdateUrlSelected = false;
        public static string ThirdTileUpdateUrl = "";
        public static bool IsFourthTileUpdateUrlSelected = false;
        public static string FourthTileUpdateUrl = "";
        public static bool IsMainTileUpdateUrlSelected = false;
        public static string MainTileUpdateUrl = "";
        public static bool OnLaunchHomePageUrlSelected = false;
        public static string OnLaunchHomePageUpdateUrl = "";
        public static bool IsOnLaunchHomePageUrlButtonClick = false;
        public static bool IsMainTileUpdateUrlButtonClick = false;
        public static bool IsSecTileUpdateUrlButtonClick = false;
        public static bool IsThirdTileUpdateUrlButtonClick = false;
        public static bool IsFourthTileUpdateUrlButtonClick = false;
        public static Stack<Uri> history = new Stack<Uri>();
        public static Uri current = null;
        public static List<ImageAttributes> MyImage = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageUnique = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageL1 = new List<ImageAttributes>();
        public static List<ImageAttributes> MyImageL2 = new List<ImageAttributes>();
        public static List<string> ImageAddress = new List<string>();
        public static List<string> PageAddress = new List<string>();
        /// <summary>
        /// Stored bookmark list in insertion order; its entries are what the edit and delete
        /// lookups index into, and PouplateBookMarks adds a default entry when it is empty.
        /// </summary>
        public static List<BookMarks> MyBookMarks = new List<BookMarks>();
        public static List<BookMarks> MyRSSBookMarks = new List<BookMarks>();
       

       /// <summary>
       /// Clears DispBookMarks and refills it with one display entry per bookmark in name order,
       /// copying each field. When MyBookMarks is empty, a weather service bookmark is first added
       /// to the stored list itself, so the displayed list is not empty and the seed stays in
       /// MyBookMarks.
       /// </summary>
       public static void PouplateBookMarks()
        {
           DispBookMarks.Clear();
           int idx = 0;
           DisplayBookMarks DispBk = new DisplayBookMarks();
           if (MyBookMarks.Count == 0 )
           {
               BookMarks BkMarks = new BookMarks
               {
                   BookMarkCreateTS = DateTime.Now,
                   BookMarkUrl = @"http://graphical.weather.gov/",
                   BookMarkUlrUserid = "",
                   BookMarkUrlPwd = "",
                   BookMarkName = "National Weather Service"

               };
               MyBookMarks.Add(BkMarks);
           }

            // OrderBy is stable and leaves MyBookMarks in its own order; only the display copy is
            // sorted, so the same bookmark has different indexes in the two lists and lookups must
            // go by timestamp.
            var DisplayData = MyBookMarks.OrderBy(d => d.BookMarkName);
          foreach (BookMarks bookmark in DisplayData)
          {
              // The entry is added before its fields are copied, so if copying fails a message is
              // shown, the partly filled entry stays, and the loop continues with the next
              // bookmark.
              try
              {
                  DispBookMarks.Add(new DisplayBookMarks());
                  // The entry just added is always the last one.
                  idx = DispBookMarks.Count - 1;
                  DispBookMarks[idx].DisplayBookMarkCreateTS = bookmark.BookMarkCreateTS;
                  DispBookMarks[idx].DisplayBookMarkName = bookmark.BookMarkName;
                  DispBookMarks[idx].DisplayBookMarkUlrUserid = bookmark.BookMarkUlrUserid;
                  DispBookMarks[idx].DisplayBookMarkUrl = bookmark.BookMarkUrl;
                  DispBookMarks[idx].DisplayBookMarkUrlPwd = bookmark.BookMarkUrlPwd;
                  DispBookMarks[idx].DispplayBookMarkUrlIsDefault = bookmark.BookMarkUrlIsDefault;

              }
              catch
              {
                  MessageBox.Show("Error Loading Bookmarks");
              }
          }
       }
       /// <summary>
       /// Same rebuild as PouplateBookMarks for the RSS bookmarks, but with no default entry, so an
       /// empty MyRSSBookMarks gives an empty display list.
       /// </summary>
       public static void PouplateRSSBookMarks()
       {
           DispRSSBookMarks.Clear();
           int idx = 0;
           DisplayBookMarks DispBk = new DisplayBookMarks();
           var DisplayData = MyRSSBookMarks.OrderBy(d => d.BookMarkName);
           foreach (BookMarks bookmark in DisplayData)
           {
               try
               {
                   DispRSSBookMarks.Add(new DisplayBookMarks());
                   idx = DispRSSBookMarks.Count - 1;
                   DispRSSBookMarks[idx].DisplayBookMarkCreateTS = bookmark.BookMarkCreateTS;
                   DispRSSBookMarks[idx].DisplayBookMarkName = bookmark.BookMarkName;
                   DispRSSBookMarks[idx].DisplayBookMarkUlrUserid = bookmark.BookMarkUlrUserid;
                   DispRSSBookMarks[idx].DisplayBookMarkUrl = bookmark.BookMarkUrl;
                   DispRSSBookMarks[idx].DisplayBookMarkUrlPwd = bookmark.BookMarkUrlPwd;
                   DispRSSBookMarks[idx].DispplayBookMarkUrlIsDefault = bookmark.BookMarkUrlIsDefault;

               }
               catch
               {
                   MessageBox.Show("Error Loading Bookmarks");
               }
           }
       }

        public static void ShowLoadingAnimation(string busytext)
        {

        }

        //Method to search in a list for the selected date passed - return the index of the item in list
       public static int SearchL(List<BookMarks> BkList, DateTime passedDate)
       {
           // Both timestamps are formatted with Convert.ToString in the current culture and
           // compared as text, so a value that passed through a query string as text (losing its
           // fraction of a second) still matches. With a pattern showing whole seconds, 10:15:30.2
           // and 10:15:30.9 format alike, so the first such bookmark in list order wins; -1 means
           // no match.
           string posDate = "";
           string passedFormat = "";
           int mypos = -1;
           int idx = 0;
           foreach (BookMarks bookmark in BkList)
           {
               posDate = Convert.ToString(bookmark.BookMarkCreateTS);
               passedFormat = Convert.ToString(passedDate);
               if (posDate == passedFormat)
               {
                   mypos = idx;
                   break;
               }
               idx += 1;
           }
           return mypos;
       }

       //Method to search in a list for the selected date passed - return the index of the item in list
       public static int SearchDispL(ObservableCollection<DisplayBookMarks> BkList, DateTime passedDate)
       {
           // Same text comparison as SearchL, but over a display collection; because that
           // collection is sorted by name, the index returned is only valid for that collection,
           // not for MyBookMarks.
           string posDate = "";
           string passedFormat = "";
           int mypos = -1;
           int idx = 0;
           foreach (DisplayBookMarks bookmark in BkList)
           {
               posDate = Convert.ToString(bookmark.DisplayBookMarkCreateTS);
               passedFormat = Convert.ToString(passedDate);
               if (posDate == passedFormat)
               {
                   mypos = idx;
                   break;
               }
               idx += 1;
           }
           return mypos;
       }

        public static void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
       {

       }

        public static void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
        }

        public static void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           
        }
    }
} 
