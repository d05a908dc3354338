// Stand-in for the web: serves a folder's files on 127.0.0.1:PORT and answers Bing API 2.0 image
// queries from the folder's pictures. It takes requests in proxy form too; other hosts get 502.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace BingWeb
{
    public sealed class WebServer : IDisposable
    {
        private static readonly string[] PictureTypes = { ".jpg", ".jpeg", ".png", ".gif" };
        private readonly string folder;
        private readonly TcpListener listener;
        private readonly ConcurrentDictionary<string, byte[]> thumbnails = new ConcurrentDictionary<string, byte[]>();

        public WebServer(string folder, int port)
        {
            this.folder = Path.GetFullPath(folder);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public int Port { get; }

        public static void Main(string[] args)
        {
            using (var server = new WebServer(args[0], int.Parse(args[1], CultureInfo.InvariantCulture)))
            {
                Console.WriteLine("serving " + server.folder + " on http://127.0.0.1:" + server.Port + "/ and Bing image search for api.bing.net");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // Reads one request line and the headers, ignores any body and answers once
                    // per connection with Connection: close, where a full HTTP/1.1 server could
                    // keep the connection open for further requests.
                    string[] request = reader.ReadLine()?.Split(' ');
                    string host = null;
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    {
                        if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        {
                            host = line.Substring(5).Trim();
                        }
                    }
                    if (request == null || request.Length < 3)
                    {
                        return;
                    }
                    Uri target = request[1].StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                        ? new Uri(request[1])
                        : new Uri("http://" + (host ?? "127.0.0.1:" + Port) + request[1]);
                    Answer(stream, request[0], target);
                }
                catch (IOException)
                {
                }
            }
        }

        private void Answer(Stream stream, string method, Uri target)
        {
            bool ours = (target.Host == "127.0.0.1" || target.Host == "localhost") && target.Port == Port;
            // A real proxy would forward requests for any host; here anything but a GET to this
            // server or to api.bing.net gets a 502 reply instead.
            if (method != "GET" || !(ours || target.Host == "api.bing.net"))
            {
                Reply(stream, 502, "text/plain", Encoding.UTF8.GetBytes("Bad gateway: this web serves only api.bing.net and 127.0.0.1:" + Port));
                return;
            }
            Dictionary<string, string> query = Query(target);
            if (target.Host == "api.bing.net" && target.AbsolutePath == "/xml.aspx")
            {
                Reply(stream, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(ImageSearch(query)));
                return;
            }
            string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(target.AbsolutePath).TrimStart('/')));
            if (target.AbsolutePath == "/thumbnail.aspx" && query.TryGetValue("file", out string file))
            {
                path = Path.GetFullPath(Path.Combine(folder, file));
                if (path.StartsWith(folder, StringComparison.Ordinal) && File.Exists(path))
                {
                    Reply(stream, 200, ContentType(path), Thumbnail(path));
                    return;
                }
            }
            if (Directory.Exists(path))
            {
                path = Path.Combine(path, "index.html");
            }
            if (!path.StartsWith(folder, StringComparison.Ordinal) || !File.Exists(path))
            {
                Reply(stream, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                return;
            }
            Reply(stream, 200, ContentType(path), File.ReadAllBytes(path));
        }

        // Bing API 2.0: the folder's pictures whose names hold every word of the query, Image.Count from Image.Offset
        private string ImageSearch(Dictionary<string, string> query)
        {
            string[] words = (query.TryGetValue("Query", out string text) ? text : "").ToLowerInvariant()
                .Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> pictures = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => PictureTypes.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => words.All(w => Path.GetFileName(f).ToLowerInvariant().Contains(w)))
                .OrderBy(f => f, StringComparer.Ordinal).ToList();
            int offset = Number(query, "Image.Offset", 0);
            int count = Number(query, "Image.Count", 10);
            XNamespace element = "http://schemas.microsoft.com/LiveSearch/2008/04/XML/element";
            XNamespace mms = "http://schemas.microsoft.com/LiveSearch/2008/04/XML/multimedia";
            var results = new XElement(mms + "Results");
            foreach (string picture in pictures.Skip(offset).Take(count))
            {
                string relative = Path.GetRelativePath(folder, picture).Replace('\\', '/');
                IImageInfo info = Image.Identify(picture);
                byte[] thumbnail = Thumbnail(picture);
                IImageInfo thumbnailInfo = Image.Identify(thumbnail);
                results.Add(new XElement(mms + "ImageResult",
                    new XElement(mms + "Title", Path.GetFileNameWithoutExtension(picture)),
                    new XElement(mms + "MediaUrl", "http://127.0.0.1:" + Port + "/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString))),
                    new XElement(mms + "Width", info.Width),
                    new XElement(mms + "Height", info.Height),
                    new XElement(mms + "FileSize", new FileInfo(picture).Length),
                    new XElement(mms + "Thumbnail",
                        new XElement(mms + "Url", "http://127.0.0.1:" + Port + "/thumbnail.aspx?file=" + Uri.EscapeDataString(relative)),
                        new XElement(mms + "Width", thumbnailInfo.Width),
                        new XElement(mms + "Height", thumbnailInfo.Height),
                        new XElement(mms + "FileSize", thumbnail.Length))));
            }
            var response = new XElement(element + "SearchResponse", new XAttribute("Version", "2.0"),
                new XElement(element + "Query", new XElement(element + "SearchTerms", text)),
                new XElement(mms + "Image", new XAttribute(XNamespace.Xmlns + "mms", mms.NamespaceName),
                    new XElement(mms + "Total", pictures.Count),
                    new XElement(mms + "Offset", offset),
                    results));
            return new XDocument(new XDeclaration("1.0", "utf-8", null), response).ToString();
        }

        // the picture scaled down to 160 pixels at the most, in its own format
        private byte[] Thumbnail(string picture)
        {
            return thumbnails.GetOrAdd(picture, p =>
            {
                using (Image image = Image.Load(p, out SixLabors.ImageSharp.Formats.IImageFormat format))
                using (var thumbnail = new MemoryStream())
                {
                    double scale = Math.Min(1, 160.0 / Math.Max(image.Width, image.Height));
                    image.Mutate(i => i.Resize(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))));
                    image.Save(thumbnail, format);
                    return thumbnail.ToArray();
                }
            });
        }

        private static Dictionary<string, string> Query(Uri target)
        {
            var query = new Dictionary<string, string>();
            foreach (string pair in target.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = pair.Split('=', 2);
                query[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1].Replace('+', ' ')) : "";
            }
            return query;
        }

        private static int Number(Dictionary<string, string> query, string name, int otherwise)
        {
            return query.TryGetValue(name, out string value) && int.TryParse(value, out int number) ? number : otherwise;
        }

        private static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    return "text/html; charset=utf-8";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                case ".xml":
                case ".rss":
                    return "application/rss+xml; charset=utf-8";
                default:
                    return "application/octet-stream";
            }
        }

        private static void Reply(Stream stream, int status, string contentType, byte[] body)
        {
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Gateway";
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + contentType
                + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
