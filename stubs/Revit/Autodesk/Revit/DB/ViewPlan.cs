// Stand-in for the host (Revit API): a plan view.

namespace Autodesk.Revit.DB
{
    public class ViewPlan : View { }
}
