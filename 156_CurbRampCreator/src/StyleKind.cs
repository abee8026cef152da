namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The line styles the curve styler hands out.
/// </summary>
internal enum StyleKind
{
    Default
}
