namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// How a sketch pick ended (PickState): None while the user picks (the points count), Completed when
/// the extraction was stopped, ViewActivated when the user switched views.
/// </summary>
internal enum PickStatus
{
    None,
    Completed,
    ViewActivated
}
