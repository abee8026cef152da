// Stand-in for the host (Revit API): the type of a flexible pipe.
namespace Autodesk.Revit.DB.Plumbing
{
    public class FlexPipeType : MEPCurveType { }
}
