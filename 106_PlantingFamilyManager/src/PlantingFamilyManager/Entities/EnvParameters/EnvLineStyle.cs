using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvParameters
{
    /// <summary>
    /// A stored line style: its name, style type, colour, weight, its built-in category or the
    /// parent of its subcategory, and its line pattern (kept as a pattern, or as the id of a
    /// built-in pattern that no element holds). INVALID as category and an invalid pattern id mean
    /// none was read.
    /// </summary>
    public class EnvLineStyle
    {
        public string Name { get; set; }
        public GraphicsStyleType StyleType { get; set; }
        public Color LineColor { get; set; }
        public int? LineWeight { get; set; }
        public BuiltInCategory LineStyleCategory { get; set; } = BuiltInCategory.INVALID;
        public BuiltInCategory ParentCategory { get; set; } = BuiltInCategory.INVALID;
        public ElementId BuiltInLinePattern { get; set; } = ElementId.InvalidElementId;
        public LinePattern LinePattern { get; set; }
        public string LinePatternName { get; set; }
    }
}
