// Stand-in for the host (Revit API): how a view shows a workset.
namespace Autodesk.Revit.DB
{
    public enum WorksetVisibility
    {
        Visible,
        Hidden,
        UseGlobalSetting
    }
}
