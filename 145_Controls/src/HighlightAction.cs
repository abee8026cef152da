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
