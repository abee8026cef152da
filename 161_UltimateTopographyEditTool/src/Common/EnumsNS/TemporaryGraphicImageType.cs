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
        HalfTone = 4
    }
}
