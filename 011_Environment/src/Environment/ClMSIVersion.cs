/*
 * Finds the newest installer listed on a web directory page. GetMSIVersion asks GetMatchingFiles
 * for link texts that contain a search term and end in ".msi". GetLatestFileVersion then picks the
 * one whose name holds the highest three-part version. An empty string is returned when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;

namespace Environment
{
    public class ClMSIVersion
    {
        public string GetMSIVersion()
        {
            var matchingFiles =
                this.GetMatchingFiles(@"http://intranet.garvevik.example/MarkDownDocs/garvevikTechStandardDoc/", @"garvevikTechStandardApi2",
                    @".msi");
            if (matchingFiles.Count > 0)
            {
                var latestFileVersion = this.GetLatestFileVersion(matchingFiles);
                return latestFileVersion != null ? latestFileVersion : string.Empty;
            }

            return string.Empty;
        }


        public List<string> GetMatchingFiles(string webPath, string searchTerm, string fileExtension)
        {
            var stringList = new List<string>();
            try
            {
                var responseStream = WebRequest.Create(webPath).GetResponse().GetResponseStream();
                var array = new StreamReader(responseStream).ReadToEnd().Replace("<html>", string.Empty)
                    .Replace("</html>", string.Empty).Split(new string[1] { "\n" }, StringSplitOptions.None).ToList();
                var cl = new WebClient();
                // Tests each anchor tag's trimmed inner text (group 2), not its href. For example,
                // a link text "Name_1.2.3.msi" is kept for the term "Name" and the extension
                // ".msi".
                foreach (Match match in Regex.Matches(cl.DownloadString(webPath),
                             "<[aA][^>]+href=\"([^\"]+)\"[^>]*>([^<]+)</[aA]>", RegexOptions.IgnoreCase))
                {
                    var str = match.Groups[2].Value.Trim();
                    if (str.Contains(searchTerm) && str.EndsWith(fileExtension))
                        stringList.Add(str);
                }
            }
            catch (Exception ex)
            {
                // Any network or parsing failure is swallowed, and whatever was collected before
                // it is returned, possibly an empty list.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return stringList;
        }

        public string GetLatestFileVersion(List<string> files)
        {
            string latestFileVersion = null;
            // Starting at 0.0.0 means a file is chosen only if its version is higher, so a name
            // carrying 0.0.0 is never picked.
            var version1 = new Version("0.0.0"); // Default zero version

            foreach (var file in files)
            {
                // Only the first x.y.z run of digits in the name without extension counts.
                // "App_1.10.0" beats "App_1.9.5" because Version compares each part as a number.
                // On a tie the earlier file stays, because the comparison is strict.
                var versionMatch = Regex.Match(Path.GetFileNameWithoutExtension(file), @"\d+\.\d+\.\d+");
                if (!string.IsNullOrEmpty(versionMatch.Value))
                {
                    var version2 = new Version(versionMatch.Value);
                    if (version2 > version1)
                    {
                        version1 = version2;
                        latestFileVersion = file;
                    }
                }
            }

            return latestFileVersion;
        }
    }
}
