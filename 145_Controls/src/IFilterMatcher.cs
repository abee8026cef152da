internal interface IFilterMatcher
{
    /// <summary>
    /// Checks a single element kind.
    /// </summary>
    bool MatchesFilter(Controls.SelectedElementKind p0);
}
