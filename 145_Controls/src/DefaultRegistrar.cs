/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IViewSettingsReader.
/// </summary>
internal sealed class DefaultRegistrar : IViewSettingsReader
{
    public DefaultRegistrar() : base()
    {
    }
}
