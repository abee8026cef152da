namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Image variant for temporary graphics by selection state.
    /// </summary>
    internal enum TemporaryGraphicImageType
    {
        Default = 0,
        Selected = 1,
        PrehighlightedSelected = 2,
        PrehighlightedUnselected = 3,
        HalfTone = 4,
        // Named by the callers; the enum lacked them.
        Point = 5,
        PointHalfTone = 6,
        PrehighlightNotSelected = 7,
        PrehighlightSelected = 8
    }
}
