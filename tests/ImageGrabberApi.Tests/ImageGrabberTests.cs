using System.Linq;
using System.Net;
using System.Net.Sockets;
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

        static ImageGrabberTests()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            NatGeoStub.Program.Start(port, 30772);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        [Fact]
        public void NGHelperGivesTheLatestWallpapersCountingDown()
        {
            var images = NGHelper.GetPhotoOfTheDayFromNationalGeographic(2);

            Assert.Equal(new[] { "30772_1600x1200-wallpaper-cb1293718393.jpg", "30771_1600x1200-wallpaper-cb1293718393.jpg" },
                images.Select(i => i.Tag));
            Assert.All(images, i => Assert.Equal(new System.Drawing.Size(1600, 1200), i.Size));
        }

        [Fact]
        public void GetImageByTagDeepFollowsTheMarkedLinkToTheLatestWallpaper()
        {
            var image = ImageGrabber.GetImageByTagDeep("http://photography.nationalgeographic.com/photography/photo-of-the-day", null,
                "photo-of-the-day", "http://photography.nationalgeographic.com", "jpg", 1, 0);

            Assert.Equal("30772_1600x1200-wallpaper-cb1293718393.jpg", image.Tag);
            Assert.Equal(1600, image.Width);
        }

        [Fact]
        public void GetImageGivesThePagesImagesLargerThanAsked()
        {
            var image = Assert.Single(ImageGrabber.GetImage(PhotoPage, "jpg"));
            Assert.Equal("30770_990x742-cb1293718393.jpg", image.Tag);
            Assert.Equal(742, image.Height);

            Assert.Empty(ImageGrabber.GetImage(PhotoPage, "jpg", 990, 700));
        }

        [Fact]
        public void GetFirstImageGivesThePagesFirstImage()
        {
            Assert.Equal("30770_990x742-cb1293718393.jpg", ImageGrabber.GetFirstImage(PhotoPage, "jpg").Tag);
        }

        [Fact]
        public void GetImageByMarkGivesTheImageNamedAfterTheMark()
        {
            var image = ImageGrabber.GetImageByMark(PhotoPage, "primary_photo");

            Assert.Equal("30770_990x742-cb1293718393.jpg", image.Tag);
            Assert.Equal(990, image.Width);
        }

        [Fact]
        public void DownloadImageGivesNullWhenTheImageCannotBeHad()
        {
            Assert.Null(ImageGrabber.DownloadImage(ImageFolder + "30773_1600x1200-wallpaper-cb1293718393.jpg"));
        }

        [Fact]
        public void GetTagGivesTheFileNameOfAnImagePath()
        {
            Assert.Equal("30772_1600x1200-wallpaper-cb1293718393.jpg", ImageGrabber.GetTag("jpg",
                ImageFolder + "30772_1600x1200-wallpaper-cb1293718393.jpg"));
        }
    }
}
