/*
 * Holds one bookmark's values for display: a creation timestamp, a name, a URL, a user id, a
 * password and a default flag. Each setter stores a new value only when it differs from the
 * current one, then raises PropertyChanged with that property's exact name, so a listener such as
 * a data binding refreshes only that field. Assigning an equal value raises nothing. No value is
 * checked, so null strings and the default DateTime are accepted.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WebPictureViewer
{
    public class DisplayBookMarks : INotifyPropertyChanged
    {
        // Property Changed Event ...
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscribers the event field is null
        /// and the call does nothing. The string must match the property name exactly, or listeners
        /// cannot tie the change to a property.
        /// </summary>
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private System.DateTime _displayBookMarkCreateTS;
        private string _displayBookMarkName;
        private string _displayBookMarkUrl;
        private string _displayBookMarkUlrUserid;
        private string _displayBookMarkUrlPwd;
        private bool _displayBookMarkUrlIsDefault;

        public System.DateTime DisplayBookMarkCreateTS
        {
            get { return _displayBookMarkCreateTS; }
            set
            {
                // DateTime compares by value, so setting the same moment again raises no
                // notification.
                if (value != _displayBookMarkCreateTS)
                {
                    _displayBookMarkCreateTS = value;
                    NotifyPropertyChanged("DisplayBookMarkCreateTS");
                }
            }
        }

        public string DisplayBookMarkName
        {
            get { return _displayBookMarkName; }
            set
            {
                // String != compares contents, not references, so an equal string from another
                // source raises no event, and null replacing null raises nothing either.
                if (value != _displayBookMarkName)
                {
                    _displayBookMarkName = value;
                    NotifyPropertyChanged("DisplayBookMarkName");
                }
            }
        }

        public string DisplayBookMarkUrl
        {
            get { return _displayBookMarkUrl; }
            set
            {
                if (value != _displayBookMarkUrl)
                {
                    _displayBookMarkUrl = value;
                    NotifyPropertyChanged("DisplayBookMarkUrl");
                }
            }
        }

        public string DisplayBookMarkUlrUserid
        {
            get { return _displayBookMarkUlrUserid; }
            set
            {
                if (value != _displayBookMarkUlrUserid)
                {
                    _displayBookMarkUlrUserid = value;
                    NotifyPropertyChanged("DisplayBookMarkUlrUserid");
                }
            }
        }

        public string DisplayBookMarkUrlPwd
        {
            get { return _displayBookMarkUrlPwd; }
            set
            {
                if (value != _displayBookMarkUrlPwd)
                {
                    _displayBookMarkUrlPwd = value;
                    NotifyPropertyChanged("DisplayBookMarkUrlPwd");
                }
            }
        }

        public bool DispplayBookMarkUrlIsDefault
        {
            get { return _displayBookMarkUrlIsDefault; }
            set
            {
                if (value != _displayBookMarkUrlIsDefault)
                {
                    _displayBookMarkUrlIsDefault = value;
                    NotifyPropertyChanged("DispplayBookMarkUrlIsDefault");
                }
            }
        }


    }

}
