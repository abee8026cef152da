/// <summary>
/// Which ends of a curve a connection search follows: its start, its end, or both.
/// </summary>
internal enum GroupSlot
{
    BeforeOrigin,
    AfterOrigin,
    BeforeAndAfter
}
