/*
 * Plain data record for one saved bookmark: its creation time, name, address, stored credentials
 * and a default flag, serialized as a list elsewhere.
 */
using System;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace WebPictureViewer
{
    public class BookMarks
    {
        public DateTime BookMarkCreateTS { get; set; }
        public string BookMarkName { get; set; }
        public string BookMarkUrl { get; set; }
        public string BookMarkUlrUserid { get; set; }
        public string BookMarkUrlPwd { get; set; }
        public bool BookMarkUrlIsDefault { get; set; }
    }
}
