using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
