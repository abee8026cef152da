namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Holds no state or members of its own.
/// </summary>
internal sealed class DefaultHandler : IReadyCheck
{
    public DefaultHandler()
    {
    }
}
