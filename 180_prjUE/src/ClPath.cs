/*
 * Finds a DLL for a version under a folder: it searches the first subfolder whose name contains
 * the version text, or else the last subfolder, and returns the full path of the first DLL whose
 * name contains the given name, or that bare name when there is no folder to search.
 */
using Autodesk.Revit.DB;
using System;
using System.IO;
using System.Linq;
namespace prjUE
{
    public class ClPath
    {
        public ClPath()
        {
        }

        public static String GetDllByVersion(string pathLocation, string version, string sNameDllWitoutNumber, string FolderInLocation)
        {
            // The parts are joined as plain strings, so pathLocation must already end with a
            // separator, or the folder name is glued onto its last segment.
            var pName = pathLocation + FolderInLocation + @"\";
            var pDir = new DirectoryInfo(pName);

            DirectoryInfo pOri = null;
            if (pDir.Exists)
            {
                var opts = new SearchOption();

                if (pDir.GetDirectories("*" + version + "*").Count() > 0)
                {
                    pOri = pDir.GetDirectories("*" + version + "*").First();
                    // First() throws when the chosen subfolder holds no matching DLL, so a folder
                    // that matches the version is not enough on its own.
                    return pOri.GetFiles("*" + sNameDllWitoutNumber + "*.dll").First().FullName;
                }
                else
                {
                    // With no version match it takes the last subfolder; if there are none, the
                    // bare name is returned, as for a missing folder.
                    if (pDir.GetDirectories().Count() > 0)
                        pOri = pDir.GetDirectories().Last();
                    return pOri != null ? pOri.GetFiles("*" + sNameDllWitoutNumber + "*.dll").First().FullName : sNameDllWitoutNumber;
                }
            }
            else
            {
                return sNameDllWitoutNumber;
            }
        }
    }
}
