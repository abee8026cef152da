using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.General;
using WalEditorAdvanced.StorageWork;
using WallCastCreator.Common;
using WalEditorAdvancedCore;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    /// <summary>
    /// Storage writes the wall change updater makes for the walls it handles.
    /// </summary>
    internal static class UpdaterSaveEvents
    {
        /// <summary>
        /// Saves the wall's current state as its tracker, and adds the wall to the walls the
        /// instance's storage holds (ids parted by '@'), unless it holds it already.
        /// </summary>
        internal static void SaveTrackerAndFi(Element fi, Wall wall)
        {
            wall.SaveToStorage();
            var storage = new ElementStorage(fi);
            var ids = storage.VRead(SFN.FI.wallIds).ToListOfString('@').Where(s => s.Trim() != string.Empty)
                .Select(s => s.Trim().StringToElementId()).ToList();
            if (ids.Contains(wall.Id)) return;
            ids.Add(wall.Id);
            storage.Save<IList<ElementId>>(SFN.FI.wallIds, ids);
        }
    }
}
