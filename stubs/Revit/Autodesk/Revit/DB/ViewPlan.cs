// Stand-in for the host (Revit API): a plan view with its view range.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        private PlanViewRange _viewRange = new PlanViewRange();

        public PlanViewRange GetViewRange() => _viewRange;

        public void SetViewRange(PlanViewRange newViewRange) => _viewRange = newViewRange;
    }
}
