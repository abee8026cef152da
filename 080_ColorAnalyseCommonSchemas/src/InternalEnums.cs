/// <summary>
/// Small internal option enums. SelectionFilterKind and NameConflictAction are arguments to
/// ISelectionFilterFactory and IDuplicateNameResolver.
/// </summary>
internal enum SelectionFilterKind {
    TopoElemSelectionFilter = 0,
}

internal enum BasePointKind {
    ProjectBasePoint = 0,
    SurveyPoint = 1,
    InternalOrigin = 2,
    Level = 3,
}

internal enum NameConflictAction {
    Rename = 0,
    Duplicate = 1,
}
