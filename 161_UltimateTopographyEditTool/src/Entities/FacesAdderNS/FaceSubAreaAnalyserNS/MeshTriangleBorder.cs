/*
 * Models Revit mesh triangles against a Face so their edges and areas can be compared in the
 * face's UV parameter space. MeshTriangleElement reads the triangle's three vertices and builds an
 * RTree rectangle from them, a Solid from one tessellated face, and a normal orientation sampled
 * at the projected centroid. It then makes a MeshTriangleBorder for each edge and keeps the
 * borders that pass IsValid. Each border keeps its two mesh vertex indices, its projected UV
 * endpoints, a UVLine and a rectangle. Border equality and the shared-edge test both compare
 * vertex indices, not coordinates, and UVLine supplies segment tests with a 1e-10 tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Common.GeometryCreationToolsNS;
using UltimateTopographyEditTool.IoC;
using Face = Autodesk.Revit.DB.Face;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class MeshTriangleBorder
    {
        private readonly IList<XYZ> _points;
        private readonly IList<uint> _indexes;
        private readonly IList<UV> _uvs;
        /// <summary>
        /// ToList returns a new list on each call, so callers cannot change the stored UVs.
        /// </summary>
        public IList<UV> UVs => _uvs.ToList();
        public RTree.Rectangle Rectangle { get; }
        public UVLine UVLine { get; }

        public bool IsValid()
        {
            // GetUVs drops vertices whose projection onto the face is null, so a count below 2
            // means an endpoint did not project.
            return _uvs.Count == 2 && Rectangle != null;
        }

        public MeshTriangleBorder(MeshTriangle meshTriangle, int index, Face face)
        {
            // Wraps the edge so that indexes 0, 1 and 2 give the closed edges 0→1, 1→2 and 2→0;
            // index is expected to be 0 to 2.
            var nextIndex = index == 2 ? 0 : index + 1;
            _points = GetPoints(meshTriangle, index, nextIndex);
            _indexes = GetIndexes(meshTriangle, index, nextIndex);
            // _uvs must be filled before CreateUvLine and the rectangle are built, because both
            // read it.
            _uvs = GetUVs(_points, face);
            UVLine = CreateUvLine();
            Rectangle = IoCContainer.RectangleCreator.GetRectangle(_uvs);
        }

        private UVLine CreateUvLine()
        {
            // Without two projected endpoints there is no segment, so UVLine stays null for
            // borders that fail IsValid.
            if (_uvs.Count != 2)
                return null;

            return new UVLine(_uvs[0], _uvs[1]);
        }

        private IList<UV> GetUVs(IList<XYZ> points, Face face)
        {
            return points.Select(BindMeshTriangles).Where(x => x != null)
                .ToList();

            UV BindMeshTriangles(XYZ s)
            {
                var result = face.Project(s);
                return result == null ? null : result.UVPoint;
            }
        }

        private IList<uint> GetIndexes(MeshTriangle meshTriangle, int index, int nextIndex)
        {
            return new List<uint>()
            {
                meshTriangle.get_Index(index),
                meshTriangle.get_Index(nextIndex)
            };
        }

        private IList<XYZ> GetPoints(MeshTriangle meshTriangle, int index, int nextIndex)
        {
            return new List<XYZ>()
            {
                meshTriangle.get_Vertex(index),
                meshTriangle.get_Vertex(nextIndex)
            };
        }

        public override bool Equals(object? obj)
        {
            if (obj is not MeshTriangleBorder meshTriangleBorder)
                return false;

            // Each index of this border must occur in the other border, so the edges 3→7 and 7→3
            // count as equal whatever their direction.
            if (_indexes.All(BindMeshTriangleBorders))
                return true;

            return false;

            bool BindMeshTriangleBorders(uint x)
            {
                return meshTriangleBorder._indexes.Any(y => y.Equals(x));
            }
        }

        public override int GetHashCode()
        {
            // The product of the two indexes does not depend on their order, which matches Equals;
            // for example, indexes 3 and 7 hash to 21.
            return (int)_indexes.Aggregate((x, y) => x * y);
        }
    }

    internal class MeshTriangleElement
    {
        private readonly List<XYZ> _points;
        private readonly IList<uint> _indexes;

        public RTree.Rectangle Rectangle { get; }
        public IList<MeshTriangleBorder> Borders { get; }
        public Solid Solid { get; }
        public NormalOrientation NormalOrientation { get; }

        public bool IsValid()
        {
            // An element is valid only when all three edges kept both projected endpoints.
            return Borders.Count == 3;
        }

        public MeshTriangleElement(MeshTriangle meshTriangle, Face face)
        {
            // _points must be set first, because CreateRectangle, CreateSolid and
            // GetNormalOrientation all read it.
            _points = GetPoints(meshTriangle);
            Rectangle = CreateRectangle();
            Solid = CreateSolid();
            _indexes = GetIndexes(meshTriangle);
            NormalOrientation = GetNormalOrientation(face);
            Borders = CollectBorders(meshTriangle, face);
        }

        private Solid CreateSolid()
        {
            var tessellatedFace = new TessellatedFace(_points, ElementId.InvalidElementId);
            // Yields null when the created geometry is not a Solid.
            return GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace>(){tessellatedFace}) as Solid;
        }

        private IList<MeshTriangleBorder> CollectBorders(MeshTriangle meshTriangle, Face face)
        {
            return Enumerable.Range(0, 3).Select(s => new MeshTriangleBorder(meshTriangle, s, face))
                .Where(x => x.IsValid()).ToList();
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
            // With no projected vertex there is no centroid to sample, so the triangle is classed
            // as NonFlat.
            if (!uvs.Any())
                return NormalOrientation.NonFlat;

            var centerUv = GetCenterUV(uvs);
            // The mean of the projected UVs is the sample point; for example, (0,0), (2,0) and
            // (1,3) give (1,1), and the Z of the unit normal there picks the orientation.
            return face.ComputeNormal(centerUv).Normalize().Z.GetNormalOrientation();
        }

        private UV GetCenterUV(IList<UV> uvs)
        {
            return uvs.Aggregate((x, y) => x + y) / uvs.Count;
        }

        private IList<UV> GetUvs(Face face)
        {
            return _points.Select(BindMeshTriangles).Where(x => x != null)
                .ToList();

            UV BindMeshTriangles(XYZ s)
            {
                var result = face.Project(s);
                return result == null ? null : result.UVPoint;
            }
        }

        private RTree.Rectangle CreateRectangle()
        {
            return IoCContainer.RectangleCreator
                .CreateRectangleFromPoints(_points);
        }

        public bool AreSameBorders(MeshTriangleElement meshTriangleElement)
        {
            // Exactly two shared vertex indexes mean a common edge; three shared indexes mean the
            // same triangle, which returns false.
            return _indexes.Count(BindMeshTriangles) == 2;

            bool BindMeshTriangles(uint x)
            {
                return meshTriangleElement._indexes.Any(s => s.Equals(x));
            }
        }
    }

    internal class UVLine
    {
        public UV StartPoint { get; }
        public UV EndPoint { get; }

        public UVLine(UV start, UV end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        private const double Tolerance = 1e-10;

        public UV Intersect(UVLine uvLine)
        {
            var direction1 = this.EndPoint - this.StartPoint;
            var direction2 = uvLine.EndPoint - uvLine.StartPoint;

            // A near-zero cross product means the segments are parallel or one has zero length, so
            // no point is returned, even for collinear overlaps.
            if (Math.Abs(direction1.CrossProduct(direction2)) < Tolerance)
                return null;

            // The parameter along this segment comes from cross(q−p, s) / cross(r, s); for
            // (0,0)-(2,0) against (1,−1)-(1,1), this is 2/4 = 0.5.
            var t1 = (uvLine.StartPoint - this.StartPoint).CrossProduct(direction2) / direction1.CrossProduct(direction2);

            if (!IsBetweenZeroAndOne(t1))
                return null;

            // A value just outside [0,1] but within tolerance is clamped, so the returned point
            // stays on this segment.
            t1 = AdjustToZeroOrOne(t1);

            // The other segment's parameter only decides whether they meet; in the example above
            // it is −2/−4 = 0.5.
            var t2 = (this.StartPoint - uvLine.StartPoint).CrossProduct(direction1) / direction2.CrossProduct(direction1);

            if (!IsBetweenZeroAndOne(t2))
                return null;

            // In the example this gives (0,0) + (2,0)·0.5 = (1,0).
            return this.StartPoint + direction1 * t1;
        }

        private bool IsBetweenZeroAndOne(double d)
        {
            return d is > -Tolerance and < 1 + Tolerance;
        }

        private double AdjustToZeroOrOne(double d)
        {
            if (d > 1)
                return 1;

            if (d < 0)
                return 0;

            return d;
        }

        public bool IsOnLine(UV uv)
        {
            var toPoint = uv - this.StartPoint;
            var crossProduct = (this.EndPoint-this.StartPoint).CrossProduct(toPoint);

            // The point must lie on the line and between the ends.
            if (Math.Abs(crossProduct) > Tolerance)
                return false;

            // The dot product runs from 0 at the start to the squared length at the end, which
            // bounds the point without a square root.
            var dotProduct = (this.EndPoint-this.StartPoint).DotProduct(toPoint);
            return dotProduct > -Tolerance && dotProduct < (this.EndPoint-this.StartPoint).DotProduct(this.EndPoint-this.StartPoint) + Tolerance;
        }
    }
}
