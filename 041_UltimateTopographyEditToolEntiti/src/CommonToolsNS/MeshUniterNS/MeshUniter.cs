/*
 * Merges several Revit meshes into one shared vertex list and one facet list for building a
 * polymesh. Vertices from all meshes are pooled and reduced by the R-tree comparer within the
 * tolerance, and each remaining point is indexed by its list position. Every triangle corner is
 * then snapped to its nearest remaining point and turned into that index. A single mesh skips
 * merging and keeps its own vertices and triangle indices. DistinctAllPoints runs before
 * GetFacets, so the comparer receives the pooled points through InitialiseAndDistinct before any
 * Nearest lookup.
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
        /// Distance used both for merging nearby points and for accepting a snapped corner.
        /// </summary>
        private double _tolerance = 0.01;

        public MeshUniter(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public (IList<XYZ> PointList, IList<PolymeshFacet> FacetsList) 
            Unite(Document doc, IList<Mesh> meshes)
        {
            // An empty list returns default, a tuple whose two lists are null.
            if (!meshes.Any())
                return default;

            // With one mesh there is nothing to merge, so its own indices are reused.
            if (meshes.Count < 2)
                return GetResultFromMesh(meshes.FirstOrDefault());

            var newPointList = DistinctAllPoints(meshes);
            var dictionary = ToIndexDict(newPointList);
            var newFacetList = GetFacets(meshes,dictionary);

            return (newPointList, newFacetList);
        }

        private (IList<XYZ> PointList, IList<PolymeshFacet> FacetsList) GetResultFromMesh(Mesh mesh)
        {
            var pointList = mesh.Vertices;

            var facetsList = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .Select(ToPolymeshFacet)
                .Where(x => x != null)
                .ToList();

            return (pointList, facetsList);
        }

        private PolymeshFacet ToPolymeshFacet(MeshTriangle meshTriangle)
        {
            var indexes = Enumerable.Range(0, 3)
                .Select(meshTriangle.get_Index)
                .Distinct()
                .ToList();

            // Если меньше 3-х - значит 2 точки в линии или 3 точки в 
            // одной и нельзя продлолжать - иначе будет исключение
            if (indexes.Count < 3)
                return null;

            return new PolymeshFacet((int)indexes[0],
                (int)indexes[1], (int)indexes[2]);
        }

        private IList<PolymeshFacet> GetFacets(IList<Mesh> meshes,
            Dictionary<XYZ,int>dictionary)
        {
            var newFacetList = meshes
                .SelectMany(s => Enumerable.Range(0, s.NumTriangles)
                    .Select(s.get_Triangle))
                .Select(s => GetPolyMeshFacet(s,dictionary))
                .Where(x => x != null)
                .ToList();
            return newFacetList;
        }

        private PolymeshFacet GetPolyMeshFacet(
            MeshTriangle meshTriangle, Dictionary<XYZ,int>dictionary)
        {
            // A corner whose nearest merged point lies at 0.01 or farther is dropped. Distinct
            // also drops corners that snap to the same point, such as two corners 0.005 apart.
            // Either way the triangle keeps fewer than three indices and is discarded below.
            var unmarkedPoints = Enumerable.Range(0, 3)
                .Select(meshTriangle.get_Vertex).Select(s =>
                    (Original: s,
                        Unmarked: _rTreeXyzComparer.Nearest(s,_tolerance)))
                .Where(x=>x.Original.DistanceTo(x.Unmarked)<_tolerance)
                .Select(s => dictionary[s.Unmarked])
                .Distinct()
                .ToList();

            if (unmarkedPoints.Count < 3)
                return null;

            var polymeshFacet = new PolymeshFacet(
                unmarkedPoints[0],
                unmarkedPoints[1],
                unmarkedPoints[2]);
            return polymeshFacet;
        }

        private Dictionary<XYZ, int> ToIndexDict(IList<XYZ> points)
        {
            // Each merged point's position becomes the facet index. ToDictionary throws if two
            // keys compare equal.
            var indexDict = points
                .Select((s, index) => (XYZ: s, Index: index))
                .ToDictionary(s => s.XYZ, s => s.Index);
            return indexDict;
        }

        private IList<XYZ> DistinctAllPoints(IList<Mesh> meshes)
        {
            // Vertices of all meshes are pooled in mesh order before merging.
            var pointList = meshes.SelectMany(s => s.Vertices).ToList();

            var newPointList =
                _rTreeXyzComparer.InitialiseAndDistinct(pointList, _tolerance, true);
            return newPointList;
        }
    }
}
