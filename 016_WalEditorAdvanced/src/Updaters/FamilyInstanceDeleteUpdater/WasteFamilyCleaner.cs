using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using WalEditorAdvanced.Environment.Right;
using WalEditorAdvanced.Environment.Right.FamilyCreator.Api;
using WalEditorAdvanced.Environment.Right.FamilyCreator;
using WalEditorAdvanced.Extensions;
using WalEditorAdvanced.Types;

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
