// Stand-in for the host (Revit API): ids of the host's own categories (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Floors = -2000032,
        OST_GenericAnnotation = -2000150,
        OST_GenericModel = -2000151,
        OST_IOSSketchGrid = -2000510,
        OST_LegendComponents = -2000575,
        OST_Lines = -2000051,
        OST_Mass = -2003400,
        OST_MaterialTags = -2000700,
        OST_ProjectBasePoint = -2001271,
        OST_Ramps = -2000180,
        OST_SharedBasePoint = -2001272,
        OST_Site = -2001260,
        OST_StairsSketchBoundaryLines = -2000067,
        OST_StairsSketchRiserLines = -2000068,
        OST_StructuralFoundation = -2001300,
        OST_TextNotes = -2000300,
        OST_Topography = -2001340,
        OST_TopographyContours = -2001341,
        OST_Toposolid = -2001352,
        OST_Viewers = -2000279,
        OST_Views = -2000278,
        OST_Walls = -2000011,
    }
}
