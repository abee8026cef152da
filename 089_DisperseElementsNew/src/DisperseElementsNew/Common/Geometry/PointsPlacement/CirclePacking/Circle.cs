/*
 * Describes a circle for packing as a centre, a radius, a Distance value and a Revit element id
 * field.
 */
using System;
using System.Linq;

namespace DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking
{
    public sealed class Circle
    {
        public double X, Y, Radius, Distance;
        public Autodesk.Revit.DB.ElementId FamilyElementId;
        public Circle(double x, double y, double radius, double distance = double.NaN)
        {
            X = x;
            Y = y;
            Radius = radius;
            // If distance not given, use the distance from the origin
            Distance = double.IsNaN(distance) ? Math.Sqrt(x * x + y * y) : distance;
        }
        /// <summary>
        /// Call after changing X or Y, because Distance is not updated automatically.
        /// </summary>
        public void RecomputeDistance() => Distance = Math.Sqrt(X * X + Y * Y);
    }
}
