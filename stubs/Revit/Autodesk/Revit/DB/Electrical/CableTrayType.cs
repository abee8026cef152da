// Stand-in for the host (Revit API): the type of a cable tray.
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayType : MEPCurveType { }
}
