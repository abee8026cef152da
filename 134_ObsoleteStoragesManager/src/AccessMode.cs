/// <summary>
/// Two access modes, read and write, with values one and two.
/// </summary>
internal enum AccessMode : int
{
    Read = 1,
    Write = 2
}
