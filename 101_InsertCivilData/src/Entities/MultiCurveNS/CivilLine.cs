/*
 * Straight segment that records its start and end points and rebuilds itself as a CivilLine when
 * transformed.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class CivilLine : CivilCurve
    {
        public CivilLine(Curve curve) : base(curve)
        {
            StartPoint = curve.GetEndPoint(0);
            EndPoint = curve.GetEndPoint(1);
        }

        /// <summary>
        /// This constructor builds the bound line from the two points itself.
        /// </summary>
        public CivilLine(XYZ firstPoint, XYZ secondPoint)
        {
            StartPoint = firstPoint;
            EndPoint = secondPoint;
            Curve = Line.CreateBound(firstPoint, secondPoint);
        }

        public XYZ StartPoint { get; private set; }

        public XYZ EndPoint { get; private set; }
        public override CivilCurve CreateTransformed(Transform transform)
        {
            // The end points are read again from the transformed curve by the curve-taking
            // constructor.
            return new CivilLine(Curve.CreateTransformed(transform));
        }
    }
}
