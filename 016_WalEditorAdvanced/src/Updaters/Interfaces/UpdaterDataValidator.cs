/*
 * Two updater data validators: each rejects data when onUndo is true, then accepts it only if it
 * holds at least one deleted element id (delete validator) or modified element id (modified
 * validator).
 */
using Autodesk.Revit.DB;

using System.Linq;

namespace WalEditorAdvanced.Updaters.Interfaces
{
    class UpdaterDeleteDataValidator : IUpdaterDataValidator
    {
        public bool isValidData(global::Autodesk.Revit.DB.UpdaterData data, bool onUndo)
        {
            // Undo is checked first, so undo data is rejected even when it has matching ids.
            if (onUndo)
            {
                return false;
            }

            // Exclude data if it has no deleted elements
            if (!data.GetDeletedElementIds().Any())
            {
                return false;
            }
            return true;
        }
    }
    class UpdaterModifiedDataValidator : IUpdaterDataValidator
    {
        public bool isValidData(global::Autodesk.Revit.DB.UpdaterData data, bool onUndo)
        {
            if (onUndo)
            {
                return false;
            }

            // Exclude data if it has not Changed elements
            if (!data.GetModifiedElementIds().Any())
            {
                return false;
            }
            return true;
        }
    }
}
