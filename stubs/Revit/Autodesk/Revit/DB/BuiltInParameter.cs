// Stand-in for the host (Revit API): ids of the host's own parameters (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ELEM_TYPE_PARAM = -1002052,
        ELEMENT_IS_CUTTING = -1013444,
        FAMILY_ALLOW_CUT_WITH_VOIDS = -1002108,
        INSTANCE_SILL_HEIGHT_PARAM = -1001364,
        IS_VISIBLE_PARAM = -1013440,
        WALL_BASE_OFFSET = -1001105,
        WALL_HEIGHT_TYPE = -1001107,
        WALL_TOP_OFFSET = -1001108,
        WALL_USER_HEIGHT_PARAM = -1001300,
    }
}
