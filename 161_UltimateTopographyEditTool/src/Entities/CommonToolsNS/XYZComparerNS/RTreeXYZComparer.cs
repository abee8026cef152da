/*
 * Drops near-duplicate points by storing each kept point in an R-tree under a small box around it,
 * then checking each box hit with an exact distance test. InitialiseAndDistinct rebuilds the
 * shared tree and the flat flag that Nearest later reads, so it must run before Nearest.
 * AddPointsWithTolerance does not touch that state; it uses its own flat tree from the resolved
 * IRectangleCreator.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

public class RTreeXYZComparer : IRTreeXYZComparer
{
  private RTree<XYZ> _tree;
  private bool _isFlat;
  public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance = 0.001, bool isFlat = false)
  {
    // Each call throws away the previous tree, so Nearest only sees points from the latest call.
    this._tree = new RTree<XYZ>();
    this._isFlat = isFlat;
    List<XYZ> xyzList = new List<XYZ>();
    for (int index = 0; index < points.Count; ++index)
    {
      XYZ point = points[index];
      // The box spans the point ± tolerance on each axis; for example, X = 1.0 with the default
      // gives 0.999 to 1.001. It only narrows the candidates that IsClose then checks.
      Rectangle r = this.FromPoint(point, tolerance);
      // In each close group, the first point is kept and later ones are dropped, so input order
      // decides which points survive.
      bool flag = this._tree.Intersects(r).Any<XYZ>((System.Func<XYZ, bool>) (x => this.IsClose(x, point, isFlat, tolerance)));
      if (!flag)
      {
        this._tree.Add(r, point);
        xyzList.Add(point);
      }
    }
    return (IList<XYZ>) xyzList;
  }

  private bool IsClose(XYZ firstPoint, XYZ secondPoint, bool isFlat, double tolerance)
  {
    // The check uses strict less-than, so points exactly tolerance apart both count as distinct.
    // Flat mode ignores height by setting the elevation to zero.
    return (isFlat ? firstPoint.SetElevation(0.0) : firstPoint).DistanceTo(isFlat ? secondPoint.SetElevation(0.0) : secondPoint) < tolerance;
  }

  public XYZ? Nearest(XYZ point, double tolerance = 0.001)
  {
    Rectangle r = this.FromPoint(point, tolerance);
    List<XYZ> list = this._tree.Intersects(r).ToList<XYZ>();
    // Picks the closest qualifying point by full 3D distance, even in flat mode. Returns null when
    // nothing lies within tolerance.
    return list.Any<XYZ>() ? list.Where<XYZ>((System.Func<XYZ, bool>) (x => this.IsClose(x, point, this._isFlat, tolerance))).OrderBy<XYZ, double>((System.Func<XYZ, double>) (x => x.DistanceTo(point))).FirstOrDefault<XYZ>() : (XYZ) null;
  }

  private Rectangle FromPoint(XYZ point, double tolerance)
  {
    return new Rectangle((float) (point.X - tolerance), (float) (point.Y - tolerance), (float) (point.X + tolerance), (float) (point.Y + tolerance), this._isFlat ? 0.0f : (float) (point.Z - tolerance), this._isFlat ? 0.0f : (float) (point.Z + tolerance));
  }

  public IList<XYZ> AddPointsWithTolerance(
    IList<XYZ> points,
    IList<XYZ> newPoints,
    double tolerance)
  {
    List<XYZ> xyzList = new List<XYZ>();
    Rectangle flatRectangle;
    IRectangleCreator rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
    // Every existing point is kept and seeds the tree. Each accepted new point is then added to
    // the tree too, so it also blocks later new points.
    RTree<XYZ> flatTree = rectangleCreator.GetFlatTree(points, tolerance);
    foreach (XYZ newPoint in newPoints)
    {
      flatRectangle = rectangleCreator.GetFlatRectangle(newPoint, tolerance);
      if (!flatTree.Intersects(flatRectangle).Any<XYZ>((System.Func<XYZ, bool>) (x => this.IsFlatClose(x, newPoint, tolerance))))
      {
        xyzList.Add(newPoint);
        flatTree.Add(flatRectangle, newPoint);
      }
    }
    // Accepted new points are appended after the unchanged originals, in their input order.
    return (IList<XYZ>) points.Concat<XYZ>((IEnumerable<XYZ>) xyzList).ToList<XYZ>();
  }

  private bool IsFlatClose(XYZ firstPoint, XYZ secondPoint, double tolerance)
  {
    return firstPoint.SetElevation(0.0).DistanceTo(secondPoint.SetElevation(0.0)) < tolerance;
  }
}
