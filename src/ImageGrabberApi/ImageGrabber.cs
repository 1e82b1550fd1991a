using System;

using System.Collections.Generic;

using System.Linq;

using System.Net;


using System.IO;

using System.Drawing;





namespace ImageGrabberAPI

{
    public class ImageGrabber

    {

        /// <summary>
        /// Last extracted image address; GetImage and GetImageByMark reset it to empty before
        /// scanning.
        /// </summary>
        private static string imgPath;



        /// <summary>
        /// Holds the latest candidate or result; GetImageByTagDeep also treats a non-null value as
        /// "found" and stops checking further links.
        /// </summary>
        public static Image ImageToFind

        {

            get;

            set;

        }



        /// <param name="url">The page url</param>

        /// <param name="format">the image format like jpg,png`etc</param>

        /// <param name="width">width of image</param>

        /// <param name="height">height of image</param>

        /// <param name="takeOnlyFirst">if true: if exists takes only first image</param>

        /// <returns>Image list</returns>

        public static List<Image> GetImage(string url, string format, short width = 500, short height = 500, bool takeOnlyFirst = false)

        {

            List<Image> listImages = new List<Image>();



            try

            {

                using (WebClient wClient = new WebClient())

                {

                    ImageToFind = null;

                    imgPath = string.Empty;



                    string dwnString = wClient.DownloadString(url);

                    // Each piece after the first starts right after a src= in the page; piece 0 is
                    // the text before the first src= and is checked as well.
                    string[] imgPaths = dwnString.Split(new string[] { "src=" }, StringSplitOptions.None);





                    for (int i = 0; i < imgPaths.Length; i++)

                    {

                        string path = imgPaths[i];

                        int httpIndex = path.IndexOf("http://");

                        int formatIndex = path.IndexOf(string.Format(".{0}", format), StringComparison.OrdinalIgnoreCase);

                        if (httpIndex >= 0 && formatIndex > httpIndex)

                        {

                            imgPath = path.Substring(httpIndex, formatIndex - httpIndex + 4);



                            // DownloadImage returns null on any failure; an image is kept only if
                            // both sides are strictly larger than width and height, so a
                            // 500-pixel-wide image fails the defaults.
                            ImageToFind = DownloadImage(imgPath);



                            //dont take broken images

                            if (ImageToFind != null && (ImageToFind.Size.Width > width && ImageToFind.Height > height))

                            {

                                ImageToFind.Tag = GetTag(format, imgPath);

                                listImages.Add(ImageToFind);

                                // GetFirstImage relies on this to end the scan at the first
                                // accepted image.
                                if (takeOnlyFirst)

                                    break;

                            }



                        }



                    }

                }



            }

            catch (Exception)

            {

                throw;



            }





            return listImages;



        }



        public static Image GetFirstImage(string url, string format, short width = 500, short height = 500)

        {

            // An empty list yields null through FirstOrDefault; the result is also stored in
            // ImageToFind.
            ImageToFind = GetImage(url, format, width, height, true).FirstOrDefault();

            return ImageToFind;

        }



        public static Image GetImageByMark(string url, string mark, string format = "jpg")

        {

            try

            {

                using (WebClient wClient = new WebClient())

                {



                    ImageToFind = null;

                    imgPath = string.Empty;



                    string dwnString = wClient.DownloadString(url);





                    // If the mark is absent, markIndex is -1 and the next IndexOf throws on the
                    // negative start index; the catch rethrows it to the caller.
                    int markIndex = dwnString.IndexOf(mark);



                    int srcIndex = dwnString.IndexOf("src=", markIndex);

                    int formatIndex = dwnString.IndexOf("." + format, markIndex, StringComparison.OrdinalIgnoreCase);



                    // Starts five characters past src= to skip src=" and ends right after the
                    // extension. Example: src="x.jpg" at index s with format jpg gives formatIndex
                    // s+6 and length 5, so the result is x.jpg.
                    imgPath = dwnString.Substring(srcIndex + 5, formatIndex + format.Length - (srcIndex + 4));



                    // This method does no size check; a null download only leaves Tag unset.
                    ImageToFind = DownloadImage(imgPath);

                    if (ImageToFind != null)

                        ImageToFind.Tag = GetTag(format, imgPath);

                }



            }

            catch (Exception)

            {

                throw;



            }





            return ImageToFind;



        }



