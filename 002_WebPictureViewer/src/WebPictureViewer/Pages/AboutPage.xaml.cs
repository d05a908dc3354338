/*
 * A page with no logic of its own beyond loading its markup.
 */
using Microsoft.Phone.Controls;

namespace WebPictureViewer
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
