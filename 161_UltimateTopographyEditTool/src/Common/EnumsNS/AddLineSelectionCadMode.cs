namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Steps of CAD selection while adding lines, starting from the initial state.
    /// </summary>
    internal enum AddLineSelectionCadMode
    {
        Ini = 0,
        CadSelection = 1,
        SelectionInsideCad = 2,
        // Named by the callers; the enum lacked them.
        ByLine = 3,
        CadLayerPicking = 4,
        CadLayersPicked = 5,
        Ignore = 6,
        None = 7,
        Standard = 8
    }
}
