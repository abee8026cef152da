/*
 * Two-coordinate point or vector used by the JSON curve classes, with addition and conversion to a
 * Revit XYZ on the z = 0 plane.
 */
using Autodesk.Revit.DB;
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
    public class EnvJSONPoint
    {
        public EnvJSONPoint()
        {
        }

        public EnvJSONPoint(double pointX, double pointY)
        {
            x = pointX;
            y = pointY;
        }
        public static EnvJSONPoint operator +(EnvJSONPoint point1, EnvJSONPoint point2)
        {
            // Adds component by component; all four coordinates must be set, because .Value throws
            // InvalidOperationException on null.
            return new EnvJSONPoint(point1.x.Value + point2.x.Value, point1.y.Value + point2.y.Value);
        }

        [Group(JsonGroupType.Float64)]
        public double? x { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? y { get; set; }

    }
    internal static class EnvJSONPointExtension
    {
        /// <summary>
        /// Flattens onto the XY plane, so (3, 4) becomes XYZ(3, 4, 0); x and y must both be set.
        /// </summary>
        internal static XYZ ToXYZ(this EnvJSONPoint jsonPoint)
        {
            return new XYZ(jsonPoint.x.Value, jsonPoint.y.Value, 0);
        }
    }
}
