// Stand-in for the host (Revit API): a view shown as a table.
namespace Autodesk.Revit.DB
{
    public class TableView : View
    {
    }
}
