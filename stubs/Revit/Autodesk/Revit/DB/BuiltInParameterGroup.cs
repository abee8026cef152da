// Stand-in for the host (Revit API): the groups of parameters before group ids replaced them (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_CONSTRAINTS = -5000000,
        PG_GENERAL = -5000104,
        PG_IDENTITY_DATA = -5000100,
        PG_IMAGE = -5000199,
        PG_MECHANICAL_FLOW = -5000108,
        PG_REFERENCE_GEOMETRY = -5000128,
        PG_GEOMETRY = -5000107,
        PG_DATA = -5000131,
    }
}
