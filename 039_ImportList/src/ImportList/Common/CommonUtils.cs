/*
 * Returns the version number string reported by the running Revit application.
 */
using Autodesk.Revit.ApplicationServices;

namespace ImportList.Common
{
    public static class CommonUtils
    {
        public static string GetCurrentRevitVersion(Application application)
        {
            string revitVersion = application.VersionNumber;
            return revitVersion;
        }
    }
}
