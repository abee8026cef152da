/*
 * Parameter range of a JSON curve: low and high values plus a kind. Arcs use a fraction of a full
 * circle, while lines and vertical curves use a zero range.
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
    public class Range
    {
        public Range()
        {
        }

        private Range(double low, double high, JSONRangeType type)
        {
            this.low = low;
            this.high = high;
            this.type = type;
        }

        public Range(Arc arc)
        {
            type = JSONRangeType.Circle;
            low = 0;
            // Gives the swept fraction of a full turn; for example, a quarter arc of radius 10 has
            // length 15.71 over a circumference of 62.83, which gives high 0.25.
            high = (arc.Length / (2 * Math.PI * arc.Radius));
        }

        [Group(JsonGroupType.Float64)]
        public double? high { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? low { get; set; }

        [Group(JsonGroupType.Enum)]
        public JSONRangeType type { get; set; }

        public static Range GetZeroRange()
        {
            return new Range(0, 0, JSONRangeType.Line);
        }
    }
}
