namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The values its callers name.
/// </summary>
internal enum PickState
{
    AddLine,
    Picking,
    EventPosition,
    NotSpecifiedYet,
    None,
    Rectangle,
    Single,
    Startup,
    Enabled,
    Disabled,
    SecondPoint,
    FirstPoint,
    ADD_POINTS_UP
}
