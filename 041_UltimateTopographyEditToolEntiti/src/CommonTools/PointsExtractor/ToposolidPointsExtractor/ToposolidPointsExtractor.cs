/*
 * Gathers XYZ points for a Revit Toposolid in three modes, plus a plain read of its current shape
 * vertices. Shape vertices come from the slab shape editor, which is enabled and the document
 * regenerated if needed. Stored external and form points are read in local coordinates and mapped
 * through the toposolid's sketch coordinate system. Border edges are tessellated into extra
 * points, and candidate sets are filtered against the form points with _pointsComparer.GetMissed.
 * Initialise must run before the helpers that read _doc or _shortCurveTolerance, and each public
 * method except GetCurrentElemPoints calls it first.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonTools.BorderEdgeAnalyser;
using UltimateTopographyEditTool.Entities.CommonTools.ConvexHull;
using UltimateTopographyEditTool.Entities.CommonTools.Messages.ToposolidNewPointsWillBeAddedMessage;
using UltimateTopographyEditTool.Entities.CommonTools.PointsComparer;
using UltimateTopographyEditTool.Entities.CommonTools.RectangleCreator;
using UltimateTopographyEditTool.Entities.CommonTools.XYZComparer;
using UltimateTopographyEditTool.Entities.Storages.CoordinateSystemStorage;
using UltimateTopographyEditTool.Entities.Storages.ExternalPointsStorage;
using UltimateTopographyEditTool.Tools;
using Line = Autodesk.Revit.DB.Line;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonTools.PointsExtractor.ToposolidPointsExtractor;

internal class ToposolidPointsExtractor : IToposolidPointsExtractor
{
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
    private readonly IExternalPointsStorage _externalPointsStorage;
    private readonly IConvexHullCreator _convexHullCreator;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly IBorderEdgeAnalyser _borderEdgeAnalyser;
    private readonly IPointsComparer _pointsComparer;
    private readonly IToposolidNewPointsWillBeAddedMessage _toposolidNewPointsWillBeAddedMessage;
    /// <summary>
    /// Set by Initialise on each public call, so these hold the document and tolerance of the most
    /// recent element passed in.
    /// </summary>
    private Document _doc;
    private double _shortCurveTolerance;

    public ToposolidPointsExtractor(IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
        IExternalPointsStorage externalPointsStorage, IConvexHullCreator convexHullCreator,
        IRTreeXYZComparer rTreeXyzComparer, IRectangleCreator rectangleCreator, IBorderEdgeAnalyser borderEdgeAnalyser,
        IPointsComparer pointsComparer, IToposolidNewPointsWillBeAddedMessage toposolidNewPointsWillBeAddedMessage)
    {
        _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
        _externalPointsStorage = externalPointsStorage;
        _convexHullCreator = convexHullCreator;
        _rTreeXyzComparer = rTreeXyzComparer;
        _rectangleCreator = rectangleCreator;
        _borderEdgeAnalyser = borderEdgeAnalyser;
        _pointsComparer = pointsComparer;
        _toposolidNewPointsWillBeAddedMessage = toposolidNewPointsWillBeAddedMessage;
    }

    public IList<XYZ> GetReferenceSurfacePoints(Element element)
    {
        // Non-toposolid elements yield an empty list rather than an exception.
        if (element is not Toposolid toposolid)
            return new List<XYZ>();

        Initialise(element);

        var sketchCoordinationSystem = _toposolidCoordinateSystemStorage.Get(toposolid);
        var points = GetPointsFromToposolid(toposolid);
        var externalRefSurfPoints = GetExternalRefSurfPoints(toposolid, sketchCoordinationSystem);
        var formPoints = GetFormPoints(toposolid, sketchCoordinationSystem);
        var allPoints = points.Concat(externalRefSurfPoints).ToList();

        // The first pass combines shape vertices with stored external points and filters them
        // against the form points.
        var vertexPoints = _pointsComparer.GetMissed(formPoints, allPoints);
        // The second pass keeps border tessellation points that fall outside the convex hull of
        // the first-pass points, and filters those against the form points too.
        var points2 = GetPointsFromSketch(vertexPoints, toposolid);
        var vertexPoints2 = _pointsComparer.GetMissed(formPoints, points2);

        // Both passes can produce near-identical points, so the merged list is de-duplicated at
        // TOLERANCE_MEDIUM.
        return _rTreeXyzComparer.InitialiseAndDistinct(vertexPoints.Concat(vertexPoints2).ToList(), Constants.TOLERANCE_MEDIUM, true);
    }

    private IList<XYZ> GetPointsFromSketch(IList<XYZ> vertexPoints, Toposolid toposolid)
    {
        // If the hull comes back empty, GetOutsideSketchPoints returns every edge point
        // unfiltered.
        var convexHull = _convexHullCreator.Get(_doc, vertexPoints);
        var edgePoints = GetEdgeTessellationPoints(toposolid);

        return GetOutsideSketchPoints(convexHull, edgePoints);
    }

    public IList<XYZ> GetCurrentElemPoints(Element elem)
    {
        if (elem is not Toposolid toposolid)
            return new List<XYZ>();

        using var slabShapeEditor = toposolid.GetSlabShapeEditor();

        // Enabling the editor and regenerating modify the document, so callers need an open
        // transaction when the editor starts disabled.
        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            elem.Document.Regenerate();
        }

        return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
    }

    /// <summary>
    /// Combines shape vertices with stored external points that have no vertex nearby in plan, then
    /// filters the result against the form points.
    /// </summary>
    public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
    {
        if (element is not Toposolid toposolid)
            return new List<XYZ>();

        Initialise(element);

        var points = GetPointsFromToposolid(toposolid);
        var sketchCoordinationSystem = _toposolidCoordinateSystemStorage.Get(toposolid);
        var pointsWithAddedExternal = AddExternalPoints(points, toposolid, sketchCoordinationSystem);

        return RemoveFormPoints(pointsWithAddedExternal, toposolid, sketchCoordinationSystem);
    }

    private IList<XYZ> AddExternalPoints(IList<XYZ> toposolidPoints, Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
    {
        var pnts = GetExternalRefSurfPoints(toposolid, sketchCoordinationSystem);
        // Each existing vertex is indexed as a square of half-width TOLERANCE_MEDIUM in XY, so
        // nearby lookups are cheap.
        var tree = CreateTree(toposolidPoints);

        var points = new List<XYZ>();

        foreach (var externalRefSurfPoint in pnts)
        {
            var flatPoint = CreateFlatTriangle(externalRefSurfPoint, Constants.TOLERANCE_MEDIUM);

            // Overlapping squares are only candidates, and the plan distance check confirms them.
            // For example, a vertex at (0,0,5) and an external point at (0.5·tol,0,10) count as
            // close even though their elevations differ.
            var res1 = tree.Intersects(flatPoint).Any(x => AreCloseInPlane(x, externalRefSurfPoint, Constants.TOLERANCE_MEDIUM));

            if (!res1)
            {
                // Adding accepted points to the tree also stops later external points from
                // duplicating earlier ones.
                tree.Add(flatPoint, externalRefSurfPoint);
                points.Add(externalRefSurfPoint);
            }   
        }

        return toposolidPoints.Concat(points).ToList();
    }

    /// <summary>
    /// Z is dropped from both points, so only their horizontal separation is compared.
    /// </summary>
    private bool AreCloseInPlane(XYZ xyz, XYZ externalRefSurfPoint, double tolerance)
    {
        var p1 = GeomUtils.SetElevation(xyz, 0);
        var p2 = GeomUtils.SetElevation(externalRefSurfPoint, 0);

        return p1.DistanceTo(p2) < tolerance;
    }

    private RTree.RTree<XYZ> CreateTree(IList<XYZ> toposolidPoints)
    {
        var tree = new RTree.RTree<XYZ>();

        foreach (var point in toposolidPoints)
        {
            var flatPoint = CreateFlatTriangle(point, Constants.TOLERANCE_MEDIUM);
            tree.Add(flatPoint, point);
        }

        return tree;
    }

    /// <summary>
    /// Builds an axis-aligned square of side 2×tolerance centred on the point's X and Y, with zero
    /// Z extent and float coordinates for the RTree.
    /// </summary>
    private Rectangle CreateFlatTriangle(XYZ point, double tolerance)
    {
        return new Rectangle((float)(point.X - tolerance), (float)(point.Y - tolerance),
            (float)(point.X + tolerance), (float)(point.Y + tolerance), 0, 0);
    }

    private IList<XYZ> RemoveFormPoints(IList<XYZ> allPoints, Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
    {
        var formPoints = GetFormPoints(toposolid, sketchCoordinationSystem);
        return _pointsComparer.GetMissed(formPoints, allPoints);
    }

    /// <summary>
    /// Returns an empty list when the user declines the message posted by PostMessage. Otherwise it
    /// returns shape vertices plus border tessellation points, de-duplicated.
    /// </summary>
    public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
    {
        if (element is not Toposolid toposolid)
            return new List<XYZ>();

        Initialise(element);

        if (!PostMessage()) return new List<XYZ>();

        var points = GetPointsFromToposolid(toposolid);
        var edgePoints = GetEdgeTessellationPoints(toposolid);
        var vertexPoints = points.Concat(edgePoints).ToList();


        return _rTreeXyzComparer.InitialiseAndDistinct(vertexPoints, Constants.TOLERANCE_MEDIUM, true);
    }

    private bool PostMessage()
    {
        return _toposolidNewPointsWillBeAddedMessage.Post();
    }

    private void Initialise(Element element)
    {
        _doc = element.Document;
        _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
    }

    private IList<XYZ> GetExternalRefSurfPoints(Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
    {
        // A toposolid with no stored coordinate system contributes no external points.
        if (sketchCoordinationSystem == null)
            return new List<XYZ>();
        
        return _externalPointsStorage.GetLocalPoints(toposolid).Select(sketchCoordinationSystem.TransformFromSystem)
            .ToList();
    }

    private IList<XYZ> GetFormPoints(Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
    {
        // A null coordinate system yields no form points, so GetMissed then has nothing to filter
        // against.
        if (sketchCoordinationSystem == null)
            return new List<XYZ>();
        
        return _externalPointsStorage.GetLocalFormPoints(toposolid).Select(sketchCoordinationSystem.TransformFromSystem)
            .ToList();
    }

    private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
    {
        return GetVertexPoints(toposolid);
    }
    
    private IList<XYZ> GetOutsideSketchPoints(IList<XYZ> convexHullPoints, IList<XYZ> sketchPoints)
    {
        // With no hull to test against, nothing can be classed as inside, so all points are kept.
        if (!convexHullPoints.Any()) return sketchPoints;

        var flatBorders = GetFlatBorders(convexHullPoints);
        var tree = _rectangleCreator.GetTree(flatBorders, Constants.TOLERANCE_LONG);

        // Keeps only points whose plan projection is not inside the hull boundary tree built with
        // TOLERANCE_LONG.
        return sketchPoints.Where(x => IsFlatPointsInside(x, tree) == false).ToList();
    }

    private bool IsFlatPointsInside(XYZ point, RTree.RTree<Curve> tree)
    {
        var flatPoint = GeomUtils.SetElevation(point, 0);
        return GeomUtils.IsPointInsideBoundaries(flatPoint, tree);
    }

    private IList<Curve> GetFlatBorders(IList<XYZ> convexHullPoints)
    {
        // Hull points are flattened and merged within ShortCurveTolerance, because
        // Line.CreateBound rejects segments shorter than that.
        var flatPoints = convexHullPoints.Select(x => GeomUtils.SetElevation(x, 0)).ToList();
        var points = _rTreeXyzComparer.InitialiseAndDistinct(flatPoints, _shortCurveTolerance, true);
        var borders = new List<Curve>();

        for (var i = 0; i < points.Count; i++)
        {
            // Closes the polygon by joining the last point back to the first. With four points,
            // i=3 gives j=0, producing four edges.
            var j = i == points.Count - 1 ? 0 : i + 1;
            var line = Line.CreateBound(points[i], points[j]);
            borders.Add(line);
        }

        return borders;
    }
    
    private IList<XYZ> GetEdgeTessellationPoints(Toposolid toposolid)
    {
        var edges = _borderEdgeAnalyser.GetEdges(toposolid);

        var points = edges.Select(s => s.AsCurve())
            .SelectMany(GetPointsFromCurve)
            .ToList();
        
        // Adjacent edges share endpoints, so the combined tessellation is merged at
        // TOLERANCE_LONG.
        return _rTreeXyzComparer.InitialiseAndDistinct(points, Constants.TOLERANCE_LONG, true).ToList();
    }

    private IList<XYZ> GetPointsFromCurve(Curve curve)
    {
        if (curve is Line line) return TessellateLine(line);

        return curve.Tessellate();
    }
    
    private IList<XYZ> TessellateLine(Line line)
    {
        // Lines shorter than TOLERANCE_SHORT fall back to Revit's own tessellation instead of
        // subdivision.
        if (line.Length < Constants.TOLERANCE_SHORT)
            return line.Tessellate();

        const int count = 10;
        // Samples normalized parameters 0, 0.1 … 0.9, and the end point added next makes 11 evenly
        // spaced points per line.
        var points = Enumerable.Range(0, count).Select(s => line.Evaluate(s * 0.1, true)).ToList();
        points.Add(line.GetEndPoint(1));
        return points;
    }

    private IList<XYZ> GetVertexPoints(Toposolid toposolid)
    {
        // Unlike GetCurrentElemPoints, this regenerates through _doc, so Initialise must have run
        // first.
        using var slabShapeEditor = toposolid.GetSlabShapeEditor();

        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            _doc.Regenerate();
        }

        return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
    }
}
