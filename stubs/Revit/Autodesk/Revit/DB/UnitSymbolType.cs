// Stand-in for the host (Revit API): the unit symbols of the units settings before symbol ids replaced them.
namespace Autodesk.Revit.DB
{
    public enum UnitSymbolType
    {
        UST_NONE = -1,
        UST_M,
        UST_CM,
        UST_MM,
        UST_DM,
        UST_FOOT_SINGLE_QUOTE,
        UST_FT,
        UST_LF,
        UST_INCH_DOUBLE_QUOTE,
        UST_IN,
        UST_USFT
    }
}
