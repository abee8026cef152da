// Stand-in for the host (Revit API): an elliptical curve with centre, radii and axes, computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class Ellipse : Curve
    {
        private Ellipse(XYZ center, double radiusX, double radiusY, XYZ xDirection, XYZ yDirection, double start, double end)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
            XDirection = xDirection.Normalize();
            YDirection = yDirection.Normalize();
            StartParameter = start;
            EndParameter = end;
        }

        public XYZ Center { get; }

        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter) =>
            new Ellipse(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);

        public override Curve CreateReversed() => new Ellipse(Center, RadiusX, RadiusY, XDirection, YDirection.Negate(), -EndParameter, -StartParameter);

        public override Curve CreateTransformed(Transform transform) =>
            new Ellipse(transform.OfPoint(Center), RadiusX, RadiusY, transform.OfVector(XDirection), transform.OfVector(YDirection), StartParameter, EndParameter);

        public override bool IsCyclic => true;

        public override double Length
        {
            get
            {
                const int steps = 256;
                double length = 0, step = (EndParameter - StartParameter) / steps;
                for (int i = 0; i < steps; i++)
                    length += PointAt(StartParameter + i * step).DistanceTo(PointAt(StartParameter + (i + 1) * step));
                return length;
            }
        }

        protected override XYZ PointAt(double parameter) => Center + XDirection * (RadiusX * Math.Cos(parameter)) + YDirection * (RadiusY * Math.Sin(parameter));

        public XYZ Normal => XDirection.CrossProduct(YDirection);

        public double RadiusX { get; }

        public double RadiusY { get; }

        public XYZ XDirection { get; }

        public XYZ YDirection { get; }
    }
}
