/*
 * Alignment metadata holding a coordinate-system WKT string and the scale from coordinate units to
 * meters, both written under flat groups by GroupingConverter.
 */
using Newtonsoft.Json;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class AecAlignmentData
    {
        public AecAlignmentData()
        {

        }
        private AecAlignmentData(string coordSysWkt, double scaleToMeter)
        {
            CoordSysWKT = coordSysWkt;
            CoordSysUnitScaleToMeter = scaleToMeter;
        }
        [GroupAttribute(JsonGroupType.String)]
        public string CoordSysWKT { get; set; }

        [GroupAttribute(JsonGroupType.Float64)]
        public double? CoordSysUnitScaleToMeter { get; set; } = UnitConvert.FootScaleToMeter;

        public static AecAlignmentData GetStandart()
        {
            return new AecAlignmentData(string.Empty, UnitConvert.FootScaleToMeter);
        }
        public void Scale(double scaleFactor)
        {
            // Divides rather than multiplies: a scale of 0.5 with factor 2 becomes 0.25; a null
            // scale stays null.
            CoordSysUnitScaleToMeter = CoordSysUnitScaleToMeter / scaleFactor;
        }
    }
}
