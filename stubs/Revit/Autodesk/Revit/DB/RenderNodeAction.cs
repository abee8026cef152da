// Stand-in for the host (Revit API): whether an export goes into a node or skips it.
namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction
    {
        Proceed,
        Skip
    }
}
