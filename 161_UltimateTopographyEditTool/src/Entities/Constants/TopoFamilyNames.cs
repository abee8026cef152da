namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The category of the tool's line-measure family instances (annotations), which the
    /// line-measure updater watches.
    /// </summary>
    internal static class TopoFamilyNames
    {
        public const int MarkedToposolidCategoryId = (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericAnnotation;
    }
}
