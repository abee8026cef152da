using EnvLicenseManager;

internal sealed class ApplicationInitializer : IAppInitializer
{
    private readonly ILabelProvider _labelProvider;
    private readonly IStateStore _stateStore;

    public ApplicationInitializer(ILabelProvider labelProvider, IStateStore stateStore)
    {
        _labelProvider = labelProvider;
        _stateStore = stateStore;
    }
}
