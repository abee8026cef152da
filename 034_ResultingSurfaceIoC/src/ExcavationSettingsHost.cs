/// <summary>
/// Implements INameProvider with no state; DxfExporter takes an INameProvider.
/// </summary>
internal sealed class ExcavationSettingsHost : INameProvider
{
    public ExcavationSettingsHost()
    {
    }
}
