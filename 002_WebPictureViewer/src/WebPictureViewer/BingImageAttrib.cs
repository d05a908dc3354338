/*
 * Holds one image result as plain settable properties: a full-image URL, a thumbnail URL, and
 * integer height, width and size, with no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;

namespace WebPictureViewer
{
    public class BingImageAttrib
    {
        public string ImageUrl { get; set; }
        public string ThumpUrl { get; set; }

        public int ImageHeight { get; set; }
        public int ImageWidth { get; set; }
        public int ImageSize { get; set; }
    }
}
