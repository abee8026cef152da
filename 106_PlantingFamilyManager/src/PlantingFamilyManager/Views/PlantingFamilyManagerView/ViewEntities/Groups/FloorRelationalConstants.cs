using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// Finds a group's floor again from what the stored group keeps of it (the floor type's unique
    /// id, which EnvGroupFloor.GetUniqueIdIn writes).
    /// </summary>
    public static class FloorRelationalConstants
    {
        /// <summary>
        /// The floor that the unique id names in the document, or the "none" floor when the id is
        /// empty or names no element any more.
        /// </summary>
        public static EnvGroupFloor GetFloorFromHelper(string floorUniqueId, Document doc)
        {
            Element floor = string.IsNullOrEmpty(floorUniqueId) ? null : doc.GetElement(floorUniqueId);
            if (floor == null)
                return EnvGroupFloor.CreateNone();
            return new EnvGroupFloor
            {
                Id = floor.Id,
                Name = floor.Name,
                BuiltInCategoryName = floor.Category?.BuiltInCategory ?? default(BuiltInCategory)
            };
        }
    }
}
