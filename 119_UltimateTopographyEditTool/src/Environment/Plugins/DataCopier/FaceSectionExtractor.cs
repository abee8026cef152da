/*
 * Splits a face's triangulation into groups of triangles and wraps each group as an
 * IGeometryTester. IntersectFaces first stores the document in a field. It then triangulates the
 * source face and keeps only triangles whose MeshTriangleInfo reports IsValidForCalculateFormula.
 * The group builder partitions these triangles, and one FaceData is made per group from the
 * document, the target face and the source face.
 */
using UltimateTopographyEditTool.GlobalNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Environment.Data.UI;

namespace Environment.Plugins.DataCopier
{
    internal sealed class FaceSectionExtractor : IFaceIntersector
    {
        private readonly IGroupBuilder groupBuilder;

        /// <summary>
        /// Overwritten by every IntersectFaces call that gets past the null check; CreateTesters
        /// reads it, so it must be set first.
        /// </summary>
        private Document document;

        public FaceSectionExtractor(IGroupBuilder groupBuilder)
        {
            this.groupBuilder = groupBuilder;
        }

        public IList<IGeometryTester> IntersectFaces(Document document, Face targetFace, Transform transform, Face sourceFace)
        {
            // A null source face returns no testers and leaves the stored document unchanged.
            if (sourceFace == null)
            {
                return new List<IGeometryTester>();
            }
            this.document = document;
            IList<List<MeshTriangleInfo>> groups = GroupTriangles(sourceFace);
            return CreateTesters(groups, targetFace, sourceFace);
        }

        private IList<List<MeshTriangleInfo>> GroupTriangles(Face face)
        {
            // Face.Triangulate takes a level of detail between 0 and 1. If no mesh comes back, the
            // result is an empty group list.
            Mesh mesh = face.Triangulate(0.25);
            if (mesh == null)
            {
                return new List<List<MeshTriangleInfo>>();
            }
            IList<MeshTriangleInfo> source = ReadTriangles(mesh, face);
            return BuildGroups(source);
        }

        private IList<List<MeshTriangleInfo>> BuildGroups(IList<MeshTriangleInfo> triangles)
        {
            return groupBuilder.BuildGroups(triangles);
        }

        private IList<MeshTriangleInfo> ReadTriangles(Mesh mesh, Face face)
        {
            // Triangles are read by index from 0 to NumTriangles - 1. Invalid ones are dropped
            // before grouping, so no group can contain them.
            return (from e in Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select((MeshTriangle e) => new MeshTriangleInfo(e, face))
                    where e.IsValidForCalculateFormula
                    select e).ToList();
        }

        private IList<IGeometryTester> CreateTesters(IList<List<MeshTriangleInfo>> groups, Face targetFace, Face sourceFace)
        {
            // One tester is made per group; if there are no groups, the list is empty.
            return groups.Select((List<MeshTriangleInfo> e) => new FaceData(document, targetFace, sourceFace, e))
                .Cast<IGeometryTester>()
                .ToList();
        }
    }
}
