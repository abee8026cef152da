/*
 * Gathers XYZ points from a Revit Toposolid for three public scenarios: the reference-surface
 * points, the points for re-creating from saved points, and the points for creating new. Each
 * scenario starts from the slab-shape vertices. It then adds externally stored points or
 * tessellated border edges, depending on the scenario, and filters the result against stored form
 * points through the points comparer. Every public entry point except GetCurrentElemPoints first
 * calls Initialise. Initialise caches the document and its short curve tolerance in fields that
 * most private helpers read, so those helpers must not run before it. Proximity tests are planar:
 * elevation is ignored and distances are compared against that tolerance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BorderEdgeAnalyserNS;
using XYZ = Autodesk.Revit.DB.XYZ;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS
{
    internal class ToposolidPointsExtractor : IToposolidPointsExtractor, IPointsExtractor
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
        /// Set by Initialise on each public call and read by the helpers afterwards, so their
        /// values belong to the element last passed in.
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

        /// <summary>
        /// Returns an empty list for non-Toposolid input. With no stored coordinate system, the
        /// external and form point lists are both empty.
        /// </summary>
        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            if (!(element is Toposolid toposolid))
                return new List<XYZ>();

            Initialise(element);

            var coordinateSystem = _toposolidCoordinateSystemStorage.Get(toposolid);

            var topoPoints = GetPointsFromToposolid(toposolid);
            var surfPoints = GetExternalRefSurfPoints(toposolid, coordinateSystem);
            var formPoints = GetFormPoints(toposolid, coordinateSystem);

            var allPoints = topoPoints.Concat(surfPoints).ToList();

            // Combined vertex and external points are passed with the form points to GetMissed,
            // using a flat comparison at the short curve tolerance.
            var missedPoints = _pointsComparer.GetMissed(formPoints, allPoints, isFLat: true, _shortCurveTolerance);

            // The first filtered set forms the convex hull; border tessellation points outside
            // that hull are the candidates here.
            var pointsFromSketch = GetPointsFromSketch(missedPoints, toposolid);

            var missedPoints2 = _pointsComparer.GetMissed(formPoints, pointsFromSketch, isFLat: true, _shortCurveTolerance);

            // Both filtered sets are merged and deduplicated within tolerance, so a point found in
            // both passes appears once.
            var all = _rTreeXyzComparer.InitialiseAndDistinct(missedPoints.Concat(missedPoints2).ToList(), _shortCurveTolerance);

            return all;
        }

        private IList<XYZ> GetPointsFromSketch(IList<XYZ> vertexPoints, Toposolid toposolid)
        {
            var convexHullPoints = _convexHullCreator.Get(_doc, vertexPoints);

            var sketchPoints = GetEdgeTessellationPoints(toposolid);

            return GetOutsideSketchPoints(convexHullPoints, sketchPoints);
        }

        /// <summary>
        /// This method does not call Initialise; it uses the element's own document to regenerate.
        /// </summary>
        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            if (!(elem is Toposolid toposolid))
                return new List<XYZ>();

            using var slabShapeEditor = toposolid.GetSlabShapeEditor();

            // Enabling the editor changes the element. Regenerate is then needed before
            // SlabShapeVertices reflects the enabled state.
            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
                elem.Document.Regenerate();
            }

            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
        {
            if (!(element is Toposolid toposolid))
                return new List<XYZ>();

            Initialise(element);

            var coordinateSystem = _toposolidCoordinateSystemStorage.Get(toposolid);

            var toposolidPoints = GetPointsFromToposolid(toposolid);

            var withExternalPoints = AddExternalPoints(toposolidPoints, toposolid, coordinateSystem);

            return RemoveFormPoints(withExternalPoints, toposolid, coordinateSystem);
        }

        /// <summary>
        /// Appends external points that have no existing point within tolerance in plan. Accepted
        /// points join the tree, so later external points are also deduplicated against earlier
        /// accepted ones.
        /// </summary>
        private IList<XYZ> AddExternalPoints(IList<XYZ> toposolidPoints, Toposolid toposolid,
            SketchCoordinationSystem sketchCoordinationSystem)
        {
            var externalRefSurfPoints = GetExternalRefSurfPoints(toposolid, sketchCoordinationSystem);

            var tree = CreateTree(toposolidPoints);

            var newPoints = new List<XYZ>();

            foreach (var externalRefSurfPoint in externalRefSurfPoints)
            {
                // The square query box is only a coarse filter. AreCloseInPlane then confirms the
                // true planar distance, rejecting box corners that lie beyond the tolerance
                // radius.
                var intersects = tree.Intersects(CreateFlatTriangle(externalRefSurfPoint, _shortCurveTolerance));
                // With tolerance 0.01, existing (0,0,5) and external (0.003,0.004,9) are 0.005
                // apart in plan, so the external point is skipped despite its different elevation.
                bool areClose = intersects.Any(x => AreCloseInPlane(x, externalRefSurfPoint, _shortCurveTolerance));

                if (areClose)
                    continue;

                // add point to tree
                Rectangle rect = CreateFlatTriangle(externalRefSurfPoint, _shortCurveTolerance);
                tree.Add(rect, externalRefSurfPoint);

                newPoints.Add(externalRefSurfPoint);
            }

            return toposolidPoints.Concat(newPoints).ToList();
        }

        /// <summary>
        /// Both points are dropped to elevation 0, so only the XY distance counts, and it must be
        /// strictly below the tolerance.
        /// </summary>
        private bool AreCloseInPlane(XYZ xyz, XYZ externalRefSurfPoint, double tolerance)
        {
            var xyz2 = xyz.SetElevation(0);

            var xyzExternal = externalRefSurfPoint.SetElevation(0);

            return xyz2.DistanceTo(xyzExternal) < tolerance;
        }

        /// <summary>
        /// Every point is indexed by a square of half-width tolerance around it. This lets
        /// AddExternalPoints find neighbours without comparing against every point.
        /// </summary>
        private RTree.RTree<XYZ> CreateTree(IList<XYZ> toposolidPoints)
        {
            var tree = new RTree.RTree<XYZ>();

            foreach (var pnt in toposolidPoints)
            {
                var rect = CreateFlatTriangle(pnt, _shortCurveTolerance);
                tree.Add(rect, pnt);
            }

            return tree;
        }

        /// <summary>
        /// Builds a zero-height box in XY of side 2×tolerance. For (10,5) with tolerance 0.01 it
        /// spans (9.99,4.99) to (10.01,5.01). Coordinates are narrowed to float for the RTree.
        /// </summary>
        private Rectangle CreateFlatTriangle(XYZ point, double tolerance)
        {
            return new Rectangle(
                (float)(point.X - tolerance), 
                (float)(point.Y - tolerance), 
                (float)(point.X + tolerance), 
                (float)(point.Y + tolerance), 
                0, 
                0);
        }

        /// <summary>
        /// Filters the given points against the stored form points with the same flat GetMissed
        /// comparison used by GetReferenceSurfacePoints.
        /// </summary>
        private IList<XYZ> RemoveFormPoints(IList<XYZ> allPoints, Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
        {
            var formPoints = GetFormPoints(toposolid, sketchCoordinationSystem);

            return _pointsComparer.GetMissed(formPoints, allPoints, isFLat: true, _shortCurveTolerance);
        }

        /// <summary>
        /// The user message is posted before any geometry is read. If Post reports failure, an
        /// empty list is returned and no points are collected.
        /// </summary>
        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
        {
            if (!(element is Toposolid toposolid))
                return new List<XYZ>();

            Initialise(element);

            var success = PostMessage();

            if (!success)
                return new List<XYZ>();

            var vertexPoints = GetPointsFromToposolid(toposolid);

            var sketchPoints = GetEdgeTessellationPoints(toposolid);

            var allPoints = vertexPoints.Concat(sketchPoints).ToList();

            return _rTreeXyzComparer.InitialiseAndDistinct(allPoints, _shortCurveTolerance);
        }

        private bool PostMessage()
        {
            var success = _toposolidNewPointsWillBeAddedMessage.Post();

            if (!success)
                return false;

            return true;
        }

        /// <summary>
        /// Must run before any helper that reads _doc or _shortCurveTolerance.
        /// </summary>
        private void Initialise(Element element)
        {
            _doc = element.Document;
            _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
        }

        /// <summary>
        /// Stored points are kept in the toposolid's local system and mapped back to model
        /// coordinates with TransformFromSystem. A null system yields an empty list.
        /// </summary>
        private IList<XYZ> GetExternalRefSurfPoints(Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
        {
            if (sketchCoordinationSystem == null)
                return new List<XYZ>();

            var localPoints = _externalPointsStorage.GetLocalPoints(toposolid);

            return localPoints.Select(sketchCoordinationSystem.TransformFromSystem).ToList();
        }

        private IList<XYZ> GetFormPoints(Toposolid toposolid, SketchCoordinationSystem sketchCoordinationSystem)
        {
            if (sketchCoordinationSystem == null)
                return new List<XYZ>();

            var formPoints = _externalPointsStorage.GetLocalFormPoints(toposolid);

            return formPoints.Select(sketchCoordinationSystem.TransformFromSystem).ToList();
        }

        private IList<XYZ> GetPointsFromToposolid(Toposolid toposolid)
        {
            var vertexPoints = GetVertexPoints(toposolid);

            return vertexPoints;
        }

        /// <summary>
        /// When the hull is empty, no boundary exists to test against, so all sketch points are
        /// returned.
        /// </summary>
        private IList<XYZ> GetOutsideSketchPoints(IList<XYZ> convexHullPoints, IList<XYZ> sketchPoints)
        {
            if (!convexHullPoints.Any())
                return sketchPoints;

            var curves = GetFlatBorders(convexHullPoints);

            var tree = _rectangleCreator.GetTree(curves, 5);

            // Only sketch points for which IsPointInsideBoundaries returns false against the hull
            // border tree are kept.
            var points = sketchPoints.Where(x => IsFlatPointsInside(x, tree) == false).ToList();

            return points;
        }

        /// <summary>
        /// The point is flattened because the hull border lines lie at elevation 0.
        /// </summary>
        private bool IsFlatPointsInside(XYZ point, RTree.RTree<Curve> tree)
        {
            var xyz = point.SetElevation(0);

            return xyz.IsPointInsideBoundaries(tree);
        }

        /// <summary>
        /// Flattening happens before deduplication, so hull points sharing XY within tolerance
        /// collapse into one. This keeps consecutive points far enough apart for Line.CreateBound.
        /// </summary>
        private IList<Curve> GetFlatBorders(IList<XYZ> convexHullPoints)
        {
            var flatPoints = convexHullPoints.Select(x => x.SetElevation(0)).ToList();

            var distinct = _rTreeXyzComparer.InitialiseAndDistinct(flatPoints, _shortCurveTolerance);

            var count = 0;

            var curves = new List<Curve>();

            while (count < distinct.Count)
            {
                var index2 = count == distinct.Count - 1 ? 0 : count + 1;

                var line = Line.CreateBound(distinct[count], distinct[index2]);

                curves.
                    Add(line);

                count++;
            }

            return curves;
        }

        /// <summary>
        /// Adjacent border edges share end points, so the final distinct pass removes those
        /// repeated tessellation points.
        /// </summary>
        private IList<XYZ> GetEdgeTessellationPoints(Toposolid toposolid)
        {
            var edges = _borderEdgeAnalyser.GetEdges(toposolid);
            var curves = edges.Select(s => s.AsCurve());
            var points = curves.SelectMany(GetPointsFromCurve).ToList();
            return _rTreeXyzComparer.InitialiseAndDistinct(points, tolerance: _shortCurveTolerance).ToList();
        }

        /// <summary>
        /// Lines get their own sampling; every other curve type uses Revit's Tessellate.
        /// </summary>
        private IList<XYZ> GetPointsFromCurve(Curve curve)
        {
            var line = curve as Line;

            if (line != null)
                return TessellateLine(line);

            return curve.Tessellate();
        }

        private IList<XYZ> TessellateLine(Line line)
        {
            // Lines shorter than ten tolerances fall back to Tessellate. This avoids evaluating
            // parameters past the line's end.
            if (line.Length < _shortCurveTolerance * 10)
            {
                return line.Tessellate();
            }

            // Evaluates the line at raw parameters 1 through 10 times the tolerance, then appends
            // the end point. With tolerance 0.01 and length 5, that gives ten closely spaced
            // samples plus the far end.
            var pnts =
                Enumerable.Range(1, 10)
                    .Select(s => line.Evaluate(s * _shortCurveTolerance, true))
                    .ToList();

            pnts.Add(line.GetEndPoint(1));

            return pnts;
        }

        /// <summary>
        /// Gets vertices from a Toposolid object.
        /// </summary>
        /// <param name="toposolid">A Toposolid object whose points will be returned.</param>
        /// <returns>List of points from Toposolid vertices.</returns>
        private IList<XYZ> GetVertexPoints(Toposolid toposolid)
        {
            // As in GetCurrentElemPoints, the editor is enabled if needed. This version
            // regenerates the cached _doc, so Initialise must have run first.
            using var slabEditor = toposolid.GetSlabShapeEditor();

            if (!slabEditor.IsEnabled)
            {
                slabEditor.Enable();
                _doc.Regenerate();
            }

            return slabEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        }
    }
}
