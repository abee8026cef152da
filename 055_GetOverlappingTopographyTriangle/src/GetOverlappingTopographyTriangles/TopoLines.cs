/*
 * Finds where terrain mesh triangles fall inside a boundary and returns the clipped edge lines or
 * the crossing points. Each GetTopoLinesFromListOfMesh overload pads the vertex Z range by 1.0 and
 * narrows the meshes with an RTree box query when there is more than one mesh; the first two
 * overloads also narrow the triangles this way. The overloads then turn mesh edges into Revit
 * lines and test them against a solid extruded upward from the padded bottom through the full
 * padded height. The first overload builds that solid from a host element's loops, fills the
 * caller's triangle and point lists and drives a progress bar. The other two extrude the given
 * curves and return only intersection points; the third first converts the meshes to g3 and
 * simplifies them. The static helpers build boxes, rectangles and corners, and compute or compare
 * triangle normals.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GetOverlappingTopographyTriangles.Geometry;
using GetOverlappingTopographyTriangles.Tool;
using Autodesk.Revit.DB;
using prjShapeProgress;
using RTree;
using g3;

namespace GetOverlappingTopographyTriangles
{
    public static class TopoLines
    {
        static int roundingDigits = 9;
        /// <summary>
        /// Clips the edges of the terrain triangles to the prism over a host element's outline and
        /// returns the inside segments, with duplicates removed by their XY endpoints. It reports
        /// progress in five steps of 20, starting from 1.
        /// </summary>
        public static List<Line> GetTopoLinesFromListOfMesh(Document doc, ElementId elementId
            , frmProgress frmProgress
            , List<Mesh> meshes
            , ref List<clTriangle> clTriangles
            , ref List<XYZ> points
            , ref List<CurveLoop> boundaryCurveLoops
            , Transaction tx)
        {
            Element elem = doc.GetElement(elementId);
            // Only host objects expose the loops needed for the clipping solid, so any other
            // element yields an empty result and leaves the ref lists untouched.
            if (!(elem is HostObject hostObj)) { return new List<Line>(); }

            frmProgress.prbTopo.Maximum = 100;
            frmProgress.prbTopo.Minimum = 0;
            frmProgress.prbTopo.Value = 1;
            frmProgress.Refresh();

            // LINQ Min and Max throw on an empty sequence, so the mesh list must contain at least
            // one vertex. Example: vertex Z from 10 to 25 gives minLocZ 9, maxLocZ 26 and
            // heightBox 17.
            var pt = (from d in meshes from p in d.Vertices select p).ToList();
            var tol = 1.0;
            var minLocZ = pt.Min(d => d.Z) - tol;
            var maxLocZ = pt.Max(d => d.Z) + tol;
            var heightBox = Math.Abs(maxLocZ - minLocZ);

            // A null view asks for the element's model-space box; only its X and Y are used, and Z
            // comes from the padded terrain range.
            var box = elem.get_BoundingBox(null);
            // The search box spans the terrain's padded height, since the trees hold the meshes
            // and triangles by their 3D boxes.
            var listptCurve = new List<XYZ>
            {
                new XYZ(box.Min.X, box.Min.Y, minLocZ),
                new XYZ(box.Min.X, box.Max.Y, minLocZ),
                new XYZ(box.Max.X, box.Max.Y, maxLocZ),
                new XYZ(box.Max.X, box.Min.Y, maxLocZ)
            };
            var rectangle = ToRTreeRectangle(listptCurve, 0);
            var meshesIn3dOBB = new List<Mesh>();

            var rTreeMesh = new RTree<Mesh>();
            // A single mesh skips the tree and is kept even if it lies outside the box.
            if (meshes.Count > 1)
            {
                Parallel.ForEach(meshes, d =>
                {
                    // The lock serialises Add calls from the parallel workers on the shared tree.
                    // Each mesh box is padded by 0.001 on every axis.
                    lock (rTreeMesh) { rTreeMesh.Add(ToRTreeRectangle(d.Vertices.Select(x => x).ToList(), 0.001), d); }
                });

                meshesIn3dOBB = rTreeMesh.Intersects(rectangle);
            }
            else { meshesIn3dOBB = meshes; }
            frmProgress.prbTopo.Increment(20);
            frmProgress.Refresh();

            var rTree = new RTree<(MeshTriangle triangle, string groupId)>();
            #region rTree
            foreach (var mesh in meshesIn3dOBB)
            {
                // One GUID is drawn per mesh, so groupId identifies the source mesh rather than a
                // single edge.
                var groupId = Guid.NewGuid().ToString();
                Parallel.For(0, mesh.NumTriangles, i =>
                {
                    var triangle = mesh.get_Triangle(i);
                    var pts = (from p in Enumerable.Range(0, 3) select triangle.get_Vertex(p)).ToList();
                    lock (rTree) { rTree.Add(ToRTreeRectangle(pts, 0.001), (triangle, groupId)); }
                });
            }
            #endregion

            // This query box is padded by 0.001, while the mesh query above used none.
            var trianglesIn3dOBB = rTree.Intersects(ToRTreeRectangle(listptCurve, 0.001));
            frmProgress.prbTopo.Increment(20);
            frmProgress.Refresh();

            var segments = new ConcurrentBag<TopographyEdge>();
            Parallel.ForEach(trianglesIn3dOBB, t =>
            {
                (MeshTriangle triangle, string groupId) = t;
                var tri = new IndexedMeshTriangle(triangle, groupId);
                for (var i = 0; i < 3; i++)
                {
                    var i2 = (i == 2) ? (0) : (i + 1);
                    var a = triangle.get_Vertex(i);
                    var b = triangle.get_Vertex(i2);
                    // Line.CreateBound rejects segments shorter than Revit's short-curve
                    // tolerance, so these edges are dropped before any line is built from them.
                    if (a.DistanceTo(b) < doc.Application.ShortCurveTolerance) { continue; }

                    var segment = new TopographyEdge(a, b, triangle.get_Index(i), triangle.get_Index(i2), tri, groupId);
                    segments.Add(segment);
                }
            });

            // Every edge gets the triangles that share it.
            var hhhsh = segments.GroupBy(c => c.groupId);
            foreach (var ddd in hhhsh)
            {
                var ddd2 = ddd.ToList();
                // Each edge in a mesh group receives one new IndexedMeshTriangle per edge in that
                // group, so a triangle with three kept edges is listed three times.
                ddd2.ForEach(d => d.triangles.AddRange(from f in ddd select new IndexedMeshTriangle(f.triInt.triangle, f.triInt.groupId)));
            }
            // Each edge is tested once, however many triangles share it.
            var hhh = segments.GroupBy(c => c.groupId).Select(d => d.First()).ToList();
            frmProgress.prbTopo.Increment(20); frmProgress.Refresh();

            #region panel internale depanel brep

            // The loops are moved down to minLocZ and extruded by heightBox, so the solid reaches
            // maxLocZ and encloses every vertex. With the numbers above, it runs from Z 9 to Z 26.
            var curveLoops = ProfileExtractor.GetHostLoops(hostObj).Select(d => d.SetLoopElevation(minLocZ)).ToList();

            Solid PanelSolid = null;
            try
            {
                PanelSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, XYZ.BasisZ, heightBox);
            }
            catch
            {
                // If extruding the host loops throws, the profile loops are tried instead; an
                // exception here is not caught.
                PanelSolid = GeometryCreationUtilities.CreateExtrusionGeometry((from d in ProfileExtractor.GetProfileLoops(hostObj) select d.SetLoopElevation(minLocZ)).ToList(), XYZ.BasisZ, heightBox);
            }

            var points1 = new ConcurrentBag<XYZ>();
            var pap2Resedge = new ConcurrentBag<Line>();
            var trianglesEdgeInPane = new ConcurrentBag<TopographyEdge>();
            // CurveSegmentsInside makes the intersection return the parts of each line that lie
            // inside the solid.
            var optionsPanel = new SolidCurveIntersectionOptions() { ResultType = SolidCurveIntersectionMode.CurveSegmentsInside };
            Parallel.ForEach(hhh, d =>
            {
                var line = Line.CreateBound(d.firstPoint, d.secondPoint);
                var intersection = PanelSolid.IntersectWithCurve(line, optionsPanel);
                for (var i = 0; i < intersection.SegmentCount; i++)
                {
                    // Only straight results are kept. An edge is added once per inside segment, so
                    // it can appear more than once.
                    if (intersection.GetCurveSegment(i) is Line res)
                    {
                        pap2Resedge.Add(res);
                        points1.Add(res.GetEndPoint(0));
                        points1.Add(res.GetEndPoint(1));
                        trianglesEdgeInPane.Add(d);
                    }
                }
            });
            #endregion

            // Takes the first triangle of each mesh group among the edges that reached the panel.
            var ssss = trianglesEdgeInPane.SelectMany(d => d.triangles);
            var ss2 = ssss.GroupBy(d => d.groupId);
            var ss3 = ss2.Select(d => d.ToList());
            var ss4 = ss3.Select(d => d.First());
            var trianglesEdge = ss4.Select(d => d.triangle).ToList();
            // When any such triangle exists, the list is replaced by every triangle from the 3D
            // box query. When none exists, clTriangles ends up empty.
            if (trianglesEdge.IsNotEmpty())
            {
                var deleteIndex = new ConcurrentBag<MeshTriangle>();
                Parallel.ForEach(trianglesIn3dOBB, d =>
                {
                    deleteIndex.Add(d.triangle);
                });
                trianglesEdge = deleteIndex.ToList();
            }

            frmProgress.prbTopo.Increment(20); frmProgress.Refresh();

            var Tlist = new ConcurrentBag<clTriangle>();
            // The bag fills in thread order, so the order of clTriangles can change from run to
            // run.
            Parallel.For(0, trianglesEdge.Count, ii => { var cl = new clTriangle(doc, trianglesEdge[ii]); Tlist.Add(cl); });
            clTriangles = Tlist.ToList();
            // Clipped endpoints are reduced to distinct values at 5 rounding digits.
            points = points1.DistinctRoundedSorted(5);
            // Duplicates are matched on the exact X and Y of both endpoints, with Z ignored. A
            // reversed segment forms a different key, and the survivor of each group depends on
            // bag order.
            var lines = pap2Resedge.GroupBy(d => new Quadruple<double, double, double, double>(d.GetEndPoint(0).X, d.GetEndPoint(0).Y, d.GetEndPoint(1).X, d.GetEndPoint(1).Y)).Select(d => d.First()).ToList();

            frmProgress.prbTopo.Increment(20); frmProgress.Refresh();
            return lines;
        }

        /// <summary>
        /// Returns the points where the edges of the triangles under the curves' XY extent meet the
        /// first face of each prism extruded from those curves, rounded to 6 digits.
        /// </summary>
        public static List<XYZ> GetTopoLinesFromListOfMesh(Document doc
            , List<Curve> curves
            , List<Mesh> meshes)
        {
            var pt = (from d in meshes from p in d.Vertices select p).ToList();
            var tol = 1.0;
            var minLocZ = pt.Min(d => d.Z) - tol;
            var maxLocZ = pt.Max(d => d.Z) + tol;
            var heightBox = Math.Abs(maxLocZ - minLocZ);

            // Each of the four bounds tessellates every curve again. An empty curve list makes Min
            // throw.
            var xmin = curves.SelectMany(d => d.Tessellate()).Min(d => d.X);
            var xmax = curves.SelectMany(d => d.Tessellate()).Max(d => d.X);
            var ymin = curves.SelectMany(d => d.Tessellate()).Min(d => d.Y);
            var ymax = curves.SelectMany(d => d.Tessellate()).Max(d => d.Y);
            var listptCurve = new List<XYZ>
            {
                new XYZ(xmin, ymin, 0),
                new XYZ(xmin, ymax, 0),
                new XYZ(xmax, ymax, 0),
                new XYZ(xmax, ymin, 0)
            };
            // All corners sit at Z 0 and the padding is 0, so the query box is flat. The mesh
            // boxes below are flattened to Z 0 and padded by 0.001, so they still overlap it and
            // only XY overlap decides.
            var rectangle = ToRTreeRectangle(listptCurve, 0);
            var meshesIn3dOBB = new List<Mesh>();

            var rTreeMesh = new RTree<Mesh>();
            if (meshes.Count > 1)
            {
                Parallel.ForEach(meshes, d =>
                {
                    lock (rTreeMesh) { rTreeMesh.Add(ToRTreeRectangle(d.Vertices.Select(x => x.SetZ(0)).ToList(), 0.001), d); }
                });

                meshesIn3dOBB = rTreeMesh.Intersects(rectangle);
            }
            else { meshesIn3dOBB = meshes; }

            var rTree = new RTree<(MeshTriangle triangle, string groupId)>();
            #region rTree
            foreach (var mesh in meshesIn3dOBB)
            {
                var groupId = Guid.NewGuid().ToString();
                Parallel.For(0, mesh.NumTriangles, i =>
                {
                    var triangle = mesh.get_Triangle(i);
                    // Flattening the triangle boxes makes the search purely 2D, whatever the
                    // terrain height.
                    var pts = (from p in Enumerable.Range(0, 3) select triangle.get_Vertex(p).SetZ(0)).ToList();
                    lock (rTree) { rTree.Add(ToRTreeRectangle(pts, 0.001), (triangle, groupId)); }
                });
            }
            #endregion

            var trianglesIn3dOBB = rTree.Intersects(ToRTreeRectangle(listptCurve, 0.001));
            var cccc = new ConcurrentBag<TopographyEdge>();
            Parallel.ForEach(trianglesIn3dOBB, t =>
            {
                (MeshTriangle triangle, string groupId) = t;
                var tri = new IndexedMeshTriangle(triangle, groupId);
                for (var i = 0; i < 3; i++)
                {
                    var i2 = (i == 2) ? (0) : (i + 1);
                    var a = triangle.get_Vertex(i);
                    var b = triangle.get_Vertex(i2);
                    if (a.DistanceTo(b) < doc.Application.ShortCurveTolerance) { continue; }

                    var segment = new TopographyEdge(a, b, triangle.get_Index(i), triangle.get_Index(i2), tri, groupId);
                    cccc.Add(segment);
                }
            });

            var hhhsh = cccc.GroupBy(c => c.groupId);
            foreach (var ddd in hhhsh)
            {
                var ddd2 = ddd.ToList();
                ddd2.ForEach(d => d.triangles.AddRange((from f in ddd select new IndexedMeshTriangle(f.triInt.triangle, f.triInt.groupId)).ToList()));
            }
            // Keeps one edge per mesh group that is at least the short-curve tolerance long.
            var hhh = cccc.GroupBy(c => c.groupId).Select(d => d.First()).Where(d => d.firstPoint.DistanceTo(d.secondPoint) >= doc.Application.ShortCurveTolerance).ToList();

            #region panel internale depanel brep
            // Each curve is lowered to minLocZ and extruded by heightBox. Curves for which
            // ExtrudeCurveToSolid returns null are skipped.
            var polygons = curves.Select(d => MeshGeometryExtensions.SetCurveElevation(d, minLocZ))
                .Select(d => SolidBuilder.ExtrudeCurveToSolid(d, heightBox, XYZ.BasisZ))
                .Where(d => d != null)
                .ToList();
            var points1 = new ConcurrentBag<XYZ>();
            Parallel.ForEach(hhh, d =>
            {
                var line = Line.CreateBound(d.firstPoint, d.secondPoint);
                foreach (var solid in polygons)
                {
                    // Only the first face the Faces collection yields is tested, and only an
                    // Overlap result adds a point: the first item of the result array.
                    var intersectSolid = solid.Faces.Cast<Face>().First().Intersect(line, out var intResArr);
                    if (intersectSolid.Equals(SetComparisonResult.Overlap))
                    {
                        points1.Add(intResArr.get_Item(0).XYZPoint);
                    }
                }
            });
            #endregion

            // Points from all edges and solids are merged to distinct values at 6 rounding digits.
            var points = points1.DistinctRoundedSorted(6).ToList();
            return points;
        }

        /// <summary>
        /// Works like the curve overload but on g3 meshes simplified with normalTolerance. It tests
        /// every edge of each selected mesh, with no triangle box query.
        /// </summary>
        public static List<XYZ> GetTopoLinesFromListOfMesh(Document doc,
            List<Curve> curves
            , List<Mesh> sourceMeshes
            , double normalTolerance)
        {
            var meshes = sourceMeshes.Select(d => d.ToDMesh3()).ToList();
            // Each converted mesh is handed to Simplify directly and no return value is kept, so
            // any change must happen on the mesh object itself.
            meshes.ForEach(d => SimlifyMesh.Simplify(d, normalTolerance));

            var pt = (from d in meshes from p in d.Vertices() select p).ToList();
            var tol = 1.0;
            var minLocZ = pt.Min(d => d.z) - tol;
            var maxLocZ = pt.Max(d => d.z) + tol;
            var heightBox = Math.Abs(maxLocZ - minLocZ);

            // Each tessellated point is wrapped in a one-element array and flattened again for
            // each bound, so the bounds cover all curve points.
            var pplist = curves.SelectMany(d => d.Tessellate()).Select(d => new[] { d }).ToList();
            var xmin = pplist.SelectMany(d => d).Min(d => d.X);
            var xmax = pplist.SelectMany(d => d).Max(d => d.X);
            var ymin = pplist.SelectMany(d => d).Min(d => d.Y);
            var ymax = pplist.SelectMany(d => d).Max(d => d.Y);
            var listptCurve = new List<XYZ>
            {
                new XYZ(xmin, ymin, 0),
                new XYZ(xmin, ymax, 0),
                new XYZ(xmax, ymax, 0),
                new XYZ(xmax, ymin, 0)
            };
            var rectangle = ToRTreeRectangle(listptCurve, 0);
            var meshesIn3dOBB = new List<DMesh3>();

            var rTreeMesh = new RTree<DMesh3>();
            if (meshes.Count > 1)
            {
                Parallel.ForEach(meshes, d =>
                {
                    lock (rTreeMesh)
                    {
                        rTreeMesh.Add(ToRTreeRectangle(d.Vertices().Select(x => x.ToXYZ().SetZ(0)).ToList(), 0.001), d);
                    }
                });

                meshesIn3dOBB = rTreeMesh.Intersects(rectangle);
            }
            else { meshesIn3dOBB = meshes; }


            var linessss = new ConcurrentBag<Line>();
            foreach (var mesh in meshesIn3dOBB)
            {
                // Takes every edge of the mesh, including those outside the curve rectangle.
                var asas = mesh.EdgeIndices().Select(d => mesh.GetEdge(d)).ToList();

                Parallel.ForEach(asas, d =>
                {
                    var pt1 = mesh.GetVertex(d.a).ToXYZ();
                    var pt2 = mesh.GetVertex(d.b).ToXYZ();
                    // Edges shorter than the short-curve tolerance are left out, since
                    // Line.CreateBound rejects them.
                    if (pt1.DistanceTo(pt2) >= doc.Application.ShortCurveTolerance)
                    {
                        linessss.Add(Line.CreateBound(pt1, pt2));
                    }
                });
            }

            #region panel internale depanel brep
            var polygons = curves.Select(d => MeshGeometryExtensions.SetCurveElevation(d, minLocZ))
                .Select(d => SolidBuilder.ExtrudeCurveToSolid(d, heightBox, XYZ.BasisZ))
                .Where(d => d != null)
                .ToList();

            var points = new ConcurrentBag<XYZ>();

            Parallel.ForEach(linessss, d =>
            {
                foreach (var solid in polygons)
                {
                    var faces = from Face f in solid.Faces select f;

                    var intersectSolid = faces.First().Intersect(d, out var resultArr);
                    // Any result other than Disjoint counts here, which is wider than the Overlap
                    // test in the curve overload. The first item of the result array is then read.
                    if (!intersectSolid.Equals(SetComparisonResult.Disjoint))
                    {
                        points.Add(resultArr.get_Item(0).XYZPoint);
                    }
                }
            });
            #endregion

            var points2 = points.DistinctRoundedSorted(6).ToList();
            return points2;
        }

        /// <summary>
        /// Returns the unit normal of the first three points, or null for fewer than three. It
        /// crosses p0-p1 with p2-p0, so reversing the point order flips the normal.
        /// </summary>
        static XYZ GetTriangleNormal(List<XYZ> triangle)
        {
            if (triangle.Count < 3) return null;
            var v1 = triangle[0].Subtract(triangle[1]).Normalize();
            var v2 = triangle[2].Subtract(triangle[0]).Normalize();
            XYZ normal = v1.CrossProduct(v2).Normalize();
            return normal;
        }

        /// <summary>
        /// Returns true when the normal of every triangle from index 1 onward is within
        /// normalTolerance degrees of the given normal. Index 0 is skipped, and a list of zero or
        /// one triangle returns true.
        /// </summary>
        static bool TriangleIsDuplicated(List<List<XYZ>> triangles, XYZ trianglesNormal, double normalTolerance)
        {
            for (int j = 1; j < triangles.Count; j++)
            {
                var t2 = GetTriangleNormal(triangles[j]);

                // AngleTo gives radians; rad converts them to degrees before they are compared
                // with the tolerance.
                if (rad(trianglesNormal.AngleTo(t2)) > normalTolerance) return false;
            }
            return true;
        }

        /// <summary>
        /// Converts radians to degrees; for example, π/2 gives 90.
        /// </summary>
        static double rad(double x)
        {
            return x * 180 / Math.PI;
        }

        /// <summary>
        /// Builds the axis-aligned 3D box of the points grown by toler on every side. Example: X
        /// from 2 to 5 with toler 0.001 spans 1.999 to 5.001. The bounds are cast to float, which
        /// keeps about seven significant digits.
        /// </summary>
        static RTree.Rectangle ToRTreeRectangle(IList<XYZ> list, double toler)
        {
            var minX = list.Min(d => d.X) - toler;
            var maxX = list.Max(d => d.X) + toler;
            var minY = list.Min(d => d.Y) - toler;
            var maxY = list.Max(d => d.Y) + toler;
            var minZ = list.Min(d => d.Z) - toler;
            var maxZ = list.Max(d => d.Z) + toler;
            // The RTree constructor takes the X and Y bounds first, then the Z bounds.
            var rect = new RTree.Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
            return rect;

        }

        /// <summary>
        /// Gives the padded 2D extent with X and Y at the minimum corner. Example: X from 0 to 4, Y
        /// from 1 to 3 and toler 0.5 give X -0.5, Y 0.5, Width 5 and Height 3.
        /// </summary>
        static RectangleF ToRectangleF(IList<XYZ> l, double toler)
        {
            var minX = l.Min(d => d.X) - toler;
            var maxX = l.Max(d => d.X) + toler;
            var minY = l.Min(d => d.Y) - toler;
            var maxY = l.Max(d => d.Y) + toler;

            var mzlocmax = Math.Abs(maxY - minY);
            var mzlocMin = Math.Abs(maxX - minX);
            var rect = new RectangleF
            {
                X = (float)minX,
                Y = (float)minY,
                Height = (float)mzlocmax,
                Width = (float)mzlocMin
            };
            return rect;
        }

        /// <summary>
        /// Returns the padded XY box corners at Z 0, in the order used for the query boxes above:
        /// (min,min), (min,max), (max,max), (max,min).
        /// </summary>
        static List<XYZ> GetBoundingCorners(IList<XYZ> l, double toler)
        {
            var minX = l.Min(d => d.X) - toler;
            var maxX = l.Max(d => d.X) + toler;
            var minY = l.Min(d => d.Y) - toler;
            var maxY = l.Max(d => d.Y) + toler;

            return new List<XYZ>
            {
                new XYZ(minX,minY, 0),
                new XYZ(minX,maxY, 0),
                new XYZ(maxX,maxY, 0),
                new XYZ(maxX,minY, 0)
            };
        }

    }


}
