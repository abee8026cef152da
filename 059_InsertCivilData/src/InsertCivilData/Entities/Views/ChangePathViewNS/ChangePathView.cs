/*
 * Asks the user to choose a file through a Windows open-file dialog and returns its path, or an
 * empty string on cancel. When the chosen path is already in the given list, it shows a message
 * and opens the dialog again in that file's folder until the user picks an unused file or cancels.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Message = RhinoImport.Translation.Dictionary;

namespace InsertCivilData.Entities.Views.ChangePathViewNS
{
    internal class ChangePathView : IChangePathView
    {
        #region Initialization

        public ChangePathView()
        {

        }
        #endregion

        #region Interface realization

        public string GetPath(string iniPath, IList<string> existedPaths)
        {
            using var saveFileDialog = new OpenFileDialog();
            saveFileDialog.Filter = Constants.SaveFileDialogFilter;
            // FilterIndex is 1-based, so 2 preselects the second entry of the filter string.
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;
            // A missing or non-existent folder leaves the dialog's default starting folder.
            var isValueCorrectPath = !string.IsNullOrWhiteSpace(iniPath) && Directory.Exists(iniPath);
            if (isValueCorrectPath)
            {
                saveFileDialog.InitialDirectory = iniPath;
            }

            var checkDialogResult = saveFileDialog.ShowDialog();
            var isValueNotOk = checkDialogResult != DialogResult.OK;
            if (isValueNotOk)
            {
                return string.Empty;
            }

            var isAlreadyExist = IsFileAlreadyExist(saveFileDialog, existedPaths);
            if (isAlreadyExist)
            {
                ShowMessageFileAlreadyExists();
                // Recursion repeats until an unused file is chosen or the dialog is cancelled,
                // each time starting in the rejected file's folder.
                return GetPath(Path.GetDirectoryName(saveFileDialog.FileName), existedPaths);
            }

            return saveFileDialog.FileName;
        }

        private bool IsFileAlreadyExist(OpenFileDialog openFileDialog, IList<string> existedPaths)
        {
            // Compares full paths ignoring case under the current culture; the same file written
            // with a different path form is not detected.
            var result = existedPaths.Any(x => x.Equals(openFileDialog.FileName, StringComparison.CurrentCultureIgnoreCase));

            return result;
        }

        private void ShowMessageFileAlreadyExists()
        {
            _ = TaskDialog.Show(Message.titleEnvironment, Message.taskDialogFilesContent);
        }
        #endregion
    }
}
