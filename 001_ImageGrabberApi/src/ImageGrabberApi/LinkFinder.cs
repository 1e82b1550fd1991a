using System;

using System.Collections.Generic;

using System.Text.RegularExpressions;







namespace ImageGrabberAPI

{
    class LinkFinder

    {

        public static List<Uri> FindUris(string message, string groupName)

        {

            string matchMailSubjectPattern = @"<a[\s]+[^>]*?href[\s]?=[\s\""']+"

           + "(?<href>.*?)[\\\"\\']+.*?>"

           + "(?<fileName>[^<]+|.*?)?<\\/a>";



            // Match the matchMailSubjectPattern

            MatchCollection mailSubjectMatches =

                     Regex.Matches(message, matchMailSubjectPattern,

                     RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);



            if (mailSubjectMatches.Count > 0)

            {

                List<Uri> toReturn = new List<Uri>();



                foreach (Match match in mailSubjectMatches)

                {

                    string href_val = match.Groups[groupName].Value;



                    Uri uri = null;



                    if (Uri.TryCreate(href_val, UriKind.RelativeOrAbsolute, out uri))

                    {

                        toReturn.Add(uri);

                    };



                }



                return toReturn;

            }

            else

            {

                return null;

            }

        }

    }

}
