using System;

/// <summary>
/// Picks the failure processor that matches the surface kind. Unknown kinds throw.
/// </summary>
internal sealed class HandlerResolver : IElementSettingsAccessor
{
    private readonly FailureProcessorBase _topographySurfaceHandler;
    private readonly FailureContext _toposolidHandler;

    public HandlerResolver(FailureProcessorBase topographySurfaceHandler, FailureContext toposolidHandler)
    {
        _topographySurfaceHandler = topographySurfaceHandler;
        _toposolidHandler = toposolidHandler;
    }

    public TransactionSetter CreateAccessor(TopographyEnums.SurfaceKind kind)
    {
        switch (kind)
        {
            case TopographyEnums.SurfaceKind.TopographySurface:
                return _topographySurfaceHandler;
            case TopographyEnums.SurfaceKind.Toposolid:
                return _toposolidHandler;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.Lookup2(-1193620099), kind, null);
        }
    }
}
