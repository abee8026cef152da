// Stand-in for the host (Revit API): the order in which the host runs updaters.
namespace Autodesk.Revit.DB
{
    public enum ChangePriority
    {
        FloorsRoofsStructuralWalls = 0,
        DoorsOpeningsWindows = 1,
        FreeStandingComponents = 2,
        Structure = 3,
        MEPAccessoriesFittingsSegmentsWires = 4,
        MEPFixtures = 5,
        MEPSystems = 6,
        Annotations = 7,
        Views = 8,
        GridsLevelsReferencePlanes = 9,
        RoomsSpacesZones = 10,
        Rebar = 11,
        Connections = 12,
    }
}
