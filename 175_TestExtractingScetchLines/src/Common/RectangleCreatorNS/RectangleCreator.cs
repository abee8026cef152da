/*
 * Builds axis-aligned bounding boxes around Revit geometry so curves and faces can be indexed in
 * R-trees. Each shape is first reduced to a list of XYZ points: triangle vertices, face
 * triangulation vertices or curve tessellation points. CreateRectangleFromPoints takes the minimum
 * and maximum on each axis and widens them by the tolerance given to the constructor. The GetTree
 * methods add each element under its own box. UV lists get a flat box with a fixed Z range, and
 * GetOutlineForPoints returns the same padded bounds as a Revit Outline.
 */
namespace TestExtractingScetchLines.Common.RectangleCreatorNS
{
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;

    using RTree;

    using RTree = global::RTree.RTree<Autodesk.Revit.DB.Curve>;
    using Rectangle = global::RTree.Rectangle;

    internal class RectangleCreator
    {
        /// <summary>
        /// Padding added on both sides of every axis, so even a single point gets a box twice this
        /// value wide.
        /// </summary>
        private readonly float _projectTolerance;

        public RectangleCreator(float projectTolerance)
        {
            _projectTolerance = projectTolerance;
        }

        public Rectangle GetRectangle(MeshTriangle meshTriangle)
        {
            // Reads vertex indices 0 through 2 from the triangle, and every index read feeds the
            // min/max bounds.
            var points = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex)
                .ToList();

            return CreateRectangleFromPoints(points);
        }

        public Rectangle GetRectangle(IList<Face> faces)
        {
            var points = CollectPointsFromFaces(faces);
            return CreateRectangleFromPoints(points);
        }

        private IList<XYZ> CollectPointsFromFaces(IList<Face> faces)
        {
            return faces
                .SelectMany(s => s.Triangulate().Vertices)
                .ToList();
        }

        public Rectangle GetRectangle(IList<UV> uvs)
        {
            // An empty list returns null here, because Min on an empty sequence would throw.
            if (!uvs.Any())
            {
                return null;
            }

            float x1 = (float)(uvs.Min(x => x.U) - _projectTolerance);
            float x2 = (float)(uvs.Max(x => x.U) + _projectTolerance);

            float y1 = (float)(uvs.Min(x => x.V) - _projectTolerance);
            float y2 = (float)(uvs.Max(x => x.V) + _projectTolerance);

            // The last two arguments are the Z bounds, as in CreateRectangleFromPoints, so every
            // UV box gets the fixed Z range 1 to 2.
            var rectangle = new Rectangle(x1, y1, x2, y2, 1, 2);

            return rectangle;
        }

        /// <summary>
        /// Uses the same padding as CreateRectangleFromPoints but returns the corners as a Revit
        /// Outline; the values still pass through float.
        /// </summary>
        public Outline GetOutlineForPoints(IList<XYZ> points)
        {
            float minX = (float)(points.Min(x => x.X) - _projectTolerance);
            float maxX = (float)(points.Max(x => x.X) + _projectTolerance);

            float minY = (float)(points.Min(x => x.Y) - _projectTolerance);
            float maxY = (float)(points.Max(x => x.Y) + _projectTolerance);

            float minZ = (float)(points.Min(x => x.Z) - _projectTolerance);
            float maxZ = (float)(points.Max(x => x.Z) + _projectTolerance);

            Outline outline = new Outline(
                new XYZ(minX, minY, minZ),
                new XYZ(maxX, maxY, maxZ));

            return outline;
        }

        public RTree GetTree(IList<Curve> curves)
        {
            RTree tree = new RTree();
            foreach (var curve in curves)
            {
                Rectangle rectangle = GetRectangle(curve);
                // Each curve is added under the box of its own tessellated points.
                tree.Add(rectangle, curve);
            }

            return tree;
        }
        
        public RTree<Face> GetTree(IList<Face> faces)
        {
            var tree = new RTree<Face>();
            foreach (var face in faces)
            {
                var rectangle = GetRectangle(face);
                tree.Add(rectangle, face);
            }

            return tree;
        }

        /// <summary>
        /// Boxes a single face's triangulation for the face tree, while the public
        /// IList&lt;Face&gt; overload boxes all faces together.
        /// </summary>
        private Rectangle GetRectangle(Face face)
        {
            var triangule = face.Triangulate();
            return CreateRectangleFromPoints(triangule.Vertices);
        }

        public Rectangle GetRectangle(IList<Curve> curves)
        {
            // Pools the tessellation points of all curves, so the result is one box around the
            // whole set.
            var points = curves.SelectMany(s => s.Tessellate()).ToList();
            return CreateRectangleFromPoints(points);
        }

        public Rectangle GetRectangle(XYZ point)
        {
            // A single point yields a cube centred on it with sides twice the tolerance.
            return CreateRectangleFromPoints(new List<XYZ>{point});
        }

        /// <summary>
        /// With tolerance 0.01, points (0,0,0) and (2,1,0) give X from -0.01 to 2.01, Y from -0.01
        /// to 1.01 and Z from -0.01 to 0.01. Doubles are cast to float, so very large coordinates
        /// lose precision, and an empty list makes Min throw.
        /// </summary>
        public Rectangle CreateRectangleFromPoints(IList<XYZ> points)
        {
            float minX = (float)(points.Min(x => x.X) - _projectTolerance);
            float maxX = (float)(points.Max(x => x.X) + _projectTolerance);

            float minY = (float)(points.Min(x => x.Y) - _projectTolerance);
            float maxY = (float)(points.Max(x => x.Y) + _projectTolerance);

            float minZ = (float)(points.Min(x => x.Z) - _projectTolerance);
            float maxZ = (float)(points.Max(x => x.Z) + _projectTolerance);

            var rectangle = new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
            return rectangle;
        }

        public Rectangle GetRectangle(Curve curve)
        {
            // Tessellation gives points along the curve, so the box covers those points plus the
            // tolerance.
            IList<XYZ> points = curve.Tessellate();
            return CreateRectangleFromPoints(points);
        }
    }
}
