// Stand-in for the host (Revit API): ids of the host's own parameters (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        BASEPOINT_ANGLETON_PARAM = -1001405,
        BASEPOINT_EASTWEST_PARAM = -1001401,
        BASEPOINT_ELEVATION_PARAM = -1001403,
        BASEPOINT_NORTHSOUTH_PARAM = -1001402,
        ELEM_TYPE_PARAM = -1002052,
    }
}
