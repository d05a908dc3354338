/*
 * Runs as a periodic background agent that refreshes up to four pinned Start tiles with pictures
 * taken from configured web pages. On each run it reads three XML-serialized string lists from
 * isolated storage (tile settings, last tile group with a run counter, trial status), then checks
 * an hour:minute window, the network type and a trial run limit. For each tile due, PopulateLinks
 * starts a BackgroundWorker that downloads the page text through the shared WebClient WC1. The
 * completion handler extracts image links with regular expressions into MyImage and deduplicates
 * them into MyImageUnique, while the agent thread polls BackGroundWorkerBusy every 50 ms. Runs
 * alternate between the main and second tiles (group "One") and the third and fourth tiles (group
 * "Two"). Every step shares instance fields rather than passing values, so the lists and flags
 * must be reset before each tile.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Browser;
using Microsoft.Phone.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;


namespace ScheduledTaskAgentImageDownload
{
    /// <summary>
    /// Scheduled agent entry point: the platform calls OnInvoke on a background thread, and
    /// NotifyComplete must be called before the agent finishes.
    /// </summary>
    public class TaskScheduler : ScheduledTaskAgent
    {

        //****************************************************************************************************************
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Single WebClient shared by the page-text download and the image downloads;
        /// InitDownloadParms attaches its two completion handlers.
        /// </summary>
        private WebClient WC1 = new WebClient();
        private WebClient WC2 = new WebClient();
        /// <summary>
        /// Both workers are created lazily by InitDownloadParms and then reused for every tile in
        /// the same run.
        /// </summary>
        private BackgroundWorker backgroundWorkerDownloadImage;
        private BackgroundWorker backgroundWorkerDownloadString;

        //************************************************************************************************
        private List<ImageAttributes> MyImage = new List<ImageAttributes>();
        /// <summary>
        /// Deduplicated links built by ScanUniqueUrl from MyImage; entries 0 and 1 become the two
        /// tile images.
        /// </summary>
        private List<ImageAttributes> MyImageUnique = new List<ImageAttributes>();
        private string Webaddress = "";
        /// <summary>
        /// Set by DownloadStringDataCompleted; DownloadString keeps the worker alive until this is
        /// true and ProcessingLinks is false.
        /// </summary>
        private bool DownloadStringComplete = false;
        /// <summary>
        /// Gate for the image worker loop: it is true when the next image may be requested and
        /// false while one is in flight.
        /// </summary>
        private bool DownloadComplete = true;
        /// <summary>
        /// Set true by each UpdateTile method before PopulateLinks, and cleared when the string
        /// worker completes or when PopulateLinks or DownloadString give up early; the tile methods
        /// spin on it.
        /// </summary>
        private bool BackGroundWorkerBusy = false;
        private bool FileReadSuccess = false;
        private string connectionType = "";
        private string dataConnectionType = "";
        private int DownloadCount = 0;
        private bool EnableMainTileUpd = false;
        private bool DisplaySecTile = false;
        private bool DisplayThirdTile = false;
        private bool DisplayFourthTile = false;
        private bool SendToast = false;
        private int URLLevel = 0; //  0 Root adr
        //  1 dc* adr
        //  2 dc*/*.htm
        private string MainTileWebAdr = "";
        private string SecTileWebAdr = "";
        private string ThirdTileWebAdr = "";
        private string FourthTileWebAdr = "";
        private string DownloadUrl = "";
        private string CurrentUrl = "";
        private string ImageUrl = "";
        private string PageUrl = "";
        private string DownloadStringData = "";
        /// <summary>
        /// Defaults are one hour before construction time, and UpdateToTime is one hour after; only
        /// their Hour and Minute are compared in OnInvoke.
        /// </summary>
        private DateTime UpdateFromTime = DateTime.Now.AddHours(-1.0);
        private DateTime UpdateToTime = DateTime.Now.AddHours(1.0);
        private string SelectedBookmarkUserid = "";
        private string SelectedBookmarkPassword = "";
        private string FrontImgUri = "";
        private string BackImgUri = "";
        private string MainTileUri = "";
        /// <summary>
        /// Group labels: "One" selects the main and second tiles and "Two" the third and fourth
        /// tiles.
        /// </summary>
        private string WhichTileToUpdate = "One";
        private string LastTileUpdated = "One";
        /// <summary>
        /// Chosen by ReadLastTileSettingsFile and read by the four UpdateTile methods to decide
        /// which two may run.
        /// </summary>
        private string NextTileToUpdate = "One";
        /// <summary>
        /// Text, not a bool: only the exact value "True" read from TrialStatus.txt turns on the run
        /// limit in OnInvoke.
        /// </summary>
        private string TrialStatus = "False";
        private bool IsWebClientBusy = false;
        /// <summary>
        /// True from the moment a tile starts loading links until ScanUniqueUrl finishes;
        /// DownloadString waits on it.
        /// </summary>
        private bool ProcessingLinks = false;
        /// <summary>
        /// Number of agent runs, persisted as the second entry of LastTileItem.txt and incremented
        /// once per run.
        /// </summary>
        private int TaskSchedulerRunCnt = 0;
        /// <summary>
        /// Holds the entries of TileImageSettings.txt in the fixed order ReadParametersFile
        /// indexes.
        /// </summary>
        private List<string> mylist = new List<string>();
        private List<string> myTiles = new List<string>();
        private List<string> myTrial = new List<string>();
        /// <summary>
        /// Isolated-storage file names; each file holds an XML-serialized List&lt;string&gt;.
        /// </summary>
        private string fileName = "TileImageSettings.txt";
        private string LastTileFileName = "LastTileItem.txt";
        private string TrialFileName = "TrialStatus.txt";
        /// <summary>
        /// Pinned flags set by FindIfTilesArePinned; they are only ever set to true, never cleared.
        /// </summary>
        private bool TileOnePresent = false;
        private bool TileTwoPresent = false;
        private bool TileThreePresent = false;
        private bool TileFourPresent = false;
        //****************************************************************************************************************

        protected override void OnInvoke(ScheduledTask task)
        {
            // Only periodic runs do any work; any other task type goes straight to the final
            // NotifyComplete.
            if (task is PeriodicTask)
            {
                // Any exception from the steps below is swallowed, and control still reaches the
                // closing NotifyComplete; the early exits call it themselves and return.
                try
                {
                    // Read the images, tile, and trial settings file
                    ReadParametersFile();
                    // Must run before the tile updates: it picks NextTileToUpdate and increments
                    // TaskSchedulerRunCnt, which the trial check relies on.
                    ReadLastTileSettingsFile();
                    ReadTrialSettingsFile();

                    // Chek the update time
                    DateTime timeOfDay = System.DateTime.Now;
                    // Skips the run if the time is at or before the start time. For a start of
                    // 07:30, a run at 07:30 exits and a run at 07:31 continues.
                    if ((timeOfDay.Hour < this.UpdateFromTime.Hour) || ((timeOfDay.Hour == this.UpdateFromTime.Hour) && (timeOfDay.Minute <= this.UpdateFromTime.Minute)))
                    {
                        this.NotifyComplete();
                        return;
                    }
                    // Skips the run if the time is after the end time. For an end of 22:00, a run
                    // at 22:00 continues and a run at 22:01 exits.
                    if ((timeOfDay.Hour > this.UpdateToTime.Hour) || ((timeOfDay.Hour == this.UpdateToTime.Hour) && (this.UpdateToTime.Minute < timeOfDay.Minute)))
                    {
                        this.NotifyComplete();
                        return;
                    }

                    // Find the network type and compare to se if we can update the tiles
                    GetNetworkSettings();

                    // Maps the saved preference names onto NetworkInterfaceType names so they can
                    // be compared with connectionType from GetNetworkSettings.
                    if (this.dataConnectionType == "WifiOnly")
                    {
                        this.dataConnectionType = "Wireless80211";
                    }

                    if (this.dataConnectionType == "CellularOnly")
                    {
                        this.dataConnectionType = "MobileBroadband";
                    }

                    // Continues when the preference matches the current interface, when the
                    // preference is WifiOrCellular, or when the device is on Ethernet. Example:
                    // WifiOnly becomes Wireless80211, and a current MobileBroadband connection
                    // makes the run exit.
                    if ((this.dataConnectionType != this.connectionType) && (this.dataConnectionType != "WifiOrCellular") && (this.connectionType != "Ethernet"))
                    {
                        // No data connection for web pics tiles
                        this.NotifyComplete();
                        return;
                    }

                    if (this.TrialStatus == "True")
                    {
                        // Run N carries a count of N, so in trial mode tiles stop updating from
                        // the 151st run onward.
                        if (this.TaskSchedulerRunCnt > 150)
                        {
                            this.NotifyComplete();
                            return;
                        }
                    }

                    // All four are called, but each checks its own enable flag and the current
                    // group, so at most two do any work per run.
                    UpdateTileOne();
                    UpdateTileTwo();
                    UpdateTileThree();
                    UpdateTileFour();
                }
                catch (Exception ex)
                {
                }
            }

            //NotifyComplete is called when our Agent Task is complete
            NotifyComplete();
        }

        /// <summary>
        /// Refreshes the application's main tile when it is enabled and the group is "One", using
        /// the first two unique images from MainTileWebAdr or fixed fallback images.
        /// </summary>
        private void UpdateTileOne()
        {
            try
            {
                //**************************************************************************************************
                // Update the main tile
                if ((this.EnableMainTileUpd == true) && (this.NextTileToUpdate == "One"))
                {
                    // The lists are shared fields, so they are cleared here to keep the previous
                    // tile's links out of this result.
                    this.MyImageUnique.Clear();
                    this.MyImage.Clear();

                    // Set before PopulateLinks so the wait loop below cannot see false before the
                    // worker has even started.
                    this.BackGroundWorkerBusy = true;
                    this.ProcessingLinks = true;
                    this.PopulateLinks(this.MainTileWebAdr);

                    // Blocks the agent thread, polling every 50 ms, while the page download and
                    // link parsing run on other threads.
                    while (true)
                    {
                        if (this.BackGroundWorkerBusy == false)
                        {
                            break;
                        }
                        Thread.Sleep(50);
                    }

                    // At least two unique links are needed. The first link ends up on the tile's
                    // back face (BackBackgroundImage) and the second on its front face
                    // (BackgroundImage).
                    if (this.MyImageUnique.Count >= 2)
                    {
                        this.FrontImgUri = this.MyImageUnique[0].ImageURL;
                        this.BackImgUri = this.MyImageUnique[1].ImageURL;
                        if (this.FrontImgUri.Contains("../"))
                        {
                            this.FrontImgUri = this.FrontImgUri.Replace("../", "");
                        }
                        if (this.BackImgUri.Contains("../"))
                        {
                            this.BackImgUri = this.BackImgUri.Replace("../", "");
                        }
                    }
                    else
                    {
                        // Backup tile images
                        this.FrontImgUri = "http://www.weather.gov/forecasts/graphical/images/conus/MaxT1_conus.png";
                        this.BackImgUri = "http://graphical.weather.gov/images/conus/Sky1_conus.png";
                    }

                    // Update the tile. Include large size graphic on backside
                    var tile = ShellTile.ActiveTiles.First();
                    // The first entry of ActiveTiles is the application's own tile. A relative or
                    // malformed image address makes the Uri constructor throw, the outer catch
                    // swallows it, and the tile stays unchanged.
                    if (tile != null)
                    {
                        // Update the tile.
                        StandardTileData tileData = new StandardTileData
                        {
                            Title = "Web Pics",
                            BackBackgroundImage = new Uri(FrontImgUri, UriKind.Absolute),
                            BackgroundImage = new Uri(BackImgUri, UriKind.Absolute),
                            Count = 0,
                            BackContent = "",
                            BackTitle = ""
                        };

                        // Update the tile on the start screen.
                        tile.Update(tileData);

                        // The toast is raised only after tile.Update has returned without
                        // throwing.
                        if (SendToast)
                        {
                            ShowToastMessage("Main Tile");
                        }
                    }
                }
                //**************************************************************************************************

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow as UpdateTileOne for the secondary tile whose navigation URI contains
        /// "TileID=2"; it also requires group "One" and DisplaySecTile.
        /// </summary>
        private void UpdateTileTwo()
        {
            try
            {
                //**************************************************************************************************
                // Update the second tile
                if ((this.DisplaySecTile == true) && (this.NextTileToUpdate == "One"))
                {
                    // Resets the shared lists so that links left over from the main tile's page
                    // cannot reach this tile.
                    this.MyImageUnique.Clear();
                    this.MyImage.Clear();

                    // Both flags are raised before loading; ScanUniqueUrl clears ProcessingLinks
                    // and the string worker clears BackGroundWorkerBusy.
                    this.ProcessingLinks = true;
                    this.BackGroundWorkerBusy = true;
                    this.PopulateLinks(this.SecTileWebAdr);

                    while (true)
                    {
                        if (this.BackGroundWorkerBusy == false)
                        {
                            break;
                        }
                        Thread.Sleep(50);
                    }

                    // The two-image rule and the "../" stripping match UpdateTileOne; only the
                    // fallback front image differs.
                    if (this.MyImageUnique.Count >= 2)
                    {
                        this.FrontImgUri = this.MyImageUnique[0].ImageURL;
                        this.BackImgUri = this.MyImageUnique[1].ImageURL;
                        if (this.FrontImgUri.Contains("../"))
                        {
                            this.FrontImgUri = this.FrontImgUri.Replace("../", "");
                        }
                        if (this.BackImgUri.Contains("../"))
                        {
                            this.BackImgUri = this.BackImgUri.Replace("../", "");
                        }
                    }
                    else
                    {
                        // Backup tile images
                        this.FrontImgUri = "http://graphical.weather.gov/images/conus/MinT1_conus.png";
                        this.BackImgUri = "http://graphical.weather.gov/images/conus/Sky1_conus.png";
                    }

                    // Find 2nd tile either
                    var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=2"));
                    // Null when the tile is not pinned. The page has still been downloaded and
                    // parsed, but nothing is updated and no toast is shown.
                    if (tile != null)
                    {
                        StandardTileData tileData = new StandardTileData
                        {
                            Count = 0,
                            BackBackgroundImage = new Uri(FrontImgUri, UriKind.Absolute),
                            BackgroundImage = new Uri(BackImgUri, UriKind.Absolute),
                            Title = "Web Pics 2 ",
                            BackContent = "",
                            BackTitle = ""
                        };
                        tile.Update(tileData);
                        if (SendToast)
                        {
                            ShowToastMessage("Second Tile");
                        }
                    }
                }
                //**************************************************************************************************
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Same flow for the tile with "TileID=3", run only when DisplayThirdTile is set and the
        /// group is "Two".
        /// </summary>
        private void UpdateTileThree()
        {
            try
            {
                //**************************************************************************************************
                // Update the third tile
                if ((this.DisplayThirdTile == true) && (this.NextTileToUpdate == "Two"))
                {
                    this.MyImageUnique.Clear();
                    this.MyImage.Clear();

                    this.ProcessingLinks = true;
                    this.BackGroundWorkerBusy = true;
                    this.PopulateLinks(this.ThirdTileWebAdr);

                    while (true)
                    {
                        if (this.BackGroundWorkerBusy == false)
                        {
                            break;
                        }
                        Thread.Sleep(50);
                    }
 
                    // The fallback images are used when the page yields fewer than two unique
                    // links, including when the address is empty or the download fails.
                    if (this.MyImageUnique.Count >= 2)
                    {
                        this.FrontImgUri = this.MyImageUnique[0].ImageURL;
                        this.BackImgUri = this.MyImageUnique[1].ImageURL;
                        if (this.FrontImgUri.Contains("../"))
                        {
                            this.FrontImgUri = this.FrontImgUri.Replace("../", "");
                        }
                        if (this.BackImgUri.Contains("../"))
                        {
                            this.BackImgUri = this.BackImgUri.Replace("../", "");
                        }
                    }
                    else
                    {
                        // Backup tile images
                        this.FrontImgUri = "http://graphical.weather.gov/images/conus/T1_conus.png";
                        this.BackImgUri = "http://graphical.weather.gov/images/conus/Sky1_conus.png";
                    }

                    // Find 3rd tile either
                    var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=3"));
                    // No update and no toast happen when the third tile is not pinned.
                    if (tile != null)
                    {
                        StandardTileData tileData = new StandardTileData
                        {
                            Count = 0,
                            BackBackgroundImage = new Uri(FrontImgUri, UriKind.Absolute),
                            BackgroundImage = new Uri(BackImgUri, UriKind.Absolute),
                            Title = "Web Pics 3",
                            BackContent = "",
                            BackTitle = ""
                        };
                        tile.Update(tileData);
                        if (SendToast)
                        {
                            ShowToastMessage("Third Tile");
                        }
                    }
                }
                //**************************************************************************************************
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow for the tile with "TileID=4", run in the same "Two" group as the third tile.
        /// </summary>
        private void UpdateTileFour()
        {
            try
            {
                //**************************************************************************************************
                // Update the fourth tile
                if ((this.DisplayFourthTile == true) && (this.NextTileToUpdate == "Two"))
                {
                    this.MyImageUnique.Clear();
                    this.MyImage.Clear();

                    this.ProcessingLinks = true;
                    this.BackGroundWorkerBusy = true;
                    this.PopulateLinks(this.FourthTileWebAdr);

                    while (true)
                    {
                        if (this.BackGroundWorkerBusy == false)
                        {
                            break;
                        }
                        Thread.Sleep(50);
                    }

                    // As in the other tile methods, link 0 goes to the back face and link 1 to the
                    // front face after "../" removal.
                    if (this.MyImageUnique.Count >= 2)
                    {
                        this.FrontImgUri = this.MyImageUnique[0].ImageURL;
                        this.BackImgUri = this.MyImageUnique[1].ImageURL;
                        if (this.FrontImgUri.Contains("../"))
                        {
                            this.FrontImgUri = this.FrontImgUri.Replace("../", "");
                        }
                        if (this.BackImgUri.Contains("../"))
                        {
                            this.BackImgUri = this.BackImgUri.Replace("../", "");
                        }
                    }
                    else
                    {
                        // Backup tile images
                        this.FrontImgUri = "http://graphical.weather.gov/images/conus/ApparentT1_conus.png";
                        this.BackImgUri = "http://graphical.weather.gov/images/conus/Sky1_conus.png";
                    }

                    // Find 4th tile either
                    var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=4"));
                    // No update and no toast happen when the fourth tile is not pinned.
                    if (tile != null)
                    {
                        StandardTileData tileData = new StandardTileData
                        {
                            Count = 0,
                            BackBackgroundImage = new Uri(FrontImgUri, UriKind.Absolute),
                            BackgroundImage = new Uri(BackImgUri, UriKind.Absolute),
                            Title = "Web Pics 4",
                            BackContent = "",
                            BackTitle = ""
                        };
                        tile.Update(tileData);
                        if (SendToast)
                        {
                            ShowToastMessage("Fourth Tile");
                        }
                    }
                }
                //**************************************************************************************************
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Records the current interface type as text for the comparison in OnInvoke.
        /// </summary>
        private void GetNetworkSettings()
        {
            NetworkInterfaceType currentInterface = NetworkInterface.NetworkInterfaceType;
            connectionType = currentInterface.ToString();
            // Folds the GSM and CDMA variants into MobileBroadband so they match the mapped
            // CellularOnly preference.
            if ((connectionType == "MobileBroadbandGsm") || (connectionType == "MobileBroadbandCdma"))
            {
                connectionType = "MobileBroadband";
            }
        }

        /// <summary>
        /// Expects at least twelve entries in fixed order: four enable flags, four page addresses,
        /// the connection preference, the start time, the end time and the toast flag. A missing
        /// file leaves every tile disabled. A short list throws at the first missing index, and the
        /// catch keeps whatever was assigned before it.
        /// </summary>
        private void ReadParametersFile()
        {
            try
            {
                IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
                if (myStore.FileExists(fileName))
                {
                    using (var fileStream = myStore.OpenFile(fileName, System.IO.FileMode.Open))
                    {
                        var serializer = new XmlSerializer(typeof(List<string>));
                        mylist = (List<string>)serializer.Deserialize(fileStream);
                        fileStream.Close();
                        myStore.Dispose();
                    }

                    // Only the exact text "True" enables a tile; any other value leaves the flag
                    // false.
                    if (mylist[0] == "True")
                    {
                        this.EnableMainTileUpd = true;
                    }
                    if (mylist[1] == "True")
                    {
                        this.DisplaySecTile = true;
                    }
                    if (mylist[2] == "True")
                    {
                        this.DisplayThirdTile = true;
                    }
                    if (mylist[3] == "True")
                    {
                        this.DisplayFourthTile = true;
                    }
                    this.MainTileWebAdr = mylist[4];
                    this.SecTileWebAdr = mylist[5];
                    this.ThirdTileWebAdr = mylist[6];
                    this.FourthTileWebAdr = mylist[7];
                    this.dataConnectionType = mylist[8];
                    // Entries 9 and 10 hold the start and end of the update window as date-time
                    // text.
                    string dataUpdHrs = mylist[9];
                    string dataUpdMins = mylist[10];
                    string dataSendToast = mylist[11];
                    if (dataSendToast == "True")
                    {
                        this.SendToast = true;
                    }
                    else
                    {
                        this.SendToast = false;
                    }
                    // Convert.ToDateTime parses with the current culture, and a text it cannot
                    // parse throws into the catch, leaving the default window in place.
                    this.UpdateFromTime = Convert.ToDateTime(dataUpdHrs);
                    this.UpdateToTime = Convert.ToDateTime(dataUpdMins);
                    this.FileReadSuccess = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the stored group and run count, picks the group for this run, and immediately
        /// writes the choice back so the next run alternates.
        /// </summary>
        private void ReadLastTileSettingsFile()
        {
            try
            {
                IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
                if (myStore.FileExists(this.LastTileFileName))
                {
                    using (var fileStream = myStore.OpenFile(this.LastTileFileName, System.IO.FileMode.Open))
                    {
                        var serializer = new XmlSerializer(typeof(List<string>));
                        myTiles = (List<string>)serializer.Deserialize(fileStream);
                        fileStream.Close();
                        myStore.Dispose();
                    }
                    this.LastTileUpdated = myTiles[0];
                    // The count is parsed as a 16-bit integer, so a stored value above 32767
                    // throws, and the catch resets the file to group "One" with a count of 1.
                    TaskSchedulerRunCnt = Convert.ToInt16(myTiles[1]);
                    TaskSchedulerRunCnt++;
                    this.FileReadSuccess = true;

                    // Must come before the group checks below, which use TileThreePresent and
                    // TileFourPresent.
                    this.FindIfTilesArePinned();

                    // Alternation: stored "One" gives "Two", and stored "Two" or any other text
                    // gives "One".
                    switch (this.LastTileUpdated)
                    {
                        case "One":
                            this.NextTileToUpdate = "Two";
                            break;
                        case "Two":
                            this.NextTileToUpdate = "One";
                            break;
                        default:
                            this.NextTileToUpdate = "One";
                            break;
                    }
                    // When neither the third nor the fourth tile is pinned, the run goes back to
                    // group "One" instead of doing no work.
                    if ((this.NextTileToUpdate == "Two") && (this.TileThreePresent == false) && (this.TileFourPresent == false))
                    {
                        this.NextTileToUpdate = "One";
                    }
                    if ((this.NextTileToUpdate == "Three") && (this.TileThreePresent == false))
                    {
                        this.NextTileToUpdate = "One";
                    }
                    if ((this.NextTileToUpdate == "Four") && (this.TileFourPresent == false))
                    {
                        this.NextTileToUpdate = "One";
                    }
                    // The chosen group is saved as the next run's "last" value. Example: a file
                    // holding ["One","5"] leads to group "Two" and count 6, and ["Two","6"] is
                    // written.
                    List<string> nextTiles = new List<string>();
                    nextTiles.Add(this.NextTileToUpdate);
                    nextTiles.Add(TaskSchedulerRunCnt.ToString());
                    this.SaveLastUpdateTile(nextTiles);
                }
                else
                {
                    // First run with no file: the group stays at its default "One", and the
                    // counter starts at 1.
                    List<string> nextTiles = new List<string>();
                    nextTiles.Add("One");
                    TaskSchedulerRunCnt = 1;
                    nextTiles.Add(TaskSchedulerRunCnt.ToString());
                    this.SaveLastUpdateTile(nextTiles);
                }
            }
            catch (Exception ex)
            {
                // On any failure the file is rewritten as group "One" with count 1, and
                // NextTileToUpdate keeps whatever value it had reached before the failure.
                List<string> nextTiles = new List<string>();
                nextTiles.Add("One");
                TaskSchedulerRunCnt = 1;
                nextTiles.Add(TaskSchedulerRunCnt.ToString());
                this.SaveLastUpdateTile(nextTiles);
            }
        }

        /// <summary>
        /// Only the first entry is used; without the file TrialStatus stays "False" and no run
        /// limit applies.
        /// </summary>
        private void ReadTrialSettingsFile()
        {
            try
            {
                IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
                if (myStore.FileExists(this.TrialFileName))
                {
                    using (var fileStream = myStore.OpenFile(this.TrialFileName, System.IO.FileMode.Open))
                    {
                        var serializer = new XmlSerializer(typeof(List<string>));
                        myTrial = (List<string>)serializer.Deserialize(fileStream);
                        fileStream.Close();
                        myStore.Dispose();
                    }

                    // An empty list throws here, and the catch leaves TrialStatus at its earlier
                    // value.
                    this.TrialStatus = myTrial[0];
                    this.FileReadSuccess = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Replaces LastTileItem.txt with the given list. Failures in either step are swallowed, so
        /// the file can be left missing, and the next run then starts again at count 1.
        /// </summary>
        private void SaveLastUpdateTile(List<string> tileSettings)
        {
            IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
            string fileName = this.LastTileFileName;
            // Remove existing file first.
            try
            {
                if (myStore.FileExists(fileName))
                {
                    myStore.DeleteFile(fileName);
                }
            }
            catch
            {
            }

            try
            {
                // FileMode.Create truncates any file that survived the delete attempt, so old
                // entries never remain.
                using (var fileStream = myStore.OpenFile(fileName, System.IO.FileMode.Create))
                {
                    var serializer = new XmlSerializer(typeof(List<string>));
                    serializer.Serialize(fileStream, tileSettings);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a toast naming the tile that was updated; tapping it opens MainPage.xaml.
        /// </summary>
        private void ShowToastMessage(string whichTile)
        {
            try
            {
                ShellToast toast = new ShellToast();
                toast.Content = whichTile + " successfully updated";
                toast.Title = "Web picture viewer";
                toast.NavigationUri = new Uri("/MainPage.xaml", UriKind.Relative);
                toast.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The main tile is always counted as present. The others are detected by their navigation
        /// URI containing "TileID=2", "TileID=3" or "TileID=4".
        /// </summary>
        private void FindIfTilesArePinned()
        {
            // Find which tiles are pinned
            TileOnePresent = true;
            var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=2"));
            if (tile != null)
            {
                TileTwoPresent = true;
            }
            tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=3"));
            if (tile != null)
            {
                TileThreePresent = true;
            }
            tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("TileID=4"));
            if (tile != null)
            {
                TileFourPresent = true;
            }
        }

        /// <summary>
        /// Prepares DownloadUrl from a tile address and starts the string worker. Every path that
        /// does not start the worker clears BackGroundWorkerBusy so the caller's wait loop can end.
        /// </summary>
        private void PopulateLinks(string TileWebAdr)
        {
            try
            {
                // Handlers and workers have to exist before the worker is started further down.
                this.InitDownloadParms();

                this.DownloadComplete = false;
                this.IsWebClientBusy = false;
                // Cancels any operation still pending on the shared client from an earlier tile
                // before starting a new one.
                this.WC1.CancelAsync();

                string URL = TileWebAdr;

                // An empty address yields no links, so the caller falls back to its fixed images.
                if (string.IsNullOrEmpty(URL))
                {
                    this.BackGroundWorkerBusy = false;
                    return;
                }

                if (URL.Equals("about:blank"))
                {
                    this.BackGroundWorkerBusy = false;
                    return;
                }

                if (!(URL.StartsWith("http://") || URL.StartsWith("https://")))
                {
                    URL = "http://" + URL;
                }
                this.DownloadUrl = URL;
            }
            catch
            {
                this.BackGroundWorkerBusy = false;
            }

            try
            {
                // The worker's DoWork calls DownloadString on a pool thread, and its
                // RunWorkerCompleted clears BackGroundWorkerBusy.
                if (this.backgroundWorkerDownloadString.IsBusy != true)
                {
                    this.backgroundWorkerDownloadString.RunWorkerAsync();
                }
            }
            catch
            {
                this.BackGroundWorkerBusy = false;
            }
        }

        //**************************************************************************************************
        private void InitDownloadParms()
        {
            // Removing before adding keeps exactly one subscription per handler even though this
            // runs once per tile; otherwise the fourth tile's download would fire the parser four
            // times.
            WC1.DownloadStringCompleted -= DownloadStringDataCompleted;
            WC1.OpenReadCompleted -= DownLoadFileData;
            WC1.DownloadStringCompleted += DownloadStringDataCompleted;
            WC1.OpenReadCompleted += DownLoadFileData;

            //--------------------------------------------------------------------
            if (this.backgroundWorkerDownloadString == null)
            {
                // Created once per agent instance and reused for all tiles in the run.
                this.backgroundWorkerDownloadString = new System.ComponentModel.BackgroundWorker();
                this.backgroundWorkerDownloadString.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDownloadString_DoWork);
                this.backgroundWorkerDownloadString.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDownloadString_RunWorkerCompleted);
                this.backgroundWorkerDownloadString.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDownloadString_ProgressChanged);
            }
            //--------------------------------------------------------------------
            if (this.backgroundWorkerDownloadImage == null)
            {
                // The image worker is only started by PullImagesFromWeb.
                this.backgroundWorkerDownloadImage = new System.ComponentModel.BackgroundWorker();
                this.backgroundWorkerDownloadImage.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDownloadImage_DoWork);
                this.backgroundWorkerDownloadImage.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDownloadImage_RunWorkerCompleted);
                this.backgroundWorkerDownloadImage.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDownloadImage_ProgressChanged);
            }

        }

        private void backgroundWorkerDownloadString_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after DoWork returns, which happens only after DownloadString's wait loop exits, so
        /// parsing is finished when the tile method resumes.
        /// </summary>
        private void backgroundWorkerDownloadString_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.BackGroundWorkerBusy = false;
        }

        /// <summary>
        /// The flag is also raised here, though the caller has already set it before PopulateLinks.
        /// </summary>
        private void backgroundWorkerDownloadString_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.BackGroundWorkerBusy = true;
            DownloadString(this.DownloadUrl);
        }

        /// <summary>
        /// Starts the asynchronous page download, then holds the worker thread until the text is
        /// parsed, so worker completion means the lists are ready.
        /// </summary>
        private void DownloadString(string StringUrl)
        {
            this.IsWebClientBusy = true;
            this.DownloadStringComplete = false;
            try
            {
                // Credentials are attached only when a user id is set; otherwise the client's
                // existing credentials are used.
                if (this.SelectedBookmarkUserid != "")
                {
                    WC1.Credentials = new NetworkCredential(this.SelectedBookmarkUserid, this.SelectedBookmarkPassword);
                }

                WC1.DownloadStringAsync(new Uri(StringUrl));
            }
            catch (WebException ex)
            {
                WC1.CancelAsync();
                this.BackGroundWorkerBusy = false;
                this.IsWebClientBusy = false;
                return;
            }
            catch (UriFormatException ex)
            {
                WC1.CancelAsync();
                this.BackGroundWorkerBusy = false;
                this.IsWebClientBusy = false;
                return;
            }

            // Both conditions are required: the completion handler sets DownloadStringComplete
            // first and ScanUniqueUrl clears ProcessingLinks last, so the loop ends only after the
            // links are built.
            while (true)
            {
                if ((this.DownloadStringComplete == true) && (this.ProcessingLinks == false))
                {
                    break;
                }
                Thread.Sleep(50);
            }
            return;
        }

        //--------------------------------------------------------------------
        private void DownloadStringDataCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Raises the completion flags, then parses the page into MyImage and MyImageUnique.
            this.IsWebClientBusy = false;
            this.DownloadStringComplete = true;
            // Held true while parsing, so DownloadString cannot exit between the flag above and
            // the end of ScanUniqueUrl.
            this.ProcessingLinks = true;
            try
            {
                // Reading Result throws when the download failed or was cancelled. The catch then
                // clears ProcessingLinks, which releases the wait with no links.
                if (e.Result != null)
                {
                    this.DownloadStringData = e.Result;
                    // The order matters: the regex pass fills MyImage, and ScanUniqueUrl builds
                    // MyImageUnique from it and clears ProcessingLinks.
                    RegularExpressions1(this.DownloadStringData);
                    ScanUniqueUrl();
                }
                else
                {
                    this.DownloadStringData = "";
                }
            }
            catch (Exception ex)
            {
                this.ProcessingLinks = false;
            }
        }

        //------------------------------------------------------------------------
        private void PullImagesFromWeb()
        {
            // The image worker starts only when there is at least one link and it is not already
            // running.
            if (this.MyImageUnique.Count > 0)
            {
                if (this.backgroundWorkerDownloadImage.IsBusy != true)
                {
                    this.backgroundWorkerDownloadImage.RunWorkerAsync();
                }
            }
        }

        //------------------------------------------------------------------------
        private void backgroundWorkerDownloadImage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs after the dispatch loop has returned, which can be before the last image download
        /// has finished.
        /// </summary>
        private void backgroundWorkerDownloadImage_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.IsWebClientBusy = false;
        }

        /// <summary>
        /// Walks MyImageUnique and hands one image download at a time to the UI dispatcher, waiting
        /// on the DownloadComplete gate between them. DownLoadFileData or DownloadImage's catch
        /// reopens the gate.
        /// </summary>
        private void backgroundWorkerDownloadImage_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int ImageLinkIndex = 0;
            int cnt = 0;
            int Ndx = 0;

            // Marks the shared client busy for the whole image pass; RunWorkerCompleted and each
            // finished download clear it again.
            IsWebClientBusy = true;

            //*************************************************************
            DownloadComplete = true;

            while (true)
            {
                // Ends once the index passes the last entry; an empty list ends at once.
                if (ImageLinkIndex > this.MyImageUnique.Count - 1)
                {
                    return;
                }
                if (this.DownloadComplete == true)
                {
                    // Closes the gate before dispatching so the next loop turn sleeps until this
                    // download reports back.
                    this.DownloadComplete = false;
                    if (this.MyImageUnique[ImageLinkIndex] == null)
                    {
                        continue;
                    }
                    Ndx = ImageLinkIndex;
                    this.PageUrl = this.MyImageUnique[Ndx].ImageMasterPageURL;
                    this.ImageUrl = this.MyImageUnique[Ndx].ImageURL;

                    //**************************************************************
                    // Download an image
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        // The lambda reads Ndx when the dispatcher runs it, not at the moment
                        // BeginInvoke is called.
                        DownloadImage(this.MyImageUnique[Ndx].ImageURL);
                    });
                    //**************************************************************
                    ImageLinkIndex = ImageLinkIndex + 1;
                    cnt += 1;
                    // cnt counts the downloads handed off. With 3 links, the third hand-off makes
                    // cnt 3, which is greater than 2, so the worker returns without waiting for
                    // that download to finish.
                    if (cnt > this.MyImageUnique.Count - 1)
                    {
                        return;
                    }
                    continue;
                }
                Thread.Sleep(50);
            }
        }

        //------------------------------------------------------------------------
        private void DownloadImage(string ImageUrl)
        {
            // Records which image is being fetched and closes the gate until DownLoadFileData
            // reports back.
            this.CurrentUrl = ImageUrl;
            this.DownloadComplete = false;
            this.IsWebClientBusy = true;

            try
            {
                if (this.SelectedBookmarkUserid != "")
                {
                    WC1.Credentials = new NetworkCredential(this.SelectedBookmarkUserid, this.SelectedBookmarkPassword);
                }

                // The result arrives in DownLoadFileData through the OpenReadCompleted handler
                // attached in InitDownloadParms.
                WC1.OpenReadAsync(new Uri(ImageUrl));
            }
            catch
            {
                // Reopens the gate when the request cannot start, so the worker loop moves on to
                // the next link.
                this.DownloadComplete = true;
                this.IsWebClientBusy = false;
            }
        }

        /// <summary>
        /// Reopens the gate first, then decodes the stream into a local BitmapImage that is not
        /// kept anywhere; DownloadCount counts the streams decoded without error.
        /// </summary>
        private void DownLoadFileData(object sender, OpenReadCompletedEventArgs e)
        {
            BitmapImage bmp = new BitmapImage();
            DownloadComplete = true;
            this.IsWebClientBusy = false;
            try
            {
                if ((e.Result != null) && (e.Result.Length > 0))
                {
                    bmp.SetSource(e.Result);
                    this.DownloadCount++;
                }
            }
            catch (WebException ex)
            {
            }
            catch (UriFormatException ex)
            {
            }
        }
        //--------------------------------------------------------------------
        private void RegularExpressions1(string pageScript)
        {
            // Extracts image links in two stages. Stage one keeps anchor fragments that wrap a
            // .jpg img tag with no "onmouse" text and records each with its href page through
            // MatchWebLink. Stage two appends plain img matches to the same list, then rescans the
            // whole list, stage-one fragments included, and records image-only entries through
            // MatchImageLink. Without RegexOptions.Singleline, "." does not match a newline, so
            // each match has to sit on one line of the page.
            string matchPattern;
            List<string> myMatchList = new List<string>();
            Regex matchPatternSearch;
            Match m1, m2, m3, m4;
            System.Text.RegularExpressions.Match urlMatch;
            System.Text.RegularExpressions.Match webMatch;
            string myRootLink;


            // Find img with img src
            Regex mHrefsCont = new Regex(@" href=.*?>*.<img.*?>", RegexOptions.IgnoreCase);
            // The greedy .* runs to the last "background-image: url" on the line before closing at
            // the next ">".
            Regex mHrefspan = new Regex(@" href=.*background-image: url.*?>", RegexOptions.IgnoreCase);
            Regex mHrefsCont1 = new Regex(@" href=.*class=.*<img src=.*?>", RegexOptions.IgnoreCase);
            // These four capture the href value: a single- or double-quoted value starting with
            // "/" (site-relative) or with "http". The = and the opening quote are both optional in
            // the patterns.
            Regex mHrefsNoWeb1 = new Regex(@" href=?\'?\/.*?\'", RegexOptions.IgnoreCase);
            Regex mHrefsNoWeb2 = new Regex(@" href=?\""?\/.*?\""", RegexOptions.IgnoreCase);
            Regex mHrefsWeb1 = new Regex(@" href=?\'http.*?\'", RegexOptions.IgnoreCase);
            Regex mHrefsWeb2 = new Regex(@" href=?\""http.*?\""", RegexOptions.IgnoreCase);
            Regex mHrefsAll = new Regex(@" href=?\""http.*?\""", RegexOptions.IgnoreCase);

            // Case-sensitive: the greedy .* jumps to the last "src=" on the line, and the lazy
            // part then stops at the first ".jpg" after it, so the match ends without a closing
            // quote.
            Regex mLink1 = new Regex(@"<img.*src=.*?[.]jpg");
            // Any fragment that contains "onmouse" is rejected wherever mLink1 and mLink2 are used
            // together.
            Regex mLink2 = new Regex(@"onmouse.*");

            // Find img src
            Regex mt1 = new Regex(@"<img src=""http://.*?[.]jpg");

            // Find <img with img src
            Regex mt2 = new Regex(@"<IMG.*src=.*?[.]jpg");

            // Find img src and not loaded
            Regex mt3 = new Regex(@"<img.*src=.*?""?>");

            // Find img src, not loaded, not lower case and upper case
            Regex mt4 = new Regex(@"<IMG.*src=.*?""?>");

            // Find http 
            Regex httpMatch = new Regex(@"http://");

            Regex httpFind = new Regex(@"http://.*?/");

            //Find title
            Regex titleMatch = new Regex(@"<title>.*</title>");


            //============================================================================================
            // Find all below and take action on the url in the following order
            int Cnt = 0;
            matchPattern = "";

            // Find href with href= .... image  --- anywhere in the browser master page
            matchPatternSearch = mHrefsCont;

            // Stage one collects up to 11 fragments per pattern, because Cnt is incremented before
            // the test and the loop breaks only when it reaches 11.
            foreach (Match matchResult in matchPatternSearch.Matches(pageScript))
            {
                matchPattern = matchResult.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 10)
                {
                    break;
                }
            }
            Cnt = 0;
            // Find href with href= .... image in background of span class
            matchPatternSearch = mHrefspan;
            // Same 11-fragment cap for links whose image appears as a background image.
            foreach (Match matchResult in matchPatternSearch.Matches(pageScript))
            {
                matchPattern = matchResult.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 10)
                {
                    break;
                }
            }
            //*******************************************************************
            // Extract the web link and the root link and process the matched link
            //-----------------------------------------------------------------
            // Filter the messages for url's
            webMatch = httpFind.Match(this.DownloadUrl);

            if (webMatch.Success)
            {
                myRootLink = webMatch.ToString().Substring(0, webMatch.ToString().Length - 1);
            }
            else
            {
                myRootLink = this.DownloadUrl;
            }

            // Only the anchor fragments gathered so far are examined here; the plain img matches
            // are appended after this loop.
            foreach (string matchResult in myMatchList)
            {

                m1 = mLink1.Match(matchResult);
                m2 = mLink2.Match(matchResult);
                if ((m1.Success == true) && (m2.Success == false))
                {
                    // Each of the four href forms that matches adds its own entry, so one fragment
                    // can produce more than one entry, each pairing the same image with a
                    // different href.
                    urlMatch = mHrefsNoWeb1.Match(matchResult);
                    if (urlMatch.Success)
                    {
                        MatchWebLink(m1, urlMatch, myRootLink);
                    }
                    urlMatch = mHrefsNoWeb2.Match(matchResult);
                    if (urlMatch.Success)
                    {
                        MatchWebLink(m1, urlMatch, myRootLink);
                    }
                    urlMatch = mHrefsWeb1.Match(matchResult);
                    if (urlMatch.Success)
                    {
                        MatchWebLink(m1, urlMatch, myRootLink);
                    }
                    urlMatch = mHrefsWeb2.Match(matchResult);
                    if (urlMatch.Success)
                    {
                        MatchWebLink(m1, urlMatch, myRootLink);
                    }
                }
            }
            // Preprocess other image matches in a web page
            //*******************************************************************
            Cnt = 0;
            // Stage two caps each pattern at 6 matches, since the break comes when Cnt reaches 6.
            foreach (Match mMatch in mLink1.Matches(pageScript))
            {
                matchPattern = mMatch.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 5)
                {
                    break;
                }
            }

            Cnt   = 0;
            foreach (Match mMatch in mt1.Matches(pageScript))
            {
                matchPattern = mMatch.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 5)
                {
                    break;
                }
            }

            Cnt = 0;
            foreach (Match mMatch in mt2.Matches(pageScript))
            {
                matchPattern = mMatch.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 5)
                {
                    break;
                }
            }
            // mt3 and mt4 matches run to the tag's ">" and do not need .jpg. They produce links
            // only if the rescan below finds an mLink1, mt1 or mt2 match inside them.
            Cnt = 0;
            foreach (Match mMatch in mt3.Matches(pageScript))
            {
                matchPattern = mMatch.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 5)
                {
                    break;
                }
            }
            Cnt = 0;
            foreach (Match mMatch in mt4.Matches(pageScript))
            {
                matchPattern = mMatch.ToString();
                myMatchList.Add(matchPattern);
                Cnt++;
                if (Cnt > 5)
                {
                    break;
                }
            }
            //-----------------------------------------------------------------
            // Filter the messages for url's
            foreach (string matchResult in myMatchList)
            {
                // *** mLink1, mt1 and mt2 candidates for ImageURL links

                m1 = mLink1.Match(matchResult);
                // The rescan covers every collected string. A string can match several of the
                // three patterns and be recorded more than once; ScanUniqueUrl drops the repeated
                // image-only entries.
                m2 = mLink2.Match(matchResult);
                if ((m1.Success == true) && (m2.Success == false))
                {
                    MatchImageLink(m1, myRootLink);
                }
                m3 = mt1.Match(matchResult);
                if (m3.Success)
                {
                    MatchImageLink(m3, myRootLink);
                }
                m4 = mt2.Match(matchResult);
                if (m4.Success)
                {
                    MatchImageLink(m4, myRootLink);
                }
            }

        }

        //------------------------------------------------------------------------
        private void ScanUniqueUrl()
        {
            // Builds MyImageUnique in two passes. Entries from MatchWebLink (image and page
            // addresses differ) are copied in order without deduplication. Image-only entries are
            // then appended only if their address is not already present as an ImageURL. Example:
            // [A(img a, page p), B(img b, page b), C(img b, page b)] gives [A, B]. ImageIndex is
            // renumbered to the new position.
            bool ImageUrlFound = false;
            int Ndx = 0;

            // The list is rebuilt from scratch because it is also the output the tile methods
            // read.
            this.MyImageUnique.Clear();

            // Find Image links
            for (int i = 0; i <= this.MyImage.Count - 1; i++)
            {
                if (this.MyImage[i].ImageURL != this.MyImage[i].ImageMasterPageURL)
                {
                    MyImageUnique.Add(new ImageAttributes());
                    Ndx = MyImageUnique.Count - 1;

                    MyImageUnique[Ndx].ImageMasterPageURL = this.MyImage[i].ImageMasterPageURL;
                    MyImageUnique[Ndx].ImageName = this.MyImage[i].ImageName;
                    MyImageUnique[Ndx].ImageURL = this.MyImage[i].ImageURL;
                    MyImageUnique[Ndx].ImageIndex = Ndx;
                }
            }

            // Find web link 
            for (int i = 0; i <= this.MyImage.Count - 1; i++)
            {
                // An image-only entry whose address matches an earlier anchor entry's image is
                // skipped, so that image keeps its page-linked record.
                if (this.MyImage[i].ImageURL == this.MyImage[i].ImageMasterPageURL)
                {
                    ImageUrlFound = false;
                    for (int j = 0; j <= this.MyImageUnique.Count - 1; j++)
                    {
                        if (this.MyImageUnique[j].ImageURL == this.MyImage[i].ImageURL)
                        {
                            ImageUrlFound = true;
                            break;
                        }
                    }
                    if (ImageUrlFound == false)
                    {
                        MyImageUnique.Add(new ImageAttributes());
                        Ndx = MyImageUnique.Count - 1;

                        MyImageUnique[Ndx].ImageMasterPageURL = this.MyImage[i].ImageMasterPageURL;
                        MyImageUnique[Ndx].ImageName = this.MyImage[i].ImageName;
                        MyImageUnique[Ndx].ImageURL = this.MyImage[i].ImageURL;
                        MyImageUnique[Ndx].ImageIndex = Ndx;
                    }
                }
            }
            // Must be the last step: clearing this releases DownloadString's wait, after which the
            // tile method reads MyImageUnique.
            this.ProcessingLinks = false;
        }

        //------------------------------------------------------------------------
        private void MatchWebLink(Match mt, Match ml, string rootUrl)
        {
            // Adds one MyImage entry pairing an image address taken from the img match with a page
            // address taken from the href match, both resolved against the root link.
            string webLink = "";
            string imgHref = "";
            string pageHref = "";
            Match urlMatch;
            int Ndx;

            Regex httpMatch = new Regex(@"http://");

            this.MyImage.Add(new ImageAttributes());
            Ndx = MyImage.Count - 1;
            MyImage[Ndx].ImageName = "kindgirls";

            string imgLinkPage = mt.ToString();
            // Adding 5 skips "src=" and the opening quote: for <img src="/p/a.jpg the result is
            // "/p/a.jpg". The match ends at .jpg, so no closing quote is left.
            int Index = imgLinkPage.IndexOf("src=");
            Index = Index + 5;
            imgHref = imgLinkPage.Substring(Index, imgLinkPage.Length - Index);
            urlMatch = httpMatch.Match(imgHref);
            if (urlMatch.Success == false)
            {
                if ((rootUrl.Substring(rootUrl.Length - 1, 1) == "/") && (imgHref.Substring(0, 1) == "/"))
                {
                    MyImage[Ndx].ImageURL = rootUrl.Substring(0, rootUrl.Length - 1) + imgHref;
                }
                else
                {
                    if ((rootUrl.Substring(rootUrl.Length - 1, 1) != "/") && (imgHref.Substring(0, 1) == "/"))
                    {
                        MyImage[Ndx].ImageURL = rootUrl + imgHref;
                    }
                    else
                    {
                        MyImage[Ndx].ImageURL = rootUrl + "/" + imgHref;
                    }
                }
            }
            else
            {
                if (webLink != null)
                {
                    MyImage[Ndx].ImageURL = imgHref;
                }
            }
            imgLinkPage = ml.ToString();
            // Drops the first 7 characters and the last one: " href=\"/gallery\"" becomes
            // "/gallery". This assumes the space, href=, a quote, and a closing quote are all
            // present.
            pageHref = imgLinkPage.Substring(7, imgLinkPage.Length - 8);
            urlMatch = httpMatch.Match(pageHref);
            if (urlMatch.Success == false)
            {
                // The page address is joined to the root by the same three cases used for the
                // image address above.
                if ((rootUrl.Substring(rootUrl.Length - 1, 1) == "/") && (pageHref.Substring(0, 1) == "/"))
                {
                    MyImage[Ndx].ImageMasterPageURL = rootUrl.Substring(0, rootUrl.Length - 1) + pageHref;
                }
                else
                {
                    if ((rootUrl.Substring(rootUrl.Length - 1, 1) != "/") && (pageHref.Substring(0, 1) == "/"))
                    {
                        MyImage[Ndx].ImageMasterPageURL = rootUrl + pageHref;
                    }
                    else
                    {
                        MyImage[Ndx].ImageMasterPageURL = rootUrl + "/" + pageHref;
                    }
                }
            }
            else
            {
                if (pageHref != null)
                {
                    MyImage[Ndx].ImageMasterPageURL = pageHref;
                }
            }
        }

        //------------------------------------------------------------------------
        private void MatchImageLink(Match mt, string rootUrl)
        {
            // Adds one image-only MyImage entry. The src extraction and root joining are the same
            // as in MatchWebLink, and the page address is set equal to the image address, which
            // ScanUniqueUrl uses to tell these entries apart.
            string webLink = "";
            Match urlMatch;
            int Ndx;

            Regex httpMatch = new Regex(@"http://");

            MyImage.Add(new ImageAttributes());
            Ndx = MyImage.Count - 1;
            MyImage[Ndx].ImageName = "kindgirls";
            MyImage[Ndx].ImageIndex = Ndx;

            string imgLinkPage = mt.ToString();
            // As in MatchWebLink, the 5-character offset assumes "src=" is followed by an opening
            // quote.
            int Index = imgLinkPage.IndexOf("src=");
            Index = Index + 5;
            webLink = imgLinkPage.Substring(Index, imgLinkPage.Length - Index);
            urlMatch = httpMatch.Match(webLink);
            // Every branch sets both addresses to the same value and returns, so the entry always
            // counts as image-only.
            if (urlMatch.Success == false)
            {
                if ((rootUrl.Substring(rootUrl.Length - 1, 1) == "/") && (webLink.Substring(0, 1) == "/"))
                {
                    MyImage[Ndx].ImageURL = rootUrl.Substring(0, rootUrl.Length - 1) + webLink;
                    MyImage[Ndx].ImageMasterPageURL = MyImage[Ndx].ImageURL;
                    return;
                }
                else
                {
                    if ((rootUrl.Substring(rootUrl.Length - 1, 1) != "/") && (webLink.Substring(0, 1) == "/"))
                    {
                        MyImage[Ndx].ImageURL = rootUrl + webLink;
                        MyImage[Ndx].ImageMasterPageURL = MyImage[Ndx].ImageURL;
                        return;
                    }
                    else
                    {
                        MyImage[Ndx].ImageURL = rootUrl + "/" + webLink;
                        MyImage[Ndx].ImageMasterPageURL = MyImage[Ndx].ImageURL;
                        return;
                    }
                }
            }
            else
            {
                MyImage[Ndx].ImageURL = webLink;
                MyImage[Ndx].ImageMasterPageURL = MyImage[Ndx].ImageURL;
                return;
            }
        }
    }

    //******************************************************************************
}
