using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace DisperseElementsNew.Common
{
    /// <summary>
    /// What the scatter tool's application starts for the session: when the document the tool works on
    /// closes, the tool's shared state (its window, view model, event flags and caches) is set back to
    /// its defaults, so nothing of that document is kept.
    /// </summary>
    public class ColorManager
    {
        public static void JoinAsserts(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentClosing += OnDocumentClosing;
        }

        public static void Reset(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentClosing -= OnDocumentClosing;
        }

        private static void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            if (ScatterEventHandler.ViewModel?.RevitDocument == e.Document)
                ScatterState.Reset();
        }
    }
}
