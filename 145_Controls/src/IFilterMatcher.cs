namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IFilterMatcher
{
    /// <summary>
    /// Checks a single element kind.
    /// </summary>
    bool MatchesFilter(Controls.SelectedElementKind p0);
}
