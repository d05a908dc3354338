/*
 * Plain holder for an image's name, URL, source page URL and index, with no change notification.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WebPictureViewer
{
    public class ImageAttributes
    {
        public string ImageName
        {get;set;}
        public string ImageURL
        {get;set;}
        public string ImageMasterPageURL
        { get; set; }
        public int ImageIndex
        { get; set; }
    }
}
