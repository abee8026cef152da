using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ShortcutManager.ShortcutOrganiserNS
{
    /// <summary>
    /// The shortcuts the civil data tool's terrain splitting sends to the host: paste aligned to the
    /// current view and finish sketch, as the user's keyboard shortcuts file of the running version
    /// gives them (by command id).
    /// </summary>
    public static partial class ShortcutOrganiser
    {
        private const string CommandIdPasteCurrent = "ID_EDIT_PASTE_ALIGNED";
        private const string CommandIdFinish = "ID_FINISH_SKETCH";

        /// <summary>True when the file gives both commands a shortcut.</summary>
        public static bool DoShortcutsExist() => GetShortcutById(CommandIdPasteCurrent) != null && GetShortcutById(CommandIdFinish) != null;

        public static void SendPasteShortCut() => SendShortCutById(CommandIdPasteCurrent);

        public static void SendFinishShortCut() => SendShortCutById(CommandIdFinish);

        private static void SendShortCutById(string commandId)
        {
            var shortcut = GetShortcutById(commandId);
            if (shortcut != null) SendKeys.SendWait(shortcut.Replace("Ctrl+", "^").Replace("Alt+", "%").Replace("Shift+", "+"));
        }

        private static string GetShortcutById(string commandId)
        {
            var version = _application?.ControlledApplication.VersionNumber;
            if (version is null) return null;
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Autodesk Revit " + version, "KeyboardShortcuts.xml");
            if (!File.Exists(path)) return null;
            var item = XDocument.Load(path).Descendants("ShortcutItem").FirstOrDefault(x => (string)x.Attribute("CommandId") == commandId);
            return ((string)item?.Attribute("Shortcuts"))?.Split('#').FirstOrDefault(x => x.Length > 0);
        }
    }
}
