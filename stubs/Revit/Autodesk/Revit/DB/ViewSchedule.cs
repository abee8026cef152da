// Stand-in for the host (Revit API): a schedule view.
namespace Autodesk.Revit.DB
{
    public class ViewSchedule : TableView
    {
    }
}
