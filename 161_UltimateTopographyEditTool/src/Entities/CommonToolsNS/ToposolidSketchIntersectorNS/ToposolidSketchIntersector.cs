/*
 * Finds where the outlines of a sketch cut curves in plan. Both intersection paths tessellate the
 * curves to get their Z range and move the sketch loops down to the lowest Z. They then extrude
 * the loops upward across that range, keep the solid's non-horizontal faces and intersect those
 * faces with the curves. R-trees of bounding rectangles skip face and curve pairs that cannot
 * touch. SplitLinesAndGetPartsInsideCurves cuts each crease at its hits and keeps the pieces whose
 * midpoints lie inside the sketch. Only the ReferenceGeometry overload sets the edge-condition and
 * top-face fields that the arc-midpoint steps later read.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;
using Autodesk.Revit.DB;
using RTree;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS
{
    internal partial class ToposolidSketchIntersector : IToposolidSketchIntersector
    {
        private readonly IRectangleCreator _rectangleCreator;
        private readonly IPropertiesManager _propertiesManager;
        private readonly IPointsAligner _pointsAligner;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        /// <summary>
        /// Set at the start of each GetIntersectionPoints(ReferenceGeometry) call; a value of 1
        /// turns off the extra arc midpoints in AreAdditionalPointsNeeded.
        /// </summary>
        private int _curveEdgeConditions;
        /// <summary>
        /// Top faces of the current reference geometry, which ElevateMidPoints uses to give arc
        /// midpoints their elevation.
        /// </summary>
        private IList<Face> _topFaces;

        public ToposolidSketchIntersector(
            IRectangleCreator rectangleCreator,
            IPropertiesManager propertiesManager,
            IPointsAligner pointsAligner,
            IRTreeXYZComparer rTreeXyzComparer)
        {
            _rectangleCreator = rectangleCreator;
            _propertiesManager = propertiesManager;
            _pointsAligner = pointsAligner;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        /// <summary>
        /// Returns the hits of the reference curve edges on the side faces of the extruded sketch.
        /// For faces bounded by an arc, it also returns midpoints between consecutive hits, raised
        /// onto the top faces.
        /// </summary>
        public IList<XYZ> GetIntersectionPoints(ReferenceGeometry referenceGeometry)
        {
            var curveEdges = referenceGeometry.CurveEdges;
            var sketchLoops = referenceGeometry.SketchLoops;

            // Returning early also keeps Min and Max in GetMinMaxElevationFromCurves from running
            // on an empty sequence, which would throw.
            if (!curveEdges.Any() || !sketchLoops.Any())
            {
                return new List<XYZ>();
            }

            // Both fields must be set before the faces are processed, because
            // AreAdditionalPointsNeeded and ElevateMidPoints read them during the SelectMany
            // below.
            _curveEdgeConditions = _propertiesManager.GetCurrentProperties().CurveEdgeCondition;
            var (minElevation, maxElevation) = GetMinMaxElevationFromCurves(curveEdges);
            var curveLoops = MoveToMinElevation(sketchLoops, minElevation);
            _topFaces = referenceGeometry.TopFaces;
            var solid = CreateSolid(curveLoops, maxElevation - minElevation);
            var verticalFaces = GetVerticalFaces(solid);
            // Here the tree indexes the curve edges and each face is queried against it.
            var tree = _rectangleCreator.GetTree(curveEdges, ComparisonTolerance);

            return verticalFaces
                .SelectMany(s => IntersectFaceWithCurves(s, tree))
                .ToList();
        }

        /// <summary>
        /// Pads the tessellated Z range by Tolerance on both sides. For example, points from Z 10
        /// to 15 give an extrusion from 10 minus Tolerance, with a height of 5 plus twice
        /// Tolerance.
        /// </summary>
        private (double, double) GetMinMaxElevationFromCurves(IList<Curve> edgeCurves)
        {
            var tessellatedCurveEdges = edgeCurves.SelectMany(s => s.Tessellate()).ToList();
            var minElevation = tessellatedCurveEdges.Min(s => s.Z) - Tolerance;
            var maxElevation = tessellatedCurveEdges.Max(s => s.Z) + Tolerance;
            return (minElevation, maxElevation);
        }

        /// <summary>
        /// Implementation of <see cref="IToposolidSketchIntersector.GetIntersectionPoints(IList{CurveLoop}, IList{Curve})"/>
        /// </summary>
        public IList<IList<XYZ>> GetIntersectionPoints(IList<CurveLoop> sketchCurveLoops, IList<Curve> curves)
        {
            // The result holds one list per curve, in input order, which SplitCreasesByInterPoints
            // relies on when it indexes by crease position.
            if (!curves.Any())
            {
                return new List<IList<XYZ>>();
            }

            var (minElevation, maxElevation) = GetMinMaxElevationFromCurves(curves);
            var curveLoops = MoveToMinElevation(sketchCurveLoops, minElevation);
            var solid = CreateSolid(curveLoops, maxElevation - minElevation);
            var faces = GetVerticalFaces(solid);
            // Unlike the other overload, this tree indexes the faces and each curve is queried
            // against it.
            var tree = _rectangleCreator.GetTree(faces);

            return curves.Select(x => IntersectCurveWithFaces(x, tree)).ToList();
        }

        /// <summary>
        /// Implemetation of <see cref="IToposolidSketchIntersector.SplitLinesAndGetPartsInsideCurves"/>
        /// </summary>
        public IList<Line> SplitLinesAndGetPartsInsideCurves(IList<Line> creases, IList<Curve> sketchCurves)
        {
            // Chains the sketch curves into groups. Groups that CurveLoop.Create rejects, or that
            // stay open, are dropped.
            var curveLoops = sketchCurves.OrderCurves2().Select(CreateCurveLoop)
                .Where(IsValidCurveLoop)
                .ToList();

            // With no closed loop there is nothing to clip against, so the creases come back
            // unchanged.
            if (!curveLoops.Any())
            {
                return creases;
            }

            // The cast list keeps the crease order, so interPoints[i] belongs to creases[i].
            var interPoints = GetIntersectionPoints(curveLoops, creases.Cast<Curve>().ToList());
            var pairsOfPoints = SplitCreasesByInterPoints(creases, interPoints);
            var pairsOfPointsInsideSketch = GetCreasesInsideSketch(pairsOfPoints, sketchCurves);

            return CreateLinesFromPairsOfPoints(pairsOfPointsInsideSketch);
        }

        private IList<Line> CreateLinesFromPairsOfPoints(IList<(XYZ Point1, XYZ Point2)> pairs)
        {
            return pairs.Select(CreateLineFromPairOfPoints).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Pieces shorter than MinCreaseSplitStep give null, and CreateLinesFromPairsOfPoints
        /// filters them out.
        /// </summary>
        private Line CreateLineFromPairOfPoints((XYZ Point1, XYZ Point2) pair)
        {
            return pair.Point1.DistanceTo(pair.Point2) >= MinCreaseSplitStep
                ? Line.CreateBound(pair.Point1, pair.Point2)
                :
                null;
        }

        private IList<(XYZ, XYZ)> GetCreasesInsideSketch(
            IList<(XYZ, XYZ)> splitCreases,
            IList<Curve> sketchCurves)
        {
            var rTree = _rectangleCreator.GetTree(sketchCurves, ComparisonTolerance);
            // Takes the Z of the first tessellated point of the first sketch curve, or 0 if there
            // are no curves. Piece midpoints are moved to this Z so that they are tested in the
            // sketch's plane.
            double elevation = sketchCurves.FirstOrDefault()?.Tessellate().FirstOrDefault()?.Z ?? 0;
            return splitCreases.Where(x =>
                IsPairInsideSketch(x, rTree, elevation))
                .ToList();
        }

        private bool IsPairInsideSketch((XYZ, XYZ) pair, RTree<Curve> rTree, double elevation)
        {
            // Each piece runs between consecutive cut points, so its midpoint stands for the whole
            // piece in the inside test.
            var halfLineCenter = (pair.Item1 + pair.Item2) / 2;
            var centerWithElevation = GeomUtils.SetElevation(halfLineCenter, elevation);
            return GeomUtils.IsPointInsideBoundaries(centerWithElevation, rTree);
        }

        private IList<(XYZ, XYZ)> SplitCreasesByInterPoints(IList<Line> creases, IList<IList<XYZ>> interPoints) =>
            creases.SelectMany(
                (s, index) => SplitCreaseByInterPoints(s, interPoints[index]))
                .ToList();

        private IList<(XYZ, XYZ)> SplitCreaseByInterPoints(Line line, IList<XYZ> interPoints)
        {
            // Sorts the end points and the hits by their parameter along the line, merges points
            // within DistinctTolerance, then pairs neighbours. Example: a line from 0 to 10 with
            // hits at 3 and 7 gives the pieces (0,3), (3,7) and (7,10).
            var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
            var orderedPoints =
                endPoints.Concat(interPoints).OrderBy(x => line.Project(x).Parameter).ToList();
            var distincted = _rTreeXyzComparer.InitialiseAndDistinct(orderedPoints, DistinctTolerance, false);

            var list = new List<(XYZ, XYZ)>();
            for (var i = 0; i < distincted.Count - 1; i += 1)
            {
                list.Add((distincted[i], distincted[i + 1]));
            }

            return list;
        }

        private bool IsValidCurveLoop(CurveLoop curveLoop)
        {
            return curveLoop is not null && curveLoop.IsOpen() == false;
        }

        /// <summary>
        /// CurveLoop.Create throws when the curves do not form a valid loop. The null returned here
        /// is removed by IsValidCurveLoop.
        /// </summary>
        private CurveLoop CreateCurveLoop(IList<Curve> curves)
        {
            try
            {
                return CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }

        private IList<XYZ> IntersectCurveWithFaces(Curve curve, RTree<Face> tree)
        {
            var rectangle = _rectangleCreator.GetRectangle(curve);
            return tree.Intersects(rectangle).SelectMany(x => IntersectFaceWithCurve(x, curve)).ToList();
        }

        /// <summary>
        /// Non-planar faces, such as curved sides from arc edges, count as not horizontal and are
        /// kept. The flat top and bottom caps are dropped.
        /// </summary>
        private IList<Face> GetVerticalFaces(Solid solid)
        {
            return solid.Faces.Cast<Face>().Where(x => IsHorizontal(x) == false).ToList();
        }

        private bool IsHorizontal(Face face)
        {
            if (face is not PlanarFace { } planarFace)
            {
                return false;
            }

            return planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) ||
                   planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate());
        }

        private IEnumerable<XYZ> IntersectFaceWithCurves(Face face, RTree<Curve> curvesTree)
        {
            var rectangle = _rectangleCreator.GetRectangle(new List<Face> { face });

            var points = curvesTree.Intersects(rectangle).SelectMany(s => IntersectFaceWithCurve(face, s)).ToList();

            return AreAdditionalPointsNeeded(face) ? AddAdditionalMidPoints(face, points) : points;
        }

        /// <summary>
        /// Adds arc points halfway between hits. Example: hits at parameters 0.2 and 0.6 on an arc
        /// from 0 to 1 give the list 0, 0.2, 0.6, 1, and midpoints at 0.1, 0.4 and 0.8.
        /// </summary>
        private IEnumerable<XYZ> AddAdditionalMidPoints(Face face, List<XYZ> points)
        {
            var arc = GetArc(face);

            if (arc is null)
            {
                return points;
            }

            var parameters = points.Select(s =>
            {
                try
                {
                    // If projection throws, the point is counted at the start parameter, and the
                    // Distinct below merges it with the arc start.
                    return arc.Project(s).Parameter;
                }
                catch
                {
                    return arc.GetEndParameter(0);
                }
            }).OrderBy(x => x).ToList();

            // Adding both end parameters gives the first and last gaps a midpoint too.
            parameters.Add(arc.GetEndParameter(1));
            parameters.Insert(0, arc.GetEndParameter(0));

            var distinctedParameters = parameters.Distinct(new DoubleComparer(ComparisonTolerance)).ToList();
            var midParameters = new List<double>();
            for (var i = 0; i < distinctedParameters.Count - 1; i += 1)
            {
                midParameters.Add((distinctedParameters[i] + distinctedParameters[i + 1]) / 2);
            }

            // The arc is an edge of the extruded face, so these points lie at the extrusion's
            // elevations rather than on the terrain; ElevateMidPoints sets their heights.
            var midPoints = midParameters.Select(s => arc.Evaluate(s, false)).ToList();

            var elevatedMidPoints = ElevateMidPoints(midPoints);

            return points.Concat(elevatedMidPoints);
        }

        private IList<XYZ> ElevateMidPoints(List<XYZ> flatMidPoints)
        {
            var elevations = _pointsAligner.Align(flatMidPoints, _topFaces);
            // Midpoints that the aligner gives no elevation for are dropped; the rest keep their
            // order.
            var indexes = elevations.Select((s, index) => (s, index)).Where(x => x.s.HasValue).Select(s => s.index)
                .ToList();
            return flatMidPoints.Select((s, index) => (s, index)).Where(x => indexes.Contains(x.index))
                .Select(s => s.s.SetElevation(elevations[s.index].Value)).ToList();
        }

        /// <summary>
        /// Returns the first arc edge found on the face, or null if the face has none.
        /// </summary>
        private Curve GetArc(Face face)
        {
            var allCurves = face.GetEdgesAsCurveLoops().SelectMany(s => s.ToList());
            return allCurves.FirstOrDefault(x => x is Arc) as Arc;
        }

        /// <summary>
        /// A face gets extra points only when the edge condition is not 1 and at least one of its
        /// edges is an arc.
        /// </summary>
        private bool AreAdditionalPointsNeeded(Face face)
        {
            if (_curveEdgeConditions == 1)
            {
                return false;
            }

            var allCurves = face.GetEdgesAsCurveLoops().SelectMany(s => s.ToList());
            return allCurves.Any(x => x is Arc);
        }

        private IList<CurveLoop> MoveToMinElevation(IList<CurveLoop> curveLoops, double minElevation)
        {
            // The shift uses only the start Z of the first curve, so every loop moves by the same
            // amount. With no loops, the origin elevation counts as 0.
            var originElevation = curveLoops.FirstOrDefault()?.FirstOrDefault()?.GetEndPoint(0).Z;
            var transform = Transform.CreateTranslation((minElevation - originElevation.GetValueOrDefault()) *
                                                        XYZ.BasisZ);
            return curveLoops.Select(s => CurveLoop.CreateViaTransform(s, transform)).ToList();
        }

        private Solid CreateSolid(IList<CurveLoop> curveLoops, double height)
        {
            // Extrudes along +Z by the given height, so the solid spans from the minimum to the
            // maximum elevation.
            return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, XYZ.BasisZ, height);
        }

        private IList<XYZ> IntersectFaceWithCurve(Face face, Curve curve)
        {
            // Only an Overlap result yields points. Hits within MinCreaseSplitStep of either curve
            // end are discarded, so a curve that only touches a face at its end creates no split
            // point.
            var res = face.Intersect(curve, out var curveArray);
            if (!res.Equals(SetComparisonResult.Overlap))
            {
                return new List<XYZ>();
            }

            var endPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();

            return curveArray.Cast<IntersectionResult>().Select(s => s.XYZPoint)
                .Where(x => endPoints.All(y => y.DistanceTo(x) > MinCreaseSplitStep))
                .ToList();
        }
    }
}
