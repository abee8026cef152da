// Stand-in for the host (Revit API): an elliptical arc, computed for real.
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

        public override Curve CreateReversed() => new Ellipse(Center, RadiusX, RadiusY, XDirection, -YDirection, -EndParameter, -StartParameter);

        public override Curve CreateTransformed(Transform transform) =>
            new Ellipse(transform.OfPoint(Center), RadiusX, RadiusY, transform.OfVector(XDirection), transform.OfVector(YDirection), StartParameter, EndParameter);

        public override double Length
        {
            get
            {
                double length = 0;
                var points = Tessellate();
                for (int i = 1; i < points.Count; i++)
                    length += points[i - 1].DistanceTo(points[i]);
                return length;
            }
        }

        public XYZ Normal => XDirection.CrossProduct(YDirection);

        protected override XYZ PointAt(double parameter) => Center + XDirection * (RadiusX * Math.Cos(parameter)) + YDirection * (RadiusY * Math.Sin(parameter));

        public double RadiusX { get; }

        public double RadiusY { get; }

        public override System.Collections.Generic.IList<XYZ> Tessellate()
        {
            var points = new System.Collections.Generic.List<XYZ>();
            for (int i = 0; i <= 32; i++)
                points.Add(PointAt(StartParameter + (EndParameter - StartParameter) * i / 32));
            return points;
        }

        public XYZ XDirection { get; }

        public XYZ YDirection { get; }
    }
}
