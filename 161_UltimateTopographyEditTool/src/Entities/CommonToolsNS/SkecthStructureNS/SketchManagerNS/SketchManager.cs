/*
 * Wraps the sketch that shapes a Revit Toposolid or Floor, and rewrites its boundary when
 * topography points are deleted or the outline is extended. One of the Init overloads must run
 * first. It stores the document, the short-curve tolerance and the Sketch, which the other members
 * read. Curve edits are worked out here by comparing the current sketch curve elements with new
 * curves lifted to the sketch plane's height, then handed to the toposolid sketch manager, which
 * writes them. Points are removed either by drawing small circles around them or by cutting the
 * boundary loop near them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;

/// <summary>
/// State set by Init is overwritten by each later Init call, so an instance works on one element at
/// a time.
/// </summary>
internal class SketchManager : ISketchManager
{
    private readonly ISketchLoopsCollector _sketchLoopsCollector;

    /// <summary>
    /// Not readonly because Init(Floor) replaces the injected instance.
    /// </summary>
    private IToposolidSketchManager _toposolidSketchManager;

    private readonly IToposolidBoundariesExtender _toposolidBoundariesExtender;

    private readonly ITopoManager _topoManager;
    private readonly ITopoPointsCollector _topoPointsCollector;

    private readonly ICurvesComparer _curvesComparer;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IRectangleCreator _rectangleCreator;

    /// <summary>
    /// Stays null until Init succeeds; GetSketchCurveLoops checks for that, while the other members
    /// read it directly.
    /// </summary>
    private Sketch _sketch;
    private Document _doc;

    /// <summary>
    /// Taken from the Revit application in InitElem; used as the distance below which a point
    /// counts as lying on a sketch curve or as coinciding with another point.
    /// </summary>
    private double _shortCurveTolerance;

    private IDirectShapeCreator _directShapeCreator;

    /// <summary>
    /// Radius, in Revit internal length units, of the circle drawn around each inner point being
    /// deleted.
    /// </summary>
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
        _topoManager = topoManager;
        _curvesComparer = curvesComparer;
        _rTreeXyzComparer = rTreeXyzComparer;
        _topoPointsCollector = topoPointsCollector;

        // Gives the extender a reference back to this manager; ExtendSketch depends on the
        // extender having it.
        _toposolidBoundariesExtender.SetSketchManager(this);
    }

    public void Init(Toposolid toposolid)
    {
        // A null element leaves any earlier document, sketch and tolerance in place.
        if (toposolid is null)
        {
            return;
        }

        InitElem(toposolid);

        var id = toposolid.SketchId;
        _sketch = toposolid.Document.GetElement(id) as Sketch;


        // On the toposolid path, the injected sketch manager is initialised with the same element.
        _toposolidSketchManager.Init(toposolid);
    }

    public void Init(Floor ceilingAndFloor)
    {
        if (ceilingAndFloor is null)
        {
            return;
        }

        InitElem(ceilingAndFloor);

        var id = ceilingAndFloor.SketchId;
        _sketch = ceilingAndFloor.Document.GetElement(id) as Sketch;
        // On the floor path, the injected sketch manager is replaced by one resolved from the
        // container, and Init is not called on it here.
        _toposolidSketchManager = IoCContainer.ResolveMain<IToposolidSketchManager>();
    }

    private void InitElem(Element element)
    {
        _doc = element.Document;

        _shortCurveTolerance = _doc.Application.ShortCurveTolerance;

        // A new creator is resolved on every Init so it is bound to the current document.
        _directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
        _directShapeCreator.Init(_doc);
    }

    /// <summary>
    /// Возвращает высоту эскиза
    /// </summary>
    private double CalculateElevation()
    {
        // Re-read from the sketch plane on every call; every point and curve projection in this
        // class uses this Z.
        return _sketch.SketchPlane.GetPlane().Origin.Z;
    }

    /// <summary>
    /// Возводит точку на высоту эскиза
    /// </summary>
    public XYZ ElevatePointToSketchLevel(XYZ point)
    {
        var elevation = CalculateElevation();

        return new XYZ(point.X, point.Y, elevation);
    }

    /// <summary>
    /// Возвращает контур эскиза
    /// </summary>
    public SketchLoop GetLoop()
    {
        var allCurves = CollectAllCurveElements(_sketch);

        var sktechLoops = CollectSketchLoops(allCurves);

        // The collector may return several loops; only the first is used, and the result is null
        // when there is none.
        var firstLoop = sktechLoops.FirstOrDefault();

        return firstLoop;
    }


    /// <summary>
    /// Собирает элементы кривые из эскиза
    /// </summary>
    private IList<SketchCurve> CollectAllCurveElements(Sketch sketch)
    {
        // Ids from the sketch are resolved in the stored document, and anything that is not a
        // CurveElement is dropped.
        var elements = sketch.GetAllElements().Select(_doc.GetElement);

        var curves = elements
            .Where(x => x is CurveElement)
            .Cast<CurveElement>()
            .Select(s => new SketchCurve(s))
            .ToList();

        return curves;
    }

    /// <summary>
    /// Формирует контуры из кривых-кусков
    /// </summary>
    private IList<SketchLoop> CollectSketchLoops(IList<SketchCurve> sketchCurves)
    {
        var loops = _sketchLoopsCollector.Collect(_doc, sketchCurves);
        return loops;
    }

    public void SubstituteSketch(SketchLoop newLoop)
    {
        // Curves in the new loop that still carry a CurveElement are kept. Old curves whose
        // element id is absent from the new loop are deleted. New curves with no element are
        // added. Example: old A, B, C and new A, D (no element) gives delete B, C and add D.
        var sketchCurvesToDel = GetLoop().SketchCurves;

        var sketchCurves = newLoop.SketchCurves.ToList();

        var sketchIdsToDelete = GetSketchCurvesToDelete(sketchCurvesToDel, sketchCurves);

        var curves = GetSketchCurvesToAdd(sketchCurves);

        _toposolidSketchManager.ModifySketch(sketchIdsToDelete, curves);
    }

    public void SubstituteSketch(CurveLoop curveLoop)
    {
        var sketchCurves = CollectAllCurveElements(_sketch);

        var curves = sketchCurves.Select(s => s.CurveElement).ToList();

        var sketchCurvesList = curveLoop.ToList();

        // The incoming loop is lifted to the sketch height before comparison, so matching against
        // existing curves happens on one level.
        var elevation = GetSketchElevation();

        var elevatedCurves = SetElevationToCurves(sketchCurvesList, elevation);

        var (newCurves, oldCurves) = _curvesComparer.Compare(curves, elevatedCurves);

        _toposolidSketchManager.ModifySketch(newCurves, oldCurves);
    }

    /// <summary>
    /// Удаляет точки со сдвигом эскиза на границе
    /// </summary>
    public void DeleteInnerPoints(IList<XYZ> xyzes)
    {
        // An empty input returns at once, without touching the sketch.
        if (!xyzes.Any())
        {
            return;
        }

        var originalPoints = new List<XYZ>(xyzes);

        while (originalPoints.Any())
        {
            // Each pass takes the subset the R-tree comparer returns for the remaining points,
            // circles those points, and removes them from the working list. Passes repeat until
            // the list is empty.
            var inCurrentLoopPoints = _rTreeXyzComparer
                .InitialiseAndDistinct(originalPoints, 0.1, true);

            var inCurrentLoopPointsWithZ = SetElevationToPoints(inCurrentLoopPoints);

            DeleteInnerPointsAction(inCurrentLoopPointsWithZ);

            originalPoints = originalPoints.Except(inCurrentLoopPoints)
                .ToList();
        }
    }

    public SketchLoop DeleteBorderPoints(IList<XYZ> points)
    {
        var sketchLoop = GetLoop();

        IList<XYZ> cornerPoints = GetCornerOrEdgePointsWithSketchElevation();

        // Splitting at corner and edge points turns them into curve ends.
        sketchLoop.Split(cornerPoints);

        foreach (var point in points)
        {
            // Re-tessellated for each point, because the loop may have been replaced by the
            // previous iteration.
            var pointTess = sketchLoop.TessellateCurves(TessellationMode.OnlyPoints);

            var pointTessWithElev = SetSketchElevation(point);

            var nearestPoint = pointTess.FirstOrDefault(x => x.DistanceTo(pointTessWithElev) < _shortCurveTolerance);

            // The loop is split at the projected point even when no tessellation point lies near
            // it.
            sketchLoop.Split(pointTessWithElev);

            if (nearestPoint == null)
            {
                continue;
            }

            var index = pointTess.IndexOf(nearestPoint);

            // Neighbours wrap around the closed loop. With 5 points, index 0 gives prev 4 and next
            // 1, and index 4 gives prev 3 and next 0.
            var nextIndex = index == pointTess.Count - 1
                ? 0
                : index + 1;

            var prevIndex = index == 0
                ? pointTess.Count - 1
                : index - 1;

            var startPoint = pointTess[prevIndex];
            var endPoint = pointTess[nextIndex];
            sketchLoop.Split(startPoint, endPoint);

            // Item2 of the pair is kept as the boundary that remains once the curves around the
            // point are cut out.
            var outsideCurves = sketchLoop
                .TakeCurvesBetween(startPoint, endPoint).Item2;

            // The gap to close runs from the end of the last kept curve (p1) back to the start of
            // the first (p2).
            var p1 = outsideCurves.Last().Curve.GetEndPoint(1);
            var p2 = outsideCurves.First().Curve.GetEndPoint(0);

            // If the gap is shorter than the tolerance, the method returns null for the whole
            // call, and points not yet processed are left untouched.
            if (p1.DistanceTo(p2) >= _shortCurveTolerance)
            {
                //добавить отрезок от p1 к p2
                var newLine = Line.CreateBound(p1, p2);

                var interPoints = GetInterPoints(newLine, outsideCurves);

                //если интерпоинтов нет, то просто добавить линию
                if (interPoints is null)
                {
                    // When the closing line crosses no kept curve, it is simply appended and the
                    // loop is rebuilt from the result.
                    var newOutsideCurves = outsideCurves.Append(new SketchCurve(newLine))
                        .ToList();

                    sketchLoop = new SketchLoop(_doc, newOutsideCurves);
                    continue;
                }

                //если интерпоинты есть, то разделить линии, взять кривые с p1 до interpoint, добавить newLine,
                //создать новый контур
                sketchLoop.Split(interPoints);

                var takenCurves = sketchLoop.TakeCurvesBetween(interPoints, p1).Item1;

                var interP1 = takenCurves.Last().Curve.GetEndPoint(1);
                var interP2 = takenCurves.First().Curve.GetEndPoint(0);

                var interLine = Line.CreateBound(interP1, interP2);

                var resCurves = takenCurves.Append(new SketchCurve(interLine))
                    .ToList();

                sketchLoop = new SketchLoop(_doc, resCurves);
            }
            else
            {
                return null;
            }
        }

        return sketchLoop;
    }

    private IList<XYZ> GetCornerOrEdgePointsWithSketchElevation()
    {
        // Corner or edge points are chosen from all topography points and projected to the sketch
        // height, so the later Split calls match sketch geometry.
        var points = _topoManager.GetTopoElement()
            .GetCornerOrEdgePoints(_topoPointsCollector.GetAllPoints())
            .Select(s => SetSketchElevation(s.XYZPoint))
            .ToList();

        return points;
    }

    private XYZ GetInterPoints(Line line, IList<SketchCurve> outsideCurves)
    {
        // Intersections of the line with every kept curve. Returns null when there are none.
        var interPoints = outsideCurves
            .SelectMany(s => s.Intersect(line))
            .ToList();

        if (!interPoints.Any())
        {
            return null;
        }

        var endPoints = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();

        // Hits closer than 0.05 to either end of the line are discarded, since the line starts and
        // ends on the curves it joins. The hit nearest the line's start wins, and the result is
        // null if every hit is discarded.
        var closestInterPoint = interPoints
            .Where(x => !endPoints
                .Any(y => y.DistanceTo(x) < 0.05))
            .OrderBy(x => x.DistanceTo(line.GetEndPoint(0)))
            .FirstOrDefault();

        return closestInterPoint;
    }

    /// <summary>
    /// Возвращает высоту эскиза
    /// </summary>
    public double GetSketchElevation()
    {
        return CalculateElevation();
    }

    public IList<XYZ> GetBorderPoints(IList<XYZ> points)
    {
        var curveElements = CollectAllCurveElements(_sketch);

        // Each point is projected before its distance is measured, but the original unprojected
        // point is returned.
        var borderPoints = points.Where(x => curveElements
                .Any(y => y.DistanceTo(SetSketchElevation(x)) < _shortCurveTolerance))
            .ToList();

        return borderPoints;
    }

    public IList<(XYZ, SketchCurve)> GetBorderPointsWithBorder(IList<XYZ> points)
    {
        var curveElements = CollectAllCurveElements(_sketch);

        // Pairs each point with its nearest sketch curve. Points with no curve within the limit in
        // GetClosestSketchCurve are dropped.
        var pointsWithSketchElements = points.Select(x =>
            (x, GetClosestSketchCurve(SetSketchElevation(x), curveElements)));

        var borderPoints = pointsWithSketchElements.Where(x => x.Item2 != null)
            .ToList();

        return borderPoints;
    }

    private SketchCurve GetClosestSketchCurve(XYZ point, IList<SketchCurve> curveElements)
    {
        // Curves farther than 20 are ignored. When none is left, the default tuple yields a null
        // curve.
        var sketchCurves = curveElements
            .Select(s => (Sketch: s, Distance: s.DistanceTo(point)))
            .Where(x => x.Distance < 20)
            .OrderBy(x => x.Distance)
            .FirstOrDefault()
            .Sketch;

        return sketchCurves;
    }

    /// <summary>
    /// Удаляет точки без модификации контура эскиза
    /// </summary>
    public void DeletePointsWithoutSketchModifying(IList<XYZ> points)
    {
        // Points near a curve are treated as border points, whose curves are redrawn. The rest go
        // through the circle-based inner deletion.
        var borderPointsWithBorder = GetBorderPointsWithBorder(points);

        var innerPoints = points.Except(borderPointsWithBorder.Select(s => s.Item1))
            .ToList();

        DeleteBorderPointsWithoutSketchModyfing(borderPointsWithBorder);

        DeleteInnerPoints(innerPoints);
    }

    private void DeleteBorderPointsWithoutSketchModyfing(
        IList<(XYZ, SketchCurve)> borderPointsWithBorder)
    {
        if (!borderPointsWithBorder.Any())
        {
            return;
        }

        // The hash set makes a curve near several points produce a single id.
        var borderSketchCurves = borderPointsWithBorder.Select(s => s.Item2)
            .ToHashSet();

        var borderSketchCurvesIds = borderSketchCurves
            .Select(s => s.Id)
            .ToList();

        _toposolidSketchManager.RedrawCurves(borderSketchCurvesIds);
    }

    public SketchLoop ExtendSketch(IList<XYZ> pointsToExtend, double maxDistance)
    {
        // Delegates to the extender, which holds this manager from the constructor.
        var extendedLoop = _toposolidBoundariesExtender
            .Extend(_doc, pointsToExtend, maxDistance);

        return extendedLoop;
    }

    public IList<CurveLoop> GetSketchCurveLoops()
    {
        //нет профиля
        if (_sketch is null)
        {
            var curveLoops1 = new List<CurveLoop>();

            return curveLoops1;
        }

        var elevation = CalculateElevation();

        var curveProfile = _sketch.Profile.Cast<CurveArray>()
            .Select(s => s.Cast<Curve>().ToList())
            .ToList();

        // The profile's height is read from the start of its first curve. The translation moves
        // all loops from that height to the sketch plane. Example: plane Z 10 and profile Z 0 give
        // a +10 shift.
        var elevationInSketchProfile = curveProfile.FirstOrDefault()
            .FirstOrDefault()
            .GetEndPoint(0)
            .Z;

        var translation = Transform
            .CreateTranslation(XYZ.BasisZ * (elevation - elevationInSketchProfile));

        // Curves are reordered by GeomUtils.OrderCurves2. Any group that cannot form a CurveLoop
        // is silently dropped.
        var curveLoops = curveProfile.SelectMany(GeomUtils.OrderCurves2)
            .Select(TryToCreateCurveLoop)
            .Where(x => x != null)
            .ToList();

        foreach (var curveLoop in curveLoops)
        {
            curveLoop.Transform(translation);
        }

        return curveLoops;
    }

    /// <summary>
    /// Возвращает минимальное расстояние для точек
    /// </summary>
    public double GetMinDistance(IList<XYZ> points)
    {
        var sketchLoop = GetLoop();

        var preliminaryPoints = sketchLoop.GetPreliminaryPoints();

        // Returns the smallest distance between any projected point and any preliminary point of
        // the loop. Both sets must be non-empty, because Enumerable.Min throws on an empty
        // sequence.
        var retVal = points.Select(SetSketchElevation)
            .Min(checkPoint =>
                preliminaryPoints.Min(premPoint =>
                    premPoint.Point.DistanceTo(checkPoint)));

        return retVal;
    }

    /// <summary>
    /// Сортирует точки по минимальному расстоянию
    /// </summary>
    public IList<XYZ> OrderByMinDistance(IList<XYZ> points)
    {
        var sketchLoop = GetLoop();

        var prelimPoints = sketchLoop.GetPreliminaryPoints();

        // Ascending order: the point closest to any preliminary point comes first.
        var orderedPoints = points
            .OrderBy(x => 
                prelimPoints.Min(y => y.Point.DistanceTo(SetSketchElevation(x))))
            .ToList();

        return orderedPoints;
    }

    /// <summary>
    /// Проверяет, есть ли точка внутри или на границе эскиза
    /// </summary>
    public bool IsPointInsideOrOnBorder(XYZ point)
    {
        //необходимо скорректировать высоту точки на величуну эскиза
        var pointWithSketchElevation = SetSketchElevation(point);

        // The loop is rebuilt from the sketch on every call.
        var result = GetLoop().IsPointInsideOrOnBorder(pointWithSketchElevation);

        return result;
    }

    /// <summary>
    /// Возвращает список кривых эскиза
    /// </summary>
    public IList<CurveElement> GetSketchCurveElements()
    {
        var elements = _sketch.GetAllElements().Select(_doc.GetElement);

        var curves = elements
            .Where(x => x is CurveElement)
            .Cast<CurveElement>()
            .ToList();

        return curves;
    }

    public void ModifySketch(IList<Curve> newSketchCurves)
    {
        var sketchCurves = GetSketchCurveElements();

        var elevation = GetSketchElevation();

        var resCurves = SetElevationToCurves(newSketchCurves, elevation);

        // The comparer returns curves to add first and curves to delete second, and they are
        // passed on in that order.
        var (newCurves, curvesToDelete) = _curvesComparer.Compare(sketchCurves, resCurves);

        _toposolidSketchManager.ModifySketch(newCurves, curvesToDelete);
    }

    /// <summary>
    /// Устанавливает высоту кривых такой же, как у эскиза
    /// </summary>
    private IList<Curve> SetElevationToCurves(
        IList<Curve> curves, double elevation)
    {
        // An empty list is returned unchanged.
        if (!curves.Any())
        {
            return curves;
        }

        // The shift is taken from the first tessellated point of the first curve, and all curves
        // move by the same amount. Curves at different heights keep those differences.
        var curveZ = curves.FirstOrDefault().Tessellate()
            .FirstOrDefault()
            .Z;

        var difference = elevation - curveZ;

        var transform = Transform
            .CreateTranslation(XYZ.BasisZ * difference);

        var resCurves = curves
            .Select(s => s.CreateTransformed(transform))
            .ToList();

        return resCurves;
    }

    private CurveLoop TryToCreateCurveLoop(IList<Curve> curves)
    {
        try
        {
            // CurveLoop.Create throws when the curves do not form a contiguous loop; that case is
            // turned into null.
            return CurveLoop.Create(curves);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Удаляет внутренние точки с учетом приближенности к границе
    /// </summary>
    private void DeleteInnerPointsAction(IList<XYZ> xyzes)
    {
        //создать кружки
        var circles = CreateCircles(xyzes);

        //кружки внутри контура
        var insideCircles = GetInsideCircles(circles);

        //кружки, которые зацепили границу
        var closeToBorderCircles = circles
            .Except(insideCircles)
            .ToList();

        //внутренние круги записать
        _toposolidSketchManager.AddAndRemove(insideCircles);

        //кружки, которые захватили границу, записать как элементы контура
        RemoveCloseToBorderCircles(closeToBorderCircles);
    }

    private void RemoveCloseToBorderCircles(List<Curve> closeToBorderCircles)
    {
        // Called with an empty list from DeleteInnerPointsAction, this returns without calling the
        // sketch manager.
        if (!closeToBorderCircles.Any())
        {
            return;
        }

        _toposolidSketchManager.AddAndRemoveCirclesWithSkecthExtension(0.1, closeToBorderCircles);
    }

    private IList<Curve> GetInsideCircles(IList<Curve> circles)
    {
        // The sketch manager decides which circles lie inside. DeleteInnerPointsAction treats
        // every other circle as touching the border.
        return _toposolidSketchManager.GetInsideCurves(circles);
    }

    private IList<Curve> CreateCircles(IList<XYZ> xyzes)
    {
        var res = xyzes.Select(CreateCircle)
            .ToList();

        return res;
    }

    private Curve CreateCircle(XYZ center)
    {
        // An arc from 0 to 2π in the X and Y basis is a full circle in a horizontal plane, centred
        // on the projected point.
        var elevatedCenter = SetSketchElevation(center);

        //создать окружность
        var circle = Arc.Create(
            elevatedCenter,
            CircleRadius,
            0,
            2 * Math.PI,
            XYZ.BasisX,
            XYZ.BasisY);

        return circle;
    }


    private IList<XYZ> SetElevationToPoints(IList<XYZ> xyzes)
    {
        var res = xyzes.Select(SetSketchElevation)
            .ToList();

        return res;
    }

    private XYZ SetSketchElevation(XYZ xyz)
    {
        var elevation = CalculateElevation();

        // X and Y are kept, and only Z is replaced by the sketch height.
        return new XYZ(xyz.X, xyz.Y, elevation);
    }

    private IList<Curve> GetSketchCurvesToAdd(List<SketchCurve> newSketchCurves)
    {
        // A curve with no CurveElement is new geometry that must be created.
        var curvesForAdd = newSketchCurves.Where(x => x.CurveElement is null)
            .Select(s => s.Curve)
            .ToList();

        return curvesForAdd;
    }

    private IList<ElementId> GetSketchCurvesToDelete(
        IList<SketchCurve> sketchCurves,
        IList<SketchCurve> newSketchCurves)
    {
        // New curves without an element map to InvalidElementId. Old curves with no element are
        // never selected for deletion.
        var newIds = newSketchCurves.Select(s => s.CurveElement?.Id ?? ElementId.InvalidElementId)
            .ToList();

        var sketchCurvesToDelete = sketchCurves.Where(x => x.CurveElement != null)
            .Where(x => !newIds.Contains(x.CurveElement.Id))
            .Select(s => s.Id)
            .ToList();

        return sketchCurvesToDelete;
    }
}
