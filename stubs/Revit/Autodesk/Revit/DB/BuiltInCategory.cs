// Stand-in for the host (Revit API): ids of the host's own categories (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_CLines = -2000530,
        OST_Floors = -2000032,
        OST_GenericModel = -2000151,
        OST_Lines = -2000051,
        OST_Materials = -2000700,
        OST_ProjectBasePoint = -2001271,
        OST_Ramps = -2000180,
        OST_Rooms = -2000160,
        OST_SharedBasePoint = -2001272,
        OST_Stairs = -2000120,
        OST_StructuralFoundation = -2001300,
        OST_TextNotes = -2000300,
        OST_Topography = -2001340,
        OST_Toposolid = -2001352,
        OST_Viewers = -2000279,
        OST_Walls = -2000011,
    }
}
