/*
 * Plain data holder for one image's name, two URL strings and an integer index, with no logic or
 * validation.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Scheduler;
using System.Windows.Threading;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;


namespace ScheduledTaskAgentImageDownload
{
    public class ImageAttributes
    {
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public string ImageMasterPageURL { get; set; }
        /// <summary>
        /// Reads as 0 until assigned.
        /// </summary>
        public Int32 ImageIndex { get; set; }
    }
}
