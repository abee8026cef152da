// Stand-in for the host (Revit API): the kinds of value of the units settings before specs replaced them.
namespace Autodesk.Revit.DB
{
    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Length = 0
    }
}
