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
