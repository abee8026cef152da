/*
 * Lets the user pick a link file path with a standard open dialog and refuses any path that is
 * already in the given list. A duplicate choice shows a localized message and reopens the dialog
 * in that file's folder. This repeats until the user picks a new file or cancels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace InsertCivilData.Entities.Views.ChangePathViewNS
{
    class ChangePathView : IChangePathView
    {
        public ChangePathView()
        {
        }

        public string GetPath(string iniPath, System.Collections.Generic.IList<string> existedPaths)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = Data.LinkFilesFilter;
                // FilterIndex is one-based, so this preselects the second entry of the filter
                // string.
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;

                // The starting folder is used only when it names an existing directory; otherwise
                // the dialog chooses its own.
                if (!string.IsNullOrWhiteSpace(iniPath))
                {
                    if (System.IO.Directory.Exists(iniPath))
                        openFileDialog.InitialDirectory = iniPath;
                }

                // Cancel returns an empty string to the caller instead of a path.
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                    return string.Empty;

                if (IsFileAlreadyExist(openFileDialog, existedPaths))
                {
                    ShowMessageFileAlreadyExists();
                    return GetPath(System.IO.Path.GetDirectoryName(openFileDialog.FileName), existedPaths);
                }

                return openFileDialog.FileName;
            }
        }

        private bool IsFileAlreadyExist(OpenFileDialog openFileDialog,
            System.Collections.Generic.IList<string> existedPaths)
        {
            // The comparison ignores case under the current culture, so a path that differs only
            // in letter case counts as a duplicate.
            var regEx = existedPaths.Any(
                x => x.Equals(openFileDialog.FileName, StringComparison.CurrentCultureIgnoreCase));

            return regEx;
        }

        private void ShowMessageFileAlreadyExists()
        {
            var message = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.MsgChangePathView);

            TaskDialog.Show(Data.TaskDialogTitle, message);
        }
    }
}
