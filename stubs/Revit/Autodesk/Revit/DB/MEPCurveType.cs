// Stand-in for the host (Revit API): the type of a pipe, duct, cable tray or conduit.
namespace Autodesk.Revit.DB
{
    public class MEPCurveType : ElementType { }
}
