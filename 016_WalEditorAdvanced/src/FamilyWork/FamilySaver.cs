using Autodesk.Revit.DB;
using System;
using System.IO;

using static WalEditorAdvanced.Translate.Keys;

namespace WalEditorAdvanced.FamilyWork
{
    internal class FamilySaver
    {
        public FamilySaver()
        {

        }

        /// <summary>
        /// Saves the document into a temporary directory named after nameDir, using a GUID-based filename.
        /// </summary>
        /// <param name="doc">The Revit document to save.</param>
        /// <returns>The GUID string used as the filename.</returns>
        public static string SaveAs(Document doc, string nameDir, ref string resFile)
        {
            // Goes one level above the temp folder. For example, a temp path ending in Temp\
            // resolves to its parent directory.
            string tempPath = Directory.GetParent(Path.GetDirectoryName(Path.GetTempPath())).FullName;
            tempPath = Path.Combine(tempPath, T(1581564784) + nameDir);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // A new GUID per save keeps repeated saves into the same directory from clashing.
            var result = Guid.NewGuid().ToString();
            tempPath = Path.Combine(tempPath, string.Format(T(1581564764), result));
            doc.SaveAs(tempPath);
            resFile = tempPath;
            return result;


        }

    }
}
