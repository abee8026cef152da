/*
 * Lets a Revit external event call ViewRangeSetter.SetViewRangeForViews, so the view range change
 * runs inside Revit's API context once the event is raised.
 */
using Autodesk.Revit.UI;

namespace ViewRangeControl.Handlers
{
    public class ViewRangeExternalHandler : IExternalEventHandler
    {
        public string GetName()
        {
            string Name = "ViewRangeExternalHandler";
            return Name;
        }
        public void Execute(UIApplication uiapp)
        {
            ViewRange.ViewRangeSetter.SetViewRangeForViews();
        }
    }
}
