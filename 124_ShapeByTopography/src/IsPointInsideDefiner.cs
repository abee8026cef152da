/*
 * Decides whether a point lies inside a region bounded by curves stored in an R-tree, using
 * ray-casting parity votes. For several boundary curves it casts a segment from the point toward
 * that curve's middle, long enough to leave the tree's bounds. It counts the distinct crossings
 * with curves that the tree reports near the segment. An odd count is an inside vote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using RtreeManager = ShapeByTopography.RtreeManager;
using ShapeByTopography.Entitites.CurveIntersectorNS;
using ShapeByTopography.Entitites;

namespace ShapeByTopography
{
  public class IsPointInsideDefiner
  {
    public IsPointInsideDefiner() { }
    /// <summary>
    /// Tests up to count boundary curves. The point is inside when odd votes are at least as many
    /// as even ones, so a tie, or a count of zero, yields true.
    /// </summary>
    public bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curvesTree, int count)
    {
      List<Curve> boundaries = curvesTree.Contains(curvesTree.getBounds()).ToList();
      
      XYZ lineDirection = new XYZ(1, 0, 0);
      double diagLength = GetLength(curvesTree, point);

      int minCount = Math.Min(count, boundaries.Count);
      int odd = 0;
      int even = 0;

      for (int i = 0; i < minCount; i++)
      {
        List<XYZ> intersectionList = new List<XYZ>();
        var boundarie = boundaries[i];

        var middlePointBoundarie = GetMiddlePoint(boundarie);
        
        var dirdeltaxyz = (middlePointBoundarie - point).Normalize();
        
        // A zero direction means the point sits on a boundary midpoint, which is counted as
        // inside.
        if (dirdeltaxyz.IsZeroLength())
        {
          return true;
        }

        var lineFromSamplePointToMiddlePointBoundary = Line.CreateBound(point, point + dirdeltaxyz * diagLength);

        // A rectangle around the segment, padded by 0.001, narrows the curves that get an exact
        // intersection test.
        RTree.Rectangle r2 = new RtreeManager().GetRectangle(lineFromSamplePointToMiddlePointBoundary, 0.001);

        List<Curve> cList = curvesTree.Intersects(r2).ToList();

        foreach (var intersectionCurve in cList)
        {
          var intersectCurveInstance = intersectionCurve;

          IList<XYZ> lineList = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(lineFromSamplePointToMiddlePointBoundary, intersectCurveInstance);

          if (lineList.Any())
          {
            foreach (XYZ pt in lineList)
            {
              // Crossings closer than 0.00001 count once, so a segment through a shared endpoint
              // of two curves is not counted twice.
              if (pt != null && !intersectionList.Any(a => a.DistanceTo(pt) < 0.00001))
                intersectionList.Add(pt);
            }
          }
        }

        if (intersectionList.Count % 2 == 0)
        {
          even++;
        }
        else
        {
          odd++;
        }
      }
      return odd >= even;
    }

    /// <summary>
    /// Ray length is the larger of twice the padded diagonal of the tree bounds and twice the
    /// distance to the farthest bounding corner. For example, bounds x 0..9 and y 0..3 give spans
    /// 10 and 4, so the diagonal term is 2·√116 ≈ 21.5. From (1,1) the farthest corner, (9,3), is
    /// 8.25 away, which doubles to 16.5, so 21.5 is returned.
    /// </summary>
    private double GetLength(RTree<Curve> tree, XYZ pt)
    {
      RTree.Rectangle tBounds = tree.getBounds();
      float minSpan = tBounds.get(0).Value.max - tBounds.get(0).Value.min + 1;
      float maxSpan = tBounds.get(1).Value.max - tBounds.get(1).Value.min + 1;

      double diag = 2 * Math.Sqrt((minSpan * minSpan) + (maxSpan * maxSpan));

      var d1 = tBounds.get(0).Value.min;
      var d2 = tBounds.get(0).Value.max;
      var d3 = tBounds.get(1).Value.min;
      var d4 = tBounds.get(1).Value.max;

      double longestLength = new List<XYZ> { new XYZ(d1, d3, 0), new XYZ(d2, d3, 0), new XYZ(d2, d4, 0), new XYZ(d1, d4, 0) }.Max(a => a.DistanceTo(pt));

      return Math.Max(2 * longestLength, diag);
    }

    /// <summary>
    /// Lines use the average of their endpoints. Other curves take the tessellated point at index
    /// Math.Round(count/2); for example, 5 points give 2.5, which rounds to even 2, the centre
    /// point.
    /// </summary>
    private XYZ GetMiddlePoint(Curve curve)
    {
      if (curve.GetType() == typeof(Line))
      {
        var line = (Line)curve;
        return 0.5 * (line.GetEndPoint(0) + line.GetEndPoint(1));
      }
      else
      {
        var points = curve.Tessellate();
        var avg = points.Count / 2.0;

        return points[(int)Math.Round(avg)];
      }
    }
  }
}
