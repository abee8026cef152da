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
