/*
 * Serves a temporary folder through a local WebServer, and the tests fill that folder with
 * generated pictures and simple pages. The same address serves as the proxy handed to a Phone.
 * Dispose stops the server before deleting the folder.
 */
using BingWeb;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace WebPictureViewer.Tests
{
    // A web of the test's own: a folder of pages and pictures behind the web stand-in.
    public sealed class Web : IDisposable
    {
        private readonly WebServer server;

        public Web()
        {
            // Folder is set by its initializer before this body runs, so the folder exists before
            // the server is started on it.
            Directory.CreateDirectory(Folder);
            server = new WebServer(Folder, 0);
        }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "wp7web-" + Guid.NewGuid());

        public string Root
        {
            get { return "http://127.0.0.1:" + server.Port; }
        }

        public string Proxy
        {
            // This is the same address as Root, so a Phone given it as its proxy sends its proxied
            // requests here.
            get { return Root; }
        }

        // a picture whose size tells it apart on the screen
        public void Picture(string name, int width, int height)
        {
            string file = Path.Combine(Folder, name);
            // A name may include subfolders, so those are created first. ImageSharp picks the
            // encoder from the file extension.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var picture = new Image<Rgba32>(width, height, new Rgba32(200, 40, 40)))
            {
                picture.Save(file);
            }
        }

        public void Page(string name, string title, params string[] body)
        {
            string file = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Each body part goes on its own line inside a minimal page with the given title.
            File.WriteAllText(file, "<html><head><title>" + title + "</title></head><body>\n" + string.Join("\n", body) + "\n</body></html>\n");
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
