/*
 * Wraps one link string for data binding: setting DisplayLinks raises PropertyChanged with that
 * property's name, so bound controls refresh.
 */
using System.ComponentModel;
namespace WebPictureViewer
{
    public class DisplayWebLinks : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _displayLinks;

        
        public void NotifyPropertyChanged(string info)
        {
           if (PropertyChanged != null)
            {
               PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public string DisplayLinks
        {
            get { return this._displayLinks; }
            set
            {
                // Assigning an equal string raises no event, so bindings are not refreshed
                // needlessly.
                if (value != _displayLinks)
                {
                    _displayLinks = value;
                    NotifyPropertyChanged("DisplayLinks");
                }
            }
        }

    }
}
