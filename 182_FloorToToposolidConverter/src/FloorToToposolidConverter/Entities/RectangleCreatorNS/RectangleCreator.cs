/*
 * Builds RTree.Rectangle boxes around Revit geometry and loads them into RTree indexes, with the
 * source object stored as the payload of each box. Each geometric overload ends in the point-list
 * GetRectangle, which pads the coordinate extremes by a tolerance and converts them to float. The
 * GetTree methods box each element in turn with one of the single-item overloads. Callers can then
 * query a tree for elements whose boxes intersect a search box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace FloorToToposolidConverter.Entities.RectangleCreatorNS
{
    public class RectangleCreator : IRectangleCreator
    {
        public RectangleCreator()
        {
        }

        /// <summary>
        /// Pads the min and max of each axis by tolerance. When isFlat is set, Z becomes the fixed
        /// band 0..1, so every box overlaps on Z and queries act in plan only. Example: (0,0,5) and
        /// (2,3,7) at 0.001 give X -0.001..2.001, Y -0.001..3.001 and Z 4.999..7.001. An empty list
        /// throws from Min.
        /// </summary>
        public Rectangle GetRectangle(IList<XYZ> points, double tolerance = 0.001,
            bool isFlat = false)
        {
            var xMin = (float) (points.Min(p => p.X) - tolerance);
            var yMin = (float) (points.Min(p => p.Y) - tolerance);
            var zMin = isFlat ? 0 : (float) (points.Min(p => p.Z) - tolerance);
            var xMax = (float) (points.Max(p => p.X) + tolerance);
            var yMax = (float) (points.Max(p => p.Y) + tolerance);
            var zMax = isFlat ? 1 : (float) (points.Max(p => p.Z) + tolerance);
            var rectangle = new Rectangle(xMin, yMin, xMax, yMax, zMin, zMax);
            return rectangle;
        }

        public Rectangle GetRectangle(XYZ point, double tolerance = 0.001, bool isFlat = false)
        {
            var rec = GetRectangle(new List<XYZ> {point}, tolerance, isFlat);
            return rec;
        }

        /// <summary>
        /// Copies the box Min and Max as they are, with no tolerance and no flattening.
        /// </summary>
        public Rectangle GetRectangle(BoundingBoxXYZ bBox)
        {
            var rectangle = new Rectangle((float) bBox.Min.X, (float) bBox.Min.Y, (float) bBox.Max.X,
                (float) bBox.Max.Y, (float) bBox.Min.Z, (float) bBox.Max.Z);
            return rectangle;
        }

        public Rectangle GetRectangle(Curve border, double tolerance = 0.001,
            bool isFlat = false)
        {
            // The box bounds the points Tessellate returns, which cover the curve's interior as
            // well as its two ends.
            var points = border.Tessellate();
            var rec = GetRectangle(points, tolerance, isFlat);
            return rec;
        }

        /// <summary>
        /// Each curve is boxed with the default 0.001 tolerance and its real Z range.
        /// </summary>
        public RTree<Curve> GetTree(IList<Curve> curves, double tolerance = 0.001)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var rectangle = GetRectangle(curve);
                tree.Add(rectangle, curve);
            }

            return tree;
        }

        public RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = 0.001)
        {
            var tree = new RTree<XYZ>();
            foreach (var xyz in points)
            {
                var rectangle = GetRectangle(xyz);
                tree.Add(rectangle, xyz);
            }

            return tree;
        }

        public RTree<T> GetTreeGeneric<T>(IList<T> elements)
        {
            var tree = new RTree<T>();
            // T must expose a Rectangle property with the name held in Constants. If T lacks it,
            // the method returns null, not an empty tree. Elements whose value is null or not a
            // Rectangle are left out of the tree.
            var property = typeof(T).GetProperty(Constants.Constants.BOUNDING_BOX_PROPERTY_NAME);

            if (property == null)
            {
                return null;
            }

            foreach (var element in elements)
            {
                var rectangle = property.GetValue(element) as Rectangle;
                if (rectangle != null) tree.Add(rectangle, element);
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

        public Rectangle GetRectangle(IList<Face> faces)
        {
            // Takes the start point of each edge in every edge loop of all faces, giving one point
            // per edge.
            var xyzs = faces.SelectMany(f => f.GetEdgesAsCurveLoops().SelectMany(el => el.Select(c => c.GetEndPoint(0))))
                .ToList();
            return GetRectangle(xyzs);
        }

        public RTree<SlabShapeVertex> GetTree(List<SlabShapeVertex> slabShapeVertices)
        {
            var tree = new RTree<SlabShapeVertex>();
            foreach (var slabShapeVertex in slabShapeVertices)
            {
                var rectangle = GetRectangle(slabShapeVertex.Position);
                tree.Add(rectangle, slabShapeVertex);
            }

            return tree;
        }

        private Rectangle GetRectangle(Face face)
        {
            // Triangulates the face and boxes the mesh vertices with the default tolerance.
            var mesh = face.Triangulate(1);
            var vertices = mesh.Vertices;
            return GetRectangle(vertices);
        }
    }
}
