namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Clipper2Lib;

/// <summary>
/// The tool offsets with the one-argument Execute that returns the solution; Clipper2 2.0 fills a
/// given list instead.
/// </summary>
internal static class ClipperOffsetExtensions
{
    internal static Paths64 Execute(this ClipperOffset offset, double delta)
    {
        var solution = new Paths64();
        offset.Execute(delta, solution);
        return solution;
    }
}
