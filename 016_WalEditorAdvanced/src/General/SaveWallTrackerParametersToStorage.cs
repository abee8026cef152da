/*
 * Saves a tracker string for walls, either for one wall through the extension method or for a
 * whole list, which must not be null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvancedData;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.General
{
    internal static class SaveWallTrackerParametersToStorage
    {
        public static void Run(List<Wall> walls)
        {
            walls.ForEach(x => x.SaveToStorage());
        }

        public static void SaveToStorage(this Wall wall)
        {
            // The tracker's text form is what gets saved in the wall's element storage, under the
            // tracker key.
            var tracker = new WallTracker(wall);

            var xyz = tracker.ToString();

            var elStorage = new ElementStorage(wall);

            elStorage.Save(SFN.Wll.tracker, xyz);
        }
    }
}
