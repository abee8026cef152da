/// <summary>
/// Implements IApplicationCheck and holds only the IOptionsProvider passed to its constructor.
/// </summary>
internal sealed class ServiceAdapter : IApplicationCheck
{
    private readonly IOptionsProvider _optionsProvider;

    public ServiceAdapter(IOptionsProvider optionsProvider)
    {
        _optionsProvider = optionsProvider;
    }
}
