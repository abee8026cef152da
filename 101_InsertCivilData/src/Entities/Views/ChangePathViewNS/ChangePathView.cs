/*
 * Lets the user pick one of the civil XML export files in a standard open dialog, and refuses a
 * file that is already in the given list. On a duplicate it shows a localized message and reopens
 * the dialog in the chosen file's folder. This repeats until the user picks a new file or cancels,
 * and a cancel returns an empty string.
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
    internal class ChangePathView:IChangePathView
    {
        public ChangePathView()
        {
            
        }

        public string GetPath(string iniPath,IList<string> existedPaths)
        {
            var openFileDlg = new OpenFileDialog();
            try
            {
                openFileDlg.Filter =
                    @"RoadAlignment, SSM, DBI, Superelevation XML files | RoadwayAlignment_Get.xml;SSM_GET.xml;DBI_GET.xml;SE_GET.xml";
                openFileDlg.FilterIndex = 2;
                openFileDlg.RestoreDirectory = true;
                if (!string.IsNullOrWhiteSpace(iniPath) && Directory.Exists(iniPath)) openFileDlg.InitialDirectory = iniPath;
                if (openFileDlg.ShowDialog() != DialogResult.OK) return string.Empty;
                if (IsFileAlreadyExist(openFileDlg, existedPaths))
                {
                    ShowMessageFileAlreadyExists();
                    // Each recursive call opens and disposes its own dialog; the outer dialog
                    // stays undisposed until the inner call returns.
                    return GetPath(Path.GetDirectoryName(openFileDlg.FileName), existedPaths); 
                }
                return openFileDlg.FileName;
            }
            finally
            {
                openFileDlg.Dispose();
            }
        }

        private bool IsFileAlreadyExist(OpenFileDialog openFileDialog, IList<string> existedPaths)
        {
            // The comparison ignores case, so "C:\Data\DBI_GET.xml" counts as a duplicate of
            // "c:\data\dbi_get.xml".
            return existedPaths.Any(x => x.Equals(openFileDialog.FileName, System.StringComparison.CurrentCultureIgnoreCase));
        }

        private void ShowMessageFileAlreadyExists()
        {
            string message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MsgChangePathView);
            TaskDialog.Show(Application.NameSpace.Quarelio,message);
        }
    }
}
