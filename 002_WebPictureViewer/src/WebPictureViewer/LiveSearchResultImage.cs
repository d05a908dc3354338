/*
 * Holds one image search result as three settable strings: a title, a media URL and a page URL.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;

namespace WebPictureViewer
{
    public class LiveSearchResultImage
    {
        public string Title { get; set; }
        public string MediaUrl { get; set; }
        public string Url { get; set; }
    }
}
