/*
 * Holds an alignment's coordinate-system text and its unit-to-meter scale. GroupingConverter
 * writes them under the string and float64 groups.
 */
using Newtonsoft.Json;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures;
using InsertCivilData.Properties;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class AecAlignmentData
    {
        [Group(JsonGroupType.Float64)]
        public double? CoordSysUnitScaleToMeter { get; set; } = 0.3048;

        public AecAlignmentData()
        {
        }

        private AecAlignmentData(string coordSysWkt, double scaleToMeter)
        {
            CoordSysWKT = coordSysWkt;
            CoordSysUnitScaleToMeter = scaleToMeter;
        }

        [Group(JsonGroupType.String)]
        public string CoordSysWKT { get; set; }

        /// <summary>
        /// Unlike the parameterless constructor, which leaves CoordSysWKT null so that WriteJson
        /// omits it, this writes an empty string for it.
        /// </summary>
        public static AecAlignmentData GetStandart()
        {
            return new AecAlignmentData(string.Empty, 0.3048);
        }

        /// <summary>
        /// Divides rather than multiplies, so a factor of 2 turns 0.3048 into 0.1524; a null scale
        /// stays null.
        /// </summary>
        public void Scale(double scaleFactor)
        {
            CoordSysUnitScaleToMeter /= scaleFactor;
        }
    }
}
