using Autodesk.Revit.UI.Events;

namespace ModifyTopography.Events
{
    /// <summary>
    /// Class 'DialogShowProcessor'. Dialog box processor code implementation
    /// </summary>
    internal static class DialogShowProcessor
    {
        /// <summary>
        /// This method processes Dialog box showing events "Show Dialog" event
        /// </summary>
        /// <param name="sender">Sender that called the method</param>
        /// <param name="args">Arguments</param>
        public static void AppDialogShowing(object sender, DialogBoxShowingEventArgs args)
        {
            // 6 is the result code passed back for this dialog, so it closes without waiting for
            // the user.
            if (args.DialogId.Equals("TaskDialog_Sketch_Discarded"))
                args.OverrideResult(6);
        }
    }
}
