/*
 * Wraps one Toposolid for slab shape editing, keeping its id, document and a vertex R-tree. It
 * also holds a set of replaceable delegates that act on lists of points. Type always reports
 * Toposolid and ignores assignment, Id is read-only, and Document can only be set inside the
 * class. The delegates let the vertex pipeline be swapped: transforms map a point list to a new
 * list, predicates over points or curve anchors return a yes or no, and an action consumes the
 * points.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Controls;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoSolidSlabEditor : ITopoElementWrapper
{
    private Toposolid toposolid;
    private ElementId id;
    protected readonly IToposolidUpdater toolHost;
    private readonly IPointSampler pointSampler;
    private readonly double tolerance;
    private readonly IToposolidBuilder toposolidBuilder;
    private IElementPairHandler elementPairHandler;
    private readonly ContourStorage contourStorage;
    private readonly ISketchEditor sketchEditor;
    private readonly IPointFilter pointFilter;
    private readonly IRTreeXYZComparer xyzComparer;
    private readonly BorderCollector borderCollector;
    private readonly IRTreeIndexer rTreeIndexer;
    private RTree.RTree<SlabShapeVertex> vertexTree;
    protected readonly IFaceAnalyzer baseTool;
    protected VertexListTransform transformer;
    protected VertexListAction onVertices;
    protected BhFilter vertexFilter;
    protected VertexListFunc vertexFunc;
    protected VertexListFunc secondVertexFunc;
    protected VertexListTransform secondTransformer;
    private VertexListPredicate vertexPredicate;
    private readonly ElementResolver elementResolver;
    private readonly ISegmentWriter segmentWriter;
    private readonly IEventExecutor eventExecutor;
    private Document document;
    /// <summary>
    /// Receives a point role together with the visualisation data for it.
    /// </summary>
    private Action<PointRole, IList<VisualisationData>> visualisationCallback;

    public TopoKind Type
    {
        get
        {
            return TopoKind.Toposolid;
        }
        // The setter discards the value, so assigning any kind still leaves Type reporting
        // Toposolid.
        set
        {
        }
    }

    public ElementId Id
    {
        get
        {
            return id;
        }
    }

    public Document Document
    {
        get
        {
            return document;
        }
        private set
        {
            document = value;
        }
    }

    protected delegate void VertexListAction(IList<XYZ> points);

    protected delegate zr VertexListFunc(IList<XYZ> points);

    protected delegate bool BhFilter(IList<CurveAnchor> anchors);

    protected delegate bool VertexListPredicate(IList<XYZ> points);

    protected delegate IList<XYZ> VertexListTransform(IList<XYZ> points);
}
