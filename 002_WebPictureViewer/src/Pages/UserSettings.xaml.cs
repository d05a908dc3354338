/*
 * Runs the settings page. When the page is navigated to, it reads saved values from
 * IsolatedStorageSettings.ApplicationSettings, falls back to defaults for missing keys, and sets
 * the radio buttons, toggles, text boxes and time pickers to match. The ignoreCheckBoxEvents flag
 * keeps the Checked/Unchecked handlers from acting on that setup. When the page is left, it writes
 * every control back to ApplicationSettings and also saves a fixed-order list of tile strings as
 * XML in TileImageSettings.txt. Secondary tiles 2 to 4 are pinned or unpinned as soon as their
 * boxes change, and the live tile toggle starts or stops a periodic background task. URL fields
 * can be filled from the favorites page: a button sets a MasterData flag and navigates away, and
 * on return the Loaded handler copies MasterData.SelectedBookmark into the field that asked for
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using System.Windows.Navigation;
using Microsoft.Phone.Scheduler;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;


namespace WebPictureViewer.Pages
     {
      public partial class UserSettings : PhoneApplicationPage
        {
         /// <summary>
         /// Set to true while OnNavigatedTo assigns IsChecked values from stored settings. While it
         /// is true, each Checked/Unchecked handler returns early, so loading the page does not pin
         /// tiles or start agents for changes the user did not make.
         /// </summary>
         private bool ignoreCheckBoxEvents;

         /// <summary>
         /// Shared with the system tray. The constructor reuses an existing indicator or creates
         /// one, and ShowBusyAnimation and HideBusyAnimation only change its text and visibility.
         /// </summary>
         public ProgressIndicator pi;    // progressbar at the top of the app.
         /// <summary>
         /// Set by the Tap handler of either time picker before the picker's own page opens. On
         /// that trip, OnNavigatedFrom skips saving, and on return OnNavigatedTo clears the flag
         /// and skips reloading, so the user's unsaved edits on this page are not overwritten by
         /// stored values.
         /// </summary>
         public Boolean TimePickerClicked;

        // General settings for this isolated storage are stored and read from: IsolatedStorageSettings.ApplicationSettings
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        private ShellTileSchedule SampleTileSchedule = new ShellTileSchedule();

        /// <summary>
        /// Builds the page and makes sure a progress indicator exists. A new one is created hidden
        /// and indeterminate when the system tray has none yet.
        /// </summary>
        public UserSettings()
            {
            InitializeComponent();                            

            #region showing/hiding progress bar at the top of the app when busy..

            pi = SystemTray.ProgressIndicator;
            if (pi == null)
                {
                pi = new ProgressIndicator();
                // Attaching the new indicator to this page is what makes later changes to pi
                // appear in this page's system tray.
                SystemTray.SetProgressIndicator(this, pi);
                pi.IsVisible = false;
                pi.IsIndeterminate = true;
                }
            #endregion
            }

        /// <summary>
        /// Runs when the page appears, including on return from the favorites page. If a bookmark
        /// was picked, it copies MasterData.SelectedBookmark into each URL field whose
        /// ...ButtonClick flag is set. Each flag is tested and cleared on its own. OnNavigatedTo
        /// runs before Loaded, so the picked URL replaces the stored one that OnNavigatedTo just
        /// loaded into the box.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
          {
          if (MasterData.IsBookmarkSelected)
             {
             // Because this is cleared first, a later Loaded with no new pick leaves all URL
             // fields as they are.
             MasterData.IsBookmarkSelected = false;     // so that when  re-entering the page when nothing is selected.

             #region DNS on launch
             if (MasterData.IsOnLaunchHomePageUrlButtonClick)
                {
                MasterData.IsOnLaunchHomePageUrlButtonClick = false;
                // The MasterData copy keeps the pick available elsewhere, while the text box is
                // what UpdateUserSettings saves as LaunchWebsite.
                MasterData.OnLaunchHomePageUpdateUrl = MasterData.SelectedBookmark;
                HomePageWebsite.Text = MasterData.SelectedBookmark;
                }
             #endregion

             #region DMT
             if (MasterData.IsMainTileUpdateUrlButtonClick)
                {
                MasterData.IsMainTileUpdateUrlButtonClick = false;
                // The same hand-off as above, for the main tile URL saved under
                // MainTileUpdateWebsite.
                MasterData.MainTileUpdateUrl = MasterData.SelectedBookmark;
                TextBoxMainTileWebsite.Text = MasterData.SelectedBookmark;
                }
             #endregion

             #region DST
             if (MasterData.IsSecTileUpdateUrlButtonClick)
                {
                MasterData.IsSecTileUpdateUrlButtonClick = false;
                // The same hand-off, for the tile 2 URL saved under SecTileUpdateWebsite.
                MasterData.SecTileUpdateUrl = MasterData.SelectedBookmark;
                TextBoxSecTileWebsite.Text = MasterData.SelectedBookmark;
                }
             #endregion

             #region DTT
             if (MasterData.IsThirdTileUpdateUrlButtonClick)
                {
                MasterData.IsThirdTileUpdateUrlButtonClick = false;
                MasterData.ThirdTileUpdateUrl = MasterData.SelectedBookmark;
                TextBoxThirdTileWebsite.Text = MasterData.SelectedBookmark;
                }
             #endregion

             #region DFT
             if (MasterData.IsFourthTileUpdateUrlButtonClick)
                {
                MasterData.IsFourthTileUpdateUrlButtonClick = false;
                MasterData.FourthTileUpdateUrl = MasterData.SelectedBookmark;
                TextBoxFourthTileWebsite.Text = MasterData.SelectedBookmark;
                }
             #endregion
             }
          }

     
        /// <summary>
        /// Cancels the default back handling and navigates back explicitly. OnNavigatedFrom still
        /// runs on that navigation and saves the settings.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
          {
          e.Cancel = true;
          NavigationService.GoBack();
          }


        /// <summary>
        /// Saves everything each time the page is left, including when going to the favorites page,
        /// unless the navigation is to a time picker page.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
             {
              // a workaround showing basic dateTimePicker to not call new page build if the user exits by mistake the time input
              if (TimePickerClicked) return;    // if new page is the time picker one, return and not save anything.

              ShowBusyAnimation("Saving settings...");
              // Passing false stores "False" as the toast entry of the tile list written to
              // TileImageSettings.txt.
              UpdateUserSettings(false);
              HideBusyAnimation();
              }
          
        /// <summary>
        /// Reloads the page from stored settings on every arrival except the return from a time
        /// picker page.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
          {
           base.OnNavigatedTo(e);

           // The run-now button is hidden and disabled before the early return, so it stays hidden
           // even when UnFreezeControls later enables it.
           RunAgentNow.Visibility = System.Windows.Visibility.Collapsed;
           RunAgentNow.IsEnabled = false;

          // a workaround showing basic dateTimePicker to not call new page build if the user exits by mistake the time input
          if (TimePickerClicked)
             {
             // Clearing the flag here makes the next normal arrival reload the settings. On this
             // return, the controls keep the user's edits plus the newly picked time.
             TimePickerClicked = false;
             return;
             }

          // The tile check boxes show which secondary tiles are pinned right now, found by the
          // TileID value in each tile's navigation URI, not by a stored setting. These assignments
          // come before ignoreCheckBoxEvents is set. Any Checked/Unchecked handler they raise
          // finds the tile state already matching, so it creates or deletes nothing.
          ShellTile ActiviteTile2 = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=2"));
          checkBoxTile2.IsChecked = (ActiviteTile2 == null) ? false : true;


          ShellTile ActiviteTile3 = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=3"));
          checkBoxTile3.IsChecked = (ActiviteTile3 == null) ? false : true;


          ShellTile ActiviteTile4 = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=4"));
          checkBoxTile4.IsChecked = (ActiviteTile4 == null) ? false : true;


          // From here on, setting controls must not trigger handler side effects such as starting
          // agents. The flag is cleared again at the end of this method.
          ignoreCheckBoxEvents = true;

          // These locals hold the defaults used when a key is missing. An empty string falls
          // through to the default branch of the matching switch below.
          string stDataConnectionType = "";
          string stFavoriteLoading = "";
          string stWarnOnExt = "";
          // Numeric defaults are 20 images, 25 search images and 0 slides. A slide count of 0 has
          // no button, so it selects the 10-slide button.
          int iImageLoadCount = 20;
          int iBingImageLoadCount = 25;
          int iLiveTileUpdFreq = 30;

          string stAutoLaunchIE = "";
          string stAutoScroll = "";
          string stLiveTileOnOff = "";
          string stBingSaftey = "";
          int iSlideShowCount = 0;
          string stDisplaySecTile = "";
          string stDisplayThirdTile = "";
          string stDisplayFourthTile = "";
          string stEnableMainTileUpd = "";


          string stDNS = "";
          string stDMT = "";
          string stDST = "";
          string stDTT = "";
          string stDFT = "";
          string stLaunchWebsite = "";
          string stLaunchSonLoad = "";


          string StDFromTime = "";
          string StDToTime = "";

          if (settings.Contains("DataConnectionType"))
            {
            settings.TryGetValue<string>("DataConnectionType", out stDataConnectionType);
            }

          // The times are stored as current-culture strings, so Convert.ToDateTime reads them back
          // in the same culture. Missing keys give a window from 10 hours before now to 10 hours
          // after: opened at 12:00, the pickers show 02:00 and 22:00. If parsing the from-time
          // throws, the to-time assignment is skipped as well, and both pickers keep their
          // previous values.
          try
            {
            if (settings.Contains("TileUpdateFromTime"))
               {
               settings.TryGetValue<string>("TileUpdateFromTime", out StDFromTime);
               updFromTime.Value = Convert.ToDateTime(StDFromTime);

               }
            else   updFromTime.Value = DateTime.Now.AddHours(-10);

            if (settings.Contains("TileUpdateToTime"))
               {
               settings.TryGetValue<string>("TileUpdateToTime", out StDToTime);
               updToTime.Value = Convert.ToDateTime(StDToTime);

               }
            else   updToTime.Value = DateTime.Now.AddHours(10);

            }

          catch(Exception eTime)
             {
             }


          if (settings.Contains("FavoriteLoading"))
             {
             settings.TryGetValue<string>("FavoriteLoading", out stFavoriteLoading);
             }

          // Read as int, matching the int values UpdateUserSettings writes for 10, 20 or 30.
          if (settings.Contains("ImageLoadCount"))
             {
             settings.TryGetValue<int>("ImageLoadCount", out iImageLoadCount);
             }

          if (settings.Contains("BingImageLoadCount"))
             {
             // Read as int, matching the int values 10, 25 or 50 written on save.
             settings.TryGetValue<int>("BingImageLoadCount", out iBingImageLoadCount);
             }

          if (settings.Contains("AutoLaunchIE"))
             {
             settings.TryGetValue<string>("AutoLaunchIE", out stAutoLaunchIE);
             }

          if (settings.Contains("AutoScroll"))
             {
             settings.TryGetValue<string>("AutoScroll", out stAutoScroll);
             }

          if (settings.Contains("LiveTileOnOff"))
            {
            settings.TryGetValue<string>("LiveTileOnOff", out stLiveTileOnOff);
            }

          if (settings.Contains("BingSaftey"))
             {
             settings.TryGetValue<string>("BingSaftey", out stBingSaftey);
             }

          if (settings.Contains("SlideShowCount"))
             {
             // Read as int, matching the int values 5, 10, 15 or 30 written on save.
             settings.TryGetValue<int>("SlideShowCount", out iSlideShowCount);
             }

          if (settings.Contains("DisplaySecTile"))
             {
             settings.TryGetValue<string>("DisplaySecTile", out stDisplaySecTile);
             }

          if (settings.Contains("DisplayThirdTile"))
             {
             settings.TryGetValue<string>("DisplayThirdTile", out stDisplayThirdTile);
             }

          if (settings.Contains("DisplayFourthTile"))
             {
             settings.TryGetValue<string>("DisplayFourthTile", out stDisplayFourthTile);
             }

          if (settings.Contains("LiveTileUpdFreq"))
             {
             settings.TryGetValue<int>("LiveTileUpdFreq", out iLiveTileUpdFreq);
             }

          if (settings.Contains("WarnOnExit"))
             {
             settings.TryGetValue<string>("WarnOnExit", out stWarnOnExt);
             }

          if (settings.Contains("EnableMainTileUpd"))
             {
             settings.TryGetValue<string>("EnableMainTileUpd", out stEnableMainTileUpd);
             }

          // A missing WarnOnExit key defaults to checked. The "True" in stWarnOnExt then also
          // checks ExitWarn in the block further down.
          if (settings.Contains("WarnOnExit"))
             {
             settings.TryGetValue<string>("WarnOnExit", out stWarnOnExt);
             }
          else
             {
             stWarnOnExt = "True";
             ExitWarn.IsChecked = true;
             }


          // A stored URL is loaded only while the matching MasterData ...UrlSelected flag is
          // false. UpdateUserSettings sets the tile 2, 3, 4 and launch flags back to false on
          // every save.
          if (!MasterData.IsSecTileUpdateUrlSelected)
             {
             if (settings.Contains("SecTileUpdateWebsite"))
                {
                settings.TryGetValue<string>("SecTileUpdateWebsite", out stDST);
                }

             TextBoxSecTileWebsite.Text = stDST;
             }


          if (!MasterData.IsThirdTileUpdateUrlSelected)
             {
             if (settings.Contains("ThirdTileUpdateWebsite"))
                {
                settings.TryGetValue<string>("ThirdTileUpdateWebsite", out stDTT);
                }

             TextBoxThirdTileWebsite.Text = stDTT;

             }

          if (!MasterData.IsFourthTileUpdateUrlSelected)
             {
             if (settings.Contains("FourthTileUpdateWebsite"))
                {
                settings.TryGetValue<string>("FourthTileUpdateWebsite", out stDFT);
                }

             TextBoxFourthTileWebsite.Text = stDFT;

             }

          // The main tile field uses the same rule, under MasterData.IsMainTileUpdateUrlSelected.
          if (!MasterData.IsMainTileUpdateUrlSelected)
             {
             if (settings.Contains("MainTileUpdateWebsite"))
                {
                settings.TryGetValue<string>("MainTileUpdateWebsite", out stDMT);
                }

             TextBoxMainTileWebsite.Text = stDMT;

             }

          if (!MasterData.OnLaunchHomePageUrlSelected)
             {
             if (settings.Contains("LaunchWebsite"))
                {
                settings.TryGetValue<string>("LaunchWebsite", out stLaunchWebsite);
                }

             HomePageWebsite.Text = stLaunchWebsite;
             }


          if (settings.Contains("IsLaunchSiteonLoad"))
             {
             settings.TryGetValue<string>("IsLaunchSiteonLoad", out stLaunchSonLoad);
             }


          // Only an exact "True" checks the box. Any other value leaves IsChecked unchanged rather
          // than clearing it.
          if (stLaunchSonLoad == "True")
            {
            LaunchSiteonLoadCheckBox.IsChecked = true;
            }



          // The same rule as LaunchSiteonLoadCheckBox: only an exact "True" changes the box.
          if (stEnableMainTileUpd == "True")
            {
            MainTileUpdCheckBox.IsChecked = true;
            }



          // Unlike the two checks above, both branches assign here, so ExitWarn always matches the
          // stored value.
          if (stWarnOnExt == "True")
            {
            ExitWarn.IsChecked = true;
            }
            
          else
            {
            ExitWarn.IsChecked = false;
            }




          // Each switch maps a stored value back to one radio button, and an unknown or empty
          // value selects the default. For example, with no DataConnectionType key the value is
          // "", which selects WifiOnly.
          switch (stDataConnectionType)
             {
             case "WifiOnly":
                 WifiOnly.IsChecked = true;
                 break;
             case "CellularOnly":
                 CellularOnly.IsChecked = true;
                 break;
             case "WifiOrCellular":
                 WifiOrCellular.IsChecked = true;
                 break;
             default:
                 WifiOnly.IsChecked = true;
                 break;
             }


          // An empty or unknown value for favorite loading selects CanvasAndBrowser.
          switch (stFavoriteLoading)
             {
             case "CanvasOnly":
                 CanvasOnly.IsChecked = true;
                 break;
             case "BrowserOnly":
                 BrowserOnly.IsChecked = true;
                 break;
             case "CanvasAndBrowser":
                 CanvasAndBrowser.IsChecked = true;
                 break;
             default:
                 CanvasAndBrowser.IsChecked = true;
                 break;
                 }

          // Only 10, 20 and 30 have buttons, and any other stored number selects the 10 button. A
          // missing key starts at 20 and so selects the 20 button.
          switch (iImageLoadCount)
            {
            case 10:
                ImageCount1.IsChecked = true;
                break;
            case 20:
                ImageCount2.IsChecked = true;
                break;
            case 30:
                ImageCount3.IsChecked = true;
                break;
            default:
                ImageCount1.IsChecked = true;
                break;
            }

          // The same pattern with 10, 25 and 50. A missing key starts at 25, and any other stored
          // number selects the 10 button.
          switch (iBingImageLoadCount)
            {
            case 10:
                BingImageCount1.IsChecked = true;
                break;
            case 25:
                BingImageCount2.IsChecked = true;
                break;
            case 50:
                BingImageCount3.IsChecked = true;
                break;
            default:
                BingImageCount1.IsChecked = true;
                break;
            }
                      
          // An empty or unknown safety value selects Strict.
          switch (stBingSaftey)
            {
            case "Strict":
                BingSaftey1.IsChecked = true;
                break;
            case "Moderate":
                BingSaftey2.IsChecked = true;
                break;
            case "Off":
                BingSaftey3.IsChecked = true;
                break;
            default:
                BingSaftey1.IsChecked = true;
                break;
                 }


          // The slide counts 5, 10, 15 and 30 have buttons. Anything else, including the 0 used
          // for a missing key, selects the 10 button.
          switch (iSlideShowCount)
            {
            case 5:
                SlideShowCount1.IsChecked = true;
                break;
            case 10:
                SlideShowCount2.IsChecked = true;
                break;
            case 15:
                SlideShowCount3.IsChecked = true;
                break;
            case 30:
                SlideShowCount4.IsChecked = true;
                break;
            default:
                SlideShowCount2.IsChecked = true;
                break;
            }


          // Auto-launch is off unless exactly "True" is stored.
          switch (stAutoLaunchIE)
            {
            case "True":
                IELaunchToggle.IsChecked = true;
                break;
            case "False":
                IELaunchToggle.IsChecked = false;
                break;
            default:
                IELaunchToggle.IsChecked = false;
                break;
                }


          // Auto-scroll is on unless exactly "False" is stored, so a missing key turns it on.
          switch (stAutoScroll)
            {
            case "True":
                AutoScrollToggle.IsChecked = true;
                break;
            case "False":
                 AutoScrollToggle.IsChecked = false;
                break;
            default:
                 AutoScrollToggle.IsChecked = true;
                break;
                }



          // Live tile updates are off unless exactly "True" is stored, and when off the tile
          // controls are disabled through FreezeControls. Because ignoreCheckBoxEvents is still
          // true, no agent is started or stopped here.
          switch (stLiveTileOnOff)
             {
             case "True":
                 LiveTileToggle.IsChecked = true;
                 break;
             case "False":
                 LiveTileToggle.IsChecked = false;
                 FreezeControls();
                 break;
             default:
                 LiveTileToggle.IsChecked = false;
                 FreezeControls();
                 break;
                 }

          ignoreCheckBoxEvents = false;
          }

        /// <summary>
        /// Writes the state of every control to ApplicationSettings, then builds the ordered string
        /// list that SaveLiveTileSettingsToFile stores. setToast becomes the toast entry of that
        /// list. No settings.Save call is made here, so the dictionary changes are kept by
        /// IsolatedStorageSettings when the application closes.
        /// </summary>
        private void UpdateUserSettings(Boolean setToast)
          {
          // Stays empty if no connection button is checked, and that empty string is then written
          // to the tile list.
          string isDataConnectionType = "";

          string stEnableMainTileUpd;
          string stDisplaySecTile;
          string stDisplayThirdTile;
          string stDisplayFourthTile;

          // Each radio group is saved by testing its buttons in turn. If more than one were
          // checked, the last matching if would win.
          if (WifiOnly.IsChecked == true)
            {
            settings["DataConnectionType"] = "WifiOnly";
            isDataConnectionType = "WifiOnly";
            }

          if (CellularOnly.IsChecked == true)
            {
            settings["DataConnectionType"] = "CellularOnly";
            isDataConnectionType = "CellularOnly";
            }

          if (WifiOrCellular.IsChecked == true)
            {
            settings["DataConnectionType"] = "WifiOrCellular";
            isDataConnectionType = "WifiOrCellular";
            }


          if (CanvasOnly.IsChecked == true)
            {
            settings["FavoriteLoading"] = "CanvasOnly";
            }

          if (BrowserOnly.IsChecked == true)
            {
            settings["FavoriteLoading"] = "BrowserOnly";
            }

          if (CanvasAndBrowser.IsChecked == true)
            {
            settings["FavoriteLoading"] = "CanvasAndBrowser";
            }


          // Convert.ToString formats the nullable DateTime in the current culture, which
          // Convert.ToDateTime in OnNavigatedTo reads back. A null picker value gives an empty
          // string.
          settings["TileUpdateFromTime"] = Convert.ToString(updFromTime.Value);
          settings["TileUpdateToTime"] = Convert.ToString(updToTime.Value);

            // Counts are stored as ints, and the values must match the cases in the OnNavigatedTo
            // switches, or a reload selects the default button.
            if (ImageCount1.IsChecked == true)
            {
            settings["ImageLoadCount"] = 10;
            }

            if (ImageCount2.IsChecked == true)
            {
            settings["ImageLoadCount"] = 20;
            }

            if (ImageCount3.IsChecked == true)
            {
            settings["ImageLoadCount"] = 30;
            }

            if (BingImageCount1.IsChecked == true)
            {
            settings["BingImageLoadCount"] = 10;
            }

            if (BingImageCount2.IsChecked == true)
            {
            settings["BingImageLoadCount"] = 25;
            }

            if (BingImageCount3.IsChecked == true)
            {
            settings["BingImageLoadCount"] = 50;
            }

          if (BingSaftey1.IsChecked == true)
            {
            settings["BingSaftey"] = "Strict";
            }

          if (BingSaftey2.IsChecked == true)
            {
            settings["BingSaftey"] = "Moderate";
            }

          if (BingSaftey3.IsChecked == true)
            {
            settings["BingSaftey"] = "Off";
            }

          if (SlideShowCount1.IsChecked == true)
            {
            settings["SlideShowCount"] = 5;
            }

          if (SlideShowCount2.IsChecked == true)
            {
            settings["SlideShowCount"] = 10;
            }

          if (SlideShowCount3.IsChecked == true)
            {
            settings["SlideShowCount"] = 15;
            }

          if (SlideShowCount4.IsChecked == true)
            {
            settings["SlideShowCount"] = 30;
            }


          // Toggles are stored as the strings "True" and "False", the exact text OnNavigatedTo
          // compares against.
          if (IELaunchToggle.IsChecked == true)
            {
            settings["AutoLaunchIE"] = "True";
            }

          else
            {
            settings["AutoLaunchIE"] = "False";
            }


          if (AutoScrollToggle.IsChecked == true)
            {
            settings["AutoScroll"] = "True";
            }

          else
            {
            settings["AutoScroll"] = "False";
            }


          if (LiveTileToggle.IsChecked == true)
            {
            settings["LiveTileOnOff"] = "True";
            }

          else
            {
            settings["LiveTileOnOff"] = "False";
            }


          if (ExitWarn.IsChecked == true)
             {
             settings["WarnOnExit"] = "True";
             }

          else
             {
             settings["WarnOnExit"] = "False";
             }


          // URLs are saved as typed, even when empty. The about:blank substitution below happens
          // after these writes, so it changes only the text boxes and the tile list.
          settings["SecTileUpdateWebsite"] = TextBoxSecTileWebsite.Text;
          settings["ThirdTileUpdateWebsite"] = TextBoxThirdTileWebsite.Text;
          settings["FourthTileUpdateWebsite"] = TextBoxFourthTileWebsite.Text;
          settings["MainTileUpdateWebsite"] = TextBoxMainTileWebsite.Text;
          settings["LaunchWebsite"] = HomePageWebsite.Text;


          if (LaunchSiteonLoadCheckBox.IsChecked == true)
            {
            settings["IsLaunchSiteonLoad"] = "True";
            }

          else
            {
            settings["IsLaunchSiteonLoad"] = "False";
            }


          // Clearing these flags lets the next OnNavigatedTo load the stored URLs again. The main
          // tile flag is not set here.
          MasterData.IsSecTileUpdateUrlSelected = false;
          MasterData.IsThirdTileUpdateUrlSelected = false;
          MasterData.IsFourthTileUpdateUrlSelected = false;
          MasterData.OnLaunchHomePageUrlSelected = false;


          // The local copies of these flags are what the tile list below receives.
          if (MainTileUpdCheckBox.IsChecked == true)
             {
             settings["EnableMainTileUpd"] = "True";
             stEnableMainTileUpd = "True";
             }

          else
             {
             settings["EnableMainTileUpd"] = "False";
             stEnableMainTileUpd = "False";
             }



          // The display flags record the box states, which OnNavigatedTo itself takes from the
          // tiles currently pinned.
          if (checkBoxTile2.IsChecked == true)
            {
            settings["DisplaySecTile"] = "True";
            stDisplaySecTile = "True";
            }

          else
            {
            settings["DisplaySecTile"] = "False";
            stDisplaySecTile = "False";
            }


          if (checkBoxTile3.IsChecked == true)
            {
            settings["DisplayThirdTile"] = "True";
            stDisplayThirdTile = "True";
            }

          else
            {
            settings["DisplayThirdTile"] = "False";
            stDisplayThirdTile = "False";
            }


          if (checkBoxTile4.IsChecked == true)
            {
            settings["DisplayFourthTile"] = "True";
            stDisplayFourthTile = "True";
            }

          else
            {
            settings["DisplayFourthTile"] = "False";
            stDisplayFourthTile = "False";
            }


          // Empty tile URLs become about:blank in the boxes, so the four URL entries added to the
          // list below are never empty. The value stored in settings above stays empty.
          if (TextBoxMainTileWebsite.Text == "") TextBoxMainTileWebsite.Text = "about:blank";
          if (TextBoxSecTileWebsite.Text == "") TextBoxSecTileWebsite.Text = "about:blank";
          if (TextBoxThirdTileWebsite.Text == "") TextBoxThirdTileWebsite.Text = "about:blank";
          if (TextBoxFourthTileWebsite.Text == "") TextBoxFourthTileWebsite.Text = "about:blank";




          // The list order is the file format. Index 0 is main tile enabled, 1 to 3 are the
          // display flags for tiles 2 to 4, 4 to 7 are the URLs for the main tile and tiles 2 to
          // 4, 8 is the connection type, 9 and 10 are the from and to times, 11 is the toast flag
          // and 12 is the image index. A reader of the file has to use these positions, so new
          // entries belong at the end.
          List<string> tileSettings = new List<string>();

          tileSettings.Add(stEnableMainTileUpd);
          tileSettings.Add(stDisplaySecTile);
          tileSettings.Add(stDisplayThirdTile);
          tileSettings.Add(stDisplayFourthTile);
          tileSettings.Add(TextBoxMainTileWebsite.Text);
          tileSettings.Add(TextBoxSecTileWebsite.Text);
          tileSettings.Add(TextBoxThirdTileWebsite.Text);
          tileSettings.Add(TextBoxFourthTileWebsite.Text);
          tileSettings.Add(isDataConnectionType);

          // Convert.ToDateTime of a null picker value gives DateTime.MinValue, so an empty picker
          // still produces a date string here.
          DateTime dtTileUpdateFromTime = Convert.ToDateTime(updFromTime.Value);
          DateTime dtTileUpdateToTime = Convert.ToDateTime(updToTime.Value);

          // DateTime.ToString uses the current culture, so the file holds culture-formatted times.
          tileSettings.Add(dtTileUpdateFromTime.ToString());
          tileSettings.Add(dtTileUpdateToTime.ToString());

          if (setToast)
             {
             tileSettings.Add("True");
             }

          else
             {
             tileSettings.Add("False");
             }

          // Every save writes "0", so the index starts again from the first image.
          tileSettings.Add("0");     // latest image index in the array.



          SaveLiveTileSettingsToFile(tileSettings);

          }


        #region IO functions

        /// <summary>
        /// Replaces TileImageSettings.txt in the application's isolated store with the
        /// XmlSerializer form of the list, an ArrayOfString element holding one string element per
        /// entry in list order.
        /// </summary>
        private void SaveLiveTileSettingsToFile(List<string> tileSettings)
            { 

            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            string filename = "TileImageSettings.txt";

            // A failed delete is ignored, since FileMode.Create below also overwrites an existing
            // file.
            try
               {
               if (fs.FileExists("TileImageSettings.txt"))
                  {
                  fs.DeleteFile("TileImageSettings.txt");
                  }
               }

            catch(Exception e)
               {
               }


            try
               {
               using (IsolatedStorageFileStream fileStream = fs.OpenFile(filename, FileMode.Create))
                   {

                   XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                   serializer.Serialize(fileStream, tileSettings);
                   fileStream.Close();
                   fs.Dispose();

                   }

               }

            catch(Exception e)
               {
               fs.Dispose();
               // An error opening or serializing the file is reported in a message box. The values
               // UpdateUserSettings already put in ApplicationSettings are kept.
               MessageBox.Show("filewrite error");
               }


             }

        #endregion


        /// <summary>
        /// Disables every tile-related control, including the run-now button, while live tile
        /// updates are off. UnFreezeControls reverses exactly this set, so a control added to one
        /// method belongs in the other too.
        /// </summary>
        private void FreezeControls()
          {
          MainTileUpdCheckBox.IsEnabled = false;

          checkBoxTile2.IsEnabled = false;
          checkBoxTile3.IsEnabled = false;
          checkBoxTile4.IsEnabled = false;

          TextBoxMainTileWebsite.IsEnabled = false;
          MainTileWebsite.IsEnabled = false;
          TextBoxSecTileWebsite.IsEnabled = false;
          SecTileWebsite.IsEnabled = false;
          TextBoxThirdTileWebsite.IsEnabled = false;
          ThirdTileWebsite.IsEnabled = false;
          TextBoxFourthTileWebsite.IsEnabled = false;
          FourthTileWebsite.IsEnabled = false;

          RunAgentNow.IsEnabled = false;
          }


        /// <summary>
        /// Enables the same controls that FreezeControls disables. It is called when the live tile
        /// toggle is switched on by the user.
        /// </summary>
        private void UnFreezeControls()
          {
          MainTileUpdCheckBox.IsEnabled = true;

          checkBoxTile2.IsEnabled = true;
          checkBoxTile3.IsEnabled = true;
          checkBoxTile4.IsEnabled = true;

          TextBoxMainTileWebsite.IsEnabled = true;
          MainTileWebsite.IsEnabled = true;

          TextBoxSecTileWebsite.IsEnabled = true;
          SecTileWebsite.IsEnabled = true;

          TextBoxThirdTileWebsite.IsEnabled = true;
          ThirdTileWebsite.IsEnabled = true;

          TextBoxFourthTileWebsite.IsEnabled = true;
          FourthTileWebsite.IsEnabled = true;

          RunAgentNow.IsEnabled = true;
          }


        /// <summary>
        /// The tile 1 handlers only check the guard and do not create or remove any tile.
        /// </summary>
        private void checkBoxTile1_Checked(object sender, RoutedEventArgs e)
        {
            if (ignoreCheckBoxEvents)
                return;

        }

        private void checkBoxTile1_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ignoreCheckBoxEvents)
                return;
           
        }

        /// <summary>
        /// Pins secondary tile 2 when its box is checked, unless a tile whose navigation URI
        /// contains TileID=2 is already pinned. That TileID query value is how OnNavigatedTo and
        /// the Unchecked handler find the tile again.
        /// </summary>
        private void checkBoxTile2_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=2"));

        if (existingTile == null)
            {
            StandardTileData TileData = new StandardTileData
            {

            Title = "Web Pics 2",
            Count = 0,
            BackContent = "",
            BackTitle = ""

            };

            // On the phone, creating a secondary tile switches to the start screen, so the app
            // leaves this page right after this call.
            ShellTile.Create(new Uri("/MainPage.xaml?TileID=2", UriKind.Relative), TileData);
            }
        }

        /// <summary>
        /// Unpins tile 2 if it is pinned. Unchecking when no such tile exists does nothing.
        /// </summary>
        private void checkBoxTile2_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=2"));
        if (existingTile != null)
            {
            existingTile.Delete();
            }

        }


        /// <summary>
        /// The same as the tile 2 handler, with TileID=3 and the title "Web Pics 3".
        /// </summary>
        private void checkBoxTile3_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=3"));

        if (existingTile == null)
            {
            StandardTileData TileData = new StandardTileData
            {

            Title = "Web Pics 3",
            Count = 0,
            BackContent = "",
            BackTitle = ""

            };

            ShellTile.Create(new Uri("/MainPage.xaml?TileID=3", UriKind.Relative), TileData);
            }
       
        }

        /// <summary>
        /// Unpins tile 3 if present, matched by TileID=3 in its URI.
        /// </summary>
        private void checkBoxTile3_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=3"));
        if (existingTile != null)
            {
            existingTile.Delete();
            }

        }

        /// <summary>
        /// The same as the tile 2 handler, with TileID=4 and the title "Web Pics 4".
        /// </summary>
        private void checkBoxTile4_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=4"));

        if (existingTile == null)
            {
            StandardTileData TileData = new StandardTileData
            {

            Title = "Web Pics 4",
            Count = 0,
            BackContent = "",
            BackTitle = ""

            };
            ShellTile.Create(new Uri("/MainPage.xaml?TileID=4", UriKind.Relative), TileData);
            }

        }

        /// <summary>
        /// Unpins tile 4 if present, matched by TileID=4 in its URI.
        /// </summary>
        private void checkBoxTile4_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=4"));

        if (existingTile != null)
            {
            existingTile.Delete();
            }

        }


        /// <summary>
        /// Starts the resource-intensive agent, or stops it on uncheck, at once. This state is not
        /// written to settings.
        /// </summary>
        private void ResourceIntensiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        StartResourceIntensiveAgent();
        }

        private void ResourceIntensiveCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        StopResourceIntensiveAgent();
        }

        /// <summary>
        /// These handlers take no action, since ExitWarn's state is read only when
        /// UpdateUserSettings saves it.
        /// </summary>
        private void checkBoxWarn_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        }

        private void checkBoxWarn_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        }


        /// <summary>
        /// This box's state is also read only at save time, as IsLaunchSiteonLoad.
        /// </summary>
        private void LaunchSiteonLoadCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        }

        private void LaunchSiteonLoadCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        }


        private void IELaunchCheck(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Turning live tiles on enables the tile controls and registers the periodic agent
        /// immediately, not at save time.
        /// </summary>
        private void LiveTileCheck(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        UnFreezeControls();
        StartPeriodicAgent();
        }

        /// <summary>
        /// Turning live tiles off disables the tile controls and removes the periodic agent
        /// immediately.
        /// </summary>
        private void LiveTileUnCheck(object sender, RoutedEventArgs e)
        {
        if (ignoreCheckBoxEvents)
            return;

        FreezeControls();
        StopPeriodicAgent();
        }


        #region agents

        /// <summary>
        /// Registers the periodic task under the name ScheduledTaskAgentImageDownload. Any existing
        /// task with that name is removed first, because ScheduledActionService.Add throws for a
        /// name that is already scheduled.
        /// </summary>
        private void StartPeriodicAgent()
          {
          PeriodicTask periodicTask = new PeriodicTask("ScheduledTaskAgentImageDownload");

          // The description is required for periodic agents. This is the string that the user
          // will see in the background services Settings page on the device.
          periodicTask.Description = "Periodic task agent for Web Picture Viewer";

        // Place the call to Add in a try block in case the user has disabled agents.

          try
          {
          if (ScheduledActionService.Find(periodicTask.Name) != null)
             {
             StopPeriodicAgent();
             }

          ScheduledActionService.Add(periodicTask);
          }

          catch (Exception exception)
             {
             // The exception text is shown to the user, and the task stays unregistered.
             MessageBox.Show(exception.Message);
             }
         

     
   
          }

        /// <summary>
        /// ScheduledActionService.Remove throws when no task has this name, and that exception
        /// message is shown too. This happens, for example, when live tiles are switched off with
        /// no agent registered.
        /// </summary>
        private void StopPeriodicAgent()
          {
            try
            {
                ScheduledActionService.Remove("ScheduledTaskAgentImageDownload");
            }

            catch (Exception exception)
              {
              MessageBox.Show(exception.Message);
              }

          }

        /// <summary>
        /// Follows the same pattern as StartPeriodicAgent, for the task named WebPicViewerRIAgent.
        /// Errors here are caught without any message.
        /// </summary>
        private void StartResourceIntensiveAgent()
          {
          ResourceIntensiveTask resourceIntensiveTask = new ResourceIntensiveTask("WebPicViewerRIAgent");

          // The description is required for ResourceIntensive agents. This is the string that the user
          // will see in the background services Settings page on the device.
          resourceIntensiveTask.Description = "Resource-intensive agent for WebPictureViewer";

          // Place the call to Add in a try block in case the user has disabled agents.
          try
          {
              if (ScheduledActionService.Find(resourceIntensiveTask.Name) != null)
              {
                  StopResourceIntensiveAgent();
              }

              ScheduledActionService.Add(resourceIntensiveTask);
          }
          catch (Exception exception)
              {
              }
       }

        /// <summary>
        /// Removes WebPicViewerRIAgent, and any error, including the case where no such task
        /// exists, is caught silently.
        /// </summary>
        private void StopResourceIntensiveAgent()
          {
          try
          {
              ScheduledActionService.Remove("WebPicViewerRIAgent");
          }
          catch (Exception exception)
              {
              }
          }

        #endregion


        /// <summary>
        /// Marks that a picker page is about to open, so leaving and returning skip both the save
        /// and the reload.
        /// </summary>
        private void updToTime_Tap(object sender, System.Windows.Input.GestureEventArgs e)
            {
            TimePickerClicked = true;
            }

        private void updFromTime_Tap(object sender, System.Windows.Input.GestureEventArgs e)
            {
            TimePickerClicked = true;
            }


        #region bookmark select buttons

        #region main tile url button
        /// <summary>
        /// Sets the flag that tells PhoneApplicationPage_Loaded which field gets the bookmark
        /// picked on the favorites page. OnNavigatedFrom saves the current settings on the way out.
        /// </summary>
        private void MainTileWebsiteButton_Click(object sender, RoutedEventArgs e)
          {
          MasterData.IsMainTileUpdateUrlButtonClick = true;
          string navigationDestination = string.Format("/Pages/FavoritesPage.xaml");
          NavigationService.Navigate(new Uri(navigationDestination, UriKind.Relative));
          }
        #endregion

        #region secondary tile url button
        /// <summary>
        /// The same flow as MainTileWebsiteButton_Click, for the tile 2 field.
        /// </summary>
        private void SecTileWebsiteButton_Click(object sender, RoutedEventArgs e)
          {
          MasterData.IsSecTileUpdateUrlButtonClick = true;
          string navigationDestination = string.Format("/Pages/FavoritesPage.xaml");
          NavigationService.Navigate(new Uri(navigationDestination, UriKind.Relative));
          }
        #endregion


        #region third tile url button
        /// <summary>
        /// The same flow, for the tile 3 field.
        /// </summary>
        private void ThirdTileWebsiteButton_Click(object sender, RoutedEventArgs e)
          {
          MasterData.IsThirdTileUpdateUrlButtonClick = true;
          string navigationDestination = string.Format("/Pages/FavoritesPage.xaml");
          NavigationService.Navigate(new Uri(navigationDestination, UriKind.Relative));
          }

        #endregion


        #region fourth tile url button
        /// <summary>
        /// The same flow, for the tile 4 field.
        /// </summary>
        private void FourthTileWebsiteButton_Click(object sender, RoutedEventArgs e)
          {
          MasterData.IsFourthTileUpdateUrlButtonClick = true;
          string navigationDestination = string.Format("/Pages/FavoritesPage.xaml");
          NavigationService.Navigate(new Uri(navigationDestination, UriKind.Relative));
          }
        #endregion


        #region dns url bookmark button
        /// <summary>
        /// The same flow, for the home page field that Loaded fills from the bookmark.
        /// </summary>
        private void LaunchWebsiteButton_Click(object sender, RoutedEventArgs e)
          {
          MasterData.IsOnLaunchHomePageUrlButtonClick = true;
          string navigationDestination = string.Format("/Pages/FavoritesPage.xaml");
          NavigationService.Navigate(new Uri(navigationDestination, UriKind.Relative));
          }

        #endregion

        /// <summary>
        /// Removes and then re-registers the periodic task. The success message is shown even if
        /// either step displayed an error first.
        /// </summary>
        private void ResetAgent_Click(object sender, RoutedEventArgs e)
        {
          StopPeriodicAgent();
          StartPeriodicAgent();
          MessageBox.Show("Tile update agent reset successfully.");
        }


        private void RunAgentNow_Click(object sender, RoutedEventArgs e)
          {
          }

       #endregion



        #region showing/hiding progress bar at the top of the app when busy..

        /// <summary>
        /// Shows pi with the given text. HideBusyAnimation clears the text and hides it again.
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
        #endregion


        }  // end of public partial class

    }  // end of namespace WebPictureViewer.Pages
