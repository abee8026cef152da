/*
 * Holds a fixed pairing of a Revit built-in category with a color and a visibility flag, set once
 * in the constructor and read back through getter methods.
 */
using System.Windows.Media;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CategoryStyle
{
    private readonly global::Autodesk.Revit.DB.BuiltInCategory _category;
    private readonly global::Autodesk.Revit.DB.Color _color;
    private readonly bool _isVisible;

    /// <summary>
    /// Stores the arguments as given; no checks are made on any of them.
    /// </summary>
    public CategoryStyle(
        global::Autodesk.Revit.DB.BuiltInCategory category,
        global::Autodesk.Revit.DB.Color color,
        bool isVisible)
    {
        _category = category;
        _color = color;
        _isVisible = isVisible;
    }

    public global::Autodesk.Revit.DB.BuiltInCategory GetCategory() => _category;

    public global::Autodesk.Revit.DB.Color GetColor() => _color;

    public bool GetVisibility() => _isVisible;
}
