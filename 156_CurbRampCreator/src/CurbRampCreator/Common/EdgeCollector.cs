/*
 * Builds the boundary curves of an element accepted by HostFilter as loops that can be searched by
 * point. The constructor takes edges from the top faces of a host object or from the mesh
 * triangles of a topography surface. It groups them into loops with GeomUtils, orders them by
 * nesting, checks that every loop is closed and keeps a copy of the element's first solid. Any
 * failure leaves an empty, invalid result instead of throwing, so callers should check IsValid
 * before using Loops.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using static CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory.CommonFilters;
using Autodesk.Revit.DB.Architecture;

namespace CurbRampCreator.Common
{
    public partial class EdgeCollector
    {
        public List<List<Curve>> Loops => m_edgeLoops;
        public bool IsValid => m_isValid;
        public Solid HostSolid => m_rampSolid;

        private List<List<Curve>> m_edgeLoops;
        private double m_relaxation;
        private bool m_isValid;
        private Solid m_rampSolid;
        private CurveLoopDirectionAnalyser m_directionAnalyser;
        public EdgeCollector(Element elem)
        {
            // Any exception during collection, even one raised after the loops were set, is caught
            // here and replaces the result with no loops and IsValid false; HostSolid is then null
            // if the failure came before it was set.
            try
            {
                this.m_directionAnalyser = new CurveLoopDirectionAnalyser();
                Collect(elem);
            }
            catch (Exception)
            {
                m_edgeLoops = new List<List<Curve>>();
                m_isValid = false;
            }
        }

        private void Collect(Element elem)
        {
            var isHost = HostFilter.PassesFilter(elem);
            // Elements rejected by HostFilter give an empty, invalid result without reading any
            // geometry.
            if (!isHost)
            {
                m_edgeLoops = new List<List<Curve>>();
                m_isValid = false;
                return;
            }

            // Slightly larger than the application's short-curve tolerance: a tolerance t gives
            // 1.01 t.
            m_relaxation = 1.01 * elem.Document.Application.ShortCurveTolerance;
            var edges = GetHostCurves(elem);
            var sorted = GeomUtils.SortByLoops(edges);
            sorted = GeomUtils.ReorderByNesting(elem.Document, sorted);
            m_edgeLoops = sorted;
            m_isValid = ValidateLoops(m_edgeLoops);
            // The solid is cloned so the collector holds its own copy; only the first top-level
            // Solid in the default-options geometry is used.
            m_rampSolid = GetSolid(elem);
        }

        private Solid GetSolid(Element elem)
        {
            var options = new Options();
            var hostGeom = elem.get_Geometry(options);
            var solid = SolidUtils.Clone(hostGeom.FirstOrDefault(o => o is Solid) as Solid);
            return solid;
        }

        private void CreateDirectShapes(List<List<Curve>> curveLoops, Document document)
        {
            using (var tr = new Transaction(document))
            {
                tr.Start("Create ds");
                foreach (var curveLoop in curveLoops)
                {
                    GeomUtils.CreateDirectShape(document, curveLoop);
                }
                tr.Commit();
            }
        }

        private List<List<Curve>> OrientCurves(List<List<Curve>> curveLoops, Element e)
        {
            // The analyser creates and deletes a view, which needs this open transaction.
            using (var tr = new Transaction(e.Document))
            {
                tr.Start("Create ds");
                var result = m_directionAnalyser.OrientByElement(curveLoops, e);
                tr.Commit();
                return result.ToList();
            }
        }

        private bool ValidateLoops(List<List<Curve>> curveLoops)
        {
            // An empty set of loops counts as invalid.
            if (!curveLoops.Any())
                return false;

            foreach (var curveLoop in curveLoops)
            {
                // CurveLoop.Create throws if the curves are not joined end to start, and that
                // exception reaches the constructor's catch.
                var loop = CurveLoop.Create(curveLoop);
                if (loop.IsOpen())
                    return false;
            }

            return true;
        }

        private List<Curve> GetHostCurves(Element elem)
        {
            List<Curve> curves;
            // Elements of any other type yield no curves.
            if (elem is HostObject)
                curves = GetHostObjectCurves(elem as HostObject);
            else if (elem is TopographySurface)
                curves = GetTopographySurfaceCurves(elem as TopographySurface);
            else
                curves = new List<Curve>();

            return curves;
        }

        private List<Curve> GetTopographySurfaceCurves(TopographySurface srf)
        {
            var mesh = GeomUtils.GetMesh(srf);
            var lines = GetLines(mesh);
            var curves = RTreeLineComparer.Distinct(lines, srf.Document).Cast<Curve>().ToList();
            return curves;
        }

        private IList<Line> GetLines(Mesh mesh)
        {
            // Each triangle adds its three edges, so an edge shared by two triangles appears twice
            // before the RTreeLineComparer.Distinct pass.
            var lines = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).SelectMany(GetLines).ToList();
            return lines;
        }

        private IEnumerable<Line> GetLines(MeshTriangle triangle)
        {
            try
            {
                var vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
                // (i + 1) % 3 closes the triangle: vertex 2 links back to vertex 0.
                return vertices.Select((t, i) => Line.CreateBound(t, vertices[(i + 1) % 3])).ToList();
            }
            catch
            {
                // If any edge can't be built, for example because two vertices coincide, the whole
                // triangle is dropped.
                return new List<Line>();
            }
        }

        private List<Curve> GetHostObjectCurves(HostObject host)
        {
            var topFaces = GetTopFaces(host);
            var curveLoops = GetOuterCurveLoop(topFaces);
            return curveLoops;
        }

        private List<Face> GetTopFaces(HostObject host)
        {
            var topFaces = HostObjectUtils.GetTopFaces(host)
                .Select(host.GetGeometryObjectFromReference)
                .Cast<Face>()
                .ToList();
            return topFaces;
        }

        private List<Curve> GetOuterCurveLoop(List<Face> topFaces)
        {
            // Every edge loop of every non-null top face, inner loops included, goes into one flat
            // list; edges for which IsChannelEdge is true are left out.
            var curves = topFaces.Where(tf => tf != null)
                .SelectMany(tf => tf.EdgeLoops.OfType<EdgeArray>())
                .SelectMany(ea => ea.OfType<Edge>())
                .Where(e => IsChannelEdge(e) == false)
                .Select(e => e.AsCurve())
                .ToList();

            return curves;
        }

        public Autodesk.Revit.DB.Curve GetNearestCurve(XYZ point)
        {
            // Returns the first curve, in loop order, for which Near holds, not the closest one;
            // null if none does.
            return m_edgeLoops.SelectMany(loop => loop).FirstOrDefault(curve => Near(curve, point));
        }

        public List<Autodesk.Revit.DB.Curve> GetNearestLoop(XYZ point)
        {
            // Returns the whole first loop that has any curve Near the point, or null.
            return m_edgeLoops.FirstOrDefault(loop => loop.Any(curve => Near(curve, point)));
        }

        public bool IsCurvePresent(Curve curve)
        {
            return m_edgeLoops.Any(loop => loop.Any(c => { return Near(curve, c); }));
        }
    }
}
