using System.Collections.Generic;
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Panel state that always reports itself as a direct-shape selection, whatever its fields hold.
/// </summary>
internal sealed class DirectShapeBuilder2 : IPanelState
{
    private IList<GeometryObject> geometryObjects;
    private ElementId boundarySlabId;
    private Document doc;
    private readonly Curve curve;
    private IList<CurveAnchor> originalPoints;
    private readonly ISegmentWriter curveArray;
    private bool exclude;
    private readonly Reference reference;
    public SelectedElementKind Type => SelectedElementKind.DirshapeElement;
}
