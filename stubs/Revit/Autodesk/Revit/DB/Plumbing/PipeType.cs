// Stand-in for the host (Revit API): the type of a pipe.
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType { }
}
