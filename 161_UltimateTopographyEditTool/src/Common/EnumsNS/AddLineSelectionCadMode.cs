namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Steps of CAD selection while adding lines, starting from the initial state.
    /// </summary>
    internal enum AddLineSelectionCadMode
    {
        Ini = 0,
        CadSelection = 1,
        SelectionInsideCad = 2
    }
}
