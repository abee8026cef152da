using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Reads and writes the per-project operation settings through ProjectIdentity.
/// </summary>
internal sealed class SettingsStore : IQueryAccessor
{
    public OperationConfig CreateQueryHandler(Document document)
    {
        return new ProjectIdentity().aac(document);
    }

    /// <summary>
    /// A null config is ignored, so nothing is written for it.
    /// </summary>
    public void InsertJson(Document document, OperationConfig queryHandler)
    {
        if (queryHandler == null)
        {
            return;
        }

        new ProjectIdentity().aac(document, queryHandler);
    }
}
