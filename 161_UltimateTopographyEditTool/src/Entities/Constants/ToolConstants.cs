namespace UltimateTopographyEditTool
{
    /// <summary>
    /// Lines shorter than this (feet) are split into tenths for their terrain points; longer ones
    /// are tessellated.
    /// </summary>
    internal static class ToolConstants
    {
        public const double MinimalLineLengthToTessellate = 1;
    }
}
