/*
 * Saves and reloads two Revit element ids per project name in a Unicode text file in the temp
 * folder, one id per line. Both methods build the same path, so the reader finds what the writer
 * stored. A read or parse failure leaves every id not yet parsed null.
 */
using Autodesk.Revit.DB;
using System.IO;
using System.Text;

namespace TestTreeApp.Common
{
    public static class FileSystemUtils
    {
        public static void SetDefaultDataForCurrentProject(string prjName, ElementId curIdLine, ElementId curIdFam)
        {
            string pathToFileWithDefaultData = Path.GetTempPath() + StringTable.fc(299043475) + prjName + StringTable.fc(299043579);
            // The line order matters: the line-type id goes first and the family-type id second,
            // as the reader expects.
            File.WriteAllLines(pathToFileWithDefaultData, new string[] { curIdLine.ToString(), curIdFam.ToString() }, Encoding.Unicode);
        }

        public static (ElementId,ElementId) TryToGetDefaultDataForCurrentProject(string prjName)
        {
            ElementId defLineTypeId = null;
            ElementId defFamTypeId = null;
            string pathToFileWithDefaultData = Path.GetTempPath() + StringTable.fc(299043475) + prjName + StringTable.fc(299043579);

            if (File.Exists(pathToFileWithDefaultData))
            {
                string[] defaultData = null;

                try
                {
                    defaultData = File.ReadAllLines(pathToFileWithDefaultData, Encoding.Unicode);
                }
                catch { }


                try
                {
                    // A line equal to this marker is skipped and its id stays null. A missing line
                    // or failed read throws here, and the empty catch leaves the later ids null.
                    if (!string.Equals(defaultData[0], StringTable.fc(299043574)))
                    {
                        defLineTypeId = ElementId.Parse(defaultData[0]);
                    }
                    if (!string.Equals(defaultData[1], StringTable.fc(299043574)))
                    {
                        defFamTypeId = ElementId.Parse(defaultData[1]);
                    }
                }
                catch { }
            }

            var result = (defLineTypeId, defFamTypeId);
            return result;
        }
    }

}
