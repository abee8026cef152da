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
        LEVEL_IS_BUILDING_STORY = -1007111,
        LINE_PATTERN = -1006803,
        MEP_ANALYSIS_DISPLAY_REPORT_PARAM = -1140400,
        PHASE_CREATED = -1012100,
        RBS_MEP_SYSTEM_BAY_PARAM = -1140401,
        SKETCH_LINE_ARROW_TYPE = -1006805,
        SKETCH_LINE_LINE_STYLE = -1006804,
        SYMBOL_ID_PARAM = -1002050,
        TOPO_SETTING_INDEX = -1018461,
        UNIT_TYPE_ID = -1002200,
        VIEW_TEMPLATE = -1005122,
        WORKSET_ID = -1002067,
    }
}
