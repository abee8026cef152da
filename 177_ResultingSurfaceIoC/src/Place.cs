namespace ResultingSurfaceIoC;

/// <summary>
/// The end of a chain of lines that a line joins at.
/// </summary>
internal enum Place
{
    Start,
    End
}
