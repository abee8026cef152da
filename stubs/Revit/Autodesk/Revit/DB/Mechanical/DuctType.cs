// Stand-in for the host (Revit API): the type of a duct.
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType { }
}
