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
        MassingAndSite,
    MEPAccessoriesFittingsSegmentsWires,
        MEPCalculations,
        MEPFixtures,
        MEPSystems,
        Rebar,
        RoomsSpacesZones,
        Structure,
    StructuralAnalysis,
        Topography,
        Views
    }
}
