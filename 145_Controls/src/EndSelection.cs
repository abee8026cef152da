namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// BothEnds is a separate value and not a flag combination of the other two.
/// </summary>
internal enum EndSelection
{
    FirstEnd = 0,
    SecondEnd = 1,
    BothEnds = 2,
}
