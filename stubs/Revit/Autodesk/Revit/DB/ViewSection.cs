// Stand-in for the host (Revit API): a section view.
namespace Autodesk.Revit.DB
{
    public class ViewSection : View
    {
        public ViewSection()
        {
            ViewType = ViewType.Section;
        }
    }
}
