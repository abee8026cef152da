/// <summary>
/// Startup task that takes the app initializer, startup handler, floor-face resolver, application
/// gate, lifecycle handler and localizer from the container; its constructor only stores them.
/// </summary>
internal sealed class ExportPipeline : IStartupTask
{
    private readonly IAppInitializer _appInitializer;
    private readonly IStartupHandler _startupHandler;
    private readonly IFloorFaceResolver _floorFaceResolver;
    private readonly IApplicationGate _applicationGate;
    private readonly ILifecycleHandler _lifecycleHandler;
    private readonly ILocalizer _localizer;

    /// <summary>
    /// All six dependencies arrive through this constructor, so the container must resolve each
    /// interface before the task exists.
    /// </summary>
    public ExportPipeline(
        IAppInitializer appInitializer,
        IStartupHandler startupHandler,
        IFloorFaceResolver floorFaceResolver,
        IApplicationGate applicationGate,
        ILifecycleHandler lifecycleHandler,
        ILocalizer localizer)
    {
        _appInitializer = appInitializer;
        _startupHandler = startupHandler;
        _floorFaceResolver = floorFaceResolver;
        _applicationGate = applicationGate;
        _lifecycleHandler = lifecycleHandler;
        _localizer = localizer;
    }
}
