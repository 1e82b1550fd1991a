using ImageGrabberAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageGrabberApi.Tests
{
    public class ImageGrabberTests
    {
        [Fact]
        public void GetTagGivesTheFileNameOfAnImagePath()
        {
            Assert.Equal("30772_1600x1200-wallpaper-cb1293718393.jpg", ImageGrabber.GetTag("jpg",
                "http://images.nationalgeographic.com/wpf/media-live/photos/000/307/custom/30772_1600x1200-wallpaper-cb1293718393.jpg"));
        }
    }
}
