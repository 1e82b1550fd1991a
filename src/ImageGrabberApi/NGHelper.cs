/*
 * Collects recent daily photos from a hard-coded site. It first finds the current photo with
 * ImageGrabber.GetImageByTagDeep, at most one level deep. Then it reads the leading number from
 * that photo's file name and counts it down, building a wallpaper URL for each number and keeping
 * the large images.
 */
using System;

using System.Collections.Generic;



using System.Drawing;






namespace ImageGrabberAPI

{
    public static class NGHelper//NationalGeographicHelper

    {

        /// <param name="latestCount">1-5</param>

        public static List<Image> GetPhotoOfTheDayFromNationalGeographic(int latestCount)

        {

            List<Image> images = new List<Image>();



            Image photoOfTheDay = ImageGrabber.GetImageByTagDeep("http://photography.nationalgeographic.com/photography/photo-of-the-day", null,

                "photo-of-the-day", "http://photography.nationalgeographic.com", "jpg", 1, 0);



            if (photoOfTheDay != null && photoOfTheDay.Tag != null)

            {

                int count = 0;



                // Takes the digits before the first underscore in the tag; a tag without an
                // underscore or a numeric prefix throws here, and the exception leaves this
                // method.
                int number = int.Parse(photoOfTheDay.Tag.ToString().Substring(0, photoOfTheDay.Tag.ToString().IndexOf("_")));

                while (true)

                {

                    try

                    {

                        string path = string.Format("http://images.nationalgeographic.com/wpf/media-live/photos/000/307/custom/" +

                            "{0}_1600x1200-wallpaper-cb1293718393.jpg", number);



                        Image downloadedImage = ImageGrabber.DownloadImage(path);

                        // The first failed download ends the search, even if fewer than
                        // latestCount images were found.
                        if (downloadedImage == null)

                            break;





                        if (downloadedImage.Size.Width > 900 && downloadedImage.Height > 900)

                        {

                            downloadedImage.Tag = ImageGrabber.GetTag("jpg", path);



                            images.Add(downloadedImage);



                            downloadedImage = null;

                            count++;

                        }



                        number--;





                        // The check runs after every attempt, so a latestCount of zero or less
                        // returns after the first successful download.
                        if (count >= latestCount)

                        {

                            return images;

                        }

                    }

                    catch (Exception)

                    {

                        

                    }

                }

            }



            return images;

        }

    }

}
