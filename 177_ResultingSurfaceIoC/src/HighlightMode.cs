/// <summary>
/// Unhighlight is 0, which makes it the default value.
/// </summary>
internal enum HighlightMode
{
    Unhighlight = 0,
    HighlightNew = 1,
    Invert = 2,
    AddToHighlighted = 3,
}
