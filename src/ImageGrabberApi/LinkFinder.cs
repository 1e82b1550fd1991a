/*
 * Extracts link targets from HTML with a regular expression over anchor tags. The expression
 * captures an href group and a fileName group for the anchor's inner text, and the caller picks
 * which group becomes the result.
 */
using System;

using System.Collections.Generic;

using System.Text.RegularExpressions;







namespace ImageGrabberAPI

{
    class LinkFinder

    {

        public static List<Uri> FindUris(string html, string groupName)

        {

            string linkPattern = @"<a[\s]+[^>]*?href[\s]?=[\s\""']+"

           + "(?<href>.*?)[\\\"\\']+.*?>"

           + "(?<fileName>[^<]+|.*?)?<\\/a>";



            // Match the linkPattern

            MatchCollection linkMatches =

                     Regex.Matches(html, linkPattern,

                     RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);



            // No match returns null rather than an empty list, so callers must check for null.
            if (linkMatches.Count > 0)

            {

                List<Uri> toReturn = new List<Uri>();



                foreach (Match match in linkMatches)

                {

                    string href_val = match.Groups[groupName].Value;



                    Uri uri = null;



                    // Values that do not form a relative or absolute Uri are dropped without
                    // error.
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
