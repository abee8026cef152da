/*
 * Arc segment that keeps its start, end, center and a PI point alongside the Revit Arc built
 * through start, end and a third point on the arc.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class CivilArc : CivilCurve
    {
        /// <summary>
        /// Uses the PI it is given as is, which may be null; the other constructor computes PI from
        /// the built arc.
        /// </summary>
        public CivilArc(XYZ startPoint, XYZ endPoint, XYZ center, XYZ pi, XYZ thirdPoint)

        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Center = center;
            PI = pi;
            Curve = Arc.Create(StartPoint, EndPoint, thirdPoint);
        }

        public CivilArc(XYZ startPoint, XYZ endPoint, XYZ center, XYZ thirdPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Center = center;
            Curve = Arc.Create(StartPoint, EndPoint, thirdPoint);
            PI = CalculatePI(Curve);
        }

        public XYZ StartPoint { get; protected set; }

        public XYZ EndPoint { get; protected set; }

        public XYZ Center { get; protected set; }

        public XYZ PI { get; protected set; }
        public override CivilCurve CreateTransformed(Transform transform)
        {
            XYZ newStart = transform.OfPoint(StartPoint);

            XYZ newEnd = transform.OfPoint(EndPoint);

            XYZ newCenter = transform.OfPoint(Center);

            // PI is null where the end tangents do not meet in plan, as on a profile's arc.
            XYZ newPI = PI == null ? null : transform.OfPoint(PI);

            // The midpoint of the parameter range gives a point on the arc, which Arc.Create needs
            // besides the two ends to fix which arc is meant.
            double param = (Curve.GetEndParameter(0) + Curve.GetEndParameter(1)) * 0.5;

            XYZ thirdPointOriginal = Curve.Evaluate(param, false);

            XYZ thirdPoint = transform.OfPoint(thirdPointOriginal);

            return new CivilArc(newStart, newEnd, newCenter, newPI, thirdPoint);
        }

        /// <summary>
        /// The stored ends, center and PI follow the new arc, so CreateTransformed rebuilds it.
        /// </summary>
        public override void SetCurve(Curve curve)
        {
            base.SetCurve(curve);
            StartPoint = curve.GetEndPoint(0);
            EndPoint = curve.GetEndPoint(1);
            // The cast means the curve passed in has to be an Arc. Because base AdjustEndPoint
            // calls this override, adjusting the end also refreshes these stored points.
            Center = ((Arc)curve).Center;
            PI = CalculatePI(curve);
        }
    }
}
