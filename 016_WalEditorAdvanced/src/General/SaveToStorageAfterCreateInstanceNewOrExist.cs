/*
 * Records the link between a wall and the family instances placed on it, writing it both ways: the
 * wall's storage gets the instance ids with their location, and the instances' storage gets the
 * wall data. The single-instance overload uses the location the caller passes in. The list
 * overload builds a top and a bottom location itself and handles each list on its own, skipping a
 * list that is null.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.General
{
    internal static class SaveToStorageAfterCreateInstanceNewOrExist
    {
        public static void Run(Wall wall, FamilyInstance fTop, ISolidLocation solidLocation)
        {
            // The wall side is written before the instance side, for the same wall, instance and
            // location.
            WallStorageSaver.SaveInstanceData(wall, fTop.Id, solidLocation);

            InstanceStorageSaver.SaveWallDataToFilledStorage(wall, fTop, solidLocation);
        }

        public static void Run(
            Wall wall,
            List<FamilyInstance> topInstances,
            List<FamilyInstance> bottomInstances)
        {
            // Each side's records are written with its own location object, so top and bottom
            // entries are saved separately.
            ISolidLocation topSolidLocation = new TopSolidLocation();
            ISolidLocation bottomSolidLocation = new BottomSolidLocation();

            // Process Top instances
            if (topInstances != null)
            {
                var topIds = topInstances.Select(x => x.Id).ToList();
                // An empty list skips only the wall-side save; the instance-side call below still
                // runs with the empty list.
                if (topIds.Count > 0)
                {
                    WallStorageSaver.SaveInstanceData(wall, topIds, topSolidLocation);
                }

                InstanceStorageSaver.SaveWallDataToFilledStorage(wall, topInstances, topSolidLocation);
            }

            // Process Bottom instances
            if (bottomInstances != null)
            {
                var bottomIds = bottomInstances.Select(x => x.Id).ToList();
                if (bottomIds.Count > 0)
                {
                    WallStorageSaver.SaveInstanceData(wall, bottomIds, bottomSolidLocation);
                }

                InstanceStorageSaver.SaveWallDataToFilledStorage(wall, bottomInstances, bottomSolidLocation);
            }
        }
    }
}
