using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.General;
using WalEditorAdvanced.IoC;
using WalEditorAdvanced.Sequence;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedCore;

namespace Finder
{
    /// <summary>
    /// Takes walls of the older layout (SFN.WllOLD, one cutting instance per wall) into the wall
    /// editor: the solids of each wall's old instance become its top and bottom solids.
    /// </summary>
    public static class GetWallsCommand
    {
        /// <summary>
        /// The old layout's instance ids of the walls, only those that still name an element.
        /// </summary>
        public static List<ElementId> GetOldInstanceIds(Document doc, List<Wall> walls)
        {
            return walls.Select(GetOldInstanceId)
                .Where(id => id != ElementId.InvalidElementId && doc.GetElement(id) != null)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Rebuilds the walls among the ids; a wall without an old instance with solids is left
        /// as it is. A solid whose centre lies above the wall's middle height is a top solid.
        /// </summary>
        public static void Run(Document doc, ICollection<ElementId> ids)
        {
            var wallsData = new List<(Wall, List<Solid>, List<Solid>)>();

            foreach (var wall in ids.Select(doc.GetElement).OfType<Wall>())
            {
                var instance = doc.GetElement(GetOldInstanceId(wall));
                var geometry = instance?.get_Geometry(new Options { IncludeNonVisibleObjects = true });
                if (geometry == null) continue;

                var solids = Sequences.GetSolidsFromGeometryElement(geometry).Where(s => s.Volume > 0).ToList();
                if (solids.Count == 0) continue;

                var box = wall.get_BoundingBox(null);
                var middle = (box.Min.Z + box.Max.Z) / 2;
                wallsData.Add((wall,
                    solids.Where(s => s.ComputeCentroid().Z > middle).ToList(),
                    solids.Where(s => s.ComputeCentroid().Z <= middle).ToList()));
            }

            if (wallsData.Count == 0) return;

            WalEditorAdvancedGeneral.Run(wallsData, IoCContainer.Recalculator);
        }

        private static ElementId GetOldInstanceId(Wall wall)
        {
            var storage = new ElementStorage(wall, true);
            if (storage.noStorageToRead) return ElementId.InvalidElementId;
            return storage.Read(SFN.WllOLD.InstanceId).StringToElementId();
        }
    }
}
