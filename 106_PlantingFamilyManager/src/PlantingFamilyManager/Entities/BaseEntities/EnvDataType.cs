using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.BaseEntities
{
    /// <summary>The data types of the family parameters the manager tells apart.</summary>
    public static class EnvDataType
    {
        /// <summary>An image parameter.</summary>
        public static ForgeTypeId Img => SpecTypeId.Reference.Image;
    }
}
