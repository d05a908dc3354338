// Stand-in for the phone itself: where it keeps its state and how it shows things to the person.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace WindowsPhone
{
    internal static class Handset
    {
        internal static TextWriter Output = Console.Out;

        // the app's title from its manifest, shown on its own tile
        internal static string AppTitle = "";

        // The person's answer to a Guide message box: the number of the button, or null.
        internal static Func<string, string, IList<string>, int?> AskMessageBox = (title, text, buttons) => null;

        // The app has ended (Closing after the last back, or an unhandled exception).
        internal static Action<string> AppEnded = reason => { };

        static Handset()
        {
            // Silverlight's WebClient reads the whole response before it completes (AllowReadStreamBuffering)
            WebRequest.RegisterPrefix("http://", new BufferedRequests());
            WebRequest.RegisterPrefix("https://", new BufferedRequests());
        }

        // the first call sets the phone up (the static constructor above)
        internal static void Start()
        {
        }

        internal static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PHONE_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wp7phone");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        internal static string Path(string name)
        {
            return System.IO.Path.Combine(DataFolder, name);
        }

        internal static void Show(string line)
        {
            lock (Output)
            {
                Output.WriteLine(line);
                Output.Flush();
            }
        }

        private class BufferedRequests : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                HttpWebRequest request = WebRequest.CreateHttp(uri);
                request.AllowReadStreamBuffering = true;
                return request;
            }
        }
    }
}
