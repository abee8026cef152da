/*
 * Reads the name of the current Revit UI language from the ribbon control service and returns it
 * as a string.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.Common
{
    public static class CommonUtils
    {
        public static string GetCurrentRevitLanguage()
        {
            string ret = string.Empty;
            ret = UIFrameworkServices.RibbonControlService.getRevitLanguageName();
            return ret;
        }
    }
}
