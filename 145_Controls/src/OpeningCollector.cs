using Autodesk.Revit.DB;

/// <summary>
/// Finds Opening elements in the document through a class filter.
/// </summary>
internal sealed class OpeningCollector : IElementPairLinker2
{
    readonly ExternalCommandHost commandHost;
    Document document;
    ElementClassFilter openingFilter = new ElementClassFilter(typeof(Opening));

    public OpeningCollector(ExternalCommandHost host) : base()
    {
        commandHost = host;
    }
}
