/*
 * Helpers for the updater: they end processes by a part of their name, return the MSI names kept
 * in Transmitter, and empty the download folder under the temp path.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using updtr.CommonNS;

namespace updtr
{
    public static class Other
    {
        /// <summary>
        /// The match is a case-insensitive substring test, so "app" matches both "MyApp" and
        /// "app2". An exception from Kill is not caught here and stops the kills still left in
        /// ForEach.
        /// </summary>
        public static void KillProcess(string processName)
        {
            Process.GetProcesses()
                .Where(x => { try { return x.ProcessName.ToLower()
                .Contains(processName.ToLower()); } catch (System.InvalidOperationException) { return false; } }) // a process that ended since the listing has no name to read
                .ToList().ForEach(x => x.Kill());
        }

        public static string GetMSIFullWebName()
        {
            return Transmitter.MSIFullWebName;
        }
        public static string GetMSIName()
        {
            return Transmitter.MSIName;            
        }
        /// <summary>
        /// Deletes the files first and then each subfolder recursively. A failure on one item is
        /// ignored and the rest are still tried. The folder itself is kept, and if it does not
        /// exist GetFiles throws to the caller.
        /// </summary>
        public static void DeleteAllFilesAndOldersInDonwnloadFolder()
        {
            string path = Path.Combine(CommonFn.GetCorrectTempPath(), Transmitter.DonwnloadFolder);
            DirectoryInfo d = new DirectoryInfo(path);

            FileInfo[] Files = d.GetFiles(); 

            for (int i = 0; i < Files.Length; i++) 
            {
                FileInfo file = Files[i];
                try
                {
                    file.Delete();
                }
                catch (System.Exception)
                {
                }
               
            }

            DirectoryInfo[] SubFolders = d.GetDirectories(); 

            for(int j=0;  j < SubFolders.Length ; j++)
            {
                DirectoryInfo SubFolder = SubFolders[j];
                try
                {
                    SubFolder.Delete(true);
                }
                catch (System.Exception)
                {
                }
                
            }
           
        }
    }
}
