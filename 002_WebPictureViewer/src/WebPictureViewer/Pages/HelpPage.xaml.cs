/*
 * Code-behind for the help page; it only loads its XAML-defined content.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WebPictureViewer
{
    public partial class HelpPage : PhoneApplicationPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
