using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchItem
{
    private readonly Document doc;
    private IList<XYZ> topoPointList;
    private IList<SlopeInfo> edgePointList;
    private readonly Element element;
    private System.Nullable<double> preValue;
    /// <summary>
    /// Shared by every SketchItem, not kept per instance.
    /// </summary>
    private static int counter;
    public SketchItem(Element element, IList<XYZ> topoPointList, IList<SlopeInfo> edgePointList)
    {
        // A null element leaves doc null rather than throwing.
        doc = element?.Document;
        this.element = element;
        ReadTopoPoints(topoPointList);
        ReadEdgePoints(edgePointList);
    }
}
