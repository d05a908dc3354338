using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

namespace WebPictureViewer
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }


        // Code to execute when Application.Launching event is raised
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Launching marks the run state before any data is loaded. MainPage sets the same
            // value again when it loads.
            MasterData.AppRunStats = "Launching";

            // Bookmarks are read back from isolated storage on both Launching and Activated,
            // because Deactivated and Closing are where they are written.
            MyApp_LoadData();

            DownLoadFiles.Initialize();

            MasterData.IsTrialMode = IsTrial();
        }

        // Code to execute when Application.Activated event is raised
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Activated refreshes the trial flag first, so it reflects the current license even
            // after the app resumes.
            MasterData.IsTrialMode = IsTrial();

            MyApp_LoadData();

            DownLoadFiles.Initialize();
        }

        // Code to execute when Application.Deactivated event is raised
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Deactivated may be the last chance to save before the app is tombstoned, and Closing
            // is not raised in that case.
            MyApp_SaveData();
        }

        // Code to execute when Application.Closing event is raised
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            MyApp_SaveData();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }

            // A failed navigation still persists bookmarks, so edits survive if the app then ends.
            MyApp_SaveData();
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Handled is never set, so the exception still counts as unhandled. Bookmarks and the
            // trial flag are saved before that happens.
            if (Debugger.IsAttached)
            {
                MessageBox.Show(e.ExceptionObject.Message);
                Debugger.Break();
            }

            MyApp_SaveData();
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();

            // The first completed navigation finishes setup. That handler detaches itself, so
            // RootVisual is assigned only once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        // Load data for the ViewModel Items
        private void MyApp_LoadData()
        {
            // These file names must match the ones in MyApp_SaveData, or saved bookmarks are not
            // found on the next load.
            MasterData.MyBookMarks = SerializeOrDeSerializeMyFileData.DeSerializeMyData("MyBookMarks.txt");
            MasterData.MyRSSBookMarks = SerializeOrDeSerializeMyFileData.DeSerializeMyData("MyRSSBookMarks.txt");
            // Populating runs only after both lists are deserialized.
            MasterData.PouplateBookMarks();
            MasterData.PouplateRSSBookMarks();
        }

        private void MyApp_SaveData()
        {
            SerializeOrDeSerializeMyFileData.SerializeMyData("MyBookMarks.txt", MasterData.MyBookMarks);
            SerializeOrDeSerializeMyFileData.SerializeMyData("MyRSSBookMarks.txt", MasterData.MyRSSBookMarks);

            // The trial state is written as a one-item list holding "True" or "False". It is
            // queried fresh from the license at save time rather than taken from
            // MasterData.IsTrialMode.
            List<string> myTrialFlag = new List<string>();
            bool myTrialFlag1 = IsTrial();
            string myTrialFlag2 = "";

            if (myTrialFlag1)
            {
                myTrialFlag2 = "True";
            }
            else
            {
                myTrialFlag2 = "False";
            }

            myTrialFlag.Add(myTrialFlag2);
            SerializeOrDeSerializeMyFileData.SaveTrialSettings("TrialStatus.txt", myTrialFlag);
        }


        /// <summary>
        /// Determines whether the application runs in trial mode,
        /// using the standard Windows Phone license information.
        /// </summary>
        /// <returns>Boolean - true if the application is a trial version</returns>
        static bool IsTrial()
        {
            LicenseInformation licenseInformation = new LicenseInformation();

            licenseInformation = new LicenseInformation();
            // The license is queried on every call, and Launching, Activated and each save all
            // call this.
            return licenseInformation.IsTrial();
        }
    }
}
