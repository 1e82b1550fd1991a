// NatGeoStub: a plain stand-in for the National Geographic site (photography.nationalgeographic.com and
// images.nationalgeographic.com), reached as an HTTP proxy. It is not the real site: it holds the photos numbered 1
// to <latest> and builds every page and image on request.
// Usage: NatGeoStub.exe <port> <latest>
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NatGeoStub
{
    public class Program
    {
        const string ImageUrl = "http://images.nationalgeographic.com/wpf/media-live/photos/000/307/custom/";

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), int.Parse(args[1]));
            Console.WriteLine("NatGeoStub listening on port {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port, int latest)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://*:{0}/", port));
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext(), latest); }) { IsBackground = true }.Start();
        }

        static void Answer(HttpListenerContext context, int latest)
        {
            string path = context.Request.Url.AbsolutePath;
            Match photo = Regex.Match(path, @"^/photography/photo-of-the-day/(\d{1,9})-[\w-]+/$");
            Match image = Regex.Match(path, @"^/wpf/media-live/photos/000/307/custom/([1-9]\d{0,8})_([1-9]\d{0,3})x([1-9]\d{0,3})[\w-]*\.jpg$", RegexOptions.IgnoreCase);
            byte[] body = null;

            if (path == "/photography/photo-of-the-day")
                body = Page(string.Format("<a href=\"/photography/photo-of-the-day/{0}-wild-horses/\">Today's photo</a>", latest));
            else if (photo.Success && int.Parse(photo.Groups[1].Value) <= latest)
                body = Page(string.Format("<div class=\"primary_photo\"><img src=\"{0}{1}_990x742-cb1293718393.jpg\" alt=\"Photo {1}\"></div>\n" +
                    "<a href=\"{0}{1}_1600x1200-wallpaper-cb1293718393.jpg\">Download Wallpaper</a>", ImageUrl, photo.Groups[1].Value));
            else if (image.Success && int.Parse(image.Groups[1].Value) <= latest)
                body = Jpeg(image.Groups[1].Value, int.Parse(image.Groups[2].Value), int.Parse(image.Groups[3].Value));

            if (body == null)
                context.Response.StatusCode = 404;
            else
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // The first link is the site's navigation, which the library skips.
        static byte[] Page(string content)
        {
            return Encoding.UTF8.GetBytes("<html><body>\n<a href=\"/photography/photo-of-the-day/\">Photo of the day</a>\n" +
                content + "\n</body></html>");
        }

        static byte[] Jpeg(string number, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, height / 8))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.DarkOliveGreen);
                graphics.DrawString(number, font, Brushes.Gold, 10, 10);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
