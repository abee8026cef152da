namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Holds no members of its own.
/// </summary>
internal static class AssemblyExtensions
{
}
