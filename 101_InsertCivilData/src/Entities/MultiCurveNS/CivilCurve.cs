/*
 * Base wrapper around a Revit Curve that gives each segment a length, a validity test,
 * transformation and a way to move its end point. Both constructors resolve the XML coordinate
 * transformer and value extractor from the container for subclasses to use. AdjustEndPoint builds
 * a replacement curve by curve kind and installs it through the virtual SetCurve, so subclasses
 * can update their own stored points.
 */
using System;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using Unity;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class CivilCurve
    {
        protected IXmlCoordinateTransformer _coordinateTransformer;
        protected IXmlNodeValuesExtractor _extractor;

        public CivilCurve()
        {
            Init();
        }

        public CivilCurve(Curve curve)
        {
            Init();
            Curve = curve;
        }

        public Curve Curve { get; protected set; }

        /// <summary>
        /// A missing curve counts as length 0, which makes IsValid false.
        /// </summary>
        public double Length => Curve?.Length ?? 0;


        /// <summary>
        /// Treats a curve shorter than 1e-10 in absolute length as invalid.
        /// </summary>
        public bool IsValid()
        {
            return (Math.Abs(Length) > 1e-10);
        }

        private void Init()
        {
            _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        }

        public virtual CivilCurve CreateTransformed(Transform transform)
        {
            return new CivilCurve(Curve?.CreateTransformed(transform));
        }

        /// <summary>
        /// Keeps the start and replaces the end: lines and arcs are rebuilt, and any other curve
        /// becomes a spline.
        /// </summary>
        public virtual void AdjustEndPoint(XYZ newEndPoint)
        {
            SetCurve(AdjustLastPointOfCurve(newEndPoint));
        }

        private Curve AdjustLastPointOfCurve(XYZ newEndPoint)
        {
            if (Curve is Line line)
            {
                return AddPointToLine(line, newEndPoint);
            }

            if (Curve is Arc arc)
            {
                return AddPointToArc(arc, newEndPoint);
            }

            return AddPointToCurve(Curve, newEndPoint);
        }

        /// <summary>
        /// The old arc's midpoint becomes the third point of the new arc, so the new arc passes
        /// through the start, that midpoint and the new end.
        /// </summary>
        private Curve AddPointToArc(Arc arc, XYZ newEndPoint)
        {
            XYZ start = arc.GetEndPoint(0);
            double p1 = arc.GetEndParameter(0);
            double p2 = arc.GetEndParameter(1);

            double param = (p1 + p2) * 0.5;

            XYZ third = arc.Evaluate(param, false);

            return Arc.Create(start, newEndPoint, third);
        }

        /// <summary>
        /// The tessellated points already end at the old end point, so the spline runs through the
        /// old end to the appended point.
        /// </summary>
        private Curve AddPointToCurve(Curve curve, XYZ startPoint)
        {
            var pointsList = curve.Tessellate();

            pointsList.Add(startPoint);

            return HermiteSpline.Create(pointsList, false);
        }

        private Curve AddPointToLine(Line line, XYZ startPoint)
        {
            return Line.CreateBound(line.GetEndPoint(0), startPoint);
        }
        protected XYZ CalculatePI(Curve curve)
        {
            return new CurvePiCalculator().Calculate(curve);
        }

        public virtual void SetCurve(Curve curve)
        {
            Curve = curve;
        }
    }
}
