// Stand-in for the host (Revit API): a straight line, bound between two points or unbound.
namespace Autodesk.Revit.DB
{
    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction, double start, double end, bool isBound)
        {
            Origin = origin;
            Direction = direction;
            StartParameter = start;
            EndParameter = end;
            IsBound = isBound;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            if (length < 1e-9)
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points are too close to make a line.");
            return new Line(endpoint1, (endpoint2 - endpoint1) / length, 0, length, true);
        }

        public override Curve CreateReversed() => CreateBound(GetEndPoint(1), GetEndPoint(0));

        public override Curve CreateTransformed(Transform transform) => IsBound
            ? CreateBound(transform.OfPoint(GetEndPoint(0)), transform.OfPoint(GetEndPoint(1)))
            : CreateUnbound(transform.OfPoint(Origin), transform.OfVector(Direction));

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction.Normalize(), -1e6, 1e6, false);

        public XYZ Direction { get; }

        public override double Length => EndParameter - StartParameter;

        public XYZ Origin { get; }

        protected override XYZ PointAt(double parameter) => Origin + Direction * parameter;
    }
}
