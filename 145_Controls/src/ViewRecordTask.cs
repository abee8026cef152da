namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Resolves view points through the injected window host.
/// </summary>
internal sealed class ViewRecordTask : IViewPointResolver
{
    private readonly IWindowHost windowHost;
    public ViewRecordTask(IWindowHost windowHost)
    {
        this.windowHost = windowHost;
    }
}
