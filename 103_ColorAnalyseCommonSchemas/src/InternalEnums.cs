/// <summary>
/// Options given to IStringLocalizer for a name clash and to ISelectionFilterProvider for the
/// filter to build.
/// </summary>
internal enum NameConflictAction
{
    Rename = 0,
    Duplicate = 1,
}

internal enum SelectionFilterKind
{
    TopoElemSelectionFilter = 0,
}
