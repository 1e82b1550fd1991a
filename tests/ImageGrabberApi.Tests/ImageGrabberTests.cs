/*
 * Runs the library's ImageGrabber and NGHelper calls against NatGeoStub, started in-process with
 * photos up to 30772 on a free loopback port. The static constructor makes that stub the default
 * proxy for every WebRequest, so requests to the two nationalgeographic host names reach it. Pages
 * the stub does not serve are written to temp files and passed as file URIs. Parallel test runs
 * are turned off, so the test that swaps the process-wide default proxy and restores it in a
 * finally block does not change what other tests reach.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ImageGrabberAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageGrabberApi.Tests
{
    // Runs through the stand-in NatGeoStub, started in-process and reached as the proxy.
    public class ImageGrabberTests
    {
        const string PhotoPage = "http://photography.nationalgeographic.com/photography/photo-of-the-day/30770-wild-horses/";
        const string ImageFolder = "http://images.nationalgeographic.com/wpf/media-live/photos/000/307/custom/";

        /// <summary>
        /// A static field initializer runs before the static constructor body, so the stub is
        /// already listening when it becomes the default proxy.
        /// </summary>
        static readonly IWebProxy Site = StartSite(30772);

        static ImageGrabberTests()
        {
            WebRequest.DefaultWebProxy = Site;
        }

        static IWebProxy StartSite(int latest)
        {
            // Binding to port 0 makes the system choose a free port, which is read and then
            // released so the stub can listen on it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            NatGeoStub.Program.Start(port, latest);
            return new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Writes the HTML to a new temp file and returns its file URI, so a test can hand the
        /// library a page the stub would not serve.
        /// </summary>
        static string PageFile(string html)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, html);
            return new Uri(path).AbsoluteUri;
        }

        [Fact]
        public void NGHelperGivesTheLatestWallpapersCountingDown()
        {
            // The stub's latest photo is 30772, so asking for two gives 30772 and then 30771.
            var images = NGHelper.GetPhotoOfTheDayFromNationalGeographic(2);

            Assert.Equal(new[] { "30772_1600x1200-wallpaper-cb1293718393.jpg", "30771_1600x1200-wallpaper-cb1293718393.jpg" },
                images.Select(i => i.Tag));
            Assert.All(images, i => Assert.Equal(new System.Drawing.Size(1600, 1200), i.Size));

            // a site with fewer photos than asked for: the count-down ends at the first photo that can't be had
            WebRequest.DefaultWebProxy = StartSite(2);
            try
            {
                // The call runs on a task with a one-minute wait, so a count-down that never ends
                // fails the test instead of hanging it.
                var fewer = Task.Run(() => NGHelper.GetPhotoOfTheDayFromNationalGeographic(5));
                Assert.True(fewer.Wait(TimeSpan.FromMinutes(1)));
                Assert.Equal(new[] { "2_1600x1200-wallpaper-cb1293718393.jpg", "1_1600x1200-wallpaper-cb1293718393.jpg" },
                    fewer.Result.Select(i => i.Tag));
            }
            finally
            {
                WebRequest.DefaultWebProxy = Site;
            }
        }

        [Fact]
        public void GetImageByTagDeepFollowsTheMarkedLinkToTheLatestWallpaper()
        {
            // The stub's index page links to the 30772 page, which has both a 990x742 image and a
            // wallpaper link, and the test expects the 1600x1200 wallpaper.
            var image = ImageGrabber.GetImageByTagDeep("http://photography.nationalgeographic.com/photography/photo-of-the-day", null,
                "photo-of-the-day", "http://photography.nationalgeographic.com", "jpg", 1, 0);

            Assert.Equal("30772_1600x1200-wallpaper-cb1293718393.jpg", image.Tag);
            Assert.Equal(1600, image.Width);

            // The first link here is "/" and the second is the wallpaper, whose upper-case .JPG
            // tag comes back unchanged.
            Assert.Equal("30771_1600x1200-wallpaper-cb1293718393.JPG", ImageGrabber.GetImageByTagDeep(PageFile("<a href=\"/\">Home</a>\n" +
                "<a href=\"" + ImageFolder + "30771_1600x1200-wallpaper-cb1293718393.JPG\">Wallpaper</a>"), null).Tag);
            // A page with no links gives null.
            Assert.Null(ImageGrabber.GetImageByTagDeep(PageFile("<p>No links</p>"), null));
        }

        [Fact]
        public void GetImageGivesThePagesImagesLargerThanAsked()
        {
            // The stub's 30770 page has a single img tag, a 990x742 JPEG.
            var image = Assert.Single(ImageGrabber.GetImage(PhotoPage, "jpg"));
            Assert.Equal("30770_990x742-cb1293718393.jpg", image.Tag);
            Assert.Equal(742, image.Height);

            // With the bounds 990 and 700, that 990x742 image is not returned.
            Assert.Empty(ImageGrabber.GetImage(PhotoPage, "jpg", 990, 700));

            // a relative source is passed over, an image that can't be had is left out, an upper-case extension is taken
            var page = PageFile("<img src=\"/logo.jpg\"><a href=\"http://photography.nationalgeographic.com/\">Home</a>\n" +
                "<img src=\"" + ImageFolder + "30773_990x742-cb1293718393.jpg\">\n<img src=\"" + ImageFolder + "30771_990x742-cb1293718393.JPG\">");
            // /logo.jpg is relative, and 30773 is above the stub's latest, so the stub answers 404
            // for it; only 30771 remains.
            Assert.Equal("30771_990x742-cb1293718393.JPG", Assert.Single(ImageGrabber.GetImage(page, "jpg")).Tag);
        }

        [Fact]
        public void GetFirstImageGivesThePagesFirstImage()
        {
            Assert.Equal("30770_990x742-cb1293718393.jpg", ImageGrabber.GetFirstImage(PhotoPage, "jpg").Tag);
        }

        [Fact]
        public void GetImageByMarkGivesTheImageNamedAfterTheMark()
        {
            // In the stub's pages, "primary_photo" is the class of the div that wraps the img.
            var image = ImageGrabber.GetImageByMark(PhotoPage, "primary_photo");

            Assert.Equal("30770_990x742-cb1293718393.jpg", image.Tag);
            Assert.Equal(990, image.Width);

            Assert.Equal("30771_990x742-cb1293718393.JPG", ImageGrabber.GetImageByMark(
                PageFile("<div class=\"primary_photo\"><img src=\"" + ImageFolder + "30771_990x742-cb1293718393.JPG\"></div>"), "primary_photo").Tag);
            // 30773 is above the stub's latest, so the marked image can't be downloaded and the
            // result is null.
            Assert.Null(ImageGrabber.GetImageByMark(
                PageFile("<div class=\"primary_photo\"><img src=\"" + ImageFolder + "30773_990x742-cb1293718393.jpg\"></div>"), "primary_photo"));
        }

        [Fact]
        public void DownloadImageGivesNullWhenTheImageCannotBeHad()
        {
            // The stub answers 404 for 30773, which is past its latest photo of 30772.
            Assert.Null(ImageGrabber.DownloadImage(ImageFolder + "30773_1600x1200-wallpaper-cb1293718393.jpg"));
        }

        [Fact]
        public void GetTagGivesTheFileNameOfAnImagePath()
        {
            // For the full image URL, the tag is the file name after its last slash.
            Assert.Equal("30772_1600x1200-wallpaper-cb1293718393.jpg", ImageGrabber.GetTag("jpg",
                ImageFolder + "30772_1600x1200-wallpaper-cb1293718393.jpg"));
        }
    }
}
