/// <summary>
/// Implements IItemReceiver and keeps export settings and colour scheme data in fields; the
/// constructor sets none of them.
/// </summary>
internal sealed class SchemaSetupContext : IItemReceiver
{
    private ExportSettings _exportSettings;
    private ColorSchemeData _colorSchemeData;

    public SchemaSetupContext()
    {
    }
}
