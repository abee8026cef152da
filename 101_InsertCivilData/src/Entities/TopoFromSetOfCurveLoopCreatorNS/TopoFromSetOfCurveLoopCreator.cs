/*
 * Builds a TopographySurface from a roadway part's curve loops. Each pair of neighbouring loops is
 * lofted into a solid, and every solid face is triangulated. The triangles are then re-indexed
 * against a merged point list before the surface is created. Points are matched through the shared
 * R-tree comparer. CollectPoints fills it and GetPosition queries it, so CollectPoints must run
 * before GetFinFacets. If creation throws, the result is InvalidElementId. Otherwise the surface
 * goes through the gap remover, and the fixed copy replaces it.
 */
namespace InsertCivilData.Entities.TopoFromSetOfCurveLoopCreatorNS
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using InsertCivilData.Entities.CivilElements.RoadwayNS;
    using InsertCivilData.Entities.RTreeXYZComparerNS;
    using ResultingSurfaceIoC.Entities.GapsRemoverNS;
    using System.Collections.Generic;
    using System.Linq;

    internal class TopoFromSetOfCurveLoopCreator : ITopoFromSetOfCurveLoopCreator
    {
        private readonly IRTreeXYZComparer _rTreeXyzComparer;

        public TopoFromSetOfCurveLoopCreator(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public ElementId Create(Document doc, RoadwayPart roadwayPart, ElementId materialId)
        {
            // N loops yield at most N − 1 solids; a single loop gives no solids, and so no points
            // or facets.
            var curveLoops = roadwayPart.CurveLoops;
            var solids = GetSolids(curveLoops);
            var faces = GetFaces(solids);
            var meshes = GetMeshes(faces);
            var facetsWithPoints = GetFacetsWithPoints(meshes);
            var points = CollectPoints(meshes);
            var finFacets = GetFinFacets(facetsWithPoints, points);
            var topo = CreateTopo(doc, points, finFacets);

            if (topo is null)
            {
                return ElementId.InvalidElementId;
            }

            return CloseGapsInTopo(topo, materialId);
        }

        private ElementId CloseGapsInTopo(TopographySurface topographySurface, ElementId materialId)
        {
            // If fixing fails, the original surface stays and its id is returned; in that case the
            // material is not applied.
            try
            {
                var fixedTopo = new GapsRemover(0.0032808398950131233).Fix(topographySurface);
                fixedTopo.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.Set(materialId);
                // The original is deleted only after the fixed surface exists, so the caller gets
                // the id of the surface left in the document.
                topographySurface.Document.Delete(topographySurface.Id);
                return fixedTopo.Id;
            }
            catch
            {
               return topographySurface.Id;
            }
        }

        private TopographySurface CreateTopo(Document doc, IList<XYZ> points, IList<PolymeshFacet> finFacets)
        {
            try
            {
                // Any exception from Create becomes null, which Create's caller turns into
                // InvalidElementId.
                return TopographySurface.Create(doc, points, finFacets);
            }
            catch
            {
                return null;
            }
        }

        private IList<PolymeshFacet> GetFinFacets(
            IList<IList<XYZ>> facetsWithPoints,
            IList<XYZ> points)
        {
            // Maps each merged point to its index in the list given to TopographySurface.Create,
            // so facet indices refer to that list.
            var dictionary =
                points
                    .Select((s, index) => (Point: s, Index: index))
                    .ToDictionary(x => x.Point, x => x.Index);

            return
                facetsWithPoints.
                    Select(s => CreateFinFacet(s, dictionary))
                    .Where(x => x != null)
                    .ToList();
        }

        private PolymeshFacet CreateFinFacet(IList<XYZ> facetWithPoints, Dictionary<XYZ, int> dictionary)
        {
            // Each vertex is snapped to its nearest stored point, and unmatched vertices are
            // dropped. Duplicate indices are removed, so a triangle snapping to 5, 5, 8 keeps only
            // two indices and is discarded below.
            List<int> indices =
                facetWithPoints
                    .Select(s => GetPosition(s, dictionary))
                    .Where(x => x is not null)
                    .Select(s => s.Value)
                    .Distinct()
                    .ToList();

            if (indices.Count != 3)
            {
                return null;
            }

            return new PolymeshFacet(indices[0], indices[1], indices[2]);
        }

        private int? GetPosition(XYZ point, Dictionary<XYZ, int> dictionary)
        {
            // Searches within 0.00001 of the vertex, a tighter radius than the 0.0001 used to
            // merge points in CollectPoints.
            XYZ exactPoint = _rTreeXyzComparer.Nearest(point, 0.00001);

            if (exactPoint == null)
            {
                return null;
            }

            // A returned point that is not a dictionary key gives null, the same as no match.
            if (!dictionary.ContainsKey(exactPoint))
            {
                return null;
            }

            return dictionary[exactPoint];
        }

        private IList<XYZ> CollectPoints(IList<Mesh> meshes)
        {
            var points = meshes.SelectMany(s => s.Vertices).ToList();
            // Fills the comparer with all mesh vertices and returns them merged within 0.0001; the
            // boolean is passed on as given.
            return _rTreeXyzComparer.InitialiseAndDistinct(points, 0.0001, true);
        }

        private IList<IList<XYZ>> GetFacetsWithPoints(IList<Mesh> meshes)
        {
            return meshes.SelectMany(GetFacetsWithPointsFromMesh).ToList();
        }

        private IEnumerable<IList<XYZ>> GetFacetsWithPointsFromMesh(Mesh mesh)
        {
            // Returns one three-vertex list per triangle, keeping the triangle's own vertex order.
            return
                Enumerable
                    .Range(0, mesh.NumTriangles)
                    .Select(mesh.get_Triangle)
                    .Select(FacetToFacetWithPoints)
                    .ToList();
        }

        private IList<XYZ> FacetToFacetWithPoints(MeshTriangle meshTriangle)
        {
            return
                Enumerable
                    .Range(0, 3)
                    .Select(meshTriangle.get_Vertex)
                    .ToList();
        }

        private IList<Mesh> GetMeshes(IList<Face> faces)
        {
            // Triangulate(1) asks for the finest level of detail on Revit's 0-to-1 scale.
            return faces.Select(s => s.Triangulate(1)).ToList();
        }

        private IList<Face> GetFaces(IList<Solid> solids)
        {
            // Takes every face of each loft, the side faces and the end faces alike, so all of
            // them are triangulated.
            return solids.SelectMany(s => s.Faces.Cast<Face>()).ToList();
        }

        private IList<Solid> GetSolids(IList<CurveLoop> curveLoops)
        {
            var solids = new List<Solid>();

            // Lofts only loops i and i + 1, so loops 0, 1, 2 give solids for (0, 1) and (1, 2).
            for (int i = 0; i < curveLoops.Count - 1; i++)
            {
                var curveLoop1 = curveLoops[i];
                var curveLoop2 = curveLoops[i + 1];
                var paramCurveLoops = new List<CurveLoop> { curveLoop1, curveLoop2 };

                // A pair that cannot be lofted is skipped, and the remaining pairs are still
                // processed.
                try
                {
                    var solid = GeometryCreationUtilities.CreateLoftGeometry(
                        paramCurveLoops,
                        new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));
                    solids.Add(solid);
                }
                catch
                {
                    // skip
                }
            }

            return solids;
        }
    }
}
