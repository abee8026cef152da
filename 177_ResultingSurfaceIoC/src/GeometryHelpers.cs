/*
 * Supports a Revit surface tool by collecting faces, boundary edges, heights and topography meshes
 * from elements, and by flattening curves and lines onto a given elevation. Points are tested
 * against polygons by crossing parity in XY, either with one horizontal ray or by casting several
 * rays through an R-tree of boundary segments and taking a vote. Loose curves or lines are chained
 * into connected runs by matching end points, and gaps are then closed so that each piece starts
 * where the one before it ends. The shoelace sum sets the winding order, and the sign it counts as
 * clockwise differs from one method to another. Lines, triangles and vertical border quads become
 * DirectShape or topography elements, with a transaction opened only when the document is not
 * already modifiable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class GeometryHelpers
{
    /// <summary>The point moved to the height z.</summary>
    public EnvPoint CreateInZ(EnvPoint point, double z) => new EnvPoint(point.X, point.Y, z);

    #region Revit utils collection

    /// <summary>
    /// Reads geometry with default Options and keeps only top-level Solid objects, so solids nested
    /// in a GeometryInstance are not reached here; faces with zero area are dropped.
    /// </summary>
    public IEnumerable<Face> GetElementFaces(Element element)
    {
        return element.get_Geometry(new Options())
            .Where(gO => gO is Solid)
            .Cast<Solid>()
            .Where(solid => solid.Faces.Size > 0)
            .SelectMany(solid => solid.Faces.Cast<Face>()).Where(face => face.Area > 0);
    }

    /// <summary>
    /// Returns 0 for an empty list, so a caller can't tell "no elements" from a top at zero; every
    /// element is expected to have a model bounding box (null view), since bb.Max is read directly.
    /// </summary>
    public double GetMaxZ(IList<Element> elements)
    {
        if (!elements.Any())
        {
            return 0;
        }
        return elements.Select(e => e.get_BoundingBox(null)).Max(bb => bb.Max.Z);
    }

    /// <summary>
    /// Mirrors GetMaxZ: an empty list gives 0, otherwise the lowest bounding-box bottom of all
    /// elements.
    /// </summary>
    public double GetMinZ(IList<Element> elements)
    {
        if (!elements.Any())
        {
            return 0;
        }
        return elements.Select(e => e.get_BoundingBox(null)).Min(bb => bb.Min.Z);
    }

    /// <summary>
    /// Keeps boundary edges of the face set: an edge qualifies when exactly one of its two adjacent
    /// faces (GetFace 0 and 1) is in faces. An edge shared by two listed faces scores 2 and is
    /// dropped, so each kept edge is reached through only one listed face and appears once.
    /// </summary>
    public IEnumerable<Edge> GetEdges(IList<Face> faces)
    {
        return faces.SelectMany(f => f.EdgeLoops.Cast<EdgeArray>()).SelectMany(ea => ea.Cast<Edge>())
            .Where(edge => Enumerable.Range(0, 2).Select(edge.GetFace).Count(faces.Contains) == 1);
    }

    /// <summary>
    /// The first Mesh in the topography geometry, or null when there is none.
    /// </summary>
    public Mesh GetTopographyMesh(TopographySurface surface)
    {
        return (Mesh)surface.get_Geometry(new Options()).FirstOrDefault(o => o is Mesh);
    }

    #endregion

    /// <summary>
    /// One curve per edge: the edge is tessellated, flattened to elevation, and fitted with a
    /// non-periodic Hermite spline; edges are not joined to each other.
    /// </summary>
    public IEnumerable<Curve> SmoothEdges(IEnumerable<Edge> edges, double elevation)
    {
        return edges.Select(edge => edge.Tessellate()).Select(points => OffsetPoints(points, elevation)).Select(
            points => HermiteSpline.Create(points.ToList(), false));
    }

    /// <summary>
    /// A Line tessellates to its two ends, so it is rebuilt straight from points 0 and 1; any other
    /// curve becomes a Hermite spline through all the flattened points.
    /// </summary>
    public Curve ResampleCurve(Curve curve, double elevation)
    {
        var points = curve.Tessellate().Select(p => WithElevation(p, elevation)).ToList();

        if (curve is Line)
        {
            return Line.CreateBound(points[0], points[1]);
        }

        return HermiteSpline.Create(points.ToList(), false);
    }

    /// <summary>
    /// Returns null when the flattened length is under RevitMinLineLength, e.g. a near-vertical
    /// line whose ends share X and Y collapses to zero length; callers must handle null.
    /// </summary>
    public IRevitLine ResampleLine(IRevitLine line, double elevation)
    {
        var points = line.Tessellate().Select(p => EnvPointWithElevation(p, elevation)).ToList();
        if (points[0].DistanceTo(points[1]) < GlobalTolerance.RevitMinLineLength)
        {
            return null;
        }

        return new EnvLine(points[0], points[1]);
    }

    /// <summary>
    /// Like ResampleLine but against MinLineLength and inclusive, so a line of exactly that length
    /// is also dropped.
    /// </summary>
    public IRevitLine ResampleLongLine(IRevitLine line, double elevation)
    {
        var points = line.Tessellate().Select(p => EnvPointWithElevation(p, elevation)).ToList();
        if (points[0].DistanceTo(points[1]) <= GlobalTolerance.MinLineLength)
        {
            return null;
        }
        return new EnvLine(points[0], points[1]);
    }

    /// <summary>
    ///     Можно работать с одной точкой
    /// </summary>
    /// <param name="point"></param>
    /// <param name="elevation"></param>
    /// <returns></returns>
    public XYZ WithElevation(XYZ point, double elevation)
    {
        return new XYZ(
            point.X,
            point.Y,
            elevation);
    }

    public EnvPoint EnvPointWithElevation(EnvPoint point, double elevation)
    {
        return new EnvPoint(
            point.X,
            point.Y,
            elevation);
    }

    #region Curves Inspections

    /// <summary>
    /// Lazy: each enumeration reprojects the points again; SmoothEdges materialises it with ToList.
    /// </summary>
    public IEnumerable<XYZ> OffsetPoints(IEnumerable<XYZ> points, double elevation)
    {
        return points.Select(p => WithElevation(p, elevation));
    }

    /// <summary>
    /// Crossing-number test in XY, Z ignored. Index n trails i, so the first edge is last-to-first.
    /// An edge counts only when it straddles point.Y with a half-open rule (one end below, one at
    /// or above), which also keeps the division from hitting zero. For the square
    /// (0,0),(2,0),(2,2),(0,2) and point (1,1), edge (0,2)-(0,0) crosses at x=0&lt;1 and toggles to
    /// true, while edge (2,0)-(2,2) crosses at x=2 and doesn't; result true. An empty polygon gives
    /// false.
    /// </summary>
    public bool IsPointInPolygon(IList<XYZ> polygon, XYZ point)
    {
        var result = false;
        int pointsCount = polygon.Count;
        int n = pointsCount - 1;

        for (int i = 0; i < pointsCount; n = i++)
        {
            if (((polygon[i].Y < point.Y) && (polygon[n].Y >= point.Y)) ||
                ((polygon[n].Y < point.Y) && (polygon[i].Y >= point.Y)))
            {
                if ((polygon[i].X + (((point.Y - polygon[i].Y) / (polygon[n].Y - polygon[i].Y)) *
                                     (polygon[n].X - polygon[i].X))) < point.X)
                {
                    result = !result;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// The same half-open crossing rule as IsPointInPolygon, over EnvPoint vertices.
    /// </summary>
    public bool IsPointInEnvPolygon(IList<EnvPoint> polygon, EnvPoint point)
    {
        bool result = false;
        int pointsCount = polygon.Count;
        int n = pointsCount - 1;

        for (int i = 0; i < pointsCount; n = i++)
        {
            if (((polygon[i].Y < point.Y) && (polygon[n].Y >= point.Y)) ||
                 ((polygon[n].Y < point.Y) && (polygon[i].Y >= point.Y)))
            {
                if ((polygon[i].X + (((point.Y - polygon[i].Y) / (polygon[n].Y - polygon[i].Y)) *
                                     (polygon[n].X - polygon[i].X))) < point.X)
                {
                    result = !result;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Votes over up to maxTest rays; ties count as inside, and an empty polygon gives false. Each
    /// ray runs from the point away from the midpoint of one segment, with length d from
    /// GetMaxLength.
    /// </summary>
    public bool IsPointVisible(EnvPoint point, IList<IRevitLine> polygon, int maxTest = 8)
    {
        if (!polygon.Any()) return false;
        int raysCount = Math.Min(polygon.Count, maxTest);
        int inCount = 0;
        int outCount = 0;
        double d = GetMaxLength(polygon);

        // Rays are steered by the first raysCount segments in list order, so with 20 segments and
        // maxTest 8 only segments 0 to 7 set directions.
        for (int mnp = 0; mnp < raysCount; mnp++)
        {
            EnvPoint to = ((polygon[mnp].GetEndPoint(0) + polygon[mnp].GetEndPoint(1)) * 0.5 - point).Normalize();
            var line = new EnvLine(point, point + to.Negate() * d);
            var intersections = new List<EnvPoint>();
            for (int i = 0; i < polygon.Count; i++)
            {
                var p2 = polygon[i];
                var intersection = line.Intersect(p2);

                // Hits within EpsilonE6 of one already found are merged, so a ray through a vertex
                // shared by two segments counts once and parity is kept.
                if (intersection != null
                    && !intersections.Any(x => intersection.DistanceTo(x) < GlobalTolerance.EpsilonE6))
                {
                    intersections.Add(intersection);
                }
            }
            if (intersections.Count % 2 != 0)
            {
                //точка внутри
                inCount++;
            }
            else
            {
                //точка снаружи
                outCount++;
            }
        }

        return inCount >= outCount;
    }

    /// <summary>
    /// The same crossing test as IsPointInPolygon over an array, with num updated at the end of the
    /// loop body instead of in the for header.
    /// </summary>
    public bool IsPointInXyzArray(XYZ[] polygon, XYZ p)
    {
        bool result = false;
        int num = polygon.Count() - 1;
        for (int i = 0; i < polygon.Count(); i++)
        {
            if (((polygon[i].Y < p.Y) && (polygon[num].Y >= p.Y)) ||
                ((polygon[num].Y < p.Y) && (polygon[i].Y >= p.Y)))
            {
                if ((polygon[i].X + (((p.Y - polygon[i].Y) / (polygon[num].Y - polygon[i].Y)) *
                                     (polygon[num].X - polygon[i].X))) < p.X)
                {
                    result = !result;
                }
            }

            num = i;
        }

        return result;
    }


    /// <summary>
    /// Проверка, попадает ли точка в замкнутую область полигона
    /// У полигона отсутствуют самопересечения
    /// </summary>
    /// <param name="point">Точка</param>
    /// <param name="tree">Полигон</param>
    /// <returns></returns>
    public bool IsPointInsideCurveLoops(XYZ point, RTree<Curve> tree, int maxTest = 8)
    {
        // Asking the tree for everything inside its own bounds returns every stored curve; this
        // list only aims the rays.
        List<Curve> polygon = tree.Contains(tree.getBounds()).ToList();

        // d is at least twice the distance to the farthest corner of the bounds, so a ray of
        // length d from the point always leaves the bounds.
        double d = GetMaxLength(tree, new EnvPoint(point));

        // GetMaxLength pads width and height by 1, so any non-empty tree gives d of at least 2·√2;
        // zero comes only from null bounds, i.e. an empty tree.
        if (IsZero(d))
        {
            return false;
        }
        int raysCount = Math.Min(maxTest, polygon.Count);
        int inCount = 0;
        int outCount = 0;
        for (int mnp = 0; mnp < raysCount; mnp++)
        {
            var intersections = new List<XYZ>();
            var to = ((polygon[mnp].GetEndPoint(0) + polygon[mnp].GetEndPoint(1)) * .5 - point).Normalize();
            // Unlike IsPointVisible, this ray points toward the midpoint of curve mnp.
            Line line = Line.CreateBound(point, point + to * d);
            // Only curves whose boxes meet the ray's box, padded by 0.1, are tested for
            // intersection, via the R-tree.
            Rectangle rect = SetRect(line, 0.1);
            var polyCurves = tree.Intersects(rect);
            foreach (var polyCurve in polyCurves.ToList())
            {
                var intersection = CurveExtensions.IntersectPoints(line, polyCurve);
                if (intersection.Any())
                    foreach (var i in intersection)
                    {
                        // Merging points within EpsilonE6 keeps a ray through a shared curve end
                        // from counting twice.
                        if (intersections.Any(s => s.DistanceTo(i) < GlobalTolerance.EpsilonE6))
                            continue;
                        intersections.Add(i);
                    }
            }
            if (intersections.Count % 2 != 0)
            {
                //точка внутри
                inCount++;
            }
            else
            {
                //точка снаружи
                outCount++;
            }
        }

        // A tie between inside and outside votes counts as inside.
        return inCount >= outCount;
    }



    private bool IsZero(double value)
    {
        return Math.Abs(value) < 1e-05;
    }

    /// <summary>
    /// Dimensions 0 and 1 of the bounds hold X and Y, as SetRect fills them. For bounds 0..10 by
    /// 0..4 and a point at (0,0): width 11, height 5, dlong = 2·√146 ≈ 24.17; the farthest corner
    /// (10,4) is ≈10.77 away, so 2·dist ≈ 21.54, and the result is 24.17.
    /// </summary>
    private double GetMaxLength<T>(RTree<T> polygon, EnvPoint point)
    {
        //Define the extents of the rectangle. 
        var bounds = polygon.getBounds();
        if (bounds == null) return 0d;
        float width = bounds.get(0).Value.max - bounds.get(0).Value.min + 1f;
        float height = bounds.get(1).Value.max - bounds.get(1).Value.min + 1f;
        double dlong = 2 * Math.Sqrt((width * width) + (height * height)); //длина диагонали прямоугольника, умноженная на 2 

        float x1 = bounds.get(0).Value.min;
        float x2 = bounds.get(0).Value.max;
        float y1 = bounds.get(1).Value.min;
        float y2 = bounds.get(1).Value.max;
        double dist = (new List<EnvPoint>
            {
                new EnvPoint(x1, y1, 0),
                new EnvPoint(x2, y1, 0),
                new EnvPoint(x2, y2, 0),
                new EnvPoint(x1, y2, 0)
            })
            .Max(p => p.DistanceTo(point));

        return Math.Max(2 * dist, dlong);
    }

    /// <summary>
    /// The IRevitLine version of IsPointInsideCurveLoops: EnvLine.Intersect gives one point or null
    /// per line, and ties count as inside.
    /// </summary>
    public bool IsPointInsideLines(EnvPoint point, RTree<IRevitLine> tree, int maxTest = 8)
    {
        List<IRevitLine> polygon = tree.Contains(tree.getBounds()).ToList();

        int raysCount = Math.Min(maxTest, polygon.Count);
        int inCount = 0;
        int outCount = 0;
        double d = GetMaxLength(tree, point);

        if (IsZero(d))
        {
            return false;
        }

        for (int mnp = 0; mnp < raysCount; mnp++)
        {
            var intersections = new List<EnvPoint>();
            var to = ((polygon[mnp].GetEndPoint(0) + polygon[mnp].GetEndPoint(1)) * 0.5 - point).Normalize();
            var line = new EnvLine(point, point + to * d);

            Rectangle rect = SetRect(line, 0.1);
            var polyCurves = tree.Intersects(rect);
            foreach (var polyCurve in polyCurves.ToList())
            {
                var intersection = line.Intersect(polyCurve);
                if (intersection != null && !intersections.Any(s => s.DistanceTo(intersection) < GlobalTolerance.EpsilonE6))
                {
                    intersections.Add(intersection);
                }
            }

            if (intersections.Count % 2 != 0)
            {
                //точка внутри
                inCount++;
            }
            else
            {
                //точка снаружи
                outCount++;
            }
        }

        return inCount >= outCount;
    }


    /// <summary>
    /// True when the unit directions match in either sense, so opposite-running lines also count.
    /// </summary>
    private bool AreLinesCollinierParrallel(IRevitLine curve1, EnvLine curve)
    {
        EnvPoint dir1 = curve1.Direction.Normalize();
        EnvPoint dir2 = curve.Direction.Normalize();

        return dir1.IsAlmostEqualTo(dir2) || dir1.IsAlmostEqualTo(dir2.Negate());
    }

    /// <summary>
    /// Группировка кривых без обработки ошибок сопряжения.
    /// </summary>
    /// <param name="curves"></param>
    /// <returns>Возвращает список групп кривых, попавших в пересечение</returns>
    public IList<IList<Curve>> ChainCurves(IList<Curve> curves)
    {
        // Fewer than two curves gives no groups at all, so a single curve gives an empty result
        // rather than one group of one.
        if (curves.Count < 2)
            return new List<IList<Curve>>();
        // set holds the curves not yet used, and removal marks a curve as taken. The tree keeps
        // all curves and is filtered through set.Contains.
        var set = new HashSet<Curve>(curves);
        var results = new List<IList<Curve>>();
        var newCurvesSet = new List<Curve>();


        // Tree boxes are padded by 0.1, far more than the 0.003 search box, so an end lying on a
        // curve's box edge is still found.
        var tree = SetTreeFromList(curves.ToList(), 0.1);

        newCurvesSet.Add(set.First());
        set.Remove(newCurvesSet.First());
        while (set.Count > 0)
        {
            // The tail is extended first: an unused curve starting at the chain's end is appended
            // as is, and one ending there is appended reversed so it starts there.
            var lastLine = newCurvesSet.Last();
            var lastPoint = lastLine.GetEndPoint(1);

            var smallRect = SetRect(new List<XYZ> { lastPoint }, 0.003);
            var list = tree.Intersects(smallRect).Where(set.Contains).ToList();
            var found = list.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(lastPoint) < 0.003);
            if (found != null)
            {
                newCurvesSet.Add(found);
                set.Remove(found);
                continue;
            }
            found = list.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(lastPoint) < 0.003);
            if (found != null)
            {
                newCurvesSet.Add(found.CreateReversed());
                set.Remove(found);
                continue;
            }

            // Then the head: a curve ending at the chain's start is inserted in front as is, and
            // one starting there is reversed first.
            lastPoint = newCurvesSet.First().GetEndPoint(0);
            smallRect = SetRect(new List<XYZ> { lastPoint }, 0.003);
            list = tree.Intersects(smallRect).Where(set.Contains).ToList();
            found = list.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(lastPoint) < 0.003);
            if (found != null)
            {
                newCurvesSet.Insert(0, found);
                set.Remove(found);
                continue;
            }
            found = list.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(lastPoint) < 0.003);
            if (found != null)
            {
                newCurvesSet.Insert(0, found.CreateReversed());
                set.Remove(found);
                continue;
            }

            // When neither end extends, the chain is stored and a new one is seeded from a
            // remaining curve; the last chain is stored after the loop. E.g. with A (0,0)-(1,0), B
            // (2,0)-(1,0) and C (5,5)-(6,5), and A taken first, B ends at (1,0) and goes in
            // reversed, nothing meets (2,0) or (0,0), so the result is [A, B reversed], [C].
            results.Add(newCurvesSet);
            newCurvesSet = new List<Curve>();
            var next = set.First();
            newCurvesSet.Add(next);
            set.Remove(next);
        }
        results.Add(newCurvesSet);

        return results;
    }




    /// <summary>
    /// An empty list gives no groups; otherwise there is at least one. FindNextLine gets the
    /// current chain, the tree and the unused set, and a null result closes the chain.
    /// </summary>
    public IList<IList<IRevitLine>> ChainLines(IList<IRevitLine> lines)
    {
        if (!lines.Any())
            return new List<IList<IRevitLine>>();

        var set = new HashSet<IRevitLine>(lines);
        var results = new List<IList<IRevitLine>>();
        var newCurvesSet = new List<IRevitLine>();
        var tree = SetTreeFromList(lines.ToList(), 0.1);

        newCurvesSet.Add(set.First());
        set.Remove(newCurvesSet.First());
        while (set.Count > 0)
        {
            var db = FindNextLine(newCurvesSet, tree, set);
            if (db == null)
            {
                results.Add(newCurvesSet);
                if (!set.Any()) break;


                newCurvesSet = new List<IRevitLine>();
                var f = set.First();
                newCurvesSet.Add(f);
                set.Remove(f);
            }
            else
            {
                // The line from GetOrientedLine is appended when its place is End and inserted in
                // front otherwise. set holds the originals, so GetLine, not the oriented copy, is
                // what gets removed.
                var objView = db.GetOrientedLine();
                if (db.GetPlace().Equals(Place.End))
                {
                    newCurvesSet.Add(objView);
                }
                else newCurvesSet.Insert(0, objView);
                set.Remove(db.GetLine());
            }
        }
        results.Add(newCurvesSet);
        return results;
    }


    /// <summary>
    /// Gives 1 for Start with Straight and for End with Reversed; every other pairing gives 0.
    /// </summary>
    private int ToInt(Place place, Direction direction)
    {
        if (place.Equals(Place.Start) && direction.Equals(Direction.Straight)) return 1;
        if (place.Equals(Place.Start) && direction.Equals(Direction.Reversed)) return 0;
        if (place.Equals(Place.End) && direction.Equals(Direction.Straight)) return 0;
        if (place.Equals(Place.End) && direction.Equals(Direction.Reversed)) return 1;
        return 0;
    }

    /// <summary>
    /// A transaction is started only when the document isn't already modifiable, so this can run
    /// inside a caller's open transaction. With isRebar each line gets its own DirectShape,
    /// otherwise all lines share one.
    /// </summary>
    public IList<Element> CreateLineElements(Document doc, IList<IRevitLine> lines, bool isRebar = false)
    {
        IList<Element> ret;
        using (Transaction tx = new Transaction(doc))
        {
            bool flag = !doc.IsModifiable;
            if (flag) tx.Start(ResourceStrings.bct(81270182));
            if (!isRebar)
                ret = AddDirectShapeLine(doc, lines);
            else ret = lines.SelectMany(x => AddDirectShapeLine(doc, new List<IRevitLine> { x })).ToList();
            if (flag) tx.Commit();
        }
        return ret;
    }

    /// <summary>
    /// Lines with a Revit Line go into the wireframe as curves; those whose Line is null add their
    /// two end points instead. The shape is named after the first line's Id, or an empty string for
    /// no lines.
    /// </summary>
    private IList<Element> AddDirectShapeLine(Document doc, IList<IRevitLine> lines)
    {
        WireframeBuilder b = new WireframeBuilder();

        foreach (var envLine in lines)
        {
            var line = envLine.Line;
            if (line != null)
            {
                b.AddCurve(line);
            }
            else
            {
                b.AddPoint(Autodesk.Revit.DB.Point.Create(envLine.StartPoint.ToXYZ()));
                b.AddPoint(Autodesk.Revit.DB.Point.Create(envLine.EndPoint.ToXYZ()));
            }
        }
        DirectShape ds = DirectShape.CreateElement(doc, new ElementId(-2000150));
        ds.SetShape(b);
        ds.Name = lines.FirstOrDefault()?.Id.ToString() ?? string.Empty;
        return new List<Element> { ds };
    }


    /// <summary>
    /// Fewer than three lines returns the same list object. Only EnvLine entries are kept, their
    /// ends are joined, and fresh EnvLines are returned.
    /// </summary>
    public IList<IRevitLine> SimplifyLines(IList<IRevitLine> polygon)
    {
        if (polygon.Count < 3)
            return polygon;

        var env = polygon.Where(x => x is EnvLine).ToList();
        var connected = ConnectLineEnds(env);
        // The shoelace sum here counts as clockwise when positive. Counter-clockwise input is kept
        // as it is, and clockwise input is reversed by flipping each line and the order of the
        // lines.
        var reversTest = IsClockwiseLines(connected);
        if (!reversTest)
        {
            return connected.Select(x => new EnvLine(x.GetEndPoint(0), x.GetEndPoint(1))).Cast<IRevitLine>().ToList();
        }
        else
        {
            return connected.Select(x => x.CreateReversed()).Reverse().Select(x => new EnvLine(x.GetEndPoint(0), x.GetEndPoint(1))).Cast<IRevitLine>().ToList();
        }

    }

    /// <summary>
    /// Fewer than three points returns the same object; otherwise a new list, reversed when
    /// IsClockwise is false.
    /// </summary>
    public IList<EnvPoint> RemoveCollinear(IList<EnvPoint> polygon)
    {
        if (polygon.Count < 3) return polygon;
        if (!IsClockwise(polygon))
        {
            return polygon.Reverse().ToList();
        }
        else return polygon.ToList();
    }

    /// <summary>
    /// The opposite of RemoveCollinear: the list is reversed when IsClockwise is true.
    /// </summary>
    public IList<EnvPoint> RemoveCollinearItems(IList<EnvPoint> polygon)
    {
        if (polygon.Count < 3) return polygon;

        if (!IsClockwise(polygon))
        {
            return polygon.ToList();
        }
        else return polygon.Reverse().ToList();
    }

    /// <summary>
    /// Uses each line's start as a vertex. The sum of (x2−x1)(y2+y1) over the edges is twice the
    /// signed area with the opposite sign to the usual formula, and positive counts as clockwise.
    /// The square (0,0),(1,0),(1,1),(0,1) sums to −2, so it gives false.
    /// </summary>
    public bool IsClockwiseLines(IList<IRevitLine> polygon)
    {
        var p = polygon.Select(x => x.GetEndPoint(0)).ToList();
        double count = 0;
        for (int prev = 0; prev < p.Count; prev++)
        {
            int curr = prev == p.Count - 1 ? 0 : prev + 1;

            count += ((p[curr].X - p[prev].X) * (p[curr].Y + p[prev].Y));
        }

        return count > 0;
    }


    /// <summary>
    /// The same sum as IsClockwiseLines, but true when it is negative, so the square
    /// (0,0),(1,0),(1,1),(0,1), summing to −2, gives true here.
    /// </summary>
    public bool IsClockwise(IList<EnvPoint> polygon)
    {
        double count = 0;
        for (int prev = 0; prev < polygon.Count; prev++)
        {
            int curr = prev == polygon.Count - 1 ? 0 : prev + 1;

            count += ((polygon[curr].X - polygon[prev].X) * (polygon[curr].Y + polygon[prev].Y));
        }

        return count < 0;
    }

    /// <summary>
    /// Half the same signed sum, so the counter-clockwise unit square gives −1; the sign is kept.
    /// </summary>
    public double GetPolygonArea(IList<IRevitLine> polygon)
    {
        var list = polygon.Select(x => x.GetEndPoint(0)).ToList();
        double count = 0;
        for (int prev = 0; prev < list.Count; prev++)
        {
            int curr = prev == list.Count - 1 ? 0 : prev + 1;
            var pr = list[prev];
            var curr1 = list[curr];
            count += ((curr1.X - pr.X) * (curr1.Y + pr.Y));
        }
        return count * 0.5;
    }

    /// <summary>
    /// The same shoelace sum with j trailing i, made absolute: the unit square gives 1 whatever its
    /// order. Only X and Y are used.
    /// </summary>
    public double GetAbsoluteArea(IList<EnvPoint> points)
    {
        double sum = 0.0;

        for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
        {
            sum += (points[i].X - points[j].X) * (points[i].Y + points[j].Y);
        }
        return Math.Abs(sum * 0.5);
    }

    /// <summary>
    /// Lines whose Line is null are left out.
    /// </summary>
    private IList<Curve> ToCurves(IList<IRevitLine> lines)
    {
        return lines.Select(x => x.Line).Where(x => x != null).Cast<Curve>().ToList();
    }

    /// <summary>
    /// CurveLoop.Append needs each curve to begin where the previous one ends, so the list must
    /// already be chained and oriented.
    /// </summary>
    private CurveLoop ConvertTo(IList<Curve> curveList)
    {
        var loop = new CurveLoop();
        for (int j = 0; j < curveList.Count; j++)
        {
            Curve edge = curveList[j];
            loop.Append(edge);
        }
        return loop;
    }

    /// <summary>
    /// Lines shorter than 1e-9 are dropped and the ends are joined. The lines come back as they are
    /// when IsClockwiseLines is true; otherwise each is reversed and their order reversed, so a
    /// simple closed loop always comes out with a positive sum. The else branch is lazy.
    /// </summary>
    public IEnumerable<IRevitLine> GetOrientedLines(IList<IRevitLine> lines)
    {
        var lns = lines.Where(x => x.Length >= 1e-9).ToList();
        var connected = ConnectLineEnds(lns);
        var res1 = IsClockwiseLines(connected);
        if (res1)
        {
            IEnumerable<EnvLine> env = connected.Select(x => new EnvLine(x.GetEndPoint(0), x.GetEndPoint(1))).ToList();

            return env;
        }
        else
        {
            var env = connected.Select(x => x.CreateReversed()).Select(x => new EnvLine(x.GetEndPoint(0), x.GetEndPoint(1))).Reverse();

            return env;
        }
    }

    /// <summary>
    /// Null faces are removed before building. All faces go into one connected face set opened with
    /// the solid flag set; AnyGeometry with Salvage lets the builder fall back to whatever it can
    /// make.
    /// </summary>
    public GeometryObject BuildTessellatedGeometry(List<TessellatedFace> faces, ElementId graphicsStyleId)
    {
        var shapeBuilder = new TessellatedShapeBuilder();
        faces = faces.Where(x => x != null).ToList();
        shapeBuilder.OpenConnectedFaceSet(true);
        faces.ForEach(shapeBuilder.AddFace);
        shapeBuilder.CloseConnectedFaceSet();
        shapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        shapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        if (!graphicsStyleId.Equals(ElementId.InvalidElementId))
        {
            shapeBuilder.GraphicsStyleId = graphicsStyleId;
        }
        shapeBuilder.Build();
        TessellatedShapeBuilderResult result = shapeBuilder.GetBuildResult();
        // First throws on an empty result, and the catch turns that into null, which callers treat
        // as a failed build.
        try
        {
            return result.GetGeometricalObjects().First();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns null when IsAllGood is false; null entries are filtered out before SetShape.
    /// </summary>
    public DirectShape CreateDirectShape(Document doc, List<GeometryObject> solids)
    {
        if (!solids.IsAllGood()) return null;
        ElementId categoryId = new ElementId(-2000151);
        DirectShape ds = DirectShape.CreateElement(doc, categoryId);
        ds.SetShape(solids.Where(x => x is not null).ToList());
        return ds;
    }

    #endregion

    /// <summary>
    /// Direction is ignored: each end of curve only needs to lie within 1e-05 of either end of
    /// curve1.
    /// </summary>
    public bool AreSameSegment(IRevitLine curve, IRevitLine curve1)
    {
        IEnumerable<EnvPoint> points = Enumerable.Range(0, 2).Select(curve.GetEndPoint);
        var points1 = Enumerable.Range(0, 2).Select(curve1.GetEndPoint);
        return points.All(x => points1.Any(p => p.DistanceTo(x) < 1e-05));
    }

    /// <summary>
    /// Each triangle's points are multiplied by scale, about the origin. When the tessellated build
    /// fails, a one-facet TopographySurface is tried, with a parameter set to the triangle Id. A
    /// failure there is swallowed, so that triangle adds no id, and ret keeps only successful
    /// triangles.
    /// </summary>
    public IList<ElementId> CreateTriangleShapes(Document doc, IList<ITriangle> triangles,
        double scale = 1)
    {
        bool flag = false;
        using (Transaction tx = new Transaction(doc))
        {
            if (!doc.IsModifiable)
            {
                tx.Start(ResourceStrings.bct(81280183));
                flag = true;
            }
            var ret = new List<ElementId>();
            triangles.Select(t =>
                new SurfaceTriangle(t.Points.Select(x => scale * x).ToList(), t.Id)).ToList().ForEach(t =>
            {
                GeometryObject go = BuildTessellatedGeometry(new List<TessellatedFace>
                {
                    new TessellatedFace(t.Points.ToList().ConvertAll(c => c.ToXYZ()),
                        ElementId.InvalidElementId)
                }, ElementId.InvalidElementId);
                if (go == null)
                {
                    try
                    {
                        TopographySurface topo = TopographySurface.Create(doc, t.Points.ToList().ConvertAll(x => x.ToXYZ()), new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2) });
                        var parameter = topo.get_Parameter((BuiltInParameter)(-1006900));
                        parameter?.Set(t.Id.ToString());
                        ret.Add(topo.Id);

                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    return;
                }
                DirectShape ds = CreateDirectShape(doc, new List<GeometryObject> { go });
                ds.Name = t.Id.ToString();
                ret.Add(ds.Id);
            });
            // Regenerate runs before the commit so the new elements' geometry is current; it runs
            // even when the caller owns the transaction.
            doc.Regenerate();
            if (flag) tx.Commit();
            return ret;
        }
    }

    /// <summary>
    /// Each border becomes two triangles, (0,1,2) and (0,2,3), sharing the diagonal 0–2, so Points
    /// must hold four corners in order around the quad. When the build fails, a DirectShape of the
    /// bare points is tried instead, and its failure is ignored.
    /// </summary>
    public void CreateVerticalBorders(Document doc, IEnumerable<IVerticalBorder> vBorders)
    {
        using (Transaction tx = new Transaction(doc))
        {
            bool flag = false;
            if (!doc.IsModifiable)
            {
                tx.Start(ResourceStrings.bct(81280183));
                flag = true;
            }
            vBorders.ToList().ForEach(x =>
            {
                GeometryObject go = BuildTessellatedGeometry(new List<TessellatedFace>
                {
                    new TessellatedFace(
                        new List<XYZ>
                        {
                            x.Points[0].ToXYZ(),
                            x.Points[1].ToXYZ(),
                            x.Points[2].ToXYZ()
                        }, ElementId.InvalidElementId),
                    new TessellatedFace(
                        new List<XYZ>
                        {
                            x.Points[0].ToXYZ(),
                            x.Points[2].ToXYZ(),
                            x.Points[3].ToXYZ()
                        }, ElementId.InvalidElementId)
                }, ElementId.InvalidElementId);
                if (go == null)
                {
                    try
                    {
                        GeometryObject[] points = x.Points.Select(p => p.ToXYZ()).Select(Autodesk.Revit.DB.Point.Create).ToList().Cast<GeometryObject>().ToArray();
                        CreateDirectShape(doc, points.ToList()).Name = x.Id.ToString();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    return;
                }
                DirectShape ds = CreateDirectShape(doc, new List<GeometryObject> { go });
                ds.Name = x.Id.ToString();
            });
            if (flag) tx.Commit();
        }
    }

    /// <summary>
    /// Lines are tessellated and flattened to Z 0, and at most the first 11 points are tested. A
    /// strict majority is needed, so ties and empty input give false.
    /// </summary>
    public bool IsInsideLineSet(RTree<IRevitLine> tree, IList<IRevitLine> lines)
    {
        var points = lines.SelectMany(x => x.Tessellate()).Select(p => EnvPointWithElevation(p, 0d)).ToList();
        var results = points.GetRange(0, Math.Min(points.Count, 11)).Select(p => IsPointInRegion(p, tree)).ToList();
        int inCount = results.Count(r => r);
        int outCount = results.Count - inCount;
        return inCount > outCount;
    }

    /// <summary>
    /// A point that IsPointOnLines accepts counts as outside; otherwise up to 11 rays vote.
    /// </summary>
    private bool IsPointInRegion(EnvPoint point, RTree<IRevitLine> tree)
    {
        if (IsPointOnLines(point, tree))
        {
            return false;
        }
        return IsPointInsideLines(point, tree, 11);
    }

    /// <summary>
    /// Each curve is boxed by its tessellated points, padded by offset on all six sides.
    /// </summary>
    private RTree<Curve> SetTreeFromList(IList<Curve> curves, double offset)
    {
        var tree = new RTree<Curve>();
        foreach (Curve curve in curves)
        {
            Rectangle rect = SetRect(curve, offset);
            tree.Add(rect, curve);
        }
        return tree;
    }

    private RTree<IRevitLine> SetTreeFromList(List<IRevitLine> lines, double offset)
    {
        var tree = new RTree<IRevitLine>();
        foreach (IRevitLine line in lines)
        {
            Rectangle rect = SetRect(line, offset);
            tree.Add(rect, line);
        }
        return tree;
    }

    private Rectangle SetRect(Curve curve, double offset)
    {
        IList<XYZ> points = curve.Tessellate();
        return SetRect(points, offset);
    }

    private Rectangle SetRect(IRevitLine line, double offset)
    {
        IList<EnvPoint> points = line.Tessellate();
        return SetRect(points, offset);
    }

    /// <summary>
    /// The box spans X, Y and Z, and its bounds are cast to float, so large coordinates lose
    /// precision; the padding absorbs small rounding.
    /// </summary>
    private Rectangle SetRect(IList<XYZ> points, double offset)
    {
        double minX = points.Min(p => p.X) - offset;
        double maxX = points.Max(p => p.X) + offset;
        double minY = points.Min(p => p.Y) - offset;
        double maxY = points.Max(p => p.Y) + offset;
        double minZ = points.Min(p => p.Z) - offset;
        double maxZ = points.Max(p => p.Z) + offset;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private Rectangle SetRect(IList<EnvPoint> points, double offset)
    {
        double minX = points.Min(p => p.X) - offset;
        double maxX = points.Max(p => p.X) + offset;
        double minY = points.Min(p => p.Y) - offset;
        double maxY = points.Max(p => p.Y) + offset;
        double minZ = points.Min(p => p.Z) - offset;
        double maxZ = points.Max(p => p.Z) + offset;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    /// <summary>
    /// Works on a copy, wrapping from last to first. A curve whose end misses the next start by
    /// 1e-05 or more is replaced by a straight line from its own start to that next start. E.g. A
    /// (0,0)-(1,0) followed by B (1.1,0)-(1.1,1) turns A into (0,0)-(1.1,0), and an arc treated
    /// this way becomes a chord.
    /// </summary>
    public List<Curve> ConnectCurveEnds(IList<Curve> curves)
    {
        var result = new List<Curve>(curves);
        for (int i = 0; i < result.Count; i++)
        {
            Curve curve = result[i];
            XYZ end = curve.GetEndPoint(1);
            int next = i == result.Count - 1 ? 0 : i + 1;
            XYZ nextStart = result[next].GetEndPoint(0);
            if (!(nextStart.DistanceTo(end) < 1e-05))
            {
                var line = new EnvLine(curve.GetEndPoint(0).ToEnvPoint(), nextStart.ToEnvPoint());
                result[i] = line.Line;
            }
        }
        return result;
    }

    /// <summary>
    /// The chained contour's lines, each with whether it runs against the walk (its end, not its start, meets the
    /// previous line), so that turned they start where the previous one ends.
    /// </summary>
    public IList<(IRevitLine Line, bool IsClockwise)> OrientContour(IList<IRevitLine> contour)
    {
        var result = new List<(IRevitLine Line, bool IsClockwise)>();
        for (int i = 0; i < contour.Count; i++)
        {
            IRevitLine line = contour[i];
            bool reversed;
            if (i == 0)
            {
                // The first line runs against the walk when its start, not its end, meets the second line.
                IRevitLine next = contour.Count > 1 ? contour[1] : line;
                reversed = contour.Count > 1 && Math.Min(next.StartPoint.DistanceTo(line.StartPoint), next.EndPoint.DistanceTo(line.StartPoint)) <
                    Math.Min(next.StartPoint.DistanceTo(line.EndPoint), next.EndPoint.DistanceTo(line.EndPoint));
            }
            else
            {
                // A later line is reversed when its end is nearer than its start to where the
                // previous line, as turned, ends. E.g. after (0,0)-(1,0) ends at (1,0), the line
                // (2,0)-(1,0) has its end 0 away against its start 1, so it is reversed. A
                // single-line contour gives false.
                var previous = result[i - 1];
                EnvPoint previousEnd = previous.IsClockwise ? previous.Line.StartPoint : previous.Line.EndPoint;
                reversed = line.EndPoint.DistanceTo(previousEnd) < line.StartPoint.DistanceTo(previousEnd);
            }
            result.Add((line, reversed));
        }
        return result;
    }

    /// <summary>
    /// The same gap closing as ConnectCurveEnds: a line whose end misses the next start gets a new
    /// EnvLine from its start to that start.
    /// </summary>
    public IList<IRevitLine> ConnectLineEnds(IList<IRevitLine> lines)
    {
        var result = new List<IRevitLine>(lines);
        for (int i = 0; i < result.Count; i++)
        {
            IRevitLine line = result[i];
            EnvPoint end = line.GetEndPoint(1);
            int next = i == result.Count - 1 ? 0 : i + 1;
            EnvPoint nextStart = result[next].GetEndPoint(0);
            if (!(nextStart.DistanceTo(end) < 1e-05))
            {
                result[i] = new EnvLine(line.GetEndPoint(0), nextStart);
            }
        }
        return result;
    }

    /// <summary>
    /// Compares unit directions from first to second and from first to third, in either sense.
    /// </summary>
    public bool AreCollinear(EnvPoint first, EnvPoint second, EnvPoint third)
    {
        EnvPoint dir1 = (second - first).Normalize();
        EnvPoint dir2 = (third - first).Normalize();
        return dir1.IsAlmostEqualTo(dir2) || dir1.IsAlmostEqualTo(dir2.Negate());
    }

    /// <summary>
    /// A null line is ignored. NewDetailCurve needs an open transaction and an active view that
    /// accepts detail curves.
    /// </summary>
    public void CreateDetailLine(Document doc, Line line)
    {
        if (line == null)
        {
            return;
        }
        doc.Create.NewDetailCurve(doc.ActiveView, line);
    }

    /// <summary>
    /// The first two points plus the first later point not collinear with them. E.g.
    /// (0,0),(1,0),(2,0),(1,1) gives (0,0),(1,0),(1,1); an empty list comes back for fewer than
    /// three points or when all are collinear.
    /// </summary>
    public IList<EnvPoint> GetTriangleVertices(IList<EnvPoint> points)
    {
        if (points.Count < 3)
        {
            return new List<EnvPoint>();
        }
        var start = points[0];
        var end = points[1];
        EnvPoint third = points.Where((p, i) => i > 1).FirstOrDefault(p => !AreCollinear(start, end, p));
        if (third == null)
        {
            return new List<EnvPoint>();
        }
        return new List<EnvPoint> { start, end, third };
    }

    /// <summary>
    /// Wraps from the last line to the first; an empty list gives true.
    /// </summary>
    public bool IsClosedLoop(IList<IRevitLine> lines)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            int next = i == lines.Count - 1 ? 0 : i + 1;
            EnvPoint end = lines[i].GetEndPoint(1);
            EnvPoint nextStart = lines[next].GetEndPoint(0);
            if (end.DistanceTo(nextStart) > 1e-05)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same sum and sign as IsClockwiseLines; a zero sum, as for a degenerate loop, counts as
    /// counter-clockwise.
    /// </summary>
    public WindingOrder GetWindingOrder(IList<IRevitLine> polygon)
    {
        var p = polygon.Select(x => x.GetEndPoint(0)).ToList();
        double count = 0;
        for (int prev = 0; prev < p.Count; prev++)
        {
            int curr = prev == p.Count - 1 ? 0 : prev + 1;

            count += ((p[curr].X - p[prev].X) * (p[curr].Y + p[prev].Y));
        }

        if (!(count > 0))
        {
            return WindingOrder.CounterClockwise;
        }
        return WindingOrder.Clockwise;
    }

    /// <summary>
    /// All triangles go into one DirectShape, skipping those that fail IsAllGood or the build. No
    /// transaction is opened here, so the caller must already have one.
    /// </summary>
    public ElementId CreateMeshShape(Document doc, IList<ITriangle> triangles)
    {
        List<GeometryObject> geometry = triangles.Select(CreateTriangleGeometry).Where(x => x != null).ToList();
        DirectShape ds = DirectShape.CreateElement(doc, new ElementId(-2000151));
        ds.SetShape(geometry);
        return ds.Id;
    }

    /// <summary>
    /// A null triangle or null Points gives an empty list, which is then passed to IsAllGood.
    /// </summary>
    private GeometryObject CreateTriangleGeometry(ITriangle triangle)
    {
        List<XYZ> points = triangle?.Points?.Select(p => p.ToXYZ()).ToList() ?? new List<XYZ>();
        if (!points.IsAllGood())
        {
            return null;
        }
        return BuildTessellatedGeometry(new List<TessellatedFace>
        {
            new TessellatedFace(points, ElementId.InvalidElementId)
        }, ElementId.InvalidElementId);
    }
}
