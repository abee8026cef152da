using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace InsertCivilData.Entities.RectangleCreatorNS
{
    internal class RectangleCreator : IRectangleCreator
    {
        /// <summary>
        /// Tessellation gives the curve's vertices, so the box covers the approximated shape. For a
        /// straight line that is just its endpoints.
        /// </summary>
        public Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.01)
        {
            IList<XYZ> points = curve.Tessellate();
            return GetRectangleFromPoints(points, tolerance);
        }
        /// <summary>
        /// Builds an axis-aligned box padded by tolerance on every side. For example, points
        /// (0,0,0) and (2,1,0) with 0.01 give X −0.01..2.01, Y −0.01..1.01, Z −0.01..0.01. An empty
        /// list throws from Min.
        /// </summary>
        public Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.01)
        {
            var xMin = (float)(points.Min(s => s.X) - tolerance);
            var yMin = (float)(points.Min(s => s.Y) - tolerance);
            var zMin = (float)(points.Min(s => s.Z) - tolerance);
            var xMax = (float)(points.Max(s => s.X) + tolerance);
            var yMax = (float)(points.Max(s => s.Y) + tolerance);
            var zMax = (float)(points.Max(s => s.Z) + tolerance);
            return new Rectangle(xMin, yMin, xMax, yMax, zMin, zMax);
        }
        /// <summary>
        /// A single point becomes a cube with a side of 2·tolerance.
        /// </summary>
        public Rectangle GetRectangleFromPoints(XYZ point, double tolerance = 0.01)
        {
            return GetRectangleFromPoints(new List<XYZ> { point }, tolerance);
        }
    }
}
