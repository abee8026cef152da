/*
 * Supplies point lists for a Revit element. Only surface points come from the injected source; the
 * boundary, outline and split requests each get a new empty list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementPointProvider
    : LinkedGeometrySource,
    IElementPointProvider
{
    private readonly ITopographyPointSource _ft;

    public ElementPointProvider(
        ITopographyPointSource ft)
    {
        _ft = ft;
    }

    /// <summary>
    /// A new list is returned on each call, so a caller may add to it without affecting later
    /// results.
    /// </summary>
    public IList<XYZ> GetBoundaryPoints(Element element)
    {
        return new List<XYZ>();
    }

    public IList<XYZ> GetOutlinePoints(Element element)
    {
        return new List<XYZ>();
    }

    public IList<XYZ> GetSurfacePoints(Element element)
    {
        return _ft.GetSurfacePoints(element);
    }

    public IList<XYZ> GetSplitPoints(Element element)
    {
        return new List<XYZ>();
    }
}
