// Stand-in for the host (Revit API): ids of the host's own parameters (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ALL_MODEL_MARK = -1001203,
        ELEM_TYPE_PARAM = -1002052,
        PHASE_CREATED = -1012101,
        PHASE_DEMOLISHED = -1012102,
        TOPOSOLID_HEIGHTABOVELEVEL_PARAM = -1155255,
        TOPOSOLID_THICKNESS = -1155256,
    }
}
