/*
 * Geometry helpers for a Revit terrain tool. They take downward faces and border edges from
 * elements and flatten curves onto one elevation. They also test whether a point lies inside a set
 * of boundary segments, chain loose segments into loops, and find the winding direction of a loop.
 * The methods share a pattern: each segment is stored in an RTree under a slightly padded box, and
 * the tree is then queried for segments near a point or a ray. Winding fixes run MergeEnds first
 * and then the shoelace-style sum. Results are drawn as DirectShape elements. Closeness tolerances
 * are mostly 0.1 or 0.5 model units.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using EnvTopo.Entities;
using EnvTopo.Entities.EarClipperNS;
using EnvTopo.Entities.RectangleCreatorNS;
using EnvTopo.GeometryEntities;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using EnvTopo.IoC;
using RTree;
using Rectangle = RTree.Rectangle;

namespace EnvTopo.Tools
{
    /// <summary>
    /// Has no fields, so each call depends only on its arguments and on the IRectangleCreator
    /// resolved from IoCContainer.
    /// </summary>
    public class GeomUtils
    {
        /// <summary>
        /// Only the top-level Solid objects of the element's geometry are checked. Each face is
        /// judged by its normal at UV(0,0), so a curved face counts by that one point. A face is
        /// kept when that normal's dot with -Z exceeds 0.5, i.e. it tilts less than 60 degrees from
        /// straight down. For example, (0,0,-1) gives 1 and is kept, (0,0.8,-0.6) gives 0.6 and is
        /// kept, and (0,0.9,-0.43) gives 0.43 and is dropped.
        /// </summary>
        public IEnumerable<Face> GetBottomFaces(Element elem)
        {
            var geoConfig = new Options();
            var geoElement = elem.get_Geometry(geoConfig);
            IEnumerable<Solid> solids = geoElement.Where(x => x is Solid).Cast<Solid>();
            return solids.Where(x => x != null).SelectMany(s => s.Faces.Cast<Face>()).Where(x => x.ComputeNormal(new UV(0, 0)).DotProduct(XYZ.BasisZ.Negate()) > 0.5);
        }

        /// <summary>
        /// Uses each element's model bounding box (null view). Max throws on an empty list.
        /// </summary>
        public double GetTopElevation(IList<Element> elems)
        {
            return elems.Select(x => x.get_BoundingBox(null)).Max(s => s.Max.Z);
        }

        /// <summary>
        /// Mirrors GetTopElevation with the box minimum. It also throws on an empty list.
        /// </summary>
        public double GetMinElevation(IList<Element> elems)
        {
            return elems.Select(x => x.get_BoundingBox(null)).Min(s => s.Min.Z);
        }

        /// <summary>
        /// Runs every edge of every loop of the given faces through a filter.
        /// </summary>
        public IEnumerable<Edge> GetBorderEdges(IList<Face> faces)
        {
            return faces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).Where(EdgeIsOnBorder);

            // An edge is kept when exactly one of its two adjacent faces is in the list. An edge
            // shared by two listed faces is an inner seam and is dropped.
            bool EdgeIsOnBorder(Edge edge)
            {
                return Enumerable.Range(0, 2).Select(edge.GetFace).Count(faces.Contains) == 1;
            }
        }

        /// <summary>
        /// Returns the first Mesh in the surface geometry, or null when there is none.
        /// </summary>
        public Mesh GetTopoMesh(TopographySurface topo)
        {
            var geoConfig = new Options();
            var geoElement = topo.get_Geometry(geoConfig);
            return (Mesh) geoElement.FirstOrDefault(x => x is Mesh);
        }

        /// <summary>
        /// Each edge is tessellated, every point is moved to the given Z, and an open HermiteSpline
        /// is fitted through the points. The result is lazy and rebuilds the splines on each
        /// enumeration.
        /// </summary>
        public IEnumerable<Curve> FlatEdges(IEnumerable<Edge> edges, double elevation = 0d)
        {
            return edges.Select(s =>
            {
                return s.Tessellate();
            }).Select(s => SetElevation(s, elevation))
                .Select(s => HermiteSpline.Create(s.ToList(), false));
        }

        /// <summary>
        /// A Line is rebuilt as a bound line from its first two tessellation points. Any other
        /// curve becomes an open Hermite spline through its flattened points.
        /// </summary>
        public Curve FlatCurve(Curve curve, double elevation = 0d)
        {
            var points = curve.Tessellate().Select(s => SetElevation(s, elevation)).ToList();
            if (curve is Autodesk.Revit.DB.Line)
                return Autodesk.Revit.DB.Line.CreateBound(points[0], points[1]);
            return HermiteSpline.Create(points.ToList(), false);
        }

        /// <summary>
        /// Keeps only the first two tessellation points. It returns null when the flattened length
        /// is under 0.1, so a segment of exactly 0.1 survives here but not in FlatEnvLine. For
        /// example, (0,0,5)-(0.05,0,0) flattens to length 0.05 and yields null.
        /// </summary>
        public EnvLine FlatCurveRevitLine(EnvLine curve, double elevation = 0d)
        {
            var points = curve.Tessellate().Select(s => SetElevation(s, elevation)).ToList();
            if (points[0].DistanceTo(points[1]) < 0.1)
                return null;
            return new EnvLine(points[0], points[1]);
        }

        /// <summary>
        /// Same as FlatCurveRevitLine except that the null cutoff includes 0.1 itself.
        /// </summary>
        public EnvLine FlatEnvLine(EnvLine curve, double elevation = 0d)
        {
            List<EnvPoint> points = curve.Tessellate().Select(s => SetElevation(s, elevation)).ToList();
            if (points[0].DistanceTo(points[1]) <= 0.1)
                return null;
            return new EnvLine(points[0], points[1]);
        }

        public XYZ SetElevation(XYZ point, double elevation = 0d)
        {
            return new XYZ(point.X, point.Y, elevation);
        }

        public EnvPoint SetElevation(EnvPoint point, double elevation = 0d)
        {
            return new EnvPoint(point.X, point.Y, elevation);
        }

        /// <summary>
        /// Lazy: the points are rebuilt every time the sequence is enumerated.
        /// </summary>
        public IEnumerable<XYZ> SetElevation(IEnumerable<XYZ> pointList, double elevation = 0d)
        {
            return pointList.Select(s => SetElevation(s, elevation));
        }

        /// <summary>
        /// Casts one ray per boundary curve, from the point through that curve's midpoint. Each ray
        /// votes inside when it meets an odd number of distinct points on the boundary. The
        /// majority wins, and a tie counts as inside, so an empty list returns true. Each ray calls
        /// Intersect against every curve, so the cost grows with the square of the curve count.
        /// </summary>
        public bool IsPointInsideBoundariesFullCheck(XYZ point, List<Curve> boundaryList)
        {
            List<bool> listResults = new List<bool>();
            foreach (var curve in boundaryList)
            {
                var interList = new List<XYZ>();
                // With normalized set to true, parameter 0.5 is the middle of the curve's
                // parameter range.
                XYZ interproject = curve.Evaluate(0.5, true);
                // A point within 0.1 of a midpoint is treated as lying on the boundary and votes
                // inside without casting a ray.
                if (interproject.DistanceTo(point) < 0.1)
                {
                    listResults.Add(true);
                    continue;
                }
                // The ray ends 100000 units from the point, so crossings farther away are not
                // counted.
                Line line = Line.CreateBound(point, point + (interproject - point).Normalize() * 100000);
                for (int i = 0; i < boundaryList.Count; i++)
                {
                    var possibleIntersectionCurve = boundaryList[i];
                    // The target curve contributes its midpoint directly, without the 0.1
                    // duplicate check, so it is counted even if Intersect would miss it.
                    if (possibleIntersectionCurve == curve)
                    {
                        interList.Add(interproject);
                        continue;
                    }

                    var interres = line.Intersect(possibleIntersectionCurve, out var rezult);
                    if (interres == SetComparisonResult.Overlap)
                    {
                        for (int j = 0; j < rezult.Size; j++)
                        {
                            var interPoint = rezult.get_Item(j).XYZPoint;
                            // A hit is skipped when it is within 0.1 of one already found, as when
                            // the ray passes a shared vertex. It is also skipped when projecting
                            // it back onto the curve does not return the same point.
                            if (interList.Any(x => x.DistanceTo(interPoint) < 0.1) == false && possibleIntersectionCurve.Project(interPoint).XYZPoint.IsAlmostEqualTo(interPoint))
                                interList.Add(interPoint);
                        }
                    }
                }

                listResults.Add(interList.Count % 2 > 0);
            }
            var inCount = listResults.Count(x => x);
            var outCount = listResults.Count - inCount;
            // Example: votes in, in, out give 2 >= 1, so the point is inside.
            return inCount >= outCount;
        }

        /// <summary>
        /// Even-odd crossing test in the XY plane; Z is ignored. j trails i, so edge (j,i) also
        /// covers the closing edge from the last vertex to the first. The half-open Y test counts a
        /// vertex on the scan line once and guarantees the two Ys differ before dividing. Example:
        /// square (0,0),(2,0),(2,2),(0,2) with test (1,1). Edge (0,2)-(0,0) crosses y=1 at x=0 &lt;
        /// 1 and toggles; edge (2,0)-(2,2) crosses at x=2, which does not. The result is true.
        /// </summary>
        public bool IsPointInPolygon4(IList<XYZ> polygon, XYZ testPoint)
        {
            bool result = false;
            var j = polygon.Count() - 1;
            for (var i = 0; i < polygon.Count(); i++)
            {
                if (polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y || polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)
                {
                    if (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < testPoint.X)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }

        /// <summary>
        /// An empty list returns false. At most count rays are cast, one per leading boundary line.
        /// Each ray points away from that line's midpoint and is as long as GetLength(lines). Hits
        /// within 0.1 of each other are merged, an odd number of hits votes inside, and a tie
        /// counts as inside.
        /// </summary>
        public bool IsPointInsideBoundariesFullChecks(EnvPoint point, IList<EnvLine> boundaryList, int count)
        {
            if (!boundaryList.Any())
                return false;
            var boundaryCount = Math.Min(boundaryList.Count, count);
            var inside = 0;
            var outside = 0;
            var dist = GetLength(boundaryList);
            for (int i = 0; i < boundaryCount; i++)
            {
                var point2 = (0.5 * (boundaryList[i].GetEndPoint(0) + boundaryList[i].GetEndPoint(1)) - point).Normalize();
                var line = new EnvLine(point, point + point2.Negate() * dist);

                var interList = new List<EnvPoint>();
                for (int j = 0; j < boundaryList.Count; j++)
                {
                    var currentEnvLine = boundaryList[j];
                    var interRes = line.Intersect(currentEnvLine);
                    if (interRes == null)
                        continue;
                    if (interList.Any(x => x.DistanceTo(interRes) < 0.1) == false)
                        interList.Add(interRes);
                }

                if (interList.Count % 2 != 0)
                    inside++;
                else
                    outside++;
            }
            return inside >= outside;
        }

        /// <summary>
        /// Array overload of the same even-odd test.
        /// </summary>
        public bool IsPointInPolygon4(XYZ[] polygon, XYZ testPoint)
        {
            bool result = false;
            var j = polygon.Count() - 1;
            for (var i = 0; i < polygon.Count(); i++)
            {
                if (polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y || polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)
                {
                    if (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < testPoint.X)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }

        /// <summary>
        /// Pulls every curve out of the tree by querying with the tree's own bounds, then casts a
        /// ray toward the midpoint of each of the first count curves. The ray is long enough, via
        /// GetLength, to leave the whole tree. The default of 11 is odd, so ties cannot occur once
        /// at least 11 curves exist.
        /// </summary>
        public bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curvesTree, int count = 11)
        {
            var boundaryList = curvesTree.Contains(curvesTree.getBounds()).ToList();
            var boundaryCount = Math.Min(count, boundaryList.Count);
            var inside = 0;
            var outside = 0;
            var dist = this.GetLength(curvesTree, new EnvPoint(point));
            for (int i = 0; i < boundaryCount; i++)
            {
                var result = new List<XYZ>();
                var point2 = (boundaryList[i].GetEndPoint(0) + boundaryList[i].GetEndPoint(1)) * 0.5;
                var line = Autodesk.Revit.DB.Line.CreateBound(point, point + (point2 - point).Normalize() * dist);

                // Only curves whose stored box meets the ray's box, padded by 0.1, are
                // intersected. This keeps each ray's work to the nearby curves.
                var bounds = GetRectangleFromCurve(line, 0.1);
                
                foreach (var currentCurve in curvesTree.Intersects(bounds).ToList())
                {
                    var interRes = line.Intersect(currentCurve, out var interRezult);
                    // Only an Overlap result fills interRezult with intersection points.
                    if (!interRes.Equals(SetComparisonResult.Overlap)) 
                        continue;
                    for (int j = 0; j < interRezult.Size; j++)
                    {
                        var interPoint = interRezult.get_Item(j).XYZPoint;
                        if (interPoint == null)
                            continue;
                        if (result.Any(x => x.DistanceTo(interPoint) < 0.1) == false)
                            result.Add(interPoint);
                    }
                }

                if (result.Count % 2 != 0)
                    inside++;
                else
                    outside++;
            }
            return inside >= outside;
        }

        /// <summary>
        /// Dimension 0 of the bounds is used as X and dimension 1 as Y. The diagonal uses both
        /// extents, each plus 1, so their order does not matter. The result is the larger of twice
        /// the distance to the farthest corner (corners taken at Z 0) and twice the diagonal, so a
        /// ray from the point clears every box edge. Example: bounds X 0..9, Y 0..3, point (0,0).
        /// The diagonal gives 2*sqrt(10²+4²) ≈ 21.5 and the corner gives 2*sqrt(90) ≈ 19.0, so the
        /// result is 21.5.
        /// </summary>
        private double GetLength<T>(RTree<T> tree, EnvPoint envPoint)
        {
            var bounds = tree.getBounds();
            var minx = bounds.get(1).Value.min;
            var maxx = bounds.get(1).Value.max;
            var maxX = bounds.get(1).Value.max - bounds.get(1).Value.min + 1;
            var xlength = bounds.get(0).Value.max;
            var xlength2 = bounds.get(0).Value.min;
            var maxY = bounds.get(0).Value.max - bounds.get(0).Value.min + 1;
            var twoSidesDiagDist = 2 * Math.Sqrt(maxX * maxX + maxY * maxY);
            var vertexList = new List<EnvPoint>()
            {
                new EnvPoint(xlength, minx, 0),
                new EnvPoint(xlength, maxx, 0),
                new EnvPoint(xlength2, maxx, 0),
                new EnvPoint(xlength2, minx, 0),
            };
            var maxLength = vertexList.Max(s => s.DistanceTo(envPoint));
            return Math.Max(2 * maxLength, twoSidesDiagDist);
        }

        /// <summary>
        /// Builds a rectangle around all endpoints, padded by 0.5, and returns twice its diagonal
        /// with 1 added to each extent. Unlike the tree overload, it does not depend on the test
        /// point. Example: padded extents 4 and 3 give 2*sqrt(5²+4²) ≈ 12.8.
        /// </summary>
        private double GetLength(IList<EnvLine> lines)
        {
            var little = lines.SelectMany(s =>
            {
                return Enumerable.Range(0, 2).Select(s.GetEndPoint);
            }).ToList();
            var bounds = IoCContainer.MainResolve<IRectangleCreator>().GetRectangle(little, 0.5, false);
            var maxX = bounds.get(1).Value.max - bounds.get(1).Value.min + 1;
            var maxY = bounds.get(0).Value.max - bounds.get(0).Value.min + 1;
            return 2 * Math.Sqrt(maxX * maxX + maxY * maxY);
        }

        /// <summary>
        /// EnvLine version of the tree-based ray vote. EnvLine.Intersect returns the single hit
        /// point or null. The ray points toward each sampled line's midpoint, duplicate hits within
        /// 0.1 are merged, an odd count votes inside, and a tie counts as inside.
        /// </summary>
        public bool IsPointInsideBoundaries(EnvPoint point, RTree<EnvLine> linesTree, int count = 11)
        {
            var boundaryList = linesTree.Contains(linesTree.getBounds()).ToList();
            var boundaryCount = Math.Min(count, boundaryList.Count);
            var inside = 0;
            var outside = 0;
            var dist = this.GetLength(linesTree, point);
            for (int i = 0; i < boundaryCount; i++)
            {
                var result = new List<EnvPoint>();
                var point2 = ((boundaryList[i].GetEndPoint(0) + boundaryList[i].GetEndPoint(1)) * 0.5 - point).Normalize();
                var line = new EnvLine(point, point + point2 * dist);
                var bounds = GetRectangleFromEnvLine(line, 0.1);
                
                foreach (var currentEnvLine in linesTree.Intersects(bounds).ToList())
                {
                    var interPoint = line.Intersect(currentEnvLine);
                    if (interPoint == null)
                        continue;
                    if (result.Any(x => x.DistanceTo(interPoint) < 0.1) == false)
                        result.Add(interPoint);
                }

                if (result.Count % 2 != 0)
                    inside++;
                else
                    outside++;
            }
            return inside >= outside;
        }

        /// <summary>
        /// Builds a tree from the lines with 0.5 padding and delegates to it. The default of 10
        /// rays is even, so a 5-5 split is possible and counts as inside.
        /// </summary>
        public bool IsPointInsideBoundaries(EnvPoint point, IList<EnvLine> lines, int count = 10)
        {
            var rTree = IoCContainer.MainResolve<IRectangleCreator>().GetTree(lines, 0.5);
            return IsPointInsideBoundaries(point, rTree, count);
        }

        /// <summary>
        /// Chains loose curves into runs by joining endpoints that lie within 0.5 of each other.
        /// Fewer than two curves give an empty result, so a single curve is dropped. A run first
        /// grows at its tail and then at its head, reversing curves as needed. When neither end can
        /// grow, the run is stored and a new one starts from any curve still unused. Runs are not
        /// checked for closure.
        /// </summary>
        public IList<IList<Curve>> OrderCurves2(IList<Curve> iniCurves)
        {
            if (iniCurves.Count < 2)
            {
                return new List<IList<Curve>>();
            }

            HashSet<Curve> edges = new HashSet<Curve>(iniCurves);
            var result = new List<IList<Curve>>();
            IList<Curve> curves = new List<Curve>();
            var rTree = CreateRtreeFromCurves(iniCurves.ToList(), 0.1);
            // The seed is whatever curve the HashSet yields first.
            curves.Add(edges.First());
            edges.Remove(curves.First());

            while (edges.Count > 0)
            {
                XYZ point = curves.Last().GetEndPoint(1);
                // The search box is padded by 0.5 around the end point, matching the 0.5 distance
                // test, so no curve that passes that test is left out.
                Rectangle bounds = GetRectangleFromPoints(new List<XYZ>() { point }, 0.5);
                var temp = rTree.Intersects(bounds).Where(edges.Contains).ToList();
                // Example: the tail ends at (1,0). A curve (1,0)-(2,0) is appended as is, while
                // (2,0)-(1,0) fails this test and is appended reversed by the next branch.
                var cur = temp.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 0.5);
                if (cur != null)
                {
                    curves.Add(cur);
                    edges.Remove(cur);
                }
                else
                {
                    cur = temp.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 0.5);
                    if (cur != null)
                    {
                        // A reversed copy goes into the run, but the original is removed from
                        // edges, because the set and the tree hold the originals.
                        curves.Add(cur.CreateReversed());
                        edges.Remove(cur);
                    }
                    else
                    {
                        point = curves.First().GetEndPoint(0);
                        bounds = GetRectangleFromPoints(new List<XYZ>() { point }, 0.5);
                        temp = rTree.Intersects(bounds).Where(edges.Contains).ToList();
                        cur = temp.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 0.5);
                        if (cur != null)
                        {
                            // The head is tried only after the tail fails. A curve that ends at
                            // the run's start is prepended unchanged.
                            curves.Insert(0, cur);
                            edges.Remove(cur);
                        }
                        else
                        {
                            cur = temp.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 0.5);
                            if (cur != null)
                            {
                                curves.Insert(0, cur.CreateReversed());
                                edges.Remove(cur);
                            }
                            else
                            {
                                // Neither end can grow, so the run is stored and the next unused
                                // curve seeds a new run.
                                result.Add(curves);
                                curves = new List<Curve>();
                                var edge = edges.First();
                                curves.Add(edge);
                                edges.Remove(edge);
                            }
                        }
                    }
                }
            }

            result.Add(curves);
            return result;
        }

        /// <summary>
        /// Like OrderCurves2, but a single line still yields one run, and GetCurveToAdd picks the
        /// closest candidate across both ends and both orientations. The join distance there is 0.1
        /// instead of 0.5.
        /// </summary>
        public IList<IList<EnvLine>> OrderCurvesEnvLine(IList<EnvLine> iniCurves)
        {
            if (!iniCurves.Any())
            {
                return new List<IList<EnvLine>>();
            }
            var result = new List<IList<EnvLine>>();
            HashSet<EnvLine> edges = new HashSet<EnvLine>(iniCurves);
            List<EnvLine> curves = new List<EnvLine>();
            var rTree = CreateRtreeFromEnvLines(iniCurves.ToList(), 0.1);
            curves.Add(edges.First());
            edges.Remove(curves.First());
            
            while (edges.Count > 0)
            {
                var needToCreateNewCurve = GetCurveToAdd(curves, rTree, edges);
                // Nothing is close enough, so the run is stored and a new one begins with the next
                // unused line.
                if (needToCreateNewCurve == null)
                {
                    result.Add(curves);
                    if (edges.Any())
                    {
                        curves = new List<EnvLine>();
                        for (var index = 0; index < 1; index++)
                        {
                            var edge = edges.First();
                            curves.Add(edge);
                            edges.Remove(edge);
                        }
                    }
                    continue;
                }
                // Place.FirstPoint means the tail was matched, so the directed line is appended;
                // otherwise it is prepended at the head.
                var envLine = needToCreateNewCurve.GetDirectedLine();
                var place = needToCreateNewCurve.Place;
                if (place.Equals(Place.FirstPoint))
                    curves.Add(envLine);
                else
                    curves.Insert(0, envLine);
                edges.Remove(needToCreateNewCurve.RevitLine);
            }

            result.Add(curves);
            return result;
        }

        /// <summary>
        /// Tries both run ends (tail end for FirstPoint, head start otherwise) and both Directions.
        /// In each case it takes the nearest candidate whose checked endpoint lies within 0.5. That
        /// candidate replaces the current best only if its distance does not exceed pi, which
        /// starts at 0.1, so an equal distance found later wins. Returns default, which the caller
        /// treats as null, when nothing lies within 0.1. Example: the tail ends at (5,0,0) and a
        /// candidate starts at (5.05,0,0). It is accepted with pi = 0.05, and a later candidate at
        /// 0.08 is then rejected.
        /// </summary>
        private CurveOrderingResult GetCurveToAdd(List<EnvLine> result, RTree<EnvLine> rTree,
            HashSet<EnvLine> edges)
        {
            double pi = 0.1d;
            CurveOrderingResult currentResult = default;
            foreach (Place place in Enum.GetValues(typeof(Place)).Cast<Place>())
            {
                EnvLine curve1 = place.Equals(Place.FirstPoint) ? result.Last() : result.First();
                EnvPoint point = place.Equals(Place.FirstPoint) ? curve1.GetEndPoint(1) : curve1.GetEndPoint(0);
                var bounds2 = IoCContainer.MainResolve<IRectangleCreator>().GetRectangle(new List<EnvPoint>() { point }, 0.5, false);
                foreach (Direction direction in Enum.GetValues(typeof(Direction)).Cast<Direction>())
                {
                    var curves = rTree.Intersects(bounds2).Where(edges.Contains).ToList();
                    var checkIndex = GetCheckIndex(place, direction);
                    var pointWithDist = curves.Where(x => x.GetEndPoint(checkIndex).DistanceTo(point) < 0.5).Select(s=>(s, s.GetEndPoint(checkIndex).DistanceTo(point)));
                    var needCurve = pointWithDist.OrderBy(x=>x.Item2).FirstOrDefault();
                    // With no candidate, FirstOrDefault gives a default tuple whose line is null.
                    if (needCurve.s == null)
                        continue;
                    if (needCurve.Item2 > pi)
                        continue;
                    pi = needCurve.Item2;
                    currentResult = new CurveOrderingResult(needCurve.s, direction, place);
                }
            }
            return currentResult;
        }

        /// <summary>
        /// Chooses which endpoint of a candidate must touch the run. At the tail, BeforeParameter
        /// checks the start and AfterParameter checks the end. At the head it is the other way
        /// round. Any other pair falls back to 0.
        /// </summary>
        private int GetCheckIndex(Place place, Direction direction)
        {
            if (place.Equals(Place.LastPoint) && direction.Equals(Direction.BeforeParameter))
                return 1;
            if (place.Equals(Place.LastPoint) && direction.Equals(Direction.AfterParameter))
                return 0;
            if (place.Equals(Place.FirstPoint) && direction.Equals(Direction.BeforeParameter))
                return 0;
            if (place.Equals(Place.FirstPoint) && direction.Equals(Direction.AfterParameter))
                return 1;
            return 0;
        }

        /// <summary>
        /// With isForEach false, all lines go into one DirectShape. With true, each line gets its
        /// own element. Creating elements needs an open transaction on doc.
        /// </summary>
        public IList<Element> DrawLinesDirectShapes(Document doc, IList<EnvLine> curveList, bool isForEach = false)
        {
            if (!isForEach)
                return DrawLinesDirectShapes(doc, curveList);

            List<Element> result = curveList.SelectMany(s => this.DrawLinesDirectShapes(doc, new List<EnvLine>() { s })).ToList();
            return result;
        }

        private IList<Element> DrawLinesDirectShapes(Document doc, IList<EnvLine> curveList)
        {
            WireframeBuilder builder = new WireframeBuilder();
            ElementId category = new ElementId(BuiltInCategory.OST_GenericModel);
            foreach (EnvLine Curve in curveList)
            {
                // A line whose Line is null is drawn as its two end points instead.
                var line = Curve.Line;
                if (line != null)
                    builder.AddCurve(line);
                else
                {
                    builder.AddPoint(Point.Create(Curve.StartPoint.ToXYZ()));
                    builder.AddPoint(Point.Create(Curve.EndPoint.ToXYZ()));
                }
            }
            DirectShape directShape = DirectShape.CreateElement(doc, category);
            directShape.SetShape((ShapeBuilder) builder);
            return new List<Element>() {directShape};
        }

        /// <summary>
        /// Lists with fewer than 5 entries are returned unchanged, nulls included. Otherwise nulls
        /// are dropped and gaps are closed with MergeEnds. A loop that is not counterclockwise is
        /// copied as is; a counterclockwise one is flipped.
        /// </summary>
        public IList<EnvLine> OrderClockwise(IList<EnvLine> curveList)
        {
            if (curveList.Count < 5)
            {
                return curveList;
            }
            List<EnvLine> lines = curveList.Where(x=>x!=null).ToList();
            var mergedLines = this.MergeEnds(lines);
            if (!this.IsCounterclockwise(mergedLines))
            {
                return mergedLines.Select(s => new EnvLine(s.GetEndPoint(0), s.GetEndPoint(1))).ToList();
            }
            // Reversing every segment and the list order walks the same loop the other way and
            // keeps segments head to tail. A→B, B→C becomes C→B, B→A.
            return mergedLines.Select(s => s.CreateReversed()).Reverse().Select(s => new EnvLine(s.GetEndPoint(0), s.GetEndPoint(1))).ToList();
        }

        /// <summary>
        /// Sums (x2−x1)(y2+y1) over consecutive start points, wrapping from the last to the first.
        /// A negative sum means counterclockwise in XY. Example: the square (0,0),(1,0),(1,1),(0,1)
        /// gives only one nonzero term, (0−1)(1+1) = −2, so it is counterclockwise.
        /// </summary>
        private bool IsCounterclockwise(IList<EnvLine> mergedLines)
        {
            double pi = 0;
            var points = mergedLines.Select(s => s.GetEndPoint(0)).ToList();
            for (int i = 0; i < points.Count; i++)
            {
                var i2 = i == points.Count - 1 ? 0 : i + 1;

                var point1 = points[i];
                var point2 = points[i2];
                pi += (point2.X - point1.X) * (point2.Y + point1.Y);
            }
            return pi < 0;
        }

        private IList<Curve> GetNotNullLines(IList<EnvLine> curveList)
        {
            // Lines whose Line is null are dropped.
            return curveList.Select(s => s.Line).Where(x => x != null).Cast<Curve>().ToList();
        }

        /// <summary>
        /// Appends in list order, so the curves must already run head to tail for CurveLoop.Append
        /// to accept them.
        /// </summary>
        private CurveLoop CreateCurveLoop(IList<Curve> curveList)
        {
            CurveLoop curveLine = new CurveLoop();
            for (int i = 0; i < curveList.Count; i++)
            {
                Curve Curve = curveList[i];
                curveLine.Append(Curve);
            }
            return curveLine;
        }

        /// <summary>
        /// Drops nulls and closes gaps via MergeEnds, with no size threshold. A counterclockwise
        /// loop is copied into a list. Otherwise the reversed loop is returned as a lazy sequence.
        /// </summary>
        public IEnumerable<EnvLine> OrderCounterClockwise(IList<EnvLine> curveList)
        {
            List<EnvLine> lines = curveList.Where(x=>x!=null).ToList();
            var mergedLines = this.MergeEnds(lines);
            if (this.IsCounterclockwise(mergedLines))
            {
                return mergedLines.Select(s => new EnvLine(s.GetEndPoint(0), s.GetEndPoint(1))).ToList();
            }
            return mergedLines.Select(s => s.CreateReversed()).Reverse().Select(s => new EnvLine(s.GetEndPoint(0), s.GetEndPoint(1)));
        }

        /// <summary>
        /// Null faces are dropped and the rest go into one connected face set opened as a solid.
        /// Salvage lets the build keep partial results when no Solid can be made. The line style is
        /// applied only when a valid id is given.
        /// </summary>
        public GeometryObject GeometryObjectFromFaces(List<TessellatedFace> facesList, ElementId lineStyleId)
        {
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            facesList = facesList.Where(x => x != null).ToList();
            builder.OpenConnectedFaceSet(true);
            facesList.ForEach(x => builder.AddFace(x));
            builder.CloseConnectedFaceSet();
            
            if (!lineStyleId.Equals(ElementId.InvalidElementId))
                builder.GraphicsStyleId = lineStyleId;
            builder.Target = TessellatedShapeBuilderTarget.Solid;
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builder.Build();
            var result = builder.GetBuildResult();
            GeometryObject geometry;
            try
            {
                // First throws when the build produced no objects. The catch turns that, and any
                // other error from the result, into null.
                geometry = result.GetGeometricalObjects().First();
            }
            catch
            {
                geometry = null;
            }
            return geometry;
        }

        /// <summary>
        /// An empty list returns null without creating an element. Nulls are filtered out before
        /// SetShape.
        /// </summary>
        public DirectShape CreateDirectShape(Document doc, List<GeometryObject> geometryObjects)
        {
            if (!geometryObjects.Any())
                return null;
            var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            var result = DirectShape.CreateElement(doc, categoryId);
            result.SetShape(geometryObjects.Where(x => x != null).ToList());
            return result;
        }

        /// <summary>
        /// True when each endpoint of line1 lies within 0.1 of some endpoint of line2, so direction
        /// is ignored. Example: (0,0)-(5,0) matches (5,0.05)-(0,0).
        /// </summary>
        public bool AleLineEquals(EnvLine line1, EnvLine line2)
        {
            return Enumerable.Range(0, 2).Select(line1.GetEndPoint).All(x =>
                Enumerable.Range(0, 2).Select(line2.GetEndPoint).Any(s => s.DistanceTo(x) < 0.1));
        }

        /// <summary>
        /// Tessellates the loop, flattens it to Z 0 and tests at most its first 10 points against
        /// the tree. A strict majority is required, so a tie or an empty loop gives false.
        /// </summary>
        public bool IsInside(RTree<EnvLine> rTree, IList<EnvLine> curveLoop)
        {
            var list = curveLoop.SelectMany(s => s.Tessellate()).Select(s => SetElevation(s, 0)).ToList();
            var points = list.GetRange(0, Math.Min(list.Count, 10)).Select(point => IsInsideAndNotOnBorder(point, rTree)).ToList();
            var inPointCount = points.Count(x => x);
            var outPointCount = points.Count - inPointCount;
            return inPointCount > outPointCount;
        }

        /// <summary>
        /// A point on a tree line counts as outside before any ray is cast.
        /// </summary>
        private bool IsInsideAndNotOnBorder(EnvPoint point, RTree<EnvLine> rTree)
        {
            if (IsLieOnBorder(point, rTree))
                return false;
            return this.IsPointInsideBoundaries(point, rTree, 10);
        }

        private bool IsLieOnBorder(EnvPoint point, RTree<EnvLine> rTree)
        {
            // A box of 0.5 around the point fetches candidates, and only lines closer than 0.1
            // count as touching.
            var bounds = IoCContainer.MainResolve<IRectangleCreator>().GetRectangle(point, 0.5, false);
            return rTree.Intersects(bounds).Any(x => x.Distance(point) < 0.1);
        }

        /// <summary>
        /// Each curve is stored under its tessellated bounding box padded by tolerance. Queries
        /// therefore return the original curve objects.
        /// </summary>
        private RTree<Curve> CreateRtreeFromCurves(IList<Curve> curveList, double tolerance = 0.1)
        {
            RTree<Curve> result = new RTree<Curve>();
            foreach (Curve edge in curveList)
            {
                Rectangle rect = GetRectangleFromCurve(edge, tolerance);
                result.Add(rect, edge);
            }
            return result;
        }

        private RTree<EnvLine> CreateRtreeFromEnvLines(List<EnvLine> curveList, double tolerance = 0.1)
        {
            RTree<EnvLine> result = new RTree<EnvLine>();
            foreach (var edge in curveList)
            {
                Rectangle rect = GetRectangleFromEnvLine(edge, tolerance);
                result.Add(rect, edge);
            }
            return result;
        }

        private Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
        {
            var points = curve.Tessellate();
            var result = GetRectangleFromPoints(points, tolerance);
            return result;
        }

        private Rectangle GetRectangleFromEnvLine(EnvLine curve, double tolerance = 0.1)
        {
            var points = curve.Tessellate();
            var result = GetRectangleFromPoints(points, tolerance);
            return result;
        }

        /// <summary>
        /// Min and Max throw when there are no points. The bounds are narrowed to float for
        /// RTree.Rectangle; near 100000 a float steps by about 0.008, which is small next to the
        /// 0.1 padding.
        /// </summary>
        private Rectangle GetRectangleFromPoints(
            IList<XYZ> points,
            double tolerance = 0.1)
        {
            double x1 = (points.Min(s => s.X) - tolerance);
            double x2 = (points.Max(s => s.X) + tolerance);
            double y1 = (points.Min(s => s.Y) - tolerance);
            double y2 = (points.Max(s => s.Y) + tolerance);
            double z1 = (points.Min(s => s.Z) - tolerance);
            double z2 = (points.Max(s => s.Z) + tolerance);

            float x3 = (float)x1;
            float y3 = (float)y1;
            float z4 = (float)z1;
            float x4 = (float)x2;
            float y4 = (float)y2;
            float z5 = (float)z2;

            return new Rectangle(x3, y3, x4, y4, z4, z5);
        }

        private Rectangle GetRectangleFromPoints(
            IList<EnvPoint> points,
            double tolerance = 0.1)
        {
            double x1 = (points.Min(s => s.X) - tolerance);
            double x2 = (points.Max(s => s.X) + tolerance);
            double y1 = (points.Min(s => s.Y) - tolerance);
            double y2 = (points.Max(s => s.Y) + tolerance);
            double z1 = (points.Min(s => s.Z) - tolerance);
            double z2 = (points.Max(s => s.Z) + tolerance);

            float x3 = (float)x1;
            float y3 = (float)y1;
            float z4 = (float)z1;
            float x4 = (float)x2;
            float y4 = (float)y2;
            float z5 = (float)z2;

            return new Rectangle(x3, y3, x4, y4, z4, z5);
        }

        /// <summary>
        /// Treats the list as a cycle: the last curve's successor is the first. When a curve's end
        /// is more than 0.1 from the next curve's start, the curve is replaced by a straight line
        /// from its own start to that next start, closing the gap. Start points never change, so
        /// replacing an entry does not affect later steps. Example: (0,0)-(1,0) followed by
        /// (1.3,0)-(1,1) becomes (0,0)-(1.3,0).
        /// </summary>
        public List<Curve> MergeEnds(IList<Curve> lines)
        {
            var list = new List<Curve>(lines);
            for (int i = 0; i < list.Count; i++)
            {
                var currentLine = list[i];
                var currentEndPoint = currentLine.GetEndPoint(1);
                var otherLinePoint = list[i == list.Count - 1 ? 0 : i + 1].GetEndPoint(0);
                if (otherLinePoint.DistanceTo(currentEndPoint) < 0.1)
                    continue;
                var newLine = new EnvLine(currentLine.GetEndPoint(0).ToEnvPoint(),
                    otherLinePoint.ToEnvPoint());
                list[i] = (Curve)newLine.Line;
            }
            return list;
        }

        /// <summary>
        /// EnvLine version of the same cyclic gap closing.
        /// </summary>
        public IList<EnvLine> MergeEnds(IList<EnvLine> lines)
        {
            var list = new List<EnvLine>(lines);
            for (int i = 0; i < list.Count; i++)
            {
                var currentLine = list[i];
                var currentEndPoint = currentLine.GetEndPoint(1);
                var otherLinePoint = list[i == list.Count - 1 ? 0 : i + 1].GetEndPoint(0);
                if (otherLinePoint.DistanceTo(currentEndPoint) < 0.1)
                    continue;
                var newLine = new EnvLine(currentLine.GetEndPoint(0),
                    otherLinePoint);
                list[i] = newLine;
            }
            return list;
        }

        /// <summary>
        /// Compares unit directions from firstPoint. The points are collinear when the direction to
        /// testPoint equals that to secondPoint or its reverse.
        /// </summary>
        public bool AreLieOnOneLine(EnvPoint firstPoint, EnvPoint secondPoint, EnvPoint testPoint)
        {
            var normal1 = (secondPoint - firstPoint).Normalize();
            var normal2 = (testPoint - firstPoint).Normalize();
            if (!normal1.IsAlmostEqualTo(normal2))
                return normal1.IsAlmostEqualTo(normal2.Negate());
            return true;
        }

        /// <summary>
        /// A null line is ignored. The curve is placed in the document's active view.
        /// </summary>
        public void DrawDetailLine(Document document, Autodesk.Revit.DB.Line line)
        {
            if (line == null)
                return;
            document.Create.NewDetailCurve(document.ActiveView, line);
        }

        /// <summary>
        /// Fewer than 5 points yield an empty list even if they are not collinear. Otherwise the
        /// result is the first two points plus the first later point off their line, or an empty
        /// list when every point is collinear.
        /// </summary>
        public IList<EnvPoint> GetThreePointsNotOnOneLine(IList<EnvPoint> points)
        {
            if (points.Count < 5)
            {
                return new List<EnvPoint>();
            }
            var firstPoint = points[0];
            var secondPoint = points[1];
            var thirdPoint = points.Where((x, index) => index != 0 && index != 1).FirstOrDefault(x => this.AreLieOnOneLine(firstPoint, secondPoint, x) == false);
            if (thirdPoint == null)
                return new List<EnvPoint>();
            return new List<EnvPoint>() { firstPoint, secondPoint, thirdPoint };
        }

        /// <summary>
        /// Every consecutive pair, including last to first, must meet within 0.1. An empty list
        /// returns true, and a single line passes only if its end lies near its start.
        /// </summary>
        public bool IsClosed(IList<EnvLine> curves)
        {
            for (int i = 0; i < curves.Count; i++)
            {
                var i2 = i == curves.Count - 1 ? 0 : i + 1;
                var point1 = curves[i].GetEndPoint(1);
                var point2 = curves[i2].GetEndPoint(0);
                if (point1.DistanceTo(point2) > 0.1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same sum as IsCounterclockwise. A positive sum means Clockwise; zero, as for an empty or
        /// flat list, gives CounterClockwise.
        /// </summary>
        public Rotation DefineRotation(IList<EnvLine> lines)
        {
            var points = lines.Select(s => s.GetEndPoint(0)).ToList();
            double pi = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var i2 = i == points.Count - 1 ? 0 : i + 1;

                var point1 = points[i];
                var point2 = points[i2];
                pi += (point2.X - point1.X) * (point2.Y + point1.Y);
            }
            if (pi > 0)
                return Rotation.Clockwise;
            return Rotation.CounterClockwise;
        }
    }
}
