using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Groups loose segments into chains; each inner list is one group of segments.
/// </summary>
internal interface ISegmentPairer
{
    System.Collections.Generic.List<System.Collections.Generic.List<(XYZ, XYZ)>> PairSegments(IList<(XYZ, XYZ)> segments);
}

internal interface IRibbonBuilder
{
    void BuildRibbon(UIApplication uiapp);
}

/// <summary>
/// SetTopography must be called before BuildSegments. The tolerance decides when endpoints count as
/// touching.
/// </summary>
internal interface ISegmentBuilder
{
    List<List<(XYZ, XYZ)>> BuildSegments(double tolerance);
    void SetTopography(ITopographyElement topography);
}

// IElementCollector3: the tool's IElementCollector here, named apart, for 145 holds another IElementCollector (other members) in the same global namespace
internal interface IElementCollector3
{
    IList<IProfilePoint> CollectElements(ITopographyElement topography, IList<IProfilePoint> points);
}

internal interface IPointProvider
{
    IList<XYZ> GetPoints(UIApplication uiapp, ITopographyElement topography);
}

/// <summary>
/// A point on a profile or sketch that can be moved, transformed, reversed and normalized. It is
/// also an edit command.
/// </summary>
internal interface IProfilePoint : IEditCommand
{
    void MoveTo(ITopographyElement topography, XYZ point);
    /// <summary>
    /// Returns a transformed profile point instead of changing this one.
    /// </summary>
    IProfilePoint Transformed(Transform transform);
    void Reverse();
    void Normalize();
}
