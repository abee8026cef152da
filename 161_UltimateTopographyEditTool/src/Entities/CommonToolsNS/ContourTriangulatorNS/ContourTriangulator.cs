/*
 * Builds one terrain mesh from contour curves. The curves are flattened into loops, and a
 * temporary floor is made from them inside a sub-transaction. The floor's bottom faces are
 * triangulated, and then the sub-transaction is rolled back. The points-to-curve elevator gives
 * each mesh vertex an elevation, and any triangle with a vertex that has no elevation is dropped.
 * The remaining faces go to the mesh-creation utility. The caller must already have a transaction
 * open on the document, because a SubTransaction can only start inside one.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContourTriangulatorNS
{
    internal class ContourTriangulator : IContourTriangulator
    {
        private readonly IPointsToCurveElevator _pointsToCurveElevator;
        private readonly IMeshCreationUtils _meshCreationUtils;

        public ContourTriangulator(IPointsToCurveElevator pointsToCurveElevator, IMeshCreationUtils meshCreationUtils)
        {
            _pointsToCurveElevator = pointsToCurveElevator;
            _meshCreationUtils = meshCreationUtils;
        }

        /// <summary>
        /// The meshes are taken from the floor before the rollback, and the elevations are applied
        /// to them afterwards, so the document ends unchanged.
        /// </summary>
        public Mesh Triangulate(Document doc, IList<Curve> curves)
        {
            var meshes = GetMeshes(doc, curves);
            var elevatedTessFaces = GetElevatedTessFaces(meshes, curves);
            return _meshCreationUtils.Create(elevatedTessFaces);
        }

        private IList<TessellatedFace> GetElevatedTessFaces(IList<Mesh> meshes, IList<Curve> curves)
        {
            return meshes.SelectMany(s => GetElevatedTesFacesFromMesh(s, curves)).ToList();
        }

        private IEnumerable<TessellatedFace> GetElevatedTesFacesFromMesh(Mesh mesh, IList<Curve> curves)
        {
            // Entries here line up with mesh.Vertices by index, and a null entry marks a vertex
            // the elevator could not place.
            var elevations = _pointsToCurveElevator.Elevate(mesh.Vertices, curves);
            var result = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .Select(s => ToElevatedTessFace(s, elevations))
                .Where(x => x != null)
                .ToList();
            return result;
        }

        private TessellatedFace ToElevatedTessFace(MeshTriangle meshTriangle, IList<double?> elevations)
        {
            // Each of the triangle's three vertex indices is looked up in the elevations. For
            // example, a triangle with indices 4, 7 and 9 reads elevations[4], elevations[7] and
            // elevations[9].
            var pointsElevations = Enumerable.Range(0, 3)
                .Select(meshTriangle.get_Index)
                .Select(s => elevations[(int)s])
                .ToList();
            if (pointsElevations.Any(x => x == null))
                return null;
            // The three vertices are rebuilt in the same order as their elevations. The ?? 0 is
            // never used, because nulls were already rejected above. InvalidElementId gives the
            // face no material.
            var tessFace = new TessellatedFace(Enumerable.Range(0, 3)
                .Select(meshTriangle.get_Vertex)
                .Select((s, index) => s.SetElevation(pointsElevations[index] ?? 0)).ToList(), ElementId.InvalidElementId);
            return tessFace;
        }

        private IList<Mesh> GetMeshes(Document doc, IList<Curve> curves)
        {
            // Rolling back discards the floor and any level created for it.
            using var transaction = new SubTransaction(doc);
            transaction.Start();
            var result = GetMeshesFromFloor(doc, curves);
            transaction.RollBack();
            return result;
        }

        private IList<Mesh> GetMeshesFromFloor(Document doc, IList<Curve> curves)
        {
            IList<CurveLoop> curveLoops = null;
            Level level = null;
            Floor floor = null;
            doc.Regenerate();
            curveLoops = CreateCurveLoops(curves);
            level = GetOrCreateLevel(doc);
            // The floor uses the document's default floor type. Its curves were flattened, so it
            // sits on the chosen level.
            floor = Floor.Create(doc, curveLoops, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), level.Id);
            // Only bottom faces are used, and a reference that does not resolve to a Face is
            // skipped. Each face gives one Mesh.
            var geomObjects = HostObjectUtils.GetBottomFaces(floor)
                .Select(s => floor.GetGeometryObjectFromReference(s))
                .Where(x => x is Face)
                .Cast<Face>()
                .Select(s => s.Triangulate())
                .ToList();
            return geomObjects;
        }

        private Level GetOrCreateLevel(Document doc)
        {
            var level = GetLevel(doc);
            if (level == null)
            {
                level = CreateLevel(doc);
            }
            return level;
        }

        private Level CreateLevel(Document doc)
        {
            return Level.Create(doc, 0);
        }

        private Level GetLevel(Document doc)
        {
            // This takes the first level in collector order, not the lowest one.
            return new FilteredElementCollector(doc).OfClass(typeof(Level))
                .Cast<Level>()
                .FirstOrDefault();
        }

        private IList<CurveLoop> CreateCurveLoops(IList<Curve> curves)
        {
            var curvesWithoutZ = GeomUtils.FlatCurves(curves);
            // Null curves from flattening are removed first. Each ordered group becomes one
            // CurveLoop, so each group must be contiguous for CurveLoop.Create to accept it.
            return curvesWithoutZ.Where(x => x != null).ToList().OrderCurves2().Select(CurveLoop.Create).ToList();
        }
    }
}
