/// <summary>
/// Power-of-two stream options, so buffered, seekable and async can be combined.
/// </summary>
internal enum StreamOptions : int
{
    None = 0,
    Buffered = 1,
    Seekable = 2,
    Async = 4,
}
