// Stand-in for the host (Revit API): the temporary display modes a view can be in.
namespace Autodesk.Revit.DB
{
    public enum TemporaryViewMode
    {
        RevealHiddenElements = 1,
        TemporaryHideIsolate = 2,
        WorksharingDisplay = 3,
        RevealConstraints = 4,
        TemporaryViewProperties = 5,
    }
}
