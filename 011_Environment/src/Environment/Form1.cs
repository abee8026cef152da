/*
 * Extracts an embedded MSI package to the temp folder. It then uses msiexec, through
 * ProgramManager, to remove any installed product named "Environment" and to install the extracted
 * package, and finally shuts the application down. The two flags parsed in the constructor are
 * read at every later step. Form1_Load runs the WMI lookup and then the install on thread-pool
 * tasks, one after the other, so that the GUID is known before any removal starts. Because that
 * work runs off the UI thread, hiding the form, showing errors and exiting all go through Invoke.
 * Progress and errors are appended to a log file in the temp folder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Threading.Tasks;
using Environment.Properties;

namespace Environment
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set by /silent. It keeps the form invisible, skips every confirmation dialog, makes
        /// msiexec run with /qn, and sends errors to the log instead of message boxes.
        /// </summary>
        private bool SilentMode;
        /// <summary>
        /// Set by /uninstall. The existing version is still removed, but the extracted package is
        /// not installed.
        /// </summary>
        private bool UninstallMode;
        public Form1(string[] args)
        {
            InitializeComponent();

            // Contains matches whole arguments exactly and with case sensitivity, so "/Silent" is
            // not recognised. Opacity 0 keeps the form loaded, so its Load handler still drives
            // the work while nothing is visible.
            if (args.Contains("/silent"))
            {
                this.Opacity = 0;
                SilentMode = true;
            }
            if (args.Contains("/uninstall"))
            {
                UninstallMode = true;
            }
        }
        private void LogMessage(string message)
        {
            string logFileName = $"EnvironmentInstallation.log";
            // Each call opens the file in append mode and closes it again, so entries from earlier
            // runs are kept.
            logFileName = Path.Combine(Path.GetTempPath(), logFileName);

            using (StreamWriter writer = new StreamWriter(logFileName, true))
            {
                writer.WriteLine($"{DateTime.Now}; {message}");
            }
        }

        /// <summary>
        /// This is an async void event handler. Each step is awaited, so the install task only
        /// starts once the lookup has returned, and that return may be null.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            if (!SilentMode)
            {
                //Set Progress Bar Style to Marquee
                progressBar1.Style = ProgressBarStyle.Marquee;
            }

            // Step 1: Find the GUID of an installed version async
            string programGUID = await Task.Run(() => FindProgramGUID());
            // Step 2: Execute the script and install synchronously async
            await Task.Run(() => ExecuteScriptAndInstall(programGUID));
            // Log Install end time
            LogMessage($"Installation successful");

        }


        /// <summary>
        /// Returns the IdentifyingNumber of the first Win32_Product whose Name is exactly
        /// "Environment". It returns null when there is no match or when the query throws; errors
        /// are logged and not rethrown, so a failed lookup is treated as no existing install.
        /// </summary>
        private string FindProgramGUID()
        {

            string programName = "Environment";
            string productGuid = null;

            // WMI query to get the package file path for the program with the specified name
            string wmiQuery = $"SELECT * FROM Win32_Product WHERE Name = '{programName}'";

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery))
                {
                    using (ManagementObjectCollection result = searcher.Get())
                    {
                        foreach (ManagementObject program in result)
                        {
                            productGuid = program["IdentifyingNumber"]?.ToString();
                            break; // Take the first matching result
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Log Install error
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Log Install error
                    LogMessage($"{ex.Message}");
                }
                // When there is no inner exception, ?. yields null, which IsNullOrEmpty treats as
                // empty, so nothing is logged.
                if (!string.IsNullOrEmpty(ex.InnerException?.Message))
                {
                    // Log Install error
                    LogMessage($"{ex.InnerException.Message}");
                }

            }

            return productGuid;
        }

        /// <summary>
        /// Example: a GUID is found in interactive mode and the user answers No. Then
        /// cancelInstalation becomes true, nothing is removed or installed, and the finally block
        /// still deletes the MSI and exits.
        /// </summary>
        private void ExecuteScriptAndInstall(string programGUID)
        {
            bool cancelInstalation = false;
            // Extract the embedded .msi file 
            byte[] fileBytes = Resources.EnvironmentSetup15_2;
            string tempFilePath = Path.Combine(Path.GetTempPath(), "EnvironmentSetup15.2.msi");

            // WriteAllBytes replaces any file with the same name. The package is extracted even in
            // uninstall mode, where it is only deleted again in the finally block.
            File.WriteAllBytes(tempFilePath, fileBytes);
            try
            {
                if (!string.IsNullOrEmpty(programGUID))
                {
                    if (!SilentMode)
                    {
                        // Hide the form and ask the user to confirm removal of the existing version
                        this.Invoke(new Action(() => this.Hide()));
                        if (ShowEnvironmentDialog() != DialogResult.Yes)
                        {
                            cancelInstalation = true;
                        }
                    }

                    // In silent mode no dialog is shown and the flag stays false, so the existing
                    // version is removed without asking.
                    if (!cancelInstalation)
                    {
                        // Uninstall existing program
                        ProgramManager.UninstallProgram(programGUID, SilentMode);
                    }
                }

                // When no existing version was found, the form is hidden here instead, so
                // interactive runs hide it on both paths.
                if ((string.IsNullOrEmpty(programGUID)) && (!SilentMode))
                {
                    this.Invoke(new Action(() => this.Hide()));
                }


                // Install new program
                if (!cancelInstalation && !UninstallMode)
                {
                    ProgramManager.InstallProgram(tempFilePath, SilentMode);
                }

                if (!UninstallMode)
                {
                    // Log Install message
                    LogMessage($"Installation successful");
                }
                else
                {
                    // Log Install message
                    LogMessage($"Uninstallation successful");
                }
            }
            catch (Exception ex)
            {
                // ProgramManager catches its own exceptions, so what reaches this handler comes
                // mainly from this method's own steps.
                if (!SilentMode)
                {
                    this.Invoke(new Action(() => MessageBox.Show("Error: " + ex.Message)));
                }
                else
                {
                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        // Log Install error
                        LogMessage($"{ex.Message}");
                    }
                    if (!string.IsNullOrEmpty(ex.InnerException?.Message))
                    {
                        // Log Install error
                        LogMessage($"{ex.InnerException.Message}");
                    }
                }
            }
            finally
            {
                // Delete temp files
                if (File.Exists(tempFilePath))
                {
                    // The finally block runs after success, cancellation or an error, so the
                    // extracted MSI is removed in each of those cases.
                    File.Delete(tempFilePath);
                }
                // This runs on a thread-pool thread, so Exit is marshalled to the UI thread
                // through Invoke.
                this.Invoke(new Action(() => System.Windows.Forms.Application.Exit()));
            }
        }

        /// <summary>
        /// Returns the answer from the first Yes/No box. The follow-up box offers only OK and does
        /// not change that result.
        /// </summary>
        private DialogResult ShowEnvironmentDialog()
        {
            // Show a message box with a Yes/No 
            string message = "Another version of Environment for Revit software has been detected on this computer and must be removed before continuing.";
            string title = "Environment for Revit Installation Assistant";
            DialogResult result = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

            if (result == DialogResult.Yes)
            {
                MessageBox.Show("Are you sure you want to remove the existing version of Environment for Revit from this computer?", "Environment for Revit Installation Assistant", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return result;
            }
            else 
            {
                MessageBox.Show("The installation process was cancelled.", "Environment for Revit Installation Assistant", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return result;
            }
        }
    }
}
