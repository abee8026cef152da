/*
 * Checks that the document contains at least one Level. If none exists, it shows a task dialog
 * with stored texts and returns false.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class LevelPresenceValidator:CommandHelper {
    public bool ValidateLevelPresence(Document document) {
        if(HasLevels(document)) {
            return true;
        }

        ShowMissingLevelsMessage();
        return false;
    }


    private void ShowMissingLevelsMessage() {
        TaskDialog.Show(StringResources.pw(1176463235),StringResources.pw(1176463335));
    }


    private bool HasLevels(Document document) {
        return new FilteredElementCollector(document).OfClass(typeof(Level)).Any();
    }
}
