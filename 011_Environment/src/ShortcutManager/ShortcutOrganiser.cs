using Autodesk.Revit.UI;

namespace ShortcutManager.ShortcutOrganiserNS
{
    /// <summary>
    /// The keyboard shortcuts that the tools send to the host. Init, called once at start, keeps the
    /// application; the senders and the shortcut listener that the tools call
    /// (GetShortcutListener, SendEditSketchShortCut ...) come with the parts that call them.
    /// </summary>
    public static class ShortcutOrganiser
    {
        private static UIControlledApplication _application;

        public static void Init(UIControlledApplication uiControlledApplication)
        {
            _application = uiControlledApplication;
        }
    }
}
