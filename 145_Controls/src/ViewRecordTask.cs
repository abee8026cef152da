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
