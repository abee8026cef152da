/*
 * Straight segment stored as a start point and a vector to its end, with a zero Line range;
 * CreateCurve turns these back into a bound Revit Line in the XY plane.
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
    public class JSONLine : JSONCurve
    {
        public JSONLine() : base()
        {
        }

        internal JSONLine(CivilLine civilLine)
        {
            var line = civilLine.Curve as Line;
            BaseConstructor(line);
        }

        public JSONLine(Line line)
        {
            BaseConstructor(line);
        }

        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint position { get; set; }



        [Group(JsonGroupType.Vector2D)]
        public EnvJSONPoint direction { get; set; }

        private void BaseConstructor(Line line)
        {
            range = Range.GetZeroRange();
            position = line.GetEndPoint(0).ToEnvJSONPoint();
            // Unit direction times length gives the full start-to-end vector; for example, a line
            // from (1,1) to (4,5) stores direction (3,4).
            direction = (line.Direction.Normalize() * line.Length).ToEnvJSONPoint();
            typeid = "Line2DMetadata";
        }

        public override void SetTransform(Transform transform)
        {
            base.SetTransform(transform);
            position = transform.OfPoint(position.ToXYZ()).ToEnvJSONPoint();
            direction = transform.OfVector(direction.ToXYZ()).ToEnvJSONPoint();
            // Builds the curve from the moved values only when none was cached, because the base
            // call has already transformed a cached one.
            _curve ??= CreateCurve();
        }

        protected override Curve CreateCurve()
        {
            try
            {
                // Returns null if Revit refuses the two points, for example when they coincide;
                // GetCurve then tries again later.
                return Line.CreateBound(position.ToXYZ(), (position.ToXYZ() + direction.ToXYZ()));
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
