/*
 * Inserts points into a triangle and runs its constrained triangulation. A point is inserted by
 * snapping it onto a nearby border and fanning the triangle into sub-triangles, which are kept in
 * an R-tree so later points can find the triangles they fall in. RunConstrainedTriangulation
 * retries TriangulateWithTolerance with growing tolerances. Each attempt first rebuilds the shared
 * state in a fixed order: snapped lines, border lines, the counter reset, the line-to-triangle
 * map, the points, the tree and an optional preliminary grid. Accurate mode also checks the result
 * against planeSolver and throws when they do not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.ExceptionsNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

// Треугольник
internal sealed partial class SurfaceTriangle : ITriangle
{
    // Перестраивает треугольник, заменяя ближайшую точку
    private void ReplaceVerticalPoint2(EnvPoint unionPoint, EnvPoint toDeletePoint)
    {
        // Candidate vertex to merge: the vertex nearest unionPoint, skipping any vertex that
        // coincides with toDeletePoint within GlobalTolerance.
        var pointToUnion =
            Points
                .Where(x => !x.AreCoincident(toDeletePoint, GlobalTolerance.Value))
                .OrderBy(x => x.DistanceTo(unionPoint))
                .FirstOrDefault();

        if (pointToUnion is null)
        {
            return;
        }

        // When the overall nearest vertex is not the candidate, the nearest one is the vertex
        // coinciding with toDeletePoint; the transform is cleared and the triangle is not rebuilt.
        if (!ReferenceEquals(
                Points
                    .OrderBy(x => x.DistanceTo(unionPoint))
                    .FirstOrDefault(),
                pointToUnion))
        {
            SetTransform(null);
            return;
        }

        var pointsToMake = Points.Except(new List<EnvPoint> { pointToUnion }).ToList();
        pointsToMake.Add(unionPoint);

        // Dispose runs before Initialize so the old state is released before the new vertex set is
        // applied; the flag is then cleared so the rebuilt triangle counts as live.
        Dispose();
        Initialize(pointsToMake);
        isDisposed = false;
    }

    // Визуализирует треугольник и линии пересечения
    public void VisualiseWithInterLines(Document doc)
    {
        var line = new GeometryHelpers();
        line.CreateTriangleShapes(doc, new List<ITriangle> { this }, 1.0);

        foreach (var l in IntersectionLines)
        {
            line.CreateLineElements(doc, new List<IRevitLine> { l }, false);
        }
    }

    // проерка внутри или на границах
    public bool IsPointInsideTriangleOrOnBorder(EnvPoint toCheck)
    {
        // The plane test works in the local 2D frame, while the border test checks the 3D edges
        // with a 1e-5 tolerance.
        return IsInsidePlane(toCheck) || IsOnBorder(toCheck);
    }

    // проверяет внутри ли
    public bool IsPointInsideTriangle(EnvPoint toCheck)
    {
        return IsInsidePlane(toCheck);
    }


    public IList<ITriangle> ReshapeTriangleByPoint(EnvPoint toAdd)
    {
        // Null means the point is, or snaps onto, an existing vertex, so no split is possible and
        // an empty list is returned.
        var addPoint = ProjectToNearestBorder(toAdd);
        if (addPoint == null)
        {
            return new List<ITriangle>();
        }
        // Each result keeps two original vertices plus the new point, giving three triangles. A
        // point snapped onto an edge yields one degenerate triangle alongside two real ones.
        return FanFromPoint(addPoint).Where(x => x.Points.Count == 3).ToList();
    }

    private IList<ITriangle> FanFromPoint(EnvPoint addPoint)
    {
        var list = new List<ITriangle>();
        foreach (var changedPoint in Points)
        {
            var reshaped = new SurfaceTriangle(Points.Except(new List<EnvPoint> { changedPoint }).Append(addPoint).ToList());
            list.Add(reshaped);
        }

        return list;
    }

    private EnvPoint ProjectToNearestBorder(EnvPoint point)
    {
        if (Points.Any(x => x.Equals(point)))
        {
            return null;
        }
        // FirstOrDefault on an empty tuple sequence returns a default tuple, so Item1 is null when
        // no border lies within MinLineLength.
        var toSubtitute = Borders
            .Select(x => (x, x.Project(point).Item1.DistanceTo(point)))
            .Where(x => x.Item2 < GlobalTolerance.MinLineLength)
            .OrderBy(x => x.Item2)
            .FirstOrDefault()
            .Item1;
        if (toSubtitute is null)
        {
            return point;
        }

        var finpoint = toSubtitute.Project(point).Item1;
        // The projection can land on a vertex even when the raw point did not, so the vertex check
        // is repeated.
        if (Points.Any(x => x.Equals(finpoint)))
        {
            return null;
        }

        return finpoint;
    }

    // Вспомоготельная функция для проверки на наличие точки на границах треугольника
    private bool IsOnBorder(EnvPoint toCheck)
    {
        return Borders.Any(x => x.IsPointInLine(toCheck, 1e-5));
    }

    // Вспомоготельная функция для проверки на наличие точки внутри треугольника
    private bool IsInsidePlane(EnvPoint toCheck)
    {
        // Points more than 0.003 off the triangle's plane in the local frame are rejected before
        // any 2D test.
        EnvPoint transformed = Transform.OfPoint(toCheck);
        if (Math.Abs(transformed.Z) > 0.003)
        {
            return false;
        }

        transformed = new EnvPoint(transformed.X, transformed.Y, 0);
        // The cheap bounding-box test runs first. A point exactly on an edge gives a zero sign and
        // fails the one-side test, so the edge test is also accepted.
        return IsWithinBounds(transformed) &&
            (IsOnOneSideOfBorders(transformed) || IsOnPlaneBorder(transformed));
    }

    // Вспомоготельная функция для проверки на наличие точки на границах плоской фигуры
    private bool IsOnPlaneBorder(EnvPoint transformed)
    {
        return PlaneBorders.Any(x => x.IsPointInLine(transformed, 1e-10));
    }

    // Вспомоготельная функция для проверки на наличие точки в кэшированном прямоугольнике
    private bool IsWithinBounds(EnvPoint transformedPoint)
    {
        return transformedPoint.X > minX - 1e-10 &&
            transformedPoint.X < maxX + 1e-10 &&
            transformedPoint.Y > minY - 1e-10 &&
            transformedPoint.Y < maxY + 1e-10;
    }

    // Вспомоготельная функция для проверки на наличие точки внутри треугольника
    private bool IsOnOneSideOfBorders(EnvPoint transformedPoint)
    {
        // For each edge, the Z of the edge-by-point cross product gives the side the point lies
        // on. Values under 1e-10 become 0. The point is strictly inside only when every edge gives
        // the same sign, for example +1, +1, +1.
        return PlaneBorders
            .Select(x => (x.EndPoint - x.StartPoint).CrossProduct(transformedPoint - x.StartPoint).Z)
            .Select(x => Math.Abs(x) < 1e-10 ? 0d : x)
            .Select(Math.Sign)
            .Distinct()
            .Count() == 1;
    }

    private RTree<ITriangle> BuildTriangleTree2()
    {
        var tree = new RTree<ITriangle>();
        tree.Add(Rectangle, this);
        return tree;
    }

    /// <summary>
    /// Points are inserted one at a time, so each later point searches the tree as already split by
    /// the earlier ones. The result is every non-degenerate triangle in the tree's full bounds.
    /// </summary>
    public IList<ITriangle> ReshapeByPoints(IList<EnvPoint> togglePoints)
    {
        foreach (var togglePoint in togglePoints)
        {
            InsertPointIntoTriangles(togglePoint);
        }

        return triangleIndex
            .Intersects(triangleIndex.getBounds())
            .Where(x => x.Points.Count == 3)
            .ToList();
    }

    public ITriangle SubstituteNearestPoint(EnvPoint refPoint)
    {
        // The vertex nearest refPoint is dropped and refPoint is added, giving a new triangle. The
        // current triangle is not changed.
        var toRemove = Points
            .OrderBy(x => x.DistanceTo(refPoint))
            .FirstOrDefault();

        var toAdd = Points
            .Except(new List<EnvPoint> { toRemove })
            .ToList();

        toAdd.Add(refPoint);

        return new SurfaceTriangle(toAdd);
    }

    //Ищет и модифицирует треугольники, принадлежащие точке
    private void InsertPointIntoTriangles(EnvPoint toAdd)
    {
        // ToList takes a snapshot of the matching triangles so deleting and adding inside the loop
        // does not change the sequence being enumerated.
        var search = boundsCalculator.ComputeBounds(toAdd, 1, false);
        foreach (var triangle in triangleIndex
            .Intersects(search)
            .Where(x => x.IsPointInsideTriangle(toAdd))
            .ToList())
        {
            var shaped = triangle.ReshapeTriangleByPoint(toAdd);
            // A triangle that cannot be split stays in the tree unchanged.
            if (!shaped.Any()) continue;
            triangleIndex.Delete(triangle.Rectangle, triangle);
            foreach (var s in shaped)
            {
                triangleIndex.Add(s.Rectangle, s);
            }
        }
    }

    public Document Document
    {
        get { return document; }
        set { document = value; }
    }

    /// <summary>
    /// Merges the given lines with a 1e-5 tolerance; this overload takes lines, unlike the
    /// point-list Initialize used when rebuilding.
    /// </summary>
    private IList<IRevitLine> Initialize(List<IRevitLine> boundsToIntersect)
    {
        return new LineMerger(boundsCalculator).Merge(boundsToIntersect, 1e-5);
    }

    private List<IRevitLine> SplitLinesAtAllPoints(IList<IRevitLine> notIntersectedLines)
    {
        // Intersection points from all lines are merged within MinLineLength and indexed with a
        // 0.001 margin, and each line is then cut at the indexed points it passes through.
        var initialPointsBeforeFirst =
            notIntersectedLines
                .SelectMany(x => x.AllIntersectPoints().Select(y => y.Point))
                .ToList();

        var mergedPoints = pointMerger
            .FindPointsWithin(initialPointsBeforeFirst, GlobalTolerance.MinLineLength, false)
            .ToList();

        var totalTreeIntersected = boundsCalculator.BuildIndex(mergedPoints, 0.001);

        var res1 = new List<IRevitLine>();
        foreach (var notIntersectedLine in notIntersectedLines)
        {
            foreach (var helpSmallIntersectedLine in SplitLineByPointTree(notIntersectedLine,
                         totalTreeIntersected))
            {
                res1.Add(helpSmallIntersectedLine);
            }
        }
        return res1;
    }

    private IList<IRevitLine> SplitLineByPoints(IRevitLine intersectedNotLine,
        List<EnvPoint> points)
    {
        return lineIntersector.SplitLine(intersectedNotLine, points, 1e-5,
            1e-10);
    }

    private IList<IRevitLine> SplitLineByPointTree(IRevitLine intersectedNotLine,
        RTree<EnvPoint> totalTreeIntersected)
    {
        return lineIntersector.SplitLine(intersectedNotLine, totalTreeIntersected, 0.001);
    }

    public IList<ITriangle> RunConstrainedTriangulation(TriangulationMode triangulationMode)
    {
        // With no intersection lines there is nothing to constrain, so the triangle is returned as
        // is.
        if (!CollectionChecks.IsNotEmpty(IntersectionLines))
        {
            return new List<ITriangle> { this };
        }

        this.triangulationMode = triangulationMode;
        borderChecker = new SequenceCounter();

        // Five attempts with coef 0 to 4. Only a ResultingException triggers a retry, and failing
        // the last attempt yields an empty list.
        for (var nextStepCoef = 0; nextStepCoef <= 4; nextStepCoef++)
        {
            try
            {
                currentRadius = ComputeTolerance(nextStepCoef, triangulationMode);
                return TriangulateWithTolerance(currentRadius);
            }
            catch (ResultingException)
            {
                if (nextStepCoef == 4)
                {
                    return new List<ITriangle>();
                }
            }
        }

        // The loop returns in every case; this line only satisfies the compiler's return-path
        // rule.
        return new List<ITriangle>();
    }

    public void DisposeAlreadyIntersectedDictionary()
    {
        alreadyIntersected = null;
    }

    public void InitAlreadyIntersectedDictionary()
    {
        alreadyIntersected = new List<uint>();
    }

    private double ComputeTolerance(int coef, TriangulationMode triangulationMode)
    {
        // Outside Accurate mode the tolerance is (coef + 1) millimetres in feet: coef 0 gives
        // 1/304.8, and coef 4 gives 5/304.8.
        if (!triangulationMode.Equals(TriangulationMode.Accurate))
        {
            return ToleranceInFeet(coef);
        }

        return ToleranceFromLevel(coef);
    }

    private double ToleranceInFeet(int coef)
    {
        return (coef + 1) / 304.8;
    }

    private double ToleranceFromLevel(int coef)
    {
        // In Accurate mode each retry scales baseTolerance by ten, so coef 2 gives 100 times
        // baseTolerance.
        return baseTolerance * Math.Pow(10, coef);
    }

    // Триангуляция и меширование - отдельный метод
    private IList<ITriangle> TriangulateWithTolerance(double computationStepSize)
    {
        InitializeTriangulation(computationStepSize);
        IList<SurfaceTriangle2> colTriangle;
        colTriangle = CollectTriangles(computationStepSize);

        // Only Accurate mode checks the collected triangles against planeSolver; a mismatch throws
        // InvalidTriangulationException.
        if (IsAccurateMode())
        {
            ComputeTriangleArea(colTriangle);
        }
        return CreateTriangles(colTriangle);
    }

    private void RemoveFacesOutsideBounds()
    {
        // Takes every face contained in the tree's overall bounds and hands them to
        // AddTrianglesToDocument.
        var faces = triangleIndex2.Contains(triangleIndex2.getBounds()).ToList();
        AddTrianglesToDocument(faces);
    }

    private bool IsAccurateMode()
    {
        return triangulationMode.Equals(TriangulationMode.Accurate);
    }

    private void ComputeTriangleArea(IList<SurfaceTriangle2> triangles)
    {
        if (!planeSolver.Matches(this, triangles))
        {
            throw new InvalidTriangulationException();
        }
    }

    /// <summary>
    /// The counter is reset on every attempt so a retry does not start with counts left from a
    /// failed pass. The tree is built only after the lines and snapped points it depends on.
    /// </summary>
    private void InitializeTriangulation(double stepsize)
    {
        var intersectionLines = GetSnappedIntersectionLines();
        borderLines = FilterLines(intersectionLines, stepsize);
        borderChecker.Reset();
        lineToTriangles = GetLineTriangles();
        triangulationPoints = GetSnappedPoints(stepsize);
        triangleIndex2 = GetTriangleTree();
        if (DoPreliminaryTriangulation)
        {
            var clearRectangle = ComputeBounds();
            // The grid is always created in SemiPeriodical mode here, so dispatch goes to
            // BuildGrid.
            var preliminaryTriangle =
                new SpatialEntry(GridSpacingMode.SemiPeriodical, PreliminaryTriangulationStep, 20, 20,
                    clearRectangle);

            DispatchPreliminaryGrid(preliminaryTriangle);
        }
    }

    public void DispatchPreliminaryGrid(SpatialEntry preliminaryTriangle)
    {
        // Initial and SemiPeriodical both build a grid; only Periodical wraps the region in one
        // enclosing triangle.
        switch (preliminaryTriangle.GetItem())
        {
            case GridSpacingMode.Initial:
                BuildGrid(preliminaryTriangle);
                break;
            case GridSpacingMode.SemiPeriodical:
                BuildGrid(preliminaryTriangle);
                break;
            case GridSpacingMode.Periodical:
                AddEnclosingTriangle(preliminaryTriangle);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void AddEnclosingTriangle(SpatialEntry preliminaryTriangle)
    {
        float minX = preliminaryTriangle.GetBounds().get(0).Value.min;
        float width = preliminaryTriangle.GetBounds().get(0).Value.max - minX;
        float minY = preliminaryTriangle.GetBounds().get(1).Value.min;
        float height = preliminaryTriangle.GetBounds().get(1).Value.max - minY;

        var center = new EnvPoint(minX + width * 0.5, minY + height * 0.5, 0);
        var p1 = center + EnvPoint.BasisY * 1.5 * height;
        var bottom = center - EnvPoint.BasisY * 1.5 * height;

        IRevitLine lin = EnvLine.CreateUnbound(bottom, EnvPoint.BasisX);
        var right = center + EnvPoint.BasisX * 1.5 * width;
        IRevitLine lin1 = EnvLine.CreateUnbound(p1, right - p1);

        var p2 = lin.Intersect(lin1);

        IRevitLine lin3 = EnvLine.CreateUnbound(bottom, EnvPoint.BasisX.Negate());
        var left = center - EnvPoint.BasisX * 1.5 * width;

        var p3 = EnvLine.CreateUnbound(p1, left - p1).Intersect(lin3);

        // The edges run p3 to p2 to p1 and back to p3. The corners are kept so later steps can
        // tell the enclosing vertices apart.
        var triangle = new SurfaceTriangle2(new List<IRevitLine>
        {
            new EnvLine(p3, p2), new EnvLine(p2, p1), new EnvLine(p1, p3)
        }, borderChecker);
        RegisterEdges(triangle);
        AddToTree(triangle);
        corners = new List<EnvPoint> { p2, p3, p1 };
    }
}
