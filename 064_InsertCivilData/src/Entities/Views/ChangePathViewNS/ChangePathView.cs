/*
 * Lets the user pick a material database file with a file dialog and refuses files already in the
 * given list, asking again until a new file is picked or the dialog is cancelled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.ChangePathViewNS
{
    internal class ChangePathView : IChangePathView
    {
        public ChangePathView()
        {
        }

        /// <summary>
        /// Returns the full path of the picked file, or string.Empty on cancel. iniPath becomes the
        /// start folder only if it names an existing directory, and existedPaths must not be null.
        /// </summary>
        public string GetPath(string iniPath, IList<string> existedPaths)
        {
            using var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = @"AdSec Materials (*.amdb)|*.amdb";
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;
            if (!string.IsNullOrWhiteSpace(iniPath) && Directory.Exists(iniPath))
            {
                openFileDialog.InitialDirectory = iniPath;
            }

            if (openFileDialog.ShowDialog() != DialogResult.OK) return string.Empty;
            if (IsFileAlreadyExist(openFileDialog, existedPaths))
            {
                ShowMessageFileAlreadyExists();
                // The recursive call reopens the dialog in the folder of the rejected file; each
                // repeated duplicate adds one call level.
                return GetPath(Path.GetDirectoryName(openFileDialog.FileName), existedPaths);
            }

            return openFileDialog.FileName;
        }

        private bool IsFileAlreadyExist(OpenFileDialog openFileDialog, IList<string> existedPaths)
        {
            // The comparison ignores case under the current culture, so C:\Data\A.amdb matches
            // c:\data\a.AMDB.
            return existedPaths.Any(x => x.Equals(openFileDialog.FileName, System.StringComparison.CurrentCultureIgnoreCase));
        }

        private void ShowMessageFileAlreadyExists()
        {
            var message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MsgChangePathView);
            Autodesk.Revit.UI.TaskDialog.Show("Adsec", message);
        }
    }
}
