/*
 * Merges Revit meshes into one vertex list and one triangle facet list. With two or more meshes,
 * all vertices are pooled and reduced within a tolerance by the injected R-tree comparer. Each
 * kept point is then keyed to its list position, and every triangle is re-indexed by snapping its
 * corners to the nearest kept point. Unite builds the distinct point list before any facet is
 * resolved against it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshUniterNS
{
    internal class MeshUniter : IMeshUniter
    {
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        /// <summary>
        /// The same tolerance governs both the point merging and whether a nearest match counts as
        /// the same vertex.
        /// </summary>
        private double _tolerance = 1e-6;
        public MeshUniter(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public (IList<XYZ> vertices, IList<PolymeshFacet> facets) Unite(Document doc, IList<Mesh> meshes)
        {

            if (!meshes.Any())
            {
                // Empty input returns two nulls rather than empty lists, so callers must check for
                // null.
                return (null, null);
            }

            if (meshes.Count < 2)
            {
                // A single mesh keeps its own vertices and indices with no merging.
                return GetResultFromMesh(meshes.FirstOrDefault());
            }
            
            var curPoints = DistinctAllPoints(meshes);
            var indexDict = ToIndexDict(curPoints);
            var facets = GetFacets(meshes, indexDict);
            return (curPoints, facets);
        }

        private (IList<XYZ> vertPoints, IList<PolymeshFacet> facets) GetResultFromMesh(Mesh mesh)
        {
            var points = mesh.Vertices;
            var facets = Enumerable.Range(0, mesh.NumTriangles)
                                              .Select(mesh.get_Triangle)
                                              .Select(ToPolymeshFacet).Where(x => x != null).ToList();

            return (points, facets);
        }

        private PolymeshFacet ToPolymeshFacet(MeshTriangle meshTriangle)
        {
            // Distinct removes repeated indices, so a degenerate triangle such as (4, 4, 7) leaves
            // two indices and is discarded.
            var indexes = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Index(x)).Distinct().ToList();
            if (indexes.Count < 3)
            {
                return null;
            }
            return new PolymeshFacet((int) indexes[0], (int)indexes[1], (int) indexes[2]);

        }

        private IList<PolymeshFacet> GetFacets(IList<Mesh> meshes, Dictionary<XYZ, int> dictionary)
        {
            return meshes.SelectMany(s => Enumerable.Range(0, s.NumTriangles).Select(s.get_Triangle))
                    .Select(s => GetPolyMeshFacet(s, dictionary)).Where(x => x != null).ToList();
        }

        private PolymeshFacet GetPolyMeshFacet(MeshTriangle meshTriangle, Dictionary<XYZ, int> dictionary)
        {
            // A corner farther than the tolerance from its nearest kept point is dropped, which
            // leaves fewer than three indices and discards the facet.
            var indexes = Enumerable.Range(0, 3).Select(s => meshTriangle.get_Vertex(s))
                .Select(s => (point : s, nearest : _rTreeXyzComparer.Nearest(s, _tolerance)))
                .Where(x => x.point.DistanceTo(x.nearest) < _tolerance)
                .Select(s => dictionary[s.nearest]).Distinct().ToList();

            if (indexes.Count < 3)
            {
                return null;
            }

            return new PolymeshFacet(indexes[0], indexes[1], indexes[2]);
        }

        private Dictionary<XYZ, int> ToIndexDict(IList<XYZ> points)
        {
            // Each point's list position becomes its facet index; ToDictionary throws if two
            // points compare as equal keys.
            var result = points.Select((s, index) => (s, index)).ToDictionary(x => x.s, x => x.index);
            return result;
        }



        private IList<XYZ> DistinctAllPoints(IList<Mesh> meshes)
        {
            var allPoints = meshes.SelectMany(s => s.Vertices).ToList();
            return _rTreeXyzComparer.InitialiseAndDistinct(allPoints, _tolerance, true);
        }

        



    }
}
