namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(HighlightAction) is Unhighlight.
/// </summary>
internal enum HighlightAction
{
    Unhighlight = 0,
    HighlightNew = 1,
    Invert = 2,
    AddToHighlighted = 3,
}
