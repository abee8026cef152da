/*
 * Sets the version from the controlled application at startup, then passes the document name to
 * Log.AddDirectory and clears the log.
 */
using Autodesk.Revit.UI;
using PluginLib;
using PluginLib.Utils;

namespace MainLogic;

public static class Configure
{
    public static void ConfigureLogger(string _docName = "")
    {
        Log.AddDirectory(_docName);
        Log.ClearLog();
    }

    public static void _ConfigurePlugin(UIControlledApplication _uicApp)
    {
        Glob._SetVersion(_uicApp);
        Configure.ConfigureLogger(string.Empty);
    }
}
