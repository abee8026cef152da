using Autodesk.Revit.UI;

namespace SetProjectBasePoint.Handlers
{
    /// <summary>
    /// Watches for the host dialog that a posted command opens: armed before the command is
    /// posted, switched off once the mode that follows it runs, and cleared after a request.
    /// </summary>
    public static class HookCBT
    {
        public static bool IsActive { get; private set; }
        public static bool IsMultiple { get; private set; }
        public static UIApplication UIApp { get; private set; }

        public static void Activate(UIApplication uiapp, bool isMultiple)
        {
            UIApp = uiapp;
            IsMultiple = isMultiple;
            IsActive = true;
        }

        public static void DeactivateHook()
        {
            IsActive = false;
        }

        public static void Reset()
        {
            UIApp = null;
            IsMultiple = false;
        }
    }
}
