// Stand-in for the host (Revit API): a sheet view.
namespace Autodesk.Revit.DB
{
    public class ViewSheet : View
    {
    }
}
