// The library's example: saves National Geographic's photos of the day into a folder,
// as the window's "Save image of the day" does, and prints each saved path.
// Usage: ImageGrabberExample.exe <count> <folder>
using System;
using System.IO;
using ImageGrabberAPI;

namespace ImageGrabberExample
{
    class Program
    {
        /// <summary>
        /// args[0] is the count and args[1] the folder; if either is missing, this throws before
        /// any download.
        /// </summary>
        static void Main(string[] args)
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(args[1]);
            foreach (var image in NGHelper.GetPhotoOfTheDayFromNationalGeographic(int.Parse(args[0])))
            {
                string filename = Path.Combine(args[1], image.Tag.ToString());
                image.Save(filename);
                Console.WriteLine(filename);
            }
        }
    }
}
