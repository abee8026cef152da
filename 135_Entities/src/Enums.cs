/// <summary>
/// Named positions along an edge, and two selection modes.
/// </summary>
internal enum EdgePosition
{
    Start,
    Middle,
    End
}

internal enum SelectionMode
{
    Default,
    Alternate
}
