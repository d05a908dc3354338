/*
 * Handles the IEServices page's application-bar buttons and menu items, plus the timer-driven
 * behaviour they start. Previous, next and the slide show step MasterData.DisplayImageIndex around
 * whichever thumbnail list was last tapped, then decide how to show the entry. A link ending in
 * jpg, or one equal to its thumbnail address, goes straight to DownloadSingleImage; any other link
 * page is queued on the string-download worker with ExtractImages set so its images get scraped.
 * The load-next and load-prev handlers copy a level's saved links into MyImageUnique, set a paging
 * flag for the image worker, and call PullImagesFromWeb. After a canvas image fades in, four
 * chained DispatcherTimers scroll it right, down, left and back up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;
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
        /// Starts a string download of MasterData.DownloadUrl with ExtractImages false. The
        /// completion handler therefore only stores the page text in DownloadStringData without
        /// scraping it. The add-favourite page then opens at once, without waiting for that
        /// download to finish.
        /// </summary>
        private void AddFav_Click(object sender, EventArgs e)
        {
            MasterData.ExtractImages = false;
            if (!backgroundWorkerDownloadString.IsBusy)
            {
                backgroundWorkerDownloadString.RunWorkerAsync();
            }
            // Forward user to detail page
            string url = string.Format("/Pages/AddFavoritePage.xaml");
            this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
        }

        private void Fav_Click(object sender, EventArgs e)
        {
            // Forward user to Favorites Page
            string url = string.Format("/Pages/FavoritesPage.xaml");
            this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Steps back one entry in the list last tapped and shows it. URLLevel is set to 2 first so
        /// that whichever download handler runs routes its result to the canvas. Example: with 5
        /// entries and index 0, the index becomes -1 and wraps to 4.
        /// </summary>
        private void PrevImg_Click(object sender, EventArgs e)
        {
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            // The pivot is unlocked while the image changes. The download completion handlers lock
            // it again if PivotLocked is still set.
            if (PivotLocked)
            {
                MainPivot.IsLocked = false;
            }

            switch (MasterData.ClickedImagedList)
            {
                case 1: // the first list was clicked L0
                    // Skips stepping when the list is empty or the stored index already lies past
                    // its end, for instance after the list was cleared and refilled with fewer
                    // entries.
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL0.Count - 1)
                    {
                        MasterData.DisplayImageIndex--;
                        if (MasterData.DisplayImageIndex < 0)
                        {
                            MasterData.DisplayImageIndex = MasterData.DisplayImageL0.Count - 1;
                        }
                        if (MasterData.DisplayImageIndex >= 0)
                        {
                            try
                            {
                                // Takes the last three characters of the link page address; a link
                                // ending in jpg is itself the picture. An address shorter than
                                // three characters makes Substring throw, which lands in the catch
                                // below.
                                if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Substring(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL.Length - 3, 3) == "jpg")
                                {
                                    DownloadSingleImage(MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL);
                                }
                                else if (MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL != MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsImageURL)
                                {
                                    // A link page that differs from its thumbnail address is
                                    // fetched and scraped by the string worker at level 2. Its
                                    // completion handler then shows what it finds. If that worker
                                    // is already busy, this request is not queued.
                                    MasterData.DownloadUrl = MasterData.DisplayImageL0[MasterData.DisplayImageIndex].DisplayCtsMasterPageURL;
                                    MasterData.ExtractImages = true;
                                    if (!backgroundWorkerDownloadString.IsBusy)
                                    {
                                        backgroundWorkerDownloadString.RunWorkerAsync();
                                    }
                                }
                                else
                                {
                                    // Link and thumbnail share one address, so that address is
                                    // loaded directly.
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

                // Same steps as the first case, applied to DisplayImageL1.
                case 2: // the second list was clicked L1
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL1.Count - 1)
                    {
                        MasterData.DisplayImageIndex--;
                        if (MasterData.DisplayImageIndex < 0)
                        {
                            MasterData.DisplayImageIndex = MasterData.DisplayImageL1.Count - 1;
                        }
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
                                    if (!backgroundWorkerDownloadString.IsBusy)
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
        }   // End of Prev_Image_Click
        

        /// <summary>
        /// Mirror of PrevImg_Click that moves forward. Example: with 5 entries and index 4, the
        /// index becomes 5 and wraps to 0. A double tap on the canvas also calls this through
        /// OnDoubleTap.
        /// </summary>
        private void NextImg_Click(object sender, EventArgs e)
        {
            
            // focus the canvas image right away
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            if (PivotLocked)
            {
                MainPivot.IsLocked = false;
            }


            switch (MasterData.ClickedImagedList)
            {
                case 1: // the first list was clicked L0
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL0.Count - 1)
                    {
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL0.Count - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                        }
                        // After the wrap the index is within range, so this test only guards the
                        // indexing below.
                        if (MasterData.DisplayImageIndex <= MasterData.DisplayImageL0.Count - 1)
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
                                    if (!backgroundWorkerDownloadString.IsBusy)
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

                case 2: // the second list was clicked L1
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL1.Count - 1)
                    {
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL1.Count - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                        }
                        if (MasterData.DisplayImageIndex <= MasterData.DisplayImageL1.Count - 1)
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
                                    if (!backgroundWorkerDownloadString.IsBusy)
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
            } //end swtich
        }   // End of NextImg_Click

        /// <summary>
        /// Writes the canvas image to the phone's picture library. It refuses while a slide show
        /// runs or a download is marked incomplete; either of these may replace CanvasImageSource
        /// while the save is in progress.
        /// </summary>
        private void SaveImg_Click(object sender, EventArgs e)
        {
            if (SlideShowActive == true || MasterData.DownloadComplete == false)
            {
                MessageBox.Show("You cannot save an image when donwload is in progress or slideshow is active. Please try after the download is complete or pause the slideshow.");
                return;
            }
            if (CanvasImageSource == null)
            {
                return;
            }

            ShowBusyAnimation("Saving...");
            // The bitmap is first re-encoded as JPEG into a fixed file in isolated storage,
            // replacing any earlier copy. That file is then reopened for reading to give
            // MediaLibrary.SavePicture a stream.
            string imageFile = "TileImg.jpg";
            MediaLibrary library = new MediaLibrary();
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            if (isf.FileExists(imageFile))
            {
                isf.DeleteFile(imageFile);
            }
            //save the image as Jpeg
            IsolatedStorageFileStream fileStream = isf.CreateFile(imageFile);
            // The cast relies on the canvas holding a BitmapImage, which is what both download
            // completion handlers assign.
            BitmapImage srcBitmap = (BitmapImage)CanvasImageSource;
            WriteableBitmap wb = new WriteableBitmap(srcBitmap);
            // Keeps the decoded pixel size and uses orientation 0 and quality 85 on the 0 to 100
            // scale.
            wb.SaveJpeg(fileStream, wb.PixelWidth, wb.PixelHeight, 0, 85);
            fileStream.Close();

            fileStream = isf.OpenFile(imageFile, FileMode.Open, FileAccess.Read);

            //Clean the logo title and remove the / nad _ characters for saving
                 string LogoTitle = MasterData.ImageUrl.Substring((MasterData.ImageUrl.Length - MasterData.ImageUrl.Length / 3), MasterData.ImageUrl.Length / 3);
                // The picture name taken above is the last third of MasterData.ImageUrl. Example:
                // for a 30-character address, Length/3 is 10, so Substring(20, 10) takes the final
                // 10 characters. Slashes in it are then turned into underscores.
                if(LogoTitle.Contains("/")) LogoTitle = LogoTitle.Replace("/", "_");

            library.SavePicture(LogoTitle, fileStream);
            System.Windows.MessageBox.Show("Image saved to saved pictures album");
            fileStream.Close();
            HideBusyAnimation("SaveImg_Click");
            
        }  // End of Save

        /// <summary>
        /// Loads the next batch of first-level thumbnails. In trial mode it only offers the
        /// purchase page and returns, so no further batch is loaded.
        /// </summary>
        private void C1LoadNext(object sender, EventArgs e)
        {
            // check for purchase in trial version
            if (MasterData.IsTrialMode)
            {
                // The Guide message box is waited on synchronously by blocking on its wait handle.
                // Button index 1 is OK and opens the marketplace page for this app.
                var result = Guide.BeginShowMessageBox("Purchase App?", "In trial Mode, only a few images will be loaded. Would you like to purchase the App?",
                         new List<string> { "Cancel", "OK" }, 0,
                         MessageBoxIcon.None, null, null);
                result.AsyncWaitHandle.WaitOne();
                int? choice;
                choice = Guide.EndShowMessageBox(result);
                if (choice == 1 && choice.HasValue)
                {
                    try
                    {
                        var marketplace = new MarketplaceDetailTask();
                        marketplace.Show();
                     }
                    catch
                    {

                    }
                }
                return;
            }
            // L1LoadNext tells backgroundWorkerDownloadImage_DoWork to move the level-1 window up
            // by imageLoadCount; DoWork clears the flag when it reads it.
            MasterData.URLLevel = 0;
            L1LoadNext = true;

            // The image worker reads only MyImageUnique, so the saved level-1 links are copied
            // back into it first.
            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes entry in MasterData.MyImageL1)
            {
                MasterData.MyImageUnique.Add(entry);
            }
            // Example: with 25 saved links and a window already ending at index 24, the test is 24
            // >= 24, so the user is told there is nothing more to load.
            if (MasterData.L1ImageUpperPointer >= MasterData.MyImageUnique.Count - 1)
            {
                MessageBox.Show("No more images to load");
                return;
            }
            // Clearing the bound list first makes the new batch replace the shown thumbnails
            // rather than add to them.
            MasterData.DisplayImageL0.Clear();
            PullImagesFromWeb();
        }

        /// <summary>
        /// Loads the previous batch of first-level thumbnails; there is no trial check here. DoWork
        /// moves the window down by imageLoadCount and clamps the starting index at 0, so a
        /// previous page near the start begins at the first link.
        /// </summary>
        private void C1LoadPrev(object sender, EventArgs e)
        {

            MasterData.URLLevel = 0;
            L1LoadPrev = true;
            if (MasterData.L1ImageLowerPointer < 0)
            {
                MessageBox.Show("No more images to load");
                return;
            }

            MasterData.MyImageUnique.Clear();
            foreach (ImageAttributes entry in MasterData.MyImageL1)
            {
                MasterData.MyImageUnique.Add(entry);
            }
            MasterData.DisplayImageL0.Clear();
            PullImagesFromWeb();
        }

        /// <summary>
        /// Second-level counterpart of C1LoadNext: it works on MyImageL2 and refills
        /// DisplayImageL1. Its end test compares L2ImagePointer with the number of links.
        /// </summary>
        private void C2LoadNext(object sender, EventArgs e)
        {
            if (MasterData.IsTrialMode)
            {
                var result = Guide.BeginShowMessageBox("Purchase App?", "In trial Mode, only a few images will be loaded. Would you like to purchase the App?",
                         new List<string> { "Cancel", "OK" }, 0,
                         MessageBoxIcon.None, null, null);
                result.AsyncWaitHandle.WaitOne();
                int? choice;
                choice = Guide.EndShowMessageBox(result);
                if (choice == 1 && choice.HasValue)
                {
                    try
                    {
                        var marketplace = new MarketplaceDetailTask();
                        marketplace.Show();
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
            foreach (ImageAttributes entry in MasterData.MyImageL2)
            {
                MasterData.MyImageUnique.Add(entry);
            }
            if (MasterData.L2ImagePointer >= MasterData.MyImageUnique.Count - 1)
            {
                MessageBox.Show("No more images to load");
                return;
            }
            MasterData.DisplayImageL1.Clear();
            PullImagesFromWeb();
        }

        /// <summary>
        /// Second-level counterpart of C1LoadPrev, working on MyImageL2 and DisplayImageL1.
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
            foreach (ImageAttributes entry in MasterData.MyImageL2)
            {
                MasterData.MyImageUnique.Add(entry);
            }
            MasterData.DisplayImageL1.Clear();
            PullImagesFromWeb();
        }

        /// <summary>
        /// Sets CancelDownload, which the image worker checks before each dispatch. The worker then
        /// clears the flag, cancels WC1 and ends the batch.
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
        /// Opens an e-mail draft with the current image address as both subject and body; no
        /// picture is attached.
        /// </summary>
        private void EmailImg_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailcomposetask = new EmailComposeTask();
            emailcomposetask.Subject = MasterData.ImageUrl;
            emailcomposetask.Body = MasterData.ImageUrl;
            emailcomposetask.Show();
        }

        /// <summary>
        /// Toggles swiping between pivot items and relabels the first menu item to match. The catch
        /// swallows any failure reading that menu item, whose index is fixed at 0.
        /// </summary>
        private void LockPivot_Click(object sender, EventArgs e)
        {
            try
            {
                var MenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];

                if (PivotLocked)
                {
                    MainPivot.IsLocked = false;
                    PivotLocked = false;
                    MenuItem.Text = "lock screen";
                }
                else
                {
                    MainPivot.IsLocked = true;
                    PivotLocked = true;
                    MenuItem.Text = "unlock screen";
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Stops all four auto-scroll stages; whichever stage is running stays at its current
        /// offset.
        /// </summary>
        private void StopScrolling_Click(object sender, EventArgs e)
        {
            ScrollHtimer.Stop();
            ScrollVtimer.Stop();
            ScrollVUtimer.Stop();
            ScrollHLtimer.Stop();
        }

        /// <summary>
        /// Starts or stops the slide show and relabels the second menu item. Starting shows the
        /// next image at once through SlideShowImg, which then starts the timer.
        /// </summary>
        private void SlideShow_Click(object sender, EventArgs e)
        {
            try
            {
                var MenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

                if (SlideShowActive)
                {
                    timer.Stop();
                    SlideShowActive = false;
                    MenuItem.Text = "start slide show";
                }
                else
                {
                    SlideShowActive = true;
                    SlideShowImg();
                    MenuItem.Text = "stop slide show";
                }
            }
            catch
            {
            }
               }

        /// <summary>
        /// Fits the canvas image into a fixed 480 by 660 box with uniform stretch, scrolls back to
        /// the origin, and clears any pinch zoom. Setting ImageFitToScreen makes later downloads
        /// use the same box.
        /// </summary>
        private void FitToScreen_Click(object sender, EventArgs e)
        {
            ImageFitToScreen = true;
            ImgZoom.Height = 660; ;
            ImgZoom.Width = 480;

            ImgZoom.Stretch = Stretch.Uniform; ;
            ImgZoom.Source = CanvasImageSource;
            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();

        }

        /// <summary>
        /// Restores the image to the pixel size recorded by the last download handler, with the
        /// same scroll and zoom reset.
        /// </summary>
        private void ActualSize_Click(object sender, EventArgs e)
        {
            ImageFitToScreen = false;

            ImgZoom.Stretch = Stretch.Uniform; ;
            ImgZoom.Height = CurrentImageHeight;
            ImgZoom.Width = CurrentImageWidth;
            ImgZoom.Source = CanvasImageSource;
            ImgScroll.ScrollToHorizontalOffset(0);
            ImgScroll.ScrollToVerticalOffset(0);
            ResetImagePosition();
        }

        /// <summary>
        /// Opens the last requested image address in the phone's browser. An address that does not
        /// parse as an absolute Uri throws inside the try, and nothing opens.
        /// </summary>
        private void LaunchIE_Click(object sender, EventArgs e)
        {
            if (MasterData.CurrentUrl == string.Empty)
            {
                return;
            }
            try
            {
                WebBrowserTask task = new WebBrowserTask();
                task.Uri = new Uri(MasterData.CurrentUrl);
                task.Show();
            }
            catch
            {
            }
        }

        private void ShowUrl_Click(object sender, EventArgs e)
        {
            if (MasterData.CurrentUrl == string.Empty)
            {
                return;
            }
            try
            {
                MessageBox.Show(MasterData.CurrentUrl);
            }
            catch
            {
            }
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            // Forward user to detail page
            string url = string.Format("/Pages/UserSettings.xaml");
            this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Each slide-show tick advances by one image.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            SlideShowImg();
        }

        /// <summary>
        /// Performs the same forward step as NextImg_Click but without unlocking the pivot, then
        /// starts the timer. DownloadImage and DownloadSingleImage stop the timer when they send a
        /// request. Their completion handlers start it again while SlideShowActive is set.
        /// </summary>
        private void SlideShowImg()
        {
            MasterData.URLLevel = 2;
            MasterData.DisplayImageL2.Clear();
            MasterData.MyImage.Clear();

            switch (MasterData.ClickedImagedList)
            {
                case 1: // the first list was clicked L0
                    if (MasterData.DisplayImageL0.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL0.Count - 1)
                    {
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL0.Count - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                        }
                        if (MasterData.DisplayImageIndex <= MasterData.DisplayImageL0.Count - 1)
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
                                    if (!backgroundWorkerDownloadString.IsBusy)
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

                case 2: // the second list was clicked L1
                    if (MasterData.DisplayImageL1.Count > 0 && MasterData.DisplayImageIndex <= MasterData.DisplayImageL1.Count - 1)
                    {
                        MasterData.DisplayImageIndex++;
                        if (MasterData.DisplayImageIndex > MasterData.DisplayImageL1.Count - 1)
                        {
                            MasterData.DisplayImageIndex = 0;
                        }
                        if (MasterData.DisplayImageIndex <= MasterData.DisplayImageL1.Count - 1)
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
                                    if (!backgroundWorkerDownloadString.IsBusy)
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
            }   //end switch
            // Started after every step, so the show also continues when the step took the
            // string-worker path, which never touches the timer.
            timer.Start();
        }

        /// <summary>
        /// automatically scrolls through the image
        /// </summary>
        private void AutoScroll()
        {
            HideBusyAnimation("DownLoadSingleFileData");
            // Scroll limits come from the image box size. The download handlers set that size
            // either to the picture's pixel size or to the fit box.
            scHeight = ImgZoom.Height;
            scWidth = ImgZoom.Width;
            scCurrHeight = 0;
            scCurrWidth = 0;
            ScrollHtimer.Interval = TimeSpan.FromMilliseconds(10);
            ScrollHtimer.Start();
        }

        /// <summary>
        /// Stage one moves right 2 pixels per tick until the offset passes the width minus 460,
        /// then starts the downward stage. Example: a 1000-pixel-wide box stops on the tick that
        /// reaches 542. A box 460 or narrower stops on the first tick.
        /// </summary>
        private void ScrollHtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth = scCurrWidth + 2; ;
            if (scCurrWidth > (scWidth - 460))
            {
                ScrollHtimer.Stop();
                ScrollVtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollVtimer.Start();
                return;
            }
            ImgScroll.ScrollToHorizontalOffset(scCurrWidth);
        }

        /// <summary>
        /// Stage two moves down 2 pixels per tick until the offset passes the height minus 700,
        /// then starts the leftward stage.
        /// </summary>
        private void ScrollVtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight = scCurrHeight + 2;
            if (scCurrHeight > (scHeight - 700))
            {
                ScrollVtimer.Stop();
                ScrollHLtimer.Interval = TimeSpan.FromMilliseconds(10);
                ScrollHLtimer.Start();
                return;
            }
            ImgScroll.ScrollToVerticalOffset(scCurrHeight);
        }

        /// <summary>
        /// Stage three moves back left until the horizontal offset drops below 1, then starts the
        /// upward stage.
        /// </summary>
        private void ScrollHLtimer_Tick(object sender, EventArgs e)
        {
            scCurrWidth = scCurrWidth - 2;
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
        /// The final stage returns to the top and stops without restarting stage one, so each image
        /// is scrolled through one loop.
        /// </summary>
        private void ScrollVUtimer_Tick(object sender, EventArgs e)
        {
            scCurrHeight = scCurrHeight - 2;

            if (scCurrHeight < 1)
            {
                ScrollVUtimer.Stop();
                return;
            }
            ImgScroll.ScrollToVerticalOffset(scCurrHeight);
        }
    }//End of Class IEServices

}//end of namespace
