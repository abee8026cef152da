/*
 * Holds a fixed built-in category together with the color-with-transparency and the visibility
 * flag used to draw it.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS
{
    /// <summary>
    /// Категория, атрибуты видимости и цвет
    /// </summary>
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
