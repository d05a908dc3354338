/*
 * Holds display state for data binding: two link strings, an image, an index, three image size
 * values and a custom width and height. Each property setter stores a new value and then calls
 * NotifyPropertyChanged with the property's own name. This lets any bound listener refresh, and it
 * happens only when the value actually differs from the stored one.
 */
using System.Windows.Media;
using System.ComponentModel;

namespace WebPictureViewer
{
    /// <summary>
    /// Instances start with null strings and image and zero integers, so the first assignment of
    /// null or 0 raises no event.
    /// </summary>
    public class DisplayBingWebLinks : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so callers can also raise a change notification for any name, including one that
        /// matches no property here.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
            {
                // The sender is this object, and the argument carries the name that bindings use
                // to choose which value to reread.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private string _displayLinks;
        private string _displayThumpLinks;
        private ImageSource _displayCtsBitmapImage;
        private int _displayCtsImageIndex;
        private int _displayCtsImageHeight;
        private int _displayCtsImageWidth;
        private int _displayCtsImageSize;
        private int _customWidth;
        private int _customHeight;
                

        public string DisplayThumpLinks
        {
            get { return _displayThumpLinks; }
            set
            {
                // String != compares contents, so assigning an equal string raises nothing, while
                // null to empty still counts as a change.
                if (value != _displayThumpLinks)
                {
                    _displayThumpLinks = value;
                    // The name passed must match the property name exactly, or bound listeners
                    // will not refresh this value.
                    NotifyPropertyChanged("DisplayThumpLinks");
                }
            }
        }


        public string DisplayLinks
        {
            get { return _displayLinks; }
            set
            {
                if (value != _displayLinks)
                {
                    _displayLinks = value;
                    NotifyPropertyChanged("DisplayLinks");
                }
            }
        }

        public ImageSource DisplayCtsBitmapImage
        {
            get { return _displayCtsBitmapImage; }
            set
            {
                // ImageSource is compared by reference, so assigning a different object that holds
                // the same picture still notifies.
                if (value != _displayCtsBitmapImage)
                {
                    _displayCtsBitmapImage = value;
                    NotifyPropertyChanged("DisplayCtsBitmapImage");
                }
            }
        }
        public int DisplayCtsImageIndex
        {
            get { return _displayCtsImageIndex; }
            set
            {
                // Integer comparison means setting 0 on a new instance stays silent.
                if (value != _displayCtsImageIndex)
                {
                    _displayCtsImageIndex = value;
                    NotifyPropertyChanged("DisplayCtsImageIndex");
                }
            }
        }
        public int DisplayCtsImageHeight
        {
            get { return _displayCtsImageHeight; }
            set
            {
                if (value != _displayCtsImageHeight)
                {
                    _displayCtsImageHeight = value;
                    NotifyPropertyChanged("DisplayCtsImageHeight");
                }
            }
        }
        public int DisplayCtsImageWidth
        {
            get { return _displayCtsImageWidth; }
            set
            {
                if (value != _displayCtsImageWidth)
                {
                    _displayCtsImageWidth = value;
                    NotifyPropertyChanged("DisplayCtsImageWidth");
                }
            }
        }
        public int DisplayCtsImageSize
        {
            get { return _displayCtsImageSize; }
            set
            {
                if (value != _displayCtsImageSize)
                {
                    _displayCtsImageSize = value;
                    NotifyPropertyChanged("DisplayCtsImageSize");
                }
            }
        }


        public int CustomWidth
        {
            get { return _customWidth; }
            set
            {
                // Set and notify after the stored value changes, matching every other property in
                // the class.
                if (value != _customWidth)
                {
                    _customWidth = value;
                    NotifyPropertyChanged("CustomWidth");
                }
            }
        }
        public int CustomHeight
        {
            get { return _customHeight; }
            set
            {
                if (value != _customHeight)
                {
                    _customHeight = value;
                    NotifyPropertyChanged("CustomHeight");
                }
            }
        }




    }
}
