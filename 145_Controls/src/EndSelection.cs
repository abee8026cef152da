/// <summary>
/// BothEnds is a separate value and not a flag combination of the other two.
/// </summary>
internal enum EndSelection
{
    FirstEnd = 0,
    SecondEnd = 1,
    BothEnds = 2,
}
