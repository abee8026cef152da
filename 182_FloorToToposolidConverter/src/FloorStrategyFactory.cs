using Autodesk.Revit.DB;

/// <summary>
/// Chooses how a floor's curve loops are produced for a given rebuild mode. Design mode always uses
/// the profile provider. Other modes use the solid builder only for floors that have openings.
/// </summary>
internal sealed class FloorStrategyFactory : IFloorStrategyFactory
{
    private readonly IDependencyResolver _dependencyResolver;
    private readonly FloorSettings _floorSettings;

    public FloorStrategyFactory(IDependencyResolver dependencyResolver, FloorSettings floorSettings)
    {
        this._dependencyResolver = dependencyResolver;
        this._floorSettings = floorSettings;
    }

    public ICurveLoopProvider CreateStrategy(Floor floor, FloorMode rebuildMode)
    {
        if(rebuildMode.Equals(FloorMode.DesignFloorMode)) return new FloorProfileProvider();
        else if (_dependencyResolver.HasFloorOpenings(floor))
            return new FloorSolidBuilder(_dependencyResolver, _floorSettings);
        return new FloorProfileProvider();
    }
}
