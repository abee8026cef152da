namespace RevitLegendGenerator.Utils.Extensions
{
    /// <summary>
    /// Names of the parameters of the legend family template. The template itself is not in the
    /// first commit: the tag orientation parameter is the one the family content also names
    /// literally, the component's element id parameter stands under its own name.
    /// </summary>
    public static class LegendComponentExtensions
    {
        public const string RANGE_LEGEND_COMPONENT_ELEMENT_ID_PARAMETER = "RANGE_LEGEND_COMPONENT_ELEMENT_ID_PARAMETER";

        public const string RANGE_LEGEND_TAG_ORIENTATION_MODEL_PARAMETER_NAME = "FlipHorizontalVertical";
    }
}
