/*
 * Builds an R-tree of Revit curves. Each curve is boxed by its tessellated points, padded by a
 * tolerance on every axis, so nearby curves can be found with box queries.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

class CurveIndexBuilder : IPointTolerance
{
 public RTree<Curve> BuildIndex(IList<Curve> curves, double tolerance = 0.001)
 {
  var tree = new RTree<Curve>();

  foreach (var curve in curves)
  {
   var bounds = GetBounds(curve, tolerance);
   // A curve whose tessellation gives no points gets no box and is left out of the index.
   if (bounds == null) continue;
   tree.Add(bounds, curve);
  }

  return tree;
 }

 public Rectangle GetBounds(XYZ point, double tolerance = 0.001)
 {
  return CreateRectangle(new List<XYZ> {point}, tolerance);
 }

 public Rectangle GetBounds(Curve curve, double tolerance)
 {
  return CreateRectangle(curve.Tessellate(), tolerance);
 }

 private Rectangle CreateRectangle(IList<XYZ> points, double tolerance)
 {
  if (!points.Any()) return null;
  // Example: points at X 1.0 and 3.0 with tolerance 0.001 give minX 0.999 and maxX 3.001; all
  // bounds are narrowed to float.
  var minX = (float) (points.Min(t => t.X) - tolerance);
  var maxX = (float) (points.Max(t => t.X) + tolerance);
  var minY = (float) (points.Min(t => t.Y) - tolerance);
  var maxY = (float) (points.Max(t => t.Y) + tolerance);

  var minZ = (float) (points.Min(t => t.Z) - tolerance);
  var maxZ = (float) (points.Max(t => t.Z) + tolerance);

  return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
 }
}
