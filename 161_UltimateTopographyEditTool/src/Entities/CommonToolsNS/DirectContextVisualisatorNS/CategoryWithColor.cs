/*
 * Immutable pairing of a Revit built-in category with a color-with-transparency value and a
 * visibility flag, all three fixed once by the constructor.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS
{
    internal class CategoryWithColor
    {
        public CategoryWithColor(BuiltInCategory category, ColorWithTransparency color, bool isVisible)
        {
            Category = category;
            Color = color;
            IsVisible = isVisible;
        }

        public BuiltInCategory Category { get; }
        public ColorWithTransparency Color { get; }
        public bool IsVisible { get; }
    }
}
