namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IViewSettingsReader.
/// </summary>
internal sealed class DefaultRegistrar : IViewSettingsReader
{
    public DefaultRegistrar() : base()
    {
    }
}
