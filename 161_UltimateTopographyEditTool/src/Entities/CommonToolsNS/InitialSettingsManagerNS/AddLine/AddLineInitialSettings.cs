/*
 * Immutable starting options for the add-line tool (main mode, curve option, segment count and
 * point spacing), with a default set that AddLineInitialSettingsStorage returns when a document
 * holds no usable stored settings.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal class AddLineInitialSettings
    {
        public AddLineInitialSettings(AddLinesMainMode mode, AddLinesTesCurveOption curveOptions, int segmentsCountValue, double distanceBetweenPoints)
        {
            Mode = mode;
            TesCurveOptions = curveOptions;
            SegmentsCountValue = segmentsCountValue;
            DistanceBetweenPoints = distanceBetweenPoints;
        }

        public AddLinesMainMode Mode { get; }

        public AddLinesTesCurveOption TesCurveOptions { get; }

        public int SegmentsCountValue { get; }

        public double DistanceBetweenPoints { get; }

        public bool UseLinesFromLinks { get; }

        public static AddLineInitialSettings GetDefault()
        {
            var mode = AddLinesMainMode.SeveralLines;
            var curveOptions = AddLinesTesCurveOption.Line;
            var segmentsCountValue = 5;
            // Defaults are several lines, plain line curves and 5 segments, and the spacing is 300
            // passed through MillimetersToFeet, because the storage reads and writes this value in
            // feet.
            var distanceBetweenPoints = UnitConversionUtils.MillimetersToFeet(300);
            return new AddLineInitialSettings(mode, curveOptions, segmentsCountValue, distanceBetweenPoints);
        }
    }
}
