// Stand-in for the host (Revit API): ids of the host's own parameters (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ELEM_TYPE_PARAM = -1002052,
        HOST_COMPARISON_AREAS_ID = -1018460,
        HOST_ID_PARAM = -1001001,
        HOST_SSE_CURVED_EDGE_CONDITION_PARAM = -1018310,
        ID_PARAM = -1002100,
        LEVEL_IS_BUILDING_STORY = -1007111,
        MEP_ANALYSIS_DISPLAY_REPORT_PARAM = -1140400,
        PHASE_CREATED = -1012100,
        RBS_MEP_SYSTEM_BAY_PARAM = -1140401,
        SYMBOL_ID_PARAM = -1002050,
        TOPO_SETTING_INDEX = -1018461,
        UNIT_TYPE_ID = -1002200,
        VIEW_PHASE = -1012101,
        WORKSET_ID = -1002067,
    }
}
