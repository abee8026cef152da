using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Immutable style for one category: its colour and whether it is visible.
/// </summary>
internal sealed class CategoryStyle
{
    private readonly BuiltInCategory category;
    private readonly Color color;
    private readonly bool isVisible;

    public CategoryStyle(BuiltInCategory category, Color color, bool isVisible)
    {
        this.category = category;
        this.color = color;
        this.isVisible = isVisible;
    }
}
