/*
 * Static geometry helpers for working with floor boundaries, built on an R-tree of padded bounding
 * boxes from the RTree library. OrderCurves2 chains unordered curves into connected, consistently
 * oriented sequences, using the tree to find candidates near each chain end and the shared
 * Tolerance to accept a joint. IsPointInsideBoundaries casts rays through a tree of boundary
 * curves and takes a majority vote of odd/even crossing counts, with GetMaxDist sizing the rays.
 * The remaining helpers flatten curves to z = 0, test orientation and compute area in the XY
 * plane, and gather a sketch's curve elements or an element's dependent openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.XYZComparerNS;
using FloorToToposolidConverter.IoC;
using RTree;
using Rectangle = RTree.Rectangle;

namespace FloorToToposolidConverter.Tools;

public static class GeomUtils
{
  /// <summary>
  /// Distance threshold shared by the endpoint-joining tests in OrderCurves2 and the
  /// point-distinctness and minimum-length checks in FlatCurve.
  /// </summary>
  private const double Tolerance = 0.0032808398950131233;

  private static RTree<Curve> PrepareCurves(IList<Curve> iniCurves, double tolerance)
  {
    var curvesTree = new RTree<Curve>();
    foreach (var curve in iniCurves)
    {
      var rect = PrepareCurve(curve, tolerance);
      curvesTree.Add(rect, curve);
    }

    return curvesTree;
  }

  private static Rectangle PrepareCurve(Curve curve, double tolerance)
  {
    var iniPoints = curve.Tessellate();
    return PrepareCurve(iniPoints, tolerance);
  }

  /// <summary>
  /// The box spans the points' min and max on X, Y and Z, padded by tolerance on each side and cast
  /// to float for RTree.Rectangle. For the single point (1,2,3) with tolerance 0.003, X runs 0.997
  /// to 1.003. An empty list makes Min throw InvalidOperationException.
  /// </summary>
  private static Rectangle PrepareCurve(IList<XYZ> iniPoints, double tolerance)
  {
    var minX = iniPoints.Min(xyz => xyz.X) - tolerance;
    var maxX = iniPoints.Max(xyz => xyz.X) + tolerance;
    var minY = iniPoints.Min(xyz => xyz.Y) - tolerance;
    var maxY = iniPoints.Max(xyz => xyz.Y) + tolerance;
    var minZ = iniPoints.Min(xyz => xyz.Z) - tolerance;
    var maxZ = iniPoints.Max(xyz => xyz.Z) + tolerance;
    return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
  }


  /// <summary>
  /// Greedy chaining: the current chain grows at its tail and, failing that, at its head. When
  /// neither end has an unplaced neighbour within Tolerance, the chain is closed and a new one
  /// starts from any remaining curve. Curves are reversed as needed so each one ends where the next
  /// begins. Input with fewer than two curves comes back wrapped as one chain, unchanged.
  /// </summary>
  public static IList<IList<Curve>> OrderCurves2(this IList<Curve> iniCurves)
  {
    if (iniCurves.Count < 2)
      return new List<IList<Curve>>
             {
               iniCurves
             };

    const double tolerance = Tolerance;
    // Holds the curves not yet placed; HashSet order is unspecified, so which curve seeds each
    // chain is not fixed.
    var iniCurvesDic = new HashSet<Curve>(iniCurves);
    var curvesResultLists = new List<IList<Curve>>();
    var tempCurveList = new List<Curve>
                        {
                          iniCurvesDic.First()
                        };
    iniCurvesDic.Remove(tempCurveList.First());

    // The tree pads each curve by 0.1, while queries use 0.003. The box lookup therefore finds
    // candidates generously, and the Tolerance distance tests below decide the actual joint.
    var iniCurvesTree = PrepareCurves(iniCurves.ToList(), 0.1);
    while (iniCurvesDic.Count > 0)
    {
      var tempResult = new
                       {
                         tempPoint = tempCurveList.Last().GetEndPoint(1)
                       };
      var tempNei = PrepareCurve(new List<XYZ>
                                 {
                                   tempResult.tempPoint
                                 }, 0.003);
      // The tree still holds curves that are already placed, so candidates are filtered down to
      // those left in the set.
      var neiCurves = iniCurvesTree.Intersects(tempNei).ToList().Where(iniCurvesDic.Contains).ToList();
      // Among curves starting at the tail, the one whose far end lies nearest the tail point wins.
      var curveToAdd = neiCurves.Where(crv => crv.GetEndPoint(0).DistanceTo(tempResult.tempPoint) < tolerance)
                                .OrderBy(crv
                                           => crv.GetEndPoint(1).DistanceTo(tempResult.tempPoint))
                                .FirstOrDefault();
      if (curveToAdd != null)
      {
        tempCurveList.Add(curveToAdd);
        iniCurvesDic.Remove(curveToAdd);
        continue;
      }

      // A curve that ends at the tail is appended reversed, so it starts at the tail.
      curveToAdd = neiCurves.Where(crv => crv.GetEndPoint(1).DistanceTo(tempResult.tempPoint) < tolerance)
                            .OrderBy(crv
                                       => crv.GetEndPoint(0).DistanceTo(tempResult.tempPoint))
                            .FirstOrDefault();
      if (curveToAdd != null)
      {
        tempCurveList.Add(curveToAdd.CreateReversed());
        iniCurvesDic.Remove(curveToAdd);
        continue;
      }

      // prepend part
      var startPoint = tempCurveList.First().GetEndPoint(0);
      tempNei = PrepareCurve(new List<XYZ>
                             {
                               startPoint
                             }, 0.003);
      neiCurves = iniCurvesTree.Intersects(tempNei).ToList().Where(iniCurvesDic.Contains).ToList();

      curveToAdd = neiCurves.Where(crv => crv.GetEndPoint(0).DistanceTo(startPoint) < tolerance)
                            .OrderBy(crv
                                       => crv.GetEndPoint(1).DistanceTo(startPoint))
                            .FirstOrDefault();
      if (curveToAdd != null)
      {
        // Reversed so the curve ends at the chain's head.
        tempCurveList.Insert(0, curveToAdd.CreateReversed());
        iniCurvesDic.Remove(curveToAdd);
        continue;
      }

      curveToAdd = neiCurves.Where(crv => crv.GetEndPoint(1).DistanceTo(startPoint) < tolerance)
                            .OrderBy(crv
                                       => crv.GetEndPoint(0).DistanceTo(startPoint))
                            .FirstOrDefault();
      if (curveToAdd != null)
      {
        // A curve that ends at the chain's head already points the right way and is inserted as
        // is.
        tempCurveList.Insert(0, curveToAdd);
        iniCurvesDic.Remove(curveToAdd);
        continue;
      }

      curvesResultLists.Add(tempCurveList);
      tempCurveList = new List<Curve>();
      var curveFirst = iniCurvesDic.First();
      tempCurveList.Add(curveFirst);
      iniCurvesDic.Remove(curveFirst);
    }

    // The loop exits as soon as the set empties, so the chain still being built is added here.
    curvesResultLists.Add(tempCurveList);


    return curvesResultLists;
  }


  /// <summary>
  /// Casts up to count rays from the point toward the midpoints of the tree's curves. A ray is
  /// counted as inside when it has an odd number of distinct crossings, and the point is inside
  /// when inside rays are at least as many as outside ones. With 11 rays, 6 odd and 5 even gives
  /// true, and ties also give true. A point that lies on a curve's midpoint yields a zero direction
  /// and returns true at once.
  /// </summary>
  public static bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curvesTree, int count = 11)
  {
    var curves = curvesTree.Contains(curvesTree.getBounds()).ToList();

    var maxDist = GetMaxDist(curvesTree, point);
    var n = Math.Min(count, curves.Count);
    int totalIncludedRays = 0, totalExcludedRays = 0;


    for (var i = 0; i < n; i++)
    {
      var intersectPointsList = new List<XYZ>();
      var mp = (curves[i].GetEndPoint(0) + curves[i].GetEndPoint(1)) * 0.5;
      var vectorDir = (mp - point).Normalize();
      if (vectorDir.IsZeroLength())
      {
        return true;
      }

      // The ray length from GetMaxDist is meant to carry every ray past the tree's bounds.
      var checkLine = Line.CreateBound(point, point + vectorDir * maxDist);
      // Only curves whose boxes touch the ray's box, padded by 0.1, are tested for intersection.
      var neiCurvesTree = PrepareCurve(checkLine, 0.1);
      var neiCurves = curvesTree.Intersects(neiCurvesTree).ToList();
      foreach (var tempCurve in neiCurves)
      {
        // Only an Overlap result is treated as a crossing; any other comparison result skips that
        // curve.
        if (!checkLine.Intersect(tempCurve, out var resultArray).Equals(SetComparisonResult.Overlap))
          continue;

        for (var j = 0; j < resultArray.Size; j++)
        {
          var tempResult = new
                           {
                             tempXyz = resultArray[j].XYZPoint
                           };
          // Near-equal points are kept once, so a ray through the shared endpoint of two adjacent
          // curves counts one crossing, not two.
          if (tempResult.tempXyz == null
              || intersectPointsList.Any(xyz => xyz.IsAlmostEqualTo(tempResult.tempXyz)))
            continue;

          intersectPointsList.Add(tempResult.tempXyz);
        }
      }

      if (intersectPointsList.Count % 2 != 0)
      {
        totalIncludedRays++;
      }
      else
      {
        totalExcludedRays++;
      }
    }

    return totalIncludedRays >= totalExcludedRays;
  }


  /// <summary>
  /// Returns the larger of two values: twice the diagonal of the tree's XY bounds with 1 added to
  /// both width and height, and twice the distance from the point to the farthest XY corner.
  /// Dimensions 0 and 1 are the X and Y that PrepareCurve fills. For bounds 0..3 by 0..4 and a
  /// point at the origin, the diagonal term is 2·√(4²+5²) ≈ 12.81 and the corner term is 2·5 = 10,
  /// so the result is about 12.81.
  /// </summary>
  private static double GetMaxDist<T>(RTree<T> treeSpatialIndex, XYZ point)
  {
    var boundingBox = treeSpatialIndex.getBounds();

    var width = (float)boundingBox.get(0)?.max - (float)boundingBox.get(0)?.min + 1;
    var height = (float)boundingBox.get(1)?.max - (float)boundingBox.get(1)?.min + 1;
    var diagonal = 2 * Math.Sqrt(width * width + height * height);

    var minX = (float)boundingBox.get(0)?.min;
    var maxX = (float)boundingBox.get(0)?.max;
    var minY = (float)boundingBox.get(1)?.min;
    var maxY = (float)boundingBox.get(1)?.max;
    var bbDist = new[]
                 {
                   new XYZ(minX, minY, 0),
                   new XYZ(maxX, minY, 0),
                   new XYZ(maxX, maxY, 0),
                   new XYZ(minX, maxY, 0)
                 }.Max(xyz => xyz.DistanceTo(point));

    var maxDist = Math.Max(bbDist * 2, diagonal);
    return maxDist;
  }

  public static XYZ SetElevation(XYZ point, double elevation = 0) => new XYZ(point.X, point.Y, elevation);

  /// <summary>
  /// Returns the loop reversed only when it is counterclockwise; loops under three curves are
  /// returned as given. The list order and each curve are reversed, so the curves still chain.
  /// </summary>
  public static IList<Curve> OrderClockwise(IList<Curve> curveList)
  {
    if (curveList.Count < 3)
      return curveList;

    if (!IsCounterclockwise(curveList))
      return curveList;

    var invertedCurves
      = curveList.Select(curve => curve.CreateReversed())
                 .Reverse()
                 .ToList();
    return invertedCurves;
  }

  /// <summary>
  /// Sums (x2−x1)(y2+y1) over consecutive start points, wrapping to the first, and ignores Z. A
  /// negative sum means counterclockwise. For the square (0,0),(1,0),(1,1),(0,1), the terms are 0,
  /// 0, −2 and 0, so the sum −2 gives true.
  /// </summary>
  public static bool IsCounterclockwise(IList<Curve> curves)
  {
    var xyZs = curves.Select(curv => curv.StartPoint()).ToList();
    double angle = 0;
    for (var i = 0; i < xyZs.Count; i++)
    {
      var p1 = xyZs[i];
      var p2 = i == xyZs.Count - 1 ? xyZs[0] : xyZs[i + 1];
      angle += (p2.X - p1.X) * (p2.Y + p1.Y);
    }

    return angle < 0;
  }

  /// <summary>
  /// Projects a curve onto z = 0. It returns null when fewer than two tessellated points are
  /// distinct within Tolerance. Two points give a line, or null when they are closer than
  /// Tolerance. More points give a Hermite spline through every projected point, because the
  /// distinct count only gates the call.
  /// </summary>
  public static Curve FlatCurve(Curve curve)
  {
    var tessellatedPoints = curve.Tessellate().ToList();

    // if only one point less than tolerance , Revit return exception
    var significantPointsCount
      = IoCContainer.MainResolve<IRTreeXYZComparer>()
                    .InitialiseAndDistinct(tessellatedPoints, Tolerance, true)
                    .Count;
    if (significantPointsCount < 2)
    {
      return null;
    }

    Curve CreateCurve(XYZ a, XYZ b)
    {
      if (a.DistanceTo(b) < Tolerance)
      {
        return null;
      }

      return Line.CreateBound(a, b);
    }

    XYZ RemoveElevation(XYZ xyz)
    {
      return new XYZ(xyz.X, xyz.Y, 0);
    }

    var lowPointList
      = tessellatedPoints.Select(RemoveElevation)
                         .ToList();

    return lowPointList.Count == 2 ? CreateCurve(lowPointList[0], lowPointList[1]) : HermiteSpline.Create(lowPointList, false);
  }

  /// <summary>
  /// Null results from FlatCurve are dropped, so the output can be shorter than the input and
  /// indexes no longer line up with it.
  /// </summary>
  public static IList<Curve> FlatCurves(IList<Curve> curves) => curves.Select(FlatCurve).Where(curve => curve != null).ToList();

  /// <summary>
  /// Shoelace area in the XY plane: the polygon is closed by repeating the first point, and the
  /// absolute value makes orientation irrelevant. The unit square gives |0+1+1+0|/2 = 1. An empty
  /// list throws at points[0].
  /// </summary>
  public static double CalculateArea(IList<XYZ> points)
  {
    var closedPoints
      = points
        .Append(points[0])
        .ToList();

    return Math.Abs(closedPoints.Take(closedPoints.Count - 1)
                                  .Select((p, i)
                                            => p.X * closedPoints[i + 1].Y
                                               - closedPoints[i + 1].X * p.Y)
                                 .Sum()) / 2;
  }


  /// <summary>
  /// Cast throws InvalidCastException if any sketch element is not a CurveElement; it does not
  /// filter them out.
  /// </summary>
  public static IList<CurveElement> GetSketchCurveElements(Sketch sketch)
  {
    return sketch.GetAllElements()
                 .Select(id => sketch.Document.GetElement(id))
                 .Where(e => e != null)
                 .Cast<CurveElement>()
                 .Where(e => e != null)
                 .ToList();
  }


  /// <summary>
  /// Looks up the dependent elements of class Opening and fetches each one from the source
  /// element's document, dropping ids that resolve to null.
  /// </summary>
  public static IList<Opening> GetOpenings(Element sourceElement)
  {
    var elements = sourceElement.GetDependentElements(new ElementClassFilter(typeof(Opening)))
                                ?.Select(id => sourceElement.Document.GetElement(id))
                                .ToList();


    return elements.Where(elem => elem != null).Cast<Opening>().Where(opening => opening != null).ToList();
  }
}
