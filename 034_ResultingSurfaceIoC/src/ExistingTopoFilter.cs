namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// Implements IElementCollector; the document is not set by the parameterless constructor.
/// </summary>
internal sealed class ExistingTopoFilter : IElementCollector
{
    private Document _doc;

    public ExistingTopoFilter()
    {
    }
}
