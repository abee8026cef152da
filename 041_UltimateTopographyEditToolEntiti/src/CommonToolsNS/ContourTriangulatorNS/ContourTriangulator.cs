/*
 * Builds one terrain mesh from contour curves. A temporary floor is drawn on the curves inside a
 * rolled-back sub-transaction, and its bottom faces are triangulated. Each mesh vertex is then
 * lifted to the elevation the curve elevator gives it. Triangles with any unelevated vertex are
 * dropped, and the remaining faces are merged into a single mesh by the mesh creation utilities.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContourTriangulatorNS
{
    class ContourTriangulator : IContourTriangulator
    {
        private readonly IPointsToCurveElevator _pointsToCurveElevator;
        private readonly IMeshCreationUtils _meshCreationUtils;

        public ContourTriangulator(IPointsToCurveElevator pointsToCurveElevator, IMeshCreationUtils meshCreationUtils)
        {
            _pointsToCurveElevator = pointsToCurveElevator;
            _meshCreationUtils = meshCreationUtils;
        }

        /// <summary>
        /// Order matters: the flat meshes must exist before elevations can be looked up per vertex,
        /// and the elevated faces feed the final mesh creation.
        /// </summary>
        public Mesh Triangulate(Document doc, IList<Curve> curves)
        {
            var meshes = GetMeshes(doc, curves);
            var tesFaces = GetElevatedTessFaces(meshes, curves);
            return _meshCreationUtils.Create(tesFaces);
        }

        private IList<TessellatedFace> GetElevatedTessFaces(IList<Mesh> meshes, IList<Curve> curves)
        {
            return meshes.SelectMany(s => GetElevatedTesFacesFromMesh(s, curves)).ToList();
        }

        private IEnumerable<TessellatedFace> GetElevatedTesFacesFromMesh(Mesh mesh, IList<Curve> curves)
        {
            // Yields one nullable elevation per mesh vertex, so the list is positional and is
            // indexed below by the vertex indices stored in each triangle.
            var elevations = _pointsToCurveElevator.Elevate(mesh.Vertices, curves);

            var tFaces =  Enumerable.Range(0, mesh.NumTriangles)
                                    .Select(mesh.get_Triangle)
                                    .Select(s=>ToElevatedTessFace(s, elevations))
                                    .Where(x=>x!=null)
                                    .ToList();

            return tFaces;
        }

        private TessellatedFace ToElevatedTessFace(MeshTriangle meshTriangle, IList<double?> elevations)
        {
            // For a triangle with vertex indices 4, 7, 9 and elevations 10, null, 12, the lookup
            // gives [10, null, 12] and the whole triangle is skipped.
            var pointsElevations = Enumerable.Range(0, 3).Select(meshTriangle.get_Index).Select(s => elevations[(int)s]).ToList();
            if (pointsElevations.Any(s => !s.HasValue))
                return null;

            // Vertices are paired with elevations by corner position 0 to 2, matching the index
            // lookup above.
            var vertexes = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).Select((s, index)=> s.SetElevation(pointsElevations[index].HasValue ? pointsElevations[index].Value : 1)).ToList();
            return new TessellatedFace(vertexes, ElementId.InvalidElementId);
        }

        private IList<Mesh> GetMeshes(Document doc, IList<Curve> curves)
        {
            // A SubTransaction only starts inside an already open Transaction on the document;
            // rolling it back discards the temporary floor and any level made for it.
            using (var trans = new SubTransaction(doc))
            {
                trans.Start();
                var res= GetMeshesFromFloor(doc, curves);
                trans.RollBack();
                return res;
            }
        }

        private IList<Mesh> GetMeshesFromFloor(Document doc, IList<Curve> curves)
        {
            var lvl=GetOrCreateLevel(doc);
            var curveLoops = CreateCurveLoops(curves);
            // Uses the document's default floor type; Regenerate is needed so the new floor has
            // geometry before its faces are read.
            var floor = Floor.Create(doc, curveLoops, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), lvl.Id);
            doc.Regenerate();
            // Bottom-face references are resolved to geometry, and only actual Face objects are
            // triangulated.
            return HostObjectUtils.GetBottomFaces(floor).Select(s=>floor.GetGeometryObjectFromReference(s)).Where(x=>x is Face).Cast<Face>().Select(s=>s.Triangulate()).ToList();
        }

        private Level GetOrCreateLevel(Document doc)
        {
            var lvl = GetLevel(doc);
            if (lvl == null)
                lvl = CreateLevel(doc);
            return lvl;
        }

        private Level CreateLevel(Document doc)
        {
            // Elevation 1 is in Revit internal units (feet); this runs only when the document has
            // no level.
            return Level.Create(doc,1);
        }

        private Level GetLevel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().FirstOrDefault();
        }

        private IList<CurveLoop> CreateCurveLoops(IList<Curve> curves)
        {
            var flatCurves5 = curves.FlatCurves();
            // Null results of flattening are removed before ordering; each ordered group must be
            // contiguous for CurveLoop.Create.
            var orderCurves = flatCurves5.Where(x => x != null).ToList().OrderCurves2();
            return orderCurves.Select(CurveLoop.Create).ToList();
        }

    }
}
