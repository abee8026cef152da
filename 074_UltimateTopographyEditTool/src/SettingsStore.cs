using Autodesk.Revit.DB;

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
