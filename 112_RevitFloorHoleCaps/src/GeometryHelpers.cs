/*
 * Builds Revit geometry from loose curves and answers 2D questions about contours. It wraps solids
 * and meshes into a DirectShape element and chains unordered curves into connected sequences,
 * using an R-tree of padded bounding boxes built once through BuildTree and CreateRectangle. It
 * also tests and flips loop winding in the XY plane and tests point containment by ray casting.
 * The winding helpers depend on IsClockwise, which looks only at each curve's start point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal static class GeometryHelpers
{
    public static DirectShape CreateDirectShape(List<GeometryObject> objects, Document doc)
    {
        // Only Solid and Mesh objects are kept, so a list holding only curves or other types
        // returns null and creates no element.
        if (!objects.Where(x => x is Solid || x is Mesh).Any())
            return null;

        var categoryId = new ElementId(BuiltInCategory.OST_Site);
        var shape = DirectShape.CreateElement(doc, categoryId);
        shape.SetShape(objects.Where(x => x is Solid || x is Mesh).ToList());

        return shape;
    }

    public static DirectShape CreateDirectShape(GeometryObject obj, Document doc)
    {
        return CreateDirectShape(new List<GeometryObject> { obj }, doc);
    }

    /// <summary>
    /// Connects and sorts unordered planar curves to an array where sequential curves share vertices.
    /// </summary>
    /// <param name="curves"></param>
    /// <returns></returns>
    public static IList<IList<Curve>> ChainCurves(IList<Curve> curves)
    {
        // A single curve, even a closed one, yields an empty result rather than a one-curve loop.
        if (curves.Count<2)
            return new List<IList<Curve>>();

        // Tracks curves not yet placed in any chain; a curve repeated in the input collapses to
        // one entry here.
        var remanedCurves = new HashSet<Curve>(curves);

        var loops = new List<IList<Curve>>();
        IList<Curve> curvesQueue;

        curvesQueue = new List<Curve>();

        // Tree boxes are padded by 0.1 while endpoint searches use 0.003; the wider tree padding
        // only enlarges the candidate set, and the real match is decided by GetEndPointDistance
        // below.
        var searchRectSize = 0.1;

        var qtree = BuildTree(curves.ToList(), searchRectSize);

        // arrange sequential curves, closing curvesQueue if unable to add more, adding it to loops, and starting new queue
        curvesQueue.Add(remanedCurves.First());
        remanedCurves.Remove(curvesQueue.First());

        while (remanedCurves.Count > 0)
        {
            double distance = 0.003;

            // Each pass tries four joins in this order: a curve starting at the chain's tail is
            // appended, a curve ending at the tail is appended reversed, a curve ending at the
            // chain's head is prepended, and a curve starting at the head is prepended reversed.
            var endPoint = curvesQueue.Last().GetEndPoint(1);
            var searchRect = CreateRectangle(new List<XYZ> { endPoint }, distance);

            var results = qtree.Intersects(searchRect);
            var filteredResults = results.Where(remanedCurves.Contains).ToList();

            // find nearest curve that connects end-to-end
            var nextCurve = filteredResults.Where(c => c.GetEndPointDistance(0, endPoint) < distance)
                                           .OrderBy(c => c.GetEndPointDistance(0, endPoint))
                                           .FirstOrDefault();

            if (nextCurve != null)
            {
                curvesQueue.Add(nextCurve);
                remanedCurves.Remove(nextCurve);
            }
            else
            {
                // look for start-to-end
                nextCurve = filteredResults.Where(c => c.GetEndPointDistance(1, endPoint) < distance)
                                           .OrderBy(c => c.GetEndPointDistance(1, endPoint))
                                           .FirstOrDefault();

                if (nextCurve != null)
                {
                    curvesQueue.Add(nextCurve.CreateReversed());
                    remanedCurves.Remove(nextCurve);
                }
                else
                {
                    // look backwards for end-to-start
                    endPoint = curvesQueue.First().GetEndPoint(0);
                    searchRect = CreateRectangle(new List<XYZ> { endPoint }, distance);

                    results = qtree.Intersects(searchRect);
                    filteredResults = results.Where(remanedCurves.Contains).ToList();

                    // find nearest curve that connects end-to-end (backwards)
                    nextCurve = filteredResults.Where(c => c.GetEndPointDistance(1, endPoint) < distance)
                                               .OrderBy(c => c.GetEndPointDistance(1, endPoint))
                                               .FirstOrDefault();

                    if (nextCurve != null)
                    {
                        curvesQueue.Insert(0, nextCurve);
                        remanedCurves.Remove(nextCurve);
                    }
                    else
                    {
                        // look backwards for start-to-start
                        nextCurve = filteredResults.Where(c => c.GetEndPointDistance(0, endPoint) < distance)
                                                   .OrderBy(c => c.GetEndPointDistance(0, endPoint))
                                                   .FirstOrDefault();

                        if (nextCurve != null)
                        {
                            curvesQueue.Insert(0, nextCurve.CreateReversed());
                            remanedCurves.Remove(nextCurve);
                        }
                        else
                        {
                            // When neither end of the chain touches any remaining curve, the chain
                            // is stored as it is, closed or not, and a new chain starts from an
                            // arbitrary remaining curve.
                            loops.Add(curvesQueue);
                            curvesQueue = new List<Curve>();
                            var firstCurve = remanedCurves.First();
                            curvesQueue.Add(firstCurve);
                            remanedCurves.Remove(firstCurve);
                        }
                    }
                }
            }
        }
        // The chain still in progress is added here, so any input of two or more curves gives at
        // least one chain.
        loops.Add(curvesQueue);

        return loops;
    }

    #region helpers
    private static RTree<Curve> BuildTree(IList<Curve> curves, double sizeOfRectangle)
    {
        var tree = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var rect = CreateRectangle(curve, sizeOfRectangle);
            tree.Add(rect, curve);
        }
        return tree;
    }

    private static Rectangle CreateRectangle(IList<XYZ> points, double sizeOfRectangle)
    {
        double minX = points.Min(pt => pt.X) - sizeOfRectangle;
        double maxX = points.Max(pt => pt.X) + sizeOfRectangle;
        double minY = points.Min(pt => pt.Y) - sizeOfRectangle;
        double maxY = points.Max(pt => pt.Y) + sizeOfRectangle;
        double minZ = points.Min(pt => pt.Z) - sizeOfRectangle;
        double maxZ = points.Max(pt => pt.Z) + sizeOfRectangle;

        // RTree stores float coordinates, so the box is narrowed to single precision; the
        // arguments are passed as X, Y, X, Y, Z, Z.
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private static Rectangle CreateRectangle(Curve curve, double sizeOfRectangle)
    {
        // Tessellating lets the box cover the bulge of an arc, not only its two endpoints.
        return CreateRectangle(curve.Tessellate(), sizeOfRectangle);
    }

    public static IList<Curve> ToCounterClockwise(IList<Curve> curvesQueue)
    {
        // Fewer than three curves cannot enclose an area, so the list is returned untouched.
        if (curvesQueue.Count < 3) return curvesQueue;
        if (!IsClockwise(curvesQueue)) return curvesQueue;

        // Reversing every curve and also their order flips the direction of travel while each
        // curve's end still meets the next curve's start.
        var a = curvesQueue.Select(x => x.CreateReversed()).Reverse().ToList();
        return a;
    }
    public static IList<Curve> ToClockwise(IList<Curve> curvesQueue)
    {
        if (curvesQueue.Count < 3) return curvesQueue;
        if (!IsClockwise(curvesQueue))
        {
            var a = curvesQueue.Select(x => x.CreateReversed()).Reverse().ToList();
            return a;
        }


        return curvesQueue;
    }
    public static bool IsClockwise(IList<Curve> contour)
    {
        // Sums (x2 - x1)(y2 + y1) over the edges between start points; Z is ignored and arcs count
        // as straight chords. For the square (0,0), (1,0), (1,1), (0,1) the terms are 0, 0, -2 and
        // 0, giving -2, so the loop is not clockwise.
        var pts = contour.Select(x => x.GetEndPoint(0)).ToList();
        double sum = 0.0;
        for (int i = 0; i < pts.Count; i++)
        {
            int ix2 = i == pts.Count - 1 ? 0 : i + 1;
            XYZ c = pts[i];
            XYZ d = pts[ix2];
            double e = (d.X - c.X) * (d.Y + c.Y);
            sum += e;
        }
        return sum > 0;
    }

    public static CurveLoop ToCurveLoop(CurveArray curves)
    {
        // The curves must already be in connected order for the loop to be built.
        return CurveLoop.Create(curves.Cast<Curve>().ToList());
    }

    public static CurveArray ToCurveArray(CurveLoop loop)
    {
        var result = new CurveArray();
        foreach (var curve in loop)
        {
            result.Append(curve);
        }
        return result;
    }

    /// <summary>
    /// Casts a horizontal ray in XY and toggles the result for each edge that crosses the point's Y
    /// to the left of the point. For the unit square and the point (0.5, 0.5), only the edge at x =
    /// 0 counts, so the point is inside.
    /// </summary>
    public static bool IsPointInPolygon(IList<XYZ> poly, XYZ pt)
    {
        var result = false;
        int count = poly.Count;
        int j = count - 1;
        for (int i = 0; i < count; ++i)
        {
            if ((poly[i].Y < pt.Y && poly[j].Y >= pt.Y)
              || (poly[j].Y < pt.Y && poly[i].Y >= pt.Y))
            {
                // The branch is entered only when the edge's endpoints lie on opposite sides of
                // pt.Y, so the divisor is never zero. The mix of < and >= counts a vertex lying
                // exactly on the ray once.
                if (poly[i].X + (pt.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) * (poly[j].X - poly[i].X) < pt.X)
                {
                    result = !result;
                }
            }
            j = i;
        }
        return result;
    }
    #endregion
}
