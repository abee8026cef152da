// Stand-in for the host (Revit API): which views an image export takes.
namespace Autodesk.Revit.DB
{
    public enum ExportRange
    {
        VisibleRegionOfCurrentView,
        CurrentView,
        SetOfViews
    }
}
