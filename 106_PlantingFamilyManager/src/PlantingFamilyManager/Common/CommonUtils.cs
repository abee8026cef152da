/*
 * Reads the version number string of the running Revit application, which Command stores as the
 * major version setting.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Windows.Controls;

namespace PlantingFamilyManager.Common
{
    public static class CommonUtils
    {
        public static string GetCurrentRevitVersion(Autodesk.Revit.ApplicationServices.Application application)
        {
            var versionNumber = application.VersionNumber;
            return versionNumber;
        }
    }
}
