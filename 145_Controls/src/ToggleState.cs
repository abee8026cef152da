namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(ToggleState) is Off.
/// </summary>
internal enum ToggleState
{
    Off = 0,
    On = 1,
}
