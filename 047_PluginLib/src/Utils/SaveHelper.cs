/*
 * Wraps Windows Forms dialogs that pick a file to open or save and a folder, searches folders
 * recursively for files by extension, and prepares a target path. Each dialog method returns an
 * empty string when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PluginLib.Utils
{
    public static class SaveHelper
    {
        public static string _GetPath(string fileExt)
        {
            string path = string.Empty;
            using (var openFileDialog = new OpenFileDialog())
            {
                // The filter lists the given extension first, then all files.
                openFileDialog.Filter = $"{fileExt} files | (*.{fileExt})|*.{fileExt}|All files (*.*)|*.*";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The check is case-sensitive: with fileExt "rvt", "model" becomes "model.rvt"
                    // and "A.RVT" becomes "A.RVT.rvt".
                    if (openFileDialog.FileName.EndsWith($".{fileExt}"))
                    {
                        path = openFileDialog.FileName;
                    }
                    else
                    {
                        path = openFileDialog.FileName + $".{fileExt}";
                    }
                }
            }
            return path;
        }

        public static string GetDirectoryPath(string folder = "")
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            try
            {
                // The start folder is used only if it exists, with forward slashes changed to
                // backslashes.
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    folderBrowserDialog.SelectedPath = folder.Replace('/', '\\');
                }
                DialogResult result = folderBrowserDialog.ShowDialog();
                if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                {
                    return folderBrowserDialog.SelectedPath;
                }
            }
            finally
            {
                // The dialog is disposed both on the early return and on the fall-through.
                folderBrowserDialog.Dispose();
            }
            return string.Empty;
        }




        /// <summary>
        /// Depth-first: files in the folder come before those in its subfolders. The match is by
        /// suffix without a dot, so "rvt" also matches names ending in "xrvt". Any path containing
        /// "backup", folder names included and case-sensitive, is left out.
        /// </summary>
        public static IList<string> GetFilesInFolder(string folder, string ext = "rvt")
        {
           
            var allFiles = Directory.GetFiles(folder).Where(q => q.EndsWith(ext)).ToList()
             .Where(m => !m.Contains("backup"))
             .ToList();

            foreach (var dir in Directory.GetDirectories(folder))
            {
                allFiles.AddRange(GetFilesInFolder(dir, ext));
            }

            return allFiles;
        }
        /// <summary>
        /// Same recursive search as GetFilesInFolder, but without the "backup" filter.
        /// </summary>
        public static IList<string> _GetFilesInFolder1(string folder, string ext = "rvt")
        {
            List<string> allFiles = Directory.GetFiles(folder).Where(q => q.EndsWith(ext)).ToList();

            allFiles = allFiles.ToList();

            foreach (var dir in Directory.GetDirectories(folder))
            {
                allFiles.AddRange(_GetFilesInFolder1(dir, ext));
            }

            return allFiles;
        }

        public static string GetPathSave(string rvt)
        {
            string path = string.Empty;
            using (var saveFileDialog = new SaveFileDialog())
            {
                // Same extension handling as _GetPath, but through a save dialog.
                saveFileDialog.Filter = $"{rvt} files | (*.{rvt})|*.{rvt}|All files (*.*)|*.*";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (saveFileDialog.FileName.EndsWith($".{rvt}"))
                    {
                        path = saveFileDialog.FileName;
                    }
                    else
                    {
                        path = saveFileDialog.FileName + $".{rvt}";
                    }
                }
            }
            return path;
        }
        /// <summary>
        /// Creates the parent directory if needed and deletes any existing file at the path.
        /// </summary>
        public static void CheckPath(string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Deletion errors are swallowed, so the file can still exist after this returns.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }
    }
}
