namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The fixed element id the tool takes for the host's solid fill line style; the first commit
/// names the value only.
/// </summary>
internal enum FillType
{
    Solid = 3
}
