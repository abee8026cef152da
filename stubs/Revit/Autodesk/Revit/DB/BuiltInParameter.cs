// Stand-in for the host (Revit API): ids of the host's own parameters (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ELEM_TYPE_PARAM = -1002052,
        HOST_COMPARISON_AREAS_ID = -1018460,
        SYMBOL_ID_PARAM = -1002050,
        UNIT_TYPE_ID = -1002200,
    }
}
