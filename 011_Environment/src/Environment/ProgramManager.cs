/*
 * Runs msiexec.exe as a child process, either to remove a product by its product code or to
 * install a package file, and blocks until msiexec exits. Both methods add MSIINSTALLPERUSER=1
 * when the current process is not an administrator, and both choose the UI level from the silent
 * flag. Exceptions are caught inside each method: they are shown in a message box unless silent,
 * and a failed uninstall also calls Application.Exit.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

namespace Environment
{
    public class ProgramManager
    {
        /// <summary>
        /// Checks the current Windows identity against the built-in Administrators role.
        /// </summary>
        private static bool IsRunningAsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
        public static void UninstallProgram(string productGuid, bool SilentMode)
        {
            try
            {
                // Example: a non-administrator in silent mode gets "/x {guid} MSIINSTALLPERUSER=1
                // /qn". An administrator gets an empty string there instead. /qn means no UI, and
                // /qb means a basic progress UI.
                string msiInstallPerUser = IsRunningAsAdministrator() ? "" : "MSIINSTALLPERUSER=1";

                var startInfo = new ProcessStartInfo
                {
                    FileName = "msiexec.exe",
                    Arguments = SilentMode ? $"/x {productGuid} {msiInstallPerUser} /qn" : $"/x {productGuid} {msiInstallPerUser} /qb",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Verb = "runas"
                };

                using (var process = Process.Start(startInfo))
                {
                    // The exit code is not read, so a removal that msiexec reports as failed does
                    // not raise an exception here.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                if (!SilentMode)
                {
                    MessageBox.Show(ex.Message ?? "");
                }
                Application.Exit();
            }
        }
        public static void InstallProgram(string msiFilePath, bool SilentMode)
        {
            try
            {
                string msiInstallPerUser = IsRunningAsAdministrator() ? "" : "MSIINSTALLPERUSER=1";

                // The path is quoted so that spaces in the temp folder survive. Without /qn,
                // interactive runs get msiexec's full installer UI.
                string arguments = $"/i \"{msiFilePath}\" {msiInstallPerUser}";
                if (SilentMode)
                {
                    arguments = $"/i \"{msiFilePath}\" {msiInstallPerUser} /qn";
                }

                var startInfo = new ProcessStartInfo
                {
                    FileName = "msiexec.exe",
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Verb = "runas"
                };

                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                if (!SilentMode)
                {
                    // The exception is swallowed, so in silent mode nothing is reported and the
                    // caller goes on to log success.
                    MessageBox.Show(" " + ex.Message);
                }
            }
        }
    }
}
