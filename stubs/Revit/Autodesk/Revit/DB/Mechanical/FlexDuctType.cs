// Stand-in for the host (Revit API): the type of a flexible duct.
namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuctType : MEPCurveType { }
}
