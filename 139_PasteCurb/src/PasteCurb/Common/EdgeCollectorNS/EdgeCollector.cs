/*
 * Extracts the boundary curves of an element that passes the host filter and groups them into
 * closed loops. The constructor does all the work: it takes edges from the top faces of a
 * HostObject or from the mesh triangles of a TopographySurface, sorts them into loops, reorders
 * the loops by nesting and checks that each loop is closed. Any exception along the way leaves an
 * empty list and IsValid false, so callers check IsValid instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.Comparers.RTreeLineComparerNS;
using PasteCurb.Common.Filters;
using PasteCurb.Entities.CurveLoopDirectionAnalyserNS;
using PasteCurb.Utils.GeomUtilsNS;

namespace PasteCurb.Common.EdgeCollectorNS
{
    public partial class EdgeCollector
    {
        private List<List<Curve>> _loops;
        private double _shortCurveTolerance;
        private bool _isValid;
        private readonly ICurveLoopDirectionAnalyser _curveLoopDirectionAnalyser;

        public EdgeCollector(Element elem)
        {
            try
            {
                _curveLoopDirectionAnalyser = new CurveLoopDirectionAnalyser();
                InitializeList(elem);
            }
            catch (Exception)
            {
                _loops = new List<List<Curve>>();
                _isValid = false;
            }
        }

        public List<List<Curve>> Loops => _loops;

        public bool IsValid => _isValid;


        private void InitializeList(Element element)
        {
            if (!FiltersFactory.GetHostFilter().PassesFilter(element))
            {
                _loops = new List<List<Curve>>();
                _isValid = false;
                return;
            }

            // Faces and edges are kept only when they are larger than Revit's short-curve
            // tolerance plus one percent, so edges right at the limit are dropped.
            _shortCurveTolerance = 1.01 * element.Document.Application.ShortCurveTolerance;
            var sortedByLoops = GeomUtils.SortByLoops(GetCurvesFromElement(element));
            sortedByLoops = GeomUtils.ReorderByNesting(sortedByLoops);
            _loops = sortedByLoops;
            _isValid = IsValidLoop(_loops);
        }

        private bool IsValidLoop(List<List<Curve>> loops)
        {
            if (!(loops.Count > 0))
            {
                return false;
            }

            // A loop fails if its curves form an open chain; any exception from CurveLoop.Create
            // ends in the constructor's catch.
            if (loops.Any(loop => CurveLoop.Create(loop).IsOpen()))
            {
                return false;
            }

            return true;
        }

        private List<Curve> GetCurvesFromElement(Element element)
        {
            if (element is HostObject)
            {
                return GetCurvesFromHostObject(element as HostObject);
            }

            if (element is TopographySurface)
            {
                return GetCurvesFromMesh(element as TopographySurface);
            }

            // Other element types yield no curves, which IsValidLoop then rejects.
            return new List<Curve>();
        }

        #region GetEdgesFromTopography

        private List<Curve> GetCurvesFromMesh(TopographySurface surface)
        {
            Mesh mesh = GeomUtils.GetMesh(surface);
            // Adjacent triangles share edges, so each interior edge appears once per triangle
            // before RTreeLineComparer.Distinct runs over the list.
            var resultList =
                RTreeLineComparer.Distinct(GetLinesFromMesh(mesh), surface.Document).Cast<Curve>().ToList();
            return resultList;
        }

        private IList<Line> GetLinesFromMesh(Mesh mesh)
        {
            return Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .SelectMany(GetLinesFromTriangle)
                .ToList();
        }


        private IEnumerable<Line> GetLinesFromTriangle(MeshTriangle meshTriangle)
        {
            try
            {
                var points = Enumerable.Range(0, 3)
                    .Select(n => meshTriangle.get_Vertex(n))
                    .ToList();
                // Builds edges 0→1, 1→2 and 2→0; index 2 wraps to vertex 0.
                return points
                    .Select((n, index) => Line.CreateBound(n, points[index + 1 == 3 ? 0 : index + 1]))
                    .ToList();
            }
            catch
            {
                // If any edge can't be built, the whole triangle contributes no lines.
                return new List<Line>();
            }
        }

        #endregion

        #region GetEdgesFromElement

        private List<Curve> GetCurvesFromHostObject(HostObject element)
        {
            List<Face> resultList = GetFacesFromElement(element);
            return GetEdgesFromTopFaces(resultList);
        }

        private List<Face> GetFacesFromElement(HostObject element)
        {
            // The cast to Face throws if a top-face reference resolves to another geometry type,
            // and the constructor's catch then marks the collector invalid.
            return HostObjectUtils.GetTopFaces(element)
                .Select(element.GetGeometryObjectFromReference)
                .Cast<Face>()
                .ToList();
        }

        private List<Curve> GetEdgesFromTopFaces(List<Face> faceList)
        {
            // Face area is compared against the same length tolerance, so a tiny face is skipped
            // along with all its edges.
            IList<Edge> edges = faceList
                .Where(face => face.Area > _shortCurveTolerance)
                .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>())
                .SelectMany(edgeArray => edgeArray.Cast<Edge>())
                .Where(edge => edge.ApproximateLength > _shortCurveTolerance).ToList();
            var result = edges.Select(edge => edge.AsCurve()).ToList();
            return result;
        }

        #endregion

        #region Topography Method

        public Curve GetNearestCurve(XYZ point)
        {
            // Returns the first curve in loop order that lies within IndexTolerance, not the
            // closest one; null when none qualifies.
            Curve curve = _loops.SelectMany(loop => loop).FirstOrDefault(cur => cur.Distance(point) < IndexTolerance);
            return curve;
        }

        public List<Curve> GetNearestLoop(XYZ point)
        {
            // Returns the first loop with any curve within IndexTolerance, or null.
            List<Curve> nearestLoop =
                _loops.FirstOrDefault(loop => loop.Exists(curve => curve.Distance(point) < IndexTolerance));
            return nearestLoop;
        }

        #endregion

        #region Curve Method

        public bool IsCurvePresent(Curve curve)
        {
            // Searches every loop with GeomUtils.CompareCurves instead of reference equality.
            return _loops.Any(loop => loop.Exists(cur => GeomUtils.CompareCurves(cur, curve)));
        }

        #endregion
    }
}
