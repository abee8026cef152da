/*
 * Builds padded axis-aligned bounding boxes around Revit geometry and loads them into RTree
 * indexes keyed by that geometry. The geometry can be mesh triangles, faces, curves, points, UV
 * points and lines, or slab shape vertices. Most overloads first turn their input into a list of
 * XYZ points, by triangulating faces or tessellating curves, and then hand it to
 * CreateRectangleFromPoints. That method pads every axis by the injected tolerance's
 * MinDistanceBetweenPoints. The "flat" and UV variants fill only X and Y and pass fixed last
 * arguments 1 and 0, and variants that take an explicit tolerance pad by that value instead.
 * GetRectangle for a curve temporarily overwrites the shared tolerance object's
 * MinDistanceBetweenPoints and restores it afterwards.
 */
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS
{
    /// <summary>
    /// Creates rectangle from points.
    /// </summary>
    internal class RectangleCreator : IRectangleCreator
    {
        #region Private Fields

        /// <summary>
        /// Shared tolerance source: MinDistanceBetweenPoints pads rectangles and OutlineTolerance
        /// pads outlines. Its MinDistanceBetweenPoints is also written by the curve overload of
        /// GetRectangle.
        /// </summary>
        private readonly IProjectTolerance _projectTolerance;

        #endregion Private Fields

        #region Public Constructors

        public RectangleCreator(IProjectTolerance projectTolerance)
        {
            _projectTolerance = projectTolerance;
        }

        #endregion Public Constructors

        #region Public Methods

        public RTree.Rectangle GetRectangle(MeshTriangle meshTriangle)
        {
            // Vertices are read with indices 0 through 2, three calls, so the box covers whatever
            // get_Vertex returns for each of those indices.
            var points = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();
            return CreateRectangleFromPoints(points);
        }

        public Rectangle GetRectangle(IList<Autodesk.Revit.DB.Face> faces)
        {
            // The points of all faces are merged, so the result is one box enclosing every face
            // rather than one box per face.
            var points = CollectPointsFromFaces(faces);

            return CreateRectangleFromPoints(points);
        }

        private IList<XYZ> CollectPointsFromFaces(IList<Autodesk.Revit.DB.Face> faces)
        {
            // A face whose Triangulate returns null, or whose mesh has null Vertices, adds no
            // points instead of failing the whole list. If no face yields points, the caller gets
            // null.
            return faces.SelectMany(s =>
            {
                var mesh = s.Triangulate();
                var vertices = mesh?.Vertices;
                if (vertices == null)
                    vertices = new List<XYZ>();

                return vertices;
            }).ToList();
        }

        public Rectangle GetRectangle(IList<UV> uvs)
        {
            // An empty list gives null, matching CreateRectangleFromPoints, because Min and Max
            // would throw on an empty sequence.
            if (!uvs.Any())
            {
                return null;
            }

            // U maps to X and V to Y, each padded by MinDistanceBetweenPoints. For example, (0,0)
            // and (2,1) with padding 0.01 give X -0.01..2.01 and Y -0.01..1.01.
            var minX = (float)(uvs.Min(x => x.U) - _projectTolerance.MinDistanceBetweenPoints);
            var maxX = (float)(uvs.Max(x => x.U) + _projectTolerance.MinDistanceBetweenPoints);
            var minY = (float)(uvs.Min(x => x.V) - _projectTolerance.MinDistanceBetweenPoints);
            var maxY = (float)(uvs.Max(x => x.V) + _projectTolerance.MinDistanceBetweenPoints);

            return new Rectangle(minX, minY, maxX, maxY, 1, 0);
        }

        public Outline GetOutlineForPoints(IList<XYZ> points)
        {
            // There is no empty check here, so the list must hold at least one point. Padding uses
            // OutlineTolerance, not MinDistanceBetweenPoints, and the float casts round each bound
            // before it returns to double in XYZ.
            var minX = (float)(points.Min(x => x.X) - _projectTolerance.OutlineTolerance);
            var maxX = (float)(points.Max(x => x.X) + _projectTolerance.OutlineTolerance);
            var minY = (float)(points.Min(x => x.Y) - _projectTolerance.OutlineTolerance);
            var maxY = (float)(points.Max(x => x.Y) + _projectTolerance.OutlineTolerance);
            var minZ = (float)(points.Min(x => x.Z) - _projectTolerance.OutlineTolerance);
            var maxZ = (float)(points.Max(x => x.Z) + _projectTolerance.OutlineTolerance);

            return new Outline(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ));
        }

        public Rectangle GetRectangle(UVLine uvLine)
        {
            // The box covers only the two endpoints, which is enough for a straight segment.
            var uvPoints = new List<UV> { uvLine.StartPoint, uvLine.EndPoint };
            return GetRectangle(uvPoints);
        }

        public RTree<Curve> GetTree(IList<Curve> curves, double tolerance = 0.001)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                // The default tolerance is always passed here, so each curve's box is padded by it
                // rather than by the project value.
                tree.Add(GetRectangle(curve, tolerance), curve);
            }

            return tree;
        }

        public RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = 0.001)
        {
            var tree = new RTree<XYZ>();
            foreach (var point in points)    
            {
                tree.Add(GetRectangle(point, tolerance), point);
            }

            return tree;
        }

        public RTree<Autodesk.Revit.DB.Face> GetTree(IList<Autodesk.Revit.DB.Face> faces)
        {
            var tree = new RTree<Autodesk.Revit.DB.Face>();
            foreach (var face in faces)
            {
                // Faces that give no vertices produce null and are left out of the tree.
                var rect = GetRectangle(face);
                if (rect != null)
                {
                    tree.Add(rect, face);
                }
            }

            return tree;
        }

        public RTree<XYZ> GetFlatTree(IList<XYZ> points, double tolerance = 0.001)
        {
            var tree = new RTree<XYZ>();
            foreach (var point in points)
            {
                // A single point always yields a rectangle, so this check never skips an entry for
                // point input.
                var rect = GetFlatRectangle(point, tolerance);
                if (rect != null)
                {
                    tree.Add(rect, point);
                }
            }

            return tree;
        }

        public RTree<Curve> GetFlatTree(IList<Curve> curves, double tolerance = 0.001)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                // A curve whose tessellation is empty gives null and is skipped.
                var rect = GetFlatRectangle(curve, tolerance);
                if (rect != null)
                {
                    tree.Add(rect, curve);
                }
            }

            return tree;
        }

        public Rectangle GetFlatRectangle(XYZ point, double tolerance = 0.001)
        {
            // The result is a square of side 2 × tolerance in XY. Point Z plays no part.
            var minX = (float)(point.X - tolerance);
            var maxX = (float)(point.X + tolerance);
            var minY = (float)(point.Y - tolerance);
            var maxY = (float)(point.Y + tolerance);

            return new Rectangle(minX, minY, maxX, maxY, 1, 0);
        }

        public Rectangle GetFlatRectangle(IList<XYZ> points, double tolerance = 0.001)
        {
            if (!points.Any())
            {
                return null;
            }

            // Tolerance here is the argument, not the project tolerance. The input's Z range is
            // not used in the result.
            var minX = (float)(points.Min(x => x.X) - tolerance);
            var maxX = (float)(points.Max(x => x.X) + tolerance);
            var minY = (float)(points.Min(x => x.Y) - tolerance);
            var maxY = (float)(points.Max(x => x.Y) + tolerance);

            return new Rectangle(minX, minY, maxX, maxY, 1, 0);
        }

        public RTree<EnvCrease> GetTree(IList<EnvCrease> creases)
        {
            var tree = new RTree<EnvCrease>();
            foreach (var crease in creases)
            {
                // The crease already carries its own rectangle, so nothing is computed here.
                tree.Add(crease.Rectangle, crease);
            }

            return tree;
        }

        public RTree<SlabShapeVertex> GetTree(IList<SlabShapeVertex> slabShapeVertices, double tolerance)
        {
            var tree = new RTree<SlabShapeVertex>();
            foreach (var slabShapeVertex in slabShapeVertices)
            {
                // Each vertex becomes a cube of half-size tolerance around its position,
                // independent of the project tolerance.
                var rect = GetRectangle(slabShapeVertex.Position, tolerance);
                tree.Add(rect, slabShapeVertex);
            }

            return tree;
        }

        public Rectangle GetFlatRectangle(Curve curve, double tolerance = 0.001)
        {
            // The box is built from the tessellated polyline, so the curve's extent is taken from
            // the tessellation points.
            var points = curve.Tessellate();
            return GetFlatRectangle(points, tolerance);
        }

        private Rectangle GetRectangle(Autodesk.Revit.DB.Face face)
        {
            var mesh = face.Triangulate();
            var vertices = mesh?.Vertices;
            if (vertices == null)
                vertices = new List<XYZ>();

            return CreateRectangleFromPoints(vertices);
        }

        public Rectangle GetRectangle(IList<Curve> curves)
        {
            // All curves are tessellated into one point list, giving a single box around the whole
            // set.
            var vertices = curves.SelectMany(s => s.Tessellate()).ToList();

            return CreateRectangleFromPoints(vertices);
        }

        public Rectangle GetRectangle(XYZ point)
        {
            // A single point becomes a cube padded by MinDistanceBetweenPoints on every side.
            return CreateRectangleFromPoints(new List<XYZ> { point });
        }

        public Rectangle GetRectangle(XYZ point, double tolerance)
        {
            // The arguments run X range, Y range, then Z range. For example, point (1,2,3) with
            // tolerance 0.5 gives X 0.5..1.5, Y 1.5..2.5 and Z 2.5..3.5.
            return new Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                (float)(point.Z - tolerance),
                (float)(point.Z + tolerance));
        }

        public Rectangle CreateRectangleFromPoints(IList<XYZ> points)
        {
            // Every overload that funnels points here inherits this null result for empty input.
            if (!points.Any())
            {
                return null;
            }

            // Each bound is moved outward by MinDistanceBetweenPoints and then cast to float, the
            // precision RTree rectangles are built from here.
            var minX = (float)(points.Min(x => x.X) - _projectTolerance.MinDistanceBetweenPoints);
            var maxX = (float)(points.Max(x => x.X) + _projectTolerance.MinDistanceBetweenPoints);
            var minY = (float)(points.Min(x => x.Y) - _projectTolerance.MinDistanceBetweenPoints);
            var maxY = (float)(points.Max(x => x.Y) + _projectTolerance.MinDistanceBetweenPoints);
            var minZ = (float)(points.Min(x => x.Z) - _projectTolerance.MinDistanceBetweenPoints);
            var maxZ = (float)(points.Max(x => x.Z) + _projectTolerance.MinDistanceBetweenPoints);

            return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
        }

        public Rectangle GetRectangle(Curve curve, double? tolerance = null)
        {
            // The current padding is saved because CreateRectangleFromPoints reads it from the
            // shared tolerance object. A temporary override is the only way to change the padding
            // for this call.
            double previusTolerance = _projectTolerance.MinDistanceBetweenPoints;
            if (tolerance != null)
            {
                // From here until the restore below, any other reader of this tolerance object
                // sees the override value.
                _projectTolerance.MinDistanceBetweenPoints = (double)tolerance;
            }

            var points = curve.Tessellate();
            var rectangle = CreateRectangleFromPoints(points);
            if (tolerance != null)
            {
                // The restore runs only when an override was made, which brings the shared value
                // back to what it was on entry.
                _projectTolerance.MinDistanceBetweenPoints = previusTolerance;
            }

            return rectangle;
        }
        #endregion Public Methods
    }
}
