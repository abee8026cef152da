// Stand-in for the host (Revit API): the kind of geometry a BRepBuilder makes.
namespace Autodesk.Revit.DB
{
    public enum BRepType
    {
        OpenShell,
        Solid,
        Void
    }
}
