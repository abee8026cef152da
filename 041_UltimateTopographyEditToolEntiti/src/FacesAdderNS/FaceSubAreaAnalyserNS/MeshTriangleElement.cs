/*
 * Wraps one mesh triangle projected onto a face, holding its three edges, a bounding Rectangle, a
 * one-face Solid and whether its face normal points up or down. The constructor builds everything
 * from the triangle's vertices in a fixed order. AreSameBorders lets callers find triangles that
 * share an edge by comparing mesh vertex indexes.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Common.GeometryCreationToolsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class MeshTriangleElement
    {
        private readonly List<XYZ> _points;

        private readonly IList<uint> _indexes;

        public Rectangle Rectangle { get; }

        public IList<MeshTriangleBorder> Borders { get; }

        public Solid Solid { get; }

        public NormalOrientation NormalOrientation { get; }

        public bool IsValid()
        {
            return Borders.Count == 3;
        }

        public MeshTriangleElement(MeshTriangle meshTriangle, Face face)
        {
            // Points are read first because the normal, the rectangle and the solid below are all
            // built from _points.
            _points = GetPoints(meshTriangle);
            NormalOrientation = GetNormalOrientation(face);
            // Only edges whose two ends both project onto the face are kept, so IsValid reports
            // whether all three did.
            Borders = CollectBorders(meshTriangle, face);
            Rectangle = CreateRectangle();
            _indexes = GetIndexes(meshTriangle);
            Solid = CreateSolid();
        }

        private Solid CreateSolid()
        {
            var tessellatedFace = new TessellatedFace(_points, ElementId.InvalidElementId);
            // The 'as' cast gives null when the built geometry is not a Solid.
            return GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace> { tessellatedFace }) as Solid;
        }

        private IList<MeshTriangleBorder> CollectBorders(MeshTriangle meshTriangle, Face face)
        {
            return Enumerable.Range(0, 3)
                .Select(s => new MeshTriangleBorder(meshTriangle, s, face))
                .Where(x => x.IsValid())
                .ToList();
        }

        private IList<uint> GetIndexes(MeshTriangle meshTriangle)
        {
            return Enumerable.Range(0, 3).Select(meshTriangle.get_Index).ToList();
        }

        private List<XYZ> GetPoints(MeshTriangle meshTriangle)
        {
            return Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();
        }

        private NormalOrientation GetNormalOrientation(Face face)
        {
            var uvs = GetUvs(face);
            if (!uvs.Any())
            {
                return NormalOrientation.Undefinded;
            }

            // The normal is sampled at the mean of only the UVs that projected; for (0,0), (2,0)
            // and (1,3) the center is (1,1).
            var centerUv = GetCenterUV(uvs);
            // Only the Z part of the unit normal decides the orientation, through the
            // GetNormalOrientation extension on double.
            return face.ComputeNormal(centerUv).Normalize().Z.GetNormalOrientation();
        }

        private UV GetCenterUV(IList<UV> uvs)
        {
            return uvs.Aggregate((x, y) => x + y) / uvs.Count;
        }

        private IList<UV> GetUvs(Face face)
        {
            return _points.Select(s =>
                    face
                    .Project(s))
                    .Select(s => s?.UVPoint)
                    .Where(x => x != null)
                    .ToList();
        }

        private Rectangle CreateRectangle()
        {
            return IoCContainer.RectangleCreator.CreateRectangleFromPoints(_points);
        }

        public bool AreSameBorders(MeshTriangleElement meshTriangleElement)
        {
            // Exactly two shared vertex indexes means one shared edge: (1,2,3) against (2,3,7)
            // counts 2 and returns true, while the same triangle counts 3 and returns false.
            return _indexes.Count(x => meshTriangleElement._indexes.Any(s => s.Equals(x))) == 2;
        }
    }
}
