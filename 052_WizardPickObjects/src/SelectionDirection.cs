/// <summary>
/// The direction of a rectangle drag: left to right keeps enclosed elements, right to left also
/// crossing ones.
/// </summary>
internal enum SelectionDirection
{
    LeftToRight,
    RightToLeft
}
