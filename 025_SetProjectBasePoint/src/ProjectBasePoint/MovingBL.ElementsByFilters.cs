using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public static partial class MovingBL
    {
        /// <summary>
        /// Collects the model elements that MoveElements lifts: every placed element of a category
        /// shown in the interface, except the base points, the internal origin, the views' markers
        /// and text notes (moved on their own), building pads (handed back apart) and elements on a
        /// host of their kind (their host takes them along). Each element to move gets an entry
        /// holding the lowest Z of its bounding box; -10 marks a box that could not be measured.
        /// </summary>
        private static List<MovingElement> GetElementsByFilters(Document doc, out ElementId[] eltsForMoving, out ElementId[] buildingPads)
        {
            Element[] elements = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .Where(x => x.Category != null && x.Category.IsVisibleInUI)
                .Where(x => !(x is InternalOrigin))
                .Where(x => !IsMovedApart(x.Category.Id))
                .ToArray();
            buildingPads = elements.OfType<BuildingPad>().Select(x => x.Id).ToArray();
            ElementId[] hosted = DividedSurfacesToDeleteBecauseOfHostExisting(doc, elements.OfType<DividedSurface>().ToArray())
                .Concat(OpeningsToDeleteBecauseOfHostExisting(doc, elements.OfType<Opening>().ToArray()))
                .Concat(FamsToDeleteBecauseOfHostExisting(doc, elements.OfType<FamilyInstance>().ToArray()))
                .ToArray();
            Element[] moving = elements
                .Where(x => !(x is BuildingPad))
                .Where(x => !hosted.Contains(x.Id))
                .ToArray();
            eltsForMoving = moving.Select(x => x.Id).ToArray();
            return moving.Select(x => new MovingElement
            {
                Id = x.Id,
                Name = x.Name,
                CategoryName = x.Category.Name,
                BuiltInCategory = x.Category.Id.ToString(),
                BoundingBoxMinZOld = x.get_BoundingBox(null)?.Min.Z ?? -10,
                BoundingBoxMinZNew = -10
            }).ToList();
        }

        private static bool IsMovedApart(ElementId categoryId) =>
            categoryId == new ElementId(BuiltInCategory.OST_ProjectBasePoint)
            || categoryId == new ElementId(BuiltInCategory.OST_SharedBasePoint)
            || categoryId == new ElementId(BuiltInCategory.OST_Viewers)
            || categoryId == new ElementId(BuiltInCategory.OST_TextNotes);
    }
}
