using Autodesk.Revit.UI;
using PointCloudAnalyzer.PointCloudToTopography.UI;

namespace PointCloudAnalyzer.PointCloudToTopography.Handlers
{
    /// <summary>
    /// Opens the tool's window on the session the command started; the window's buttons raise the other
    /// handlers.
    /// </summary>
    public class UIControlHandler : IExternalEventHandler
    {
        /// <summary>
        /// Set when the program itself sent Escape (WindowHelper.PressEscape): a loop that keeps the host
        /// busy with picks ends on it.
        /// </summary>
        public static bool EscSentProgrammatically;

        public static ExternalEvent Instance;

        public void Execute(UIApplication app)
        {
            if (!DocumentValidator.IsUiDocumentValid(app))
            {
                return;
            }

            // A transaction rolled back while the window is open hands on to processing or closing
            // (DocumentChangeHandler).
            RevitSession.Application.DocumentChanged += DocumentChangeHandler.OnDocumentChanged;

            // The region is the whole cloud until the user specifies one.
            SessionState.MainWindow = new PrimaryWindow();
            SessionState.MainWindow.ChangeSelectionRegionButtonVisibility(false);
            SessionState.MainWindow.ChangeVisibilitySpecifyRegionButtons(true);
            SessionState.MainWindow.Show();
        }

        public string GetName()
        {
            return "Point cloud to topography";
        }
    }
}
