/*
 * Stores a path string and an on/off status flag under the current user's
 * Environment\IT\MultiSelectionTool registry key. The save methods open Environment for writing
 * and create the two nested subkeys when they are absent. They return silently if any key still
 * cannot be opened. The getters walk the same chain read-only, using null-conditional steps, so a
 * missing key or value reads as an empty path or as false.
 */
using Microsoft.Win32;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS
{
    /// <summary>
    /// Registry manager.
    /// </summary>
    internal class RegistryManager : IRegistryManager
    {
        /// <summary>
        /// IT folder name.
        /// </summary>
        private const string ItFolderName = "IT";


        /// <summary>
        /// Export folder name.
        /// </summary>
        private const string ExportFolderName = "MultiSelectionTool";


        /// <summary>
        /// Default path name.
        /// </summary>
        private const string DefaultPathName = "DefaultPath";


        /// <summary>
        /// Status name.
        /// </summary>
        private const string StatusName = "Status";


        /// <inheritdoc/>
        public void SavePath(string path)
        {
            // Write access is needed because later steps call CreateSubKey and SetValue through
            // this handle. A missing Environment key means nothing is saved.
            var env = Registry.CurrentUser.OpenSubKey("Environment", true);

            if (env is null)
                return;

            var syletorItKey = env.OpenSubKey(ItFolderName, true);

            if (syletorItKey is null)
            {
                // The handle returned by CreateSubKey is not kept; the subkey is reopened for
                // writing on the next line.
                env.CreateSubKey(ItFolderName);
                syletorItKey = env.OpenSubKey(ItFolderName, true);
            }

            if (syletorItKey is null)
                return;

            var exportKey = syletorItKey.OpenSubKey(ExportFolderName, true);

            if (exportKey is null)
            {
                syletorItKey.CreateSubKey(ExportFolderName);
                exportKey = syletorItKey.OpenSubKey(ExportFolderName, true);
            }

            // Replaces any earlier saved path.
            exportKey?.SetValue(DefaultPathName, path);
        }


        /// <inheritdoc/>
        public string GetPath()
        {
            // Any missing key in the chain, or a value that is not a string, ends as null here.
            var path = Registry
               .CurrentUser
               .OpenSubKey("Environment")
               ?.OpenSubKey(ItFolderName)
               ?.OpenSubKey(ExportFolderName)
               ?.GetValue(DefaultPathName) as string;

            if (path is null)
                path = string.Empty;

            return path;
        }


        /// <inheritdoc/>
        public void SaveStatus(bool isRestored)
        {
            var env = Registry.CurrentUser.OpenSubKey("Environment", true);

            if (env is null)
                return;

            var syletorItKey = env.OpenSubKey(ItFolderName, true);

            if (syletorItKey is null)
            {
                env.CreateSubKey(ItFolderName);
                syletorItKey = env.OpenSubKey(ItFolderName, true);
            }

            if (syletorItKey is null)
                return;

            var exportKey = syletorItKey.OpenSubKey(ExportFolderName, true);

            if (exportKey is null)
            {
                syletorItKey.CreateSubKey(ExportFolderName);
                exportKey = syletorItKey.OpenSubKey(ExportFolderName, true);
            }

            // Stored as an integer, 1 or 0, which GetStatus reads back as an int.
            exportKey?.SetValue(StatusName, isRestored ? 1 : 0);
        }


        /// <inheritdoc/>
        public bool GetStatus()
        {
            var status = Registry
                .CurrentUser
                .OpenSubKey("Environment")
                ?.OpenSubKey(ItFolderName)
                ?.OpenSubKey(ExportFolderName)
                ?.GetValue(StatusName);

            // A value that is missing or not an int reads as false, as does 0; any positive number
            // counts as true.
            return status is int registryValue && registryValue > 0;
        }
    }
}
