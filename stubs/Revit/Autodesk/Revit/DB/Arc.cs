// Stand-in for the host (Revit API): a circular arc (or circle) with centre, radius and plane, computed for real.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
            StartParameter = startAngle;
            EndParameter = endAngle;
        }

        public XYZ Center { get; }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc;
            XYZ normal = a.CrossProduct(b);
            if (normal.GetLength() < 1e-9)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The points lie on one line.");
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(normal) / (2 * normal.DotProduct(normal));
            XYZ n = normal.Normalize().Negate();
            XYZ xAxis = (end0 - center).Normalize();
            XYZ yAxis = n.CrossProduct(xAxis);
            var arc = new Arc(center, center.DistanceTo(end0), 0, 0, xAxis, yAxis);
            double end = arc.AngleOf(end1);
            if (arc.AngleOf(pointOnArc) > end)
                return new Arc(center, arc.Radius, 0, 2 * Math.PI - arc.AngleOf(end1), xAxis, yAxis.Negate());
            return new Arc(center, arc.Radius, 0, end, xAxis, yAxis);
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) =>
            new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        private double AngleOf(XYZ point)
        {
            XYZ v = point - Center;
            double angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override Curve CreateReversed() => IsBound ? Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true)) : this;

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius, StartParameter, EndParameter, transform.OfVector(XDirection), transform.OfVector(YDirection));

        public override bool IsCyclic => true;

        public override double Length => Radius * (EndParameter - StartParameter);

        public XYZ Normal => XDirection.CrossProduct(YDirection);

        protected override XYZ PointAt(double parameter) => Center + XDirection * (Radius * Math.Cos(parameter)) + YDirection * (Radius * Math.Sin(parameter));

        public double Radius { get; }

        public override IList<XYZ> Tessellate()
        {
            int segments = Math.Max(2, (int)Math.Ceiling((EndParameter - StartParameter) / (Math.PI / 36)));
            var points = new List<XYZ>();
            for (int i = 0; i <= segments; i++)
                points.Add(PointAt(StartParameter + (EndParameter - StartParameter) * i / segments));
            return points;
        }

        public XYZ XDirection { get; }

        public XYZ YDirection { get; }
    }
}
