/*
 * Picks one of the two failure handlers given at construction by topography element type and
 * returns it as a TransactionSetter: the FailureProcessorBase for TopographySurface and the
 * FailureContext for Toposolid. Any other value throws ArgumentOutOfRangeException, so each new
 * element type needs its own case here.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class HandlerResolver : IElementSettingsAccessor
{
    private readonly FailureProcessorBase _topographySurfaceHandler;
    private readonly FailureContext _toposolidHandler;

    public HandlerResolver(FailureProcessorBase topographySurfaceHandler, FailureContext toposolidHandler)
    {
        _topographySurfaceHandler = topographySurfaceHandler;
        _toposolidHandler = toposolidHandler;
    }

    public TransactionSetter CreateAccessor(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType kind)
    {
        switch (kind)
        {
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface:
                return _topographySurfaceHandler;
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid:
                return _toposolidHandler;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.Lookup2(-1193620099), kind, null);
        }
    }
}
