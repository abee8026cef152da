/*
 * Starts the update helpers as separate processes. Three overloads launch the updater executable
 * with two quoted arguments, a local target path and the installer URL, and the last launches the
 * other helper with no arguments. Each first kills any running "updtrexec" process. All paths come
 * from Transmitter, so the first call here triggers its network-bound setup. The overloads differ
 * in how they report failure: a message box, a bool result, or nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using updtr.CommonNS;

namespace updtr
{
	public static class Runner
    {
        /// <summary>
        /// Builds the target path as temp folder, then Downloads, then a timestamp folder (format
        /// from the resource table), then the MSI name.
        /// </summary>
        public static void RunUpdtrExec()
        {
			var tempFolder = CommonFn.GetCorrectTempPath();

			tempFolder = Path.Combine(tempFolder, Transmitter.DonwnloadFolder);
			tempFolder = Path.Combine(tempFolder, DateTime.Now.ToString(ResourceTable.LookupString(28637)));
			tempFolder = Path.Combine(tempFolder, Transmitter.MSIName);

			var urlMSI = Transmitter.MSIFullWebName;

			try {
				Other.KillProcess("updtrexec");              
             
				var psiProcess = new Process();              
                
				// With shell execute off, CreateNoWindow takes effect, but a Verb such as "runas"
				// cannot be used.
				psiProcess.StartInfo.UseShellExecute = false;              
				psiProcess.StartInfo.FileName = Transmitter.UpdtrExecFullPath;
				psiProcess.StartInfo.CreateNoWindow = true;              
				// set arguments
				psiProcess.StartInfo.Arguments = $"{"\""+tempFolder+ "\""} {"\""+urlMSI + "\""}";
				// run shell command
				psiProcess.Start();
            }
            catch (Exception e) {
				// Any failure, including a missing executable, is shown to the user and goes no
				// further.
				MessageBox.Show(e.Message);
                return; 
            }            
        }

		/// <summary>
		/// Uses shell execute so the "runas" verb can ask for elevation. Returns false if the start
		/// throws, for example when the user declines the elevation prompt.
		/// </summary>
		public static bool RunUpdtrExec(bool isUACShow)
		{
			var tempFolder = CommonFn.GetCorrectTempPath();

			tempFolder = Path.Combine(tempFolder, Transmitter.DonwnloadFolder);
			tempFolder = Path.Combine(tempFolder, DateTime.Now.ToString(ResourceTable.LookupString(28101)));
			tempFolder = Path.Combine(tempFolder, Transmitter.MSIName);

			var urlMSI = Transmitter.MSIFullWebName;

			try
			{
				Other.KillProcess("updtrexec");

				var psiProcess = new Process();
                
				psiProcess.StartInfo.UseShellExecute = true;
				psiProcess.StartInfo.FileName = Transmitter.UpdtrExecFullPath;
				psiProcess.StartInfo.CreateNoWindow = true;
                if (isUACShow)
                    psiProcess.StartInfo.Verb = "runas";
                // set arguments
                psiProcess.StartInfo.Arguments = $"{"\"" + tempFolder + "\""} {"\"" + urlMSI + "\""}";
				// run shell command
				psiProcess.Start();
			}
            catch (Exception) {
				return false;
            }            
            return true;
        }

        /// <summary>
        /// The caller supplies the target path instead of the generated one. Any start failure is
        /// swallowed, so the caller gets no signal.
        /// </summary>
        public static void RunUpdtrExec(string fullFilename, bool isUACShow)
        {
			var urlMSI = Transmitter.MSIFullWebName;

			try {
				Other.KillProcess("updtrexec");

				var psiProcess = new Process();
                
				psiProcess.StartInfo.UseShellExecute = true;
				psiProcess.StartInfo.FileName = Transmitter.UpdtrExecFullPath;
				psiProcess.StartInfo.CreateNoWindow = true;
                if (isUACShow)
                    psiProcess.StartInfo.Verb = "runas";
                // set arguments
                psiProcess.StartInfo.Arguments = $"{"\""+fullFilename+ "\""} {"\""+urlMSI + "\""}";
				// run shell command
				psiProcess.Start();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Launches the other helper with no arguments, optionally elevated. Failures are silently
        /// ignored.
        /// </summary>
        public static void RunUpdtrMB(bool isUACShow = false)
        {
			var urlMSI = Transmitter.MSIFullWebName;

			var updtrMBPath = Transmitter.UpdtrMBFullPath;
			try
			{
				var psiProcess = new Process();

				psiProcess.StartInfo.FileName = updtrMBPath;
				psiProcess.StartInfo.CreateNoWindow = true;
				psiProcess.StartInfo.UseShellExecute = true;
                if (isUACShow)
                    psiProcess.StartInfo.Verb = "runas";

                // The running updater is killed only after the start settings are built, just
                // before launch.
                Other.KillProcess("updtrexec");

				psiProcess.Start();
			}
			catch (Exception)
			{
				return;
			}
		}
	}
	

}
