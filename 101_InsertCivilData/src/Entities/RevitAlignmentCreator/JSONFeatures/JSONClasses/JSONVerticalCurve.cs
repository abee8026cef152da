/*
 * Vertical curve of a profile stored as a start point, an intersection point pvi and an end point,
 * with a zero range. CreateCurve builds the two tangents through pvi and asks the resolved
 * ISpiralManager for an asymmetric parabola between them. It passes the horizontal distance on
 * each side of pvi.
 */
using Autodesk.Revit.DB;
using System;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using Newtonsoft.Json;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json.Serialization;
using InsertCivilData.Entities.SpiralManagerNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class JSONVerticalCurve : JSONCurve
    {
        public JSONVerticalCurve() : base()
        {
        }

        internal JSONVerticalCurve(VerticalCurve verticalCurve)
        {
            typeid = "Parabola2DMetadata";
            range = Range.GetZeroRange();
            endPoint = verticalCurve.End.ToEnvJSONPoint();
            startPoint = verticalCurve.Start.ToEnvJSONPoint();
            pvi = verticalCurve.PVI.ToEnvJSONPoint();
        }

        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint endPoint { get; set; }


        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint pvi { get; set; }


        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint startPoint { get; set; }


        public override void SetTransform(Transform transform)
        {
            base.SetTransform(transform);
            endPoint = TransformOfPoint(endPoint, transform);
            startPoint = TransformOfPoint(startPoint, transform);
            pvi = TransformOfPoint(pvi, transform);
            // Builds the curve from the moved points only when none was cached, because the base
            // call has already moved a cached one.
            _curve ??= CreateCurve();
        }

        protected override Curve CreateCurve()
        {
            try
            {
                // Each tangent is lengthened by one unit beyond its outer point, on the side away
                // from pvi.
                var line1 = Line.CreateBound(startPoint.ToXYZ() + (startPoint.ToXYZ() - pvi.ToXYZ()).Normalize(), pvi.ToXYZ());
                var line2 = Line.CreateBound(pvi.ToXYZ(), endPoint.ToXYZ() + (endPoint.ToXYZ() - pvi.ToXYZ()).Normalize());

                // Horizontal lengths on each side of pvi; for example, start x 0, pvi x 50 and end
                // x 120 give 50 and 70, which makes the parabola asymmetric.
                var param1 = pvi.x - startPoint.x;
                var param2 = endPoint.x - pvi.x;
                var line1J = new JSONLine(line1);
                var line2J = new JSONLine(line2);

                Curve _curve = null;
                // Only the curve from the returned tuple is used and the info text is discarded;
                // any exception, including one from a null coordinate, makes the result null.
                _curve = IoCContainer.ResolveMain<ISpiralManager>().CreateAsymmetricParabolaCurve(line1J, line2J, param1.Value, param2.Value, out string info).Item1;

                return _curve;
            }
            catch
            {
                return null;
            }
        }

        private Transform CreateTransformForCurveCalculation()
        {
            return Transform.CreateRotation(XYZ.BasisX, System.Math.PI * 0.5);
        }
    }
}
