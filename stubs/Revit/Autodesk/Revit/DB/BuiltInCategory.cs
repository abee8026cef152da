// Stand-in for the host (Revit API): ids of the host's own categories (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_CurveArray = -2000200,
        OST_CurveArraySketch = -2000201,
        OST_DetailComponents = -2002000,
        OST_FabricReinforcement = -2009000,
        OST_FilledRegion = -2000606,
        OST_Floors = -2000032,
        OST_FloorsFinish1 = -2000066,
        OST_FloorsFinish2 = -2000067,
        OST_FloorsInsulation = -2000065,
        OST_FloorsStructure = -2000063,
        OST_FloorsSubstrate = -2000064,
        OST_GenericModel = -2000151,
        OST_IOSSketchGrid = -2000510,
        OST_IOSAreaSchemeLines = -2000290,
        OST_Lines = -2000051,
        OST_ProjectBasePoint = -2001271,
        OST_Ramps = -2000180,
        OST_SharedBasePoint = -2001272,
        OST_StairsSketchBoundaryLines = -2000067,
        OST_StairsSketchRiserLines = -2000068,
        OST_StructuralFoundation = -2001300,
        OST_TextNotes = -2000300,
        OST_Topography = -2001340,
        OST_Toposolid = -2001352,
        OST_Viewers = -2000279,
        OST_Walls = -2000011,
        OST_WallsFinish1 = -2000026,
        OST_WallsFinish2 = -2000027,
        OST_WallsInsulation = -2000025,
        OST_WallsStructure = -2000023,
        OST_WallsSubstrate = -2000024,
    }
}
