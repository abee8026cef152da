namespace ResultingSurfaceIoC;

/// <summary>
/// The kinds of objects that get ids from the counter service.
/// </summary>
internal enum CounterType
{
    Line,
    Face
}
