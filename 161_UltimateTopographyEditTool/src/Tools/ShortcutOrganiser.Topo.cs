using System.IO;
using System.Linq;
using System.Windows.Forms;
using ShortcutManager.Entities.ShortcutListenerNS;

namespace ShortcutManager.ShortcutOrganiserNS
{
    /// <summary>
    /// The shortcuts the topography tool sends to the host: the first shortcut the user's keyboard
    /// shortcuts file of the running version gives the host command, typed into the host (nothing
    /// when the file or the command's shortcut is missing).
    /// </summary>
    public static partial class ShortcutOrganiser
    {
        public static void SendEditSketchShortCut() => SendShortCut("Edit Sketch");

        public static void SendCreateToposolidShortCut() => SendShortCut("Toposolid");

        private static void SendShortCut(string commandName)
        {
            var version = _application?.ControlledApplication.VersionNumber;
            if (version is null) return;
            var listener = new ShortcutListener();
            listener.Load(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Autodesk Revit " + version, "KeyboardShortcuts.xml"));
            var shortcut = listener.GetShortcuts(commandName)?.FirstOrDefault();
            if (shortcut != null) SendKeys.SendWait(shortcut);
        }
    }
}