        /// <summary>
        /// Looks through a page's anchor links for a large image and follows links containing mark
        /// into deeper pages; the page download is outside any try, so its errors reach the caller.
        /// </summary>
        public static Image GetImageByTagDeep(string url, List<string> tags, string mark = "", string markIfNoHttpFound = "", string format = "jpg",

            int deepLevel = 0, int currentLevel=0)

        {

            ImageToFind = null;

            using (WebClient wClient = new WebClient())

            {

                string dwnString = wClient.DownloadString(url);



                var urls = LinkFinder.FindUris(dwnString, "href");



                // Starts at index 1, so the first link is never examined; a null list from
                // LinkFinder skips the loop entirely.
                for (int j = 1; urls != null && j < urls.Count; j++)

                {

                    var link = urls[j].ToString();



                    if (!link.Contains("http://"))

                        link= link.Insert(0, markIfNoHttpFound);





                    if (ImageToFind==null)

                    {

                        // Any failure for a single link, including errors inside a nested call, is
                        // swallowed and the loop moves on to the next link.
                        try

                        {

                            // Links shorter than 70 characters are ignored.
                            if (link.Length < 70)

                            {



                            }

                            else if (link.ToLower().Contains(string.Format(".{0}", format)))

                            {

                                imgPath = link.Substring(link.IndexOf("http://"), link.IndexOf(string.Format(".{0}", format), StringComparison.OrdinalIgnoreCase) - link.IndexOf("http://") + 4);

                                ImageToFind = DownloadImage(imgPath);



                                // Only images over 900 pixels on both sides are accepted; anything
                                // else is cleared so the next link can still be tried.
                                if (ImageToFind != null && (ImageToFind.Size.Width > 900 && ImageToFind.Height > 900))

                                {

                                    ImageToFind.Tag = GetTag(format, imgPath);

                                    break;

                                }

                                else

                                    ImageToFind = null;



                            }

                            else if (link.Contains(mark))

                            {

                                // deepLevel shrinks and currentLevel grows with each step.
                                // Example: starting at 1 and 0, the first recursion runs (1 >= 0),
                                // but inside it 0 >= 1 fails, so links are followed at most one
                                // level down.
                                if (deepLevel >= currentLevel)

                                {

                                    ImageToFind = GetImageByTagDeep(link, tags, mark,markIfNoHttpFound, format, deepLevel-1, currentLevel+1);

                                }

                            }

                        }

                        catch (Exception)

                        {



                        }

                    }

                   

                }

            }



            return ImageToFind;

        }



        public static string GetTag(string format, string path)

        {

            return path.Substring(path.LastIndexOf("/") + 1,

        path.IndexOf("." + format, StringComparison.OrdinalIgnoreCase) + format.Length

        - path.LastIndexOf("/"));

        }



        /// <summary>
        /// Fetches one URL as an image with a fixed user agent, a fixed referer and a 20-second
        /// timeout. Any exception is written to the console and turned into null, which callers use
        /// as their skip or stop signal.
        /// </summary>
        public static Image DownloadImage(string _URL)

        {

            Image _tmpImage = null;



            try

            {

                // Open a connection

                System.Net.HttpWebRequest _HttpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_URL);



                _HttpWebRequest.AllowWriteStreamBuffering = true;



                _HttpWebRequest.UserAgent = @"Opera/9.80 (Windows NT 6.1; U; en) Presto/2.7.62 Version/11.01";



                _HttpWebRequest.Referer = "http://www.google.com/";



                _HttpWebRequest.Timeout = 20000;

                // Request response:

                System.Net.WebResponse _WebResponse = _HttpWebRequest.GetResponse();



                // Open data stream:

                System.IO.Stream _WebStream = _WebResponse.GetResponseStream();



                // convert webstream to image

                _tmpImage = Image.FromStream(_WebStream);



                // Cleanup

                _WebResponse.Close();

            }

            catch (Exception _Exception)

            {

                // Error

                Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());

                return null;

            }



            return _tmpImage;

        }



    }

}
