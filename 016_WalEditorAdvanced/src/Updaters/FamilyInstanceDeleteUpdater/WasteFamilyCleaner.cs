using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;

namespace WalEditorAdvanced.Updaters.FamilyInstanceDeleteUpdater
{
    internal static class WasteFamilyCleaner
    {
        /// <summary>
        /// Raises the external event that cleans the waste families
        /// </summary>
        public static void Run(UIApplication uiapp)
        {
            // Every call creates and raises a new external event, so repeated deletions queue up
            // repeated cleanups.
            ExternalEvent.Create(new WasteFamilyCleanerExternalEvent()).Raise();
        }
    }
}
