namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// Pairs an element with the sampling options used to read it; both are fixed at construction.
/// </summary>
internal sealed class ElementContext
{
    private readonly Element _element;
    private readonly SamplingOptions _options;

    public ElementContext(Element element, SamplingOptions options)
    {
        _element = element;
        _options = options;
    }
}
