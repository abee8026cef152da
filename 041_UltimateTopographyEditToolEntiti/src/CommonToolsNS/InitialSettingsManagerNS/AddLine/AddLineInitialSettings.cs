/*
 * Immutable holder for the add-line tool's starting options (mode, curve option, segment count and
 * point spacing), with a factory for the values used when the document stores nothing.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine
{
    internal class AddLineInitialSettings
    {
        public AddLineInitialSettings(AddLinesMainMode mode,
            AddLinesTesCurveOption curveOptions, int segmentsCountValue, double distanceBetweenPoints)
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

        /// <summary>
        /// Defaults are Dynamic mode, the Propagate curve option, 90 segments and a distance of 5;
        /// the storage class reads and writes that distance in feet.
        /// </summary>
        public static AddLineInitialSettings GetDefault()
        {
            return new AddLineInitialSettings(
                AddLinesMainMode.Dynamic,
                AddLinesTesCurveOption.Propagate,
                90,
                5);
        }
    }
}
