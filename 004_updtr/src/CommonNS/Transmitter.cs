/*
 * Holds the shared settings for fetching and running the updater installer: registry value names,
 * sentinel values, local file names and the installer's web address. The static constructor fills
 * all of them on first use of any member, and that step goes to the network. It reads the latest
 * version number from a web page and sends a HEAD request to check that the installer for that
 * version exists. If the check fails it falls back to a fixed name, so the first touch of this
 * class can block on the network.
 */
using System.IO;
using System.Net;

namespace updtr.CommonNS
{
    static internal class Transmitter
	{        

        public static string RegisterFolderPath="HKEY_CURRENT_USER\\Software\\Evderio\\";
        public static string RegisterParameterDownloadFolderName;
        public static string RegisterParameterPercentageName;
        public static string RegisterParameterBytesRecievedName;
        public static string Hundred100Value;
        public static string ErrorValue;
        // What a registry read returns for a value that isn't recorded.
        public static string NOFIELD = null;
        public static string MSIWebPath;
		public static string MSIName;
		public static string MSIFullWebName;
        public static string DonwnloadFolder;
		public static string UpdtrExecFullPath;
		public static string UpdtrMBFullPath;
		public static string WebSharedManagement;

		/// <summary>
		/// Uses a HEAD request so only headers are fetched, and returns true for any 2xx status.
		/// HttpWebRequest raises WebException for non-success statuses and connection failures, and
		/// the catch turns that into false.
		/// </summary>
		public static bool CheckFileExists(string url)
        {
            try {
                var req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "HEAD";
                using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
                {
                    return ((int)response.StatusCode >= 200 && (int)response.StatusCode <= 299);
                }
            }
            catch (WebException) {                
                return false;
            }
        }

        /// <summary>
        /// Scrapes the page text: it finds the parameter name, then the first "value=" after it,
        /// and keeps the text up to the next "/&gt;", trimmed. For example,
        /// "numberLatestActualVersion value=5.2 /&gt;" gives "5.2".
        /// </summary>
        public static string getVersionFromSite(string ParamerterName= "numberLatestActualVersion")
        {
            string res = "";
            try
            {
                WebClient webClient = new WebClient();
                res = webClient.DownloadString(@"https://downloads.example/actual_version_to_number.php");

                if (res.IndexOf(ParamerterName) != -1)
                {
                    res = res.Substring(res.IndexOf(ParamerterName));
                    res = res.Substring(res.IndexOf("value=") + "value=".Length);
                    // If "/>" is missing, IndexOf returns -1 and Substring throws, so the catch
                    // returns an empty string, just as it does when the download fails.
                    res = res.Substring(0, res.IndexOf("/>"));
                }
                else
                {
                    res = "";
                }

                res = res.Trim();
               
                return res;
            }
            catch
            {
                return "";
            }
        }
    

        /// <summary>
        /// Runs once, before the first access to any static member. If the version lookup returns
        /// "", the probed name becomes "Updtr(v.).msi".
        /// </summary>
        static Transmitter()
        {
            RegisterParameterPercentageName = "percentageValue";
            RegisterParameterDownloadFolderName = "downloadFolder";
            ErrorValue = "9997";
            MSIWebPath = "https://downloads.example/";
            Hundred100Value = "100";
            RegisterParameterBytesRecievedName = "bytesReceived";

			// The versioned name is kept only when the HEAD probe succeeds; otherwise the "Error"
			// name is used.
			if (CheckFileExists(MSIWebPath+"Updtr(v." + getVersionFromSite("numberLatestActualVersion") + ").msi"))
                MSIName = "Updtr(v." + getVersionFromSite("numberLatestActualVersion") + ").msi";
            else
				MSIName = "Updtr(v.Error).msi";


            // Must follow the MSIName choice, because the full address is built from whichever
            // name was picked.
            MSIFullWebName = MSIWebPath + MSIName;
            UpdtrMBFullPath = @"UpdtrMB.exe";
            DonwnloadFolder = "Downloads";

 
            UpdtrExecFullPath = @"updtrexec.exe";
            
        }
    }
}
