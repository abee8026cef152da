/*
 * Circular arc in JSON form: centre, radius vector from the centre to the start point, turning
 * direction, and the swept fraction of a full circle in range.high. CreateCurve rebuilds a Revit
 * Arc by rotating the start point about the centre, and SetTransform moves the stored values along
 * with any cached curve.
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
    public class JSONCircle : JSONCurve
    {
        public JSONCircle() : base()
        {
        }

        public JSONCircle(Arc arc)
        {
            BaseConstructor(arc);
        }

        internal JSONCircle(CivilArc civilArc)
        {
            BaseConstructor(civilArc.Curve as Arc);
        }

        private void BaseConstructor(Arc arc)
        {
            var tessellation = arc.Tessellate();
            center = arc.Center.ToEnvJSONPoint();
            // The first tessellation point is the arc start, so radius points from the centre to
            // where the arc begins.
            radius = (tessellation[0] - arc.Center).ToEnvJSONPoint();
            typeid = "Circle2DMetadata";
            // A downward normal means the arc runs clockwise in plan.
            clockwise = arc.Normal.Z < 0 ? true : false;
            range = new Range(arc);
        }

        [Group(JsonGroupType.Bool)]
        public bool clockwise { get; set; }

        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint center { get; set; }

        [Group(JsonGroupType.Vector2D)]
        public EnvJSONPoint radius { get; set; }
        public override void SetTransform(Transform transform)
        {
            base.SetTransform(transform);
            center = transform.OfPoint(center.ToXYZ()).ToEnvJSONPoint();
            radius = transform.OfVector(radius.ToXYZ()).ToEnvJSONPoint();
            // A transform whose BasisZ.Z is not positive flips the plane, so the turning direction
            // is reversed; range.high needs no change because a swept fraction does not depend on
            // scale.
            clockwise = transform.BasisZ.Z > 0 ? clockwise : !clockwise;
            _curve ??= CreateCurve();
        }

        protected override Curve CreateCurve()
        {
            try
            {
                var endPoint = center.ToXYZ();
                var startPoint = (center + radius).ToXYZ();
                // For example, high 0.25 sweeps π/2; with centre (0,0) and radius (10,0) turning
                // counterclockwise, the end is (0,10) and the middle point is (7.07,7.07). The
                // local endPoint holds the centre of rotation.
                var angle = 2 * Math.PI * range.high.Value;
                var end = Transform.CreateRotationAtPoint(clockwise ? XYZ.BasisZ.Negate() : XYZ.BasisZ, angle, endPoint).OfPoint(startPoint);
                var tessellate = Transform.CreateRotationAtPoint(clockwise ? XYZ.BasisZ.Negate() : XYZ.BasisZ, angle * 0.5, endPoint).OfPoint(startPoint);
                var _curve = Arc.Create(startPoint, end, tessellate);
                return _curve;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
