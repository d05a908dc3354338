/*
 * Holds one web image's values for display: a numeric index, a name, the image URL, the URL of the
 * page it came from, and the ImageSource to draw. Each setter raises PropertyChanged, by property
 * name, only when the value actually changes, so listeners redraw just that field.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace WebPictureViewer
{
    public class DisplayWebImages : INotifyPropertyChanged
    {
        // Property Changed Event ...
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise every subscriber runs synchronously
        /// on the calling thread before this returns.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private int _displayCtsImageIndex;
        private string _displayCtsName;
        private string _displayCtsImageURL;
        private string _displayCtsMasterPageURL;
        private ImageSource _displayCtsBitmapImage;
       
        public int DisplayCtsImageIndex
        {
            get { return _displayCtsImageIndex; }
            set
            {
                // The backing field starts at 0, so setting the index to 0 on a fresh object
                // raises nothing.
                if (value != _displayCtsImageIndex)
                {
                    _displayCtsImageIndex = value;
                    NotifyPropertyChanged("DisplayCtsImageIndex");
                }
            }
        }

        public string DisplayCtsName
        {
            get { return _displayCtsName; }
            set
            {
                if (value != _displayCtsName)
                {
                    _displayCtsName = value;
                    NotifyPropertyChanged("DisplayCtsName");
                }
            }
        }

        public string DisplayCtsImageURL
        {
            get { return _displayCtsImageURL; }
            set
            {
                if (value != _displayCtsImageURL)
                {
                    _displayCtsImageURL = value;
                    NotifyPropertyChanged("DisplayCtsImageURL");
                }
            }
        }


        public string DisplayCtsMasterPageURL
        {
            get { return _displayCtsMasterPageURL; }
            set
            {
                if (value != _displayCtsMasterPageURL)
                {
                    _displayCtsMasterPageURL = value;
                    NotifyPropertyChanged("DisplayCtsMasterPageURL");
                }
            }
        }

        public ImageSource DisplayCtsBitmapImage
        {
            get { return _displayCtsBitmapImage; }
            set
            {
                // ImageSource does not overload !=, so this compares references: a new image
                // object with the same pixels still notifies, while reassigning the same object
                // does not.
                if (value != _displayCtsBitmapImage)
                {
                    _displayCtsBitmapImage = value;
                    NotifyPropertyChanged("DisplayCtsBitmapImage");
                }
            }
        }
    }
}
