using Autodesk.Revit.DB;
using System.Collections.Generic;

internal sealed class ColoredPointSet
{
    public IList<XYZ> Points = new List<XYZ>();
    /// <summary>
    /// The list passed in is stored as given, replacing the initial empty list.
    /// </summary>
    public ColorWithTransparency ColorSetting;

    public ColoredPointSet(IList<XYZ> contour, ColorWithTransparency colorWithTransparency)
    {
        Points = contour;
        ColorSetting = colorWithTransparency;
    }
}
