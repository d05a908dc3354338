/*
 * Keeps download state in static fields shared across the program: two WebClient instances created
 * when the type loads, a wait event and two background-worker slots.
 */
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace WebPictureViewer
{
	public class DownLoadFiles
    {
        public static WebClient WC1 = new WebClient();
        public static WebClient WC2 = new WebClient();
        /// <summary>
        /// Starts unsignaled, so a wait on it blocks until Set is called.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false); 
        public static BackgroundWorker backgroundWorkerDownloadImage;
        public static BackgroundWorker backgroundWorkerDownloadString;

        public static void Initialize()

        {
        }
    }
}
