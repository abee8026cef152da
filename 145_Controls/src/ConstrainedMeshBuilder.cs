/*
 * Presents a mesh-building operation as a topo element wrapper with no Revit element of its own,
 * so Id always returns InvalidElementId. Both constructors go through Initialize. The public one
 * then passes the targeted points to SetCurves, while the private one sets createNewTopo and
 * isTriIndicesNull to false and takes no points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ConstrainedMeshBuilder : ITopoElementWrapper
{
    private Document doc;
    private MeshProcessing.CGAL.ConstrainedDelaunayTriangulation delaunayTriangulation;
    private UIDocument uiDoc;
    private bool createNewTopo;
    private TopoKind operationType;
    private IViewMeshController areaLocationStorage;
    private ISketchEditor topographySurfaceAreaSearcher;
    private ISegmentWriter externalCurveArrays;
    private ElementResolver curveArray;
    private bool isTriIndicesNull;
    private RTree.RTree<Autodesk.Revit.DB.Curve> staticCurveSegmentsRTree;
    private bool IsInitialization;
    public ConstrainedMeshBuilder(UIDocument uiDoc, IList<XYZ> targetedXYZ, bool createNewTopo, bool isTriIndicesNull, TopoKind type)
    {
        Initialize(uiDoc, createNewTopo, type, isTriIndicesNull);
        SetCurves(targetedXYZ);
    }
    private ConstrainedMeshBuilder(UIDocument uiDoc, TopoKind type)
    {
        Initialize(uiDoc, false, type, false);
    }
    /// <summary>
    /// Type reads and writes operationType directly, so callers can change the kind after
    /// construction.
    /// </summary>
    public TopoKind Type { get => operationType; set => operationType = value; }
    public ElementId Id => ElementId.InvalidElementId;
    public Document Document => doc;
}
