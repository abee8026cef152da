using Autodesk.Revit.UI;
using ShortcutManager.Entities.ShortcutListenerNS;

namespace ShortcutManager.ShortcutOrganiserNS
{
    /// <summary>
    /// The keyboard shortcuts that the tools send to the host. Init, called once at start, keeps the
    /// application; GetShortcutListener gives a tool a listener of the shortcuts the user types; the
    /// senders that other tools call (SendEditSketchShortCut ...) come with the parts that call them.
    /// </summary>
    public static partial class ShortcutOrganiser
    {
        private static UIControlledApplication _application;

        internal static IShortcutListener GetShortcutListener() => new ShortcutListener();

        public static void Init(UIControlledApplication uiControlledApplication)
        {
            _application = uiControlledApplication;
        }
    }
}
