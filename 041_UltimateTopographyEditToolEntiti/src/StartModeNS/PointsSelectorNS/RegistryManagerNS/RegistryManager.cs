/*
 * Persists a path string (DefaultPath) and an int flag (Status) under
 * HKEY_CURRENT_USER\Software\IT\MultiSelectionTool. The save methods create the missing subkeys
 * and return silently if Software cannot be opened for writing. The read methods open keys
 * read-only and fall back to defaults when a key or value is absent.
 */
using Microsoft.Win32;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS
{
    internal class RegistryManager : IRegistryManager
    {
        private const string ItFolderName = @"IT";
        private const string ExportFolderName = @"MultiSelectionTool";
        private const string DefaultPathName = "DefaultPath";

        private const string StatusName = "Status";

        public void SavePath(string path)
        {
            var hkcu = Registry.CurrentUser;
            var it = hkcu.OpenSubKey("Software", true);
            // Returns without saving when Software can't be opened for writing.
            if (it == null) return;

            var programDataFolder = it.OpenSubKey(ItFolderName, true);
            if (programDataFolder == null)
            {
                it.CreateSubKey(ItFolderName);
                // The result of CreateSubKey is discarded and the key is reopened writable; if it
                // is still null, the next line stops the save.
                programDataFolder = it.OpenSubKey(ItFolderName, true);
            }
            if (programDataFolder == null) return;

            var pmcpFolder = programDataFolder.OpenSubKey(ExportFolderName, true);
            if (pmcpFolder == null)
            {
                programDataFolder.CreateSubKey(ExportFolderName);
                pmcpFolder = programDataFolder.OpenSubKey(ExportFolderName, true);
            }

            // If the subkey still could not be opened, the path is not stored and no error is
            // raised.
            pmcpFolder?.SetValue(DefaultPathName, path);
        }

        public string GetPath()
        {
            var hkcu = Registry.CurrentUser;
            var programDataFolder = hkcu.OpenSubKey("Software");

            var pmcpFolder = programDataFolder?.OpenSubKey(ItFolderName);
            var exportFolder = pmcpFolder?.OpenSubKey(ExportFolderName);
            var path = exportFolder?.GetValue(DefaultPathName) as string;

            // A missing key, a missing value or a non-string value gives an empty string, never
            // null.
            return path ?? string.Empty;
        }

        public void SaveStatus(bool isRestored)
        {
            var hkcu = Registry.CurrentUser;
            var it = hkcu.OpenSubKey("Software", true);
            if (it == null) return;

            var programDataFolder = it.OpenSubKey(ItFolderName, true);
            if (programDataFolder == null)
            {
                it.CreateSubKey(ItFolderName);
                programDataFolder = it.OpenSubKey(ItFolderName, true);
            }
            if (programDataFolder == null) return;

            var topoToolFolder = programDataFolder.OpenSubKey(ExportFolderName, true);
            if (topoToolFolder == null)
            {
                programDataFolder.CreateSubKey(ExportFolderName);
                topoToolFolder = programDataFolder.OpenSubKey(ExportFolderName, true);
            }

            // The flag is stored as an int so that GetStatus can match it with an int pattern:
            // true becomes 1 and false becomes 0.
            topoToolFolder?.SetValue(StatusName, isRestored ? 1 : 0);
        }

        /// <summary>
        /// Reads from Software\IT\MultiSelectionTool, the key
        /// SaveStatus writes.
        /// </summary>
        public bool GetStatus()
        {
            var hkcu = Registry.CurrentUser;
            var programDataFolder = hkcu.OpenSubKey("Software");
            var progressPrintFolder = programDataFolder?.OpenSubKey(ItFolderName);
            var progressBarFolder = progressPrintFolder?.OpenSubKey(ExportFolderName);
            var status = progressBarFolder?.GetValue(StatusName);

            // A missing or non-int value counts as 1, so this returns true until SaveStatus(false)
            // has written 0; any nonzero int also gives true.
            return (status is int value ? value : 1) != 0;
        }
    }
}
