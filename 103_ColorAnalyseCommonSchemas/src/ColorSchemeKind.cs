/// <summary>
/// The kind of a colour palette: the user's own, the default one, or one of two or three hues.
/// </summary>
internal enum ColorSchemeKind
{
    Custom,
    Default,
    Two,
    Three
}
