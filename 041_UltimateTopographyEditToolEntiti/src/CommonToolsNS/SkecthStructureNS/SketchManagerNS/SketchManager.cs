/*
 * Wraps the boundary sketch of a toposolid or floor and edits it through the toposolid sketch
 * manager, using Revit geometry. Init must run first: it stores the document, the short-curve
 * tolerance, a direct-shape creator and the sketch, which most later calls read. Queries collect
 * the sketch's curve elements, build loops from them with the loops collector, and move points
 * onto the sketch plane's height before measuring distances. Edits either compare a desired set of
 * curves with the existing elements and pass ids to delete and curves to add to the toposolid
 * sketch manager, or draw small circles around points to remove them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS
{
    /// <summary>
    /// Holds per-element state that is only set by Init; a later Init call replaces that state.
    /// </summary>
    internal class SketchManager : ISketchManager
    {
        private readonly ISketchLoopsCollector _sketchLoopsCollector;
        /// <summary>
        /// Not readonly because Init(Floor) swaps it for an instance resolved from the container.
        /// </summary>
        private IToposolidSketchManager _toposolidSketchManager;
        private readonly IToposolidBoundariesExtender _toposolidBoundariesExtender;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ICurvesComparer _curvesComparer;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly IRectangleCreator _rectangleCreator;
        private Sketch _sketch;
        private Document _doc;
        /// <summary>
        /// Taken from the application in InitElem; used as the distance within which a point counts
        /// as lying on a sketch curve or vertex.
        /// </summary>
        private double _shortCurveTolerance;
        private IDirectShapeCreator _directShapeCreator;
        private const double CircleRadius = 0.0026246719160104987;

        public SketchManager(
            ISketchLoopsCollector sketchLoopsCollector,
            IToposolidSketchManager toposolidSketchManager,
            IToposolidBoundariesExtender toposolidBoundariesExtender,
            ITopoManager topoManager,
            ITopoPointsCollector topoPointsCollector,
            ICurvesComparer curvesComparer, 
            IRTreeXYZComparer rTreeXyzComparer)
        {
            _sketchLoopsCollector = sketchLoopsCollector;
            _toposolidSketchManager = toposolidSketchManager;
            _toposolidBoundariesExtender = toposolidBoundariesExtender;
            // Hands the extender a reference back to this manager, so the extender is wired before
            // any call to ExtendSketch.
            _toposolidBoundariesExtender.SetSketchManager(this);
            _topoManager = topoManager;
            _topoPointsCollector = topoPointsCollector;
            _curvesComparer = curvesComparer;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public void Init(Toposolid toposolid)
        {
            // A null element returns early and leaves any state from an earlier Init in place.
            if (toposolid == null)
            {
                return;
            }
            InitElem(toposolid);
            var id = toposolid.SketchId;
            _sketch = toposolid.Document.GetElement(id) as Sketch;
            // The toposolid sketch manager is initialised with the same toposolid, so both
            // managers work on the same sketch.
            _toposolidSketchManager.Init(toposolid);
        }

        public void Init(Floor ceilingAndFloor)
        {
            if (ceilingAndFloor == null)
            {
                return;
            }
            InitElem(ceilingAndFloor);

            var id = ceilingAndFloor.SketchId;
            _sketch = ceilingAndFloor.Document.GetElement(id) as Sketch;
            // Floors use a manager resolved from the container in place of the injected one.
            _toposolidSketchManager = IoCContainer.ResolveMain<IToposolidSketchManager>();
        }

        private void InitElem(Element element)
        {
            _doc = element.Document;
            _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
            // A direct-shape creator is resolved and bound to the element's document on each Init.
            _directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            _directShapeCreator.Init(_doc);
        }

        private double CalculateElevation()
        {
            // The height is the Z of the sketch plane's origin, read again on each call, so every
            // point or curve moved to sketch level lands at that height. Example: origin (5, 2,
            // 12.5) gives 12.5.
            var xyz = _sketch.SketchPlane.GetPlane().Origin;

            return xyz.Z;
        }

        /// <summary>
        /// Keeps X and Y and replaces Z with the sketch height, the same as SetSketchElevation.
        /// </summary>
        public XYZ ElevatePointToSketchLevel(XYZ point)
        {
            var elevation = CalculateElevation();

            return new XYZ(point.X, point.Y, elevation);
        }

        public SketchLoop GetLoop()
        {
            var curveElements = CollectAllCurveElements(_sketch);

            // Only the first loop the collector returns is used; the result is null if it returns
            // none.
            return CollectSketchLoops(curveElements).FirstOrDefault();
        }

        private IList<SketchCurve> CollectAllCurveElements(Sketch sketch)
        {
            // Elements of the sketch that are not curve elements are dropped before each remaining
            // one is wrapped in a SketchCurve.
            return sketch
                .GetAllElements()
                .Select(_doc.GetElement) // C# magic
                .Where(x => x is CurveElement)
                .Cast<CurveElement>()
                .Select(s => new SketchCurve(s))
                .ToList();
        }

        private IList<SketchLoop> CollectSketchLoops(IList<SketchCurve> sketchCurves)
        {
            return _sketchLoopsCollector.Collect(_doc, sketchCurves);
        }

        public void SubstituteSketch(SketchLoop newLoop)
        {
            var loopToSubstitute = GetLoop().SketchCurves;

            var newSketchCurves = newLoop.SketchCurves.ToList();

            // Curves in the new loop that carry no CurveElement are new geometry to add.
            var sketchCurvesToAdd = GetSketchCurvesToAdd(newSketchCurves);

            // Existing curves whose element id does not appear among the new loop's ids are
            // deleted. Example: old ids 1, 2, 3 and a new loop with ids 2, 3 plus one unsaved
            // curve give delete 1 and add the unsaved curve.
            var sketchCurvesToDelete = GetSketchCurvesToDelete(loopToSubstitute, newSketchCurves);

            _toposolidSketchManager.ModifySketch(sketchCurvesToDelete, sketchCurvesToAdd);
        }

        public void SubstituteSketch(CurveLoop curveLoop)
        {
            var curveElementsFromSketch = CollectAllCurveElements(_sketch).Select(s => s.CurveElement).ToList();

            var curves = curveLoop.ToList();

            // The incoming curves are shifted to sketch height before comparing, so they are
            // compared at the same height as the sketch elements.
            var elevation = GetSketchElevation();

            var curvesWithElevation = SetElevationToCurves(curves, elevation);

            var (idsToDelete, newSketchCurves) = _curvesComparer.Compare(curveElementsFromSketch, curvesWithElevation);

            _toposolidSketchManager.ModifySketch(idsToDelete, newSketchCurves);
        }

        public void DeleteInnerPoints(IList<XYZ> xyzes)
        {
            // An empty list returns at once without calling the comparer.
            if (!xyzes.Any())
            {
                return;
            }

            var pointsToDelete = new List<XYZ>(xyzes);

            // Each pass takes the points the comparer yields from the pending list, deletes them
            // at sketch height and removes them from the pending list; the loop repeats while any
            // points are left.
            do
            {
                var innerSketchPoints = _rTreeXyzComparer.InitialiseAndDistinct(pointsToDelete, exactComparing: true);

                var pointsWithElevation = SetElevationToPoints(innerSketchPoints);

                DeleteInnerPointsAction(pointsWithElevation);

                pointsToDelete = pointsToDelete.Except(innerSketchPoints).ToList();
            } while (pointsToDelete.Any());
        }

        public SketchLoop DeleteBorderPoints(IList<XYZ> points)
        {
            var loop = GetLoop();

            // The loop is first split at the topo's corner and edge points, so those become
            // vertices of the loop.
            var borderPoints = GetCornerOrEdgePointsWithSketchElevation();

            loop.Split(borderPoints);

            foreach (var point in points)
            {
                var sketchPoint = SetSketchElevation(point);

                loop.Split(sketchPoint);

                // After splitting at the point, the loop is tessellated to its vertex list and the
                // vertex within the short-curve tolerance of the point is looked up; points not on
                // the border are skipped.
                var curves = loop.TessellateCurves(TessellationMode.SketchCurve);

                var borderPoint = curves.FirstOrDefault(x => x.DistanceTo(sketchPoint) < _shortCurveTolerance);

                if (borderPoint == null)
                {
                    continue;
                }

                // get curves between nearest to border points
                var i = curves.IndexOf(borderPoint);
                // Neighbour indices wrap around: with 5 vertices, i = 0 gives i1 = 4 and i2 = 1,
                // and i = 4 gives i2 = 0.
                var i2 = i == curves.Count - 1 ? 0 : i + 1;
                var i1 = i == 0 ? curves.Count - 1 : i - 1;

                // split loop by new points
                var endPoint1 = curves[i1];
                var endPoint2 = curves[i2];

                loop.Split(endPoint1, endPoint2);

                // The curves between the two neighbours are taken; the closing segment runs from
                // the end of the last one to the start of the first.
                var deleteCurves = loop.TakeCurvesBetween(endPoint1, endPoint2).Item2;

                var curveEndPoint1 = deleteCurves.Last().Curve.GetEndPoint(1);
                var curveEndPoint2 = deleteCurves.First().Curve.GetEndPoint(0);

                // If those ends coincide within tolerance no closing line can be built, and the
                // whole method returns null, dropping the loop built for earlier points.
                if (curveEndPoint1.DistanceTo(curveEndPoint2) < _shortCurveTolerance)
                {
                    return null;
                }

                var line = Line.CreateBound(curveEndPoint1, curveEndPoint2);
                var interPoints = GetInterPoints(line, deleteCurves);

                // With no crossing, the taken curves plus the closing line form the new loop.
                if (interPoints == null)
                {
                    var outsideCurves = deleteCurves.Append(new SketchCurve(line)).ToList();
                    loop = new SketchLoop(_doc, outsideCurves);
                }
                else
                {
                    // Otherwise the loop is split at the nearest crossing and the curves between
                    // it and curveEndPoint1 are taken instead, closed by a line from the last end
                    // to the first start.
                    loop.Split(interPoints);
                    var curvesToDelete = loop.TakeCurvesBetween(interPoints, curveEndPoint1).Item1;

                    var endPoint1Curve = curvesToDelete.Last().Curve.GetEndPoint(1);
                    var endPoint2Curve = curvesToDelete.First().Curve.GetEndPoint(0);

                    var line2 = Line.CreateBound(endPoint1Curve, endPoint2Curve);
                    var outsideCurves = curvesToDelete.Append(new SketchCurve(line2)).ToList();

                    loop = new SketchLoop(_doc, outsideCurves);
                }
            }

            // Each iteration may replace loop, so later points are split against the loop left by
            // earlier ones.
            return loop;
        }

        private IList<XYZ> GetCornerOrEdgePointsWithSketchElevation()
        {
            return _topoManager.GetTopoElement()
                .GetCornerOrEdgePoints(_topoPointsCollector.GetAllPoints())
                .Select(s => SetSketchElevation(s.XYZPoint))
                .ToList();
        }

        private XYZ GetInterPoints(Line line, IList<SketchCurve> outsideCurves)
        {
            // Crossings of the closing line with each taken curve are gathered.
            var intersectPoints = outsideCurves.SelectMany(s => s.Intersect(line)).ToList();

            if (!intersectPoints.Any())
            {
                return null;
            }

            // Crossings within 1e-6 of either end of the line are dropped, since the line meets
            // the taken curves there by construction; of the rest, the one nearest the line's
            // start is returned, or null if none remain.
            var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();

            return intersectPoints
                .Where(x => endPoints.Any(y => y.DistanceTo(x) < 1e-6) == false)
                .OrderBy(x => x.DistanceTo(line.GetEndPoint(0)))
                .FirstOrDefault();
        }

        public double GetSketchElevation()
        {
            return CalculateElevation();
        }

        public IList<XYZ> GetBorderPoints(IList<XYZ> points)
        {
            var curveElements = CollectAllCurveElements(_sketch);

            // Points are tested at sketch height but returned unchanged, with their own Z.
            return points
                .Where(x => curveElements
                    .Any(y => y.DistanceTo(SetSketchElevation(x)) < _shortCurveTolerance))
                .ToList();
        }

        public IList<(XYZ, SketchCurve)> GetBorderPointsWithBorder(IList<XYZ> points)
        {
            var curveElements = CollectAllCurveElements(_sketch);

            return points
                .Select(x => (x, GetClosestSketchCurve(SetSketchElevation(x), curveElements)))
                .Where(x => x.Item2 != null)
                .ToList();
        }

        private SketchCurve GetClosestSketchCurve(XYZ point, IList<SketchCurve> curveElements)
        {
            // Only curves within 1e-4 count; when none do, FirstOrDefault gives a default tuple
            // whose Item1 is null, which GetBorderPointsWithBorder filters out.
            return curveElements
                .Select(s => (s, s.DistanceTo(point)))
                .Where(x => x.Item2 < 1e-4)
                .OrderBy(x => x.Item2)
                .FirstOrDefault()
                .Item1;
        }

        public void DeletePointsWithoutSketchModifying(IList<XYZ> points)
        {
            var borderPointsWithBorder = GetBorderPointsWithBorder(points);

            // Points not matched to a curve are handled as inner points.
            var pointsToDelete = points.Except(borderPointsWithBorder.Select(s => s.Item1)).ToList();

            DeleteInnerPoints(pointsToDelete);

            DeleteBorderPointsWithoutSketchModyfing(borderPointsWithBorder);
        }

        private void DeleteBorderPointsWithoutSketchModyfing(IList<(XYZ, SketchCurve)> borderPointsWithBorder)
        {
            if (!borderPointsWithBorder.Any())
            {
                return;
            }

            // The hash set collapses repeats when several points match the same curve instance, so
            // each curve is redrawn once.
            var closeToBorderPoints = borderPointsWithBorder.Select(s => s.Item2).ToHashSet();

            var id = closeToBorderPoints.Select(s => s.Id).ToList();

            _toposolidSketchManager.RedrawCurves(id);
        }

        public SketchLoop ExtendSketch(IList<XYZ> pointsToExtend, double maxDistance)
        {
            return _toposolidBoundariesExtender.Extend(_doc, pointsToExtend, maxDistance);
        }

        public IList<CurveLoop> GetSketchCurveLoops()
        {
            // Before Init there is no sketch, and an empty list is returned.
            if (_sketch == null)
            {
                return new List<CurveLoop>();
            }

            var elevation = CalculateElevation();

            var sketchCurves = _sketch
                .Profile.Cast<CurveArray>()
                .Select(s => s.Cast<Curve>().ToList())
                .ToList();

            // The Z of the first curve's start stands for the whole profile, and the same offset
            // is applied to every loop. Example: sketch height 10 and start Z 4 give a translation
            // of +6.
            var curveArrayZ = sketchCurves.FirstOrDefault().FirstOrDefault().GetEndPoint(0).Z;

            var transform = Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.BasisZ * (elevation - curveArrayZ));
            // TryToCreateCurveLoop returns null when the curves do not form a valid loop. Such a
            // null is dropped before the Transform loop below.
            var profiles = sketchCurves
                .SelectMany(GeomUtils.OrderCurves2)
                .Select(TryToCreateCurveLoop)
                .Where(x => x != null)
                .ToList();

            // Transform changes each CurveLoop in place, so the returned list already holds the
            // moved loops.
            foreach (var profile in profiles)
            {
                profile.Transform(transform);
            }

            return profiles;
        }

        public double GetMinDistance(IList<XYZ> points)
        {
            var loop = GetLoop();
            var preliminaryPoints = loop.GetPreliminaryPoints();

            // The result is the smallest distance from any point, at sketch height, to any of the
            // loop's preliminary points; an empty points list makes Min throw.
            return points
                .Select(SetSketchElevation)
                .Min(checkPoint => preliminaryPoints.Min(premPoint => premPoint.Point.DistanceTo(checkPoint)));
        }

        public IList<XYZ> OrderByMinDistance(IList<XYZ> points)
        {
            var loop = GetLoop();
            var preliminaryPoints = loop.GetPreliminaryPoints();

            // Points are sorted by their distance to the nearest preliminary point, nearest first.
            return points.OrderBy(checkPoint => preliminaryPoints.Min(premPoint => premPoint.Point.DistanceTo(SetSketchElevation(checkPoint)))).ToList();
        }

        public bool IsPointInsideOrOnBorder(XYZ point)
        {
            var elevatedPoint = SetSketchElevation(point);
            var loop = GetLoop();

            return loop.IsPointInsideOrOnBorder(elevatedPoint);
        }

        public IList<CurveElement> GetSketchCurveElements()
        {
            // Same query as CollectAllCurveElements, but returns the elements without SketchCurve
            // wrappers.
            return _sketch
                .GetAllElements()
                .Select(_doc.GetElement) // C# magic
                .Where(x => x is CurveElement)
                .Cast<CurveElement>()
                .ToList();
        }

        public void ModifySketch(IList<Curve> newSketchCurves)
        {
            var curveElementsFromSketch = GetSketchCurveElements();

            var elevation = GetSketchElevation();

            newSketchCurves = SetElevationToCurves(newSketchCurves, elevation);

            var (idsToDelete, sketchCurvesToAdd) = _curvesComparer.Compare(curveElementsFromSketch, newSketchCurves);

            _toposolidSketchManager.ModifySketch(idsToDelete, sketchCurvesToAdd);
        }

        private IList<Curve> SetElevationToCurves(IList<Curve> curves, double elevation)
        {
            // An empty list is returned as is, so no first curve is needed.
            if (!curves.Any())
            {
                return curves;
            }

            // The offset comes from the first tessellated point of the first curve and every curve
            // gets the same shift, so curves keep their relative heights. Example: sketch height
            // 3.5 and first point Z 1.5 shift all curves up by 2.
            var curveArrayZ = curves.FirstOrDefault().Tessellate().FirstOrDefault().Z;

            var transform = Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.BasisZ * (elevation - curveArrayZ));

            return curves.Select(s => s.CreateTransformed(transform)).ToList();
        }

        private Autodesk.Revit.DB.CurveLoop TryToCreateCurveLoop(IList<Autodesk.Revit.DB.Curve> curves)
        {
            // CurveLoop.Create throws on curves that do not join into a loop; any exception
            // becomes null.
            try
            {
                return Autodesk.Revit.DB.CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }

        private void DeleteInnerPointsAction(IList<XYZ> xyzes)
        {
            // Circles the toposolid sketch manager reports as inside the sketch go through
            // AddAndRemove; the remaining ones go through the call with sketch extension.
            var circles = CreateCircles(xyzes);
            var insideCircles = GetInsideCircles(circles);
            _toposolidSketchManager.AddAndRemove(insideCircles);
            var closeToBorderCircles = circles.Except(insideCircles).ToList();

            RemoveCloseToBorderCircles(closeToBorderCircles);
        }

        private void RemoveCloseToBorderCircles(List<Curve> closeToBorderCircles)
        {
            // Returning early means the extension call is made only when at least one circle is
            // left.
            if (!closeToBorderCircles.Any())
            {
                return;
            }

            _toposolidSketchManager.AddAndRemoveCirclesWithSkecthExtension(10, closeToBorderCircles);
        }

        private IList<Curve> GetInsideCircles(IList<Curve> circles)
        {
            return _toposolidSketchManager.GetInsideCurves(circles);
        }

        private IList<Curve> CreateCircles(IList<XYZ> xyzes)
        {
            return xyzes
                .Select(CreateCircle)
                .ToList();
        }

        private Curve CreateCircle(XYZ center)
        {
            // A full circle with radius 1e-2 feet, drawn as an arc from 0 to 2 * PI radians, is
            // placed at sketch height around each point. The CircleRadius constant is not used
            // here.
            return Arc.Create(SetSketchElevation(center), 1e-2, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
        }

        private IList<XYZ> SetElevationToPoints(IList<XYZ> xyzes)
        {
            return xyzes
                .Select(SetSketchElevation)
                .ToList();
        }

        private XYZ SetSketchElevation(XYZ xyz)
        {
            // Only Z is replaced. Example: (1, 2, 0) with sketch height 12.5 becomes (1, 2, 12.5).
            var elevation = CalculateElevation();

            return new XYZ(xyz.X, xyz.Y, elevation);
        }

        private IList<Curve> GetSketchCurvesToAdd(List<SketchCurve> newSketchCurves)
        {
            return newSketchCurves.Where(x => x.CurveElement == null).Select(s => s.Curve).ToList();
        }

        private IList<ElementId> GetSketchCurvesToDelete(IList<SketchCurve> sketchCurves, IList<SketchCurve> newSketchCurves)
        {
            // Unsaved new curves map to InvalidElementId, so they never match an existing
            // element's id.
            var newIds = newSketchCurves.Select(s => s.CurveElement?.Id ?? ElementId.InvalidElementId).ToList();

            // Existing curves without an element are skipped, and the ids of the wrapping
            // SketchCurves are returned.
            return sketchCurves
                .Where(x => x.CurveElement != null)
                .Where(x => newIds.Contains(x.CurveElement.Id) == false)
                .Select(s => s.Id)
                .ToList();
        }
    }
}
