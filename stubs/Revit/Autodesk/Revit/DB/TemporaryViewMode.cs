// Stand-in for the host (Revit API): the kinds of temporary display a view can be in.
namespace Autodesk.Revit.DB
{
    public enum TemporaryViewMode
    {
        TemporaryHideIsolate = 0,
        RevealHiddenElements = 1
    }
}
