// Stand-in for the host (Revit API): the order in which the host runs updaters.
namespace Autodesk.Revit.DB
{
    public enum ChangePriority
    {
        Annotations,
        Connections,
        DetailComponents,
        DoorsOpeningsWindows,
        FillPatterns,
        FloorsRoofsStructuralWalls,
        FreeStandingComponents,
        GridsLevelsReferencePlanes,
        InteriorWalls,
        MassingAndSite,
    MEPAccessoriesFittingsSegmentsWires,
        MEPCalculations,
        MEPFixtures,
        MEPSystems,
        Rebar,
        RigidHostedDependents,
        RoomsSpacesZones,
        Structure,
    StructuralAnalysis,
        Topography,
        Views,
        Elevations,
        MEPCoordination,
        ViewPrivate,
        // Named by the callers; the enum lacked them.
        GraphicsElements,
        MEPAccessories,
        Toposolids
    }
}
